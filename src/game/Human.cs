/*
 * A passenger walking the station's chip grid, who only ever follows a queue of int[] commands in
 * scripts_. Control adds to that queue when it is empty: Plan queues the route and actions for the
 * current state, and once those are used up, NextStage picks the next state. Update runs the head
 * command each frame (move, wait, motion, visit, leave, remove) and returns false once the human
 * is removed. Routes come from a breadth-first search over passable chips through the four
 * neighbours and the map's floor links. Satisfaction is buffered, applied a step at a time, and
 * flushed on boarding, where the fare, sales and experience are settled.
 */
using System;
using System.Collections.Generic;
using java.util;
using kairo.unity.graph;
using ext.util;
using main;
using data;

namespace game {
/**
 * 駅を歩く人（乗客）
 * 入口 → 券売機 → 改札 → 施設 → ホーム → 列車に乗る
 * 列車を降りた人は ホーム → 改札 → 入口 から出ていく
 * Control が次にすることを決めてコマンド（scripts_）を積み、Update がコマンドを実行する
 */
public class Human {
	private static AppData apdat_ = AppData.GetInstance();
	/// <summary>
	/// Shared by all humans; each construction takes the next value as id_.
	/// </summary>
	private static int nextId_ = 0;

	// フラグ
	public const int BIT_VISITING = 4;	// 施設を利用中
	public const int BIT_HIDE = 8;	// 見えない（屋内の施設を利用中）
	// 16: 入口から来た（GameForm.AppearPassenger が立てる）
	public const int BIT_ALIGHTED = 64;	// 列車から降りた
	public const int BIT_PASS_THROUGH = 256;	// 券売機がなく通り抜けるだけ
	public const int BIT_SPECIAL = 512;	// ターゲット顧客か VIP（間引かれない）
	public const int BIT_DRAW_CUT = 32768;	// 表示を間引かれている

	// 状態（向かっている先）
	public const int ST_TICKET = 0;	// 券売機
	public const int ST_WICKET = 1;	// 改札（入る）
	public const int ST_FACILITY = 2;	// 施設
	public const int ST_PLATFORM = 3;	// ホーム
	public const int ST_WAIT_TRAIN = 4;	// ホームで列車を待つ
	public const int ST_EXIT_WICKET = 5;	// 改札（出る）
	public const int ST_EXIT = 6;	// 入口（出ていく）

	// コマンド
	public const int CMD_MOVE = 0;	// {CMD_MOVE, x, y, floor}
	public const int CMD_WAIT = 1;	// {CMD_WAIT, frames}
	public const int CMD_MOTION = 2;	// {CMD_MOTION, seb}（-1 で歩きに戻す）
	public const int CMD_VISIT = 3;	// {CMD_VISIT} 目的の建物を利用する
	public const int CMD_LEAVE = 4;	// {CMD_LEAVE} 建物の利用を終える
	public const int CMD_REMOVE = 5;	// {CMD_REMOVE} いなくなる

	private const float WALK_SPEED = 1.5f;
	private const int WAIT_TRAIN_MAX = 2400;	// 列車を待つ最大フレーム
	private const int SATISFACTION_STEP = 15;	// 満足度の加算表示の間隔
	private const int VISIT_SCRIPT_MAX = 16;
	private const int VISIT_RETRY_WAIT = 5;	// 券売機・改札が空くのを待つ間隔
	private const int VISIT_RETRY_MAX = 40;

	private Map map_;
	public int id_;
	public int characterIndex_;
	public int flag_;
	public int state_;
	public int platformNo_;

	public float x_;
	public float y_;
	public int floor_;
	public int dir_;
	public int drawX_;
	public int drawY_;
	public int depth_;
	public int seb_;
	public int frame_;
	public int overwriteSeb_;
	public int alpha_;
	public int color_;

	public ChipModel targetModel_;
	public int targetFloor_;
	public int targetXi_;
	public int targetYi_;
	private Building targetBuilding_;
	private int targetVisit_;
	private bool planned_;	// 今の行き先への道順を積んだか
	private Building visiting_;	// 利用中の建物
	private int visitRetry_;

	/// <summary>
	/// Command queue; Update executes only the first entry, and each entry starts with a CMD_ code.
	/// </summary>
	public Vector<int[]> scripts_;
	/// <summary>
	/// Pending satisfaction gains, applied one entry per SATISFACTION_STEP frames by
	/// UpdateSatisfaction, or all at once by Ride.
	/// </summary>
	public Vector<int> satisfactionAddBuffer_;
	public bool satisfied_;
	private int satisfaction_;
	/// <summary>
	/// Grows by one for each finished move command; once past the character's HP, walking costs
	/// satisfaction and no more facilities are chosen.
	/// </summary>
	public int hpCost_;
	/// <summary>
	/// Starts at the character's money and drops by each facility charge; facilities that cost more
	/// than this are not chosen.
	/// </summary>
	private long money_;
	private int waitFrame_;
	private int satisfactionFrame_;
	private int animFrame_;
	private int moveFromFloor_;	// 階を移動中の元の階（移動中でなければ -1）
	/// <summary>
	/// Distance to the target when a floor-changing move began, used by GetHeight to place the
	/// human partway between floors.
	/// </summary>
	private float moveTotal_;
	private bool removed_;

