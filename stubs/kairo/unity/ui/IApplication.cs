// Stand-in for the in-house framework's kairo.unity.ui.IApplication: the application that the
// player hosts. The game derives its Main from it and overrides the life cycle (OnCreate,
// OnUpdate, OnDraw, OnResume, OnSuspend, OnDestroy); the host (the Player) drives it through
// RunCreate, RunFrame, RunResume, RunSuspend and RunDestroy. A frame is OnUpdate then OnDraw (the
// game runs its FormManager there: see FormManagerBase.Execute and OnDraw), then the coroutines
// of the Unity stand-in advance. When a frame leaves no form, the application ends (Terminate).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using kairo.unity.form;
using kairo.unity.surface;

namespace kairo.unity.ui {
	public abstract class IApplication {
		private static IApplication current_;

		private readonly Queue<KeyValuePair<ThreadStart, ManualResetEventSlim>> uiWork_ = new Queue<KeyValuePair<ThreadStart, ManualResetEventSlim>>();
		private int uiThreadId_ = -1;
		private volatile bool terminated_;
		private int orientation_;

		public static void Init(IApplication app) {
			current_ = app;
		}

		public static IApplication GetCurrentApp() {
			return current_;
		}

		protected virtual void OnCreate() {
		}

		protected virtual void OnUpdate() {
		}

		protected virtual void OnDraw() {
		}

		protected virtual void OnResume() {
		}

		protected virtual void OnSuspend() {
		}

		protected virtual void OnDestroy() {
		}

		/// <summary>The form manager that runs the forms.</summary>
		public abstract FormManagerBase GetFormManager();

		/// <summary>Sets the size of the game's screen.</summary>
		public void SetViewport(int width, int height) {
			GameView.GetInstance().SetGameSize(width, height);
			Canvas.GetInstance().SetSize(width, height);
		}

		/// <summary>Ends the application: the host stops running frames.</summary>
		public void Terminate() {
			terminated_ = true;
		}

		public bool IsTerminated() {
			return terminated_;
		}

		/// <summary>
		/// Runs work on the UI thread (the thread that runs the frames): queued to run before the
		/// next frame; with wait, the caller waits until it has run, and on the UI thread (or before
		/// the host has started, RunCreate) it runs at once.
		/// </summary>
		public void RunOnUiThread(ThreadStart work, bool wait) {
			if (wait && (uiThreadId_ == -1 || Thread.CurrentThread.ManagedThreadId == uiThreadId_)) {
				work();
				return;
			}
			ManualResetEventSlim done = wait ? new ManualResetEventSlim(false) : null;
			lock (uiWork_) {
				uiWork_.Enqueue(new KeyValuePair<ThreadStart, ManualResetEventSlim>(work, done));
			}
			if (done != null) {
				done.Wait();
			}
		}

		/// <summary>Runs the work queued by RunOnUiThread (called by the form manager at the start of a frame).</summary>
		internal void RunUiWork() {
			while (true) {
				KeyValuePair<ThreadStart, ManualResetEventSlim> w;
				lock (uiWork_) {
					if (uiWork_.Count == 0) {
						return;
					}
					w = uiWork_.Dequeue();
				}
				try {
					w.Key();
				}
				finally {
					if (w.Value != null) {
						w.Value.Set();
					}
				}
			}
		}

		/// <summary>Sets the scale (in %) of the resolution the game view renders at (nothing is rendered).</summary>
		public void SetResolutionScaleRatio(float ratio) {
		}

		public void SetOrientation(int orientation) {
			orientation_ = orientation;
		}

		public int GetOrientation() {
			return orientation_;
		}

		/// <summary>The application's package name (the name of the program run).</summary>
		public string GetPackageName() {
			Assembly entry = Assembly.GetEntryAssembly();
			return entry != null ? entry.GetName().Name : GetType().Namespace;
		}

		// ---- entry points of the host ----

		/// <summary>Creates the application; the calling thread becomes the UI thread.</summary>
		public void RunCreate() {
			uiThreadId_ = Thread.CurrentThread.ManagedThreadId;
			OnCreate();
		}

		/// <summary>Runs one frame: update, then draw; the application ends when no form is left.</summary>
		public void RunFrame() {
			OnUpdate();
			OnDraw();
			UnityEngine.MonoBehaviour.StepCoroutines();
			FormManagerBase fm = GetFormManager();
			if (fm != null && fm.GetFormsNum() == 0) {
				Terminate();
			}
		}

		public void RunResume() {
			FormManagerBase fm = GetFormManager();
			if (fm != null) {
				fm.SetPause(false);
			}
			OnResume();
		}

		public void RunSuspend() {
			FormManagerBase fm = GetFormManager();
			if (fm != null) {
				fm.SetPause(true);
			}
			OnSuspend();
		}

		public void RunDestroy() {
			OnDestroy();
		}
	}
}
