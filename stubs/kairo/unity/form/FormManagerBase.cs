// Stand-in for the in-house framework's kairo.unity.form.FormManagerBase: the stack of forms.
// Execute runs one frame: the work queued by IApplication.RunOnUiThread runs, the touches given
// since the last frame reach the top form (GameView), the keys of the frame are worked out
// (Canvas), the top form's Update runs, and the sounds advance a frame. OnDraw draws a
// frame: the offscreens render, then every form of the stack is drawn, bottom first. The target
// frame rate asked for is kept for the host; the manager pauses while the application is
// suspended.
using System.Collections.Generic;
using kairo.unity.graphics;
using kairo.unity.surface;
using kairo.unity.ui;

namespace kairo.unity.form {
	public class FormManagerBase {
		private readonly List<FormBase> forms_ = new List<FormBase>();
		private readonly Stack<FormBase> tmpStack_ = new Stack<FormBase>();
		private volatile int targetFps_ = 30;
		private volatile bool pause_;

		/// <summary>Puts the form on top of the stack and initializes it.</summary>
		public bool Push(FormBase form) {
			lock (forms_) {
				forms_.Add(form);
			}
			form.manager_ = this;
			form.Init();
			return true;
		}

		/// <summary>Puts the form into the stack right below the form "above" (on top when above is not in the stack).</summary>
		public bool Push(FormBase above, FormBase form, bool init) {
			lock (forms_) {
				int i = forms_.IndexOf(above);
				forms_.Insert(i < 0 ? forms_.Count : i, form);
			}
			form.manager_ = this;
			if (init) {
				form.Init();
			}
			return true;
		}

		/// <summary>Makes the form the only one: the forms in the stack are finished, then it is pushed.</summary>
		public bool ChangeCurrentForm(FormBase form) {
			RemoveAllForms();
			return Push(form);
		}

		/// <summary>Takes the form off the stack and finishes it; a form that comes on top resumes.</summary>
		public bool RemoveForm(FormBase form) {
			bool wasTop;
			lock (forms_) {
				int i = forms_.IndexOf(form);
				if (i < 0) {
					return false;
				}
				wasTop = i == forms_.Count - 1;
				forms_.RemoveAt(i);
			}
			form.Finish();
			FormBase top = GetTopForm();
			if (wasTop && top != null) {
				top.Resume();
			}
			return true;
		}

		/// <summary>Finishes every form, top first, and empties the stack.</summary>
		public bool RemoveAllForms() {
			FormBase top;
			while ((top = GetTopForm()) != null) {
				lock (forms_) {
					forms_.RemoveAt(forms_.Count - 1);
				}
				top.Finish();
			}
			return true;
		}

		public FormBase GetTopForm() {
			lock (forms_) {
				return forms_.Count > 0 ? forms_[forms_.Count - 1] : null;
			}
		}

		/// <summary>The form at index i of the stack (0 = bottom).</summary>
		public FormBase GetForm(int i) {
			lock (forms_) {
				return forms_[i];
			}
		}

		public int GetFormsNum() {
			lock (forms_) {
				return forms_.Count;
			}
		}

		public int GetFormIndex(FormBase form) {
			lock (forms_) {
				return forms_.IndexOf(form);
			}
		}

		/// <summary>Keeps a form aside to be taken back later with PopTmpStack.</summary>
		public void PushTmpStack(FormBase form) {
			tmpStack_.Push(form);
		}

		/// <summary>The form last kept aside (and no longer kept), or null.</summary>
		public FormBase PopTmpStack() {
			return tmpStack_.Count > 0 ? tmpStack_.Pop() : null;
		}

		/// <summary>Runs one frame: queued UI work, touches, keys, the top form's Update, sounds (nothing while paused).</summary>
		public virtual void Execute() {
			if (pause_) {
				return;
			}
			IApplication app = IApplication.GetCurrentApp();
			if (app != null) {
				app.RunUiWork();
			}
			GameView.GetInstance().DispatchTouches(this);
			Canvas.GetInstance().UpdateKeys();
			FormBase top = GetTopForm();
			if (top != null) {
				top.Update();
			}
			SoundPlayer.GetInstance().Tick();
		}

		/// <summary>Draws a frame: the strings and touch regions of the last frame are forgotten, the offscreens render, the forms are drawn.</summary>
		public virtual void OnDraw() {
			Graphics.BeginFrame();
			GameView.GetInstance().BeginFrame();
			Offscreen.RenderAll();
			DrawAllForms();
		}

		/// <summary>Draws every form of the stack on the screen, bottom first.</summary>
		public void DrawAllForms() {
			Graphics g = Graphics.GetScreen();
			FormBase[] forms;
			lock (forms_) {
				forms = forms_.ToArray();
			}
			foreach (FormBase f in forms) {
				g.Reset();
				GameView.GetInstance().SetDrawingForm(f);
				try {
					f.Draw(g);
				}
				finally {
					GameView.GetInstance().SetDrawingForm(null);
				}
			}
		}

		public void SetTargetFps(int fps) {
			targetFps_ = fps;
		}

		public int GetTargetFps() {
			return targetFps_;
		}

		public bool IsPause() {
			return pause_;
		}

		internal void SetPause(bool pause) {
			pause_ = pause;
		}
	}
}
