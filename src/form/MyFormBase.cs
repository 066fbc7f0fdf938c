/*
 * The game's base of every form (boot, title, game and the sub forms) over the framework's
 * FormBase. It hands the forms the shared objects (AppData, the application, the canvas, the form
 * manager, the game view), keeps the form's soft labels and puts them on the canvas, opens and
 * closes forms, and turns the touch values the framework passes on into keys, list selections and
 * the settings of the config screen.
 */
using System.Globalization;
using java.util;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.util;
using kairo.unity.ui;
using main;

namespace form
{
	public class MyFormBase : FormBase
	{
		// フォームID
		public const int FORMID_BOOT = 0;
		public const int FORMID_TITLE = 1;
		public const int FORMID_GAME = 2;
		public const int FORMID_SUB = 4;

		// システムセーブ(sysSave_.ints)の添字
		public const int SAVE_INTS_SLOT = 6;
		public const int SAVE_INTS_BGM = 8;
		public const int SAVE_INTS_SE = 9;
		public const int SAVE_INTS_FUKIDASHI_BUILD = 30;
		public const int SAVE_INTS_FUKIDASHI_HUMAN = 32;
		public const int SAVE_INTS_HUMAN_DRAW_CUT = 33;
		public const int SAVE_INTS_QUALITY = 35;
		public const int SAVE_INTS_AUTO_SAVE = 36;
		public const int SAVE_INTS_DRAW = 37;
		// ゲームセーブ(save_.ints)の添字
		public const int DATA_INFO = 50;
		public const int DATA_RESOLUTION = 51;

		// ウィンドウ枠配列の添字
		public const int WNDRET_BOX_LEFT = 6;
		public const int WNDRET_BOX_RIGHT = 7;
		public const int WNDRET_BOX_TOP = 9;

		// タッチ値の種類 (上位16bit) の取り出し
		protected const int TOUCH_TYPE_MASK = unchecked((int)0xFFFF0000);

		/// <summary>
		/// Set by Pop(int) just before the form pops; -1 until then.
		/// </summary>
		public SubForm dialog_;
		public int result_ = -1;

		/// <summary>
		/// Holds the four labels last given to SetSoftLabel; while it is null, Resume leaves the
		/// canvas labels alone.
		/// </summary>
		private string[] softLabel_;

		/// <summary>
		/// These properties call GetInstance on every access rather than keeping a reference.
		/// </summary>
		public AppData apdat_ { get { return AppData.GetInstance(); } }
		public IApplication app_ { get { return IApplication.GetCurrentApp(); } }
		public Canvas canvas_ { get { return Canvas.GetInstance(); } }
		public FormManager formMan_ { get { return FormManager.GetInstance(); } }
		public GameView view_ { get { return GameView.GetInstance(); } }

		public MyFormBase(int id) : base(id)
		{
		}

		public override bool Init()
		{
			base.Init();
			return true;
		}

		public override bool Update()
		{
			base.Update();
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
		}

		/** 再開処理: このフォームのソフトラベルを戻す */
		public override bool Resume()
		{
			// A form pushed above this one may have changed the canvas labels, so the stored ones
			// are put back on return.
			base.Resume();
			if (softLabel_ != null)
			{
				canvas_.SetSoftLabel(softLabel_[0], softLabel_[1], softLabel_[2], softLabel_[3]);
				canvas_.UpdateSoftLabel();
			}
			return true;
		}

		public override bool Finish()
		{
			base.Finish();
			return true;
		}

		/** ソフトラベル (文字列) */
		public void SetSoftLabel(string left, string right, string label3, string label4)
		{
			softLabel_ = new string[] { left, right, label3, label4 };
			// まだ積まれていないか一番上のフォームだけが画面のラベルを変える
			if (formMan_.GetFormIndex(this) == -1 || Active())
			{
				canvas_.SetSoftLabel(left, right, label3, label4);
				canvas_.UpdateSoftLabel();
			}
		}

		/** ソフトラベル (AppData.softLabels_ の番号, -1 は無し) */
		public void SetSoftLabel(int left, int right, int label3, int label4)
		{
			SetSoftLabel(SoftLabelText(left), SoftLabelText(right), SoftLabelText(label3), SoftLabelText(label4));
		}

		private static string SoftLabelText(int index)
		{
			// Any negative number gives null, meaning no label.
			return index < 0 ? null : AppData.softLabels_[index];
		}

		public string GetLeftSoftLabel()
		{
			return softLabel_ == null ? null : softLabel_[0];
		}

		public bool Push(FormBase form)
		{
			return formMan_.Push(form);
		}

		/** メッセージを出す */
		public bool Push(string message)
		{
			return formMan_.Push(SubForm.MakeDialog(message));
		}

		public bool Pop(int result)
		{
			result_ = result;
			return Pop();
		}

		//--------------------------------------------------------------
		// タッチ値
		//--------------------------------------------------------------

