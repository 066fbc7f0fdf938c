/*
 * マップチップ: one cell of a floor. The ground layer (groundModel_/groundFrame_) is what the map
 * data or an expansion laid there; a facility standing on the cell is building_ (shared by all the
 * cells it covers, its anchor mapchip_ is the far corner). GetModel()/GetFrame() give the
 * facility's model when there is one, else the ground; GetModel(false)/GetFrame(false) always the
 * ground. flag_ holds the chip's own bits (view flags, FLAG_SPECIAL); Check(flag) tests the flags
 * of GetModel() (ChipModel.FLAG_*).
 */
using java.util;
using data;
using main;

namespace game
{
	public class MapChip
	{
		// 地面レイヤのモデルがアニメするチップ / 建物のフレームを回すチップ
		public const int FLAG_ROTATE = ChipModel.FLAG_ANIME;
		// 建物に隠れるチップ (GameForm.MakeZMapChips で使わない状態にだけ効く)
		public const int FLAG_HIDDEN_IN_BUILDING = ChipModel.FLAG_INDOOR;
		// 建てられる床: 地面のモデルが FLAG_BUILD_FLOOR を持ち、上に建物がない
		public const int CHIP_UNSETTLE_AREA = ChipModel.FLAG_BUILD_FLOOR;
		// 駅の中
		public const int CHIP_STATION_AREA = ChipModel.FLAG_INDOOR;
		// 情報画面のある施設
		public const int CHIP_TOWN_FACILITIES = ChipModel.FLAG_SELECT;
		// 建設中 (モデルのフラグではなく、建物の状態を見る)
		public const int CHIP_UNDER_CONSTRUCTION = 1 << 30;

		// flag_ のビット
		public const int DVIEW_CURSOR_2 = 1;		// 拡張できる所 (拡張モードで示す)
		public const int DVIEW_CURSOR = 2;
		public const int FLAG_SPECIAL = 4;			// 人の出てくる入口

		public Map map_;
		public int floor_;
		public int xi_;
		public int yi_;
		public int drawX_;
		public int drawY_;
		public int depth_;
		public int landId_;
		public int expandableAreaId_ = -1;
		public int groundModel_;
		public int groundFrame_;
		public int color_;
		public int flag_;
		public Building building_;
		// 建物の下に敷かれていたもの {model, frame}、[0] が一番上
		public Vector<int[]> underStack_ = new Vector<int[]>();

		public MapChip(Map map, int floor, int xi, int yi, int model, int frame)
		{
			AppData apdat = AppData.GetInstance();
			map_ = map;
			floor_ = floor;
			xi_ = xi;
			yi_ = yi;
			groundModel_ = model;
			groundFrame_ = frame;
			drawX_ = apdat.GetIsometricX(xi, yi);
			drawY_ = apdat.GetIsometricY(xi, yi) - Map.GetFloorHeight(floor);
			depth_ = (floor * (map.width_ + map.height_ + 2) + xi + yi) * 1000;
		}

		public ChipModel GetModel()
		{
			return GetModel(true);
		}

		public ChipModel GetModel(bool top)
		{
			if (top && building_ != null)
			{
				return building_.model_;
			}
			return AppData.GetInstance().chipModels_[groundModel_];
		}

		public int GetModelId()
		{
			return GetModel(true).id_;
		}

		public int GetModelId(bool top)
		{
			return GetModel(top).id_;
		}

		public int GetModelType()
		{
			return GetModel(true).type_;
		}

		public int GetModelType(bool top)
		{
			return GetModel(top).type_;
		}

		public int GetFrame()
		{
			return GetFrame(true);
		}

		public int GetFrame(bool top)
		{
			if (top && building_ != null)
			{
				return building_.frame_;
			}
			return groundFrame_;
		}

		public bool Check(long flag)
		{
			if (flag == CHIP_UNDER_CONSTRUCTION)
			{
				return IsConstructing();
			}
			return GetModel(true).Check(flag);
		}

		public bool CheckView(int flag)
		{
			return (flag_ & flag) != 0;
		}

		public bool IsEmptyChip()
		{
			return groundModel_ == 0 && building_ == null;
		}

		/// <summary> 建物の、起点でない部分のチップ </summary>
		public bool CheckChild()
		{
			return building_ != null && building_.mapchip_ != this;
		}

		public MapChip GetParent()
		{
			return building_ != null ? building_.mapchip_ : this;
		}

		public bool IsWanted()
		{
			return building_ != null && building_.IsWanted();
		}

		public bool IsConstructing()
		{
			return building_ != null && building_.IsConstructing();
		}

		public int GetBuildFrame()
		{
			return building_ != null ? building_.GetBuildFrame() : 0;
		}

		/// <summary> 毎フレーム描き直すチップ (動くもの、状態で絵の変わる建物) </summary>
		public bool IsDynamicDraw()
		{
			if (color_ != 0 || GetModel(false).Check(ChipModel.FLAG_ANIME))
			{
				return true;
			}
			if (building_ == null)
			{
				return false;
			}
			ChipModel model = building_.model_;
			return model.Check(ChipModel.FLAG_ANIME) || model.Check(ChipModel.FLAG_ESCALATOR) || model.type_ == ChipModel.TYPE_ELEVATOR
				|| model.type_ == ChipModel.TYPE_WICKET || building_.IsWanted() || building_.IsConstructing() || building_.sebFrame_ != -1;
		}

		/// <summary> 地面の中心 (ドット、階の高さを含まない) </summary>
		public int[] GetCenter()
		{
			return map_.GetCellCenter(xi_, yi_);
		}

		public bool CheckEqualUnderStack(int model)
		{
			foreach (int[] u in underStack_)
			{
				if (u[0] == model)
				{
					return true;
				}
			}
			return false;
		}

		public void InsertUnderStack(int model, int frame, int index)
		{
			underStack_.InsertElementAt(new int[] { model, frame }, index);
		}

		/// <summary> この建物と周りの建物の周辺効果を計算し直すよう印を付ける </summary>
		public void UpdateAroundBonusParam()
		{
			map_.InvalidateAround(floor_, xi_, yi_, 1, 1);
		}

		/// <summary> 人が立てる・通れるチップか </summary>
		public bool IsPassable()
		{
			if (IsEmptyChip())
			{
				return false;
			}
			AppData apdat = AppData.GetInstance();
			ChipModel ground = GetModel(false);
			// 54: 予約地 (ホームの延長で開ける)
			if (groundModel_ == apdat.hideChip_ || groundModel_ == apdat.expandableChip_ || groundModel_ == 54 || ground.type_ == ChipModel.TYPE_RAIL
				|| ground.Check(ChipModel.FLAG_ATRIUM) || ground.Check(ChipModel.FLAG_PASSAGE_NO))
			{
				return false;
			}
			if (building_ == null)
			{
				return true;
			}
			int type = building_.model_.type_;
			return type == ChipModel.TYPE_STAIR || type == ChipModel.TYPE_HELP_STAIR || type == ChipModel.TYPE_ELEVATOR
				|| type == ChipModel.TYPE_WICKET || type == ChipModel.TYPE_CARPET;
		}
	}
}
