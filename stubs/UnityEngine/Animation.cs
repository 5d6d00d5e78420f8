// Stand-in for Unity's animation (Animation, AnimationClip, AnimationCurve) and NavMeshAgent: they keep state, nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		/// <summary>
		/// Does nothing here; Unity's SampleAnimation poses the GameObject as the clip stands at
		/// that time.
		/// </summary>
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class AnimationState
	{
		internal AnimationClip clipRef;
		internal float startedAt = float.NegativeInfinity;
		public AnimationClip clip { get { return clipRef; } }
		public float length { get { return clipRef.length; } }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		internal bool Playing { get { return enabled && (wrapMode == WrapMode.Loop || clipRef.wrapMode == WrapMode.Loop || Time.time - startedAt < length / Mathf.Max(Mathf.Abs(speed), 1e-6f)); } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip m_Animation;
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		[NonSerialized] Dictionary<string, AnimationState> states;

		public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new Dictionary<string, AnimationState>();
					foreach (var c in m_Animations.Concat(new[] { m_Animation }).Where(c => c != null))
						states[c.name] = new AnimationState { clipRef = c };
				}
				return states;
			}
		}

		public AnimationState this[string name] { get { return States.TryGetValue(name, out var s) ? s : null; } }
		public AnimationClip GetClip(string name) { return this[name]?.clip; }

		public bool isPlaying { get { return States.Values.Any(s => s.Playing); } }
		public bool Play() { return m_Animation != null && Play(m_Animation.name); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			var s = this[animation];
			if (s == null) return false;
			// Every state is stopped whatever the mode, unlike Unity, where StopSameLayer stops
			// only animations in the same layer.
			Stop();
			s.enabled = true; s.time = 0f; s.startedAt = Time.time;
			return true;
		}
		public void Stop() { foreach (var s in States.Values) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
		public IEnumerator GetEnumerator() { return States.Values.ToList().GetEnumerator(); }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { m_Keys = (Keyframe[])keys.Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
		public AnimationCurve() { m_Keys = new Keyframe[0]; }

		public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } set { m_Keys = (Keyframe[])value.Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			var t = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}

		// Cubic Hermite between the surrounding keys, clamped outside them.
		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[m_Keys.Length - 1].time) return m_Keys[m_Keys.Length - 1].value;
			int i = 0;
			while (m_Keys[i + 1].time < time) i++;
			Keyframe a = m_Keys[i], b = m_Keys[i + 1];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}

	public class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float acceleration = 8f;

		public Vector3 destination { get; set; }
		public NavMeshPath path { get; set; } = new NavMeshPath();
		/// <summary>
		/// Gives the destination itself, whereas Unity gives the next corner on the agent's path.
		/// </summary>
		public Vector3 steeringTarget { get { return destination; } }
		/// <summary>
		/// Always succeeds with a straight line from the agent, unlike Unity, which plans over the
		/// NavMesh and returns false when it finds no path.
		/// </summary>
		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) { path.corners = new[] { transform.position, targetPosition }; return true; }
	}
}
