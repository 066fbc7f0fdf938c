/*
 * 汎用ライブラリ: 配列の生成と初期化, 乱数, 色, 箱と文字の描画, 時間の換算.
 * Colours are ints with alpha, red, green and blue in bits 24-31, 16-23, 8-15 and 0-7, as
 * Graphics.GetColorOfRGB makes them.
 */
using System;
using java.util;
using kairo.unity.ui;
using kairo.unity.surface;
using main;

namespace ext.util
{
	public static class Lib
	{
		/// <summary> AppData.SetOffsetPos: centre the box vertically. </summary>
		public const int ANCHOR_HEIGHT_CENTER = 1;

		public static readonly int BLACK = Graphics.GetColorOfRGB(0, 0, 0);

		public static readonly int WHITE = Graphics.GetColorOfRGB(255, 255, 255);

		private static readonly System.Random random_ = new System.Random();

		/// <summary> Resource packs whose images stay loaded for the life of the app. </summary>
		private static readonly Vector<ResourceManager> lifeImages_ = new Vector<ResourceManager>();

		//////////////////// 配列 ////////////////////

		public static void InitArray<T>(T[] array, T value)
		{
			for (int i = 0; i < array.Length; i++) {
				array[i] = value;
			}
		}

		public static T[] CreateArray<T>(int n, T value)
		{
			T[] array = new T[n];
			InitArray(array, value);
			return array;
		}

		public static T[] CreateArray<T>(int n, Func<T> create)
		{
			T[] array = new T[n];
			for (int i = 0; i < n; i++) {
				array[i] = create();
			}
			return array;
		}

		public static int[] CreateIntArray(int n, int value)
		{
			return CreateArray<int>(n, value);
		}

		public static T[][] CreateDoubleArray<T>(int a, int b, T value)
		{
			T[][] array = new T[a][];
			for (int i = 0; i < a; i++) {
				array[i] = CreateArray<T>(b, value);
			}
			return array;
		}

		public static int[][] CreateIntDoubleArray(int a, int b, int value)
		{
			return CreateDoubleArray<int>(a, b, value);
		}

		public static long[][][] CreateLongTripleArray(int a, int b, int c, long value)
		{
			long[][][] array = new long[a][][];
			for (int i = 0; i < a; i++) {
				array[i] = CreateDoubleArray<long>(b, c, value);
			}
			return array;
		}

		public static Vector[] CreateVectorArray(int n)
		{
			return CreateArray<Vector>(n, () => new Vector());
		}

		/// <summary> Whether index is a valid index of the array. </summary>
		public static bool CheckLength<T>(T[] array, int index)
		{
			return array != null && index >= 0 && index < array.Length;
		}

		public static bool CheckLength<T>(Vector<T> vector, int index)
		{
			return vector != null && index >= 0 && index < vector.Size();
		}

		/// <summary> Counts the entries equal to value in [from, to); to -1 means the end. </summary>
		public static int Count(bool[] array, bool value, int from, int to)
		{
			if (to < 0 || to > array.Length) {
				to = array.Length;
			}
			int n = 0;
			for (int i = from; i < to; i++) {
				if (array[i] == value) {
					n++;
				}
			}
			return n;
		}

		public static int Sum(int[] array)
		{
			int sum = 0;
			foreach (int v in array) {
				sum += v;
			}
			return sum;
		}

		//////////////////// 乱数 ////////////////////

		/// <summary> 0 to n - 1 (0 when n is 0 or less). </summary>
		public static int Random(int n)
		{
			return n <= 0 ? 0 : random_.Next(n);
		}

		/// <summary> min to max, both included. </summary>
		public static int Random(int min, int max)
		{
			if (max < min) {
				int t = min; min = max; max = t;
			}
			return min + random_.Next(max - min + 1);
		}

		/// <summary> True with the given percentage. </summary>
		public static bool Hits(int percent)
		{
			return random_.Next(100) < percent;
		}

		/// <summary> a with the given percentage, otherwise b. </summary>
		public static T Choose<T>(int percent, T a, T b)
		{
			return Hits(percent) ? a : b;
		}

		/// <summary> A random element, or the default value for an empty vector. </summary>
		public static T RandomElement<T>(Vector<T> vector)
		{
			if (vector == null || vector.IsEmpty()) {
				return default(T);
			}
			return vector.ElementAt(Random(vector.Size()));
		}

		//////////////////// 色 ////////////////////

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return Graphics.GetColorOfRGB(r, g, b);
		}

