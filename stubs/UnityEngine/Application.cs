// Stand-in for UnityEngine's Application: scene loading through the host's registered scene builders.
using System;

namespace UnityEngine {
	public static class Application {
		// at the end of the frame
		public static void LoadLevel (string name){ Engine.pendingLevel = name; }
		public static bool CanStreamedLevelBeLoaded (string levelName){ return Engine.scenes.ContainsKey (levelName); }
		public static float GetStreamProgressForLevel (string levelName){ return 1; }
		public static void OpenURL (string url){ Console.WriteLine ("OpenURL " + url); }
	}
}
