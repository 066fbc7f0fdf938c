/*
 * 建物: a facility placed on the map by Map.Build. It covers mapchips_[row][col] (row 0 / col 0 =
 * the top-left cell); mapchip_ is its anchor, the far (down-right) cell, where it is drawn.
 * A facility whose model names a trader type is first "wanted": traders apply over time
 * (appliedTraders_), the player picks one (trader_), then it is built for buildWait_ frames.
 * Its parameters (ChipModel.PARAM_*) are the model's at its level, changed by affinities with
 * facilities around it, facilities that raise the params around them, its location, the season,
 * its trader, its equipment and an attached item.
 */
using java.util;
using data;
using main;
using ext.util;

namespace game
{
	public class Building
	{
		public const int FLAG_NARROW = 1;			// 难过街: nobody can get to it
		public const int FLAG_BAD_LOCATION = 2;		// 建った場所 (ホーム/床) がモデルの好む場所と違う
		public const int NARROW_RATE = 90;
		public const int BAD_LOCATION_RATE = 30;
		public const int EQUIPMENT_SLOTS = 10;
		public const int APPLY_FRAMES = 900;		// 業者の申し込みの間隔
		public const int REWARD_SHOW_FRAMES = 90;	// 回収した報酬を見せる間
		public const int BUILD_FRAMES_NUM = 4;		// 工事の足場の段階
		public const int FUKIDASHI_NO_STOCK = 0;

		public Map map_;
		public ChipModel model_;
		public MapChip mapchip_;
		public MapChip[][] mapchips_;
		public int frame_;
		public int flag_;
		public int buildNo_;
		public int stock_;
		public int present_ = -1;
		public int sebFrame_ = -1;
		public int eventCornerChara_;
		public Elevator elevator_;
		public bool isInvalidAroundParams_;

		public TraderData trader_;
		public Vector<int> appliedTraders_ = new Vector<int>();
		public int applyFrame_ = -1;
		public int buildWait_;
		public int buildMaxWait_;

		public int[] equipmentSlots_;
		private int attachedItem_ = -1;
		private int attachedItemTime_;

		// {AffinityData の id, 値}
		public Vector<int[]> affinityList_ = new Vector<int[]>();
		public Vector<int> aroundParamUpChips_ = new Vector<int>();

		private Vector<int> visitingHumans_ = new Vector<int>();
		private int visitorCount_;
		private int rewardNum_;
		private int rewardValue_;
		private int rewardFrame_ = REWARD_SHOW_FRAMES;

		private static AppData apdat_ { get { return AppData.GetInstance(); } }

		public Building(Map map, ChipModel model, int frame)
		{
			map_ = map;
			model_ = model;
			frame_ = frame;
			equipmentSlots_ = Lib.CreateIntArray(EQUIPMENT_SLOTS, -1);
		}

		public bool Check(int flag)
		{
			return (flag_ & flag) != 0;
		}

		public int GetBuildNo()
		{
			return buildNo_;
		}

		//------------------------------------------------------------ 出店・工事

		/// <summary> 業者を募集中 (業者が決まっていない) </summary>
		public bool IsWanted()
		{
			return model_.traderType_ >= 0 && trader_ == null;
		}

		public bool IsConstructing()
		{
			return buildWait_ > 0;
		}

		public int GetAppliedNum()
		{
			return appliedTraders_.Size();
		}

		public int GetWantedProgressRate()
		{
			return applyFrame_ < 0 ? 0 : applyFrame_ * 100 / APPLY_FRAMES;
		}

		/// <summary> 工事の足場の段階 0..BUILD_FRAMES_NUM-1 </summary>
		public int GetBuildFrame()
		{
			if (buildMaxWait_ <= 0)
			{
				return 0;
			}
			return AppData.Clamp((buildMaxWait_ - buildWait_) * BUILD_FRAMES_NUM / buildMaxWait_, 0, BUILD_FRAMES_NUM - 1);
		}

		/// <summary> 建ったとき: 業者を待つか、工事を始める (skip なら工事なし) </summary>
		public void StartBuild(bool skip)
		{
			if (skip)
			{
				return;
			}
			if (IsWanted())
			{
				applyFrame_ = 0;
			}
			else
			{
				buildWait_ = buildMaxWait_ = model_.buildWait_;
			}
		}

		public void Update()
		{
			if (rewardFrame_ < REWARD_SHOW_FRAMES)
			{
				rewardFrame_++;
			}
			else
			{
				rewardValue_ = 0;
			}
			if (IsWanted())
			{
				UpdateApply();
			}
			else if (buildWait_ > 0)
			{
				buildWait_--;
				if (buildWait_ == 0)
				{
					FillStock();
				}
			}
		}

