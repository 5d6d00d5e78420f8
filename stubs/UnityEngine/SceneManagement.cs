// Stand-in for Unity's SceneManagement: scenes by name on top of Application.LoadLevel (no scene content).
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string sceneName;
		internal int index;
		public string name { get { return sceneName; } }
		public int buildIndex { get { return index; } }
		public bool isLoaded { get { return true; } }
		public bool IsValid() { return sceneName != null; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return new Scene { sceneName = Application.loadedLevelName, index = Application.loadedLevel }; }
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Application.LoadLevel(sceneName);
			sceneLoaded?.Invoke(GetActiveScene(), mode);
		}
		public static void LoadScene(int sceneBuildIndex) { Application.LoadLevel(sceneBuildIndex); sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); return new AsyncOperation(); }
	}
}
