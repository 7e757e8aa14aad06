// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): Blackboard, the named variables of a tree, looked up by name.
using System.Linq;
using UnityEngine;

namespace BehaviourMachine
{
	public class Blackboard : MonoBehaviour
	{
		public Variable[] variables = new Variable[0];

		T Get<T>(string name, bool createIfNotExist) where T : Variable, new()
		{
			T found = variables.OfType<T>().FirstOrDefault(v => v.name == name);
			if (found == null && createIfNotExist)
			{
				found = new T { name = name };
				variables = variables.Concat(new Variable[] { found }).ToArray();
			}
			return found;
		}

		public FloatVar GetFloatVar(string name) => Get<FloatVar>(name, false);
		public FloatVar GetFloatVar(string name, bool createIfNotExist) => Get<FloatVar>(name, createIfNotExist);
		public GameObjectVar GetGameObjectVar(string name) => Get<GameObjectVar>(name, false);
		public Vector3Var GetVector3Var(string name) => Get<Vector3Var>(name, false);
		public void SetFloatVar(string name, float value) => Get<FloatVar>(name, true).Value = value;
		public void SetGameObjectVar(string name, GameObject value) => Get<GameObjectVar>(name, true).Value = value;
	}
}
