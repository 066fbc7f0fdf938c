// Stand-in for the Unity player that hosts the game on a phone: a console program. It creates
// main.Main, runs OnCreate and OnResume, then runs frames (update + draw) paced in real time at
// the frame rate the FormManager asks for, driven by commands read from standard input, one a
// line: tap X Y, drag X1 Y1 X2 Y2, key N, soft N, wait N, screen, quit (end of input = quit).
// A native dialog (kairo.unity.ui.Dialog) is printed and answered by the next input line
// (yes / no / ok, or the button's number; anything else or end of input = first button);
// a native text entry (kfw.panel.InputPanel) is printed and the next input line is the text
// entered (end of input = cancelled).
// The record store lives in $PROGRAM_SAVE_DIR (default ~/.program-save).
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;

namespace player {
	public static class Program {
		private const int DRAG_STEPS = 5;

		private static main.Main app_;
		private static TextReader input_;
		private static readonly Stopwatch clock_ = Stopwatch.StartNew();
		private static double nextFrameMs_;
		private static long frame_;

		public static int Main(string[] args) {
			Console.OutputEncoding = Encoding.UTF8;
			input_ = Console.In;
			Dialog.Answer = AnswerDialog;
			kfw.panel.InputPanel.Answer = AnswerInput;
			app_ = new main.Main();
			app_.RunCreate();
			app_.RunResume();
			string line;
			while (!app_.IsTerminated() && (line = input_.ReadLine()) != null) {
				string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (a.Length == 0 || a[0].StartsWith("#")) {
					continue;
				}
				try {
					if (!Command(a)) {
						break;
					}
				}
				catch (FormatException) {
					Console.Error.WriteLine("bad command: " + line);
				}
				catch (IndexOutOfRangeException) {
					Console.Error.WriteLine("bad command: " + line);
				}
			}
			app_.RunSuspend();
			app_.RunDestroy();
			Console.Out.Flush();
			Environment.Exit(0);
			return 0;
		}

		/// <summary>Runs one command; false = quit.</summary>
		private static bool Command(string[] a) {
			GameView view = GameView.GetInstance();
			switch (a[0]) {
				case "tap": {
					int x = int.Parse(a[1]), y = int.Parse(a[2]);
					view.TouchDown(x, y);
					view.TouchUp(x, y);
					Frames(1);
					return true;
				}
				case "drag": {
					int x1 = int.Parse(a[1]), y1 = int.Parse(a[2]), x2 = int.Parse(a[3]), y2 = int.Parse(a[4]);
					view.TouchDown(x1, y1);
					Frames(1);
					for (int i = 1; i <= DRAG_STEPS; i++) {
						view.TouchMove(x1 + (x2 - x1) * i / DRAG_STEPS, y1 + (y2 - y1) * i / DRAG_STEPS);
						Frames(1);
					}
					view.TouchUp(x2, y2);
					Frames(1);
					return true;
				}
				case "key":
					Canvas.GetInstance().FeedKeys(1 << int.Parse(a[1]));
					Frames(1);
					return true;
				case "soft": {
					int n = int.Parse(a[1]);
					if (n < 1 || n > 4) {
						throw new FormatException();
					}
					Canvas.GetInstance().FeedKeys(Canvas.KEY_MASK_SOFT1 << (n - 1));
					Frames(1);
					return true;
				}
				case "wait":
					Frames(int.Parse(a[1]));
					return true;
				case "screen":
					Screen();
					return true;
				case "quit":
					return false;
			}
			throw new FormatException();
		}

