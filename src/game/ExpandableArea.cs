/*
 * 延ばせる区画: an opened area (a floor area, or a Platform) that may grow. expandableRects_[dir]
 * (origin at the top-left cell; width or height 0 = none) is the strip of unopened cells beside it
 * in direction dir (Map.DIRECT) that one expansion work adds; Map recomputes them.
 */
using ext.util;

namespace game
{
	public class ExpandableArea : Area
	{
		public Rect[] expandableRects_ = new Rect[] { new Rect(0, 0, 0, 0), new Rect(0, 0, 0, 0), new Rect(0, 0, 0, 0), new Rect(0, 0, 0, 0) };

		public ExpandableArea(int id, int floor, Rect rect) : base(id, floor, rect)
		{
		}

		/// <summary> the direction whose expandable rect holds the cell, -1 if none </summary>
		public int LookUpDirInExpandableRect(int xi, int yi)
		{
			for (int i = 0; i < expandableRects_.Length; i++)
			{
				Rect r = expandableRects_[i];
				if (r.Contains(xi, yi))
				{
					return i;
				}
			}
			return -1;
		}

		public Rect GetExpandableRect(int xi, int yi)
		{
			int dir = LookUpDirInExpandableRect(xi, yi);
			return dir == -1 ? null : expandableRects_[dir];
		}
	}
}
