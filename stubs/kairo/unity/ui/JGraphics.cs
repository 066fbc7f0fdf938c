// Stand-in for the in-house framework's kairo.unity.ui.JGraphics: the Java-style anchor constants
// of the graphics (the same values as Graphics).
namespace kairo.unity.ui {
	public static class JGraphics {
		public const int RIGHT = Graphics.RIGHT;
	}
}
