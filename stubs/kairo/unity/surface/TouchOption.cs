// Stand-in for the in-house framework's kairo.unity.surface.TouchOption: the options of a touch
// region: flags, margins that widen its hit area, keys a tap presses, extra values a tap hands
// over, data (args) for the form, and drag settings (a slider when given a track and steps).
namespace kairo.unity.surface {
	public class TouchOption {
		/// <summary>The touch value type of menu items: a tap on value TYPE_MENU|n selects item n and presses select.</summary>
		public const int TYPE_MENU = 0x20000;

		/// <summary>Flag: a tap on a TYPE_MENU value selects the item without pressing select.</summary>
		public const int FLAG_NO_SELECT = 8;

		public int flag;
		public int[] args;
		public int marginLeft, marginRight, marginTop, marginBottom;
		public int keys;
		public int[] extendValues = new int[0];
		public bool drag;
		/// <summary>Slider track (x, y, width, height in screen coordinates) and number of steps; steps 0 = no slider.</summary>
		public int dragX, dragY, dragW, dragH, dragSteps;

		public static TouchOption Create() {
			return new TouchOption();
		}

		public static TouchOption Create(int flag) {
			return new TouchOption { flag = flag };
		}

		public static TouchOption Create(int[] args) {
			return new TouchOption { args = args };
		}

		/// <summary>A region that takes drags along x and/or y.</summary>
		public static TouchOption Drag(int x, int y) {
			return new TouchOption { drag = true };
		}

		/// <summary>A slider: dragging or tapping along the track picks one of steps values.</summary>
		public static TouchOption Drag(int x, int y, int w, int h, int steps, int startValue) {
			return new TouchOption { drag = true, dragX = x, dragY = y, dragW = w, dragH = h, dragSteps = steps };
		}

		/// <summary>Widens the hit area by the margins (left, right, top, bottom).</summary>
		public TouchOption Margin(int left, int right, int top, int bottom) {
			marginLeft = left;
			marginRight = right;
			marginTop = top;
			marginBottom = bottom;
			return this;
		}

		/// <summary>Keys (a key mask) that a tap presses.</summary>
		public TouchOption Keys(int keyMask) {
			keys |= keyMask;
			return this;
		}

		/// <summary>More values that a tap hands over, after the region's own.</summary>
		public TouchOption ExtendValues(params int[] values) {
			int[] all = new int[extendValues.Length + values.Length];
			extendValues.CopyTo(all, 0);
			values.CopyTo(all, extendValues.Length);
			extendValues = all;
			return this;
		}

		public TouchOption Flag(int flag) {
			this.flag |= flag;
			return this;
		}
	}
}
