using UnityEngine;

namespace Utility
{
	public static partial class Math
	{
		/// <summary>True with chance fRate out of fMax.</summary>
		public static bool IsInRandom(float fRate, float fMax = 1f)
		{
			return Random.Range(0f, fMax) < fRate;
		}

		/// <summary>
		/// A stat at a level and grade: the base grows 0.8% per level step, where each grade G
		/// starts 5G^2 - 6G + 1 steps up (grade 1, level 1 is the base itself).
		/// </summary>
		public static double GetCalcStat_ToDouble(double fBase, float fLevel, float fGrade)
		{
			double steps = (5.0 * fGrade * fGrade - 6.0 * fGrade + 1.0) + (fLevel - 1.0);
			return fBase * System.Math.Pow(1.008, steps);
		}

		public static float GetCalcStat(float fBase, float fLevel, float fGrade)
		{
			return (float)GetCalcStat_ToDouble(fBase, fLevel, fGrade);
		}

		/// <summary>
		/// The point at fraction t of the length of the cubic Bezier p0..p3 (constant speed along the
		/// curve), measured over iSteps * 8 segments; prev keeps the last point (xyz) and curve parameter (w).
		/// </summary>
		public static Vector3 ConstBezier3(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t, ref Vector4 prev, int iSteps)
		{
			int n = Mathf.Max(1, iSteps) * 8;
			float[] len = new float[n + 1];
			Vector3 last = p0;
			for (int i = 1; i <= n; ++i)
			{
				Vector3 p = Bezier3(p0, p1, p2, p3, (float)i / n);
				len[i] = len[i - 1] + Vector3.Distance(last, p);
				last = p;
			}
			float target = Mathf.Clamp01(t) * len[n];
			int k = 1;
			while (k < n && len[k] < target) ++k;
			float seg = len[k] - len[k - 1];
			float u = (k - 1 + (seg > 0f ? (target - len[k - 1]) / seg : 0f)) / n;
			Vector3 result = Bezier3(p0, p1, p2, p3, u);
			prev = new Vector4(result.x, result.y, result.z, u);
			return result;
		}

		static Vector3 Bezier3(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
		{
			float v = 1f - u;
			return p0 * (v * v * v) + p1 * (3f * v * v * u) + p2 * (3f * v * u * u) + p3 * (u * u * u);
		}
	}

	public abstract class PoolElement
	{
		/// <summary>Called when taken out of the pool.</summary>
		public virtual void Reset() { }
		/// <summary>Called when given back to the pool.</summary>
		public virtual void OnEnterPool() { }
	}

	/// <summary>Reuses elements of type T: Pop takes one (or makes one), Push gives it back.</summary>
	public static class ObjectPool<T> where T : PoolElement, new()
	{
		static readonly System.Collections.Generic.Stack<T> pool = new System.Collections.Generic.Stack<T>();

		public static T Pop()
		{
			T e = pool.Count > 0 ? pool.Pop() : new T();
			e.Reset();
			return e;
		}

		public static void Push(T e)
		{
			e.OnEnterPool();
			pool.Push(e);
		}
	}

	public static class Go { }

	public static class Is { }
}
