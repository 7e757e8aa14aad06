// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): NodeInfo and VariableInfo, the editor's labels of nodes and
// their variables (nothing reads them here).
using System;

namespace BehaviourMachine
{
	[AttributeUsage(AttributeTargets.Class)]
	public class NodeInfo : Attribute
	{
		public string category;
		public string icon;
		public string description;
		public string url;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class VariableInfo : Attribute
	{
		public bool canBeConstant = true;
		public bool requiredField = true;
		public string nullLabel;
		public string tooltip;
	}
}
