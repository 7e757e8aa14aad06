// Part of the Unity engine stand-in: Instantiate as a deep copy of a hierarchy. Serialized fields are copied, references to objects
// inside the copied hierarchy are pointed at their copies, and references outside it (other objects, assets) are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies in two passes inside Engine.BuildAwake: CopyHierarchy first creates every game object
	/// and component of the copy and records each original against its copy in the map, and only
	/// then are component fields copied, so a reference to any part of the hierarchy, even a later
	/// child, resolves to its copy. Engine types keep all writable fields and game types keep the
	/// fields UnitySerializationRules accepts. Lists, arrays and serializable classes are copied in
	/// depth, while other objects are shared.
	/// </summary>
	internal static class Cloner
	{
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>(), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<object, object>();
			GameObject root = null;
			Engine.BuildAwake(() =>
			{
				root = CopyHierarchy(source, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
				root.name = source.name + "(Clone)";
				Transform t = root.transform, s = source.transform;
				if (position.HasValue)
				{
					t.SetParent(parent, false);
					t.position = position.Value;
					t.rotation = rotation ?? Quaternion.identity;
				}
				else if (worldSpace && parent != null || parent == null)
				{
					t.SetParent(parent, false);
					t.position = s.position; t.rotation = s.rotation;
				}
				else t.SetParent(parent, false);
			});
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, isStatic = source.isStatic };
			copy.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = copy;
			foreach (Component c in source.components)
			{
				if (c.destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_GameObject = copy;
				if (cc is Transform tr) { copy.m_Transform = tr; copy.components.Insert(0, cc); }
				else copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject cg = CopyHierarchy(child.gameObject, map);
				cg.transform.m_Parent = copy.transform;
				copy.transform.children.Add(cg.transform);
			}
			foreach (Component c in copy.components) Engine.OnComponentAdded(c);
			return copy;
		}

		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsLiteral) continue;
					// The engine's own types keep all their state; the game's keep what Unity serializes.
					if (t.Assembly == engine ? !f.IsInitOnly : UnitySerializationRules.IsSerializedField(f)) list.Add(f);
				}
			return fieldCache[type] = list.ToArray();
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			switch (value)
			{
				case null: return null;
				case string _: return value;
				case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
				case Delegate d: return Remap(d, map);
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || depth > 10) return value;
			if (t.IsArray)
			{
				var src = (Array)value;
				Array arr = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (t.Assembly == engine && t.IsValueType) return value;
			if (t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				object copy = t.IsValueType ? value : (t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t));
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}

		static Delegate Remap(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (Delegate single in d.GetInvocationList())
			{
				Delegate one = single.Target != null && map.TryGetValue(single.Target, out object target)
					? Delegate.CreateDelegate(single.GetType(), target, single.Method)
					: single;
				result = Delegate.Combine(result, one);
			}
			return result;
		}
	}
}
