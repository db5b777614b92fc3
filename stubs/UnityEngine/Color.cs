// Stand-in for UnityEngine's Color: an RGBA colour of floats.
namespace UnityEngine {
	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a){ this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1){}

		public static Color black { get { return new Color (0, 0, 0); } }
		public static Color white { get { return new Color (1, 1, 1); } }
		public static Color blue { get { return new Color (0, 0, 1); } }
		public static Color yellow { get { return new Color (1, 0.92f, 0.016f); } }

		public static Color Lerp (Color a, Color b, float t){
			t = Mathf.Clamp01 (t);
			return new Color (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color operator * (Color a, Color b){ return new Color (a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
		public static Color operator * (Color a, float d){ return new Color (a.r * d, a.g * d, a.b * d, a.a * d); }
		public static Color operator * (float d, Color a){ return a * d; }
	}
}
