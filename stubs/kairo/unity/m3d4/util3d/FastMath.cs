// Stand-in for the in-house framework's kairo.unity.m3d4.util3d.FastMath: trigonometry in degrees.
using System;

namespace kairo.unity.m3d4.util3d {
	public static class FastMath {
		public static float Sin(float degree) {
			return (float)Math.Sin(degree * Math.PI / 180.0);
		}

		public static float Cos(float degree) {
			return (float)Math.Cos(degree * Math.PI / 180.0);
		}
	}
}