		/// <summary>Runs n frames, each taking 1/fps second of real time.</summary>
		private static void Frames(int n) {
			for (int i = 0; i < n && !app_.IsTerminated(); i++) {
				double now = clock_.Elapsed.TotalMilliseconds;
				if (nextFrameMs_ > now) {
					Thread.Sleep(TimeSpan.FromMilliseconds(nextFrameMs_ - now));
				}
				else {
					nextFrameMs_ = now;
				}
				try {
					app_.RunFrame();
				}
				catch (Exception e) {
					Console.Error.WriteLine("[player] " + e);
				}
				frame_++;
				int fps = app_.GetFormManager().GetTargetFps();
				nextFrameMs_ += 1000.0 / (fps > 0 ? fps : 30);
			}
		}

		private static string OneLine(string s) {
			return s == null ? string.Empty : s.Replace("\r", string.Empty).Replace("\n", "\\n");
		}

		/// <summary>Prints the form stack, the soft labels, the strings drawn in the last frame and the touch regions.</summary>
		private static void Screen() {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("=== screen (frame " + frame_ + ") ===");
			FormManagerBase fm = app_.GetFormManager();
			sb.Append("forms (bottom to top):");
			for (int i = 0; i < fm.GetFormsNum(); i++) {
				FormBase f = fm.GetForm(i);
				sb.Append(" [" + f.GetId() + "] " + OneLine(f.ToString()) + (i < fm.GetFormsNum() - 1 ? " |" : string.Empty));
			}
			sb.AppendLine();
			sb.Append("soft labels:");
			for (int i = 0; i < 4; i++) {
				string label = Canvas.GetInstance().GetSoftLabel(i);
				sb.Append(" " + (i + 1) + "=" + (string.IsNullOrEmpty(label) ? "-" : OneLine(label)));
			}
			sb.AppendLine();
			sb.AppendLine("text:");
			foreach (Graphics.DrawnText t in Graphics.GetFrameTexts()) {
				sb.AppendLine("  (" + t.x + "," + t.y + ")" + (t.offscreen ? " [world]" : string.Empty) + " " + OneLine(t.text));
			}
			sb.AppendLine("touch regions of the top form (last on top):");
			foreach (TouchComponent c in GameView.GetInstance().GetTouchComponents(fm)) {
				sb.AppendLine("  id=" + c.id + " value=0x" + c.value.ToString("X") + (c.full ? " whole screen" : " at (" + c.x + "," + c.y + ") size " + c.w + "x" + c.h));
			}
			sb.Append("===");
			Console.WriteLine(sb.ToString());
		}


		/// <summary>Prints a native dialog and reads the answer from the input.</summary>
		private static int AnswerDialog(Dialog d) {
			int[] buttons = d.GetButtons();
			string[] names = new string[buttons.Length];
			for (int i = 0; i < buttons.Length; i++) {
				names[i] = ButtonName(buttons[i]);
			}
			Console.WriteLine("[dialog] " + OneLine(d.GetTitle()) + ": " + OneLine(d.GetText()) + " (" + string.Join("/", names) + ")");
			string answer = input_.ReadLine();
			answer = answer == null ? string.Empty : answer.Trim().ToLowerInvariant();
			int chosen = 0;
			for (int i = 0; i < buttons.Length; i++) {
				if (answer == names[i] || answer == (i + 1).ToString()) {
					chosen = i;
				}
			}
			Console.WriteLine("[dialog answer] " + names[chosen]);
			return buttons[chosen];
		}

		/// <summary>Prints a native text entry and reads the text from the input.</summary>
		private static string AnswerInput(kfw.panel.InputPanel panel) {
			Console.WriteLine("[input] " + OneLine(panel.GetTitle()) + " (" + OneLine(panel.GetHint()) + ", up to " + panel.GetMaxLength() + " characters; now: " + OneLine(panel.GetText()) + ")");
			string text = input_.ReadLine();
			Console.WriteLine("[input answer] " + (text == null ? "(cancelled)" : text));
			return text;
		}

		private static string ButtonName(int button) {
			switch (button) {
				case Dialog.BUTTON_YES: return "yes";
				case Dialog.BUTTON_NO: return "no";
			}
			return "ok";
		}
	}
}
