// Stand-in for the game server (the hosts BootForm names, and the registration CGI): a small in-process server
// that answers from this machine. Paths are matched by their last segment:
//   time    -> the local clock, milliseconds since 1970-01-01 UTC, as decimal text (UTF-8)
//   start   -> "OK" (the service starts)
//   report  -> "OK": the support report (the request body, UTF-8) is kept in Reports
//   regist  -> ALWAYS refused (licence check; no key, setting or flag passes it): code -1
//   gift    -> a shop code: refused, no code is known here: code 403
//   other   -> 404
using System;
using System.Collections.Generic;
using System.Text;

namespace system
{
	public static class LocalServer
	{
		public struct Response
		{
			public int code;
			public byte[] body;
			public string text;
		}

		public const string REGIST_REFUSED_TEXT = "注册认证失败。";
		public const string GIFT_REFUSED_TEXT = "店铺代码无效。";
		public const string NOT_FOUND_TEXT = "通信失败。";

		// The support reports received, oldest first (tests read it).
		public static readonly List<string> Reports = new List<string>();

		private static Response Ok(string s) { return new Response { code = 200, body = Encoding.UTF8.GetBytes(s), text = string.Empty }; }

		private static Response Error(int code, string text) { return new Response { code = code, body = new byte[0], text = text }; }

		public static Response Handle(string host, string path, string query, byte[] body)
		{
			string name = path.TrimEnd('/');
			name = name.Substring(name.LastIndexOf('/') + 1);
			int dot = name.IndexOf('.');
			if (dot >= 0) {
				name = name.Substring(0, dot);
			}
			switch (name) {
				case "time":
					return Ok(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
				case "start":
					return Ok("OK");
				case "report":
					lock (Reports) {
						Reports.Add(body == null ? string.Empty : Encoding.UTF8.GetString(body));
					}
					return Ok("OK");
				case "regist":
					return Error(-1, REGIST_REFUSED_TEXT);
				case "gift":
					return Error(403, GIFT_REFUSED_TEXT);
				default:
					return Error(404, NOT_FOUND_TEXT);
			}
		}
	}
}
