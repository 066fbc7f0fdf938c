/*
 * 研究投資: the researcher slots (OPEN first, more bought with coins, at most SLOT_MAX), the
 * researchers in them, their daily salary, and the research they run. A research runs for its
 * periodHour_ (shorter with a research-speed skill); it may be delayed by delayPeriodHour_ (its
 * delayRatio_, lower with a delay-rate skill), which sends the research-report mail. When the time
 * is up the research is complete: the success (or, by bigSuccessRatio_, big-success) mail brings
 * the result. Car and building researches can be invested in again; a town research is done once.
 * Locked researches unlock when their terms (termScript_) hold at the monthly check, or for coins.
 */
using java.io;
using java.util;
using kairo.unity.util;
using data;
using ext.util;
using main;

namespace game
{
	public class ResearchManager
	{
		public const int SLOT_MAX = 10;

		public const int SLOT_FIRST = 1;

		/// <summary> Coins for the next slot: this times the slots open. </summary>
		public const int SLOT_COIN_COST_STEP = 10;

		private static ResearchManager instance_ = new ResearchManager();

		private static AppData apdat_ = AppData.GetInstance();

		private int openSlotsNum_;

		private Researcher[] researchers_;

		private ResearchManager()
		{
			Init();
		}

		public static ResearchManager GetInstance()
		{
			return instance_;
		}

		/// <summary> A new game: the first slots open and empty. </summary>
		public void Init()
		{
			openSlotsNum_ = SLOT_FIRST;
			researchers_ = new Researcher[SLOT_MAX];
		}

		//////////////////// 研究枠と研究員 ////////////////////

		public int GetOpenSlotsNum()
		{
			return openSlotsNum_;
		}

		public int GetOpenSlotCoinCost()
		{
			return SLOT_COIN_COST_STEP * openSlotsNum_;
		}

		public void AddSlot()
		{
			if (openSlotsNum_ < SLOT_MAX) {
				openSlotsNum_++;
			}
		}

		/// <summary> The researcher in the slot, null when empty or not a slot. </summary>
		public Researcher GetResearcher(int slot)
		{
			return Lib.CheckLength(researchers_, slot) ? researchers_[slot] : null;
		}

		public Researcher SearchResearcher(int charaId)
		{
			foreach (Researcher r in researchers_) {
				if (r != null && r.GetCharacter().id_ == charaId) {
					return r;
				}
			}
			return null;
		}

		public void AddResearcher(int slot, int charaId)
		{
			researchers_[slot] = new Researcher(charaId);
		}

		/// <summary> Another character takes the slot; the research running there is dropped. </summary>
		public void ChangeResearcher(int slot, int charaId)
		{
			CancelResearch(researchers_[slot]);
			researchers_[slot] = new Researcher(charaId);
		}

		public void RemoveResearcher(int slot)
		{
			CancelResearch(researchers_[slot]);
			researchers_[slot] = null;
		}

		/// <summary> The researcher's running research goes back to the list, its report mail away. </summary>
		private void CancelResearch(Researcher r)
		{
			if (r == null || !r.IsRunning()) {
				return;
			}
			r.GetResearch().ChangeState(ResearchData.STATE_FOUND);
			MailManager.RemoveResearchMail(MailData.CategoryResearchReport, r);
			r.Finish();
		}

		/// <summary> Salaries of all researchers (万). </summary>
		public int TotalSalary()
		{
			int total = 0;
			foreach (Researcher r in researchers_) {
				if (r != null) {
					total += r.GetSalary();
				}
			}
			return total;
		}

		/// <summary> Pays the salaries out of the money, as the staff expense. </summary>
		public void PaySalary()
		{
			int salary = TotalSalary();
			if (salary <= 0) {
				return;
			}
			apdat_.SubMoney(salary, false);
			BalanceRecordManager.GetInstance().AddExpense(BalanceRecordType.Staff, salary);
		}

		//////////////////// 研究 ////////////////////

		/// <summary> The skill's value when the researcher's skill is of the type, else 0. </summary>
		private static int GetSkillValue(Researcher r, int skillType)
		{
			SkillData skill = r.GetSkill();
			return skill.type_ == skillType ? skill.GetValue(r.GetLevel()) : 0;
		}

		public void StartResearch(int slot, int researchId)
		{
			Researcher r = researchers_[slot];
			ResearchData research = apdat_.researchData_[researchId];
			int seconds = research.periodHour_ * 3600 * 100 / (100 + GetSkillValue(r, SkillData.TYPE_RESEARCH_SPEED_UP));
			r.Start(research, seconds);
			research.ChangeState(ResearchData.STATE_RUNNING);
			int delayRatio = research.delayRatio_ * (100 - GetSkillValue(r, SkillData.TYPE_DELAY_RATE_DOWN)) / 100;
			if (Lib.Hits(delayRatio)) {
				r.Delay(research.delayPeriodHour_ * 3600);
				MailManager.AddMail(research.delayedMail_, r.GetCharacter().id_, research.id_);
			}
		}

		/// <summary> Takes the delay off (the report mail paid for it). </summary>
		public void RecoverDelay(Researcher r)
		{
			r.RecoverDelay();
		}

		public void CompleteResearch(int slot)
		{
			CompleteResearch(researchers_[slot]);
		}

