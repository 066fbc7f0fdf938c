/*
 * 棒グラフ (月次報告の利益). Bars grow from the zero line over GROW_FRAMES updates; Flush shows
 * them at full height at once. Negative values hang below the zero line; the highlighted bar is
 * drawn in its own colour.
 */
using kairo.unity.ui;

namespace ext.util
{
	public class BarGraph
	{
		public const int WIDTH = 184;

		public const int HEIGHT = 44;

		/// <summary> Bar slots across the graph (one a month). </summary>
		private const int SLOTS = 12;

		private const int GROW_FRAMES = 20;

		private static readonly int COLOR_PLUS = Lib.GetColorOfRGB(48, 132, 199);

		private static readonly int COLOR_MINUS = Lib.GetColorOfRGB(220, 60, 60);

		private static readonly int COLOR_HIGHLIGHT = Lib.GetColorOfRGB(255, 170, 0);

		private static readonly int COLOR_LINE = Lib.GetColorOfRGB(120, 120, 120);

		private int[] values_;

		private int highlight_;

		private int frame_;

		public BarGraph()
		{
			values_ = new int[0];
			highlight_ = -1;
			frame_ = GROW_FRAMES;
		}

		public void ChangeValues(int[] values)
		{
			values_ = values;
		}

		public void SetHighlightValueIndex(int index)
		{
			highlight_ = index;
		}

		public void ResetFrame()
		{
			frame_ = 0;
		}

		public void Flush()
		{
			frame_ = GROW_FRAMES;
		}

		public void Update()
		{
			if (frame_ < GROW_FRAMES) {
				frame_++;
			}
		}

		public void Draw(Graphics g, int x, int y)
		{
			int max = 1;
			int min = 0;
			foreach (int v in values_) {
				if (v > max) max = v;
				if (v < min) min = v;
			}
			int zeroY = y + HEIGHT * max / (max - min);
			int slotW = WIDTH / SLOTS;
			for (int i = 0; i < values_.Length; i++) {
				int h = (int)((long)values_[i] * HEIGHT / (max - min) * frame_ / GROW_FRAMES);
				g.SetColor(i == highlight_ ? COLOR_HIGHLIGHT : values_[i] >= 0 ? COLOR_PLUS : COLOR_MINUS);
				int bx = x + i * slotW + 2;
				if (h >= 0) {
					g.FillRect(bx, zeroY - h, slotW - 4, h);
				} else {
					g.FillRect(bx, zeroY, slotW - 4, -h);
				}
			}
			g.SetColor(COLOR_LINE);
			g.DrawLine(x, zeroY, x + WIDTH, zeroY, 1f);
		}
	}
}
