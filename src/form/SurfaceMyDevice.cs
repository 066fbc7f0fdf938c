/*
 * Key bits of the device as the canvas reports them.
 */
namespace form
{
	public static class SurfaceMyDevice
	{
		/** 決定キー */
		public const int KEY_OK = 1 << 20;
	}
}
