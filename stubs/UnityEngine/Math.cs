// Stand-in for the Unity engine (UnityEngine): vectors, colour, layer masks, time and the log.
using System;

namespace UnityEngine
{
	/// <summary>
	/// As record structs, Vector2 and Vector3 compare exactly with ==, unlike Unity, whose ==
	/// treats vectors about 1e-5 apart as equal.
	/// </summary>
	public record struct Vector2(float x, float y)
	{
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 down => new Vector2(0, -1);
		public float magnitude => MathF.Sqrt(x * x + y * y);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public override string ToString() => $"({x:0.##}, {y:0.##})";
	}

	public record struct Vector3(float x, float y, float z)
	{
		public Vector3(float x, float y) : this(x, y, 0)
		{
		}

		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		/// <summary>
		/// Prints only x and y, unlike Unity, which prints z too.
		/// </summary>
		public override string ToString() => $"({x:0.##}, {y:0.##})";
	}

	public record struct Color(float r, float g, float b, float a);

	public struct LayerMask
	{
		private int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public static class Mathf
	{
		public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
	}

	/// <summary>The host advances the clock.</summary>
	public static class Time
	{
		public static float time;
		public static float fixedDeltaTime = 0.02f;
	}

	public static class Debug
	{
		public static void LogError(object message) => Console.Error.WriteLine(message);
		public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
	}
}