		// 業者の申し込み: APPLY_FRAMES ごとに、まだ申し込んでいない業者が一つ申し込む
		private void UpdateApply()
		{
			Vector<TraderData> candidates = new Vector<TraderData>();
			foreach (TraderData t in apdat_.traders_)
			{
				if (t != null && t.type_ == model_.traderType_ && t.townLevel_ <= apdat_.GetTownLevel() && !appliedTraders_.Contains(t.id_))
				{
					candidates.Add(t);
				}
			}
			if (candidates.IsEmpty())
			{
				applyFrame_ = -1;
				return;
			}
			if (++applyFrame_ >= APPLY_FRAMES)
			{
				appliedTraders_.Add(Lib.RandomElement(candidates).id_);
				applyFrame_ = 0;
			}
		}

		//------------------------------------------------------------ パラメータ

		public int GetQuality()
		{
			return GetParam(ChipModel.PARAM_QUALITY) + GetSeasonBonus();
		}

		public int GetStockMax()
		{
			return GetParam(ChipModel.PARAM_STOCK_MAX);
		}

		public int GetCharge()
		{
			return GetParam(ChipModel.PARAM_CHARGE);
		}

		public int GetFare()
		{
			return GetParam(ChipModel.PARAM_FARE);
		}

		public int GetEquipmentMax()
		{
			return AppData.Clamp(GetParam(ChipModel.PARAM_EQUIP_MAX), 0, EQUIPMENT_SLOTS);
		}

		public int GetRent()
		{
			return GetParam(ChipModel.PARAM_RENT);
		}

		public bool IsRent()
		{
			return model_.GetRent() > 0;
		}

		/// <summary>
		/// The model's param at its level; affinities, around boosts, trader, skills and items change
		/// it in % (stock and equipment slots: in pieces); a narrow or badly placed facility loses
		/// NARROW_RATE / BAD_LOCATION_RATE % (not of the params SubForm.UpdateBuildInfoCombinationStrs leaves out).
		/// </summary>
		public int GetParam(int type)
		{
			int value = model_.GetParam(type);
			int change = model_.GetSkillParam(type) + GetTradersParam(type);
			foreach (int[] entry in affinityList_)
			{
				if (apdat_.affinityData_[entry[0]].effectType_ == type)
				{
					change += entry[1];
				}
			}
			foreach (int id in aroundParamUpChips_)
			{
				int[] up = apdat_.chipModels_[id].aroundParams_;
				change += Lib.CheckLength(up, type) ? up[type] : 0;
			}
			if (type != ChipModel.PARAM_EQUIP_MAX)
			{
				change += GetEquipmentParam(type) + GetItemParam(GetAttachedItem(), type);
			}
			int rate = 100;
			if (type == ChipModel.PARAM_STOCK_MAX || type == ChipModel.PARAM_EQUIP_MAX)
			{
				value += change;
			}
			else
			{
				rate += change;
			}
			if (Check(FLAG_NARROW) && type != ChipModel.PARAM_FARE && type != ChipModel.PARAM_EQUIP_MAX)
			{
				rate -= NARROW_RATE;
			}
			if (Check(FLAG_BAD_LOCATION) && type != ChipModel.PARAM_STOCK_MAX && type != ChipModel.PARAM_EQUIP_MAX)
			{
				rate -= BAD_LOCATION_RATE;
			}
			return AppData.ClampMin(value * AppData.ClampMin(rate, 0) / 100, 0);
		}

		public int GetSeasonBonus()
		{
			return model_.GetSeasonBonus();
		}

		public int GetTradersParam(int type)
		{
			if (trader_ == null || !Lib.CheckLength(trader_.params_, type))
			{
				return 0;
			}
			return trader_.params_[type];
		}

		/// <summary> the map's attribute value of the facility's attribute (from the routes of the station) </summary>
		public int GetMapAttributeValue()
		{
			return map_.GetRouteAttributeValue(model_.attribute_);
		}

		public int GetAttributeValue()
		{
			if (model_.attribute_ <= 0)
			{
				return 0;
			}
			return GetOwnAttributeValue() + GetMapAttributeValue();
		}

		/// <summary> the model's attribute value plus what the equipment adds </summary>
		public int GetOwnAttributeValue()
		{
			int value = model_.attributeValue_;
			for (int i = 0, max = GetEquipmentMax(); i < max; i++)
			{
				if (equipmentSlots_[i] != -1)
				{
					value += apdat_.itemData_[equipmentSlots_[i]].attribute_;
				}
			}
			return value;
		}

