// Stand-in for the in-house framework's kairo.unity.util.Property: a bag of value arrays that a
// save is made of (ints, longs, strings, byte blobs and nested properties). The save code sizes
// the arrays and writes and reads them.
namespace kairo.unity.util {
	public class Property {
		public int[] ints;
		public long[] lngs;
		public string[] strs;
		public byte[][] bins;
		public Property[] pros;

		public Property() {
		}
	}
}
