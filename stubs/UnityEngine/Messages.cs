// Part of the Unity engine stand-in: calls Unity's messages (Awake, Update, OnClick...) on behaviours by name, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			return cache[(type, name)] = list.ToArray();
		}

		public static bool Has(object target, string name) => Find(target.GetType(), name).Length > 0;

		/// Calls the method by name with the argument if it takes one; returns its result.
		public static object Invoke(object target, string name, object arg, out bool found)
		{
			found = false;
			MethodInfo[] methods = Find(target.GetType(), name);
			MethodInfo best = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { best = m; break; }
				if (ps.Length == 0 && best == null) best = m;
			}
			if (best == null) return null;
			found = true;
			try
			{
				return best.Invoke(target, best.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		/// Calls a message on a behaviour; a Start that is a coroutine is started as one.
		public static void Call(Component c, string name, object arg = null)
		{
			object result = Invoke(c, name, arg, out bool found);
			if (found && result is IEnumerator routine && c is MonoBehaviour mb && !c.destroyed) mb.StartCoroutine(routine);
		}

		/// SendMessage: every enabled-or-not MonoBehaviour on the object that has the method.
		public static bool Send(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				Invoke(c, name, arg, out bool found);
				received |= found;
			}
			return received;
		}
	}
}
