// Stand-in for UnityEngine's Time: game time that the frame loop advances, scaled by timeScale.
namespace UnityEngine {
	public static class Time {
		public static float time { get; internal set; }
		// the fixed step inside FixedUpdate
		public static float deltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		// real time, unscaled
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - Engine.levelStart; } }
	}
}
