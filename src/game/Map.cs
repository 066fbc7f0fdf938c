/*
 * マップ: the station of the chosen map, made from a MapData row (new Map(dataId)) and saved with
 * the game (Map.Save.cs). Floors are counted from the lowest (0); the ground floor is
 * -MapData.bottomFloor_. Every floor has the same chip grid (floor_[f].mapchips_[yi][xi]).
 * Positions in dots are on the ground plane (AppData.GetIsometricX/Y); a floor is drawn
 * GetFloorHeight(floor) dots higher. Other parts: Map.Build.cs (facilities, stairs, elevators,
 * what is around a cell), Map.Area.cs (platforms, areas, expansion works, costs), Map.Stair.cs.
 */
using java.util;
using data;
using main;
using ext.util;

namespace game
{
	public partial class Map
	{
		// 一つの階の高さ (ドット)
		private const int FLOOR_HEIGHT = 58;

		public static readonly int[][] DIRECT = new int[][] {
			new int[] { 0, -1 },
			new int[] { 1, 0 },
			new int[] { 0, 1 },
			new int[] { -1, 0 },
		};

		// ホームの向き: 線路がホームの上側 (yi の小さい側) の行にある
		public const int DIR_DOWN = 0;

		public int dataId_;
		public int width_;
		public int height_;
		private int groundFloor_;
		public Floor[] floor_;
		public int viewX_;
		public int viewY_;
		public int viewW_;
		public int viewH_;

		public Vector<Human> allHumans_ = new Vector<Human>();
		public Vector<Building> buildings_ = new Vector<Building>();
		public Vector<Building> facilities_ = new Vector<Building>();
		public Vector<Building> ticketMachines_ = new Vector<Building>();
		public Vector<Building> invalidBuildings_ = new Vector<Building>();
		public Vector<Building> updatesFareRangeBuildings_ = new Vector<Building>();
		public Vector<MapChip> humanAppearChips_ = new Vector<MapChip>();
		public Vector<Elevator> elevators_ = new Vector<Elevator>();
		public Vector<Stair> stairs_ = new Vector<Stair>();

		private static AppData apdat_ { get { return AppData.GetInstance(); } }

		public Map(int dataId)
		{
			dataId_ = dataId;
			MapData md = GetMapData();
			width_ = md.width_;
			height_ = md.height_;
			groundFloor_ = -md.bottomFloor_;
			floor_ = new Floor[md.topFloor_ - md.bottomFloor_ + 1];
			for (int f = 0; f < floor_.Length; f++)
			{
				floor_[f] = new Floor(f, Lib.CheckLength(md.floorStates_, f) ? md.floorStates_[f] : Floor.STATE_CLOSED, width_, height_);
				for (int yi = 0; yi < height_; yi++)
				{
					for (int xi = 0; xi < width_; xi++)
					{
						int v = 0;
						if (Lib.CheckLength(md.chips_, f) && Lib.CheckLength(md.chips_[f], yi) && Lib.CheckLength(md.chips_[f][yi], xi))
						{
							v = md.chips_[f][yi][xi];
						}
						MapChip chip = new MapChip(this, f, xi, yi, v % 1000, v / 1000);
						floor_[f].mapchips_[yi][xi] = chip;
						if (chip.GetModel(false).Check(ChipModel.FLAG_ENTRANCE))
						{
							chip.flag_ |= MapChip.FLAG_SPECIAL;
							humanAppearChips_.Add(chip);
						}
					}
				}
			}
			LoadAreas(md.areas_);
			foreach (int[] b in md.buildings_)
			{
				ChipModel model = apdat_.chipModels_[b[0]];
				int floor = b[1], xi = b[2], yi = b[3], dir = b[4];
				if (model.type_ == ChipModel.TYPE_STAIR)
				{
					int[] off = GetUpFloorStairOffset(model, dir);
					PlaceFirst(model.id_ + 1, floor + 1, xi + off[0], yi + off[1], dir * 2 + 1);
					PlaceFirst(model.id_, floor, xi, yi, dir * 2);
				}
				else if (model.type_ == ChipModel.TYPE_ELEVATOR)
				{
					for (int f = floor; f <= floor + 1; f++)
					{
						if (!IsElevatorAt(f, xi, yi))
						{
							PlaceFirst(model.id_, f, xi, yi, dir);
						}
					}
					RegisterStair(GetMapChipAt(floor, xi, yi).building_);
					if (IntExtensions.IndexOf(elevators_, delegate(Elevator e) { return e.GetXi() == xi && e.GetYi() == yi; }) == -1)
					{
						RegisterElevator(floor, xi, yi);
					}
				}
				else
				{
					PlaceFirst(model.id_, floor, xi, yi, dir);
				}
			}
			UpdateLands();
			UpdateView();
			foreach (Building b in buildings_)
			{
				b.UpdateBonusParams(true, true, AFFINITY_RANGE);
				b.FillStock();
			}
			updatesFareRangeBuildings_.RemoveAllElements();
		}

