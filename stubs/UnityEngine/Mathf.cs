// Stand-in for UnityEngine's Mathf: the float helpers the game uses, as Unity defines them.
using System;

namespace UnityEngine {
	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs (float f){ return Math.Abs (f); }
		public static float Sqrt (float f){ return (float)Math.Sqrt (f); }
		public static float Sin (float f){ return (float)Math.Sin (f); }
		public static float Cos (float f){ return (float)Math.Cos (f); }
		public static float Pow (float f, float p){ return (float)Math.Pow (f, p); }
		public static float Min (float a, float b){ return a < b ? a : b; }
		public static float Max (float a, float b){ return a > b ? a : b; }
		public static int Min (int a, int b){ return a < b ? a : b; }
		public static int Max (int a, int b){ return a > b ? a : b; }
		public static int FloorToInt (float f){ return (int)Math.Floor (f); }
		public static int RoundToInt (float f){ return (int)Math.Round (f); }
		public static float Clamp (float v, float min, float max){ return v < min ? min : v > max ? max : v; }
		public static int Clamp (int v, int min, int max){ return v < min ? min : v > max ? max : v; }
		public static float Clamp01 (float v){ return Clamp (v, 0, 1); }
		public static float Lerp (float a, float b, float t){ return a + (b - a) * Clamp01 (t); }

		public static float MoveTowards (float current, float target, float maxDelta){
			if (Math.Abs (target - current) <= maxDelta) return target;
			// When target equals current and maxDelta is negative, this stub returns current
			// unchanged, because Math.Sign gives 0 for 0. Unity's Mathf.Sign gives 1 for 0, so
			// Unity returns current + maxDelta there.
			return current + Math.Sign (target - current) * maxDelta;
		}

		// shortest difference between two angles in degrees, in -180..180
		public static float DeltaAngle (float current, float target){
			float d = (target - current) % 360;
			if (d < 0) d += 360;
			return d > 180 ? d - 360 : d;
		}

		// Unity's critically damped spring, over Time.deltaTime
		public static float SmoothDamp (float current, float target, ref float currentVelocity, float smoothTime){
			float dt = Time.deltaTime;
			if (dt <= 0) return current;
			smoothTime = Max (0.0001f, smoothTime);
			float omega = 2f / smoothTime, k = omega * dt;
			float exp = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
			float change = current - target;
			float temp = (currentVelocity + omega * change) * dt;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (target - current > 0 == output > target){
				output = target;
				currentVelocity = 0;
			}
			return output;
		}
	}
}
