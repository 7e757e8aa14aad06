// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): Blackboard, the named variables of a tree, looked up
// by name. As in the plug-in, each kind of variable is serialized in its own array; variables lists them all. Events sent to it
// go to the StateMachine of its object, and it passes on its object's trigger messages.
using System.Linq;
using UnityEngine;

namespace BehaviourMachine
{
	public class Blackboard : MonoBehaviour
	{
		public FloatVar[] floatVars = new FloatVar[0];
		public IntVar[] intVars = new IntVar[0];
		public BoolVar[] boolVars = new BoolVar[0];
		public Vector3Var[] vector3Vars = new Vector3Var[0];
		public GameObjectVar[] gameObjectVars = new GameObjectVar[0];

		public event System.Action<Collider> onTriggerEnter;

		public Variable[] variables => floatVars.Cast<Variable>().Concat(intVars).Concat(boolVars).Concat(vector3Vars).Concat(gameObjectVars).ToArray();

		public FloatVar GetFloatVar(string name) => GetFloatVar(name, false);
		public FloatVar GetFloatVar(string name, bool createIfNotExist)
		{
			FloatVar found = floatVars.FirstOrDefault(v => v.name == name);
			if (found == null && createIfNotExist) floatVars = floatVars.Concat(new[] { found = new FloatVar { name = name } }).ToArray();
			return found;
		}

		public IntVar GetIntVar(string name) => intVars.FirstOrDefault(v => v.name == name);
		public BoolVar GetBoolVar(string name) => boolVars.FirstOrDefault(v => v.name == name);
		public Vector3Var GetVector3Var(string name) => vector3Vars.FirstOrDefault(v => v.name == name);

		public GameObjectVar GetGameObjectVar(string name) => GetGameObjectVar(name, false);
		public GameObjectVar GetGameObjectVar(string name, bool createIfNotExist)
		{
			GameObjectVar found = gameObjectVars.FirstOrDefault(v => v.name == name);
			if (found == null && createIfNotExist) gameObjectVars = gameObjectVars.Concat(new[] { found = new GameObjectVar { name = name } }).ToArray();
			return found;
		}

		public void SetFloatVar(string name, float value) => GetFloatVar(name, true).Value = value;
		public void SetGameObjectVar(string name, GameObject value) => GetGameObjectVar(name, true).Value = value;

		public bool SendEvent(string eventName)
		{
			StateMachine machine = GetComponent<StateMachine>();
			return machine != null && machine.SendEvent(eventName);
		}

		void OnTriggerEnter(Collider other)
		{
			if (onTriggerEnter != null) onTriggerEnter(other);
		}
	}
}
