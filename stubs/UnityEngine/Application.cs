// Stand-in for Unity's Application: data folder setting, level loading, quitting and the player's facts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		static readonly List<string> levels = new List<string>();
		static bool quitSent;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void SendLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		/// <summary>UNITY_PERSISTENT_DATA_PATH if set, else ~/.formula-career.</summary>
		public static string persistentDataPath
		{
			get
			{
				var env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				return string.IsNullOrEmpty(env) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".formula-career") : env;
			}
		}
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		/// <summary>
		/// Fixed here; Unity returns the version set in the player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static NetworkReachability internetReachability { get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; } }
		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static string loadedLevelName { get; private set; } = "";
		public static int loadedLevel { get { return levels.IndexOf(loadedLevelName); } }

		public static void LoadLevel(int index) { LoadLevel(index >= 0 && index < levels.Count ? levels[index] : index.ToString()); }

		/// <summary>No scene content exists: at the end of the frame, as in Unity, destroys what DontDestroyOnLoad did not keep and tells the rest.</summary>
		public static void LoadLevel(string name)
		{
			if (!levels.Contains(name)) levels.Add(name);
			loadedLevelName = name;
			levelPending = true;
		}

		internal static bool levelPending;

		internal static void FinishLevelLoad()
		{
			levelPending = false;
			foreach (var go in Engine.SceneObjects().Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray())
				Object.DestroyNow(go);
			Engine.levelLoadTime = Time.time;
			foreach (var go in Engine.SceneObjects().ToArray())
				if (go.activeInHierarchy)
					foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
						if (!mb.destroyed && mb.isActiveAndEnabled) Lifecycle.CallMessage(mb, "OnLevelWasLoaded", loadedLevel);
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
			if (quitSent) return;
			quitSent = true;
			foreach (var go in Engine.SceneObjects().ToArray())
				foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
					if (!mb.destroyed) Lifecycle.CallMessage(mb, "OnApplicationQuit");
		}

		/// <summary>
		/// Only logs the URL; Unity opens it, for instance in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		/// <summary>The renderer's stand-in: a blank PNG of the screen's size in the data folder.</summary>
		public static void CaptureScreenshot(string filename) { File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(persistentDataPath).FullName, filename), new Texture2D(Screen.width, Screen.height).EncodeToPNG()); }

		internal static void ResetState()
		{
			levels.Clear();
			loadedLevelName = "";
			levelPending = false;
			quitSent = false;
		}
	}
}
