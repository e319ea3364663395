// Stand-in for UnityEngine's value types and maths: Vector2, Vector3, Color, Rect, Mathf, Random.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero {
			get { return new Vector2 (0f, 0f); }
		}

		public float magnitude {
			get { return MathF.Sqrt (x * x + y * y); }
		}

		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		public static Vector2 operator / (Vector2 a, float d) { return new Vector2 (a.x / d, a.y / d); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z = 0f)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3 (0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3 (0f, 0f, -1f); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0f); }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color (1f, 1f, 1f); } }
		public static Color black { get { return new Color (0f, 0f, 0f); } }
		public static Color green { get { return new Color (0f, 1f, 0f); } }
		public static Color red { get { return new Color (1f, 0f, 0f); } }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf
	{
		public const float Rad2Deg = 180f / MathF.PI;
		public const float Deg2Rad = MathF.PI / 180f;

		public static float Abs (float f) { return MathF.Abs (f); }
		public static float Atan2 (float y, float x) { return MathF.Atan2 (y, x); }

		// critically damped spring towards target, reaching it in about smoothTime
		public static float SmoothDamp (float current, float target, ref float currentVelocity, float smoothTime)
		{
			float dt = Time.deltaTime;
			if (dt <= 0f) {
				return current;
			}
			float omega = 2f / MathF.Max (0.0001f, smoothTime);
			float x = omega * dt;
			float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float temp = (currentVelocity + omega * change) * dt;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			return target + (change + temp) * decay;
		}
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random ();

		// max exclusive
		public static int Range (int min, int max)
		{
			return max <= min ? min : random.Next (min, max);
		}

		// max inclusive
		public static float Range (float min, float max)
		{
			return min + (float)random.NextDouble () * (max - min);
		}
	}
}
