// Stand-in for the in-house framework's kairo.unity.native.KairoPlugin (the native plugin that
// asks the phone about other installed apps) and KairoClub (the maker's companion app). The
// console has no other apps installed.
namespace kairo.unity.native {
	public static class KairoPlugin {
		public static bool IsInstalledApplication(string packageName) {
			return false;
		}
	}

	public static class KairoClub {
		/// <summary>The package name of the companion app.</summary>
		public const string PACKAGE_NAME = "club.kairo.app";
	}
}
