// Stand-in for UnityEngine's Input: axes, buttons and the mouse as the host sets them.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		internal static Dictionary<string, float> axes = new Dictionary<string, float> ();
		internal static HashSet<string> held = new HashSet<string> (), down = new HashSet<string> ();

		public static Vector3 mousePosition { get; internal set; }

		public static float GetAxis (string axisName){
			float v;
			axes.TryGetValue (axisName, out v);
			return v;
		}
		public static bool GetButton (string buttonName){ return held.Contains (buttonName); }
		// true in the frame of the press
		public static bool GetButtonDown (string buttonName){ return down.Contains (buttonName); }
	}
}
