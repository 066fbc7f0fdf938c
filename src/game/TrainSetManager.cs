/*
 * Holds up to SLOT_NUM train sets in a fixed array shared through GetInstance, with null marking
 * an empty slot. Platform and route lookups always go to the first map, maps_[0]. A set counts as
 * running only when it is placed on a platform of that map whose Route is not -1; both running
 * counts build on that test. Serialize writes a presence flag for every slot, followed by the set
 * itself. Deserialize clears the slots and reads the same SLOT_NUM flags back.
 */
using java.io;
using java.util;
using kairo.unity.util;
using main;

namespace game {
/**
 * 車両編成の管理（30枠）
 */
public class TrainSetManager {
	public const int SLOT_NUM = 30;

	private static TrainSetManager instance_ = new TrainSetManager();
	private static AppData apdat_ = AppData.GetInstance();

	public TrainSet[] trainSetSlots_;

	private TrainSetManager() {
		Init();
	}

	public static TrainSetManager GetInstance() {
		return instance_;
	}

	/** 全枠を空にする（新しいゲーム） */
	public void Init() {
		trainSetSlots_ = new TrainSet[SLOT_NUM];
	}

	public TrainSet GetTrainSet(int index) {
		if (index < 0 || index >= SLOT_NUM) {
			return null;
		}
		// An index out of range gives null, the same as an empty slot.
		return trainSetSlots_[index];
	}

	/**
	 * ホームに配置された編成を検索する
	 * @param	platformNo	ホーム番号
	 * @return	編成（なければ null）
	 */
	public TrainSet SearchTrainSetByPlatform(int platformNo) {
		// -1 is the unplaced value, so unplaced sets are never returned.
		if (platformNo == -1) {
			return null;
		}
		foreach (TrainSet trainSet in trainSetSlots_) {
			// If several sets share a platform number, the lowest slot wins.
			if (trainSet != null && trainSet.platformNo_ == platformNo) {
				return trainSet;
			}
		}
		return null;
	}

	/** 空き枠の番号（なければ -1） */
	public int SearchEmptySlot() {
		for (int i = 0; i < SLOT_NUM; ++i) {
			if (trainSetSlots_[i] == null) {
				return i;
			}
		}
		return -1;
	}

	/**
	 * 路線が登録されているホームの番号を検索する
	 * @param	route	路線番号
	 * @return	ホーム番号（なければ -1）
	 */
	public int SearchPlatformNoOfRoute(int route) {
		foreach (Platform platform in apdat_.maps_[0].platforms_) {
			if (platform.Route == route) {
				return platform.platformNo_;
			}
		}
		return -1;
	}

	/**
	 * ボーナス編成か（同じ車両だけで最大両数まで揃えた編成）
	 * ボーナス編成は登場間隔が短くなる
	 */
	public bool IsBonusTrainSet(TrainSet trainSet) {
		if (trainSet == null || !trainSet.IsUniform()) {
			return false;
		}
		// With carNumMax_ 6, six identical cars make a bonus set and five do not.
		return trainSet.Length >= apdat_.maps_[0].GetMapData().carNumMax_;
	}

	public void ChangeTrainSet(int index, TrainSet trainSet) {
		// Unlike GetTrainSet, the index is not range-checked here.
		trainSetSlots_[index] = trainSet;
	}

	/**
	 * 編成を削除し、後ろの枠を詰める（車両の在庫は呼び出し側で戻す）
	 */
	public void RemoveTrainSet(TrainSet trainSet) {
		int index = System.Array.IndexOf(trainSetSlots_, trainSet);
		if (index == -1) {
			return;
		}
		// Removing slot 2 moves slots 3 to 29 down to 2 to 28 and empties slot 29.
		for (int i = index; i < SLOT_NUM - 1; ++i) {
			trainSetSlots_[i] = trainSetSlots_[i + 1];
		}
		trainSetSlots_[SLOT_NUM - 1] = null;
	}

	/** 編成の数 */
	public int CountTrainStock() {
		int n = 0;
		foreach (TrainSet trainSet in trainSetSlots_) {
			if (trainSet != null) {
				n++;
			}
		}
		return n;
	}

	/** 路線のあるホームに配置された編成の数 */
	public int CountRunningTrainSets() {
		int n = 0;
		foreach (TrainSet trainSet in trainSetSlots_) {
			if (IsRunning(trainSet)) {
				n++;
			}
		}
		return n;
	}

	/** 運行中の編成に使われている車両の種類数 */
	public int CountRunningCarTypes() {
		Vector<int> ids = new Vector<int>();
		foreach (TrainSet trainSet in trainSetSlots_) {
			if (!IsRunning(trainSet)) {
				continue;
			}
			foreach (int id in trainSet.carModelIds_) {
				// A model used by several running sets is counted only once.
				if (!ids.Contains(id)) {
					ids.Add(id);
				}
			}
		}
		return ids.Size();
	}

	private bool IsRunning(TrainSet trainSet) {
		if (trainSet == null || !trainSet.IsPlaced()) {
			return false;
		}
		Platform platform = apdat_.maps_[0].GetPlatform(trainSet.platformNo_);
		// A Route of -1 means no route, so a set on that platform is not running.
		return platform != null && platform.Route != -1;
	}

	public void Serialize(OutputStream stream) {
		foreach (TrainSet trainSet in trainSetSlots_) {
			StreamUtil.WriteBoolean(stream, trainSet != null);
			if (trainSet != null) {
				trainSet.Serialize(stream);
			}
		}
	}

	public void Deserialize(InputStream stream) {
		// Init replaces the array first, so slots flagged absent stay null.
		Init();
		for (int i = 0; i < SLOT_NUM; ++i) {
			if (StreamUtil.ReadBoolean(stream)) {
				trainSetSlots_[i] = new TrainSet();
				trainSetSlots_[i].Deserialize(stream);
			}
		}
	}
}
}
