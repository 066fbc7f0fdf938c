// Stand-in for the in-house framework's kairo.unity.surface.GameView: the game's screen and its
// touch panel. While the forms draw a frame they register touch regions (AddTouch, AddButton),
// each with an id and a value, owned by the form being drawn. The touches that the host gives
// (TouchDown, TouchMove, TouchUp) reach the forms at the start of the next frame: the region at
// the point where the finger went down (a rectangle under it, else the nearest rectangle whose
// margins reach it, else a whole-screen region; the last registered on top; a window begun with
// BeginWindow hides the regions registered before it; only the top form's regions count) gets the
// events DOWN, MOVE..., UP, CLICK (released on it) and TAP (no move) through its form's
// OnTouchEvent. When that returns true on a tap, the framework acts on it: it presses the option's
// keys, then for the region's value and each of the option's extend values v (n = the low 16 bits
// of v as a signed number): v = 0x10000|n presses key bit n; v = T|n with a type T >= 0x20000 is
// handed to the form's SetTouchValue(v, n), and for T = TYPE_MENU select is pressed too, unless
// the option has FLAG_NO_SELECT. A whole-screen region without value or keys, and a rectangle
// without value or option, have the value 0x10014 (they press select). A slider region
// (TouchOption.Drag with a track) hands its type with the step under the finger as n, also while
// dragging.
using System;
using System.Collections.Generic;
using System.IO;
using kairo.unity.form;
using kairo.unity.ui;

namespace kairo.unity.surface {
	public class GameView {
		/// <summary>Component id of the buttons that AddButton registers.</summary>
		public const int ID_BUTTON = 39;

		private const int FULL = 100000;
		/// <summary>Value of a region without value (see AddTouch): key bit 20, the select key.</summary>
		private const int VALUE_SELECT = 0x10014;

		private static readonly GameView instance_ = new GameView();

		private int gameWidth_ = 240, gameHeight_ = 320;
		private readonly List<TouchComponent> components_ = new List<TouchComponent>();
		private int windowStart_;
		private FormBase drawingForm_;
		private readonly Queue<int[]> input_ = new Queue<int[]>();
		private TouchComponent first_;
		private bool touching_, moved_;
		private int downX_, downY_, lastX_, lastY_;

		/// <summary>Where the last touch event was, in game coordinates.</summary>
		public float lastTouchX, lastTouchY;

		public static GameView GetInstance() {
			return instance_;
		}

		internal void SetGameSize(int width, int height) {
			gameWidth_ = width;
			gameHeight_ = height;
		}

		public int GetGameWidth() {
			return gameWidth_;
		}

		public int GetGameHeight() {
			return gameHeight_;
		}

		/// <summary>Size of the view against the game's screen, in % (the device canvas over the game size).</summary>
		public float GetScaleRatio() {
			return Canvas.GetInstance().GetWidth() * 100f / gameWidth_;
		}

		// ---- touch regions ----

		internal void SetDrawingForm(FormBase form) {
			drawingForm_ = form;
		}

		/// <summary>Starts the regions of a new frame (until then, the touches use those of the last frame drawn).</summary>
		internal void BeginFrame() {
			components_.Clear();
			windowStart_ = 0;
		}

		/// <summary>The touch regions of the last frame drawn that a touch can reach now (the top form's), in the order registered.</summary>
		public TouchComponent[] GetTouchComponents(FormManagerBase manager) {
			FormBase top = manager != null ? manager.GetTopForm() : null;
			List<TouchComponent> list = new List<TouchComponent>();
			for (int i = windowStart_; i < components_.Count; i++) {
				if (components_[i].form == null || components_[i].form == top) {
					list.Add(components_[i]);
				}
			}
			return list.ToArray();
		}

		private void Add(TouchComponent c) {
			c.form = drawingForm_;
			components_.Add(c);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h) {
			AddTouch(g, id, x, y, w, h, 0, null);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value) {
			AddTouch(g, id, x, y, w, h, value, null);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option) {
			int ox = g != null ? g.GetOriginX() : 0;
			int oy = g != null ? g.GetOriginY() : 0;
			if (value == 0 && option == null) {
				value = VALUE_SELECT;
			}
			instance_.Add(new TouchComponent { id = id, value = value, option = option, x = ox + x, y = oy + y, w = w, h = h });
		}

