/*
 * マップ: facilities. Build places a facility with its far (down-right) cell at (xi, yi), covering
 * sizeWidth_ x sizeHeight_ cells toward lower xi and yi (swapped when it faces 1 or 3). A stair is
 * two facilities, its lower part (model id, frame dir*2) and its upper part on the floor above
 * (model id+1, frame dir*2+1), joined as a Stair; an elevator is one facility per floor at the same
 * cell, joined floor by floor and served by one Elevator car.
 */
using java.util;
using data;
using main;
using ext.util;

namespace game
{
	public partial class Map
	{
		// 相性を探す距離 (チップ)
		public const int AFFINITY_RANGE = 30;

		/// <summary>
		/// Places a facility. skip: no construction (a facility moved or standing from the start);
		/// replace: it is a moved facility (no new build number); update: the facilities around
		/// it recompute their bonuses.
		/// </summary>
		public Building Build(int modelId, int floor, int xi, int yi, bool skip, int frame, bool replace, bool update)
		{
			ChipModel model = apdat_.chipModels_[modelId];
			int dir = (model.type_ == ChipModel.TYPE_STAIR || model.type_ == ChipModel.TYPE_HELP_STAIR) ? frame / 2 : frame;
			int w = model.sizeWidth_;
			int h = model.sizeHeight_;
			if (model.type_ != ChipModel.TYPE_FLOOR && (dir == 1 || dir == 3))
			{
				w = model.sizeHeight_;
				h = model.sizeWidth_;
			}
			Building b = new Building(this, model, frame);
			b.mapchips_ = new MapChip[h][];
			for (int j = 0; j < h; j++)
			{
				b.mapchips_[j] = new MapChip[w];
				for (int k = 0; k < w; k++)
				{
					MapChip c = floor_[floor].mapchips_[yi - h + 1 + j][xi - w + 1 + k];
					c.building_ = b;
					b.mapchips_[j][k] = c;
				}
			}
			b.mapchip_ = floor_[floor].mapchips_[yi][xi];
			if (!replace)
			{
				model.buildCount_++;
				b.buildNo_ = model.buildCount_;
			}
			b.StartBuild(skip);
			if (!b.IsWanted() && !b.IsConstructing())
			{
				b.FillStock();
			}
			buildings_.Add(b);
			if (model.Check(ChipModel.FLAG_VISIT))
			{
				facilities_.Add(b);
			}
			if (model.type_ == ChipModel.TYPE_TICKET_MACHINE)
			{
				ticketMachines_.Add(b);
			}
			if (model.type_ == ChipModel.TYPE_STAIR && frame % 2 == 0)
			{
				RegisterStair(b);
			}
			foreach (Elevator e in elevators_)
			{
				if (model.type_ == ChipModel.TYPE_ELEVATOR && e.GetXi() == xi && e.GetYi() == yi)
				{
					b.elevator_ = e;
					UpdateElevatorFloors(e);
				}
			}
			if (update)
			{
				InvalidateAround(floor, xi, yi, w, h);
			}
			if (model.GetFare() > 0 || model.Check(ChipModel.FLAG_FARE_ALL_UP))
			{
				updatesFareRangeBuildings_.Add(b);
			}
			return b;
		}

		/// <summary> removes the facility anchored at parent (a stair's part removes the whole stair) </summary>
		public void Destruct(MapChip parent, bool update, bool replace)
		{
			Building b = parent.building_;
			if (b == null)
			{
				return;
			}
			if (SearchStair(b) != null && b.model_.type_ != ChipModel.TYPE_ELEVATOR)
			{
				DestructStair(parent, replace);
				return;
			}
			RemoveBuilding(b, update);
		}

		private void RemoveBuilding(Building b, bool update)
		{
			foreach (MapChip[] row in b.mapchips_)
			{
				foreach (MapChip c in row)
				{
					c.building_ = null;
					if (!c.underStack_.IsEmpty())
					{
						int[] under = c.underStack_.FirstElement();
						c.underStack_.RemoveElementAt(0);
						c.groundModel_ = under[0];
						c.groundFrame_ = under[1];
					}
				}
			}
			buildings_.Remove(b);
			facilities_.Remove(b);
			ticketMachines_.Remove(b);
			invalidBuildings_.Remove(b);
			if (b.model_.GetFare() > 0 || b.model_.Check(ChipModel.FLAG_FARE_ALL_UP))
			{
				updatesFareRangeBuildings_.Add(b);
			}
			if (update)
			{
				InvalidateAround(b.mapchip_.floor_, b.mapchip_.xi_, b.mapchip_.yi_, b.mapchips_[0].Length, b.mapchips_.Length);
			}
		}

