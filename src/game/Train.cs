/*
 * Moves one train of cars through a stop at a platform, one frame per Update call. Update drives
 * the states S_APPEAR, S_WAIT, S_OPEN, S_STOP, S_DEPART, S_LEAVE and S_GONE in that order.
 * ChangeState resets frame_, so each frame constant counts frames within the current state. The
 * head position x_, y_ is kept in map dots. After every update the cars are laid out behind the
 * head from their index and the dot step of one cell, in the direction runSign_. SetTargetChip
 * compares the target with the current position, so SetPosition has to come first. Reset sets
 * speed_ from the cars already added. While the train is stopped, UpdateAlight puts passengers on
 * the passable cell beside their car, and Board seats new ones.
 */
using System;
using java.io;
using java.util;
using kairo.unity.util;
using ext.util;
using main;

namespace game {
/**
 * 走っている列車
 * 登場 → ホームへ走る → 停車 → 扉を開ける → 乗り降り → 扉を閉める → 発車 → 退場
 */
public class Train {
	private static AppData apdat_ = AppData.GetInstance();

	public const int S_NONE = 0;	// 未登場
	public const int S_APPEAR = 1;	// ホームへ走っている
	public const int S_WAIT = 2;	// 停車して扉が開くのを待つ
	public const int S_OPEN = 3;	// 扉が開いていく
	public const int S_STOP = 4;	// 扉が開いて乗り降りしている
	public const int S_DEPART = 5;	// 扉が閉まっていく
	public const int S_LEAVE = 6;	// 発車して走り去る
	public const int S_GONE = 7;	// 走り去った

	public const int DIR_LEFT = 0;	// マス目の x が増える向きに走る
	public const int DIR_RIGHT = 1;	// マス目の x が減る向きに走る

	public const int WIDTH = 3;	// １両の長さ（マス）

	private const int WAIT_FRAME = 10;
	private const int DOOR_FRAME_NUM = 4;
	private const int DOOR_FRAME_STEP = 2;
	private const int STOP_FRAME = 80;
	private const int ALIGHT_INTERVAL = 3;
	private const int HUMANS_MAX = 2048;

	private Map map_;
	public int floor_;
	public int platformNo_;
	public int state_;
	public int dir_;
	public float x_;
	public float y_;
	public Vector<Car> cars_;
	public int doorFrame_;

	private int runSign_;	// マス目の x が増える向きに走るなら 1、減る向きなら -1
	private float targetX_;
	private float targetY_;
	private float speed_;	// 1フレームに進むドット数（車両の速度の平均）
	private float leaveDist_;	// 発車してから進んだ距離
	private int frame_;

	/** ロード用 */
	public Train(Map map) : this(map, -1, -1) {
	}

	/// <summary>
	/// The loading constructor passes floor and platform -1, and Deserialize fills them in later.
	/// </summary>
	public Train(Map map, int floor, int platformNo) {
		map_ = map;
		floor_ = floor;
		platformNo_ = platformNo;
		state_ = S_NONE;
		dir_ = DIR_LEFT;
		runSign_ = 1;
		cars_ = new Vector<Car>();
	}

	public void AddCar(Car car) {
		cars_.Add(car);
	}

	public void SetPosition(float x, float y, int dir) {
		x_ = x;
		y_ = y;
		dir_ = dir;
	}

	/** 停車位置（マス目） */
	public void SetTargetChip(int xi, int yi) {
		int[] center = map_.GetCellCenter(xi, yi);
		targetX_ = center[0];
		targetY_ = center[1];
		// 走る向きは登場位置から停車位置への向き（同じ位置なら dir_ から）
		int[] c0 = map_.GetCellCenter(0, 0);
		int[] c1 = map_.GetCellCenter(1, 0);
		// The dot product of the offset to the target with one cell's step along x picks the
		// direction. With a cell step of (16, 8) and a target 32 dots to the right, it is 512, so
		// runSign_ becomes 1.
		float dot = (targetX_ - x_) * (c1[0] - c0[0]) + (targetY_ - y_) * (c1[1] - c0[1]);
		if (dot > 0) {
			runSign_ = 1;
		}
		else if (dot < 0) {
			runSign_ = -1;
		}
		else {
			runSign_ = (dir_ == DIR_LEFT) ? 1 : -1;
		}
	}