	public Human(Map map, int characterIndex) {
		map_ = map;
		id_ = nextId_++;
		characterIndex_ = characterIndex;
		flag_ = 0;
		state_ = ST_TICKET;
		platformNo_ = -1;
		dir_ = 0;
		seb_ = 0;
		overwriteSeb_ = -1;
		alpha_ = 255;
		color_ = -1;
		targetModel_ = null;
		targetFloor_ = -1;
		scripts_ = new Vector<int[]>();
		satisfactionAddBuffer_ = new Vector<int>();
		moveFromFloor_ = -1;
		money_ = GetCharacter().GetMoney();
		if (apdat_.IsTargetCustomer(characterIndex) || IsVip()) {
			BitOn(BIT_SPECIAL);
		}
		// 表示の間引き（AppData.ChangeHumanDrawCut と同じ割合）
		int lv = apdat_.sysSave_.ints[33];
		// Lib.Hits gets 100, 50 or 30 for levels 0, 1 and above; a miss marks the human as cut
		// from drawing.
		if (!Lib.Hits(lv == 0 ? 100 : (lv == 1 ? 50 : 30))) {
			BitOn(BIT_DRAW_CUT);
		}
	}

	public Character GetCharacter() {
		return apdat_.characters_[characterIndex_];
	}

	public bool Check(int bit) {
		return (flag_ & bit) != 0;
	}

	public void BitOn(int bit) {
		flag_ |= bit;
	}

	public void BitOff(int bit) {
		flag_ &= ~bit;
	}

	/** VIP（第4の世代「贵宾」のキャラクター） */
	public bool IsVip() {
		return !removed_ && GetCharacter().generation_ == 3;
	}

	/** ホームへ向かっているか、ホームで列車を待っているか */
	public bool IsWaitingTrain() {
		return !removed_ && (state_ == ST_PLATFORM || state_ == ST_WAIT_TRAIN);
	}

	/** 画面に見えているか（タッチの対象） */
	public bool Visible() {
		if (removed_ || Check(BIT_HIDE)) {
			return false;
		}
		// Humans cut from drawing still count as visible when special.
		if (Check(BIT_DRAW_CUT) && !Check(BIT_SPECIAL)) {
			return false;
		}
		bool[] visibleFloor = apdat_.frmGame_.visibleFloor_;
		// Floors outside the visibility array count as not visible.
		return floor_ >= 0 && floor_ < visibleFloor.Length && visibleFloor[floor_];
	}

	public void SetPosition(float x, float y, int dir) {
		x_ = x;
		y_ = y;
		dir_ = dir;
		// Walking sprites are indexed by direction; Update uses 4 + dir_ for the standing pose.
		seb_ = dir;
	}

	/**
	 * 行き先を決める（道順は次の Control で探す）
	 * @param	floor, xi, yi	行き先のマス
	 * @param	visitIndex	利用する位置の番号
	 */
	public void SetTarget(Map map, int floor, int xi, int yi, int visitIndex) {
		map_ = map;
		targetFloor_ = floor;
		targetXi_ = xi;
		targetYi_ = yi;
		targetVisit_ = visitIndex;
		MapChip chip = map.GetMapChipAt(floor, xi, yi);
		targetBuilding_ = (chip != null) ? chip.building_ : null;
		// Without a building on the chip, the target model falls back to the chip's own model.
		targetModel_ = (targetBuilding_ != null) ? targetBuilding_.model_ : ((chip != null) ? chip.GetModel() : null);
		// The next Control will call Plan again and search a route to this new target.
		planned_ = false;
	}

	public void AddCommandRemove() {
		scripts_.Add(new int[] { CMD_REMOVE });
	}

	/**
	 * 指定位置まで歩く（道があれば道順に、なければまっすぐ）
	 * @param	pos	位置（ドット）
	 */
	public void AddCommandMoveRoute(int[] pos) {
		MapChip goal = map_.GetMapChip(floor_, pos[0], pos[1]);
		// Unreachable or off-map positions get one straight move; a found route ends at the goal
		// chip's centre, not exactly at pos.
		Vector<MapChip> path = (goal == null) ? null : SearchPath(delegate(MapChip c) { return c == goal; }, false);
		if (path == null) {
			scripts_.Add(new int[] { CMD_MOVE, pos[0], pos[1], floor_ });
			return;
		}
		AddMoves(path);
	}

