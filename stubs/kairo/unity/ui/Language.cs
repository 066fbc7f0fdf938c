// Stand-in for the in-house framework's kairo.unity.ui.Language: the language of the device and
// the table of texts (rows of columns: column 0 the text as written in the code, column 1 the text
// shown). The table of soft key labels is taken and not used (the labels show as set).
using System.Collections.Generic;
using System.Globalization;

namespace kairo.unity.ui {
	public static class Language {
		private static readonly Dictionary<string, string> texts_ = new Dictionary<string, string>();

		/// <summary>The device's language, as a two-letter code ("ja", "zh", "en", ...).</summary>
		public static string Get() {
			return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		}

		public static void SetSoftLabelTable(string[][] table) {
		}

		public static void SetTextTable(string[][] table) {
			lock (texts_) {
				texts_.Clear();
				foreach (string[] row in table) {
					if (row.Length >= 2 && !texts_.ContainsKey(row[0])) {
						texts_[row[0]] = row[1];
					}
				}
			}
		}

		/// <summary>The text shown for key: column 1 of the row whose column 0 is key, else key itself.</summary>
		public static string GetText(string key) {
			lock (texts_) {
				return key != null && texts_.TryGetValue(key, out string text) ? text : key;
			}
		}
	}
}
