// Stand-in for the in-house framework's kfw.panel.InputPanel: the phone's native text entry
// panel. Show asks the static hook Answer for the text entered (the Player sets it: it prints the
// panel and reads the text from its input); with no hook the entry is cancelled (null). The text
// is cut to the panel's maximum length, then handed to the callback.
using System;
using kairo.unity.ui;

namespace kfw.panel {
	public class InputPanel {
		/// <summary>Gives the text entered in a shown panel, or null when the entry is cancelled.</summary>
		public static Func<InputPanel, string> Answer;

		private readonly string title_, text_, hint_;
		private readonly int maxLength_;

		public InputPanel(string title, string text, int maxLength, int mode, string hint) {
			title_ = title;
			text_ = text;
			maxLength_ = maxLength;
			hint_ = hint;
		}

		public string GetTitle() {
			return title_;
		}

		/// <summary>The text the panel starts with.</summary>
		public string GetText() {
			return text_;
		}

		public string GetHint() {
			return hint_;
		}

		public int GetMaxLength() {
			return maxLength_;
		}

		/// <summary>Shows the panel over the canvas and hands the text entered (null = cancelled) to done.</summary>
		public void Show(Canvas canvas, Action<string> done) {
			Func<InputPanel, string> answer = Answer;
			string text = answer != null ? answer(this) : null;
			if (text != null && maxLength_ > 0 && text.Length > maxLength_) {
				text = text.Substring(0, maxLength_);
			}
			done(text);
		}
	}
}
