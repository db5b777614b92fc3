// Stand-in for UnityEngine's Random: seeded, so a run repeats; the host reseeds it through seed.
namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random (0);

		public static int seed { set { rng = new System.Random (value); } }

		public static float value { get { return (float)rng.NextDouble (); } }
		public static float Range (float min, float max){ return min + (max - min) * value; }
		// max exclusive
		public static int Range (int min, int max){ return max > min ? rng.Next (min, max) : min; }

		public static Vector3 onUnitSphere {
			get {
				while (true){
					Vector3 v = new Vector3 (Range (-1f, 1f), Range (-1f, 1f), Range (-1f, 1f));
					float m = v.magnitude;
					if (m > 1e-3f && m <= 1) return v / m;
				}
			}
		}
	}
}
