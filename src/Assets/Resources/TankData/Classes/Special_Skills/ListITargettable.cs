using System.Collections.Generic;

// A list of targets.
public class ListITargettable : List<ITargettable>
{
	public ListITargettable(int capacity) : base(capacity)
	{
	}
}
