/*
 * Ids shared by the map drawing: a save slot, the z-sort sheets and a chip model.
 */
namespace form
{
	public static class ApipIdManager
	{
		/** save_.ints: 壁を描く (0) / 描かない (1) */
		public const int AP_MANAGER_INT_CONFIG_WALL_TILE = 52;
		/** InsertZSortObject の画像の種類: resBody_ (人) */
		public const int AP_MANAGER_IMAGE_HUMAN = 5;
		/** InsertZSortObject の画像の種類: resGame_ */
		public const int AP_MANAGER_IMAGE_PSEUDO_MODEL = 9;
		/** イベントコーナーのチップモデル */
		public const int AP_MANAGER_MODEL_CHIP_EVENT_CORNER = 171;
	}
}
