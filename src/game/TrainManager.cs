/*
 * Runs the trains on the first map: each frame it may spawn a train for every train-set slot,
 * advances the live trains, and drops those whose own update reports them finished. Spawning uses
 * a per-slot flag that is set when the frame counter hits a multiple of the set's interval. The
 * flag is held until the platform is free of active trains, and then a train is placed at the
 * map's appear chip and aimed at its platform. Drawing queues z-sorted sprites for cars, doors,
 * lights and an extra car sprite, and separate helpers draw passenger badges and debug text.
 * Train-set bookkeeping is passed on to TrainSetManager, and the frame counter, flags, train sets
 * and trains are saved and loaded in one fixed order.
 */
using System.Linq;
using kairo.unity.ui;
using kairo.unity.math;
using kairo.unity.io;
using kairo.unity.util;
using kairo.common;
using kairo.common.cfg;
using java.lang;
using java.util;
using java.io;
using ext.util;
using main;
using form;
using data;

namespace game {
public class TrainManager {
	private static TrainManager instance_ = new TrainManager();
	private static AppData apdat_ = AppData.GetInstance();
	private static TrainSetManager trainSetMan_ = TrainSetManager.GetInstance();
	/// <summary>
	/// Frame counter used for spawn timing; Update wraps it modulo int.MaxValue.
	/// </summary>
	private int frame_;
	private Vector<Train> trains_;
	/// <summary>
	/// One flag per train-set slot, set when that slot's spawn interval comes due and cleared when
	/// the slot next attempts a spawn.
	/// </summary>
	private bool[] isTiming_;

	private TrainManager() {
		Init();
	}
	
	public void Init() {
		frame_ = 0;
		trains_ = new Vector<Train>();
		isTiming_ = new bool[TrainSetManager.SLOT_NUM];
	}
	
	public static TrainManager GetInstance() {
		return instance_;
		}
	
	/**
		* 電車を登場させます
		* @param	index	列車セットインデックス
		*/
	private void AppearTrain(int index) {
		TrainSet trainSet = TrainSetManager.GetInstance().GetTrainSet(index);
		if (trainSet == null || trainSet.Length <= 0) {
			return;
		}
		Map map = apdat_.maps_[0];
		Platform platform = map.GetPlatform(trainSet.platformNo_);
		if (platform == null || platform.Route == -1) {
			return;
		}
		RouteData route = apdat_.routeData_[platform.Route];
		if (route == null) {
			return;
		}
		// Latches the due flag even while the platform is occupied, so a missed interval still
		// spawns as soon as the platform clears.
		if (frame_ % GetTrainAppearanceIntervalFrame(trainSet, route) == 0) {
			isTiming_[index] = true;
		}
		// A train on the same platform in any state other than S_NONE or S_GONE blocks the spawn.
		foreach (Train train in trains_) {
			if (train.platformNo_ == trainSet.platformNo_ && train.state_ != Train.S_NONE && train.state_ != Train.S_GONE) {
				return;
			}
		}
		if (!isTiming_[index]) {
			return;
		}
		else {
			// The flag is cleared before the chip and hour checks, so a spawn skipped by either
			// one waits for the next multiple of the interval.
			isTiming_[index] = false;
		}
		MapChip chip = map.SearchTrainAppearChip(platform);
		if (chip == null) {
			return;
		}
		// 時間外の場合登場させない処理
		if (apdat_.GetHour() < route.firstTrainHour_ || apdat_.GetHour() >= route.lastTrainHour_) {
			if (apdat_.map_.TotalCustomers() <= 0) {
				return;
			}
		}
		// CreateTrain also adds the train to trains_, so a later slot with the same platform sees
		// it as occupied in the same frame.
		Train newTrain = CreateTrain(trainSet);
		int[] center = chip.GetCenter();
		int dir = SelectTrainDir(platform.dir_);
		newTrain.SetPosition(center[0], center[1], dir);
		int targetX;
		// A left-moving train stops with its front at the platform's x, while a right-moving one
		// targets platform x minus length plus 1 plus Train.WIDTH.
		if (newTrain.dir_ == Train.DIR_LEFT) {
			targetX = platform.GetXi();
		}
		else {
			targetX = platform.GetXi() - platform.GetLength() + 1 + Train.WIDTH;
		}
		int targetY;
		// For DIR_DOWN platforms the target row is yi_ minus height_; for any other direction it
		// is the row just past yi_.
		if (platform.dir_ == Map.DIR_DOWN) {
			targetY = platform.yi_ - platform.height_;
		}
		else {
			targetY = platform.yi_ + 1;
		}
		newTrain.SetTargetChip(targetX, targetY);
		newTrain.state_ = Train.S_APPEAR;
		newTrain.Reset();
		newTrain.PrepareAppearance();
		SeasonEventManager.GetInstance().OnTrainAppeared(newTrain);
	}
	
