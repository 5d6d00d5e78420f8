// Stand-in for Unity's player loop (not Unity API): the start program and tests drive frames through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
		internal static readonly Stopwatch clock = Stopwatch.StartNew();
		internal static float levelLoadTime;
		static double lastFrame;

		/// <summary>Set by Application.Quit().</summary>
		public static bool QuitRequested { get; internal set; }

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void Unregister(GameObject go) { objects.Remove(go); }
		internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }
		internal static void Unregister(MonoBehaviour mb) { behaviours.Remove(mb); }
		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToArray(); }
		internal static void QueueDestroy(Object obj, float delay) { pendingDestroys.Add((obj, Time.time + delay)); }

		/// <summary>One frame: time, FixedUpdate, Start then Update, coroutines, LateUpdate, destroys, then posted actions.</summary>
		public static void Frame()
		{
			var now = clock.Elapsed.TotalSeconds;
			var real = (float)(now - lastFrame);
			lastFrame = now;
			Time.frameCount++;
			Time.unscaledDeltaTime = real;
			Time.unscaledTime += real;
			Time.frameDelta = Math.Min(real, Time.maximumDeltaTime) * Time.timeScale;
			Time.time += Time.frameDelta;

			// FixedUpdate runs exactly once per frame and fixedTime always steps by
			// fixedDeltaTime, whatever time has passed; Unity runs it as many times as fit the
			// elapsed game time, possibly none.
			Time.inFixedUpdate = true;
			Time.fixedTime += Time.fixedDeltaTime;
			foreach (var mb in Live()) if (mb.started) Lifecycle.CallMessage(mb, "FixedUpdate");
			Time.inFixedUpdate = false;

			foreach (var mb in Live())
			{
				if (mb.started) continue;
				mb.started = true;
				Lifecycle.CallMessage(mb, "OnApplicationPause", false);
				Lifecycle.CallMessage(mb, "OnApplicationFocus", true);
				if (mb.isActiveAndEnabled) Lifecycle.CallMessage(mb, "Start");
			}
			foreach (var mb in Live()) if (mb.started) Lifecycle.CallMessage(mb, "Update");
			Coroutines.RunDue();
			foreach (var mb in Live()) if (mb.started) Lifecycle.CallMessage(mb, "LateUpdate");
			RunDestroys();

			for (int n = posted.Count; n > 0 && posted.TryDequeue(out var action); n--)
			{
				try { action(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			RunDestroys();
			if (Application.levelPending) Application.FinishLevelLoad();
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (var mb in behaviours.ToArray())
				if (!mb.destroyed && mb.enableNotified && mb.isActiveAndEnabled) yield return mb;
		}

		static void RunDestroys()
		{
			var due = pendingDestroys.Where(d => d.at <= Time.time).ToArray();
			pendingDestroys.RemoveAll(d => d.at <= Time.time);
			foreach (var d in due) Object.DestroyNow(d.obj);
		}

		/// <summary>Runs frames until done() or the timeout (real seconds); returns done().</summary>
		public static bool RunUntil(Func<bool> done, float timeoutSeconds)
		{
			var until = clock.Elapsed.TotalSeconds + timeoutSeconds;
			while (!done())
			{
				if (clock.Elapsed.TotalSeconds >= until) return done();
				Frame();
				Thread.Sleep(1);
			}
			return true;
		}

		/// <summary>Thread-safe: the action runs on the main thread in the next frame, in posting order.</summary>
		public static void Post(Action action) { posted.Enqueue(action); }

		/// <summary>Destroys every object and clears the engine's state.</summary>
		public static void Reset()
		{
			for (int round = 0; round < 10 && objects.Count > 0; round++)
				foreach (var go in objects.Where(g => g.transform.parent == null).ToArray()) Object.DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			Coroutines.running.Clear();
			pendingDestroys.Clear();
			while (posted.TryDequeue(out _)) { }
			Time.frameCount = 0;
			Time.time = Time.unscaledTime = Time.fixedTime = 0f;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Time.maximumDeltaTime = 0.3333333f;
			Time.frameDelta = Time.unscaledDeltaTime = 0f;
			levelLoadTime = 0f;
			lastFrame = clock.Elapsed.TotalSeconds;
			QuitRequested = false;
			Application.ResetState();
			Resources.ClearCache();
			PlayerPrefs.ClearCache();
		}
	}
}
