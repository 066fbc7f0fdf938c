/*
 * 階: one floor of a Map, its chip grid mapchips_[yi][xi], its state (0 closed, 1 may be added,
 * 2 open) and how many of its area slots are open for development (ids below openedAreasNum_).
 */
namespace game
{
	public class Floor
	{
		public const int STATE_CLOSED = 0;
		public const int STATE_ADDABLE = 1;
		public const int STATE_OPEN = 2;

		public int floorNo_;
		public int state_;
		public int openedAreasNum_;
		public MapChip[][] mapchips_;

		public Floor(int floorNo, int state, int width, int height)
		{
			floorNo_ = floorNo;
			state_ = state;
			mapchips_ = new MapChip[height][];
			for (int yi = 0; yi < height; yi++)
			{
				mapchips_[yi] = new MapChip[width];
			}
		}
	}
}
