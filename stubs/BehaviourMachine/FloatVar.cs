// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): FloatVar, a float variable.
namespace BehaviourMachine
{
	[System.Serializable]
	public class FloatVar : Variable
	{
		public float Value;

		public override object genericValue
		{
			get { return Value; }
			set { Value = System.Convert.ToSingle(value); }
		}

		public static implicit operator float(FloatVar variable)
		{
			return variable.Value;
		}
	}
}
