/*
 * ポップアップ: one message line shown above the bottom of the game screen, with the face of the
 * character who says it. An infinity popup stays until it is removed; any other one leaves after
 * LIFE_FRAMES.
 */
using java.io;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using ext.util;
using main;

namespace game
{
	public class Popup
	{
		public enum Type
		{
			/// <summary> 案内: a hint from the assistant. </summary>
			Assist,
			/// <summary> 新しい研究の発見: args[0] is the number found. </summary>
			NewFindResearch
		}

		public const int LIFE_FRAMES = 100;

		public const int WIDTH = 224;

		public const int HEIGHT = 26;

		private const int SLIDE_FRAMES = 6;

		/// <summary> Animation of the face drawn by AppData.DrawChara. </summary>
		private const int CHARA_ANIM = 41;

		/// <summary> The text of a type when the caller gives none; args fill the <0>… marks. </summary>
		private static readonly string[] DEFAULT_TEXTS = { "", "发现了<0>项新的研究!" };

		public Type type_;

		/// <summary> Image of the speaking character, as AppData.DrawChara takes it; -1 none. </summary>
		public int chara_;

		public string text_;

		public bool infinity_;

		/// <summary> A name RemovePopup also accepts. </summary>
		public string key_;

		public int frame_;

		public Popup()
		{
		}

		public Popup(Type type, int chara, string text, bool infinity, string key, object[] args)
		{
			type_ = type;
			chara_ = chara;
			if (string.IsNullOrEmpty(text)) {
				text = DEFAULT_TEXTS[(int)type];
			}
			if (args != null && args.Length > 0) {
				text = AppData.LT(text, string.Join("\t", args));
			}
			text_ = text;
			infinity_ = infinity;
			key_ = key ?? string.Empty;
			frame_ = 0;
		}

		public void Update()
		{
			frame_++;
		}

		public bool IsEnd()
		{
			return !infinity_ && frame_ >= LIFE_FRAMES;
		}

		/// <summary> Draws the popup with its bottom-left corner at (x, y). </summary>
		public void Draw(Graphics g, int x, int y)
		{
			AppData apdat = AppData.GetInstance();
			int dx = Graph.Easing(WIDTH, 0, SLIDE_FRAMES, frame_, 80);
			if (!infinity_) {
				dx += Graph.Easing(0, WIDTH, SLIDE_FRAMES, frame_ - (LIFE_FRAMES - SLIDE_FRAMES), -80);
			}
			x += dx;
			y -= HEIGHT;
			Lib.FillBox(g, x, y, WIDTH, HEIGHT, AppData.ColorBlack, AppData.ColorWhite);
			int textX = x + 6;
			if (chara_ >= 0 && type_ == Type.Assist) {
				g.ClipRect(x + 1, y + 1, HEIGHT - 2, HEIGHT - 2, true);
				apdat.DrawChara(g, x + HEIGHT / 2, y + HEIGHT + 6, CHARA_ANIM, frame_, chara_, 100);
				g.PopClip();
				textX = x + HEIGHT + 2;
			}
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(text_, textX, y + HEIGHT / 2, Graphics.VCENTER);
			g.PopFont();
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, (int)type_);
			StreamUtil.WriteInt(stream, chara_);
			StreamUtil.WriteString(stream, text_);
			StreamUtil.WriteBoolean(stream, infinity_);
			StreamUtil.WriteString(stream, key_);
			StreamUtil.WriteInt(stream, frame_);
		}

		public void Deserialize(InputStream stream)
		{
			type_ = (Type)StreamUtil.ReadInt(stream);
			chara_ = StreamUtil.ReadInt(stream);
			text_ = StreamUtil.ReadString(stream);
			infinity_ = StreamUtil.ReadBoolean(stream);
			key_ = StreamUtil.ReadString(stream);
			frame_ = StreamUtil.ReadInt(stream);
		}
	}
}
