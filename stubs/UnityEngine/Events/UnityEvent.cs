// Part of the Unity engine stand-in: UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase
	{
		public abstract int GetPersistentEventCount();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		// Listeners wired in a scene or prefab; Instantiate copies them, as Unity copies persistent listeners.
		[SerializeField] List<UnityAction> m_Calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => m_Calls.Add(call);
		public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
		public void RemoveAllListeners() => m_Calls.Clear();
		/// <summary>
		/// This count includes listeners added at runtime with AddListener, and the generic
		/// versions below count the same way. Unity counts only the persistent listeners set up in
		/// the Inspector.
		/// </summary>
		public override int GetPersistentEventCount() => m_Calls.Count;
		public void Invoke() { foreach (UnityAction a in m_Calls.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		[SerializeField] List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);
		public void RemoveAllListeners() => m_Calls.Clear();
		public override int GetPersistentEventCount() => m_Calls.Count;
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Calls.ToArray()) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		[SerializeField] List<UnityAction<T0, T1>> m_Calls = new List<UnityAction<T0, T1>>();
		public void AddListener(UnityAction<T0, T1> call) => m_Calls.Add(call);
		public void RemoveListener(UnityAction<T0, T1> call) => m_Calls.Remove(call);
		public void RemoveAllListeners() => m_Calls.Clear();
		public override int GetPersistentEventCount() => m_Calls.Count;
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in m_Calls.ToArray()) a(arg0, arg1); }
	}
}