	/** 列車を降りてホームに出る（今年の下車数を数える） */
	public void GetOff(Train train, MapChip chip) {
		int[] center = chip.GetCenter();
		floor_ = chip.floor_;
		SetPosition(center[0], center[1], 0);
		platformNo_ = train.platformNo_;
		BitOn(BIT_ALIGHTED);
		GetCharacter().getDownNumYearly_++;
		// The next Control plans a route to the wicket, and later to an exit.
		ChangeState(ST_EXIT_WICKET);
	}

	/** 向かっている先（ターゲット顧客の表示に使う） 0:券売機 1:改札 2:施設 3:ホーム 4:出口 */
	public int GetDestState() {
		switch (state_) {
		case ST_TICKET:
			return 0;
		case ST_WICKET:
			return 1;
		case ST_FACILITY:
			return 2;
		case ST_PLATFORM:
		case ST_WAIT_TRAIN:
			return 3;
		default:
			return 4;
		}
	}

	/** 満足度（満足基準に対する割合 %） */
	public int GetSatisfactionRate() {
		// The border is at least 1 to avoid a division by zero; e.g. satisfaction 30 with border
		// 40 gives 75, and anything above the border gives 100.
		int border = AppData.ClampMin(GetCharacter().GetSatisfactionToExp(), 1);
		return AppData.Clamp(satisfaction_ * 100 / border, 0, 100);
	}

	private void AddSatisfaction(int value) {
		satisfactionAddBuffer_.Add(value);
	}

	/** 階の高さ（階を移動中はその途中） */
	public int GetHeight() {
		int height = Map.GetFloorHeight(floor_);
		if (moveFromFloor_ == -1 || scripts_.IsEmpty() || moveTotal_ <= 0) {
			return height;
		}
		int[] cmd = scripts_.FirstElement();
		float dx = cmd[1] - x_;
		float dy = cmd[2] - y_;
		float rest = (float)Math.Sqrt(dx * dx + dy * dy);
		int toHeight = Map.GetFloorHeight(cmd[3]);
		// Example: from height 0 to 60 with moveTotal_ 40 and 10 dots left, the result is 0 + 60 *
		// 0.75 = 45.
		return height + (int)((toHeight - height) * (1f - rest / moveTotal_));
	}

	/** 描画前の奥行き */
	public void UpdatePaintInfo(int offX, int offY) {
		MapChip chip = map_.GetMapChip(floor_, x_, y_);
		if (chip != null) {
			// The offset puts the human after its chip in the z-sort.
			depth_ = chip.depth_ + 3;
		}
	}

	//==============================================================
	// 行動を決める
	//==============================================================
	public void Control() {
		// Pass-through humans make no decisions; they only run commands already queued.
		if (removed_ || Check(BIT_PASS_THROUGH)) {
			return;
		}
		// Waiting on the platform is checked every frame, whatever is queued.
		if (state_ == ST_WAIT_TRAIN) {
			ControlWaitTrain();
			return;
		}
		if (!scripts_.IsEmpty()) {
			return;
		}
		// If Plan queues nothing, planned_ stays true, so the next call goes straight to
		// NextStage; an unreachable ticket machine or facility is skipped that way.
		if (!planned_) {
			Plan();
		}
		else {
			NextStage();
		}
	}

	private void ChangeState(int state) {
		state_ = state;
		// Any state change makes the next Control plan afresh and restarts the train wait count.
		planned_ = false;
		waitFrame_ = 0;
	}

	/** 今の状態の行き先への道順と、着いてからの動作を積む */
	private void Plan() {
		planned_ = true;
		Vector<MapChip> path;
		switch (state_) {
		case ST_TICKET:
		case ST_FACILITY:
			if (targetBuilding_ == null) {
				return;
			}
			// Copied to a local so the search condition does not follow later changes to
			// targetBuilding_.
			Building building = targetBuilding_;
			path = SearchPath(delegate(MapChip c) { return IsNextTo(c, building); }, false);
			if (path == null) {
				return;
			}
			AddMoves(path);
			// The stand chip is where the human returns after the visit: the end of the route, or
			// the current chip if the human is already next to the building.
			AddVisit(building, path.IsEmpty() ? map_.GetMapChip(floor_, x_, y_) : path.LastElement());
			break;
		case ST_WICKET:
		case ST_EXIT_WICKET:
			path = SearchPath(delegate(MapChip c) { return IsWicket(c); }, false);
			if (path == null) {
				return;
			}
			AddMoves(path);
			MapChip wicket = path.IsEmpty() ? map_.GetMapChip(floor_, x_, y_) : path.LastElement();
			if (wicket != null && wicket.building_ != null) {
				targetBuilding_ = wicket.building_;
				targetModel_ = wicket.building_.model_;
				AddPassWicket(wicket, state_ == ST_WICKET);
			}
			break;
		case ST_PLATFORM:
			Platform platform = map_.GetPlatform(platformNo_);
			if (platform == null) {
				ChangeState(ST_EXIT_WICKET);
				return;
			}
			// A random reachable platform cell spreads waiting passengers out instead of piling
			// them on the nearest one.
			path = SearchPath(delegate(MapChip c) { return IsOnPlatform(c, platform); }, true);
			if (path == null) {
				ChangeState(ST_EXIT_WICKET);
				return;
			}
			AddMoves(path);
			break;
		case ST_EXIT:
			path = SearchPath(delegate(MapChip c) { return map_.humanAppearChips_.Contains(c); }, false);
			if (path != null) {
				AddMoves(path);
			}
			// Queued even without a route, so a human that cannot reach an exit vanishes where it
			// stands.
			AddCommandRemove();
			break;
		}
	}