		/// <summary> removes the stair a part of which is anchored at parent; its stock comes back unless it is being moved </summary>
		public void DestructStair(MapChip parent, bool replace)
		{
			Stair s = SearchStair(parent.building_);
			if (s == null)
			{
				RemoveBuilding(parent.building_, true);
				return;
			}
			stairs_.Remove(s);
			RemoveBuilding(s.lower_, true);
			if (s.upper_ != null)
			{
				RemoveBuilding(s.upper_, true);
			}
			if (!replace)
			{
				s.GetModel().AddBuildStock(1);
				s.GetModel().SubBuildNum(1);
			}
		}

		/// <summary> removes the whole elevator shaft at parent's cell; one stock comes back per floor it climbed, unless it is being moved </summary>
		public void DestructElevator(MapChip parent, bool replace = false)
		{
			int xi = parent.xi_, yi = parent.yi_;
			ChipModel model = parent.GetModel();
			for (int i = stairs_.Size() - 1; i >= 0; i--)
			{
				Stair s = stairs_.ElementAt(i);
				if (s.GetModel().type_ == ChipModel.TYPE_ELEVATOR && s.xi_ == xi && s.yi_ == yi)
				{
					stairs_.RemoveElementAt(i);
					if (!replace)
					{
						model.AddBuildStock(1);
						model.SubBuildNum(1);
					}
				}
			}
			for (int f = 0; f < floor_.Length; f++)
			{
				MapChip c = floor_[f].mapchips_[yi][xi];
				if (c.building_ != null && c.building_.model_.type_ == ChipModel.TYPE_ELEVATOR && c.GetParent() == c)
				{
					RemoveBuilding(c.building_, true);
				}
			}
			int index = IntExtensions.IndexOf(elevators_, delegate(Elevator e) { return e.GetXi() == xi && e.GetYi() == yi; });
			if (index != -1)
			{
				elevators_.RemoveElementAt(index);
			}
		}

		/// <summary>
		/// joins the floor of a stair's lower part or of an elevator's floor to the floor above
		/// (nothing when it is joined already); an elevator's join has no upper part
		/// </summary>
		public void RegisterStair(Building lower)
		{
			if (lower == null || IntExtensions.IndexOf(stairs_, delegate(Stair s) { return s.lower_ == lower; }) != -1)
			{
				return;
			}
			MapChip c = lower.mapchip_;
			Building upper = null;
			// エレベーターは登録のときまだ上の階がない (上の階は Elevator がつなぐ)
			if (lower.model_.type_ != ChipModel.TYPE_ELEVATOR)
			{
				int[] off = GetUpFloorStairOffset(lower.model_, lower.frame_ / 2);
				MapChip u = GetMapChipAt(c.floor_ + 1, c.xi_ + off[0], c.yi_ + off[1]);
				upper = (u == null) ? null : u.building_;
			}
			stairs_.Add(new Stair(lower, upper));
		}

		public void RegisterElevator(int floor, int xi, int yi)
		{
			Elevator e = new Elevator(floor, xi, yi);
			elevators_.Add(e);
			UpdateElevatorFloors(e);
		}

		// かごの通う階: the floors at the shaft's cell joined to the elevator's floor
		private void UpdateElevatorFloors(Elevator e)
		{
			int bottom = e.GetCurrentFloor(), top = bottom;
			while (IsElevatorAt(bottom - 1, e.GetXi(), e.GetYi()))
			{
				bottom--;
			}
			while (IsElevatorAt(top + 1, e.GetXi(), e.GetYi()))
			{
				top++;
			}
			e.SetFloors(bottom, top);
			for (int f = bottom; f <= top; f++)
			{
				GetMapChipAt(f, e.GetXi(), e.GetYi()).building_.elevator_ = e;
			}
		}

		private bool IsElevatorAt(int floor, int xi, int yi)
		{
			MapChip c = GetMapChipAt(floor, xi, yi);
			return c != null && c.building_ != null && c.building_.model_.type_ == ChipModel.TYPE_ELEVATOR;
		}

		public void UpdateElevators()
		{
			foreach (Elevator e in elevators_)
			{
				e.Update();
			}
		}

