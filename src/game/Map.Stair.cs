/*
 * 階段: a join between a floor and the floor above, by a stair (its lower and upper parts) or by
 * one floor of an elevator shaft (its facility on the lower floor; upper_ null, the Elevator
 * serves the floors).
 * floor_, xi_, yi_ and dir_ are the lower part's; downStairEndChip_ is the upper part's anchor
 * (where one starts down).
 */
using data;

namespace game
{
	public partial class Map
	{
		public class Stair
		{
			public Building lower_;
			public Building upper_;
			public int floor_;
			public int xi_;
			public int yi_;
			public int dir_;
			public MapChip downStairEndChip_;

			public Stair(Building lower, Building upper)
			{
				lower_ = lower;
				upper_ = upper;
				floor_ = lower.mapchip_.floor_;
				xi_ = lower.mapchip_.xi_;
				yi_ = lower.mapchip_.yi_;
				dir_ = (lower.model_.type_ == ChipModel.TYPE_STAIR) ? lower.frame_ / 2 : lower.frame_;
				downStairEndChip_ = (upper == null) ? null : upper.mapchip_;
			}

			public ChipModel GetModel()
			{
				return lower_.model_;
			}
		}
	}
}
