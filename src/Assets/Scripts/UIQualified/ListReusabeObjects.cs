/*
 * Active objects live in a list addressed by index, and retired ones wait on a stack.
 * NewReusableObject reuses the last one retired before it calls create, then appends the object to
 * the active list.
 */
using System;
using System.Collections.Generic;

// A pool of list objects (rows, cells, bubbles): retired objects are handed out again before new ones are created.
public class ListReusabeObjects<T>
{
	readonly List<T> activeObjects;
	readonly Stack<T> retiredObjects = new Stack<T>();
	readonly Func<T> create;
	readonly Action<T> retire;

	public ListReusabeObjects(int initialCapacity, Func<T> create, Action<T> retire)
	{
		activeObjects = new List<T>(initialCapacity);
		this.create = create;
		this.retire = retire;
	}

	public int ActiveObjectsCount { get { return activeObjects.Count; } }

	public T GetActiveObjectAtIndex(int index)
	{
		return activeObjects[index];
	}

	public T NewReusableObject()
	{
		// Reuse is last in, first out: retire A, then B, and the next call returns B.
		T obj = retiredObjects.Count > 0 ? retiredObjects.Pop() : create();
		activeObjects.Add(obj);
		return obj;
	}

	public void RetireActiveObjectAtIndex(int index)
	{
		T obj = activeObjects[index];
		activeObjects.RemoveAt(index);
		if (retire != null) retire(obj);
		retiredObjects.Push(obj);
	}

	public void RetireAllObjects()
	{
		// Retiring from the end means no remaining index shifts, and each pass lowers the count
		// until the list is empty.
		while (activeObjects.Count > 0)
			RetireActiveObjectAtIndex(activeObjects.Count - 1);
	}
}
