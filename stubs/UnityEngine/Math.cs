// Stand-in for Unity's math value types (Vector2/3/4, Quaternion, Color, Bounds, Mathf, Random): plain structs with the operators the game uses.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		/// <summary>
		/// Compares exactly, unlike Unity, whose == treats vectors within a tiny distance of each
		/// other as equal.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public override bool Equals(object other) { return other is Vector3 v && v == this; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + z + ", " + w + ")";
		}
	}

	/// <summary>A rotation about the z axis is all the game's 2D scene uses; x and y angles are kept for eulerAngles.</summary>
	public struct Quaternion
	{
		private Vector3 myEuler;

		public static Quaternion identity => new Quaternion();

		public Vector3 eulerAngles => myEuler;

		public static Quaternion Euler(float x, float y, float z)
		{
			return new Quaternion { myEuler = new Vector3(x, y, z) };
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			// Matches Unity only for a unit axis along x, y or z: Unity normalizes the axis, while
			// here it is only scaled by the angle.
			return Euler(axis.x * angle, axis.y * angle, axis.z * angle);
		}

		/// <summary>
		/// Rotates only about z, using the z Euler angle; Unity's operator applies the full 3D
		/// rotation, so x and y angles are ignored here.
		/// </summary>
		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			double angle = rotation.myEuler.z * Math.PI / 180.0;
			float cos = (float)Math.Cos(angle);
			float sin = (float)Math.Sin(angle);
			return new Vector3(point.x * cos - point.y * sin, point.x * sin + point.y * cos, point.z);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public static Color green => new Color(0, 1, 0, 1);

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
		public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

		public override string ToString()
		{
			return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
		}
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public Vector3 max => center + size / 2;
	}

	public static partial class Mathf
	{
		public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
		public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
	}

	public static partial class Random
	{
		private static readonly System.Random myRandom = new System.Random();

		/// <summary>Integer range: max exclusive, as Unity's.</summary>
		public static int Range(int min, int max) { return max <= min ? min : myRandom.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)myRandom.NextDouble() * (max - min); }
	}
}
