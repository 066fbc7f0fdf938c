/*
 * 工事: an expansion work in progress on floor_. areaType_ 0 builds a platform, 1 a floor area;
 * areaId_ is the area id; dir_ is the side being added to an existing area (0-3), or for a new
 * area the platform direction (0/2; -1 for a new floor area). rect_ (origin at the top-left cell)
 * is what it opens. frame_ runs to FRAME_MAX, then Map completes it.
 */
using ext.util;

namespace game
{
	public class ConstructArea
	{
		public const int FRAME_MAX = 2000;

		public int areaType_;
		public int floor_;
		public int areaId_;
		public int dir_;
		public Rect rect_;
		public int frame_;
		// 新しいホームの位置 {xi, yi, 幅, 高さ} (ホームを新設するときだけ)
		public int[] platformRect_;

		public ConstructArea(int areaType, int floor, int areaId, int dir, Rect rect)
		{
			areaType_ = areaType;
			floor_ = floor;
			areaId_ = areaId;
			dir_ = dir;
			rect_ = rect;
		}
	}
}
