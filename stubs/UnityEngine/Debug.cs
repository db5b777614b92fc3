// Stand-in for UnityEngine's Debug: Log prints, lines are not drawn.
using System;

namespace UnityEngine {
	public static class Debug {
		public static void Log (object message){ Console.WriteLine (message); }
		public static void DrawLine (Vector3 start, Vector3 end, Color color = default (Color)){}
	}
}
