// Stand-in for the in-house framework's kairo.unity.graph.Graph: easing between two values.
using System;

namespace kairo.unity.graph {
	public static class Graph {
		/// <summary>Linear easing from "from" to "to" over len steps, at step t (clamped to 0..len).</summary>
		public static int Easing(int from, int to, int len, int t) {
			return Easing(from, to, len, t, 0);
		}

		/// <summary>
		/// Easing from "from" to "to" over len steps, at step t (clamped to 0..len). curve 0 is linear;
		/// a positive curve slows down towards the end (100 = quadratic ease-out), a negative one
		/// starts slowly (-100 = quadratic ease-in); values between blend with the linear curve.
		/// </summary>
		public static int Easing(int from, int to, int len, int t, int curve) {
			if (len <= 0 || t >= len) {
				return to;
			}
			if (t <= 0) {
				return from;
			}
			double r = (double)t / len;
			double eased = curve >= 0 ? r * (2.0 - r) : r * r;
			double k = Math.Min(Math.Abs(curve), 100) / 100.0;
			double e = r + (eased - r) * k;
			return from + (int)Math.Round((to - from) * e);
		}
	}
}
