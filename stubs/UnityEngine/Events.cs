// Stand-in for Unity's UnityEvents: UnityAction delegates and UnityEvent runtime listeners that Invoke runs.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		public abstract void RemoveAllListeners();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public override void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		/// <summary>
		/// There is no AddListener here, unlike Unity's UnityEvent&lt;T0&gt;, so Invoke always
		/// finds this list empty.
		/// </summary>
		[NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public override void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
	}
}