	/// <summary>
	/// Platforms facing DIR_DOWN get right-moving trains; any other direction gets left-moving
	/// trains.
	/// </summary>
	private int SelectTrainDir(int platformDir) {
		if (platformDir == Map.DIR_DOWN) {
			return Train.DIR_RIGHT;
		}
		return Train.DIR_LEFT;
	}
	
	/**
		* 列車を作成する
		* @param	trainSet	列車編成
		* @return	列車
		*/
	private Train CreateTrain(TrainSet trainSet) {
		Map map = apdat_.maps_[0];
		Train train = new Train(map, trainSet.floor_, trainSet.platformNo_);
		for (int i = 0; i < trainSet.Length; ++i) {
			// Each car gets its index within the set and that slot's car model.
			Car car = new Car(train, i, trainSet[i]);
			train.AddCar(car);
		}
		trains_.Add(train);
		return train;
	}
	
	/**
		* 列車の登場までの間隔（フレーム）を列車編成から取得する
		* @param	trainSet	列車編成
		* @return	フレーム数
		*/
	public int GetTrainAppearanceIntervalFrame(TrainSet trainSet, RouteData route) {
		int intervalFrame = 0;
		for (int i = 0; i < trainSet.Length; ++i) {
			intervalFrame += trainSet[i].intervalFrame_;
		}
		if (route != null) {
			intervalFrame += route.intervalFrame_;
		}
		if (trainSetMan_.IsBonusTrainSet(trainSet)) {
			intervalFrame = intervalFrame * 70 / 100;
		}
		return intervalFrame;
	}
	
	/**
		* 電車を更新
		*/
	public void Update() {
		// Spawning runs before train updates, so a new train gets its first Update in the same
		// frame.
		for (int i = 0; i < TrainSetManager.SLOT_NUM; ++i) {
			AppearTrain(i);
		}
		for (int i = 0; i < trains_.Size(); ++i) {
			Train train = trains_.ElementAt(i);
			// A train whose Update returns false is removed, and i is stepped back so that the
			// next train is not skipped.
			if (!train.Update()) {
				trains_.RemoveElementAt(i);
				i--;
				continue;
			}
		}
		++frame_;
		frame_ %= int.MaxValue;
	}
	
