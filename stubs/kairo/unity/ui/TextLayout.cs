// Stand-in for the in-house framework's kairo.unity.ui.TextLayout: lays text out in a box and
// reveals it a few characters a frame. Nothing is drawn: the revealed text is recorded as drawn
// text (see Graphics). Pictographs registered by key are kept.
using System.Collections.Generic;
using System.Text;

namespace kairo.unity.ui {
	public class TextLayout {
		private static readonly Dictionary<string, object[]> pictographs_ = new Dictionary<string, object[]>();

		private string text_ = string.Empty;
		private float width_, height_;
		private int speed_;
		private int shown_;
		private int fontSize_ = Font.SIZE_DEFAULT;
		private int lineSpace_;

		/// <summary>Registers the seb frame that the markup &lt;pic=key&gt; shows, with its placement values.</summary>
		public static void AddPictograph(string key, Seb seb, int frame, int a, int b, int c, int d) {
			lock (pictographs_) {
				pictographs_[key] = new object[] { seb, frame, a, b, c, d };
			}
		}

		/// <summary>Draws str laid out in the box (x, y, w, h) at once.</summary>
		public static void Draw(Graphics g, string str, float x, float y, float w, float h, int color, int flags, int anchor) {
			g.RecordText(str, x, y);
		}

		public void SetSize(float width, float height) {
			width_ = width;
			height_ = height;
		}

		/// <summary>Characters revealed per frame, times 1000 (0 = all at once).</summary>
		public void SetSpeed(int speed) {
			speed_ = speed;
		}

		public void SetColor(int color) {
		}

		public void SetLineSpace(int space) {
			lineSpace_ = space;
		}

		public void SetAnchor(int anchor) {
		}

		public void SetFontSize(int size) {
			fontSize_ = size;
		}

		public void SetText(string text) {
			text_ = text ?? string.Empty;
			Reset();
		}

		/// <summary>Hides the text again, to be revealed from its start.</summary>
		public void Reset() {
			shown_ = 0;
		}

		/// <summary>Reveals the whole text.</summary>
		public void Flush() {
			shown_ = text_.Length * 1000;
		}

		/// <summary>Reveals the next characters.</summary>
		public void Frame() {
			if (speed_ <= 0) {
				Flush();
			}
			else if (!IsEnd()) {
				shown_ += speed_;
			}
		}

		public bool IsEnd() {
			return speed_ <= 0 || shown_ >= text_.Length * 1000;
		}

		private string GetShownText() {
			if (IsEnd()) {
				return text_;
			}
			int n = shown_ / 1000;
			// a markup tag is revealed whole
			int open = text_.LastIndexOf('<', n > 0 ? n - 1 : 0);
			if (open >= 0 && open < n && text_.IndexOf('>', open) >= n) {
				n = text_.IndexOf('>', open) + 1;
			}
			return text_.Substring(0, n);
		}

		public void Draw(Graphics g, float x, float y) {
			g.RecordText(GetShownText(), x, y);
		}

		/// <summary>Draws the text scrolled up by scrollY pixels (the lines above the box are left out).</summary>
		public void Draw(Graphics g, float x, float y, int scrollY) {
			List<string> lines = Layout();
			int lineH = fontSize_ + lineSpace_;
			int skip = lineH > 0 ? scrollY / lineH : 0;
			int fit = lineH > 0 && height_ > 0 ? (int)(height_ / lineH) : lines.Count;
			StringBuilder sb = new StringBuilder();
			for (int i = skip; i < lines.Count && i < skip + fit; i++) {
				if (sb.Length > 0) {
					sb.Append('\n');
				}
				sb.Append(lines[i]);
			}
			g.RecordText(sb.ToString(), x, y);
		}

		/// <summary>Height of the whole text laid out in the box width.</summary>
		public int GetHeight() {
			return Layout().Count * (fontSize_ + lineSpace_);
		}

		/// <summary>The text broken into lines at its line breaks and where a line would pass the box width.</summary>
		private List<string> Layout() {
			Font font = new Font(fontSize_);
			List<string> lines = new List<string>();
			foreach (string para in text_.Split('\n')) {
				StringBuilder line = new StringBuilder();
				int w = 0;
				for (int i = 0; i < para.Length; i++) {
					char c = para[i];
					if (c == '<') {
						int close = para.IndexOf('>', i);
						if (close > i) {
							line.Append(para, i, close - i + 1);
							i = close;
							continue;
						}
					}
					int cw = font.CharWidth(c);
					if (width_ > 0 && w + cw > width_ && line.Length > 0) {
						lines.Add(line.ToString());
						line.Clear();
						w = 0;
					}
					line.Append(c);
					w += cw;
				}
				lines.Add(line.ToString());
			}
			return lines;
		}
	}
}
