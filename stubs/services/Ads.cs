// Stand-in for the ad plugin (kairo.unity.ad.InterstitialAd): loading ends at once with no ad (the state leaves
// NotReady for NoFill), showing shows nothing. Every call is recorded in Calls.
using System.Collections.Generic;

namespace kairo.unity.ad
{
	public class InterstitialAd
	{
		public enum State
		{
			NotReady,
			Ready,
			NoFill,
			Closed,
		}

		// Every call asked of any interstitial, oldest first (tests read it).
		public static readonly List<string> Calls = new List<string>();

		private State state_ = State.NotReady;
		private string adUnitId_;

		private static void Record(string call) { lock (Calls) { Calls.Add(call); } }

		public InterstitialAd() { Record("new"); }

		public void SetAdUnitId(string id)
		{
			adUnitId_ = id;
			Record("SetAdUnitId " + id);
		}

		// The ad network has no ad for this unit: the load ends at once.
		public void Load()
		{
			Record("Load " + adUnitId_);
			state_ = State.NoFill;
		}

		public State GetState() { return state_; }

		// Only a ready ad is shown, and none ever is: nothing appears.
		public void Show() { Record("Show " + state_); }

		public void Dispose()
		{
			Record("Dispose");
			state_ = State.Closed;
		}
	}
}
