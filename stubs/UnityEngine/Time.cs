// Stand-in for Unity's Time: advanced by EngineHost.frame; scaled time, unscaled time, fixed steps.
namespace UnityEngine
{
	public static class Time
	{
		internal static float scaledTime, dt, unscaled, fixedTimeNow;
		internal static bool inFixed;
		public static float time { get { return inFixed ? fixedTimeNow : scaledTime; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
		public static float unscaledTime { get { return unscaled; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		internal static void reset() {
			scaledTime = dt = unscaled = fixedTimeNow = 0;
			inFixed = false; fixedDeltaTime = 0.02f; timeScale = 1; frameCount = 0;
		}
	}
}
