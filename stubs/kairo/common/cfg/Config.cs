// Stand-in for the in-house framework's kairo.common.cfg.Config: the build settings, with the
// values of the release build (no debug output or screens, no trial, the registration check on).
namespace kairo.common.cfg {
	public static class Config {
		public static bool PRINT = false;
		public static bool DEBUG = false;
		public static bool SHOW_DEBUG = false;
		public static bool PTW = false;
		public static bool DEBUG_FAST = false;
		public static bool DEBUG_SLOW = false;
		public static bool DEBUG_CMD = false;
		public static bool FPS_UNLIMITED = false;
		public static bool UNITY_EDITOR = false;

		public static bool TRIAL_VERSION = false;
		public static bool REGIST_ENABLE = true;
		public static bool ADMOB_ENABLE = true;

		/// <summary>No billing key is shipped with this build.</summary>
		public static string BASE64_PUBLIC_KEY = string.Empty;
		public static string URL_SITE = "https://www.example.com/";

		/// <summary>The sound channel of the sound effects (SoundPlayer.CH_SE).</summary>
		public static int CHANNEL_SOUND = kairo.unity.ui.SoundPlayer.CH_SE;

		public const int APPLI_TYPE_ANDROID = 0;
		public const int APPLI_TYPE_IPHONE = 1;
		public static int APPLI_TYPE = APPLI_TYPE_ANDROID;
	}
}
