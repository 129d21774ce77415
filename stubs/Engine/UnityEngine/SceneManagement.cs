// Stand-in for the Unity engine: the namespace src/ imports; nothing in it is called.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
