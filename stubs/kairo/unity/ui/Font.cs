// Stand-in for the in-house framework's kairo.unity.ui.Font: a font size with text metrics
// (half-width characters are half the size wide, the others the full size).
namespace kairo.unity.ui {
	public class Font {
		public const int TYPE_SMALL = 10;
		internal const int SIZE_DEFAULT = 12;

		private readonly int size_;

		public Font(int size) {
			size_ = size;
		}

		internal int GetSize() {
			return size_;
		}

		public int GetHeight() {
			return size_;
		}

		public int StringWidth(string s) {
			if (s == null) {
				return 0;
			}
			int w = 0;
			foreach (char c in s) {
				w += CharWidth(c);
			}
			return w;
		}

		internal int CharWidth(char c) {
			return (c < 0x80 || (c >= 0xFF61 && c <= 0xFF9F)) ? size_ / 2 : size_;
		}
	}
}
