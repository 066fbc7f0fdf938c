/*
 * The large font size the forms push with Graphics.PushFont (the small one is Graphics.SIZE_SMALL).
 */
namespace form
{
	public static class MyGraphics
	{
		public const int FONT_LARGE = 16;
	}
}