		private static int GetItemParam(ItemData item, int type)
		{
			if (item == null)
			{
				return 0;
			}
			switch (type)
			{
			case ChipModel.PARAM_QUALITY: return item.paramQualityRate_;
			case ChipModel.PARAM_STOCK_MAX: return item.paramStock_;
			case ChipModel.PARAM_CHARGE: return item.paramChargeRate_;
			case ChipModel.PARAM_RENT: return item.paramRentRate_;
			}
			return 0;
		}

		/// <summary> what the equipment in the usable slots adds to a param </summary>
		public int GetEquipmentParam(int type)
		{
			if (type == ChipModel.PARAM_EQUIP_MAX)
			{
				return 0;
			}
			int value = 0;
			for (int i = 0, max = GetEquipmentMax(); i < max; i++)
			{
				if (equipmentSlots_[i] != -1)
				{
					value += GetItemParam(apdat_.itemData_[equipmentSlots_[i]], type);
				}
			}
			return value;
		}

		public int GetEmptyEquipSlotsNum()
		{
			int n = 0;
			for (int i = 0, max = GetEquipmentMax(); i < max; i++)
			{
				if (equipmentSlots_[i] == -1)
				{
					n++;
				}
			}
			return n;
		}

		public void EquipItem(int slot, int itemId)
		{
			equipmentSlots_[slot] = itemId;
			ParamsChanged();
		}

		public void RemoveItem(int slot)
		{
			equipmentSlots_[slot] = -1;
			ParamsChanged();
		}

		// 運賃が変わると運賃の幅を計算し直す
		private void ParamsChanged()
		{
			if (model_.GetFare() > 0 && !map_.updatesFareRangeBuildings_.Contains(this))
			{
				map_.updatesFareRangeBuildings_.Add(this);
			}
		}

		/// <summary> 札を付ける: false when one is already attached </summary>
		public bool AttachItem(ItemData item)
		{
			if (attachedItem_ != -1)
			{
				return false;
			}
			attachedItem_ = item.id_;
			attachedItemTime_ = Lib.ConvertMinuteToTime(item.time_ * 60);
			ParamsChanged();
			return true;
		}

		public ItemData GetAttachedItem()
		{
			return attachedItem_ == -1 ? null : apdat_.itemData_[attachedItem_];
		}

		public int GetAttachedItemTime()
		{
			return attachedItemTime_;
		}

		public void SubItemTime(int time)
		{
			if (attachedItem_ == -1)
			{
				return;
			}
			// 補貨券 (type 4): 一時間ごとに在庫が value_ % 戻る
			ItemData item = GetAttachedItem();
			int hours = attachedItemTime_ / 3600 - System.Math.Max(attachedItemTime_ - time, 0) / 3600;
			if (item.type_ == 4 && hours > 0)
			{
				AddStock(hours * AppData.ClampMin(GetStockMax() * item.value_ / 100, 1));
			}
			attachedItemTime_ -= time;
			if (attachedItemTime_ <= 0)
			{
				attachedItem_ = -1;
				attachedItemTime_ = 0;
				ParamsChanged();
			}
		}