	/**
		* 電車表示
		* @param	offX	オフセット位置
		* @param	offY	オフセット位置
		*/
	public void Draw(int offX, int offY) {
		for (int i = 0; i < trains_.Size(); ++i) {
			Train train = trains_.ElementAt(i);
			if (train == null || train.platformNo_ == -1 || train.floor_ == -1) {
				continue;
			}
			// Trains on hidden floors are neither drawn nor culled.
			if (!apdat_.frmGame_.visibleFloor_[train.floor_]) {
				continue;
			}
			train.UpdatePaintInfo(offX, offY, 0);
			int n = train.cars_.Size();
			foreach (Car car in train.cars_) {
				int x = (int)car.x_ + offX;
				int y = (int)car.y_ + offY - train.GetHeight();
				int depth = car.depth_;
				CarModel model = car.GetModel();
				Seb seb = apdat_.resTrain_.seb[model.seb_];
				int[] brect = apdat_.GetBRectSeb(seb, x, y, 1);
				// Cars whose sprite bounds miss the view rectangle are skipped before any z-sort
				// objects are queued.
				if (!KairoMath.CheckHitRect(brect[0], brect[1], brect[2], brect[3], 0, 0, GameForm.VIEW_W, GameForm.VIEW_H)) {
					continue;
				}
				
				Map map = apdat_.maps_[0];
				
				// 明かりの描画
				bool isLight = false;
				int lightAlpha = 0;
				int bgcolor = -1;
				int place = car.GetPlaceInTrainSet();
				// Lights and the time-of-day tint apply only at the normal load priority;
				// otherwise cars draw untinted and unlit.
				if (apdat_.GetPriority() == AppData.LOADLIMIT_NORMAL) {
					bgcolor = Lib.AddColor(apdat_.frmGame_.timeZoneColors_[GameForm.TIME_ZONE_COLOR_MAP], 50, 50, 30);
					
					// Underground floors always get full-strength lights and no tint; above
					// ground, lights come on only at night, with alpha lightAlpha_ plus 1000.
					if (map.IsUnderground(train.floor_)) {
						isLight = true;
						lightAlpha = 255;
						bgcolor = -1;
					}
					else if (apdat_.IsNight()) {
						isLight = true;
						lightAlpha = apdat_.frmGame_.lightAlpha_ + 1000;
					}
					// Models without a light image never draw lights, whatever the time or floor.
					if (model.imgLight_ == -1) {
						isLight = false;
					}
				}
				else {
					isLight = false;
				}

				// 列車
				apdat_.InsertZSortObject(car.modelId_, AppData.ST_TRAIN, depth, model.seb_, place, x, y, 0, 255, bgcolor);

				// 扉
				if (train.dir_ == Train.DIR_RIGHT) {
					if (train.state_ == Train.S_WAIT || train.state_ == Train.S_STOP || train.state_ == Train.S_DEPART) {
						apdat_.InsertZSortObject(car.modelId_, AppData.ST_TRAIN, depth + 1, 3 + place, train.doorFrame_, x, y, 0, 255, bgcolor);
						if (isLight) {
							apdat_.InsertZSortObject(car.modelId_ + 1000, AppData.ST_TRAIN, depth + 3, 12 + place, train.doorFrame_, x, y, 0, lightAlpha);
						}
					}
					else if (train.state_ == Train.S_OPEN) {
						apdat_.InsertZSortObject(car.modelId_, AppData.ST_TRAIN, depth + 1, 6 + place, train.doorFrame_, x, y, 0, 255, bgcolor);
						if (isLight) {
							apdat_.InsertZSortObject(car.modelId_ + 1000, AppData.ST_TRAIN, depth + 3, 15 + place, train.doorFrame_, x, y, 0, lightAlpha);
						}
					}
					else {
						if (isLight) {
							apdat_.InsertZSortObject(car.modelId_ + 1000, AppData.ST_TRAIN, depth + 3, 11, place, x, y, 0, lightAlpha);
						}
					}
				}
				else {
					if (isLight) {
						apdat_.InsertZSortObject(car.modelId_ + 1000, AppData.ST_TRAIN, depth + 3, 11, place, x, y, 0, lightAlpha);
					}
				}

				// The extra sprite goes on a single-car train, or on inner cars whose index mod 3
				// is 1. With 7 cars, indexes 1 and 4 qualify and use frames 0 and 1, from (index /
				// 3) mod 3.
				if (n == 1 || (car.index_ > 0 && car.index_ < n - 1 && (car.index_ % 3) == 1)) {
				  apdat_.InsertZSortObject(car.modelId_, AppData.ST_TRAIN, depth + 2, 9, (car.index_ / 3) % 3, x, y, 1, 255, bgcolor);
				}
			}
			}
		}
		
