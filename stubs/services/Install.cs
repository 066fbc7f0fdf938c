// Stand-in for the install-bonus service (system.install): the reward for installing the maker's companion app
// (KairoClub). The companion app is never installed here (kairo.unity.native.KairoPlugin says so), so no reward
// is ever received: MyInstall.lastReceivedTimeMillis_ stays 0. The offer screen (InstallForm) records that it was
// opened in MyInstall.Calls and takes itself off the stack on its first frame.
using System.Collections.Generic;
using kairo.unity.form;

namespace system.install
{
	public class MyInstall
	{
		private static readonly MyInstall instance_ = new MyInstall();

		// Every call asked of the install service, oldest first (tests read it).
		public static readonly List<string> Calls = new List<string>();

		// When the install reward was last received (ms since 1970 UTC); 0 = never.
		public long lastReceivedTimeMillis_;

		public static MyInstall GetInstance() { return instance_; }
	}

	public class InstallForm : FormBase
	{
		public readonly int type_;

		public InstallForm(int type) : base(-1) { type_ = type; }

		public override bool Init()
		{
			lock (MyInstall.Calls) {
				MyInstall.Calls.Add("InstallForm " + type_);
			}
			return true;
		}

		public override bool Update() { return Pop(); }
	}
}
