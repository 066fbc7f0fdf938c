// Stand-in for the in-house framework's kairo.unity.util.Log: writes log lines to standard error
// (standard output belongs to the Player's screen listing).
using System;

namespace kairo.unity.util {
	public static class Log {
		public static void Info(object obj) {
			Console.Error.WriteLine("[info] " + obj);
		}

		public static void Info(string message, object obj) {
			Console.Error.WriteLine("[info] " + message + (obj != null ? " " + obj : string.Empty));
		}

		public static void Error(object obj) {
			Console.Error.WriteLine("[error] " + obj);
		}

		public static void Println(string s) {
			Console.Error.WriteLine(s);
		}

		public static void Print(string s) {
			Console.Error.Write(s);
		}
	}
}
