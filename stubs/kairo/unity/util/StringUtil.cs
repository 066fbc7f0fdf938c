// Stand-in for the in-house framework's kairo.unity.util.StringUtil: string helpers and the
// reading of a text file out of the data archive as lines.
using System;
using System.Collections.Generic;
using System.Text;

namespace kairo.unity.util {
	public static class StringUtil {
		/// <summary>Splits s at every occurrence of sep; empty pieces are kept ("a\t\tb" gives 3).</summary>
		public static string[] Split(string s, string sep) {
			if (s == null) {
				return new string[0];
			}
			return s.Split(new string[] { sep }, StringSplitOptions.None);
		}

		public static string Replace(string s, string from, string to) {
			return s.Replace(from, to);
		}

		/// <summary>s with each &lt;i&gt; replaced by the i-th of the TAB-separated args ("&lt;0&gt;万", "5" gives "5万").</summary>
		public static string Replace(string s, string args) {
			if (s == null || args == null) {
				return s;
			}
			string[] a = Split(args, "\t");
			for (int i = 0; i < a.Length; i++) {
				s = s.Replace("<" + i + ">", a[i]);
			}
			return s;
		}

		/// <summary>s padded on the left with pad up to width characters ("5", 2, '0' gives "05").</summary>
		public static string FormatString(string s, int width, char pad) {
			return s.PadLeft(width, pad);
		}

		/// <summary>The lines of the named text file (UTF-8) in the archive, or null when it has no such file.</summary>
		public static string[] LoadStringArray(JarInflater jar, string name) {
			return LoadStringArray(jar, name, false);
		}

		/// <summary>
		/// The lines of the named text file (UTF-8) in the archive, or null when it has no such file.
		/// A final line break does not start another line; with skipEmpty, empty lines are left out.
		/// </summary>
		public static string[] LoadStringArray(JarInflater jar, string name, bool skipEmpty) {
			byte[] data = jar.Read(name);
			if (data == null) {
				return null;
			}
			string text = Encoding.UTF8.GetString(data);
			if (text.Length > 0 && text[0] == '\uFEFF') {
				text = text.Substring(1);
			}
			string[] lines = text.Split('\n');
			List<string> list = new List<string>();
			for (int i = 0; i < lines.Length; i++) {
				string line = lines[i].TrimEnd('\r');
				if (i == lines.Length - 1 && line.Length == 0) {
					break;
				}
				if (skipEmpty && line.Length == 0) {
					continue;
				}
				list.Add(line);
			}
			return list.ToArray();
		}
	}
}
