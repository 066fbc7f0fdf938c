// Stand-in for the in-house framework's kairo.unity.ui.Graphics. Nothing is drawn: the origin,
// font and clip stacks are kept, and every string drawn in the current frame is recorded with its
// position, so that the Player can list the screen as text.
using System;
using System.Collections.Generic;
using kairo.unity.graphics;

namespace kairo.unity.ui {
	public class Graphics {
		public const int LEFT = 1;
		public const int HCENTER = 2;
		public const int RIGHT = 4;
		public const int TOP = 16;
		public const int VCENTER = 32;
		public const int BOTTOM = 64;

		/// <summary>Font size of the small font.</summary>
		public const int SIZE_SMALL = Font.TYPE_SMALL;

		/// <summary>A string drawn in the current frame: its text, position (screen or offscreen) and where it went.</summary>
		public class DrawnText {
			public string text;
			public int x;
			public int y;
			public bool offscreen;
		}

		private static readonly List<DrawnText> frameTexts_ = new List<DrawnText>();
		private static readonly Graphics screen_ = new Graphics(false);

		private readonly bool offscreen_;
		private int originX_, originY_;
		private readonly Stack<int[]> origins_ = new Stack<int[]>();
		private readonly Stack<int> fonts_ = new Stack<int>();
		private readonly Stack<float[]> clips_ = new Stack<float[]>();
		private readonly Stack<Matrix> matrices_ = new Stack<Matrix>();
		private readonly MeshManager meshManager_ = new MeshManager();
		private Font font_ = new Font(Font.SIZE_DEFAULT);

		internal Graphics(bool offscreen) {
			offscreen_ = offscreen;
		}

		/// <summary>The graphics of the screen, that the forms are drawn with.</summary>
		internal static Graphics GetScreen() {
			return screen_;
		}

		/// <summary>Starts a frame: forgets the strings of the last frame and resets the screen's state.</summary>
		internal static void BeginFrame() {
			lock (frameTexts_) {
				frameTexts_.Clear();
			}
			screen_.Reset();
		}

		/// <summary>The strings drawn in the current (or last finished) frame, in drawing order.</summary>
		public static DrawnText[] GetFrameTexts() {
			lock (frameTexts_) {
				return frameTexts_.ToArray();
			}
		}

		internal void Reset() {
			originX_ = originY_ = 0;
			origins_.Clear();
			fonts_.Clear();
			clips_.Clear();
			matrices_.Clear();
			font_ = new Font(Font.SIZE_DEFAULT);
		}

		internal void RecordText(string text, float x, float y) {
			if (string.IsNullOrEmpty(text)) {
				return;
			}
			lock (frameTexts_) {
				frameTexts_.Add(new DrawnText { text = text, x = originX_ + (int)x, y = originY_ + (int)y, offscreen = offscreen_ });
			}
		}

		public static int GetColorOfRGB(int r, int g, int b) {
			return unchecked((int)0xFF000000) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF);
		}

		public static void SetAutoTextLayout(bool enable) {
		}

		public void SetColor(int color) {
		}

		public void SetColor(int r, int g, int b) {
		}

		public void SetRenderMode() {
		}

		public void SetRenderMode(int mode, int alpha) {
		}

		public void SetRenderMode(int mode, int alpha, int param) {
		}

		public void PushFont(int size) {
			fonts_.Push(font_.GetSize());
			font_ = new Font(size);
		}

		public void PopFont() {
			if (fonts_.Count > 0) {
				font_ = new Font(fonts_.Pop());
			}
		}

		public Font GetFont() {
			return font_;
		}

		public void DrawString(string s, float x, float y, int anchor = LEFT | TOP) {
			RecordText(s, x, y);
		}

		public void DrawString(long value, float x, float y, int anchor = LEFT | TOP) {
			RecordText(value.ToString(), x, y);
		}

		/// <summary>Draws a string that may hold line breaks, each line placed by the anchor.</summary>
		public void DrawString2(string s, float x, float y, int anchor = LEFT | TOP) {
			RecordText(s, x, y);
		}

		public void DrawStringBold(string s, float x, float y, int outlineColor, int anchor = LEFT | TOP) {
			RecordText(s, x, y);
		}

		public void SetOrigin(int x, int y) {
			originX_ = x;
			originY_ = y;
		}

		public int GetOriginX() {
			return originX_;
		}

		public int GetOriginY() {
			return originY_;
		}

		/// <summary>Saves the origin and sets a new one (added to the current one when relative).</summary>
		public void PushOrigin(int x, int y, bool relative = false) {
			origins_.Push(new int[] { originX_, originY_ });
			if (relative) {
				originX_ += x;
				originY_ += y;
			}
			else {
				originX_ = x;
				originY_ = y;
			}
		}

		public void PopOrigin() {
			if (origins_.Count > 0) {
				int[] o = origins_.Pop();
				originX_ = o[0];
				originY_ = o[1];
			}
		}

		public void PushClip(float x, float y, float w, float h) {
			clips_.Push(new float[] { originX_ + x, originY_ + y, w, h });
		}

		public void ClipRect(float x, float y, float w, float h, bool intersect = false) {
			PushClip(x, y, w, h);
		}

		public void PopClip() {
			if (clips_.Count > 0) {
				clips_.Pop();
			}
		}

		public void ClearClip() {
			clips_.Clear();
		}

		public void SetClipEnable(bool enable) {
		}

		public void FillRect(float x, float y, float w, float h) {
		}

		public void DrawRect2(float x, float y, float w, float h) {
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width = 1f) {
		}

		public void DrawImage(Image img, float x, float y) {
		}

		public void DrawImage(Image img, float x, float y, float sx, float sy, float w, float h) {
		}

		public void DrawScaledImage(Image img, float dx, float dy, float dw, float dh, float sx, float sy, float sw, float sh) {
		}

		public void SetSharpnessEnable(bool enable, int a = 0, int b = 0, int c = 0) {
		}

		public void GLClear(bool color, bool depth, bool stencil, int clearColor) {
		}

		public void BeginGLRender(bool clear) {
		}

		public void EndGLRender(bool flush) {
		}

		public void PushMatrix(Matrix m) {
			matrices_.Push(m);
		}

		public void PopMatrix() {
			if (matrices_.Count > 0) {
				matrices_.Pop();
			}
		}

		/// <summary>Frees the graphics (and its image unless keepImage).</summary>
		public void Dispose(bool keepImage) {
			Reset();
		}

		public MeshManager GetMeshManager() {
			return meshManager_;
		}
	}
}
