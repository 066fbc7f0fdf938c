// Stand-in for the in-house framework's kairo.unity.ui.Dialog: the phone's native, blocking
// dialog. Show asks the static hook Answer (the Player sets it: it prints the dialog and reads the
// answer from its input); with no hook the first button answers (OK, or YES).
using System;

namespace kairo.unity.ui {
	public class Dialog {
		public const int DIALOG_OK = 0;
		public const int DIALOG_YESNO = 3;

		public const int BUTTON_OK = 1;
		public const int BUTTON_YES = 4;
		public const int BUTTON_NO = 8;

		/// <summary>Answers a shown dialog with one of its BUTTON_ values; null = the first button.</summary>
		public static Func<Dialog, int> Answer;

		private readonly int type_;
		private readonly string title_;
		private string text_ = string.Empty;

		public Dialog(int type, string title) {
			type_ = type;
			title_ = title;
		}

		public void SetText(string text) {
			text_ = text;
		}

		public string GetTitle() {
			return title_;
		}

		public string GetText() {
			return text_;
		}

		/// <summary>The buttons of the dialog, first one first.</summary>
		public int[] GetButtons() {
			if (type_ == DIALOG_YESNO) {
				return new int[] { BUTTON_YES, BUTTON_NO };
			}
			return new int[] { BUTTON_OK };
		}

		/// <summary>Shows the dialog and waits for the answer: the BUTTON_ value of the button chosen.</summary>
		public int Show() {
			Func<Dialog, int> answer = Answer;
			return answer != null ? answer(this) : GetButtons()[0];
		}
	}
}
