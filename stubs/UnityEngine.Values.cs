// Stand-in for the game engine's value types and math (UnityEngine): vectors, rotations, colours,
// Mathf and Random, with only the members that the game's scripts call.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y) : this(x, y, 0f) { }
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
	}

	// Holds its Euler angles: the scripts only make rotations from angles and pass them on.
	public struct Quaternion {
		/// <summary>
		/// Unity's Quaternion keeps x, y, z and w, but this keeps the angles exactly as given, so
		/// reading localRotation back never normalizes them.
		/// </summary>
		internal Vector3 euler;
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { euler = new Vector3(x, y, z) };
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color HSVToRGB(float H, float S, float V) {
			float h = (H - (float)Math.Floor(H)) * 6f, f = h - (int)h;
			float p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
			switch ((int)h % 6) {
				case 0: return new Color(V, t, p);
				case 1: return new Color(q, V, p);
				case 2: return new Color(p, V, t);
				case 3: return new Color(p, q, V);
				case 4: return new Color(t, p, V);
				default: return new Color(V, p, q);
			}
		}

		public static void RGBToHSV(Color rgb, out float H, out float S, out float V) {
			float max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b)), d = max - Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));
			V = max;
			S = max == 0 ? 0 : d / max;
			if (d == 0) H = 0;
			else if (max == rgb.r) H = ((rgb.g - rgb.b) / d + 6) % 6 / 6;
			else if (max == rgb.g) H = ((rgb.b - rgb.r) / d + 2) / 6;
			else H = ((rgb.r - rgb.g) / d + 4) / 6;
		}
	}

	public static class Mathf {
		public const float Rad2Deg = (float)(180 / Math.PI);
		public const float Deg2Rad = (float)(Math.PI / 180);
		public static float Abs(float f) => Math.Abs(f);
		public static float Atan(float f) => (float)Math.Atan(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Sign(float f) => f >= 0 ? 1f : -1f;
	}

	public static class Random {
		static readonly System.Random generator = new System.Random();

		// Both bounds can come out.
		public static float Range(float min, float max) => min + (max - min) * (generator.Next(16777217) / 16777216f);

		// The top is left out.
		public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax) {
			Color color = Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
			color.a = Range(alphaMin, alphaMax);
			return color;
		}
	}
}
