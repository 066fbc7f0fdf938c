/*
 * Font sizes the forms push with Graphics.PushFont.
 */
namespace form
{
	public static class MyGraphics
	{
		public const int FONT_SMALL = 10;
		public const int FONT_LARGE = 16;
	}
}