	/** 今の行き先での用事が終わったので次の行き先を決める */
	private void NextStage() {
		switch (state_) {
		case ST_TICKET:
			// ST_WAIT_TRAIN has no case here because Control hands that state to ControlWaitTrain.
			ChangeState(ST_WICKET);
			break;
		case ST_WICKET:
		case ST_FACILITY:
			if (!SelectFacility()) {
				ChangeState(ST_PLATFORM);
			}
			break;
		case ST_PLATFORM:
			ChangeState(ST_WAIT_TRAIN);
			break;
		case ST_EXIT_WICKET:
			ChangeState(ST_EXIT);
			break;
		case ST_EXIT:
			AddCommandRemove();
			break;
		}
	}

	/**
	 * 次に寄る施設を選ぶ（体力とお金が残っていれば半分の確率で寄る）
	 * @return	寄る施設があるか
	 */
	private bool SelectFacility() {
		// HP spent or a failed 50% draw sends the human on to the platform.
		if (hpCost_ >= GetCharacter().GetHp() || !Lib.Hits(50)) {
			return false;
		}
		Vector<Building> candidates = new Vector<Building>();
		foreach (Building building in map_.facilities_) {
			// The building just left is excluded, so the same facility is not picked twice in a
			// row.
			if (building == targetBuilding_ || building.mapchip_ == null) {
				continue;
			}
			// 券売機・改札は施設として寄らない。業者の決まらない店・工事中も寄らない
			if (building.model_.type_ != ChipModel.TYPE_FACILITY || building.IsWanted() || building.IsConstructing()) {
				continue;
			}
			if (!building.model_.Check(ChipModel.FLAG_VISIT) || building.GetCharge() > money_) {
				continue;
			}
			// 促銷海報（種類 3 のアイテム）を貼った施設は (1 + value_) 倍寄られやすい
			ItemData item = building.GetAttachedItem();
			// Example: an item value of 2 adds the facility three times, making it three times as
			// likely as an unmarked one.
			int weight = (item != null && item.type_ == 3) ? 1 + item.value_ : 1;
			for (int i = 0; i < weight; ++i) {
				candidates.Add(building);
			}
		}
		if (candidates.IsEmpty()) {
			return false;
		}
		Building target = candidates.ElementAt(Lib.Random(candidates.Size()));
		MapChip chip = target.mapchip_;
		// The current visitor count becomes the visit index, so visitors in a row take different
		// visit points through the modulo in AddVisit.
		SetTarget(map_, chip.floor_, chip.xi_, chip.yi_, target.CountVisitingHumans());
		ChangeState(ST_FACILITY);
		return true;
	}

	/** ホームで列車を待ち、停車した列車に乗る */
	private void ControlWaitTrain() {
		Platform platform = map_.GetPlatform(platformNo_);
		// waitFrame_ only counts while the platform exists and has a route; after WAIT_TRAIN_MAX
		// frames the passenger gives up. Leftover moves are dropped so the new plan starts clean.
		if (platform == null || platform.Route == -1 || ++waitFrame_ > WAIT_TRAIN_MAX) {
			// 乗れないので出ていく
			scripts_.RemoveAllElements();
			ChangeState(ST_EXIT_WICKET);
			return;
		}
		Train train = TrainManager.GetInstance().SearchTrainStoppingAt(platformNo_);
		if (train == null) {
			return;
		}
		Car car = train.Board(this);
		if (car == null) {
			// A full train is retried on the next frame.
			return;	// 満員
		}
		Ride(car, apdat_.routeData_[platform.Route]);
	}

