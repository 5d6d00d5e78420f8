// Stand-in for Unity's coroutine scheduler and its yield instructions (WaitForSeconds, Coroutine, AsyncOperation...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waitingOn;
		internal int resumeFrame;
		internal double resumeAt;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		internal Coroutine() { }
	}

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
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Starts true here, so yielding on it resumes next frame; Unity's stays false until the
		/// operation completes.
		/// </summary>
		public bool isDone { get; internal set; } = true;
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(Func<Coroutine, bool> which)
		{
			foreach (var c in running.Where(which).ToArray()) { c.done = true; running.Remove(c); }
		}

		// Runs the coroutine to its next yield and notes what it waits for.
		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); c.done = true; running.Remove(c); return; }
			if (c.done) return;
			if (!more) { Finish(c); return; }
			var y = c.routine.Current;
			c.waitingOn = null;
			c.resumeFrame = Time.frameCount + 1;
			c.resumeAt = 0;
			// WaitForEndOfFrame and WaitForFixedUpdate have no case, so they resume next frame as
			// null does. Unity resumes them at the frame's end or after the next physics step.
			switch (y)
			{
				// Counts real time, unlike Unity's WaitForSeconds, which counts scaled game time.
				case WaitForSeconds w: c.resumeAt = Time.realtimeSinceStartup + w.seconds; break;
				case Coroutine child: Wait(c, child); break;
				case IEnumerator nested when !(nested is CustomYieldInstruction): Wait(c, Start(c.owner, nested, null)); break;
				case AsyncOperation _:
				case CustomYieldInstruction _: c.waitingOn = y; break;
			}
		}

		static void Wait(Coroutine c, Coroutine child)
		{
			if (child == null || child.done) return;
			c.waitingOn = child;
			child.waiters.Add(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
			foreach (var w in c.waiters)
				if (!w.done && w.waitingOn == c) { w.waitingOn = null; Step(w); }
		}

		internal static void RunDue()
		{
			foreach (var c in running.ToArray())
			{
				if (c.done || c.waitingOn is Coroutine) continue;
				if (c.owner.destroyed) { c.done = true; running.Remove(c); continue; }
				if (c.resumeFrame > Time.frameCount || c.resumeAt > Time.realtimeSinceStartup) continue;
				if (c.waitingOn is AsyncOperation op && !op.isDone) continue;
				if (c.waitingOn is CustomYieldInstruction cy && cy.keepWaiting) continue;
				Step(c);
			}
		}
	}
}
