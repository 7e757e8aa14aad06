// Part of the Unity engine stand-in: coroutines, their yield instructions, and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Runs each coroutine as a stack of enumerators, stepped until its next yield. A yielded
	/// enumerator is pushed and stepped at once. Any other yield sets the phase (update, fixed
	/// update or end of frame) and a wait test that Resume checks before stepping again. An
	/// exception from the routine is logged and ends the coroutine. Invoke entries keep a due time
	/// and run in due order once Time.time reaches it.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get; protected set; }
		public virtual float progress { get; protected set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		internal void Finish()
		{
			isDone = true; progress = 1f;
			completed?.Invoke(this);
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator root;
		internal string methodName;
		internal bool finished;
		internal Func<bool> waiting;
		internal Coroutines.Phase phase;
	}

	internal sealed class Coroutines
	{
		internal enum Phase { Update, Fixed, EndOfFrame }
		readonly List<Coroutine> running = new List<Coroutine>();

		public void Clear() => running.Clear();

		public Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, root = routine };
			c.stack.Push(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		public void Stop(Coroutine c) { c.finished = true; running.Remove(c); }
		public void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in running.Where(c => c.owner == (object)owner && (c.root == routine || c.stack.Contains(routine))).ToArray()) Stop(c);
		}
		public void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in running.Where(c => c.owner == (object)owner && c.methodName == methodName).ToArray()) Stop(c);
		}
		public void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running.Where(c => c.owner == (object)owner).ToArray()) Stop(c);
		}

		public void Resume(Phase phase)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.finished || c.phase != phase) continue;
				if (c.waiting != null && c.waiting()) continue;
				Step(c);
			}
		}

		/// Runs the coroutine until its next yield and decides what it waits for.
		void Step(Coroutine c)
		{
			while (!c.finished)
			{
				if (c.owner.destroyed) { Stop(c); return; }
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop(c);
					return;
				}
				if (c.finished) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Stop(c); return; }
					continue;
				}
				object y = top.Current;
				c.waiting = null;
				c.phase = Phase.Update;
				switch (y)
				{
					case null:
						break;
					case WaitForSeconds w:
						float until = Time.time + w.seconds;
						c.waiting = () => Time.time < until - 1E-5f;
						break;
					case WaitForEndOfFrame _:
						c.phase = Phase.EndOfFrame;
						break;
					case WaitForFixedUpdate _:
						c.phase = Phase.Fixed;
						break;
					case Coroutine other:
						c.waiting = () => !other.finished;
						break;
					case AsyncOperation op:
						c.waiting = () => !op.isDone;
						break;
					case IEnumerator nested:
						c.stack.Push(nested);
						continue;
				}
				return;
			}
		}
	}

	internal sealed class Invokes
	{
		sealed class Entry { public MonoBehaviour owner; public string method; public float time; public float repeat; }
		readonly List<Entry> entries = new List<Entry>();

		public void Clear() => entries.Clear();
		public void Add(MonoBehaviour owner, string method, float delay, float repeat)
			=> entries.Add(new Entry { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
		public void Cancel(MonoBehaviour owner, string method) => entries.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		public bool IsInvoking(MonoBehaviour owner, string method) => entries.Any(e => e.owner == (object)owner && (method == null || e.method == method));

		public void Run()
		{
			foreach (Entry e in entries.Where(e => e.time <= Time.time + 1E-5f).OrderBy(e => e.time).ToArray())
			{
				if (!entries.Contains(e)) continue;
				if (e.owner.destroyed) { entries.Remove(e); continue; }
				if (e.repeat > 0f) e.time += e.repeat; else entries.Remove(e);
				if (!e.owner.gameObject.activeInHierarchy) continue;
				Messages.Invoke(e.owner, e.method, null, out bool found);
				if (!found) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
			}
		}
	}
}
