// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): BoolVar, a bool variable.
namespace BehaviourMachine
{
	[System.Serializable]
	public class BoolVar : Variable
	{
		public bool Value;

		public override object genericValue
		{
			get { return Value; }
			set { Value = System.Convert.ToBoolean(value); }
		}

		public static implicit operator bool(BoolVar variable)
		{
			return variable.Value;
		}
	}
}
