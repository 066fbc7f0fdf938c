/*
 * 今日のミッション: the missions of the real day (MissionData.day_ is the day of the week, 1
 * Sunday to 7 Saturday, 0 = every day) are played one after another. Starting one
 * makes it the challenge; progress comes in through AddValue; reaching MissionData.GetValue()
 * completes it and pushes its reward as a get event. A new real day starts every mission afresh
 * and drops the progress. Only the challenge in progress can be suspended and resumed.
 */
using java.io;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using ext.util;
using form;
using main;

namespace game
{
	public class MissionManager
	{
		private const int GAUGE_WIDTH = 192;

		private const int GAUGE_HEIGHT = 6;

		/// <summary> SubForm.MakeGetEvent type of each reward type (lamp point, money, coin). </summary>
		private static readonly int[] REWARD_GET_TYPES = { SubForm.GET_FP, SubForm.GET_MONEY, SubForm.GET_CREDIT };

		private static readonly int COLOR_GAUGE = Lib.GetColorOfRGB(255, 200, 40);

		private static readonly int COLOR_GAUGE_BACK = Lib.GetColorOfRGB(70, 70, 70);

		private static MissionManager instance_ = new MissionManager();

		private static AppData apdat_ = AppData.GetInstance();

		/// <summary> The real date (month * 100 + day) the mission states belong to. </summary>
		private int date_;

		/// <summary> Progress of the challenge. </summary>
		private int value_;

		private bool suspended_;

		private MissionManager()
		{
			date_ = -1;
			value_ = 0;
			suspended_ = false;
		}

		public static MissionManager GetInstance()
		{
			return instance_;
		}

		/// <summary> A new game: no mission state kept over from before. </summary>
		public void Init()
		{
			date_ = -1;
			value_ = 0;
			suspended_ = false;
		}

		/// <summary> Today's missions in table order. </summary>
		private Vector<MissionData> GetTodayMissions()
		{
			Vector<MissionData> missions = new Vector<MissionData>();
			int dayOfWeek = apdat_.GetRealDayOfWeek() + 1;
			foreach (MissionData m in apdat_.missionData_) {
				if (m.day_ == 0 || m.day_ == dayOfWeek) {
					missions.Add(m);
				}
			}
			return missions;
		}

		/// <summary> The first of today's missions not yet completed, or null. </summary>
		public MissionData GetTodayMission()
		{
			foreach (MissionData m in GetTodayMissions()) {
				if (m.state_ != MissionData.STATE_COMPLETED) {
					return m;
				}
			}
			return null;
		}

		public int GetTodayRemainingMissionNum()
		{
			int n = 0;
			foreach (MissionData m in GetTodayMissions()) {
				if (m.state_ != MissionData.STATE_COMPLETED) {
					n++;
				}
			}
			return n;
		}

		/// <summary> Whether today had missions and all of them are completed. </summary>
		public bool IsCompleted()
		{
			return GetTodayMission() == null && !GetTodayMissions().IsEmpty();
		}

		public bool IsChallenging()
		{
			MissionData m = GetTodayMission();
			return m != null && m.state_ == MissionData.STATE_CHALLENGING && !suspended_;
		}

		public bool IsSuspended()
		{
			MissionData m = GetTodayMission();
			return m != null && m.state_ == MissionData.STATE_CHALLENGING && suspended_;
		}

		public void StartMission()
		{
			MissionData m = GetTodayMission();
			if (m == null) {
				return;
			}
			m.state_ = MissionData.STATE_CHALLENGING;
			value_ = 0;
			suspended_ = false;
		}

		public void SuspendMission()
		{
			if (IsChallenging()) {
				suspended_ = true;
			}
		}

		public void ResumeMission()
		{
			suspended_ = false;
		}

		/// <summary> Reward of today's mission (0 when none). </summary>
		public int GetReward()
		{
			MissionData m = GetTodayMission();
			return m == null ? 0 : m.GetReward();
		}

		/// <summary> Whether a facility-visit challenge counts visits to this facility. </summary>
		public bool IsTarget(ChipModel model)
		{
			MissionData m = GetTodayMission();
			return m != null && m.type_ == MissionData.TYPE_FACILITY_VISIT && m.target_ == model.id_;
		}

		public void AddValue(int value)
		{
			if (IsChallenging()) {
				value_ += value;
			}
		}

		/// <summary> Adds value when the challenge is of the type (and, unless target is -1, of the target). </summary>
		public void AddValue(int type, int target, int value)
		{
			MissionData m = GetTodayMission();
			if (IsChallenging() && m.type_ == type && (target == -1 || m.target_ == target)) {
				value_ += value;
			}
		}

		public void Update()
		{
			int date = apdat_.GetRealMonth() * 100 + apdat_.GetRealDay();
			if (date != date_) {
				foreach (MissionData m in apdat_.missionData_) {
					m.state_ = MissionData.STATE_UNCHALLENGED;
				}
				date_ = date;
				value_ = 0;
				suspended_ = false;
			}
			MissionData mission = GetTodayMission();
			if (IsChallenging() && value_ >= mission.GetValue()) {
				mission.state_ = MissionData.STATE_COMPLETED;
				value_ = 0;
				apdat_.Push(SubForm.MakeGetEvent(REWARD_GET_TYPES[mission.rewardType_], -1, mission.GetReward(), false));
			}
		}

		/// <summary> The challenge's condition, from MissionData.TERM_TEXTS. </summary>
		public string MakeTodayMissionTermText()
		{
			MissionData m = GetTodayMission();
			if (m == null) {
				return string.Empty;
			}
			string text = MissionData.TERM_TEXTS[m.type_];
			switch (m.type_) {
			case MissionData.TYPE_CUSTOMER_VISIT:
				return AppData.LT(text, MissionData.TARGET_CUSTOMER_NAMES[m.target_] + "\t" + m.GetValue());
			case MissionData.TYPE_FACILITY_VISIT:
				return AppData.LT(text, apdat_.chipModels_[m.target_].name_ + "\t" + m.GetValue());
			default:
				return AppData.LT(text, m.GetValue());
			}
		}

		/// <summary> The challenge's progress as a bar. </summary>
		public void DrawProgressGauge(Graphics g, int x, int y)
		{
			MissionData m = GetTodayMission();
			if (m == null) {
				return;
			}
			int goal = AppData.ClampMin(m.GetValue(), 1);
			Lib.DrawGauge(g, x, y, GAUGE_WIDTH, GAUGE_HEIGHT, value_ * 100 / goal, COLOR_GAUGE, COLOR_GAUGE_BACK);
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, date_);
			StreamUtil.WriteInt(stream, value_);
			StreamUtil.WriteBoolean(stream, suspended_);
		}

		public void Deserialize(InputStream stream)
		{
			date_ = StreamUtil.ReadInt(stream);
			value_ = StreamUtil.ReadInt(stream);
			suspended_ = StreamUtil.ReadBoolean(stream);
		}
	}
}