		/**
		 * デバッグ表示
		 * @param	g	Graphicsクラス
		 */
		public void DrawDebugInfo(kairo.unity.ui.Graphics g) {
			// Only drawn when Config.DEBUG is set, one line per train, 10 pixels apart from y =
			// 40.
			if (!Config.DEBUG) {
				return;
			}
			g.PushFont(kairo.unity.ui.Font.TYPE_SMALL);
			for (int i = 0; i < trains_.Size(); ++i) {
				Train train = trains_.ElementAt(i);
				if (train == null) {
					continue;
				}
				g.SetColor(255, 0, 0);
				g.DrawString(string.Format("{0}: state = {1}, dir = {2}, x = {3}, y = {4}",
					train.platformNo_, train.state_, train.dir_, train.x_, train.y_),
					0, 40 + i * 10);
			}
			g.PopFont();
		}
		
		/**
		 * 運行系統の列車が順序通りに運行しているかを表示する
		 * @param	offX	オフセット位置
		 * @param	offY	オフセット位置
		*/
		public void DrawRunningTrainsPassengerNum(kairo.unity.ui.Graphics g, int offX, int offY) {
			foreach (Train train in trains_) {
				if (train == null) {
					continue;
				}
				if (train.platformNo_ == -1 || train.state_ == Train.S_NONE) {
					continue;
				}
				if (!apdat_.frmGame_.visibleFloor_[train.floor_]) {
					continue;
				}
				DrawPassengerNum(g, offX, offY, train);
			}
			}

			private void DrawPassengerNum(kairo.unity.ui.Graphics g, int offX, int offY, Train train) {
			int n = train.cars_.Size();
			// The badge offset grows with car count and is mirrored for right-moving trains. For
			// example, 2 cars give trainX = 90 / 2 - 47 = -2 and trainY = 45 - 21 = 24.
			int trainWidth = 90 * n;
			int trainHeight = 45 * n;
			int trainX = trainWidth / 2 - 47;
			int trainY = trainHeight / 2 - 21;
			if (train.dir_ == Train.DIR_RIGHT) {
				trainX = -trainX;
				trainY = -trainY;
			}
			int x = (int)train.x_ - trainX - 23 - 47 + offX;
			int y = (int)train.y_ - trainY - 80 - 22 + offY - Map.GetFloorHeight(train.floor_);
			// Skips badges whose 80 by 31 area lies wholly outside the view.
			if (x > GameForm.VIEW_X + GameForm.VIEW_W || x + 80 < GameForm.VIEW_X
				|| y > GameForm.VIEW_Y + GameForm.VIEW_H || y + 31 < GameForm.VIEW_Y) {
				return;
			}
			apdat_.resGame_.DrawSeb(g, x, y, Game.SEB_OICON_RUNNING);
			apdat_.DrawNumImage(g, AppData.LT("<0>%", train.ComputePassengerRate()), 77, x + 75, y + 2, 4, false, 100);
			apdat_.DrawNumImage(g, AppData.LT("<0>人", train.CountPassengers()), 26, x + 40, y + 13, 2, false, 100);
		}
		
		public TrainSet GetTrainSet(int index) {
			return trainSetMan_.GetTrainSet(index);
		}
		
		/**
		 * 車両セットを検索します
		 * @param	platformNo	ホーム番号
		 * @return	車両セット
		 */
		public TrainSet SearchTrainSet(int platformNo) {
			return trainSetMan_.SearchTrainSetByPlatform(platformNo);
		}

		public Train SearchTrainStoppingAt(int platformNo) {
			foreach (Train train in trains_) {
				if (train == null) {
					continue;
				}
				// Returns the first train in the list stopped at that platform, or null.
				if (train.platformNo_ == platformNo && train.state_ == Train.S_STOP) {
					return train;
				}
			}
			return null;
		}
		
		/**
		 * 使用可能な車両数を取得します
		 * @return	車両数
		 */
		public int CountTrainStock() {
			return trainSetMan_.CountTrainStock();
		}
		
		/**
		 * 走行中の車両の種類数を取得します
		 * @return	種類数
		 */
		public int CountRunningCarTypes() {
			return trainSetMan_.CountRunningCarTypes();
		}
		
		/**
		 * 走行中の車両セット数を取得します
		 * @return	車両セット数
		 */
		public int CountRunningTrainSets() {
			return trainSetMan_.CountRunningTrainSets();
		}
		
