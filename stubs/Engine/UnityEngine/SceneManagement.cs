// Stand-in for the Unity engine: the one scene, holding the loop's root objects.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public GameObject[] GetRootGameObjects() => EngineLoop.Roots.ToArray();
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene();
	}
}
