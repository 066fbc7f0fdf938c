// Stand-in for the framework's HTTP client (kairo.unity.io.Http). There is no network: every request goes to
// the in-process game-server stand-in (system.LocalServer) on this machine, whatever host the URL names; the
// names in the URL are never resolved. A refused request sets the error url/code/text and throws IOException.
using System;
using System.Collections.Generic;
using System.IO;

namespace kairo.unity.io
{
	public static class Http
	{
		// The machine every request is sent to: this one (the in-process server stand-in answers).
		public static string SERVER_HOST = "localhost";

		// Every request asked, "GET <url>" or "POST <url>", oldest first (tests read it).
		public static readonly List<string> Requests = new List<string>();

		private static readonly object lock_ = new object();
		private static string errorUrl_ = string.Empty;
		private static string errorText_ = string.Empty;
		private static int errorCode_;

		public static byte[] Get(string url) { return Request("GET", url, null); }

		public static byte[] Post(string url, byte[] body) { return Request("POST", url, body ?? new byte[0]); }

		private static byte[] Request(string method, string url, byte[] body)
		{
			Uri uri = new Uri(url);
			string path = uri.AbsolutePath;
			lock (lock_) {
				Requests.Add(method + " " + url);
			}
			system.LocalServer.Response res = system.LocalServer.Handle(SERVER_HOST, path, uri.Query, body);
			lock (lock_) {
				if (res.code == 200) {
					errorUrl_ = string.Empty;
					errorText_ = string.Empty;
					errorCode_ = 0;
					return res.body;
				}
				errorUrl_ = url;
				errorText_ = res.text;
				errorCode_ = res.code;
			}
			throw new IOException(res.text);
		}

		public static string GetErrorUrl() { lock (lock_) { return errorUrl_; } }

		public static string GetErrorText() { lock (lock_) { return errorText_; } }

		// 0 after a request that succeeded; -1 when the server refused the registration (licence check);
		// otherwise the HTTP status of the failed request.
		public static int GetErrorCode() { lock (lock_) { return errorCode_; } }
	}
}
