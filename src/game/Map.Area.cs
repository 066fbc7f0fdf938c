/*
 * マップ: areas. Each floor is split along y into bands (area ids 0.. in order, the same on every
 * floor). An opened band is a Platform or a floor area (ExpandableArea); an unopened one is an
 * expandable area slot (expandableAreas_) that the player turns into either. Slots with ids below
 * the floor's openedAreasNum_ may be opened; opening one lets the next. Opened areas grow by
 * expansion works into the unopened cells beside them (expandableRects_, EXPAND_UNIT cells deep).
 * Every work is a ConstructArea that completes after ConstructArea.FRAME_MAX frames (or at once
 * for coins) and then lays its chips.
 */
using java.util;
using data;
using main;
using ext.util;

namespace game
{
	public partial class Map
	{
		public const int EXPAND_UNIT = 4;
		public const int AREA_PLATFORM = 0;
		public const int AREA_FLOOR = 1;
		public const int AREA_EXPANDABLE = 2;

		public Vector<Platform> platforms_ = new Vector<Platform>();
		public Vector<ExpandableArea> floorAreas_ = new Vector<ExpandableArea>();
		public Vector<Area> expandableAreas_ = new Vector<Area>();
		public Vector<ConstructArea> constructAreas_ = new Vector<ConstructArea>();
		// 階ごとの一番大きい区画 id
		private int[] lastAreaId_;

		private void LoadAreas(int[][] rows)
		{
			lastAreaId_ = Lib.CreateIntArray(floor_.Length, -1);
			foreach (int[] a in rows)
			{
				int type = a[0], floor = a[1], id = a[2], xi = a[3], yi = a[4], w = a[5], h = a[6];
				Rect rect = new Rect(xi + w - 1, yi + h - 1, w, h);
				if (type == AREA_PLATFORM)
				{
					int dir = a[7];
					platforms_.Add(new Platform(id, floor, platforms_.Size(), xi + w - 1, (dir == DIR_DOWN) ? yi + h - 1 : yi + h - 2, w, h - 1, dir));
				}
				else if (type == AREA_FLOOR)
				{
					floorAreas_.Add(new ExpandableArea(id, floor, rect));
				}
				else
				{
					expandableAreas_.Add(new Area(id, floor, rect));
				}
				lastAreaId_[floor] = System.Math.Max(lastAreaId_[floor], id);
				for (int y = yi; y < yi + h; y++)
				{
					foreach (MapChip c in floor_[floor].mapchips_[y])
					{
						c.expandableAreaId_ = id;
					}
				}
				if (type != AREA_EXPANDABLE)
				{
					floor_[floor].openedAreasNum_ = System.Math.Max(floor_[floor].openedAreasNum_, id + 2);
				}
			}
			foreach (Floor f in floor_)
			{
				f.openedAreasNum_ = System.Math.Max(f.openedAreasNum_, 1);
			}
			RefreshExpandable();
		}

		//------------------------------------------------------------ ホーム

		public Platform GetPlatform(int platformNo)
		{
			foreach (Platform p in platforms_)
			{
				if (p.platformNo_ == platformNo)
				{
					return p;
				}
			}
			return null;
		}

		public Platform GetPlatform(int areaId, int floor)
		{
			foreach (Platform p in platforms_)
			{
				if (p.id_ == areaId && p.floor_ == floor)
				{
					return p;
				}
			}
			return null;
		}

		public Platform GetPlatformByRoute(int route)
		{
			foreach (Platform p in platforms_)
			{
				if (p.Route == route)
				{
					return p;
				}
			}
			return null;
		}