		/// <summary> Ends the research now and sends its result mail. </summary>
		public void CompleteResearch(Researcher r)
		{
			if (r == null || !r.IsRunning()) {
				return;
			}
			ResearchData research = r.GetResearch();
			MailManager.RemoveResearchMail(MailData.CategoryResearchReport, r);
			int mail = Lib.Hits(research.bigSuccessRatio_) ? research.bigSuccessMail_ : research.successMail_;
			MailManager.AddMail(mail, r.GetCharacter().id_, research.id_);
			research.ChangeState(research.type_ == ResearchData.TYPE_TOWN ? ResearchData.STATE_DONE : ResearchData.STATE_FOUND);
			r.Finish();
		}

		/// <summary> Runs every research for the seconds that passed. </summary>
		public void ProgressAllResearches(int seconds)
		{
			foreach (Researcher r in researchers_) {
				if (r != null && r.Progress(seconds)) {
					CompleteResearch(r);
				}
			}
		}

		//////////////////// 研究の一覧 ////////////////////

		/// <summary> Researches of the type that can be invested in now. </summary>
		public Vector GetUnlockedResearchList(int type)
		{
			Vector list = new Vector();
			foreach (ResearchData r in apdat_.researchData_) {
				if (r.type_ == type && r.state_ == ResearchData.STATE_FOUND) {
					list.Add(r);
				}
			}
			return list;
		}

		/// <summary> Researches of the type still locked (FLAG_NO_ENTRY ones are not listed). </summary>
		public Vector GetLockedResearchList(int type)
		{
			Vector list = new Vector();
			foreach (ResearchData r in apdat_.researchData_) {
				if (r.type_ == type && r.state_ == ResearchData.STATE_UNFOUND && !r.Check(ResearchData.FLAG_NO_ENTRY)) {
					list.Add(r);
				}
			}
			return list;
		}

		public int GetNumUnlockedResearchOf(int type)
		{
			return GetUnlockedResearchList(type).Size();
		}

		public void UnlockResearch(ResearchData research)
		{
			research.ChangeState(ResearchData.STATE_FOUND);
		}

		/// <summary>
		/// Numbers the researches of each type (#1, #2 ... in table order); with check, unlocks
		/// the locked ones whose terms hold. Returns how many were unlocked.
		/// </summary>
		public int UpdateResearchList(bool check)
		{
			int found = 0;
			int[] numbers = new int[ResearchData.TYPE_END];
			foreach (ResearchData r in apdat_.researchData_) {
				r.number_ = ++numbers[r.type_];
				if (check && r.state_ == ResearchData.STATE_UNFOUND && !r.Check(ResearchData.FLAG_NO_ENTRY) && IsTermCleared(r)) {
					r.ChangeState(ResearchData.STATE_FOUND);
					found++;
				}
			}
			return found;
		}

		/// <summary> {now, needed} of one term. </summary>
		private static int[] GetTermValues(int[] term)
		{
			switch ((Script.Type)term[0]) {
			case Script.Type.TownLevel:
				return new int[] { apdat_.GetTownLevel(), term[1] };
			case Script.Type.ItemTypeNum:
				int kinds = 0;
				foreach (ItemData item in apdat_.itemData_) {
					if (item.state_ == ItemData.STATE_FOUND) {
						kinds++;
					}
				}
				return new int[] { kinds, term[1] };
			case Script.Type.ItemNum:
				return new int[] { apdat_.itemData_[term[1]].GetStock(), term[2] };
			}
			return new int[] { 0, 0 };
		}

		private static bool IsTermCleared(ResearchData research)
		{
			foreach (int[] term in research.termScript_) {
				int[] v = GetTermValues(term);
				if (v[0] < v[1]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// For each locked research of the type (as GetLockedResearchList), one {term, progress}
		/// pair of texts per term.
		/// </summary>
		public string[][][] MakeTermTexts(int type)
		{
			Vector list = GetLockedResearchList(type);
			string[][][] texts = new string[list.Size()][][];
			for (int i = 0; i < texts.Length; i++) {
				int[][] terms = ((ResearchData)list.ElementAt(i)).termScript_;
				texts[i] = new string[terms.Length][];
				for (int j = 0; j < terms.Length; j++) {
					int[] term = terms[j];
					string text;
					switch ((Script.Type)term[0]) {
					case Script.Type.TownLevel:
						text = AppData.LT("城镇LV<0>以上", term[1]);
						break;
					case Script.Type.ItemTypeNum:
						text = AppData.LT("道具收集了<0>种", term[1]);
						break;
					case Script.Type.ItemNum:
						text = AppData.LT("道具:<0><1>个", apdat_.itemData_[term[1]].name_ + "\t" + term[2]);
						break;
					default:
						text = string.Empty;
						break;
					}
					int[] v = GetTermValues(term);
					texts[i][j] = new string[] { text, AppData.LT("<0>/<1>", v[0] + "\t" + v[1]) };
				}
			}
			return texts;
		}

		//////////////////// セーブ ////////////////////

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, openSlotsNum_);
			foreach (Researcher r in researchers_) {
				StreamUtil.WriteBoolean(stream, r != null);
				if (r != null) {
					r.Serialize(stream);
				}
			}
		}

		public void Deserialize(InputStream stream)
		{
			openSlotsNum_ = StreamUtil.ReadInt(stream);
			for (int i = 0; i < SLOT_MAX; i++) {
				researchers_[i] = null;
				if (StreamUtil.ReadBoolean(stream)) {
					researchers_[i] = new Researcher();
					researchers_[i].Deserialize(stream);
				}
			}
		}
	}
}
