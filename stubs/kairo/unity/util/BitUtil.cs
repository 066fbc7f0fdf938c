// Stand-in for the in-house framework's kairo.unity.util.BitUtil: bit-mask helpers.
namespace kairo.unity.util {
	public static class BitUtil {
		/// <summary>True when any bit of mask is set in value.</summary>
		public static bool Check(int value, int mask) {
			return (value & mask) != 0;
		}

		/// <summary>value with the bits of mask set.</summary>
		public static int On(int value, int mask) {
			return value | mask;
		}
	}
}