		/// <summary> the platforms a human can walk to from chip (by passable chips, stairs and elevators) </summary>
		public Vector<Platform> GetConnectedPlatforms(MapChip chip)
		{
			Vector<Platform> list = new Vector<Platform>();
			System.Collections.Generic.HashSet<MapChip> seen = new System.Collections.Generic.HashSet<MapChip>();
			Vector<MapChip> queue = new Vector<MapChip>();
			queue.Add(chip);
			seen.Add(chip);
			while (!queue.IsEmpty())
			{
				MapChip c = queue.LastElement();
				queue.RemoveElementAt(queue.Size() - 1);
				foreach (Platform p in platforms_)
				{
					if (p.floor_ == c.floor_ && p.RectLeftUpBase.Contains(c.xi_, c.yi_) && !list.Contains(p))
					{
						list.Add(p);
					}
				}
				Vector<MapChip> next = GetFloorLinks(c);
				for (int d = 0; d < 4; d++)
				{
					next.Add(GetNeighborChip(c, d));
				}
				foreach (MapChip n in next)
				{
					if (n != null && !seen.Contains(n) && n.IsPassable())
					{
						seen.Add(n);
						queue.Add(n);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// the rail chip at the map's edge where the train of a platform comes in, the end opposite
		/// its stop: the high-xi end when the platform's dir_ is DIR_DOWN (the train stops near the
		/// low-xi end), else the xi 0 end
		/// </summary>
		public MapChip SearchTrainAppearChip(Platform platform)
		{
			int yi = platform.GetRailYi();
			for (int i = 0; i < width_; i++)
			{
				int xi = (platform.dir_ == DIR_DOWN) ? width_ - 1 - i : i;
				MapChip c = GetMapChipAt(platform.floor_, xi, yi);
				if (c != null && IsRail(c))
				{
					return c;
				}
			}
			return null;
		}

		/// <summary> preview of a platform about to be added: its platform rows and rail row tinted </summary>
		public void PreviewExpandPlatform(int areaId, int floor, int dir)
		{
			ClearOverwrite(floor);
			Area area = SearchExpandableArea(areaId, floor);
			if (area == null)
			{
				return;
			}
			Rect r = area.GetLeftUpRect();
			int railYi = (dir == DIR_DOWN) ? r.y : r.y + r.height - 1;
			for (int yi = r.y; yi < r.y + r.height; yi++)
			{
				for (int xi = r.x; xi < r.x + r.width; xi++)
				{
					floor_[floor].mapchips_[yi][xi].color_ = (yi == railYi) ? PREVIEW_RAIL_COLOR : PREVIEW_PLATFORM_COLOR;
				}
			}
		}

		private static readonly int PREVIEW_PLATFORM_COLOR = Lib.GetColorOfRGB(40, 90, 160);
		private static readonly int PREVIEW_RAIL_COLOR = Lib.GetColorOfRGB(120, 70, 20);

		//------------------------------------------------------------ 区画

		public Area SearchExpandableArea(int areaId, int floor)
		{
			foreach (Area a in expandableAreas_)
			{
				if (a.id_ == areaId && a.floor_ == floor)
				{
					return a;
				}
			}
			return null;
		}

		/// <summary> the band may be built on or grown (its id is below the floor's openedAreasNum_) </summary>
		public bool IsExpandableArea(int areaId, int floor)
		{
			return areaId >= 0 && floor >= 0 && floor < floor_.Length && areaId < floor_[floor].openedAreasNum_;
		}

		/// <summary> the band is opened (a platform or a floor area) </summary>
		public bool IsExpandedArea(int areaId, int floor)
		{
			return GetPlatform(areaId, floor) != null || SearchFloorArea(areaId, floor) != null;
		}

		public ExpandableArea SearchFloorArea(int areaId, int floor)
		{
			foreach (ExpandableArea a in floorAreas_)
			{
				if (a.id_ == areaId && a.floor_ == floor)
				{
					return a;
				}
			}
			return null;
		}

		public bool IsFirstArea(Area area)
		{
			return area != null && area.id_ == 0;
		}

		public bool IsLastArea(Area area)
		{
			return area != null && area.id_ == lastAreaId_[area.floor_];
		}

		/// <summary> no band follows it, so a platform there can face one way only </summary>
		public bool IsLastPlatformArea(Area area)
		{
			return IsLastArea(area);
		}

		public Platform LookUpPlatformInExpandableRect(MapChip chip)
		{
			foreach (Platform p in platforms_)
			{
				int dir = p.LookUpDirInExpandableRect(chip.xi_, chip.yi_);
				if (p.floor_ == chip.floor_ && dir != -1 && SearchConstructArea(AREA_PLATFORM, p.floor_, p.id_, dir) == null)
				{
					return p;
				}
			}
			return null;
		}

		public ExpandableArea LookUpFloorAreaInExpandableRect(MapChip chip)
		{
			foreach (ExpandableArea a in floorAreas_)
			{
				int dir = a.LookUpDirInExpandableRect(chip.xi_, chip.yi_);
				if (a.floor_ == chip.floor_ && dir != -1 && SearchConstructArea(AREA_FLOOR, a.floor_, a.id_, dir) == null)
				{
					return a;
				}
			}
			return null;
		}

		/// <summary> the centre of an area (rect anchored at its down-right cell) in dots, its floor's height included </summary>
		public int[] GetAreaCenter(int floor, Rect rect)
		{
			int[] a = GetCellCenter(rect.x - rect.width + 1, rect.y - rect.height + 1);
			int[] b = GetCellCenter(rect.x, rect.y);
			return new int[] { (a[0] + b[0]) / 2, (a[1] + b[1]) / 2 - GetFloorHeight(floor) };
		}

		/// <summary> the expansion works that may be started on a floor </summary>
		public int GetExpandableAreaNum(int floor)
		{
			if (GetFloorState(floor) != Floor.STATE_OPEN)
			{
				return 0;
			}
			int n = 0;
			foreach (Platform p in platforms_)
			{
				n += CountExpandable(p, AREA_PLATFORM, floor);
			}
			foreach (ExpandableArea a in floorAreas_)
			{
				n += CountExpandable(a, AREA_FLOOR, floor);
			}
			return n;
		}

		public int GetExpandableAreaNum()
		{
			int n = 0;
			for (int f = 0; f < floor_.Length; f++)
			{
				n += GetExpandableAreaNum(f);
			}
			return n;
		}

		private int CountExpandable(ExpandableArea a, int type, int floor)
		{
			int n = 0;
			for (int dir = 0; a.floor_ == floor && dir < 4; dir++)
			{
				Rect r = a.expandableRects_[dir];
				if (r.width > 0 && r.height > 0 && SearchConstructArea(type, floor, a.id_, dir) == null)
				{
					n++;
				}
			}
			return n;
		}

		private bool IsAddableArea(Area a)
		{
			return GetFloorState(a.floor_) == Floor.STATE_OPEN && a.id_ < floor_[a.floor_].openedAreasNum_;
		}

		/// <summary> the area slots of a floor that may be opened now </summary>
		public int GetAddableAreaNum(int floor)
		{
			int n = 0;
			foreach (Area a in expandableAreas_)
			{
				if (a.floor_ == floor && IsAddableArea(a))
				{
					n++;
				}
			}
			return n;
		}

		public int GetAddableAreaNum()
		{
			int n = 0;
			for (int f = 0; f < floor_.Length; f++)
			{
				n += GetAddableAreaNum(f);
			}
			return n;
		}

		/// <summary> the slot to open next: the smallest id, then the floor nearest the ground floor </summary>
		public Area GetYoungestAddableArea()
		{
			Area best = null;
			foreach (Area a in expandableAreas_)
			{
				if (!IsAddableArea(a))
				{
					continue;
				}
				if (best == null || a.id_ < best.id_ || (a.id_ == best.id_ && System.Math.Abs(a.floor_ - groundFloor_) < System.Math.Abs(best.floor_ - groundFloor_)))
				{
					best = a;
				}
			}
			return best;
		}

		/// <summary> a platform serves one route: the found routes not yet given a platform (or one being built) </summary>
		public int GetAddablePlatformNum()
		{
			int n = 0;
			foreach (RouteData r in apdat_.routeData_)
			{
				if (r != null && r.state_ == RouteData.STATE_FOUND)
				{
					n++;
				}
			}
			n -= platforms_.Size();
			foreach (ConstructArea c in constructAreas_)
			{
				if (c.platformRect_ != null)
				{
					n--;
				}
			}
			return AppData.ClampMin(n, 0);
		}

		//------------------------------------------------------------ 工事

		/// <summary> starts building a platform in an area slot (x, y: its down-right platform cell; w, h: its platform rows) </summary>
		public ConstructArea AddPlatform(int areaId, int floor, int x, int y, int w, int h, int dir)
		{
			ConstructArea c = StartAreaWork(AREA_PLATFORM, areaId, floor, dir);
			c.platformRect_ = new int[] { x, y, w, h };
			return c;
		}

		/// <summary> starts building a floor area in an area slot </summary>
		public ConstructArea AddFloorArea(int areaId, int floor)
		{
			return StartAreaWork(AREA_FLOOR, areaId, floor, -1);
		}

		private ConstructArea StartAreaWork(int type, int areaId, int floor, int dir)
		{
			Area slot = SearchExpandableArea(areaId, floor);
			Rect rect = slot.GetLeftUpRect();
			expandableAreas_.Remove(slot);
			floor_[floor].openedAreasNum_ = System.Math.Max(floor_[floor].openedAreasNum_, areaId + 2);
			for (int yi = rect.y; yi < rect.y + rect.height; yi++)
			{
				for (int xi = rect.x; xi < rect.x + rect.width; xi++)
				{
					MapChip chip = floor_[floor].mapchips_[yi][xi];
					if (chip.groundModel_ == apdat_.expandableChip_)
					{
						chip.groundModel_ = apdat_.hideChip_;
						chip.groundFrame_ = 0;
					}
				}
			}
			ConstructArea c = new ConstructArea(type, floor, areaId, dir, rect);
			constructAreas_.Add(c);
			RefreshExpandable();
			return c;
		}

		/// <summary> starts the work that grows an opened area (a platform or a floor area) on side dir </summary>
		public ConstructArea ExpandArea(ExpandableArea area, int dir)
		{
			Rect r = area.expandableRects_[dir];
			ConstructArea c = new ConstructArea((area is Platform) ? AREA_PLATFORM : AREA_FLOOR, area.floor_, area.id_, dir, new Rect(r.x, r.y, r.width, r.height));
			constructAreas_.Add(c);
			RefreshExpandable();
			return c;
		}

		public ConstructArea SearchConstructArea(int type, int floor, int areaId, int dir)
		{
			foreach (ConstructArea c in constructAreas_)
			{
				if (c.areaType_ == type && c.floor_ == floor && c.areaId_ == areaId && c.dir_ == dir)
				{
					return c;
				}
			}
			return null;
		}

		public void UpdateExpandConstruct()
		{
			for (int i = constructAreas_.Size() - 1; i >= 0; i--)
			{
				ConstructArea c = constructAreas_.ElementAt(i);
				if (++c.frame_ >= ConstructArea.FRAME_MAX)
				{
					CompleteConstruct(c);
				}
			}
		}

		/// <summary> finishes a work at once (paid with coins) </summary>
		public void CompleteExpandConstruct(int type, int floor, int areaId, int dir)
		{
			ConstructArea c = SearchConstructArea(type, floor, areaId, dir);
			if (c != null)
			{
				CompleteConstruct(c);
			}
		}

		private void CompleteConstruct(ConstructArea c)
		{
			constructAreas_.Remove(c);
			Rect r = c.rect_;
			int floor = c.floor_;
			if (c.areaType_ == AREA_PLATFORM && c.platformRect_ != null)
			{
				int[] pr = c.platformRect_;
				Platform p = new Platform(c.areaId_, floor, platforms_.Size(), pr[0], pr[1], pr[2], pr[3], c.dir_);
				Rect pl = p.RectLeftUpBase;
				LayChips(floor, pl, FirstModelOfType(ChipModel.TYPE_PLATFORM), 0);
				LayRailRow(floor, p.GetRailYi(), 0, width_);
				platforms_.Add(p);
			}
			else if (c.areaType_ == AREA_PLATFORM)
			{
				Platform p = GetPlatform(c.areaId_, floor);
				int fromXi = (c.dir_ == 1) ? p.xi_ : p.xi_ - p.width_ + 1;
				for (int yi = r.y; yi < r.y + r.height; yi++)
				{
					MapChip from = floor_[floor].mapchips_[yi][fromXi];
					LayChips(floor, new Rect(r.x, yi, r.width, 1), from.groundModel_, from.groundFrame_);
				}
				LayRailRow(floor, p.GetRailYi(), r.x, r.width);
				if (c.dir_ == 1)
				{
					p.xi_ += r.width;
				}
				p.width_ += r.width;
				p.UpdateRect();
			}
			else
			{
				LayChips(floor, r, apdat_.floorChip_, GetFloorChipFrame(floor));
				ExpandableArea a = SearchFloorArea(c.areaId_, floor);
				if (a == null)
				{
					floorAreas_.Add(new ExpandableArea(c.areaId_, floor, r.ToDownRightAnchor()));
				}
				else
				{
					Rect o = a.GetLeftUpRect();
					int x0 = System.Math.Min(o.x, r.x), y0 = System.Math.Min(o.y, r.y);
					int x1 = System.Math.Max(o.x + o.width, r.x + r.width), y1 = System.Math.Max(o.y + o.height, r.y + r.height);
					a.rect_ = new Rect(x1 - 1, y1 - 1, x1 - x0, y1 - y0);
				}
			}
			UpdateLands();
			RefreshExpandable();
			InvalidateAround(floor, r.x + r.width - 1, r.y + r.height - 1, r.width, r.height);
		}

		private void LayChips(int floor, Rect r, int model, int frame)
		{
			for (int yi = r.y; yi < r.y + r.height; yi++)
			{
				for (int xi = r.x; xi < r.x + r.width; xi++)
				{
					MapChip chip = floor_[floor].mapchips_[yi][xi];
					chip.groundModel_ = model;
					chip.groundFrame_ = frame;
					chip.flag_ &= ~MapChip.DVIEW_CURSOR_2;
				}
			}
		}

		// 線路: the unopened cells of the row from xi for w cells become rail
		private void LayRailRow(int floor, int yi, int xi, int w)
		{
			int rail = FirstModelOfType(ChipModel.TYPE_RAIL);
			for (int x = xi; x < xi + w; x++)
			{
				MapChip chip = GetMapChipAt(floor, x, yi);
				if (chip != null && chip.building_ == null && IsUnopened(chip))
				{
					chip.groundModel_ = rail;
					chip.groundFrame_ = 0;
				}
			}
		}

		private static int FirstModelOfType(int type)
		{
			foreach (ChipModel m in apdat_.chipModels_)
			{
				if (m != null && m.type_ == type)
				{
					return m.id_;
				}
			}
			return 0;
		}

		// 未開拓のチップ (拡張で開ける)
		private bool IsUnopened(MapChip chip)
		{
			return chip.groundModel_ == apdat_.hideChip_ || chip.groundModel_ == 54;
		}

		private bool IsExpandTarget(int floor, int xi, int yi)
		{
			MapChip c = GetMapChipAt(floor, xi, yi);
			return c != null && c.building_ == null && IsUnopened(c) && !IsInWork(floor, xi, yi);
		}

		private bool IsInWork(int floor, int xi, int yi)
		{
			foreach (ConstructArea c in constructAreas_)
			{
				if (c.floor_ == floor && c.rect_.Contains(xi, yi))
				{
					return true;
				}
			}
			return false;
		}

		// the unopened strip on side dir of rect r (origin top-left), at most EXPAND_UNIT deep
		private Rect SearchExpandableRect(int floor, Rect r, int dir)
		{
			int n = 0;
			bool horizontal = DIRECT[dir][0] != 0;
			int len = horizontal ? r.height : r.width;
			for (; n < EXPAND_UNIT; n++)
			{
				bool ok = true;
				for (int i = 0; i < len && ok; i++)
				{
					int xi = horizontal ? ((dir == 1) ? r.x + r.width + n : r.x - 1 - n) : r.x + i;
					int yi = horizontal ? r.y + i : ((dir == 2) ? r.y + r.height + n : r.y - 1 - n);
					ok = IsExpandTarget(floor, xi, yi);
				}
				if (!ok)
				{
					break;
				}
			}
			if (n == 0)
			{
				return new Rect(0, 0, 0, 0);
			}
			switch (dir)
			{
			case 0: return new Rect(r.x, r.y - n, r.width, n);
			case 1: return new Rect(r.x + r.width, r.y, n, r.height);
			case 2: return new Rect(r.x, r.y + r.height, r.width, n);
			default: return new Rect(r.x - n, r.y, n, r.height);
			}
		}

		/// <summary> recomputes every area's expandable rects and the cells shown as expandable (view flag DVIEW_CURSOR_2) </summary>
		public void RefreshExpandable()
		{
			foreach (Platform p in platforms_)
			{
				for (int dir = 0; dir < 4; dir++)
				{
					p.expandableRects_[dir] = (dir % 2 == 1) ? SearchExpandableRect(p.floor_, p.RectLeftUpBase, dir) : new Rect(0, 0, 0, 0);
				}
			}
			foreach (ExpandableArea a in floorAreas_)
			{
				for (int dir = 0; dir < 4; dir++)
				{
					a.expandableRects_[dir] = SearchExpandableRect(a.floor_, a.GetLeftUpRect(), dir);
				}
			}
			foreach (Floor fl in floor_)
			{
				foreach (MapChip[] row in fl.mapchips_)
				{
					foreach (MapChip c in row)
					{
						c.flag_ &= ~MapChip.DVIEW_CURSOR_2;
					}
				}
			}
			foreach (Area a in expandableAreas_)
			{
				Rect r = a.GetLeftUpRect();
				ViewFlagOn(a.floor_, r);
				if (IsAddableArea(a))
				{
					// 開けられる区画は拡張できるチップで示す
					for (int yi = r.y; yi < r.y + r.height; yi++)
					{
						for (int xi = r.x; xi < r.x + r.width; xi++)
						{
							MapChip c = floor_[a.floor_].mapchips_[yi][xi];
							if (c.groundModel_ == apdat_.hideChip_ && c.building_ == null)
							{
								c.groundModel_ = apdat_.expandableChip_;
								c.groundFrame_ = 0;
							}
						}
					}
				}
			}
			foreach (Platform p in platforms_)
			{
				foreach (Rect r in p.expandableRects_)
				{
					ViewFlagOn(p.floor_, r);
				}
			}
			foreach (ExpandableArea a in floorAreas_)
			{
				foreach (Rect r in a.expandableRects_)
				{
					ViewFlagOn(a.floor_, r);
				}
			}
		}

		private void ViewFlagOn(int floor, Rect r)
		{
			for (int yi = r.y; yi < r.y + r.height; yi++)
			{
				for (int xi = r.x; xi < r.x + r.width; xi++)
				{
					MapChip c = GetMapChipAt(floor, xi, yi);
					if (c != null)
					{
						c.flag_ |= MapChip.DVIEW_CURSOR_2;
					}
				}
			}
		}

		//------------------------------------------------------------ 費用 (万)

		public int GetExpandCost()
		{
			return GetCost(GetMapData().expandCost_, apdat_.save_.ints[23], Game.COST_EXPAND);
		}

		public int GetAddAreaCost()
		{
			return GetCost(GetMapData().addAreaCost_, apdat_.save_.ints[24], Game.COST_ADD_AREA);
		}

		/// <summary> grows with the floors opened since the start </summary>
		public int GetAddFloorCost()
		{
			int opened = 0;
			int[] states = GetMapData().floorStates_;
			for (int f = 0; f < floor_.Length; f++)
			{
				if (floor_[f].state_ == Floor.STATE_OPEN && !(Lib.CheckLength(states, f) && states[f] == Floor.STATE_OPEN))
				{
					opened++;
				}
			}
			return GetCost(GetMapData().addFloorCost_, opened, Game.COST_ADD_FLOOR);
		}

		// {基本, 増分} に回数を掛け、費用の割合 (研究・技能で下がる) を掛ける
		private static int GetCost(int[] cost, int done, int costType)
		{
			if (!Lib.CheckLength(cost, 1))
			{
				return 0;
			}
			int rate = AppData.ClampMin(apdat_.game_.costRates_[costType], 1);
			return AppData.ClampMin((cost[0] + cost[1] * done) * rate / 100, 1);
		}
	}
}