		/** 設定値の入っている配列と添字 (設定でない種類は null) */
		private int[] SettingSlot(int type, out int index)
		{
			AppData apdat = apdat_;
			// Before a save is loaded its array is null; the caller then treats the type as no
			// setting and falls back to the framework.
			int[] sys = apdat.sysSave_ == null ? null : apdat.sysSave_.ints;
			int[] game = apdat.save_ == null ? null : apdat.save_.ints;
			// Only the high 16 bits choose the setting: Tv(0x080000, 7) = 0x080007 maps to
			// SAVE_INTS_BGM.
			switch (type & TOUCH_TYPE_MASK)
			{
				case 0x060000: index = SAVE_INTS_QUALITY; return sys;
				case 0x230000: index = DATA_RESOLUTION; return game;
				case 0x1F0000: index = ApipIdManager.AP_MANAGER_INT_CONFIG_WALL_TILE; return game;
				case 0x200000: index = SAVE_INTS_FUKIDASHI_HUMAN; return sys;
				case 0x210000: index = SAVE_INTS_FUKIDASHI_BUILD; return sys;
				case 0x220000: index = DATA_INFO; return game;
				case 0x240000: index = SAVE_INTS_HUMAN_DRAW_CUT; return sys;
				case 0x250000: index = SAVE_INTS_DRAW; return sys;
				case 0x260000: index = SAVE_INTS_AUTO_SAVE; return sys;
				case 0x080000: index = SAVE_INTS_BGM; return sys;
				case 0x090000: index = SAVE_INTS_SE; return sys;
			}
			index = -1;
			return null;
		}

		/** 選択状態を取得する */
		public override int GetTouchValue(int type, int index)
		{
			int slot;
			int[] ints = SettingSlot(type, out slot);
			if (ints != null)
			{
				return ints[slot];
			}
			return base.GetTouchValue(type, index);
		}

		/** 選択状態を設定する */
		public override void SetTouchValue(int type, int value)
		{
			// The value bits are masked off here because the switch below compares the bare type.
			type &= TOUCH_TYPE_MASK;
			int slot;
			int[] ints = SettingSlot(type, out slot);
			if (ints == null)
			{
				base.SetTouchValue(type, value);
				return;
			}
			ints[slot] = value;
			AppData apdat = apdat_;
			// The value is already stored; some settings also need an effect at once. Quality and
			// wall drawing redraw the game form's static layer if that form exists, resolution and
			// human draw cut go to AppData, and BGM and SE set the volume. Any other setting is
			// only stored.
			switch (type)
			{
				case 0x060000:
				case 0x1F0000:
					if (apdat.frmGame_ != null)
					{
						apdat.frmGame_.UpdateStaticRender();
					}
					break;
				case 0x230000:
					apdat.ChangeResolution();
					break;
				case 0x240000:
					apdat.ChangeHumanDrawCut();
					break;
				case 0x080000:
					ApplyVolume(SoundPlayer.CH_BGM, value);
					break;
				case 0x090000:
					ApplyVolume(SoundPlayer.CH_SE, value);
					break;
			}
		}

		private static void ApplyVolume(int channel, int value)
		{
			SoundPlayer sound = SoundPlayer.GetInstance();
			// Multiplying before dividing gives value × 51: 5 gives 255 and 1 gives 51. A value of
			// 0 also mutes the channel.
			sound.SetVolume(channel, value * (10 * 255) / 50);
			sound.SetMute(channel, value == 0);
		}

		/** タッチ値を作る (種類 | 値) */
		public static int Tv(int type, int value)
		{
			// Tv(0x250000, 1) gives 0x250001; a value of -1 becomes 0xFFFF, because only the low
			// 16 bits are kept.
			return (type & TOUCH_TYPE_MASK) | (value & 0xFFFF);
		}

		/** タッチパネル操作イベント: true でフレームワークの既定の処理 (キー、SetTouchValue) に回す */
		public override bool OnTouchEvent(TouchEvent e)
		{
			// Returning true hands every event to the framework's default handling.
			return true;
		}

		//--------------------------------------------------------------
		// 文字列・色
		//--------------------------------------------------------------

		public static string LT(string text)
		{
			return AppData.LT(text);
		}

		/** <0>, <1> ... をタブ区切りの引数で置き換える */
		public static string LT(string text, string args)
		{
			return AppData.LT(text, args);
		}

		public static string LT(string text, long arg)
		{
			return AppData.LT(text, arg);
		}

		/** 3桁区切り */
		public static string Comma(long value)
		{
			// The invariant culture keeps the separator a comma on every device: 1234567 gives
			// "1,234,567" and 0 gives "0".
			return value.ToString("#,0", CultureInfo.InvariantCulture);
		}

		/** 金額 (万) */
		public static string YEN(long value)
		{
			// YEN(12000) fills the template's placeholder with "12,000".
			return LT("<0>万", Comma(value));
		}

		public static int Color(int r, int g, int b)
		{
			return Color(r, g, b, 255);
		}

		public static int Color(int r, int g, int b, int a)
		{
			// Packs the channels as ARGB: Color(255, 128, 0) gives 0xFFFF8000, which is negative
			// as an int because alpha 255 sets the top bit.
			return (a << 24) | (r << 16) | (g << 8) | b;
		}

		/** 日本語の端末か */
		public static bool Jp()
		{
			// Compares the country code of the default locale, not its language.
			return JLocale.GetDefault().GetCountry() == "JP";
		}
	}
}
