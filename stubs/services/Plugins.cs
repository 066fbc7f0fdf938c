// Stand-ins for the native plugins that can't be had here: analytics (analytics.AnalyticsTracker), the app plugin
// (native.AppPlugin), the SNS share plugin (SocialConnector) and Lobi (lobi.MyLobi). They record what they were
// asked in their static Calls list and do nothing else.
using System.Collections.Generic;

namespace analytics
{
	public static class AnalyticsTracker
	{
		public static readonly List<string> Calls = new List<string>();

		public static void DispatchPageView() { lock (Calls) { Calls.Add("DispatchPageView"); } }
	}
}

namespace native
{
	public static class AppPlugin
	{
		public static readonly List<string> Calls = new List<string>();

		public static void Init(string lang, bool print, string publicKey) { lock (Calls) { Calls.Add("Init " + lang + " " + print); } }

		public static void Finish() { lock (Calls) { Calls.Add("Finish"); } }
	}
}

namespace lobi
{
	// Lobi (chat and rankings): the numbers of the chat group and the ranking the game opens.
	public static class MyLobi
	{
		public const int CHAT_NUMBER_GENERAL = 0;
		public const int RANKING_NUMBER_PLAY_POINT = 0;

		public static readonly List<string> Calls = new List<string>();

		public static void OpenChat(int chatNumber) { lock (Calls) { Calls.Add("OpenChat " + chatNumber); } }

		public static void SendScore(int rankingNumber, long score) { lock (Calls) { Calls.Add("SendScore " + rankingNumber + " " + score); } }

		public static void OpenRanking(int rankingNumber) { lock (Calls) { Calls.Add("OpenRanking " + rankingNumber); } }
	}
}

// The SNS share plugin (global namespace, as SNSShareUtil calls it unqualified).
public static class SocialConnector
{
	public static readonly List<string> Calls = new List<string>();

	public static void Share(string text, string url, string imagePath) { lock (Calls) { Calls.Add("Share " + text + " " + url + " " + imagePath); } }
}
