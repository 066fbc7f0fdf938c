// Stand-in for the in-house framework's kairo.unity.surface.TouchEvent, TouchComponent and
// TouchEffect: a touch event handed to a form, the touch region it concerns, and a touch effect
// (a visual marker; nothing is drawn).
using System;
using kairo.unity.form;

namespace kairo.unity.surface {
	public class TouchEvent {
		/// <summary>Event types: finger down, finger up, released on the same region, tap (no move), move, pinch.</summary>
		public const int DOWN = 0;
		public const int UP = 1;
		public const int CLICK = 2;
		public const int TAP = 5;
		public const int MOVE = 8;
		public const int PINCH = 12;

		public int type;
		public TouchComponent component;
		/// <summary>Position in game coordinates, and the move since the last event of this touch.</summary>
		public int x, y, dx, dy;
		public int pinch;
	}

	/// <summary>A touch region registered for one frame.</summary>
	public class TouchComponent {
		public int id;
		public int value;
		public TouchOption option;
		/// <summary>Screen rectangle; full = the whole screen.</summary>
		public int x, y, w, h;
		public bool full;
		/// <summary>The form that registered it (null: the top form).</summary>
		public FormBase form;

		internal bool Contains(int px, int py, bool withMargin) {
			if (full) {
				return true;
			}
			int l = 0, r = 0, t = 0, b = 0;
			if (withMargin && option != null) {
				l = option.marginLeft;
				r = option.marginRight;
				t = option.marginTop;
				b = option.marginBottom;
			}
			return px >= x - l && px < x + w + r && py >= y - t && py < y + h + b;
		}

		/// <summary>How far the point lies outside the rectangle (0 inside it or for the whole screen), squared.</summary>
		internal int Distance(int px, int py) {
			if (full) {
				return 0;
			}
			int dx = Math.Max(0, Math.Max(x - px, px - (x + w - 1)));
			int dy = Math.Max(0, Math.Max(y - py, py - (y + h - 1)));
			return dx * dx + dy * dy;
		}
	}

	public class TouchEffect {
		public const int ID_HUMAN = 0;
		public const int ID_MAPCHIP = 1;

		public object arg_;
	}
}