		/// <summary>
		/// Recomputes what the surroundings give: affinities with the facilities within range chips
		/// (distance 0 = adjacent; the nearest of each affinity counts), the facilities right beside
		/// it that raise the params around them, and the narrow / bad location flags.
		/// </summary>
		public void UpdateBonusParams(bool affinity, bool around, int range)
		{
			int floor = mapchip_.floor_;
			int w = mapchips_[0].Length;
			int h = mapchips_.Length;
			if (affinity)
			{
				affinityList_.RemoveAllElements();
				foreach (Building b in map_.GetAroundBuildings(floor, mapchip_.xi_, mapchip_.yi_, w, h, range, false, -1, this))
				{
					AffinityData data = apdat_.SearchChipModelAffinity(b.model_.id_, model_.id_);
					if (data == null)
					{
						continue;
					}
					int value = AffinityData.GetValue(data, Distance(b));
					int index = IntExtensions.IndexOf(affinityList_, delegate(int[] e) { return e[0] == data.id_; });
					if (index == -1)
					{
						affinityList_.Add(new int[] { data.id_, value });
					}
					else if (System.Math.Abs(value) > System.Math.Abs(affinityList_.ElementAt(index)[1]))
					{
						affinityList_.ElementAt(index)[1] = value;
					}
				}
			}
			if (around)
			{
				aroundParamUpChips_.RemoveAllElements();
				foreach (Building b in map_.GetAroundBuildings(floor, mapchip_.xi_, mapchip_.yi_, w, h, 1, false, -1, this))
				{
					if (b.model_.IsAroundParamUp())
					{
						aroundParamUpChips_.Add(b.model_.id_);
					}
				}
			}
			flag_ = 0;
			if (model_.Check(ChipModel.FLAG_VISIT))
			{
				bool reachable = false;
				foreach (MapChip c in map_.GetAroundMapChips(floor, mapchip_.xi_, mapchip_.yi_, w, h, 1, -1))
				{
					bool outX = c.xi_ > mapchip_.xi_ || c.xi_ <= mapchip_.xi_ - w;
					bool outY = c.yi_ > mapchip_.yi_ || c.yi_ <= mapchip_.yi_ - h;
					if (outX && outY)
					{
						continue;	// 斜めのチップからは入れない
					}
					if (c.IsPassable())
					{
						reachable = true;
						break;
					}
				}
				if (!reachable)
				{
					flag_ |= FLAG_NARROW;
				}
			}
			bool onPlatform = mapchip_.GetModelType(false) == ChipModel.TYPE_PLATFORM;
			if ((model_.goodLocation_ == ChipModel.LOCATION_PLATFORM && !onPlatform) || (model_.goodLocation_ == ChipModel.LOCATION_FLOOR && onPlatform))
			{
				flag_ |= FLAG_BAD_LOCATION;
			}
			isInvalidAroundParams_ = false;
			ParamsChanged();
		}

		/// <summary> cells between the two facilities' footprints (0 = side by side) </summary>
		public int Distance(Building b)
		{
			int w = mapchips_[0].Length, h = mapchips_.Length;
			int bw = b.mapchips_[0].Length, bh = b.mapchips_.Length;
			int dx = System.Math.Max(b.mapchip_.xi_ - bw + 1 - mapchip_.xi_, mapchip_.xi_ - w + 1 - b.mapchip_.xi_) - 1;
			int dy = System.Math.Max(b.mapchip_.yi_ - bh + 1 - mapchip_.yi_, mapchip_.yi_ - h + 1 - b.mapchip_.yi_) - 1;
			return AppData.ClampMin(System.Math.Max(dx, dy), 0);
		}

		//------------------------------------------------------------ 在庫

		public int GetStock()
		{
			return stock_;
		}

		public void AddStock(int num)
		{
			stock_ = AppData.Clamp(stock_ + num, 0, GetStockMax());
		}

		public void FillStock()
		{
			stock_ = GetStockMax();
		}

		public bool IsStockEmpty()
		{
			return GetStockMax() > 0 && stock_ <= 0;
		}

		public void CreateNoStockFukidashi()
		{
			if (apdat_.sysSave_.ints[form.MyFormBase.SAVE_INTS_FUKIDASHI_BUILD] != 0)
			{
				return;
			}
			int x = mapchip_.drawX_ + 30;
			int y = mapchip_.drawY_ - 20 - 13 * (model_.sizeHeight_ - 1);
			FukidashiSystem.GetInstance().CreateFukidashi(FUKIDASHI_NO_STOCK, 0, x, y, mapchip_.depth_ + 999, REWARD_SHOW_FRAMES);
		}

		//------------------------------------------------------------ 利用と報酬

		/// <summary>
		/// A human starts using the facility: false when it is full (capacity_ at once) or out of
		/// stock; otherwise counts the use, takes a stock and feeds the reward gauge.
		/// </summary>
		public bool AddVisitor(Human human)
		{
			if ((model_.capacity_ > 0 && visitingHumans_.Size() >= model_.capacity_) || IsStockEmpty() || IsWanted() || IsConstructing())
			{
				return false;
			}
			visitingHumans_.Add(human.id_);
			visitorCount_++;
			if (GetStockMax() > 0)
			{
				stock_--;
			}
			if (model_.rewardType_ != 0)
			{
				rewardNum_ = (model_.rewardMax_ > 0) ? System.Math.Min(rewardNum_ + 1, model_.rewardMax_) : rewardNum_ + 1;
				rewardFrame_ = 0;
			}
			model_.Visit(human);
			return true;
		}

		public void RemoveVisitor(Human human)
		{
			visitingHumans_.Remove(human.id_);
		}

		public int CountVisitingHumans()
		{
			return visitingHumans_.Size();
		}

