using System;
using System.Collections.Generic;

// A pool of objects: new ones are made by the given function only when no retired one is left to reuse.
public class ListReusabeObjects<T> where T : class
{
	private List<T> active;
	private Stack<T> retired;
	private Func<T> create;
	private Action<T> retire;

	public ListReusabeObjects(int capacity, Func<T> create, Action<T> retire)
	{
		active = new List<T>(capacity);
		retired = new Stack<T>(capacity);
		this.create = create;
		this.retire = retire;
	}

	public int ActiveObjectsCount
	{
		get { return active.Count; }
	}

	public T NewReusableObject()
	{
		T obj = retired.Count > 0 ? retired.Pop() : create();
		active.Add(obj);
		return obj;
	}

	public T GetActiveObjectAtIndex(int index)
	{
		return active[index];
	}

	public void RetireActiveObjectAtIndex(int index)
	{
		T obj = active[index];
		active.RemoveAt(index);
		if (retire != null)
		{
			retire(obj);
		}
		retired.Push(obj);
	}

	public void RetireAllObjects()
	{
		while (active.Count > 0)
		{
			RetireActiveObjectAtIndex(active.Count - 1);
		}
	}
}