		// 初めからある施設: numbered 1, 2, ... per model; the model's build count covers them
		private void PlaceFirst(int modelId, int floor, int xi, int yi, int frame)
		{
			Building b = Build(modelId, floor, xi, yi, true, frame, true, false);
			foreach (Building o in buildings_)
			{
				if (o.model_ == b.model_)
				{
					b.buildNo_++;
				}
			}
			b.model_.buildCount_ = System.Math.Max(b.model_.buildCount_, b.buildNo_);
		}

		public MapData GetMapData()
		{
			return apdat_.mapList_[dataId_];
		}

		//------------------------------------------------------------ 階

		public static int GetFloorHeight(int floor)
		{
			return floor * FLOOR_HEIGHT;
		}

		public int GetGroundFloorIndex()
		{
			return groundFloor_;
		}

		public bool IsUnderground(int floor)
		{
			return floor < groundFloor_;
		}

		public int GetFloorsMaxNum()
		{
			return floor_.Length;
		}

		/// <summary> 0 closed, 1 may be added, 2 open; 0 for a floor the map does not have </summary>
		public int GetFloorState(int floor)
		{
			if (floor < 0 || floor >= floor_.Length)
			{
				return Floor.STATE_CLOSED;
			}
			return floor_[floor].state_;
		}

		/// <summary> opens a floor: the floors next to it may then be added </summary>
		public void OpenFloor(int floor)
		{
			floor_[floor].state_ = Floor.STATE_OPEN;
			foreach (int f in new int[] { floor - 1, floor + 1 })
			{
				if (GetFloorState(f) == Floor.STATE_CLOSED && f >= 0 && f < floor_.Length)
				{
					floor_[f].state_ = Floor.STATE_ADDABLE;
				}
			}
			RefreshExpandable();
		}

		public int GetWidthNum(int floor)
		{
			return width_;
		}

		public int GetHeightNum(int floor)
		{
			return height_;
		}

		public int GetFloorChipFrame(int floor)
		{
			int[] frames = GetMapData().floorFrames_;
			return Lib.CheckLength(frames, floor) ? frames[floor] : 0;
		}

		//------------------------------------------------------------ チップ

		public MapChip[][] GetMapChips(int floor)
		{
			return floor_[floor].mapchips_;
		}

		public bool CheckDataRange(int floor, int xi, int yi)
		{
			return floor >= 0 && floor < floor_.Length && xi >= 0 && xi < width_ && yi >= 0 && yi < height_;
		}

		/// <summary> a cell of the map (in range and not an empty chip) </summary>
		public bool CheckLot(int floor, int xi, int yi)
		{
			return CheckDataRange(floor, xi, yi) && !floor_[floor].mapchips_[yi][xi].IsEmptyChip();
		}

		public MapChip GetMapChipAt(int floor, int xi, int yi)
		{
			return CheckDataRange(floor, xi, yi) ? floor_[floor].mapchips_[yi][xi] : null;
		}

		/// <summary> the chip of the floor under a point of the ground plane (dots) </summary>
		public MapChip GetMapChip(int floor, float x, float y)
		{
			int[] cell = apdat_.GetCellLocation((int)x, (int)y);
			return GetMapChipAt(floor, cell[0], cell[1]);
		}

		public MapChip GetNeighborChip(MapChip chip, int dir)
		{
			return GetNeighborChip(chip, DIRECT[dir][0], DIRECT[dir][1]);
		}

		public MapChip GetNeighborChip(MapChip chip, int dx, int dy)
		{
			if (chip == null)
			{
				return null;
			}
			return GetMapChipAt(chip.floor_, chip.xi_ + dx, chip.yi_ + dy);
		}

		/// <summary> the centre of a cell on the ground plane (a new array) </summary>
		public int[] GetCellCenter(int xi, int yi)
		{
			return apdat_.GetCellCenter(xi, yi);
		}

		/// <summary> the cell {xi, yi} under a point of the ground plane (a new array) </summary>
		public int[] GetCellLocation(int x, int y)
		{
			return apdat_.GetCellLocation(x, y);
		}

		/// <summary> the preview of a platform (tinted chips) is cleared </summary>
		public void ClearOverwrite(int floor)
		{
			foreach (MapChip[] row in floor_[floor].mapchips_)
			{
				foreach (MapChip c in row)
				{
					c.color_ = 0;
				}
			}
		}

		/// <summary> clears view flags on the cells of rect (origin at its top-left cell) </summary>
		public void ViewFlagOff(int floor, Rect rect, int flag)
		{
			for (int yi = rect.y; yi < rect.y + rect.height; yi++)
			{
				for (int xi = rect.x; xi < rect.x + rect.width; xi++)
				{
					MapChip c = GetMapChipAt(floor, xi, yi);
					if (c != null)
					{
						c.flag_ &= ~flag;
					}
				}
			}
		}

