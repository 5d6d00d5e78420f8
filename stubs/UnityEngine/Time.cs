// Stand-in for Unity's Time: frame times from the real clock, set by the Engine frame loop.
namespace UnityEngine
{
	public static class Time
	{
		internal static float frameDelta;
		internal static bool inFixedUpdate;

		public static float deltaTime { get { return inFixedUpdate ? fixedDeltaTime : frameDelta; } }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// No smoothing here, unlike Unity, which averages deltaTime over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return frameDelta; } }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)Engine.clock.Elapsed.TotalSeconds; } }
	}
}