		/**
		 * 編成を作成します。
		 * 	
		 * @param	index	登録位置
		 * @param	carModels	車両種類
		 * @return	編成車両データ
		 */
		public TrainSet CreateTrainSet(int index, CarModel[] carModels) {
			// Refuses an occupied slot by returning null, without touching the counter.
			if (trainSetMan_.GetTrainSet(index) != null) {
				return null;
			}
			// The name is built before the counter is increased, so a counter of 4 gives a name
			// numbered 05.
			TrainSet trainSet = new TrainSet(carModels, MakeTrainSetName());
			apdat_.save_.ints[AppData.DATA_TRAINSET_NUM]++;
			trainSetMan_.ChangeTrainSet(index, trainSet);
			return trainSet;
		}
		
		/**
		 * 編成を削除する
		 * @param	trainSet	編成
		 */
		public void RemoveTrainSet(TrainSet trainSet) {
			trainSetMan_.RemoveTrainSet(trainSet);
		}
		
		/**
		 * 編成の空きスロットを検索します
		 * @return	空きスロット
		 */
		public int SearchEmptyTrainSetSlot() {
			return trainSetMan_.SearchEmptySlot();
		}
		
		/**
		 * フレームリセット
		 */
		public void ResetFrame() {
			// Restarts spawn timing, since every slot's interval is measured from frame 0.
			frame_ = 0;
		}
		
		/**
		 * 路線登録されている自分のホーム番号を検索します
		 * @param	route	路線番号
		 * @return	ホーム番号
		 */
		public int SearchPlatformNoOfRoute(int route) {
			return trainSetMan_.SearchPlatformNoOfRoute(route);
		}
		
		/**
		 * 列車の最大乗客数を更新する
		 */
		public void UpdateMaxPassengers() {
			int max = 0;
			foreach (Train train in trains_) {
				if (train == null) {
					continue;
				}
				int n = train.CountPassengers();
				if (n > max) {
					max = n;
				}
			}
			// Keeps the highest passenger count ever seen across calls, not the current maximum.
			if (max > apdat_.save_.ints[AppData.DATA_TRAIN_PAX_MAX]) {
				apdat_.save_.ints[AppData.DATA_TRAIN_PAX_MAX] = max;
			}
		}
		
		/**
		 * 自動生成された編成名を取得する
		 * @return	自動生成された編成名
		 */
		public string MakeTrainSetName() {
			// Pads the next set number to at least two digits with zeros.
			return AppData.LT("新车辆<0>号", StringUtil.FormatString("" + (apdat_.save_.ints[AppData.DATA_TRAINSET_NUM] + 1), 2, '0'));
		}
		
		/**
		 * 列車が駅に停車したときに呼ばれます
		 * @param	train	列車
		 */
		public void OnTrainStopped(Train train) {
			SeasonEventManager.GetInstance().OnTrainStopped(train);
		}
		
		public void Serialize(OutputStream stream) {
			// Deserialize reads these fields back in exactly this order, so the two methods must
			// change together.
			StreamUtil.WriteInt(stream, frame_);
			StreamUtil.WriteArray(stream, isTiming_, StreamUtil.SIZE_INT);
			trainSetMan_.Serialize(stream);
			StreamUtil.WriteInt(stream, trains_.Size());
			foreach (Train train in trains_) {
				train.Serialize(stream);
			}
		}
		
		public void Deserialize(InputStream stream) {
			frame_ = StreamUtil.ReadInt(stream);
			isTiming_ = StreamUtil.ReadArray<bool[]>(stream, StreamUtil.SIZE_INT);
			trainSetMan_.Deserialize(stream);
			int size = StreamUtil.ReadInt(stream);
			// Replaces the train list rather than adding to it, and each train is rebuilt on the
			// first map before reading its own data.
			trains_ = new Vector<Train>();
			for (int i = 0; i < size; ++i) {
				Train train = new Train(apdat_.maps_[0]);
				train.Deserialize(stream);
				trains_.Add(train);
			}
		}
		}
	
}
