// Stand-in for the game's online service (system.KairoService): it keeps what BootForm gives it and talks to the
// in-process server stand-in (system.LocalServer) through kairo.unity.io.Http. The host names are kept for the
// URLs only; they are never resolved (Http.SERVER_HOST points every request at this machine).
using System;
using System.Collections.Generic;
using System.Text;
using kairo.unity.io;

namespace system
{
	public class KairoService
	{
		private static readonly KairoService instance_ = new KairoService();

		// Every call asked of the service, oldest first (tests read it).
		public static readonly List<string> Calls = new List<string>();

		private int version_;
		private string devHost_ = string.Empty;
		private string liveHost_ = string.Empty;
		private string root_ = "/";

		public static KairoService GetInstance() { return instance_; }

		private static void Record(string call) { lock (Calls) { Calls.Add(call); } }

		public void Init(int version, string devHost, string liveHost, byte[] key, int flag, string root)
		{
			version_ = version;
			devHost_ = devHost;
			liveHost_ = liveHost;
			root_ = string.IsNullOrEmpty(root) ? "/" : root;
			Record("Init " + version + " " + devHost + " " + liveHost + " " + root);
		}

		// The server this build talks to: the dev host in a debug build, else the live host (as BootForm picks).
		public string GetHost() { return kairo.common.cfg.Config.DEBUG ? devHost_ : liveHost_; }

		// The URL of a CGI on the service's server: http://<host><root><cgi>.
		public string GetUrl(string cgi)
		{
			string root = root_.EndsWith("/") ? root_ : root_ + "/";
			if (!root.StartsWith("/")) {
				root = "/" + root;
			}
			return "http://" + GetHost() + root + cgi;
		}

		// Starts the service on the server; a refusal throws (Http keeps the error).
		public void Start()
		{
			Record("Start");
			Http.Post(GetUrl("start.cgi"), Encoding.UTF8.GetBytes("ver=" + version_));
		}

		// Saves what the service keeps (nothing is kept beyond this process here).
		public void SaveAll() { Record("SaveAll"); }

		// Sends a shop code; the server answers the gift ids it grants, one a line. Here every code is refused (throws).
		public string[] Gift(string code)
		{
			Record("Gift " + code);
			byte[] res = Http.Post(GetUrl("gift.cgi"), Encoding.UTF8.GetBytes("code=" + code));
			return Encoding.UTF8.GetString(res).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
