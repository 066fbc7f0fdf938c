/*
 * 季節イベント: an event the player decides to hold (SubForm kind 58) brings its customers by
 * train: StartEvent queues them, each train that appears takes up to TRAIN_LOAD_MAX of the queue
 * (OnTrainAppeared), and they get off when it stops (OnTrainStopped). How many come grows with
 * the station's score in the event's basis attribute (the attribute values of the facilities of
 * that attribute), from numMin_ at basisAttributeValueMin_ to numMax_ at basisAttributeValueMax_;
 * at the top the special character (specialChara_) comes too. Game.seasonEventNumMax_ and
 * seasonEventSpecialChara_ force the most customers and the special character.
 */
using java.io;
using java.util;
using kairo.unity.graph;
using kairo.unity.util;
using data;
using ext.util;
using main;

namespace game
{
	public class SeasonEventManager
	{
		public const int TRAIN_LOAD_MAX = 10;

		private static SeasonEventManager instance_ = new SeasonEventManager();

		private static AppData apdat_ = AppData.GetInstance();

		/// <summary> Characters (characters_ indices) still to come. </summary>
		private Vector<int> waiting_;

		private Vector<Train> trains_;

		/// <summary> The characters each train in trains_ brings. </summary>
		private Vector<int[]> loads_;

		private SeasonEventManager()
		{
			waiting_ = new Vector<int>();
			trains_ = new Vector<Train>();
			loads_ = new Vector<int[]>();
		}

		public static SeasonEventManager GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			waiting_.RemoveAllElements();
			trains_.RemoveAllElements();
			loads_.RemoveAllElements();
		}

		/// <summary> The price of holding the event (in data.costType_), rising with the town level. </summary>
		public int GetCost(SeasonEventData data)
		{
			return Graph.Easing(data.costMin_, data.costMax_, 49, apdat_.GetTownLevel() - 1);
		}

		/// <summary> The station's score in the attribute: the attribute values of its facilities. </summary>
		private int GetAttributeValue(int attribute)
		{
			int value = 0;
			foreach (Building b in apdat_.map_.facilities_) {
				if (b.model_.attribute_ == attribute) {
					value += b.model_.attributeValue_;
				}
			}
			return value;
		}

		/// <summary> Holds the event: counts it and queues its customers. </summary>
		public void StartEvent(SeasonEventData data)
		{
			data.execNum_++;
			int min = data.basisAttributeValueMin_;
			int max = data.basisAttributeValueMax_;
			int value = AppData.Clamp(GetAttributeValue(data.basisAttribute_), min, max);
			bool top = value >= max;
			int num = data.numMax_;
			if (!top && !apdat_.game_.seasonEventNumMax_) {
				num = data.numMin_ + (data.numMax_ - data.numMin_) * (value - min) / (max - min);
			}
			Vector<int> targets = new Vector<int>();
			foreach (Character c in apdat_.characters_) {
				if (c.type_ == Character.TYPE_CUSTOMER && (data.targetGeneration_ == -1 || c.generation_ == data.targetGeneration_) && (data.targetGender_ == -1 || c.gender_ == data.targetGender_)) {
					targets.Add(c.id_);
				}
			}
			if (!targets.IsEmpty()) {
				for (int i = 0; i < num; i++) {
					waiting_.Add(Lib.RandomElement(targets));
				}
			}
			if (data.specialChara_ != -1 && (top || apdat_.game_.seasonEventSpecialChara_)) {
				waiting_.Add(data.specialChara_);
			}
		}

		public void OnTrainAppeared(Train train)
		{
			if (waiting_.IsEmpty()) {
				return;
			}
			int n = System.Math.Min(waiting_.Size(), TRAIN_LOAD_MAX);
			int[] load = new int[n];
			for (int i = 0; i < n; i++) {
				load[i] = waiting_.ElementAt(0);
				waiting_.RemoveElementAt(0);
			}
			trains_.Add(train);
			loads_.Add(load);
		}

		public void OnTrainStopped(Train train)
		{
			int index = trains_.IndexOf(train);
			if (index < 0) {
				return;
			}
			int[] load = loads_.ElementAt(index);
			trains_.RemoveElementAt(index);
			loads_.RemoveElementAt(index);
			foreach (int chara in load) {
				train.GetOffCharacter(chara);
			}
		}

		/// <summary> Customers on trains not yet arrived are saved as still to come. </summary>
		public void Serialize(OutputStream stream)
		{
			int n = waiting_.Size();
			foreach (int[] load in loads_) {
				n += load.Length;
			}
			StreamUtil.WriteInt(stream, n);
			foreach (int[] load in loads_) {
				foreach (int chara in load) {
					StreamUtil.WriteInt(stream, chara);
				}
			}
			foreach (int chara in waiting_) {
				StreamUtil.WriteInt(stream, chara);
			}
		}

		public void Deserialize(InputStream stream)
		{
			Init();
			int n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++) {
				waiting_.Add(StreamUtil.ReadInt(stream));
			}
		}
	}
}
