/*
 * Device buttons with a meaning of their own.
 */
namespace form
{
	public static class Device
	{
		/** 押している間、最初から始めるか尋ねる (タイトル) */
		public const int BUTTON_NEW_GAME = 1 << 10;
	}
}
