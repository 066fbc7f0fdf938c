/*
 * Keeps the game's economy and town rules on two property stores, addressed by fixed indexes:
 * save_ for the current game and sysSave_ for values shared by every slot. Money, points and coins
 * go through the Check, Add/Sub and PayCost methods, and PayCost runs the not-enough event instead
 * of charging when the balance is short. Sales, rent and facility rewards feed AddMoney, AddPoint
 * or AddPopulation. LevelTownUp compares the resulting population with per-map thresholds.
 * Customer targeting uses two six-slot bands of save_.ints that must change together, and coin and
 * high-speed changes save the system record at once.
 */
using java.util;
using ext.util;
using kairo.unity.ui;
using system.billing;
using data;
using game;
using form;

namespace main
{

/// <summary>
/// ゲームの決まり: お金 (save_.lngs[0], 万), ポイント (save_.lngs[1]), コイン (sysSave_.ints[16]),
/// 支払い、人口と町レベル、路線ポイント、客、運賃、家賃と報酬、季節のチップ、高速モード。
/// </summary>
public partial class AppData {
	
	/// <summary>
	/// Currency codes double as offsets: ExecNotEnoughEvent adds them to 7, so point, money and
	/// coin select events 7, 8 and 9, and reordering them changes which event runs.
	/// </summary>
	public const int CURRENCY_POINT = 0;
	public const int CURRENCY_MONEY = 1;
	public const int CURRENCY_COIN = 2;
	
	/// <summary> 課金アイテム: 高速モード </summary>
	public const int BILLING_HIGHSPEED = 1;
	
	//------------------------------------------------------------------
	// お金、ポイント、コイン
	
	public long GetMoney()	{ return save_.lngs[0]; }
	
	public long GetPoint()	{ return save_.lngs[1]; }
	
	public bool CheckMoney(long money)	{ return GetMoney() >= money; }
	
	public bool CheckPoint(long point)	{ return GetPoint() >= point; }
	
	/// <summary>
	/// Coins live in the system save rather than save_, so one balance serves every slot.
	/// </summary>
	public bool CheckCoin(int coin)	{ return sysSave_.ints[16] >= coin; }
	
	/// <summary> 通貨 (0 ポイント, 1 お金, 2 コイン) で払えるか </summary>
	public bool CheckCost(int cost, int currency)
	{
		if (currency == CURRENCY_POINT)	{ return CheckPoint(cost); }
		if (currency == CURRENCY_MONEY)	{ return CheckMoney(cost); }
		// Any currency value other than 0 or 1 is treated as coins.
		return CheckCoin(cost);
	}
	
	/// <summary>
	/// Adds to save_.lngs[0] in units of ten thousand, and a negative amount subtracts. The popup
	/// is skipped when isDisplayNow is false or the amount is zero, and a plus sign is added only
	/// for gains, since negative numbers already carry a minus.
	/// </summary>
	public void AddMoney(int money, bool isDisplayNow = true)
	{
		save_.lngs[0] += money;
		if (isDisplayNow && money != 0)
		{
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, LT("<0>万", (money > 0 ? "+" : "") + money), false, string.Empty);
		}
	}
	
	public void SubMoney(int money, bool isDisplayNow = true)
	{
		AddMoney(-money, isDisplayNow);
	}
	
