/*
 * マップ: save and load. Serialize writes, in one order, all that changes in play: the floors'
 * states, the ground of every chip (and what lies under its facility), the facilities, the
 * stairs and elevators, the platforms, areas and works. Deserialize reads it into a map made by
 * new Map(dataId) for the same dataId (the caller writes and reads dataId first). The people
 * in the station are not kept.
 */
using java.io;
using java.util;
using kairo.unity.util;
using ext.util;

namespace game
{
	public partial class Map
	{
		/// <summary>
		/// Every value is written with StreamUtil as an int, except the platform-rect flag, which
		/// is a boolean. Deserialize reads the same fields back in exactly this order, so any field
		/// added, moved or removed here must change there at the same place.
		/// </summary>
		public void Serialize(OutputStream stream)
		{
			foreach (Floor fl in floor_)
			{
				StreamUtil.WriteInt(stream, fl.state_);
				StreamUtil.WriteInt(stream, fl.openedAreasNum_);
				foreach (MapChip[] row in fl.mapchips_)
				{
					foreach (MapChip c in row)
					{
						StreamUtil.WriteInt(stream, c.groundModel_);
						StreamUtil.WriteInt(stream, c.groundFrame_);
						// The under-stack is written as a count followed by that many {model,
						// frame} pairs. For example, a chip with two entries under its facility
						// adds 1 + 4 = 5 ints after its ground frame.
						StreamUtil.WriteInt(stream, c.underStack_.Size());
						foreach (int[] u in c.underStack_)
						{
							StreamUtil.WriteInt(stream, u[0]);
							StreamUtil.WriteInt(stream, u[1]);
						}
					}
				}
			}
			// Only the anchor cell, model id and frame are kept for each facility; on load, Build
			// rebuilds the footprint from the model size and frame. Facilities come before stairs
			// and elevators because those are rejoined by looking up the facilities on saved
			// cells.
			StreamUtil.WriteInt(stream, buildings_.Size());
			foreach (Building b in buildings_)
			{
				WriteCell(stream, b.mapchip_);
				StreamUtil.WriteInt(stream, b.model_.id_);
				StreamUtil.WriteInt(stream, b.frame_);
				b.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, stairs_.Size());
			foreach (Stair s in stairs_)
			{
				// A join is kept as its lower part's cell alone; RegisterStair finds the upper
				// part again through GetUpFloorStairOffset.
				WriteCell(stream, s.lower_.mapchip_);
			}
			StreamUtil.WriteInt(stream, elevators_.Size());
			foreach (Elevator e in elevators_)
			{
				// bottom_ is written in the floor slot. On load, RegisterElevator takes it as the
				// car's floor, and UpdateElevatorFloors recomputes bottom and top from the
				// elevator facilities standing on that cell.
				StreamUtil.WriteInt(stream, e.bottom_);
				StreamUtil.WriteInt(stream, e.GetXi());
				StreamUtil.WriteInt(stream, e.GetYi());
			}
			StreamUtil.WriteInt(stream, platforms_.Size());
			foreach (Platform p in platforms_)
			{
				StreamUtil.WriteInt(stream, p.id_);
				StreamUtil.WriteInt(stream, p.floor_);
				StreamUtil.WriteInt(stream, p.platformNo_);
				StreamUtil.WriteInt(stream, p.xi_);
				StreamUtil.WriteInt(stream, p.yi_);
				StreamUtil.WriteInt(stream, p.width_);
				StreamUtil.WriteInt(stream, p.height_);
				StreamUtil.WriteInt(stream, p.dir_);
				// Route is the ninth int: Deserialize reads nine ints, gives the first eight to
				// Platform's constructor in this order, and then sets Route from the last.
				StreamUtil.WriteInt(stream, p.Route);
			}
			StreamUtil.WriteInt(stream, floorAreas_.Size());
			foreach (ExpandableArea a in floorAreas_)
			{
				WriteArea(stream, a);
			}
			StreamUtil.WriteInt(stream, expandableAreas_.Size());
			foreach (Area a in expandableAreas_)
			{
				WriteArea(stream, a);
			}
			StreamUtil.WriteInt(stream, constructAreas_.Size());
			foreach (ConstructArea c in constructAreas_)
			{
				StreamUtil.WriteInt(stream, c.areaType_);
				StreamUtil.WriteInt(stream, c.floor_);
				StreamUtil.WriteInt(stream, c.areaId_);
				StreamUtil.WriteInt(stream, c.dir_);
				WriteRect(stream, c.rect_);
				StreamUtil.WriteInt(stream, c.frame_);
				// When the flag is true, Deserialize reads back exactly four ints, so
				// platformRect_ must hold four values.
				StreamUtil.WriteBoolean(stream, c.platformRect_ != null);
				if (c.platformRect_ != null)
				{
					foreach (int v in c.platformRect_)
					{
						StreamUtil.WriteInt(stream, v);
					}
				}
			}
		}

