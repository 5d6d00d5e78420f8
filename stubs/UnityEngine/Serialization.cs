// Stand-in for Unity's serialization: which fields are serialized, and Instantiate copying a hierarchy with them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialized
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		// Public fields and [SerializeField] private ones, not static, readonly, [NonSerialized] or of a type Unity cannot keep.
		internal static FieldInfo[] Fields(Type type)
		{
			if (cache.TryGetValue(type, out var found)) return found;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && CanSerialize(f.FieldType))
						list.Add(f);
			return cache[type] = list.ToArray();
		}

		internal static bool CanSerialize(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
			// Nested collections such as List<int[]> pass this check, though Unity does not
			// serialize a list or array of lists or arrays.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
			// Any struct passes here; Unity serializes only its own built-in structs and those
			// marked [Serializable].
			if (t.IsValueType) return true;
			if (t.IsAbstract || t.IsInterface || t.Namespace == "System" || t.Namespace?.StartsWith("System.") == true) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}
	}

	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
			{
				var copy = original.ShallowCopy();
				copy.CopiedFrom(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var root = CreateTree(sourceGo, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			root.name = sourceGo.name + "(Clone)";
			if (parent != null) root.transform.SetParent(parent, worldSpace);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			if (root.activeInHierarchy) Lifecycle.HierarchyActiveChanged(root, true);
			return map[original];
		}

		static GameObject CreateTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, false, source.transform is RectTransform);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelfFlag = source.activeSelf;
			map[source] = go;
			foreach (var c in source.components)
				map[c] = c is Transform ? go.transform : go.AttachComponent(c.GetType());
			foreach (var child in source.transform.children)
			{
				var copy = CreateTree(child.gameObject, map);
				copy.transform.SetParent(go.transform, false);
			}
			return go;
		}

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (var f in Serialized.Fields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				// A null field of a serializable class stays null in the copy; Unity gives such a
				// field an empty instance when it instantiates.
				case null: return null;
				case Object o: return o != null && map.TryGetValue(o, out var mapped) ? mapped : v;
				case string _: return v;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
					return arr;
				case IList list when v.GetType().IsGenericType:
					var copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (var item in list) copy.Add(CopyValue(item, map, depth));
					return copy;
			}
			var t = v.GetType();
			if (t.IsValueType || depth > 7) return v;
			var obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, obj, map, depth + 1);
			return obj;
		}
	}
}