	/** 階の高さ */
	public int GetHeight() {
		return Map.GetFloorHeight(floor_);
	}

	/** 登場し直す準備（速度と扉、車両の位置） */
	public void Reset() {
		frame_ = 0;
		doorFrame_ = 0;
		leaveDist_ = 0;
		int speed = 0;
		foreach (Car car in cars_) {
			speed += car.GetModel().GetSpeed(apdat_.GetGroundUnderAffinity(car.modelId_, platformNo_));
		}
		// The speed is the mean of the cars' speeds on this platform's ground, at least 1 dot per
		// frame even with no cars. Cars with speeds 3 and 4 give 3.5.
		speed_ = Math.Max(1f, cars_.Size() > 0 ? (float)speed / cars_.Size() : 0f);
		UpdateCarPositions();
	}

	/** 登場時の乗客（定員と、乗っている人、この駅で降りる人） */
	public void PrepareAppearance() {
		foreach (Car car in cars_) {
			car.UpdateCapacity(platformNo_);
			car.passengers_ = Lib.Random(car.capacity_ / 2 + 1);
			car.alightNum_ = Lib.Random(car.passengers_ + 1);
		}
	}

	public int CountPassengers() {
		int n = 0;
		foreach (Car car in cars_) {
			n += car.passengers_;
		}
		return n;
	}

	public int CountCapacity() {
		int n = 0;
		foreach (Car car in cars_) {
			n += car.capacity_;
		}
		return n;
	}

	/** 乗車率（%） */
	public int ComputePassengerRate() {
		int capacity = CountCapacity();
		// No cars, or zero total capacity, gives 0% instead of a division by zero.
		if (capacity <= 0) {
			return 0;
		}
		return CountPassengers() * 100 / capacity;
	}

	/**
	 * 乗客を乗せる（停車中のみ、空きのある車両のうち一番近い車両へ）
	 * @return	乗った車両（満員なら null）
	 */
	public Car Board(Human human) {
		if (state_ != S_STOP) {
			return null;
		}
		Car best = null;
		float bestD = float.MaxValue;
		foreach (Car car in cars_) {
			if (car.GetVacancy() <= 0) {
				continue;
			}
			// This is a city-block distance, and because of the strict < a tie keeps the earlier
			// car.
			float d = Math.Abs(car.x_ - human.x_) + Math.Abs(car.y_ - human.y_);
			if (d < bestD) {
				bestD = d;
				best = car;
			}
		}
		if (best != null) {
			best.passengers_++;
		}
		return best;
	}

	/**
	 * 更新
	 * @return	まだ走っているか（false で取り除く）
	 */
	public bool Update() {
		++frame_;
		switch (state_) {
		case S_APPEAR:
			UpdateAppear();
			break;
		case S_WAIT:
			if (frame_ >= WAIT_FRAME) {
				ChangeState(S_OPEN);
			}
			break;
		case S_OPEN:
			// The door moves one step every DOOR_FRAME_STEP frames, so it goes from 0 to 3 at
			// frames 2, 4 and 6 and then stops.
			if (frame_ % DOOR_FRAME_STEP == 0) {
				doorFrame_++;
			}
			if (doorFrame_ >= DOOR_FRAME_NUM - 1) {
				doorFrame_ = DOOR_FRAME_NUM - 1;
				ChangeState(S_STOP);
			}
			break;
		case S_STOP:
			bool alighting = UpdateAlight();
			// The train stays at least STOP_FRAME frames, and longer while any car still has
			// someone getting off.
			if (!alighting && frame_ >= STOP_FRAME) {
				ChangeState(S_DEPART);
			}
			break;
		case S_DEPART:
			if (frame_ % DOOR_FRAME_STEP == 0) {
				// The door closes the same way, from 3 to 0 in 6 frames.
				doorFrame_--;
			}
			if (doorFrame_ <= 0) {
				doorFrame_ = 0;
				ChangeState(S_LEAVE);
			}
			break;
		case S_LEAVE:
			UpdateLeave();
			break;
		}
		// The cars are laid out again after every state, including the final one.
		UpdateCarPositions();
		// False for S_GONE and for a train never set running (S_NONE).
		return state_ != S_GONE && state_ != S_NONE;
	}