	/** 列車に乗る: 乗り心地の満足度を足し、運賃を払う。満足していれば経験値 */
	private void Ride(Car car, RouteData route) {
		Character chara = GetCharacter();
		int affinity = apdat_.GetGroundUnderAffinity(car.modelId_, platformNo_);
		int[][] affinities = car.GetModel().GetCustomerAffinity(affinity);
		// Table entries outside the character's generation or gender are ignored, so no ride bonus
		// is added.
		if (chara.generation_ < affinities.Length && chara.gender_ < affinities[chara.generation_].Length) {
			satisfaction_ += affinities[chara.generation_][chara.gender_];
		}
		// Buffered gains are flushed here because the human leaves on this frame.
		foreach (int value in satisfactionAddBuffer_) {
			satisfaction_ += value;
		}
		satisfactionAddBuffer_.RemoveAllElements();
		satisfaction_ = AppData.ClampMin(satisfaction_, 0);
		satisfied_ = satisfaction_ >= chara.GetSatisfactionToExp();
		apdat_.save_.ints[28] += GetSatisfactionRate();	// 今年の合計満足
		// The fare is taken between the route's minimum and maximum fare, using the satisfaction
		// rate on a 0-100 scale.
		int fare = Graph.Easing(route.GetFareMin(), route.GetFareMax(), 100, GetSatisfactionRate(), 0);
		apdat_.AddSales(fare, BalanceRecordType.Car);
		if (satisfied_ && chara.type_ == Character.TYPE_CUSTOMER) {
			chara.exp_++;
			if (chara.exp_ >= chara.GetLevelExp()) {
				chara.LevelUp(true, true);
			}
		}
		// Removal takes the human off the map; the next Update returns false.
		Remove();
	}

	//==============================================================
	// 道を探す（床のマス目を上下左右と階段・エレベーターでたどる）
	//==============================================================
	/**
	 * 今いるマスから条件に合うマスまでの道順
	 * @param	goal	行き先の条件（通れるマスについて調べる）
	 * @param	randomGoal	たどり着ける行き先の中から無作為に選ぶ（false なら一番近い行き先）
	 * @return	今いるマスの次から行き先までのマス（たどり着けなければ null）
	 */
	private Vector<MapChip> SearchPath(Func<MapChip, bool> goal, bool randomGoal) {
		MapChip start = map_.GetMapChip(floor_, x_, y_);
		if (start == null) {
			return null;
		}
		Dictionary<MapChip, MapChip> parents = new Dictionary<MapChip, MapChip>();
		Queue<MapChip> queue = new Queue<MapChip>();
		Vector<MapChip> goals = new Vector<MapChip>();
		parents[start] = null;
		queue.Enqueue(start);
		while (queue.Count > 0) {
			MapChip chip = queue.Dequeue();
			// The start chip may be a goal even when it is not passable, so a human standing on a
			// building chip can already count as arrived.
			if ((chip == start || chip.IsPassable()) && goal(chip)) {
				goals.Add(chip);
				// In a breadth-first search the first goal found is the nearest in steps, so the
				// search can stop there.
				if (!randomGoal) {
					break;
				}
			}
			if (chip != start && !chip.IsPassable()) {
				continue;
			}
			for (int dir = 0; dir < 4; ++dir) {
				Visit(parents, queue, chip, map_.GetNeighborChip(chip, dir));
			}
			foreach (MapChip link in map_.GetFloorLinks(chip)) {
				Visit(parents, queue, chip, link);
			}
		}
		if (goals.IsEmpty()) {
			return null;
		}
		MapChip end = randomGoal ? goals.ElementAt(Lib.Random(goals.Size())) : goals.FirstElement();
		Vector<MapChip> path = new Vector<MapChip>();
		// Follows the parent links back to the start; when the start itself is the goal, the route
		// is empty.
		for (MapChip c = end; c != start; c = parents[c]) {
			path.InsertElementAt(c, 0);
		}
		return path;
	}

	private static void Visit(Dictionary<MapChip, MapChip> parents, Queue<MapChip> queue, MapChip from, MapChip to) {
		// parents doubles as the visited set, so each chip is queued at most once.
		if (to == null || parents.ContainsKey(to) || !to.IsPassable()) {
			return;
		}
		parents[to] = from;
		queue.Enqueue(to);
	}

	/** 建物のマスか、その上下左右のマスか */
	private bool IsNextTo(MapChip chip, Building building) {
		if (chip.building_ == building) {
			return true;
		}
		for (int dir = 0; dir < 4; ++dir) {
			MapChip next = map_.GetNeighborChip(chip, dir);
			if (next != null && next.building_ == building) {
				return true;
			}
		}
		return false;
	}

	private static bool IsWicket(MapChip chip) {
		return chip.building_ != null && chip.building_.model_.type_ == ChipModel.TYPE_WICKET;
	}

	private static bool IsOnPlatform(MapChip chip, Platform platform) {
		return chip.floor_ == platform.floor_ && platform.RectLeftUpBase.Contains(chip.xi_, chip.yi_);
	}

	/** 道順どおりに歩くコマンドを積む */
	private void AddMoves(Vector<MapChip> path) {
		foreach (MapChip chip in path) {
			int[] center = chip.GetCenter();
			scripts_.Add(new int[] { CMD_MOVE, center[0], center[1], chip.floor_ });
		}
	}

	/** 利用位置・通過点のあるフレーム（なければ -1） */
	private static int ClampFrame(ChipModel model, int frame) {
		int frames = model.nodePoint_.Length;
		if (frames == 0) {
			return -1;
		}
		// The length of nodePoint_ serves as the model's frame count; the chip frame is clamped
		// into it.
		return AppData.Clamp(frame, 0, frames - 1);
	}

