// Stand-in for UnityEngine's LayerMask: the project's layer names.
using System;

namespace UnityEngine {
	public struct LayerMask {
		static readonly string[] names = { "Default", null, null, null, null, null, null, null, "Player", "Wheel", "NoCollide", "Ground" };

		public static int NameToLayer (string layerName){ return Array.IndexOf (names, layerName); }
	}
}
