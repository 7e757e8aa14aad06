// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): IntVar, an int variable.
namespace BehaviourMachine
{
	[System.Serializable]
	public class IntVar : Variable
	{
		public int Value;

		public override object genericValue
		{
			get { return Value; }
			set { Value = System.Convert.ToInt32(value); }
		}
	}
}
