// Stand-in for the in-house framework's kairo.unity.ui.Canvas: the phone's screen and keypad.
// Keys come from the Player (FeedKeys: held during the next frame) and from KeyClick (a press of
// one frame, e.g. by a touch); each frame the key state, the pulses (newly pressed keys) and the
// repeats (pressed, then again every repeat interval while held) are worked out. The soft key
// labels are kept for the Player to show.
using System;

namespace kairo.unity.ui {
	public class Canvas {
		/// <summary>Key bits: the pound key, the select (OK) key and the four soft keys.</summary>
		public const int KEY_POUND = 1 << 11;
		public const int KEY_SELECT = 1 << 20;
		public const int KEY_MASK_SOFT1 = 1 << 21;
		public const int KEY_MASK_SOFT2 = 1 << 22;
		public const int KEY_MASK_SOFT3 = 1 << 23;
		public const int KEY_MASK_SOFT4 = 1 << 24;

		private static readonly Canvas instance_ = new Canvas();

		private readonly object lock_ = new object();
		private int fed_;
		private int clicked_;
		private volatile int state_;
		private volatile int pulse_;
		private volatile int repeat_;
		private readonly int[] heldFrames_ = new int[32];
		private int repeatInterval_ = 10;
		private int width_ = 240, height_ = 320;
		private readonly string[] softLabels_ = new string[4];

		public static Canvas GetInstance() {
			return instance_;
		}

		public void SetBackground(int color) {
		}

		public void SetDisplayCurrent(IApplication app) {
		}

		internal void SetSize(int width, int height) {
			width_ = width;
			height_ = height;
		}

		public int GetWidth() {
			return width_;
		}

		public int GetHeight() {
			return height_;
		}

		/// <summary>The console has no status bar.</summary>
		public int GetStatusBarHeight() {
			return 0;
		}

		public int GetStatusBarPosition() {
			return 0;
		}

		/// <summary>Opens the address in the browser: the console prints it.</summary>
		public static void OpenBrowser(string url) {
			Console.WriteLine("[browser] " + url);
		}

		/// <summary>Keys held during the next frame (the Player's input).</summary>
		public void FeedKeys(int mask) {
			lock (lock_) {
				fed_ |= mask;
			}
		}

		/// <summary>Presses the keys for one frame, as if tapped.</summary>
		public void KeyClick(int mask) {
			lock (lock_) {
				clicked_ |= mask;
			}
		}

		/// <summary>Works out the keys of the new frame (called by the framework once a frame, before the update).</summary>
		internal void UpdateKeys() {
			int now;
			int clicked;
			lock (lock_) {
				now = fed_ | clicked_;
				clicked = clicked_;
				fed_ = 0;
				clicked_ = 0;
			}
			int before = state_;
			int repeat = 0;
			for (int bit = 0; bit < 32; bit++) {
				if ((now & (1 << bit)) == 0) {
					heldFrames_[bit] = 0;
					continue;
				}
				int n = ++heldFrames_[bit];
				if (n == 1 || (repeatInterval_ > 0 && (n - 1) % repeatInterval_ == 0)) {
					repeat |= 1 << bit;
				}
			}
			pulse_ = (now & ~before) | clicked;
			repeat_ = repeat | clicked;
			state_ = now;
		}

		public bool CheckKeyState(int mask) {
			return (state_ & mask) != 0;
		}

		public bool CheckKeyPulse(int mask) {
			return (pulse_ & mask) != 0;
		}

		public bool CheckKeyRepeat(int mask) {
			return (repeat_ & mask) != 0;
		}

		public int GetKeypadState() {
			return state_;
		}

		/// <summary>Forgets the keys of this frame, so that they do not act again.</summary>
		public void ClearKeyBuffer() {
			pulse_ = 0;
			repeat_ = 0;
		}

		public void SetKeyRepeatInterval(int frames) {
			repeatInterval_ = frames;
		}

		public void SetKeyDoubleInterval(int frames) {
		}

		public void SetSoftLabel(string label1, string label2, string label3, string label4) {
			lock (softLabels_) {
				softLabels_[0] = label1;
				softLabels_[1] = label2;
				softLabels_[2] = label3;
				softLabels_[3] = label4;
			}
		}

		/// <summary>Shows the soft labels set (the labels are kept as set; nothing is drawn).</summary>
		public void UpdateSoftLabel() {
		}

		/// <summary>The label of soft key index + 1 (index 0 to 3), or null when it has none.</summary>
		public string GetSoftLabel(int index) {
			lock (softLabels_) {
				return softLabels_[index];
			}
		}
	}
}
