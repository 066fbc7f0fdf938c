/*
 * Record store numbers and other fixed numbers of the game's data (store 1 holds the packed data
 * and the resource packs).
 */
namespace form
{
	public static class MyRMS
	{
		/** データのバージョン */
		public const int VERSION = 113;
		/** リソースパックのレコードストア */
		public const int P1_RECORD_SEB = 1;
		/** タイトルのリソースパック */
		public const int P1_SEB_TITLE = 2;
		/** ResourceManager.Load の引数 */
		public const int P1_RECORD_COUNT = 3;
		/** ソフトラベル番号 (AppData.softLabels_) */
		public const int P1_SOFT_LABEL_EXIT = 2;
		public const int P1_SOFT_LABEL_SITE = 11;
	}
}
