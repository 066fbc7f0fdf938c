// Tests of the managers as the game joins them: the fever gauge and fever, daily missions, the
// tutorial, the monthly and yearly reports with the national ranking, season events, research,
// pop-ups and balloons.
using System.Linq;
using kairo.unity.util;
using Xunit;
using kairo.unity.ui;
using form;
using game;
using data;
using main;

namespace tests {
	public class ManagerTests {
		private static AppData Apdat => Harness.Apdat;

		/// <summary>Sets the clock to the hour.</summary>
		private static void SetHour(int hour) {
			Apdat.save_.ints[13] = hour * 3600;
		}

		/// <summary>The money less what customers paid in the year (sales are booked as income as they come).</summary>
		private static long MoneyLessSales() {
			return Apdat.GetMoney() - BalanceRecordManager.GetInstance().ComputeIncomeSubtotal(BalanceRecordPeriod.Yearly);
		}

		/// <summary>Runs the last frame of the day (a month of the calendar).</summary>
		private static void EndOfDay() {
			Apdat.save_.ints[13] = 86400 - Apdat.GetAddTime();
			Harness.Frame();
		}

		/// <summary>Closes talks with OK and menus with their 返回 key until the play screen is on top.</summary>
		private static void ToGame() {
			Harness.ToGame();
			Assert.Same(Apdat.frmGame_, Harness.Top);
		}

		/// <summary>Opens the main menu at its tab (0 开发, 1 经营, 2 行动, 3 情报).</summary>
		private static void MenuTab(int tab) {
			Harness.Soft(2);
			Harness.Frames(2);
			for (int i = 0; i < tab; i++) {
				Harness.Key(19);
				Harness.Frames(2);
			}
		}

		/// <summary>Taps the n-th entry of the open list.</summary>
		private static void PickEntry(int n) {
			Harness.TapRegion(11, 0xC0000 | n);
			Harness.Frames(2);
		}

		/// <summary>Closes the talks on top.</summary>
		private static void SkipTalks() {
			Harness.Frames(2);
			for (int i = 0; i < 20 && Harness.Top.ToString() == "SubForm:0"; i++) {
				Harness.Ok();
				Harness.Frame();
			}
		}

		/// <summary>The main menu's mission button (挑战 / 继续) on its 行动 tab.</summary>
		private static void MissionButton() {
			MenuTab(2);
			Harness.TapRegion(39, 0);
			SkipTalks();
			ToGame();
		}

		/// <summary>The ids of the mails of the category in the mail box.</summary>
		private static int[] Mails(int category) {
			return Enumerable.Range(0, MailManager.GetAllMailsNum()).Select(i => MailManager.GetMail(i).mailData_).Where(m => m.category_ == category).Select(m => m.id_).ToArray();
		}