		public Vector<int> GetVisitingHumanIndices()
		{
			return visitingHumans_;
		}

		public int GetVisitorCount()
		{
			return visitorCount_;
		}

		public int GetRewardType()
		{
			return model_.rewardType_;
		}

		public int GetRewardMax()
		{
			return model_.rewardMax_;
		}

		/// <summary> uses gathered since the last collection </summary>
		public int GetRewardNum()
		{
			return rewardNum_;
		}

		public int GetRewardGaugeRate()
		{
			return model_.rewardMax_ <= 0 ? 0 : AppData.Clamp(rewardNum_ * 100 / model_.rewardMax_, 0, 100);
		}

		/// <summary> what the last collection brought, shown for REWARD_SHOW_FRAMES </summary>
		public int GetRewardValue()
		{
			return rewardValue_;
		}

		/// <summary> frames since the last use or collection </summary>
		public int GetRewardFrame()
		{
			return rewardFrame_;
		}

		/// <summary> the reward was collected: the gauge starts again and value is shown </summary>
		public void CollectReward(int value)
		{
			rewardNum_ = 0;
			rewardValue_ = value;
			rewardFrame_ = 0;
		}

		//------------------------------------------------------------ 移設・セーブ

		/// <summary> hands this facility's state to dst, the same facility rebuilt elsewhere </summary>
		public void Copy(Building dst)
		{
			dst.buildNo_ = buildNo_;
			dst.stock_ = stock_;
			dst.present_ = present_;
			dst.eventCornerChara_ = eventCornerChara_;
			dst.trader_ = trader_;
			dst.appliedTraders_ = appliedTraders_;
			dst.applyFrame_ = applyFrame_;
			dst.buildWait_ = buildWait_;
			dst.buildMaxWait_ = buildMaxWait_;
			dst.equipmentSlots_ = equipmentSlots_;
			dst.attachedItem_ = attachedItem_;
			dst.attachedItemTime_ = attachedItemTime_;
			dst.visitorCount_ = visitorCount_;
			dst.rewardNum_ = rewardNum_;
		}

		public void Serialize(java.io.OutputStream stream)
		{
			kairo.unity.util.StreamUtil.WriteInt(stream, buildNo_);
			kairo.unity.util.StreamUtil.WriteInt(stream, stock_);
			kairo.unity.util.StreamUtil.WriteInt(stream, present_);
			kairo.unity.util.StreamUtil.WriteInt(stream, eventCornerChara_);
			kairo.unity.util.StreamUtil.WriteInt(stream, trader_ == null ? -1 : trader_.id_);
			kairo.unity.util.StreamUtil.WriteInt(stream, appliedTraders_.Size());
			foreach (int id in appliedTraders_)
			{
				kairo.unity.util.StreamUtil.WriteInt(stream, id);
			}
			kairo.unity.util.StreamUtil.WriteInt(stream, applyFrame_);
			kairo.unity.util.StreamUtil.WriteInt(stream, buildWait_);
			kairo.unity.util.StreamUtil.WriteInt(stream, buildMaxWait_);
			foreach (int id in equipmentSlots_)
			{
				kairo.unity.util.StreamUtil.WriteInt(stream, id);
			}
			kairo.unity.util.StreamUtil.WriteInt(stream, attachedItem_);
			kairo.unity.util.StreamUtil.WriteInt(stream, attachedItemTime_);
			kairo.unity.util.StreamUtil.WriteInt(stream, visitorCount_);
			kairo.unity.util.StreamUtil.WriteInt(stream, rewardNum_);
		}

		public void Deserialize(java.io.InputStream stream)
		{
			buildNo_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			stock_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			present_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			eventCornerChara_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			int trader = kairo.unity.util.StreamUtil.ReadInt(stream);
			trader_ = trader == -1 ? null : apdat_.traders_[trader];
			appliedTraders_.RemoveAllElements();
			for (int i = kairo.unity.util.StreamUtil.ReadInt(stream); i > 0; i--)
			{
				appliedTraders_.Add(kairo.unity.util.StreamUtil.ReadInt(stream));
			}
			applyFrame_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			buildWait_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			buildMaxWait_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			for (int i = 0; i < equipmentSlots_.Length; i++)
			{
				equipmentSlots_[i] = kairo.unity.util.StreamUtil.ReadInt(stream);
			}
			attachedItem_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			attachedItemTime_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			visitorCount_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			rewardNum_ = kairo.unity.util.StreamUtil.ReadInt(stream);
		}
	}
}