	private void ChangeState(int state) {
		state_ = state;
		frame_ = 0;
	}

	private void UpdateAppear() {
		float dx = targetX_ - x_;
		float dy = targetY_ - y_;
		float dist = (float)Math.Sqrt(dx * dx + dy * dy);
		// ホームに近づくと減速する
		float v = Math.Min(speed_, Math.Max(1f, dist / 10f));
		// When this step would reach or pass the target, the train snaps onto it.
		if (dist <= v) {
			x_ = targetX_;
			y_ = targetY_;
			ChangeState(S_WAIT);
			// The manager is told after ChangeState, so it sees the train in S_WAIT.
			TrainManager.GetInstance().OnTrainStopped(this);
			return;
		}
		x_ += dx * v / dist;
		y_ += dy * v / dist;
	}

	private void UpdateLeave() {
		// 発車後は加速する
		float v = Math.Min(speed_, 1f + frame_ * 0.2f);
		float[] step = GetStep();
		float stepLen = (float)Math.Sqrt(step[0] * step[0] + step[1] * step[1]);
		x_ += step[0] / stepLen * v;
		y_ += step[1] / stepLen * v;
		leaveDist_ += v;
		// The limit in dots is the floor's width in cells plus one more car than the train has,
		// times WIDTH, times the length of one cell step.
		float leaveMax = (map_.GetWidthNum(floor_) + (cars_.Size() + 1) * WIDTH) * stepLen;
		if (leaveDist_ >= leaveMax) {
			ChangeState(S_GONE);
		}
	}

	/**
	 * 降りる人をホームに出す
	 * @return	まだ降りる人がいるか
	 */
	private bool UpdateAlight() {
		bool remains = false;
		foreach (Car car in cars_) {
			if (car.alightNum_ <= 0) {
				continue;
			}
			remains = true;
			// Between intervals, remains is already true, which holds the train at the stop.
			if (frame_ % ALIGHT_INTERVAL != 0) {
				continue;
			}
			car.alightNum_--;
			car.passengers_ = AppData.ClampMin(car.passengers_ - 1, 0);
			// Above HUMANS_MAX the passenger is still counted off, but no human appears on the
			// map.
			if (map_.allHumans_.Size() < HUMANS_MAX) {
				GetOff(car);
			}
		}
		return remains;
	}

	/** 車両の横のホームに降りた人を出す */
	private void GetOff(Car car) {
		MapChip chip = SearchGetOffChip(car);
		if (chip == null) {
			return;
		}
		Human human = apdat_.CreateHuman(map_);
		if (human != null) {
			human.GetOff(this, chip);
		}
	}

	/**
	 * 決まったキャラクターの人を降ろす（季節イベントの客）
	 * @param	characterIndex	キャラクター番号
	 */
	public void GetOffCharacter(int characterIndex) {
		if (cars_.IsEmpty()) {
			return;
		}
		// Seasonal customers leave from the side of a randomly chosen car.
		MapChip chip = SearchGetOffChip(cars_.ElementAt(Lib.Random(cars_.Size())));
		if (chip == null) {
			return;
		}
		// These humans are added directly and skip the HUMANS_MAX test used for normal passengers.
		Human human = new Human(map_, characterIndex);
		map_.allHumans_.Add(human);
		human.GetOff(this, chip);
	}

