/*
 * Keeps one researcher in a research slot: an index into AppData's character list, plus the
 * research it is running with a countdown in seconds. Level, experience, skill and salary are read
 * through GetCharacter on each call, so charaId_ must index an existing character. A run begins
 * with Start, counts down through Progress, can be lengthened by Delay and shortened back by
 * RecoverDelay, and ends with Finish, which clears all run state. Serialize and Deserialize write
 * and read the same five fields in the same order.
 */
using java.io;
using kairo.unity.util;
using main;
using data;

namespace game {
/**
 * 研究枠にいる研究員
 * レベルと経験値はキャラクター（level_, exp_）が持つ
 */
public class Researcher {
	private static AppData apdat_ = AppData.GetInstance();

	private int charaId_;
	private ResearchData research_;
	private int remainingTime_;	// 秒
	private bool delay_;
	private int delayTime_;	// 遅延で延びた秒数

	/** ロード用 */
	public Researcher() {
	}

	/** 雇う（新規採用の印を付ける） */
	public Researcher(int charaId) {
		charaId_ = charaId;
		// The character is read at once, so charaId must already be a valid index into
		// characters_.
		GetCharacter().newEmploy_ = true;
	}

	public Character GetCharacter() {
		return apdat_.characters_[charaId_];
	}

	public SkillData GetSkill() {
		return GetCharacter().GetSkill();
	}

	public int GetLevel() {
		return GetCharacter().level_;
	}

	public int GetLevelMax() {
		return GetCharacter().levelMax_;
	}

	public bool IsLevelMax() {
		return GetCharacter().IsMaxLevel();
	}

	/** 今のレベルの給料（万） */
	public int GetSalary() {
		return GetCharacter().GetSalary();
	}

	/**
	 * 経験値を加える（次のレベルの経験値に届くたびにレベルが上がる）
	 * @return	レベルが上がったか
	 */
	public bool AddExp(int exp) {
		Character chara = GetCharacter();
		// Zero or negative exp, or a character already at max level, adds nothing and reports no
		// level-up.
		if (chara.IsMaxLevel() || exp <= 0) {
			return false;
		}
		bool levelUp = false;
		chara.exp_ += exp;
		// Surplus exp carries over through several levels. For example, with exp 0 and 250 added,
		// where the levels need 100 and then 120: the first pass leaves 150 and the second leaves
		// 30. A locked level stops the loop and keeps the surplus in exp_.
		while (!chara.IsMaxLevel() && !chara.IsLevelLocked() && chara.exp_ >= chara.GetLevelExp()) {
			// The surplus is taken before LevelUp because GetLevelExp then refers to the next
			// level.
			int rest = chara.exp_ - chara.GetLevelExp();
			chara.LevelUp(false, false);
			chara.exp_ = rest;
			levelUp = true;
		}
		// At max level the leftover exp is dropped, so no surplus stays stored.
		if (chara.IsMaxLevel()) {
			chara.exp_ = 0;
		}
		return levelUp;
	}

	public int GetExpRate() {
		return GetExpRate(GetCharacter());
	}

	/** 次のレベルまでの経験値の割合（%） */
	public static int GetExpRate(Character chara) {
		return chara.GetExpRate();
	}

	public bool IsRunning() {
		return research_ != null;
	}

	public bool IsDelay() {
		return delay_;
	}

	public ResearchData GetResearch() {
		return research_;
	}

	/** 残り時間（秒） */
	public int GetRemainingTime() {
		return remainingTime_;
	}

	/** 研究を始める */
	public void Start(ResearchData research, int seconds) {
		research_ = research;
		remainingTime_ = seconds;
		delay_ = false;
		delayTime_ = 0;
	}

	/**
	 * 研究を進める
	 * @return	研究時間が終わったか
	 */
	public bool Progress(int seconds) {
		if (!IsRunning()) {
			return false;
		}
		// Time never goes below zero, so this keeps returning true until Finish clears the
		// research.
		remainingTime_ = AppData.ClampMin(remainingTime_ - seconds, 0);
		return remainingTime_ == 0;
	}

	/** 研究を遅らせる */
	public void Delay(int seconds) {
		delay_ = true;
		// Delays add up: Delay(30) then Delay(20) gives delayTime_ 50, which RecoverDelay takes
		// back in one step.
		delayTime_ += seconds;
		remainingTime_ += seconds;
	}

	/** 遅延を解消する（延びた分を戻す） */
	public void RecoverDelay() {
		if (!delay_) {
			return;
		}
		// Progress may already have used up part of the delay: with 40 seconds left and delayTime_
		// 50, this gives 0.
		remainingTime_ = AppData.ClampMin(remainingTime_ - delayTime_, 0);
		delay_ = false;
		delayTime_ = 0;
	}

	/** 研究を終える */
	public void Finish() {
		research_ = null;
		remainingTime_ = 0;
		delay_ = false;
		delayTime_ = 0;
	}

	public void Serialize(OutputStream stream) {
		StreamUtil.WriteInt(stream, charaId_);
		// -1 stands for no research, and Deserialize turns it back into null.
		StreamUtil.WriteInt(stream, research_ == null ? -1 : research_.id_);
		StreamUtil.WriteInt(stream, remainingTime_);
		StreamUtil.WriteBoolean(stream, delay_);
		StreamUtil.WriteInt(stream, delayTime_);
	}

	public void Deserialize(InputStream stream) {
		charaId_ = StreamUtil.ReadInt(stream);
		int researchId = StreamUtil.ReadInt(stream);
		research_ = (researchId == -1) ? null : apdat_.researchData_[researchId];
		remainingTime_ = StreamUtil.ReadInt(stream);
		delay_ = StreamUtil.ReadBoolean(stream);
		delayTime_ = StreamUtil.ReadInt(stream);
	}
}
}
