using System.Collections.Generic;

// A list of GUID strings that grows past its first capacity.
public class ListNonGeneric
{
	private List<string> items;

	/// <summary>
	/// capacity only presizes; Add grows past it.
	/// </summary>
	public ListNonGeneric(int capacity)
	{
		items = new List<string>(capacity);
	}

	public int Count
	{
		get { return items.Count; }
	}

	public void Add(string item)
	{
		items.Add(item);
	}

	public bool Contains(string item)
	{
		return items.Contains(item);
	}

	public void Remove(string item)
	{
		// Removes the first match only, so a duplicate GUID stays.
		items.Remove(item);
	}
}
