// Stand-in for the Unity engine: Time, a simulated clock advanced only by EngineLoop.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt; deltaTime = dt * timeScale; time += deltaTime;
		}
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; }
	}
}
