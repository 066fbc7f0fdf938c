/*
 * ポップアップの管理: keeps the popups shown, newest at the bottom, at most MAX_NUM at a time.
 * A popup with the same text as one already shown restarts that one instead of adding another.
 */
using java.io;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace game
{
	public class PopupSystem
	{
		public const int MAX_NUM = 3;

		private static PopupSystem instance_ = new PopupSystem();

		private Vector<Popup> popups_;

		private PopupSystem()
		{
			popups_ = new Vector<Popup>();
		}

		public static PopupSystem GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			popups_.RemoveAllElements();
		}

		public Popup CreatePopup(Popup.Type type, int chara, string text, bool infinity = false, string key = "", params object[] args)
		{
			Popup popup = new Popup(type, chara, text, infinity, key, args);
			foreach (Popup p in popups_) {
				if (p.text_ == popup.text_) {
					popups_.Remove(p);
					break;
				}
			}
			popups_.Add(popup);
			while (popups_.Size() > MAX_NUM) {
				popups_.RemoveElementAt(0);
			}
			return popup;
		}

		/// <summary> Removes the popups whose text or key is s. </summary>
		public void RemovePopup(string s)
		{
			for (int i = popups_.Size() - 1; i >= 0; i--) {
				Popup p = popups_.ElementAt(i);
				if (p.text_ == s || (p.key_.Length > 0 && p.key_ == s)) {
					popups_.RemoveElementAt(i);
				}
			}
		}

		public void RemoveAllInfinityPopups()
		{
			for (int i = popups_.Size() - 1; i >= 0; i--) {
				if (popups_.ElementAt(i).infinity_) {
					popups_.RemoveElementAt(i);
				}
			}
		}

		public void Update()
		{
			for (int i = popups_.Size() - 1; i >= 0; i--) {
				Popup p = popups_.ElementAt(i);
				p.Update();
				if (p.IsEnd()) {
					popups_.RemoveElementAt(i);
				}
			}
		}

		/// <summary> Draws the popups upwards from y, the newest lowest, centred across the screen. </summary>
		public void Draw(Graphics g, int y)
		{
			int x = (kairo.unity.surface.GameView.GetInstance().GetGameWidth() - Popup.WIDTH) / 2;
			for (int i = popups_.Size() - 1; i >= 0; i--) {
				popups_.ElementAt(i).Draw(g, x, y);
				y -= Popup.HEIGHT + 2;
			}
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, popups_.Size());
			foreach (Popup p in popups_) {
				p.Serialize(stream);
			}
		}

		public void Deserialize(InputStream stream)
		{
			popups_.RemoveAllElements();
			int n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++) {
				Popup p = new Popup();
				p.Deserialize(stream);
				popups_.Add(p);
			}
		}
	}
}
