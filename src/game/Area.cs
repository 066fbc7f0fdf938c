/*
 * 区画: a band of cells on one floor that the station uses (a platform, a floor area) or may use
 * (an expandable area slot). id_ is the area id on its floor (the same id is the same band on every
 * floor); rect_ is anchored at its down-right (last) cell, as Map.GetAreaCenter takes it.
 */
using ext.util;

namespace game
{
	public class Area
	{
		public int id_;
		public int floor_;
		public Rect rect_;

		public Area(int id, int floor, Rect rect)
		{
			id_ = id;
			floor_ = floor;
			rect_ = rect;
		}

		/// <summary> rect_ with its origin at the top-left cell </summary>
		public Rect GetLeftUpRect()
		{
			return new Rect(rect_.x - rect_.width + 1, rect_.y - rect_.height + 1, rect_.width, rect_.height);
		}
	}
}