		/// <summary> With alpha a in the top byte. </summary>
		public static int GetColorOfRGB(int r, int g, int b, int a)
		{
			return (Graphics.GetColorOfRGB(r, g, b) & 0xffffff) | ((a & 0xff) << 24);
		}

		/// <summary> Adds to each channel, each kept within 0 to 255; the top byte is kept. </summary>
		public static int AddColor(int color, int r, int g, int b)
		{
			int cr = AppData.Clamp(((color >> 16) & 0xff) + r, 0, 255);
			int cg = AppData.Clamp(((color >> 8) & 0xff) + g, 0, 255);
			int cb = AppData.Clamp((color & 0xff) + b, 0, 255);
			return (color & unchecked((int)0xff000000)) | (cr << 16) | (cg << 8) | cb;
		}

		private static int MixColor(int c1, int c2, int t, int len)
		{
			if (len <= 0) {
				return c1;
			}
			int r = ((c1 >> 16) & 0xff) + (((c2 >> 16) & 0xff) - ((c1 >> 16) & 0xff)) * t / len;
			int g = ((c1 >> 8) & 0xff) + (((c2 >> 8) & 0xff) - ((c1 >> 8) & 0xff)) * t / len;
			int b = (c1 & 0xff) + ((c2 & 0xff) - (c1 & 0xff)) * t / len;
			return (c1 & unchecked((int)0xff000000)) | (r << 16) | (g << 8) | b;
		}

		//////////////////// 描画 ////////////////////

		/// <summary>
		/// Nested boxes: each colour but the last is a 1 px frame inside the one before, and the
		/// last fills what is left. One colour fills the whole box.
		/// </summary>
		public static void FillBox(Graphics g, int x, int y, int w, int h, params int[] colors)
		{
			for (int i = 0; i < colors.Length; i++) {
				if (w <= 0 || h <= 0) {
					return;
				}
				g.SetColor(colors[i]);
				g.FillRect(x, y, w, h);
				x++; y++; w -= 2; h -= 2;
			}
		}

		public static void FillAlpha(Graphics g, int color, int x, int y, int w, int h, int alpha = 128)
		{
			g.SetRenderMode(1, alpha);
			g.SetColor(color);
			g.FillRect(x, y, w, h);
			g.SetRenderMode();
		}

		/// <summary> Fills top to bottom from c1 to c2 in bands of step pixels. </summary>
		public static void FillGradationRectV(Graphics g, int x, int y, int w, int h, int c1, int c2, int step)
		{
			step = AppData.ClampMin(step, 1);
			for (int i = 0; i < h; i += step) {
				g.SetColor(MixColor(c1, c2, i, h - 1));
				g.FillRect(x, y + i, w, Math.Min(step, h - i));
			}
		}

		/// <summary> A 1 px frame of c1 around a gradient from c2 down to c3. </summary>
		public static void FillGradationRect2(Graphics g, int x, int y, int w, int h, int c1, int c2, int c3)
		{
			FillBox(g, x, y, w, h, c1);
			FillGradationRectV(g, x + 1, y + 1, w - 2, h - 2, c2, c3, 1);
		}

		/// <summary> A frame of c1, an inner frame of c2, then a gradient from c3 down to c4. </summary>
		public static void FillGradationRect3(Graphics g, int x, int y, int w, int h, int c1, int c2, int c3, int c4)
		{
			FillBox(g, x, y, w, h, c1, c2);
			FillGradationRectV(g, x + 2, y + 2, w - 4, h - 4, c3, c4, 1);
		}

		/// <summary> A bar: the rate (0 to 100) of the width in c1, the rest in c2. </summary>
		public static void DrawGauge(Graphics g, int x, int y, int w, int h, int rate, int c1, int c2)
		{
			int fw = w * AppData.Clamp(rate, 0, 100) / 100;
			g.SetColor(c2);
			g.FillRect(x + fw, y, w - fw, h);
			g.SetColor(c1);
			g.FillRect(x, y, fw, h);
		}

		public static int StringWidth(Graphics g, string s)
		{
			return g.GetFont().StringWidth(s);
		}