		/// <summary>
		/// Every list is emptied first, allHumans_ included, so no person in the station survives a
		/// load.
		/// </summary>
		public void Deserialize(InputStream stream)
		{
			buildings_.RemoveAllElements();
			facilities_.RemoveAllElements();
			ticketMachines_.RemoveAllElements();
			invalidBuildings_.RemoveAllElements();
			updatesFareRangeBuildings_.RemoveAllElements();
			stairs_.RemoveAllElements();
			elevators_.RemoveAllElements();
			platforms_.RemoveAllElements();
			floorAreas_.RemoveAllElements();
			expandableAreas_.RemoveAllElements();
			constructAreas_.RemoveAllElements();
			allHumans_.RemoveAllElements();
			foreach (Floor fl in floor_)
			{
				fl.state_ = StreamUtil.ReadInt(stream);
				fl.openedAreasNum_ = StreamUtil.ReadInt(stream);
				foreach (MapChip[] row in fl.mapchips_)
				{
					foreach (MapChip c in row)
					{
						// building_ is cleared so Build can claim the chips afresh, and color_
						// drops any platform preview tint.
						c.building_ = null;
						c.color_ = 0;
						c.groundModel_ = StreamUtil.ReadInt(stream);
						c.groundFrame_ = StreamUtil.ReadInt(stream);
						c.underStack_.RemoveAllElements();
						for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
						{
							c.underStack_.Add(new int[] { StreamUtil.ReadInt(stream), StreamUtil.ReadInt(stream) });
						}
					}
				}
			}
			for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
			{
				MapChip c = ReadCell(stream);
				int model = StreamUtil.ReadInt(stream);
				int frame = StreamUtil.ReadInt(stream);
				// skip gives no construction, replace keeps the model build counts unchanged, and
				// update false delays bonus invalidation. Building.Deserialize then reads what
				// b.Serialize wrote. Build already joins a stair's lower part with an even frame,
				// and the stair loop below then finds it registered and returns.
				Build(model, c.floor_, c.xi_, c.yi_, true, frame, true, false).Deserialize(stream);
			}
			for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
			{
				// Build found no elevators here, because elevators_ was just emptied;
				// RegisterElevator below sets each shaft facility's elevator_.
				RegisterStair(ReadCell(stream).building_);
			}
			for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
			{
				int floor = StreamUtil.ReadInt(stream);
				int xi = StreamUtil.ReadInt(stream);
				RegisterElevator(floor, xi, StreamUtil.ReadInt(stream));
			}
			for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
			{
				int[] v = new int[9];
				for (int j = 0; j < v.Length; j++)
				{
					v[j] = StreamUtil.ReadInt(stream);
				}
				Platform p = new Platform(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7]);
				p.Route = v[8];
				platforms_.Add(p);
			}
			for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
			{
				int id = StreamUtil.ReadInt(stream);
				int floor = StreamUtil.ReadInt(stream);
				floorAreas_.Add(new ExpandableArea(id, floor, ReadRect(stream)));
			}
			for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
			{
				int id = StreamUtil.ReadInt(stream);
				int floor = StreamUtil.ReadInt(stream);
				expandableAreas_.Add(new Area(id, floor, ReadRect(stream)));
			}
			for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
			{
				int type = StreamUtil.ReadInt(stream);
				int floor = StreamUtil.ReadInt(stream);
				int areaId = StreamUtil.ReadInt(stream);
				int dir = StreamUtil.ReadInt(stream);
				ConstructArea c = new ConstructArea(type, floor, areaId, dir, ReadRect(stream));
				c.frame_ = StreamUtil.ReadInt(stream);
				if (StreamUtil.ReadBoolean(stream))
				{
					c.platformRect_ = new int[] { StreamUtil.ReadInt(stream), StreamUtil.ReadInt(stream), StreamUtil.ReadInt(stream), StreamUtil.ReadInt(stream) };
				}
				constructAreas_.Add(c);
			}
			// Lands are recomputed from the loaded ground models, then each facility recomputes
			// its bonuses over AFFINITY_RANGE, as after new Map.
			UpdateLands();
			RefreshExpandable();
			foreach (Building b in buildings_)
			{
				b.UpdateBonusParams(true, true, AFFINITY_RANGE);
			}
			// Build added every fare facility to this list; clearing it leaves the list empty
			// after a load, as the constructor does.
			updatesFareRangeBuildings_.RemoveAllElements();
		}

		private static void WriteCell(OutputStream stream, MapChip c)
		{
			StreamUtil.WriteInt(stream, c.floor_);
			StreamUtil.WriteInt(stream, c.xi_);
			StreamUtil.WriteInt(stream, c.yi_);
		}

		/// <summary>
		/// GetMapChipAt gives null for a cell outside this map, so the data must come from a map of
		/// the same size.
		/// </summary>
		private MapChip ReadCell(InputStream stream)
		{
			int floor = StreamUtil.ReadInt(stream);
			int xi = StreamUtil.ReadInt(stream);
			return GetMapChipAt(floor, xi, StreamUtil.ReadInt(stream));
		}

		/// <summary>
		/// The same layout serves both floorAreas_ and expandableAreas_, and the two area loops in
		/// Deserialize read it back.
		/// </summary>
		private static void WriteArea(OutputStream stream, Area a)
		{
			StreamUtil.WriteInt(stream, a.id_);
			StreamUtil.WriteInt(stream, a.floor_);
			WriteRect(stream, a.rect_);
		}

		private static void WriteRect(OutputStream stream, Rect r)
		{
			StreamUtil.WriteInt(stream, r.x);
			StreamUtil.WriteInt(stream, r.y);
			StreamUtil.WriteInt(stream, r.width);
			StreamUtil.WriteInt(stream, r.height);
		}

		private static Rect ReadRect(InputStream stream)
		{
			int x = StreamUtil.ReadInt(stream);
			int y = StreamUtil.ReadInt(stream);
			int w = StreamUtil.ReadInt(stream);
			// The fields are read in WriteRect's order, x, y, width, height, with the last read
			// inline as the height argument.
			return new Rect(x, y, w, StreamUtil.ReadInt(stream));
		}
	}
}