		public Stair SearchStair(Building b)
		{
			foreach (Stair s in stairs_)
			{
				if (s.lower_ == b || s.upper_ == b)
				{
					return s;
				}
			}
			return null;
		}

		/// <summary>
		/// where the upper part of a stair stands from its lower part's anchor {dx, dy}: two cells
		/// back along its direction, or for an escalator the fixed offset of its direction; an
		/// elevator goes straight up {0, 0}
		/// </summary>
		public static int[] GetUpFloorStairOffset(ChipModel model, int dir)
		{
			if (model.type_ != ChipModel.TYPE_STAIR)
			{
				return new int[] { 0, 0 };
			}
			if (AppData.GetInstance().chipModels_[model.id_ + 1].Check(ChipModel.FLAG_ESCALATOR))
			{
				int[][] escalator = new int[][] { new int[] { 0, 1 }, new int[] { -2, 0 }, new int[] { 0, -2 }, new int[] { 1, 0 } };
				return new int[] { escalator[dir][0], escalator[dir][1] };
			}
			return new int[] { DIRECT[dir][0] * -2, DIRECT[dir][1] * -2 };
		}

		/// <summary>
		/// the chips of another floor a human steps onto from a stair's or an elevator's chip:
		/// a stair's other end, the elevator's cells on the other floors it serves
		/// </summary>
		public Vector<MapChip> GetFloorLinks(MapChip chip)
		{
			Vector<MapChip> links = new Vector<MapChip>();
			Building b = chip.building_;
			if (b == null)
			{
				return links;
			}
			if (b.model_.type_ == ChipModel.TYPE_ELEVATOR)
			{
				if (b.elevator_ != null)
				{
					for (int f = b.elevator_.bottom_; f <= b.elevator_.top_; f++)
					{
						if (f != chip.floor_)
						{
							links.Add(GetMapChipAt(f, b.mapchip_.xi_, b.mapchip_.yi_));
						}
					}
				}
				return links;
			}
			Stair s = SearchStair(b);
			if (s != null && s.upper_ != null)
			{
				links.Add(s.lower_ == b ? s.upper_.mapchip_ : s.lower_.mapchip_);
			}
			return links;
		}

		//------------------------------------------------------------ 周り

		/// <summary>
		/// the facilities on floor within range cells of the footprint w x h whose far cell is
		/// (xi, yi); inside: also those overlapping the footprint; type: only facilities of that
		/// model type (-1 any); except: one to leave out
		/// </summary>
		public Vector<Building> GetAroundBuildings(int floor, int xi, int yi, int w, int h, int range, bool inside, int type, object except)
		{
			Vector<Building> list = new Vector<Building>();
			for (int y = yi - h + 1 - range; y <= yi + range; y++)
			{
				for (int x = xi - w + 1 - range; x <= xi + range; x++)
				{
					MapChip c = GetMapChipAt(floor, x, y);
					if (c == null || c.building_ == null || c.building_ == except || list.Contains(c.building_))
					{
						continue;
					}
					if (!inside && x > xi - w && x <= xi && y > yi - h && y <= yi)
					{
						continue;
					}
					if (type != -1 && c.building_.model_.type_ != type)
					{
						continue;
					}
					list.Add(c.building_);
				}
			}
			return list;
		}

		/// <summary> the chips within range cells around the footprint (not on it); type: only chips of that model type (-1 any) </summary>
		public Vector<MapChip> GetAroundMapChips(int floor, int xi, int yi, int w, int h, int range, int type)
		{
			Vector<MapChip> list = new Vector<MapChip>();
			for (int y = yi - h + 1 - range; y <= yi + range; y++)
			{
				for (int x = xi - w + 1 - range; x <= xi + range; x++)
				{
					MapChip c = GetMapChipAt(floor, x, y);
					if (c == null || c.IsEmptyChip() || (x > xi - w && x <= xi && y > yi - h && y <= yi))
					{
						continue;
					}
					if (type == -1 || c.GetModelType() == type)
					{
						list.Add(c);
					}
				}
			}
			return list;
		}

		/// <summary> the facilities near the footprint (and on it) recompute their bonuses in the next update </summary>
		public void InvalidateAround(int floor, int xi, int yi, int w, int h)
		{
			foreach (Building b in GetAroundBuildings(floor, xi, yi, w, h, AFFINITY_RANGE, true, -1, null))
			{
				if (!b.isInvalidAroundParams_)
				{
					b.isInvalidAroundParams_ = true;
					invalidBuildings_.Add(b);
				}
			}
		}
	}
}