		/// <summary>A region covering the whole screen.</summary>
		public static void AddTouch(int id) {
			AddTouch(id, 0, null);
		}

		public static void AddTouch(int id, TouchOption option) {
			AddTouch(id, 0, option);
		}

		public static void AddTouch(int id, int value) {
			AddTouch(id, value, null);
		}

		private static void AddTouch(int id, int value, TouchOption option) {
			if (value == 0 && (option == null || option.keys == 0)) {
				value = VALUE_SELECT;
			}
			instance_.Add(new TouchComponent { id = id, value = value, option = option, full = true, x = -FULL, y = -FULL, w = 2 * FULL, h = 2 * FULL });
		}

		/// <summary>
		/// A button (component id ID_BUTTON) with the given value over the rectangle, drawn with a
		/// seb of resource pack res; margin = {left, right, top, bottom} or null; key >= 0 is a key
		/// bit that a tap presses.
		/// </summary>
		public static void AddButton(Graphics g, int value, int x, int y, int w, int h, int res, int seb, int frame = 0, int flag = 0, int key = -1, int[] margin = null) {
			TouchOption option = TouchOption.Create(flag);
			if (margin != null) {
				option.Margin(margin[0], margin[1], margin[2], margin[3]);
			}
			if (key >= 0) {
				option.Keys(1 << key);
			}
			AddTouch(g, ID_BUTTON, x, y, w, h, value, option);
		}

		/// <summary>Forgets the regions registered so far in this frame.</summary>
		public void ClearTouchComponent() {
			components_.Clear();
			windowStart_ = 0;
		}

		/// <summary>Begins a window: the regions registered before it can no longer be touched.</summary>
		public void BeginWindow(Graphics g) {
			windowStart_ = components_.Count;
		}

		public void EndWindow() {
		}

		public TouchEffect AddEffect(int id, int x, int y, int frames, object arg) {
			return new TouchEffect { arg_ = arg };
		}

		/// <summary>True while a touch is held that began on a region with this id.</summary>
		public bool CheckFirstTouch(int id) {
			return touching_ && first_ != null && first_.id == id;
		}

		/// <summary>True while a touch is held that began on the region with this id and value.</summary>
		public static bool CheckMarker(int id, int value) {
			TouchComponent c = instance_.first_;
			return instance_.touching_ && c != null && c.id == id && c.value == value;
		}

		// ---- touches from the host ----

		public void TouchDown(int x, int y) {
			lock (input_) {
				input_.Enqueue(new int[] { TouchEvent.DOWN, x, y });
			}
		}

		public void TouchMove(int x, int y) {
			lock (input_) {
				input_.Enqueue(new int[] { TouchEvent.MOVE, x, y });
			}
		}

		public void TouchUp(int x, int y) {
			lock (input_) {
				input_.Enqueue(new int[] { TouchEvent.UP, x, y });
			}
		}

		private TouchComponent HitTest(FormManagerBase manager, int x, int y) {
			FormBase top = manager != null ? manager.GetTopForm() : null;
			TouchComponent hit = null;
			int hitDistance = int.MaxValue;
			for (int pass = 0; pass < 3 && hit == null; pass++) {
				for (int i = components_.Count - 1; i >= windowStart_; i--) {
					TouchComponent c = components_[i];
					if ((c.form == null || c.form == top) && c.full == (pass == 2) && c.Contains(x, y, pass == 1)) {
						int distance = c.Distance(x, y);
						if (distance < hitDistance) {
							hit = c;
							hitDistance = distance;
						}
					}
				}
			}
			return hit;
		}

