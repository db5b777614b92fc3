// Stand-in for UnityEngine's Screen: a fixed size and the cursor flag.
namespace UnityEngine {
	public static class Screen {
		public static int width { get; } = 1024;
		public static int height { get; } = 768;
		public static bool showCursor { get; set; } = true;
	}
}