	/** 車両の横（線路の隣の列）の通れるマス */
	private MapChip SearchGetOffChip(Car car) {
		MapChip carChip = map_.GetMapChip(floor_, car.x_, car.y_);
		if (carChip == null) {
			return null;
		}
		// The row at yi - 1 is tried before yi + 1, and the first passable cell is used.
		for (int d = -1; d <= 1; d += 2) {
			MapChip chip = map_.GetMapChipAt(floor_, carChip.xi_, carChip.yi_ + d);
			if (chip != null && chip.IsPassable()) {
				return chip;
			}
		}
		return null;
	}

	/** 走る向きに１マス進んだときのドット数 */
	private float[] GetStep() {
		int[] c0 = map_.GetCellCenter(0, 0);
		int[] c1 = map_.GetCellCenter(1, 0);
		return new float[] { (c1[0] - c0[0]) * runSign_, (c1[1] - c0[1]) * runSign_ };
	}

	/** 先頭の後ろに車両を並べる */
	private void UpdateCarPositions() {
		float[] step = GetStep();
		foreach (Car car in cars_) {
			// Car index_ 0 sits at the head, and each later car sits WIDTH cells further back.
			car.x_ = x_ - step[0] * WIDTH * car.index_;
			car.y_ = y_ - step[1] * WIDTH * car.index_;
		}
	}

	/** 描画前に車両の奥行きを決める */
	public void UpdatePaintInfo(int offX, int offY, int frame) {
		UpdateCarPositions();
		foreach (Car car in cars_) {
			MapChip chip = map_.GetMapChip(floor_, car.x_, car.y_);
			// A car draws one level above the cell under it, or at depth 0 when it is off the map.
			car.depth_ = (chip != null) ? chip.depth_ + 1 : 0;
		}
	}

	public void Serialize(OutputStream stream) {
		StreamUtil.WriteInt(stream, floor_);
		StreamUtil.WriteInt(stream, platformNo_);
		StreamUtil.WriteInt(stream, state_);
		StreamUtil.WriteInt(stream, dir_);
		StreamUtil.WriteInt(stream, runSign_);
		// Positions and distances are saved as truncated ints. Speed is kept to two decimals: 3.5
		// is written as 350 and read back as 3.5.
		StreamUtil.WriteInt(stream, (int)x_);
		StreamUtil.WriteInt(stream, (int)y_);
		StreamUtil.WriteInt(stream, (int)targetX_);
		StreamUtil.WriteInt(stream, (int)targetY_);
		StreamUtil.WriteInt(stream, (int)(speed_ * 100));
		StreamUtil.WriteInt(stream, (int)leaveDist_);
		StreamUtil.WriteInt(stream, frame_);
		StreamUtil.WriteInt(stream, doorFrame_);
		StreamUtil.WriteInt(stream, cars_.Size());
		foreach (Car car in cars_) {
			car.Serialize(stream);
		}
	}

	public void Deserialize(InputStream stream) {
		floor_ = StreamUtil.ReadInt(stream);
		platformNo_ = StreamUtil.ReadInt(stream);
		state_ = StreamUtil.ReadInt(stream);
		dir_ = StreamUtil.ReadInt(stream);
		runSign_ = StreamUtil.ReadInt(stream);
		x_ = StreamUtil.ReadInt(stream);
		y_ = StreamUtil.ReadInt(stream);
		targetX_ = StreamUtil.ReadInt(stream);
		targetY_ = StreamUtil.ReadInt(stream);
		speed_ = StreamUtil.ReadInt(stream) / 100f;
		leaveDist_ = StreamUtil.ReadInt(stream);
		frame_ = StreamUtil.ReadInt(stream);
		doorFrame_ = StreamUtil.ReadInt(stream);
		int n = StreamUtil.ReadInt(stream);
		cars_ = new Vector<Car>();
		for (int i = 0; i < n; ++i) {
			// Each car is built with index i and the first car model, then reads its saved fields
			// from the stream.
			Car car = new Car(this, i, apdat_.carModels_[0]);
			car.Deserialize(stream);
			cars_.Add(car);
		}
		// The cars are placed behind the restored head position.
		UpdateCarPositions();
	}
}
}
