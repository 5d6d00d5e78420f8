// Stand-in for Unity's SceneManagement: scenes by name on top of Application.LoadLevel (no scene content).
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string sceneName;
		internal int index;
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
	}
}
