// Stand-in for how Unity calls a MonoBehaviour's messages (Awake, OnEnable, OnDisable, OnDestroy...) as objects come and go.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
			return methods[(type, name)] = m;
		}

		// Calls the named message if the behaviour has it; a returned enumerator runs as a coroutine.
		internal static bool CallMessage(MonoBehaviour mb, string name, params object[] args)
		{
			var m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			var ps = m.GetParameters();
			var callArgs = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				callArgs[i] = args != null && i < args.Length ? args[i] : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
			try
			{
				if (m.Invoke(mb, callArgs) is IEnumerator routine && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				CallMessage(mb, "Awake");
			}
			if (!mb.destroyed && mb.enabled && !mb.enableNotified && mb.gameObject.activeInHierarchy)
			{
				mb.enableNotified = true;
				CallMessage(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.enableNotified) return;
			mb.enableNotified = false;
			CallMessage(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled) Activate(mb); else Disable(mb);
		}

		internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
		{
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (mb.destroyed) continue;
				if (nowActive) Activate(mb);
				else { Disable(mb); mb.StopAllCoroutines(); }
			}
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) HierarchyActiveChanged(child.gameObject, nowActive);
		}

		internal static void Destroying(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			Disable(mb);
			mb.StopAllCoroutines();
			if (mb.awoken) CallMessage(mb, "OnDestroy");
			mb.destroyed = true;
			Engine.Unregister(mb);
		}
	}
}