		/// <summary>Hands the touches given since the last frame to the forms (called by the framework before the update).</summary>
		internal void DispatchTouches(FormManagerBase manager) {
			while (true) {
				int[] t;
				lock (input_) {
					if (input_.Count == 0) {
						return;
					}
					t = input_.Dequeue();
				}
				int x = t[1], y = t[2];
				lastTouchX = x;
				lastTouchY = y;
				if (t[0] == TouchEvent.DOWN) {
					touching_ = true;
					moved_ = false;
					downX_ = lastX_ = x;
					downY_ = lastY_ = y;
					UnityEngine.Input.touchCount = 1;
					first_ = HitTest(manager, x, y);
					if (Send(manager, TouchEvent.DOWN, x, y, 0, 0)) {
						Slide(manager, x);
					}
				}
				else if (touching_ && t[0] == TouchEvent.MOVE) {
					int dx = x - lastX_, dy = y - lastY_;
					lastX_ = x;
					lastY_ = y;
					moved_ |= dx != 0 || dy != 0;
					if (Send(manager, TouchEvent.MOVE, x, y, dx, dy)) {
						Slide(manager, x);
					}
				}
				else if (touching_ && t[0] == TouchEvent.UP) {
					int dx = x - lastX_, dy = y - lastY_;
					touching_ = false;
					UnityEngine.Input.touchCount = 0;
					moved_ |= x != downX_ || y != downY_;
					Send(manager, TouchEvent.UP, x, y, dx, dy);
					if (first_ != null && first_.Contains(x, y, true)) {
						Send(manager, TouchEvent.CLICK, x, y, 0, 0);
					}
					if (!moved_ && Send(manager, TouchEvent.TAP, x, y, 0, 0)) {
						Tapped(manager, first_, x);
					}
				}
			}
		}

		private FormBase OwnerOf(FormManagerBase manager, TouchComponent c) {
			return c.form ?? (manager != null ? manager.GetTopForm() : null);
		}

		/// <summary>Sends an event about the first-touched region to its form; true = the framework acts on it too.</summary>
		private bool Send(FormManagerBase manager, int type, int x, int y, int dx, int dy) {
			TouchComponent c = first_;
			FormBase form = c != null ? OwnerOf(manager, c) : null;
			if (form == null) {
				return false;
			}
			return form.OnTouchEvent(new TouchEvent { type = type, component = c, x = x, y = y, dx = dx, dy = dy });
		}

		/// <summary>The step of a slider region under the finger, or -1 when the region is no slider.</summary>
		private static int SliderStep(TouchComponent c, int x) {
			TouchOption o = c.option;
			if (o == null || o.dragSteps <= 0 || o.dragW <= 0) {
				return -1;
			}
			int step = ((x - o.dragX) * (o.dragSteps - 1) + o.dragW / 2) / o.dragW;
			return Math.Max(0, Math.Min(o.dragSteps - 1, step));
		}

		/// <summary>A slider region takes the step under the finger as its value.</summary>
		private void Slide(FormManagerBase manager, int x) {
			TouchComponent c = first_;
			int step = c != null ? SliderStep(c, x) : -1;
			if (step >= 0) {
				OwnerOf(manager, c).SetTouchValue(c.value, step);
			}
		}

		private void Tapped(FormManagerBase manager, TouchComponent c, int x) {
			if (c == null) {
				return;
			}
			FormBase form = OwnerOf(manager, c);
			Canvas canvas = Canvas.GetInstance();
			TouchOption o = c.option;
			if (o != null && o.keys != 0) {
				canvas.KeyClick(o.keys);
			}
			int step = SliderStep(c, x);
			if (c.value != 0) {
				Hand(form, c.value, step >= 0 ? step : (short)(c.value & 0xFFFF), o);
			}
			if (o != null) {
				foreach (int v in o.extendValues) {
					Hand(form, v, (short)(v & 0xFFFF), o);
				}
			}
		}

		/// <summary>Acts on a value v of a tapped region: a key press, or a value handed to the form.</summary>
		private static void Hand(FormBase form, int v, int n, TouchOption o) {
			int type = (int)((uint)v >> 16);
			if (type == 1) {
				Canvas.GetInstance().KeyClick(1 << (n & 31));
			}
			else if (type >= 2) {
				form.SetTouchValue(v, n);
				if ((v & unchecked((int)0xFFFF0000)) == TouchOption.TYPE_MENU && (o == null || (o.flag & TouchOption.FLAG_NO_SELECT) == 0)) {
					Canvas.GetInstance().KeyClick(Canvas.KEY_SELECT);
				}
			}
		}

		// ---- capture ----

		/// <summary>Writes the current frame, scaled to width x height, as a PNG file at path (nothing is drawn: a black picture).</summary>
		public void Capture(int width, int height, string path) {
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir)) {
				Directory.CreateDirectory(dir);
			}
			File.WriteAllBytes(path, Png.Black(width, height));
		}
	}
}
