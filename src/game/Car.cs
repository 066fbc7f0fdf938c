/*
 * One car of a train, holding its index in the set, its model id, how many ride, how many get off
 * here and its capacity. Its place in the set (head, middle, tail) comes from the index and the
 * car count and picks which door layout of the model applies. The capacity comes from the model,
 * door presence and the ground affinity of the platform. Serialize and Deserialize write and read
 * five ints in the same fixed order.
 */
using System;
using java.io;
using kairo.unity.util;
using main;
using data;

namespace game {
/**
 * 列車の１両
 */
public class Car {
	private static AppData apdat_ = AppData.GetInstance();

	public const int PLACE_HEAD = 0;
	public const int PLACE_MIDDLE = 1;
	public const int PLACE_TAIL = 2;

	public Train train_;
	public int index_;
	public int modelId_;
	public float x_;
	public float y_;
	public int depth_;
	public int passengers_;	// 乗っている人数
	public int alightNum_;	// この駅で降りる人数
	public int capacity_;	// 定員（登場時に決まる）

	public Car(Train train, int index, CarModel model) {
		train_ = train;
		index_ = index;
		modelId_ = model.id_;
	}

	public CarModel GetModel() {
		return apdat_.carModels_[modelId_];
	}

	/** 編成の中での位置（先頭・中間・最後尾） */
	public int GetPlaceInTrainSet() {
		// Three place kinds are asked for, so head, middle and tail can all result here.
		return GetPlaceInTrainSet(index_, train_.cars_.Size(), 3, GetModel().Check(CarModel.FLAG_PULL));
	}

	/**
	 * 編成の中での位置
	 * @param	index	先頭からの番号
	 * @param	num	両数
	 * @param	placeNum	位置の種類数
	 * @param	isPull	牽引される車両（先頭以外はすべて中間の見た目）
	 * @return	0: 先頭, 1: 中間, 2: 最後尾
	 */
	public static int GetPlaceInTrainSet(int index, int num, int placeNum, bool isPull) {
		int place;
		if (index == 0) {
			place = PLACE_HEAD;
		}
		else if (index >= num - 1 && !isPull) {
			place = PLACE_TAIL;
		}
		else {
			place = PLACE_MIDDLE;
		}
		// Clamps to the kinds the caller has: with placeNum 2 a tail becomes middle (1), and with
		// placeNum 1 every car is head.
		return Math.Min(place, placeNum - 1);
	}

	/** 扉があるか（扉の位置がある車両） */
	public bool HasDoor() {
		int[][][] doors = GetModel().doorOffsets_;
		if (doors == null || doors.Length == 0) {
			return false;
		}
		// Door tables are per place; a model with fewer tables than places reuses the last one,
		// e.g. 2 tables and a tail car read table 1.
		int[][] placeDoors = doors[Math.Min(GetPlaceInTrainSet(), doors.Length - 1)];
		return placeDoors != null && placeDoors.Length > 0;
	}

	/** 定員を停車するホームとの相性で決める */
	public void UpdateCapacity(int platformNo) {
		int affinity = apdat_.GetGroundUnderAffinity(modelId_, platformNo);
		capacity_ = GetModel().GetCapacity(HasDoor(), affinity);
	}

	/** 空席数 */
	public int GetVacancy() {
		// Never below zero, even when passengers outnumber a capacity that a later UpdateCapacity
		// lowered.
		return AppData.ClampMin(capacity_ - passengers_, 0);
	}

	public void Serialize(OutputStream stream) {
		StreamUtil.WriteInt(stream, index_);
		StreamUtil.WriteInt(stream, modelId_);
		StreamUtil.WriteInt(stream, passengers_);
		StreamUtil.WriteInt(stream, alightNum_);
		StreamUtil.WriteInt(stream, capacity_);
	}

	/// <summary>
	/// Must read in exactly the order Serialize writes.
	/// </summary>
	public void Deserialize(InputStream stream) {
		index_ = StreamUtil.ReadInt(stream);
		modelId_ = StreamUtil.ReadInt(stream);
		passengers_ = StreamUtil.ReadInt(stream);
		alightNum_ = StreamUtil.ReadInt(stream);
		capacity_ = StreamUtil.ReadInt(stream);
	}
}
}
