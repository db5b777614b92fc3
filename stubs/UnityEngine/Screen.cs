// Stand-in for UnityEngine's Screen: the size the host sets.
namespace UnityEngine {
	public static class Screen {
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static bool showCursor { get; set; } = true;
	}
}
