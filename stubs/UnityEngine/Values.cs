// Stand-in for the Unity engine: value types, math, time, curves, attributes.
using System;
using System.Linq;

namespace UnityEngine
{
	public record struct Rect(float x, float y, float width, float height);
	public record struct Vector2(float x, float y);
	public record struct Vector2Int(int x, int y)
	{
		public static Vector2Int operator +(Vector2Int a, Vector2Int b) => new(a.x + b.x, a.y + b.y);
	}
	public record struct Keyframe(float time, float value);

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 zero => default;
		public static Vector3 one => new(1, 1, 1);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	}

	public record struct Quaternion(float x, float y, float z, float w)
	{
		public static Quaternion identity => new(0, 0, 0, 1);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

		public static Quaternion Euler(float x, float y, float z)
		{
			float r = MathF.PI / 360, sx = MathF.Sin(x * r), cx = MathF.Cos(x * r), sy = MathF.Sin(y * r), cy = MathF.Cos(y * r), sz = MathF.Sin(z * r), cz = MathF.Cos(z * r);
			return new(sx * cy * cz + cx * sy * sz, cx * sy * cz - sx * cy * sz, cx * cy * sz - sx * sy * cz, cx * cy * cz + sx * sy * sz);
		}
	}

	public record struct Color(float r, float g, float b, float a = 1)
	{
		public static Color white => new(1, 1, 1);
	}

	public static class Mathf
	{
		public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
		public static float Clamp01(float v) => Clamp(v, 0, 1);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
	}

	public static class Random
	{
		static readonly System.Random _random = new();
		/// <summary>
		/// Never returns max exactly, while Unity's float Range includes max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
		/// <summary>
		/// For max below min this returns min; Unity returns a value between them.
		/// </summary>
		public static int Range(int min, int max) => max > min ? _random.Next(min, max) : min;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	public static class Application
	{
		public static string absoluteURL { get; set; } = "";
	}

	public class AnimationCurve
	{
		readonly Keyframe[] _keys;
		public AnimationCurve(params Keyframe[] keys) => _keys = keys.OrderBy(k => k.time).ToArray();
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new(new(t0, v0), new(t1, v1));

		/// <summary>
		/// Interpolates in straight lines between keys. Unity interpolates with tangents, which
		/// Keyframe(time, value) sets to zero, giving an eased curve.
		/// </summary>
		public float Evaluate(float time)
		{
			if (_keys.Length == 0)
				return 0;
			if (time <= _keys[0].time)
				return _keys[0].value;
			for (int i = 1; i < _keys.Length; i++)
			{
				var (a, b) = (_keys[i - 1], _keys[i]);
				if (time <= b.time)
					return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
			}
			return _keys[^1].value;
		}
	}

	public class SerializeField : Attribute
	{
	}

	public class Space : Attribute
	{
		public Space(float height = 0)
		{
		}
	}

	public class ExecuteInEditMode : Attribute
	{
	}

	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type)
		{
		}
	}
}