	/** 建物の利用位置（ドット） */
	private static int[] GetPointPos(MapChip chip, int[] point) {
		int[] center = chip.GetCenter();
		// The point is taken from the chip centre, minus fixed offsets.
		return new int[] { center[0] + point[0] - 30, center[1] + point[1] - 15 };
	}

	/**
	 * 施設・券売機を利用する動作を積む
	 * @param	building	建物
	 * @param	stand	建物の横の立っているマス
	 */
	private void AddVisit(Building building, MapChip stand) {
		ChipModel model = building.model_;
		MapChip chip = building.mapchip_;
		int frame = ClampFrame(model, chip.GetFrame());
		int dir = dir_;
		// Order matters: VISIT, move to the point, motions, back to walking, move back to the
		// stand, then LEAVE. SkipVisit relies on LEAVE being last.
		scripts_.Add(new int[] { CMD_VISIT });
		if (frame != -1) {
			// Example: with 3 visit points and a visit index of 4, point 1 is used. The Max with 1
			// avoids a modulo by zero.
			int index = targetVisit_ % Math.Max(model.GetVisitPointNum(frame), 1);
			int[] pos = GetPointPos(chip, model.GetVisitPoint(index, frame));
			dir = model.GetVisitPointDir(index, frame);
			scripts_.Add(new int[] { CMD_MOVE, pos[0], pos[1], chip.floor_ });
		}
		int defaultAction = (model.type_ == ChipModel.TYPE_TICKET_MACHINE) ? ChipModel.VISIT_ACTION_BUY_TICKET : (model.category_ == ChipModel.CATEGORY_SHOP ? ChipModel.VISIT_ACTION_BUY : ChipModel.VISIT_ACTION_SIT);
		AddVisitScript(model, dir, defaultAction);
		scripts_.Add(new int[] { CMD_MOTION, -1 });
		if (stand != null) {
			int[] center = stand.GetCenter();
			scripts_.Add(new int[] { CMD_MOVE, center[0], center[1], stand.floor_ });
		}
		scripts_.Add(new int[] { CMD_LEAVE });
	}

	/** 改札を通る動作を積む（入るときは通過点を順に、出るときは逆順に） */
	private void AddPassWicket(MapChip chip, bool enter) {
		ChipModel model = chip.building_.model_;
		int frame = ClampFrame(model, chip.GetFrame());
		scripts_.Add(new int[] { CMD_VISIT });
		int points = (frame != -1) ? model.GetNodePointNum(frame) : 0;
		for (int i = 0; i < points; ++i) {
			// Exiting walks the same points backwards.
			int[] point = model.GetNodePoint(enter ? i : points - 1 - i, frame);
			if (point == null) {
				continue;
			}
			int[] pos = GetPointPos(chip, point);
			scripts_.Add(new int[] { CMD_MOVE, pos[0], pos[1], chip.floor_ });
			// The wicket action comes after the middle point; with 4 points it follows the move to
			// the third one.
			if (i == points / 2) {
				AddWicketAction(model, enter);
			}
		}
		// Without points the human does the action where it stands.
		if (points == 0) {
			AddWicketAction(model, enter);
		}
		scripts_.Add(new int[] { CMD_MOTION, -1 });
		scripts_.Add(new int[] { CMD_LEAVE });
	}

	private void AddWicketAction(ChipModel model, bool enter) {
		scripts_.Add(new int[] { CMD_MOTION, ChipModel.GetVisitMotionSeb(enter ? ChipModel.VISIT_ACTION_WICKET_ENTER : ChipModel.VISIT_ACTION_WICKET_EXIT, dir_) });
		scripts_.Add(new int[] { CMD_WAIT, model.GetStayWait() });
	}

	/**
	 * 建物の利用スクリプト（ChipModel.visitMotion_）をコマンドにする
	 * 行: {VISIT_SCR_BALLOON, n} {VISIT_SCR_ACTION, 動作} {VISIT_SCR_STAY} {VISIT_SCR_WAIT, フレーム} {VISIT_SCR_END} {VISIT_SCR_GOTO, 行}
	 */
	private void AddVisitScript(ChipModel model, int dir, int defaultAction) {
		int[][] script = model.visitMotion_;
		if (script == null || script.Length == 0) {
			scripts_.Add(new int[] { CMD_MOTION, ChipModel.GetVisitMotionSeb(defaultAction, dir) });
			scripts_.Add(new int[] { CMD_WAIT, model.GetStayWait() });
			return;
		}
		int line = 0;
		// Counting rows up to VISIT_SCRIPT_MAX ends GOTO loops; empty rows and rows with other
		// codes still count.
		for (int n = 0; n < VISIT_SCRIPT_MAX && line < script.Length; ++n) {
			int[] row = script[line++];
			if (row == null || row.Length == 0) {
				continue;
			}
			switch (row[0]) {
			case ChipModel.VISIT_SCR_ACTION:
				scripts_.Add(new int[] { CMD_MOTION, ChipModel.GetVisitMotionSeb(row.Length > 1 ? row[1] : defaultAction, dir) });
				break;
			case ChipModel.VISIT_SCR_STAY:
				scripts_.Add(new int[] { CMD_WAIT, model.GetStayWait() });
				break;
			case ChipModel.VISIT_SCR_WAIT:
				scripts_.Add(new int[] { CMD_WAIT, row.Length > 1 ? row[1] : 0 });
				break;
			case ChipModel.VISIT_SCR_END:
				return;
			case ChipModel.VISIT_SCR_GOTO:
				// A GOTO without a target ends the script.
				line = (row.Length > 1) ? row[1] : script.Length;
				break;
			}
		}
	}