		// 表示範囲: the dots the floors cover, with room above for the upper floors and tall facilities
		private void UpdateView()
		{
			int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue;
			foreach (int[] c in new int[][] { new int[] { 0, 0 }, new int[] { width_ - 1, 0 }, new int[] { 0, height_ - 1 }, new int[] { width_ - 1, height_ - 1 } })
			{
				int x = apdat_.GetIsometricX(c[0], c[1]);
				int y = apdat_.GetIsometricY(c[0], c[1]);
				minX = System.Math.Min(minX, x);
				maxX = System.Math.Max(maxX, x + 60);
				minY = System.Math.Min(minY, y);
				maxY = System.Math.Max(maxY, y + 30);
			}
			viewX_ = minX - VIEW_MARGIN;
			viewY_ = minY - GetFloorHeight(floor_.Length - 1) - VIEW_MARGIN * 2;
			viewW_ = maxX - minX + VIEW_MARGIN * 2;
			viewH_ = maxY + VIEW_MARGIN - viewY_;
		}

		private const int VIEW_MARGIN = 60;

		/// <summary>
		/// 土地: the cells of a floor split into lands by the rails (4-neighbour areas of non-empty
		/// cells that are all rail or all not rail); 0 for empty cells. People who come in at an
		/// entrance go to a ticket machine of the same land.
		/// </summary>
		public void UpdateLands()
		{
			int land = 0;
			Vector<MapChip> queue = new Vector<MapChip>();
			foreach (Floor fl in floor_)
			{
				foreach (MapChip[] row in fl.mapchips_)
				{
					foreach (MapChip c in row)
					{
						c.landId_ = -1;
					}
				}
			}
			foreach (Floor fl in floor_)
			{
				foreach (MapChip[] row in fl.mapchips_)
				{
					foreach (MapChip start in row)
					{
						if (start.landId_ != -1)
						{
							continue;
						}
						if (start.groundModel_ == 0)
						{
							start.landId_ = 0;
							continue;
						}
						land++;
						bool rail = IsRail(start);
						start.landId_ = land;
						queue.Add(start);
						while (!queue.IsEmpty())
						{
							MapChip c = queue.LastElement();
							queue.RemoveElementAt(queue.Size() - 1);
							for (int d = 0; d < 4; d++)
							{
								MapChip n = GetNeighborChip(c, d);
								if (n != null && n.landId_ == -1 && n.groundModel_ != 0 && IsRail(n) == rail)
								{
									n.landId_ = land;
									queue.Add(n);
								}
							}
						}
					}
				}
			}
		}

		private static bool IsRail(MapChip c)
		{
			return c.GetModel(false).type_ == ChipModel.TYPE_RAIL;
		}

		//------------------------------------------------------------ 人・集計

		/// <summary> customers in the station now (on their way to or waiting on a platform) </summary>
		public int TotalCustomers()
		{
			int n = 0;
			foreach (Human h in allHumans_)
			{
				if (h.IsWaitingTrain())
				{
					n++;
				}
			}
			return n;
		}

		public Human SearchVip()
		{
			foreach (Human h in allHumans_)
			{
				if (h.IsVip())
				{
					return h;
				}
			}
			return null;
		}

		public int AverageQuality()
		{
			if (facilities_.IsEmpty())
			{
				return 0;
			}
			int total = 0;
			foreach (Building b in facilities_)
			{
				total += b.GetQuality();
			}
			return total / facilities_.Size();
		}

		/// <summary> the attached items of every facility run for time more seconds </summary>
		public void SubBuildingsItemTime(int time)
		{
			foreach (Building b in buildings_)
			{
				b.SubItemTime(time);
			}
		}

		/// <summary> 路線数: the platforms that serve a route </summary>
		public int GetRoutesNum()
		{
			int n = 0;
			foreach (Platform p in platforms_)
			{
				if (p.Route != -1)
				{
					n++;
				}
			}
			return n;
		}

		/// <summary> what the routes of the station give to an attribute </summary>
		public int GetRouteAttributeValue(int attribute)
		{
			int value = 0;
			foreach (Platform p in platforms_)
			{
				if (p.Route != -1)
				{
					value += apdat_.routeData_[p.Route].GetAttributeValue(attribute);
				}
			}
			return value;
		}

		/// <summary> 特産: the town's value of an attribute (its routes and its facilities of that attribute) </summary>
		public int GetAttributeValue(int attribute)
		{
			int value = GetRouteAttributeValue(attribute);
			foreach (Building b in facilities_)
			{
				if (attribute > 0 && b.model_.attribute_ == attribute)
				{
					value += b.GetOwnAttributeValue();
				}
			}
			return value;
		}

		/// <summary> the customer rates the route of a platform adds (null when it has no route) </summary>
		public int[][] GetRouteAffinities(int platformNo)
		{
			Platform p = GetPlatform(platformNo);
			if (p == null || p.Route == -1)
			{
				return null;
			}
			return apdat_.routeData_[p.Route].GetCustomerRates(CarModel.AFFINITY_GOOD);
		}
	}
}