	public void AddPoint(int point, bool isDisplayNow = true)
	{
		save_.lngs[1] += point;
		if (isDisplayNow && point != 0)
		{
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, LT("<0>pt", (point > 0 ? "+" : "") + point), false, string.Empty);
		}
	}
	
	/// <summary>
	/// Unlike AddPoint, shows no popup and does not check the balance; callers such as PayCost
	/// check first.
	/// </summary>
	public void SubPoint(int point)
	{
		save_.lngs[1] -= point;
	}
	
	/// <summary> コインは全スロット共通なのですぐ記録する </summary>
	public void AddCoin(int coin)
	{
		sysSave_.ints[16] += coin;
		SaveSystem();
	}
	
	public void SubCoin(int coin)
	{
		AddCoin(-coin);
	}
	
	/// <summary> 客からの売上 (円) を収支の type (運賃は Car) に。万に満たない分は save_.ints[12] に貯める </summary>
	public void AddSales(int yen, BalanceRecordType type = BalanceRecordType.Building)
	{
		// Example: with 7000 yen already carried and yen = 5000, the carry becomes 12000, man = 1
		// and 2000 stays carried. A total below 10000 returns before any money, balance or mission
		// update.
		save_.ints[12] += yen;
		var man = save_.ints[12] / 10000;
		if (man == 0)	{ return; }
		save_.ints[12] -= man * 10000;
		AddMoney(man, false);
		BalanceRecordManager.GetInstance().AddIncome(type, man);
		MissionManager.GetInstance().AddValue(MissionData.TYPE_PROFITS, -1, man);
	}
	
	/// <summary> 払えなければ足りないイベント (7 ポイント, 8 お金, 9 コイン) で false </summary>
	public bool PayCost(int cost, int currency)
	{
		if (!CheckCost(cost, currency))
		{
			ExecNotEnoughEvent(currency);
			return false;
		}
		// The money branch passes false so no popup appears here; the three-argument overload
		// shows its own payment screen instead.
		if (currency == CURRENCY_POINT)	{ SubPoint(cost); }
		else if (currency == CURRENCY_MONEY)	{ SubMoney(cost, false); }
		else	{ SubCoin(cost); }
		return true;
	}
	
	/// <summary> 払えたら支払いの画面を出し、閉じたら paid(true) </summary>
	public bool PayCost(int cost, int currency, SubForm.PaidCostMethod paid)
	{
		if (!PayCost(cost, currency))	{ return false; }
		// The charge has already been taken when the screen is pushed, so paid runs after payment
		// rather than deciding it.
		Push(SubForm.CreatePayCost(cost, currency, paid));
		return true;
	}
	
	public void ExecNotEnoughEvent(int currency)
	{
		ExecEvent(7 + currency);
	}
	
	/// <summary> 合計財産 (万): お金と施設の値打ち </summary>
	public int TotalProperty()
	{
		// Adds every facility's price to the money, both in the same ten-thousand unit, then
		// narrows the sum to int.
		long total = GetMoney();
		foreach (var b in map_.facilities_)
		{
			total += b.model_.GetPrice();
		}
		return (int)total;
	}
	
	//------------------------------------------------------------------
	// 人口と町レベル (save_.ints[18] 人口, [20] 今月の増加, [22] 町レベル)
	
	public void AddPopulation(int n)
	{
		save_.ints[18] += n;
		// [20] counts the increase for the current month alongside the total in [18].
		save_.ints[20] += n;
	}
	
	private PopEventData GetPopEvent(int level)
	{
		foreach (var pe in popEventData_)
		{
			// Returns the first entry whose level matches, or null when the level is past the
			// table.
			if (pe.level_ == level)	{ return pe; }
		}
		return null;
	}
	
	/// <summary> 次の町レベルになる人口 (最高レベルなら今のレベルの人口) </summary>
	public int GetNextPopulation()
	{
		var id = map_.GetMapData().id_;
		// At the top level there is no next entry, so this falls back to the current level's
		// threshold.
		var next = GetPopEvent(GetTownLevel() + 1) ?? GetPopEvent(GetTownLevel());
		return next == null ? 0 : next.population_[id];
	}
	
	/// <summary> 今のレベルから次のレベルまでの進み (%) </summary>
	public int GetPopulationRate()
	{
		var now = GetPopEvent(GetTownLevel());
		var from = now == null ? 0 : now.population_[map_.GetMapData().id_];
		var to = GetNextPopulation();
		// At the top level from and to are equal, so 100 is returned rather than dividing by zero.
		// Example: from 1000, to 3000 and population 2000 give 1000*100/2000 = 50.
		if (to <= from)	{ return 100; }
		return Clamp((save_.ints[18] - from) * 100 / (to - from), 0, 100);
	}
	
	public int GetPopulationToTownLevelUp()
	{
		return ClampMin(GetNextPopulation() - save_.ints[18], 0);
	}
	
	/// <summary> 人口が届いていれば町レベルを 1 つ上げる (メニューが開き、新しい研究が増え、レベルアップの画面) </summary>
	public void LevelTownUp()
	{
		var next = GetPopEvent(GetTownLevel() + 1);
		var id = map_.GetMapData().id_;
		// Raises at most one level per call, even if population already passes several thresholds.
		if (next == null || save_.ints[18] < next.population_[id])	{ return; }
		// Incremented before OpenMenusOfLevel so that the menus of the new level are the ones
		// opened.
		save_.ints[22]++;
		OpenMenusOfLevel(save_.ints[22], true);
		var found = ResearchManager.GetInstance().UpdateResearchList(true);
		Push(SubForm.CreateMapLevelUp(id, next.id_, found));
		if (next.Check(PopEventData.FLAG_BACKGROUND_LEVEL_UP))	{ Push(new SubForm(SubForm.TYPE_BACKGROUND_LOAD)); }
		if (next.Check(PopEventData.FLAG_ENTRANCE_LEVEL_UP))	{ Push(new SubForm(SubForm.TYPE_ENTRANCE_LOAD)); }
		ExecEvent(1);
	}
	
	/// <summary> 路線ポイント (save_.ints[29])。届いた路線が見つかる </summary>
	public void AddRoutePoint(int n)
	{
		save_.ints[29] += n;
		var id = map_.GetMapData().id_;
		foreach (var route in routeData_)
		{
			// Skips routes already found and routes whose array has no entry for this map id.
			if (route.state_ != RouteData.STATE_UNFOUND || !Lib.CheckLength(route.foundRoutePoints_, id))	{ continue; }
			var need = route.foundRoutePoints_[id];
			// Compares the accumulated total, not n. A negative requirement means points never
			// find the route.
			if (need >= 0 && save_.ints[29] >= need)
			{
				route.ChangeState(RouteData.STATE_FOUND);
				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, LT("发现了<0>", route.name_), false, string.Empty);
			}
		}
	}
	
	//------------------------------------------------------------------
	// 客 (save_.ints[60..65] 客寄せの対象 (-1 なし), [66..71] 設定した月の数)
	
	public const int TARGET_CUSTOMER_NUM = 6;
	/// <summary>
	/// Slots 60..65 hold character ids and 66..71 the month counts. Slot i's count sits at
	/// DATA_TARGET + TARGET_CUSTOMER_NUM + i, so both bands must be written together.
	/// </summary>
	private const int DATA_TARGET = 60;
	
	private void InitTargetCustomers()
	{
		for (var i = 0; i < TARGET_CUSTOMER_NUM; ++i)
		{
			save_.ints[DATA_TARGET + i] = -1;
			save_.ints[DATA_TARGET + TARGET_CUSTOMER_NUM + i] = 0;
		}
	}
	
	public int GetTargetCustomerId(int slot)
	{
		return save_.ints[DATA_TARGET + slot];
	}
	
	public bool IsTargetCustomer(int charaId)
	{
		return SearchTargetCustomer(charaId) != -1;
	}
	
	private int SearchTargetCustomer(int charaId)
	{
		for (var i = 0; i < TARGET_CUSTOMER_NUM; ++i)
		{
			if (GetTargetCustomerId(i) == charaId)	{ return i; }
		}
		return -1;
	}
	
	/// <summary> 対象にしてからの月の数 </summary>
	public int GetTargetCustomerMonth(int charaId)
	{
		var slot = SearchTargetCustomer(charaId);
		return slot == -1 ? 0 : save_.ints[DATA_TARGET + TARGET_CUSTOMER_NUM + slot];
	}
	
	public void AttachTargetCustomer(int charaId, int slot)
	{
		// Detaching the character's previous slot keeps each character in at most one slot.
		// Attaching it to the slot it already holds returns early and keeps its month count.
		var old = SearchTargetCustomer(charaId);
		if (old == slot)	{ return; }
		if (old != -1)	{ DetachTargetCustomer(old); }
		// Any id already in the target slot is overwritten, and the month count restarts at 0.
		save_.ints[DATA_TARGET + slot] = charaId;
		save_.ints[DATA_TARGET + TARGET_CUSTOMER_NUM + slot] = 0;
	}
	
	public void DetachTargetCustomer(int slot)
	{
		save_.ints[DATA_TARGET + slot] = -1;
		save_.ints[DATA_TARGET + TARGET_CUSTOMER_NUM + slot] = 0;
	}
	
	public void AddTargetCustomersMonth(int month)
	{
		for (var i = 0; i < TARGET_CUSTOMER_NUM; ++i)
		{
			if (GetTargetCustomerId(i) != -1)	{ save_.ints[DATA_TARGET + TARGET_CUSTOMER_NUM + i] += month; }
		}
	}
	
	/// <summary> お勧めの対象: 来ている客 (レベルの止まっていない) を今年の入場の多い順に 6 人 </summary>
	public int[] MakeRecommendedTargetCustomerIds()
	{
		var list = new System.Collections.Generic.List<Character>();
		foreach (var c in characters_)
		{
			if (c.type_ == Character.TYPE_CUSTOMER && c.state_ == Character.STATE_FOUND && !c.IsLevelLocked())	{ list.Add(c); }
		}
		// Sorts by yearly entries, highest first, and breaks ties by ascending id so the order
		// does not vary between runs.
		list.Sort((a, b) => b.enterNumYearly_ != a.enterNumYearly_ ? b.enterNumYearly_ - a.enterNumYearly_ : a.id_ - b.id_);
		// Slots beyond the number of eligible customers stay -1, meaning empty.
		var ids = Lib.CreateArray<int>(TARGET_CUSTOMER_NUM, -1);
		for (var i = 0; i < ids.Length && i < list.Count; ++i)	{ ids[i] = list[i].id_; }
		return ids;
	}
	
	public bool CompareTargetCustomerIds(int[] ids)
	{
		// ids must hold at least TARGET_CUSTOMER_NUM entries. Slots are compared by position, so
		// the same ids in another order count as different.
		for (var i = 0; i < TARGET_CUSTOMER_NUM; ++i)
		{
			if (ids[i] != GetTargetCustomerId(i))	{ return false; }
		}
		return true;
	}
	
	/// <summary> 町に来る人: 来ている客から選ぶ (5 人に 1 人は客寄せの対象から) </summary>
	public Human CreateHuman(Map map)
	{
		var candidates = new Vector<int>();
		var targets = new Vector<int>();
		foreach (var c in characters_)
		{
			if (c.type_ != Character.TYPE_CUSTOMER || c.state_ != Character.STATE_FOUND)	{ continue; }
			candidates.Add(c.id_);
			if (IsTargetCustomer(c.id_))	{ targets.Add(c.id_); }
		}
		// With no found customers this returns null, which callers must handle. A human that is
		// created is also registered in map.allHumans_.
		if (candidates.IsEmpty())	{ return null; }
		var list = (!targets.IsEmpty() && Lib.Hits(20)) ? targets : candidates;
		var human = new Human(map, list.ElementAt(Lib.Random(list.Size())));
		map.allHumans_.Add(human);
		return human;
	}
	
	/// <summary> 朝 7 時: 町の施設の好みに合う、まだ来ていない客が 1 人来る </summary>
	public void UpdateCharacterDebut()
	{
		var candidates = new Vector<Character>();
		foreach (var c in characters_)
		{
			if (c.type_ != Character.TYPE_CUSTOMER || c.state_ != Character.STATE_UNFOUND)	{ continue; }
			// Customers with attribute 0 need no matching facility.
			if (c.attribute_ == 0)	{ candidates.Add(c); continue; }
			foreach (var b in map_.facilities_)
			{
				// break stops at the first matching facility, so each customer is added once.
				if (b.model_.attribute_ == c.attribute_)	{ candidates.Add(c); break; }
			}
		}
		if (candidates.IsEmpty())	{ return; }
		var chara = candidates.ElementAt(Lib.Random(candidates.Size()));
		chara.ChangeState(Character.STATE_FOUND);
		ShowEventForm(SubForm.MakeEvent(SubForm.EVENT_NEW_CUSTOMER, LT("新客人"), LT("<0>来了！"), false, chara.name_, new int[] { chara.id_ }));
		ExecEvent(2, null, chara.name_);
	}
	
	//------------------------------------------------------------------
	// 運賃、家賃、報酬
	
	/// <summary> 運賃の幅を計り直す。上がった路線は料金アップの表示に </summary>
	public void UpdateFareRange()
	{
		foreach (var route in routeData_)
		{
			var up = route.UpdateFareRange(map_);
			// Stores the two values the route returns, followed by a trailing 0.
			if (up != null)	{ fareUpPopups_.Add(new int[] { up[0], up[1], 0 }); }
		}
	}
	
	/// <summary> 夜 11 時: 施設の家賃 (万) を集める </summary>
	public void CollectRent()
	{
		var total = 0;
		foreach (var b in map_.facilities_)
		{
			// Facilities that are not rent-paying, or that owe nothing, are skipped and get no
			// bubble.
			if (!b.IsRent())	{ continue; }
			var rent = b.GetRent();
			if (rent <= 0)	{ continue; }
			total += rent;
			// Each bubble entry holds floor, grid x, grid y, amount and a trailing 0.
			collectFukidashi_.Add(new int[] { b.mapchip_.floor_, b.mapchip_.xi_, b.mapchip_.yi_, rent, 0 });
		}
		if (total > 0)
		{
			// Money is added once for the whole total, with no popup, and the same total goes to
			// the balance record as building income.
			AddMoney(total, false);
			BalanceRecordManager.GetInstance().AddIncome(BalanceRecordType.Building, total);
		}
	}
	
	/// <summary> 報酬 type (1 お金, 2 ポイント, 4 人口) を集める: 使われた回数だけ </summary>
	public void CollectReward(int type, bool isDisplayNow)
	{
		var total = 0;
		foreach (var b in map_.facilities_)
		{
			if (b.GetRewardType() != type || b.GetRewardNum() <= 0)	{ continue; }
			var value = b.GetRewardNum();
			// The facility is told how much was taken before the amount joins the total.
			b.CollectReward(value);
			total += value;
		}
		// Nothing is credited when no facility had a pending reward of this type.
		if (total <= 0)	{ return; }
		if (type == 1)	{ AddMoney(total, isDisplayNow); }
		else if (type == 2)
		{
			AddPoint(total, isDisplayNow);
			MissionManager.GetInstance().AddValue(MissionData.TYPE_POINT, -1, total);
		}
		else if (type == 4)	{ AddPopulation(total); }
	}
	
	//------------------------------------------------------------------
	// マップ、チップ、車両
	
	/// <summary> 季節のチップ画像に替える </summary>
	public void ChangeSeasonChip(int season)
	{
		// Does nothing until season chip images are loaded; season indexes resSeasonChips_
		// directly.
		if (resSeasonChips_ == null)	{ return; }
		resChip_ = resSeasonChips_[season];
	}
	
	public void OpenFloor(int floor)
	{
		map_.OpenFloor(floor);
	}
	
	/// <summary> id の位置に並べ直した表 (kind 0 ChipModel, 1 EventData)。空いた id は null </summary>
	public BaseData[] AdjustDataList(BaseData[] list, int kind)
	{
		var n = 0;
		// Length is the largest id plus one. Example: ids 0, 2 and 5 give an array of 6 with slots
		// 1, 3 and 4 left null. An empty list gives length 0, and when an id repeats the later
		// entry wins.
		foreach (var data in list)	{ n = System.Math.Max(n, data.id_ + 1); }
		// The array is typed, so every element must be a ChipModel when kind is 0 and an EventData
		// otherwise, or the store throws ArrayTypeMismatchException.
		BaseData[] result = (kind == 0) ? new ChipModel[n] : (BaseData[])new EventData[n];
		foreach (var data in list)	{ result[data.id_] = data; }
		return result;
	}
	
	/// <summary> from のチップが to のチップに与える相性 (無ければ null) </summary>
	public AffinityData SearchChipModelAffinity(int from, int to)
	{
		// affinityTable_[from] lists indexes into affinityData_ for entries that start at chip
		// from; the first whose target is to is returned.
		foreach (var id in affinityTable_[from])
		{
			if (affinityData_[id].chipModel2_ == to)	{ return affinityData_[id]; }
		}
		return null;
	}
	
	/// <summary>
	/// 車両と乗り場の相性: 地下鉄車両は地上 (checkFloor) / 地上路線 (checkRoute) で、
	/// 他の車両は地下 / 地下鉄路線で悪い
	/// </summary>
	public int GetGroundUnderAffinity(int carModelId, bool isMetroRoute, bool isUnderFloor, bool checkRoute, bool checkFloor)
	{
		var metro = carModels_[carModelId].type_ == CarModel.TYPE_METRO;
		// The floor check runs first, so when both checks are on, a floor mismatch decides the
		// result.
		if (checkFloor)
		{
			if (isUnderFloor && !metro)	{ return CarModel.AFFINITY_UNDER_BAD; }
			if (!isUnderFloor && metro)	{ return CarModel.AFFINITY_GROUND_BAD; }
		}
		if (checkRoute)
		{
			if (isMetroRoute && !metro)	{ return CarModel.AFFINITY_UNDER_BAD; }
			if (!isMetroRoute && metro)	{ return CarModel.AFFINITY_GROUND_BAD; }
		}
		return CarModel.AFFINITY_GOOD;
	}
	
	/// <summary> 乗り場 platformNo に置いた車両の相性 (乗り場が無ければ良い) </summary>
	public int GetGroundUnderAffinity(int carModelId, int platformNo)
	{
		var platform = map_ == null ? null : map_.GetPlatform(platformNo);
		// A missing map or platform, or a platform with no route (-1), counts as good.
		if (platform == null || platform.Route == -1)	{ return CarModel.AFFINITY_GOOD; }
		var route = routeData_[platform.Route];
		// Only the floor is checked here, and floors below the ground floor index count as
		// underground.
		return GetGroundUnderAffinity(carModelId, route.Check(RouteData.FLAG_METRO), platform.floor_ < map_.GetGroundFloorIndex(), false, true);
	}
	
	/// <summary> 路線と乗り場の相性: 地下鉄路線が地上に、地上の路線が地下にあると悪い </summary>
	public int GetGroundUnderAffinity(RouteData route)
	{
		var platform = map_.GetPlatformByRoute(route.id_);
		if (platform == null)	{ return CarModel.AFFINITY_GOOD; }
		var under = platform.floor_ < map_.GetGroundFloorIndex();
		var metro = route.Check(RouteData.FLAG_METRO);
		if (metro && !under)	{ return CarModel.AFFINITY_GROUND_BAD; }
		if (!metro && under)	{ return CarModel.AFFINITY_UNDER_BAD; }
		return CarModel.AFFINITY_GOOD;
	}
	
	//------------------------------------------------------------------
	// 高速モード (sysSave_.ints[23] 3 倍速で動かす, [24] 借りている)
	
	public bool IsRentalHighspeedMode()
	{
		return sysSave_.ints[24] == 1;
	}
	
	public bool IsHighspeedModeOpen()
	{
		if (IsRentalHighspeedMode())	{ return true; }
		var billing = MyBilling.GetInstance();
		return billing.IsPaid(billing.GetItem(BILLING_HIGHSPEED).GetProductId());
	}
	
	/// <summary> 次の起動まで高速モードを借りる </summary>
	public void RentHighspeedMode()
	{
		// Rental and the speed switch are set together and saved at once, so they survive until
		// ReturnHighspeedMode clears them.
		sysSave_.ints[24] = 1;
		sysSave_.ints[23] = 1;
		SaveSystem();
	}
	
	/// <summary> 借りた高速モードを返す (起動時) </summary>
	public void ReturnHighspeedMode()
	{
		sysSave_.ints[24] = 0;
		// [24] is cleared first, so IsHighspeedModeOpen reflects the purchase alone here, and a
		// bought mode keeps running.
		if (!IsHighspeedModeOpen())	{ sysSave_.ints[23] = 0; }
		SaveSystem();
	}
	
	//------------------------------------------------------------------
	// レビュー (sysSave_.ints[18] 0 でレビューした, [19] 0 でそのコインをもらった)
	
	public bool IsReviewed()
	{
		// The flags are inverted: 0 means done, and a new system save starts both at 1.
		return sysSave_.ints[18] == 0;
	}
	
	public bool HasReviewedCoinGotten()
	{
		return sysSave_.ints[19] == 0;
	}
}

}
