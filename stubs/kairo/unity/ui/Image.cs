// Stand-in for the in-house framework's kairo.unity.ui.Image: an image of a size; it holds no
// pixels (nothing is drawn). The images of a resource pack without art are 0 x 0.
namespace kairo.unity.ui {
	public class Image {
		public enum Format {
			RGB565,
			RGB888,
			ARGB_8888,
		}

		public enum Filter {
			NEAREST,
			BILINEAR,
		}

		private readonly int width_, height_;

		private Image(int width, int height) {
			width_ = width;
			height_ = height;
		}

		public static Image CreateImage(int width, int height, Format format, Filter filter = Filter.BILINEAR) {
			return new Image(width, height);
		}

		public int GetWidth() {
			return width_;
		}

		public int GetHeight() {
			return height_;
		}

		public void Dispose() {
		}
	}
}