		private static int Balloons() {
			var field = typeof(FukidashiSystem).GetField("balloons_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			return ((java.util.Vector<FukidashiSystem.Fukidashi>)field.GetValue(FukidashiSystem.GetInstance())).Size();
		}

		/// <summary>Runs frames, closing talks, until the screen below them shows the text.</summary>
		private static void Reach(string text) {
			for (int i = 0; i < 200; i++) {
				bool talk = Harness.Top.ToString() == "SubForm:0";
				if (!talk && Harness.Shows(text)) {
					return;
				}
				if (talk) {
					Harness.Ok();
				}
				Harness.Frame();
			}
			Assert.True(Harness.Shows(text), text);
		}

		/// <summary>Runs frames until the text shows; a talk that came first (a customer's) is closed.</summary>
		private static void WaitFor(string text) {
			for (int i = 0; i < 300 && !Harness.Shows(text); i++) {
				Harness.Frame();
				if (i % 40 == 39 && Harness.Top.ToString() == "SubForm:0") {
					Harness.Ok();
				}
			}
			Assert.True(Harness.Shows(text), text);
		}

		[Fact]
		public void FeverGaugeFillsAndFeverRunsOnlyInItsHours() {
			Harness.NewGame(0);
			Game game = Apdat.game_;
			SetHour(20);
			// gains above 50 are cut to 50: three gains leave the 200 gauge short, a fourth fills it
			for (int i = 0; i < 3; i++) {
				game.AddFeverGauge(90);
			}
			Harness.Frames(120);
			Assert.Equal(75, game.GetFeverGaugeRate());
			game.AddFeverGauge(90);
			WaitFor("人气满了");
			Assert.True(game.IsFeverGaugeFull());
			Harness.CloseOverlays();

			// outside the fever hours the button tells so and the gauge stays full
			SetHour(20);
			Harness.Frame();
			Harness.TapRegion(5, 0x1001F);	// the fever button
			WaitFor("庆典只能在白天举行");
			Harness.CloseOverlays();
			Assert.False(game.IsFever());
			Assert.True(game.IsFeverGaugeFull());

			// in the hours it starts the 1001-frame bonus and empties the gauge; gains meanwhile are dropped
			SetHour(10);
			Harness.Frame();
			Harness.TapRegion(5, 0x1001F);	// the fever button
			Assert.True(game.IsFever());
			Assert.Equal(0, game.GetFeverGaugeRate());
			WaitFor("庆典开始了");
			Harness.CloseOverlays();
			game.AddFeverGauge(50);
			int frames = 0;
			while (game.IsFever() && frames < 1100) {
				SetHour(10);
				Harness.Frame();
				frames++;
			}
			Assert.InRange(frames, 950, 1001);
			Assert.Equal(0, game.GetFeverGaugeRate());
		}

		[Fact]
		public void DailyMissionCountsOnlyItsTargetPaysItsRewardAndCanBeSuspended() {
			Harness.NewGame(0);
			Apdat.OpenMenu(24, false);
			MissionManager mm = MissionManager.GetInstance();
			Assert.Equal(0, mm.GetTodayMission().id_);	// every day begins with 5 male students, 10 lamp points
			MissionButton();
			Assert.True(mm.IsChallenging());
			Harness.Frame();
			Assert.True(Harness.Shows("男学生  有  5人使用站点"));
			// other customers and sales are not this mission's
			mm.AddValue(MissionData.TYPE_CUSTOMER_VISIT, MissionData.CUSTOMER_STUDENT_FEMALE, 5);
			Apdat.AddSales(50000000);
			mm.AddValue(MissionData.TYPE_CUSTOMER_VISIT, MissionData.CUSTOMER_STUDENT_MALE, 4);
			Harness.Frames(2);
			Assert.True(mm.IsChallenging());
			long points = Apdat.GetPoint();
			mm.AddValue(MissionData.TYPE_CUSTOMER_VISIT, MissionData.CUSTOMER_STUDENT_MALE, 1);
			WaitFor("获得了10点");
			Harness.CloseOverlays();
			Assert.Equal(points + 10, Apdat.GetPoint());
			Assert.False(mm.IsChallenging());

			// the next waits for the player: 10 visits to the 便利店 for 20万
			MissionData next = mm.GetTodayMission();
			Assert.Equal(1, next.id_);
			MissionButton();
			ChipModel shop = Apdat.chipModels_[next.target_];
			Human human = new Human(Apdat.map_, 1);
			for (int i = 0; i < 3; i++) {
				shop.Visit(human);
			}
			// suspended (the mission frame's button) it counts nothing, resumed it goes on from 3
			Harness.TapRegion(39, 0);	// the mission frame's button
			WaitFor("要中断今天的任务吗？");
			Harness.TapRegion(3, 0x20000);	// 是
			Harness.Frames(2);
			Assert.True(mm.IsSuspended());
			for (int i = 0; i < 10; i++) {
				shop.Visit(human);
			}
			Harness.Frames(2);
			Assert.True(mm.IsSuspended());
			MenuTab(2);
			Assert.True(Harness.Shows("继续"));
			ToGame();
			MissionButton();
			Assert.True(mm.IsChallenging());
			long money = MoneyLessSales();
			for (int i = 0; i < 6; i++) {
				shop.Visit(human);
			}
			Harness.Frames(2);
			Assert.True(mm.IsChallenging());
			shop.Visit(human);
			WaitFor("获得了20万元");
			Harness.CloseOverlays();
			Assert.Equal(money + 20, MoneyLessSales());
		}

		[Fact]
		public void TutorialStepsEndWhenThePlayerDoesWhatTheyAsk() {
			Harness.NewGame(0);
			TutorialManager tm = TutorialManager.GetInstance();
			Harness.Frame();
			Assert.True(Harness.Shows("先来建造设施吧"));
			// opening the build menu (its guide talk) ends step 0
			MenuTab(0);
			Harness.Ok();
			ToGame();
			Harness.Frames(2);
			Assert.True(Harness.Shows("选一个设施"));
			// the station's own 便利店 doesn't end step 1; one the player builds does
			Harness.Frames(5);
			Assert.True(Harness.Shows("选一个设施"));
			Apdat.chipModels_[32].AddBuildNum(1);	// what GameForm does when the player pays for a 面包店
			Harness.Frames(2);
			Assert.True(Harness.Shows("接下来编成列车"));
			Assert.Equal(8, tm.GetTargetMenu());
			// the train formation list (its guide talk)
			MenuTab(1);
			PickEntry(1);
			ToGame();
			Harness.Frames(2);
			Assert.True(Harness.Shows("把编好的列车放到站台上"));
			// a train set placed on the platform, then a route chosen for it
			Platform platform = Apdat.map_.GetPlatform(0);
			TrainManager.GetInstance().CreateTrainSet(0, new[] { Apdat.carModels_[0] }).BindPlatform(platform);
			Harness.Frames(2);
			Assert.True(Harness.Shows("给站台选一条路线"));
			platform.Route = 0;
			Harness.Frames(2);
			Assert.True(Harness.Shows("客人多了人气会上升"));
			Assert.Equal(2, tm.GetTargetType());	// the finger on the fever gauge
			// the hint frame's tap goes on
			Harness.TapRegion(5, 0x10017);
			Harness.Frames(2);
			Assert.True(Harness.Shows("这里可以切换显示的楼层"));
			Harness.TapRegion(5, 0x10017);
			Harness.Frames(2);
			Assert.True(Harness.Shows("每天都有任务"));
			// a script can send the tutorial back to a step
			Apdat.ExecuteScript(new[] { (int)Script.Type.Tutorial, 6 });
			Harness.Frame();
			Assert.True(Harness.Shows("这里可以切换显示的楼层"));
			Harness.TapRegion(5, 0x10017);
			Harness.Frames(2);
			// the last: starting the day's mission
			Apdat.OpenMenu(24, false);
			MissionButton();
			Harness.Frames(2);
			Assert.False(tm.IsTutoring());
			Assert.False(Harness.Shows("每天都有任务"));
		}

		[Fact]
		public void MonthEndPaysSalariesAndTheReportsAddUpTheYear() {
			Harness.NewGame(0);
			BalanceRecordManager records = BalanceRecordManager.GetInstance();
			ResearchManager.GetInstance().AddResearcher(0, 9);	// 小明: 10万 a month
			Apdat.AddSales(1234567);	// 123万, on top of what customers paid so far
			long sales = records.ComputeIncomeSubtotal(BalanceRecordPeriod.Monthly);
			long money = Apdat.GetMoney();
			EndOfDay();
			// the salary is paid at the roll-over; what customers pay after it is the new month's
			Assert.Equal(money - 10 + records.ComputeIncomeSubtotal(BalanceRecordPeriod.Monthly), Apdat.GetMoney());
			Assert.Equal(10, records.GetExpense(BalanceRecordPeriod.Yearly, BalanceRecordType.Staff));
			Assert.Equal(sales - 10, records.GetProfit(0));
			Harness.Frames(60);
			Assert.True(Harness.Shows(MyFormBase.YEN(sales)));
			Assert.True(Harness.Shows("10万"));

			// December ends: the year's report, then the national ranking
			Apdat.AddSales(20054330);	// 2005万
			Apdat.save_.ints[AppData.DATA_MONTH] = 11;
			long yearSales = records.ComputeIncomeSubtotal(BalanceRecordPeriod.Yearly);
			EndOfDay();
			Harness.Ok();	// the map select: the same map
			Harness.Frames(5);
			Harness.Key(18);
			Harness.Ok();
			Harness.Frames(5);
			SkipTalks();
			Assert.Equal("SubForm:43", Harness.Top.ToString());
			Harness.Frame();
			Assert.True(Harness.Shows(MyFormBase.YEN(yearSales)));
			Assert.True(Harness.Shows("20万"));	// expenses: two salaries
			Assert.True(Harness.Shows(MyFormBase.YEN(yearSales - 20)));	// profit
			Harness.Ok();
			Harness.Frames(2);
			Assert.Equal("SubForm:44", Harness.Top.ToString());
			Assert.True(Harness.Shows("年间全国排名"));
			Assert.True(Harness.Shows(Apdat.save_.strs[AppData.SAVES_NAME]));
			RankingData beaten = Apdat.GetRankingData(Apdat.GetCurrentMapHighscore());
			Assert.NotNull(beaten);	// the year beat a rival: its prize comes next
			long coins = Apdat.sysSave_.ints[16];
			int[] stocks = beaten.items_.Select(i => Apdat.itemData_[i].GetStock()).ToArray();
			Harness.Soft(2);
			Harness.Frames(60);
			Harness.Ok();
			Harness.Frames(2);
			Assert.Equal(coins + beaten.coin_, Apdat.sysSave_.ints[16]);
			Assert.Equal(stocks.Select(n => n + 1), beaten.items_.Select(i => Apdat.itemData_[i].GetStock()));
			Assert.Same(Apdat.frmGame_, Harness.Top);
			Assert.Equal(0, records.ComputeIncomeSubtotal(BalanceRecordPeriod.Yearly));
		}

		[Fact]
		public void SeasonEventIsPaidForAndItsCustomersComeByTrain() {
			Harness.NewGame(0);
			Apdat.save_.ints[AppData.DATA_MONTH] = 1;
			EndOfDay();	// March: spring
			Apdat.save_.ints[13] = 12 * 3600 - Apdat.GetAddTime();
			Harness.Frame();
			WaitFor("这个季节的活动时间到了");
			SkipTalks();
			WaitFor("春季赏花会");
			Harness.Frames(20);	// the screen takes no input at first
			SeasonEventData data = Apdat.seasonEventData_[0];
			Assert.Equal(50, SeasonEventManager.GetInstance().GetCost(data));	// at town level 1
			long money = MoneyLessSales();
			Harness.TapRegion(5, 0x10019);	// 決定
			WaitFor("请老人们来赏花");
			Assert.Equal(money - 50, MoneyLessSales());
			Assert.Equal(1, data.execNum_);
			ToGame();
			// no flowers in the station: the fewest (5) of its elderly women, brought by the first train
			Platform platform = Apdat.map_.GetPlatform(0);
			platform.Route = 0;
			TrainManager.GetInstance().CreateTrainSet(0, new[] { Apdat.carModels_[0] }).BindPlatform(platform);
			System.Func<int> guests = () => Apdat.map_.allHumans_.Count<Human>(h => h.characterIndex_ == 6);
			Assert.Equal(0, guests());
			Harness.RunUntil(() => guests() > 0, 1500);
			Assert.Equal(5, guests());
		}

		[Fact]
		public void ResearchRunsItsHoursAndMailsItsResult() {
			Harness.NewGame(0);
			Apdat.OpenMenu(7, false);
			// 15:00: the researches whose terms hold are found
			Apdat.save_.ints[13] = 15 * 3600 - Apdat.GetAddTime();
			Harness.Frame();
			Assert.True(Harness.Shows("发现了5项新的研究"));
			ResearchManager.GetInstance().AddResearcher(0, 9);	// 小明, hired (as PeopleTests hires him)
			// 通勤电车开发: 6 hours for 50 lamp points
			Apdat.AddPoint(50, false);
			MenuTab(1);
			Harness.Ok();	// 研究
			Reach("小明(研究员)采用");
			Harness.Ok();	// the new researcher's first press
			Harness.Frame();
			Harness.Ok();
			Reach("LV提升");
			Harness.Ok();	// 车辆开发
			Reach("所要:6时间");
			Harness.Ok();
			Reach("最大乘客数");
			Harness.Ok();
			Reach("費用 <pic=lamp>50");
			Harness.Ok();
			Researcher researcher = ResearchManager.GetInstance().GetResearcher(0);
			ResearchData research = Apdat.researchData_[0];
			Harness.RunUntil(() => researcher.IsRunning(), 60);	// once the payment is shown
			Assert.Equal(0, Apdat.GetPoint());
			Assert.Equal(ResearchData.STATE_RUNNING, research.state_);
			ToGame();
			bool delayed = Mails(MailData.CategoryResearchReport).Length > 0;	// 1 in 10: 4 hours more and a report mail
			int frames = 0;
			while (researcher.IsRunning() && frames < 2000) {
				Harness.Frame();
				frames++;
			}
			Assert.InRange(frames, delayed ? 1190 : 710, delayed ? 1200 : 720);
			Assert.Empty(Mails(MailData.CategoryResearchReport));
			Assert.Contains(Assert.Single(Mails(MailData.CategoryResearchComplete)), new[] { 3, 4 });	// done, or a big success
			Assert.Equal(ResearchData.STATE_FOUND, research.state_);	// a car can be developed again
		}

		[Fact]
		public void PopupsStackUpToThreeAndBalloonsLeaveInTime() {
			Harness.NewGame(0);
			Harness.Frames(120);
			Apdat.AddMoney(5);
			Apdat.AddMoney(5);	// the same text again: shown once
			Apdat.AddPoint(1);
			Apdat.AddPoint(2);
			Apdat.AddPoint(3);	// a fourth: the oldest goes
			Harness.Frame();
			Assert.Equal(new[] { "+1pt", "+2pt", "+3pt" }, Harness.Texts().Where(t => t.StartsWith("+")).OrderBy(t => t));
			Harness.Frames(100);
			Assert.False(Harness.Shows("pt"));

			// the add-area mode's hint stays until the mode ends
			Apdat.OpenMenu(6, false);
			MenuTab(0);
			PickEntry(2);
			Harness.RunUntil(() => Harness.Top.ToString() == "SubForm:0", 200);
			SkipTalks();
			Harness.Frames(150);
			Assert.True(Harness.Shows("请选择一个场所"));
			Harness.Soft(2);
			Harness.Frames(2);
			Assert.False(Harness.Shows("请选择一个场所"));

			// a facility out of stock shows its balloon when chosen, for 90 frames
			Building shop = Apdat.map_.facilities_.Cast<Building>().First(b => b.model_.id_ == 30);
			shop.AddStock(-shop.GetStockMax());
			Apdat.frmGame_.SetCursor(shop.mapchip_.drawX_ + 30, shop.mapchip_.drawY_ + 15);
			Harness.Frame();
			Harness.Ok();
			Harness.Frame();
			Assert.True(Harness.Shows("便利店"));
			Assert.Equal(1, Balloons());
			Harness.Frames(89);
			Assert.Equal(0, Balloons());
		}

		[Fact]
		public void ResearchUnlocksByItsTermsAndEndsOnDismissalOrCompletion() {
			Harness.NewGame(0);
			ResearchManager rm = ResearchManager.GetInstance();
			// the monthly check at town level 3: the 5 without terms and the 2 asking level 3
			Apdat.save_.ints[22] = 3;
			Apdat.itemData_[0].SubStock(Apdat.itemData_[0].GetStock());
			Assert.Equal(7, rm.UpdateResearchList(true));
			string[][] escalator = rm.MakeTermTexts(ResearchData.TYPE_BUILDING)[1];	// 自动扶梯投资: level 5, one item 0
			Assert.Equal(new[] { "城镇LV5以上", "3/5" }, escalator[0]);
			Assert.Equal("0/1", escalator[1][1]);
			Apdat.save_.ints[22] = 5;
			Apdat.itemData_[0].AddStock(1);
			Assert.Equal(5, rm.UpdateResearchList(true));
			Assert.Equal(ResearchData.STATE_FOUND, Apdat.researchData_[9].state_);
			Assert.Equal(ResearchData.STATE_UNFOUND, Apdat.researchData_[15].state_);	// level 6

			// dismissed mid-research, the research goes back to the list
			ResearchData town = Apdat.researchData_[10];
			rm.AddResearcher(0, 9);
			rm.StartResearch(0, town.id_);
			Assert.Equal(ResearchData.STATE_RUNNING, town.state_);
			rm.RemoveResearcher(0);
			Assert.Null(rm.GetResearcher(0));
			Assert.Equal(ResearchData.STATE_FOUND, town.state_);
			Assert.Empty(Mails(MailData.CategoryResearchReport));
			// completed at once (the 5-coin button), a town research is done for good
			rm.AddResearcher(0, 9);
			rm.StartResearch(0, town.id_);
			rm.CompleteResearch(0);
			Assert.Equal(ResearchData.STATE_DONE, town.state_);
			Assert.DoesNotContain(town, rm.GetUnlockedResearchList(ResearchData.TYPE_TOWN).List);
			Assert.Empty(Mails(MailData.CategoryResearchReport));
			Assert.Contains(Assert.Single(Mails(MailData.CategoryResearchComplete)), new[] { 3, 4 });
		}

		[Fact]
		public void ManagersComeBackFromTheSaveAsTheyWere() {
			Harness.NewGame(0);
			ResearchManager rm = ResearchManager.GetInstance();
			rm.AddSlot();
			rm.AddResearcher(1, 9);
			Apdat.researchData_[0].ChangeState(ResearchData.STATE_FOUND);
			rm.StartResearch(1, 0);
			Harness.Frames(10);
			TutorialManager.GetInstance().Start(4);
			Apdat.AddSales(3000000);
			Apdat.OpenMenu(24, false);
			MissionButton();
			MissionManager.GetInstance().AddValue(MissionData.TYPE_CUSTOMER_VISIT, MissionData.CUSTOMER_STUDENT_MALE, 2);
			SeasonEventManager.GetInstance().StartEvent(Apdat.seasonEventData_[1]);
			Apdat.game_.AddFeverGauge(30);
			Harness.Frames(15);
			Apdat.AddMoney(7);
			int remaining = rm.GetResearcher(1).GetRemainingTime();
			int gauge = Apdat.game_.GetFeverGaugeRate();
			int slot = AppData.currentSaveSlot_;
			// Mails of one month come back newest first by MailManager's own rule, so a research delay mail
			// (one start in ten) would change their order; the mails' round trip is PeopleTests'.
			MailManager.RemoveAllMails();
			Apdat.SaveGame();
			byte[] record = RecordStore.ReadRecord(0, 1 + slot);
			byte[] share = Apdat.sysSave_.bins[1];

			Apdat.InitGameData();
			Apdat.LoadGame(slot);
			Apdat.OnGameLoaded();
			Apdat.SaveGame();
			Assert.Equal(record, RecordStore.ReadRecord(0, 1 + slot));
			Assert.Equal(share, Apdat.sysSave_.bins[1]);
			Assert.Equal(2, rm.GetOpenSlotsNum());
			Assert.Equal(remaining, rm.GetResearcher(1).GetRemainingTime());
			Assert.Equal(gauge, Apdat.game_.GetFeverGaugeRate());
			Assert.Equal(300, BalanceRecordManager.GetInstance().GetIncome(BalanceRecordPeriod.Yearly, BalanceRecordType.Building));
			Assert.True(MissionManager.GetInstance().IsChallenging());
			Harness.Frame();
			Assert.True(Harness.Shows("给站台选一条路线"));
			Assert.True(Harness.Shows("+7万"));
		}
	}
}
