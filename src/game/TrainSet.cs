/*
 * Describes one train set: its cars as ids into AppData's carModels_, a name, and the platform it
 * is bound to by number and floor, with -1 when unplaced. The indexer and ToArray turn ids into
 * models on each read, so every id must stay a valid index. Serialize and Deserialize use the
 * order name, platform, floor, then ids.
 */
using java.io;
using kairo.unity.util;
using main;
using data;

namespace game {
/**
 * 車両編成（車両の並び、名前、配置されたホーム）
 */
public class TrainSet {
	private static AppData apdat_ = AppData.GetInstance();

	public int[] carModelIds_;
	public string name_;
	public int platformNo_;
	public int floor_;

	public TrainSet() {
		carModelIds_ = new int[0];
		name_ = string.Empty;
		platformNo_ = -1;
		floor_ = -1;
	}

	/// <summary>
	/// The chained this() leaves the new set unbound from any platform.
	/// </summary>
	public TrainSet(CarModel[] carModels, string name) : this() {
		ChangeCarModelIds(carModels);
		name_ = name;
	}

	/** 車両数 */
	public int Length {
		get { return carModelIds_.Length; }
	}

	/** 先頭から index 番目の車両 */
	public CarModel this[int index] {
		get { return apdat_.carModels_[carModelIds_[index]]; }
	}

	public CarModel[] ToArray() {
		CarModel[] carModels = new CarModel[carModelIds_.Length];
		for (int i = 0; i < carModels.Length; ++i) {
			carModels[i] = this[i];
		}
		return carModels;
	}

	/**
	 * 編成の車両を入れ替える
	 * @param	carModels	車両（先頭から）
	 */
	public void ChangeCarModelIds(CarModel[] carModels) {
		// Only the ids are kept, so every element of carModels must be non-null. Later changes to
		// the passed array don't affect the set.
		carModelIds_ = new int[carModels.Length];
		for (int i = 0; i < carModels.Length; ++i) {
			carModelIds_[i] = carModels[i].id_;
		}
	}

	/** ホームに配置する */
	public void BindPlatform(Platform platform) {
		platformNo_ = platform.platformNo_;
		floor_ = platform.floor_;
	}

	/** ホームから外す */
	public void UnbindPlatform() {
		platformNo_ = -1;
		floor_ = -1;
	}

	public bool IsPlaced() {
		// Only platformNo_ is tested; floor_ is not checked.
		return platformNo_ != -1;
	}

	/** 車両の運賃ポイントの合計 */
	public int TotalFarePoint() {
		int total = 0;
		for (int i = 0; i < Length; ++i) {
			total += this[i].GetFarePoint();
		}
		return total;
	}

	/** 全車両が同じ形式か */
	public bool IsUniform() {
		// Each car is compared with the first. An empty set gives false and a single car gives
		// true.
		for (int i = 1; i < carModelIds_.Length; ++i) {
			if (carModelIds_[i] != carModelIds_[0]) {
				return false;
			}
		}
		return carModelIds_.Length > 0;
	}

	public void Serialize(OutputStream stream) {
		StreamUtil.WriteString(stream, name_);
		StreamUtil.WriteInt(stream, platformNo_);
		StreamUtil.WriteInt(stream, floor_);
		// The ids are written with int element size, matching ReadArray in Deserialize.
		StreamUtil.WriteArray(stream, carModelIds_, StreamUtil.SIZE_INT);
	}

	public void Deserialize(InputStream stream) {
		name_ = StreamUtil.ReadString(stream);
		platformNo_ = StreamUtil.ReadInt(stream);
		floor_ = StreamUtil.ReadInt(stream);
		carModelIds_ = StreamUtil.ReadArray<int[]>(stream, StreamUtil.SIZE_INT);
	}
}
}
