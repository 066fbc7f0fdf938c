/*
 * ホーム: a platform on floor_. Its platform rows are the cells xi_-width_+1..xi_ by
 * yi_-height_+1..yi_ (xi_, yi_ = the down-right cell); the rail runs along the row above them when
 * dir_ is Map.DIR_DOWN (0) and the row below them when dir_ is 2. rect_ is the whole band (platform
 * rows and rail row). platformNo_ is the line number (0 = line 1); Route the route it serves, -1
 * none.
 */
using ext.util;
using data;

namespace game
{
	public class Platform : ExpandableArea
	{
		public int platformNo_;
		public int dir_;
		public int xi_;
		public int yi_;
		public int width_;
		public int height_;
		private int route_ = -1;

		public Platform(int id, int floor, int platformNo, int xi, int yi, int width, int height, int dir) : base(id, floor, null)
		{
			platformNo_ = platformNo;
			xi_ = xi;
			yi_ = yi;
			width_ = width;
			height_ = height;
			dir_ = dir;
			UpdateRect();
		}

		public int Route
		{
			get { return route_; }
			set { route_ = value; }
		}

		public int GetXi()
		{
			return xi_;
		}

		public int GetLength()
		{
			return width_;
		}

		public int GetRailYi()
		{
			return dir_ == Map.DIR_DOWN ? yi_ - height_ : yi_ + 1;
		}

		/// <summary> the platform rows, origin at the top-left cell </summary>
		public Rect RectLeftUpBase
		{
			get { return new Rect(xi_ - width_ + 1, yi_ - height_ + 1, width_, height_); }
		}

		public void UpdateRect()
		{
			rect_ = new Rect(xi_, dir_ == Map.DIR_DOWN ? yi_ : yi_ + 1, width_, height_ + 1);
		}

		/// <summary> 運賃: the fares of the facilities standing on this platform (those raising every route's fare are counted by RouteData) </summary>
		public int TotalFare()
		{
			int total = 0;
			Map map = main.AppData.GetInstance().map_;
			foreach (Building b in map.facilities_)
			{
				MapChip c = b.mapchip_;
				if (c.floor_ == floor_ && RectLeftUpBase.Contains(c.xi_, c.yi_) && !b.model_.Check(ChipModel.FLAG_FARE_ALL_UP))
				{
					total += b.GetFare();
				}
			}
			return total;
		}
	}
}