	//==============================================================
	// コマンドの実行
	//==============================================================
	/**
	 * 更新
	 * @return	まだいるか（false で取り除く）
	 */
	public bool Update() {
		if (removed_) {
			return false;
		}
		UpdateSatisfaction();
		if (!scripts_.IsEmpty()) {
			int[] cmd = scripts_.FirstElement();
			switch (cmd[0]) {
			case CMD_MOVE:
				if (UpdateMove(cmd)) {
					scripts_.RemoveElementAt(0);
				}
				break;
			case CMD_WAIT:
				seb_ = 4 + dir_;
				// Counts down inside the queued array; a wait of 0 or less still takes one frame.
				if (--cmd[1] <= 0) {
					scripts_.RemoveElementAt(0);
				}
				break;
			case CMD_MOTION:
				overwriteSeb_ = cmd[1];
				scripts_.RemoveElementAt(0);
				break;
			case CMD_VISIT:
				// Removed before StartVisit, which may put retry commands at the front or drop
				// commands up to LEAVE.
				scripts_.RemoveElementAt(0);
				StartVisit();
				break;
			case CMD_LEAVE:
				scripts_.RemoveElementAt(0);
				EndVisit();
				break;
			case CMD_REMOVE:
				Remove();
				// Returns at once, without animating.
				return false;
			}
		}
		else {
			seb_ = 4 + dir_;	// 立ち止まっている
		}
		UpdateAnimation();
		return true;
	}

	/**
	 * 歩く
	 * @return	着いたか
	 */
	private bool UpdateMove(int[] cmd) {
		float dx = cmd[1] - x_;
		float dy = cmd[2] - y_;
		float dist = (float)Math.Sqrt(dx * dx + dy * dy);
		// The start of a floor change is recorded only once, on its first frame.
		if (cmd[3] != floor_ && moveFromFloor_ == -1) {
			moveFromFloor_ = floor_;
			moveTotal_ = dist;
		}
		float speed = WALK_SPEED;
		MapChip chip = map_.GetMapChip(floor_, x_, y_);
		if (chip != null) {
			int rate = chip.GetModel().GetSpeedRate();
			if (rate > 0) {
				// The rate is a percentage of the chip under the human, e.g. 150 gives 2.25 dots
				// per frame.
				speed = speed * rate / 100;
			}
		}
		if (dist > 0) {
			SetDir(dx, dy);
		}
		seb_ = dir_;
		// Snaps to the target within one step, so the human never overshoots; the floor changes
		// only on arrival.
		if (dist <= speed) {
			x_ = cmd[1];
			y_ = cmd[2];
			floor_ = cmd[3];
			moveFromFloor_ = -1;
			Walked();
			return true;
		}
		x_ += dx * speed / dist;
		y_ += dy * speed / dist;
		return false;
	}

	/** マスを１つ歩いた: 体力を使い、使い切っていると満足度が下がる */
	private void Walked() {
		hpCost_++;
		if (hpCost_ > GetCharacter().GetHp() && satisfaction_ > 0) {
			satisfaction_--;
		}
	}

	/** 歩く向き（ドットの向きから、マス目の上下左右で一番近い向き） */
	private void SetDir(float dx, float dy) {
		int[] c0 = map_.GetCellCenter(0, 0);
		int[] cx = map_.GetCellCenter(1, 0);
		int[] cy = map_.GetCellCenter(0, 1);
		float ax = cx[0] - c0[0], ay = cx[1] - c0[1];
		float bx = cy[0] - c0[0], by = cy[1] - c0[1];
		float det = ax * by - ay * bx;
		if (det == 0) {
			return;
		}
		// Expresses the dot vector in cell axes by inverting the 2x2 axis matrix. If cell axes
		// were (2,1) and (-2,1), a move of (4,2) gives dxi 2 and dyi 0, so the move counts as +x.
		float dxi = (dx * by - dy * bx) / det;
		float dyi = (ax * dy - ay * dx) / det;
		int sxi = 0, syi = 0;
		// The larger cell component wins, and a tie goes to x; if no DIRECT entry matches, dir_
		// stays as it was.
		if (Math.Abs(dxi) >= Math.Abs(dyi)) {
			sxi = Math.Sign(dxi);
		}
		else {
			syi = Math.Sign(dyi);
		}
		for (int i = 0; i < Map.DIRECT.Length; ++i) {
			if (Map.DIRECT[i][0] == sxi && Map.DIRECT[i][1] == syi) {
				dir_ = i;
				return;
			}
		}
	}

