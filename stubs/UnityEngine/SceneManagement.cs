// Stand-in for Unity's SceneManagement: the game only names the namespace (a using), so it holds one empty type.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