		/// <summary>
		/// Draws the lines of s (split at '\n') as one block placed in the box by the anchor
		/// (Graphics.HCENTER, RIGHT, VCENTER), lineSpace pixels between lines.
		/// </summary>
		public static void DrawString2(Graphics g, string s, int x, int y, int w, int h, int anchor, int lineSpace = 0)
		{
			if (s == null) {
				return;
			}
			string[] lines = s.Split('\n');
			int lineH = g.GetFont().GetHeight() + lineSpace;
			int blockH = lines.Length * lineH - lineSpace;
			int ty = y;
			if ((anchor & Graphics.VCENTER) != 0) {
				ty = y + (h - blockH) / 2;
			}
			for (int i = 0; i < lines.Length; i++) {
				int tx = x;
				if ((anchor & Graphics.HCENTER) != 0) {
					tx = x + (w - StringWidth(g, lines[i])) / 2;
				} else if ((anchor & Graphics.RIGHT) != 0) {
					tx = x + w - StringWidth(g, lines[i]);
				}
				g.DrawString(lines[i], tx, ty + i * lineH);
			}
		}

		/// <summary> A FillBox with the text centred in it. </summary>
		public static void DrawTextBox(Graphics g, string s, int textColor, int x, int y, int w, int h, int[] colors)
		{
			FillBox(g, x, y, w, h, colors);
			g.SetColor(textColor);
			DrawString2(g, s, x, y, w, h, Graphics.HCENTER | Graphics.VCENTER);
		}

		/// <summary> A button box; bold 1 draws the text with a black edge. </summary>
		public static void DrawButtonBox(Graphics g, string s, int x, int y, int w, int h, int textColor, int bold, int[] colors)
		{
			FillBox(g, x, y, w, h, colors);
			g.SetColor(textColor);
			if (bold != 0) {
				g.DrawStringBold(s, x + w / 2, y + h / 2, AppData.ColorBlack, Graphics.HCENTER | Graphics.VCENTER);
			} else {
				g.DrawString(s, x + w / 2, y + h / 2, Graphics.HCENTER | Graphics.VCENTER);
			}
		}

		/// <summary> Tiles frame 0 of the sprite over the box. </summary>
		public static void DrawRepeatSeb(Graphics g, Seb seb, int x, int y, int w, int h)
		{
			int[] sprite = seb.GetSprite(0, 0);
			int sw = sprite[4];
			int sh = sprite[5];
			Image img = AppData.GetInstance().GetImage(seb, 0);
			if (img == null || sw <= 0 || sh <= 0) {
				return;
			}
			for (int ty = 0; ty < h; ty += sh) {
				for (int tx = 0; tx < w; tx += sw) {
					g.DrawImage(img, x + tx, y + ty, 0, 0, Math.Min(sw, w - tx), Math.Min(sh, h - ty));
				}
			}
		}

		public static void DrawSebLine(Graphics g, ResourceManager res, int x, int y, int seb, int frame, int line)
		{
			res.DrawSeb(g, x, y, seb, frame, line);
		}

		/// <summary> Width of a number drawn with AppData.DrawNumImage at 100 %. </summary>
		public static int MeasureNumImageWidth(long value, int seb)
		{
			return AppData.GetInstance().GetNumImageWidth(value, seb, 100);
		}

		/// <summary> Top-left corner that centres a w x h box on the game screen. </summary>
		public static int[] GetAnchorPos(int w, int h)
		{
			GameView view = GameView.GetInstance();
			return new int[] { (view.GetGameWidth() - w) / 2, (view.GetGameHeight() - h) / 2 };
		}

		/// <summary> Keeps the pack's images loaded for the life of the app. </summary>
		public static void AddLifeImage(ResourceManager res)
		{
			if (!lifeImages_.Contains(res)) {
				lifeImages_.Add(res);
			}
		}

		//////////////////// 時間 (秒) ////////////////////

		public static int ConvertMinuteToTime(int minute)
		{
			return minute * 60;
		}

		public static int ConvertTimeToMinute(int time)
		{
			return time / 60;
		}

		public static int ConvertTimeToHour(int time)
		{
			return time / 3600;
		}

		/// <summary> Game seconds that pass in the given number of frames. </summary>
		public static int ConvertFrameToTime(int frame)
		{
			return frame * AppData.GetInstance().GetAddTime();
		}

		//////////////////// その他 ////////////////////

		public static void OpenGooglePlayBrowser(string packageName, string referrer, string campaign)
		{
			Canvas.OpenBrowser("https://play.google.com/store/apps/details?id=" + packageName + "&referrer=utm_source%3D" + referrer + "%26utm_campaign%3D" + campaign);
		}

		public static void Log(string s)
		{
			Console.WriteLine(s);
		}
	}
}