	private void UpdateAnimation() {
		int seb = (overwriteSeb_ != -1) ? overwriteSeb_ : seb_;
		int max = apdat_.resBody_.seb[seb].GetMaxFrame();
		// The frame advances every 4 updates and wraps at the sprite's length. A switch to a
		// shorter sprite resets an out-of-range frame at once.
		if (++animFrame_ >= 4) {
			animFrame_ = 0;
			frame_ = (max > 0) ? (frame_ + 1) % max : 0;
		}
		else if (frame_ >= max) {
			frame_ = 0;
		}
	}

	/** 満足度の加算を少しずつ反映する */
	private void UpdateSatisfaction() {
		// The counter only runs while gains are pending, so the first gain lands SATISFACTION_STEP
		// frames after it was buffered.
		if (satisfactionAddBuffer_.IsEmpty() || ++satisfactionFrame_ % SATISFACTION_STEP != 0) {
			return;
		}
		satisfaction_ = AppData.ClampMin(satisfaction_ + satisfactionAddBuffer_.FirstElement(), 0);
		satisfactionAddBuffer_.RemoveElementAt(0);
		satisfied_ = satisfaction_ >= GetCharacter().GetSatisfactionToExp();
	}

	/** 目的の建物の利用を始める: 施設なら料金を払い、品質の分だけ満足する */
	private void StartVisit() {
		Building building = targetBuilding_;
		// The building has been removed or replaced on its chip, so the visit is skipped.
		if (building == null || building.mapchip_ == null || building.mapchip_.building_ != building) {
			SkipVisit();
			return;
		}
		bool isFacility = state_ == ST_FACILITY;
		if (!building.AddVisitor(this)) {	// 利用すると AddVisitor が ChipModel.Visit を呼ぶ
			if (isFacility) {
				SkipVisit();	// 満員・在庫切れ
				return;
			}
			// For a ticket machine or wicket in use, a wait and another VISIT are put in front
			// (inserted in reverse). After VISIT_RETRY_MAX tries the human goes on without being a
			// visitor.
			if (building.CountVisitingHumans() > 0 && ++visitRetry_ < VISIT_RETRY_MAX) {
				// 券売機・改札が空くのを待つ
				scripts_.InsertElementAt(new int[] { CMD_VISIT }, 0);
				scripts_.InsertElementAt(new int[] { CMD_WAIT, VISIT_RETRY_WAIT }, 0);
				return;
			}
		}
		else {
			visiting_ = building;
		}
		visitRetry_ = 0;
		// Entries are counted even when the wicket never took the human as a visitor.
		if (state_ == ST_WICKET) {
			// 改札を通って駅に入った客（今年の入場数、ミッション）
			Character chara = GetCharacter();
			chara.enterNumYearly_++;
			apdat_.save_.ints[26]++;	// 今月の駅利用
			MissionManager.GetInstance().AddValue(MissionData.TYPE_CUSTOMER_VISIT, chara.generation_ * 2 + chara.gender_, 1);
		}
		if (!isFacility) {
			return;
		}
		BitOn(BIT_VISITING);
		if (building.model_.Check(ChipModel.FLAG_INDOOR)) {
			BitOn(BIT_HIDE);
		}
		int charge = building.GetCharge();
		money_ -= charge;
		if (charge > 0) {
			apdat_.AddSales(charge);
		}
		int quality = building.GetQuality();
		// A matching attribute doubles the gain, e.g. 10 becomes 20.
		if (building.model_.attribute_ == GetCharacter().attribute_) {
			quality *= 2;
		}
		AddSatisfaction(quality);
	}

	/** 利用できなかったので利用の動作を飛ばす */
	private void SkipVisit() {
		// LEAVE stays at the head, so EndVisit still runs and the human skips the walk back to the
		// stand.
		while (!scripts_.IsEmpty() && scripts_.FirstElement()[0] != CMD_LEAVE) {
			scripts_.RemoveElementAt(0);
		}
	}

	private void EndVisit() {
		if (visiting_ != null) {
			visiting_.RemoveVisitor(this);
			visiting_ = null;
		}
		BitOff(BIT_VISITING);
		BitOff(BIT_HIDE);
		overwriteSeb_ = -1;
	}

	/** いなくなる（次の Update で取り除かれる） */
	private void Remove() {
		// EndVisit runs first so the building drops this human from its visitors.
		EndVisit();
		scripts_.RemoveAllElements();
		removed_ = true;
	}
}
}
