/*
 * Shortcut buttons drawn over the game screen (the build-mode buttons, the OK beside the platform
 * direction arrows). GameForm clears them every Update, its Draw adds the ones it shows, and at the
 * end of Draw they are registered as touch regions on top of everything, each pressing its key
 * (touch value 0x10000 | key). A button being held is drawn pressed.
 */
using java.util;
using kairo.unity.surface;
using kairo.unity.ui;

namespace main
{
	public class Shortcut
	{
		public enum Type
		{
			Empty,
			Info,
			Build,
			Ok
		}

		private const int TOUCH_ID = 5;

		private static Vector<Shortcut> shortcuts_ = new Vector<Shortcut>();
		private static Graphics graphics_ = null;
		private static int pressedValue_ = -1;

		private Type type_;
		private int x_;
		private int y_;
		private int w_;
		private int h_;
		private int value_;
		private bool disable_;
		private TouchOption option_;

		/** 全てのショートカットを消す (毎フレームの初め) */
		public static void RemoveAllShortcuts()
		{
			shortcuts_.RemoveAllElements();
		}

		/** ショートカットを描いて登録する。key はタッチで押されるキーの番号 */
		public static void AddShortcut(Graphics g, Type type, int x, int y, int key, bool disable = false, object option = null)
		{
			AppData apdat = AppData.GetInstance();
			Shortcut s = new Shortcut();
			s.type_ = type;
			s.value_ = 0x10000 | key;
			s.disable_ = disable;
			s.option_ = option as TouchOption;
			int py = (pressedValue_ == s.value_) ? y + 1 : y;
			if (disable)
			{
				g.SetRenderMode(0, 128);
			}
			if (type == Type.Ok)
			{
				s.w_ = 24;
				s.h_ = 24;
				apdat.resGame_.DrawSeb(g, x, py, 13, 0);
			}
			else
			{
				Seb seb = apdat.resGame_.seb[2];
				int[] sprite = seb.GetSprite((int)type, 0);
				s.w_ = sprite[4] / 2;
				s.h_ = sprite[5] / 2;
				apdat.DrawSebScale(g, x, py, seb, (int)type, s.w_, s.h_);
			}
			if (disable)
			{
				g.SetRenderMode();
			}
			s.x_ = x + g.GetOriginX();
			s.y_ = y + g.GetOriginY();
			graphics_ = g;
			shortcuts_.Add(s);
		}

		/** タッチ領域を登録する (描画の最後) */
		public static void RegisterTouches()
		{
			if (graphics_ == null || shortcuts_.IsEmpty())
			{
				return;
			}
			Graphics g = graphics_;
			g.PushOrigin(0, 0, false);
			foreach (Shortcut s in shortcuts_)
			{
				if (s.disable_)
				{
					continue;
				}
				TouchOption option = s.option_ != null ? s.option_ : TouchOption.Create().Margin(10, 10, 10, 10);
				GameView.AddTouch(g, TOUCH_ID, s.x_, s.y_, s.w_, s.h_, s.value_, option);
			}
			g.PopOrigin();
		}

		/** 押している間はボタンを押した絵にする */
		public static void OnTouchEvent(TouchEvent e)
		{
			if (e.type == TouchEvent.DOWN || e.type == TouchEvent.CLICK)
			{
				pressedValue_ = e.component.value;
			}
			else if (e.type == TouchEvent.UP || e.type == TouchEvent.TAP)
			{
				pressedValue_ = -1;
			}
		}
	}
}
