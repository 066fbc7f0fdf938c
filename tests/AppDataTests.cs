// Tests of AppData's jobs as the game runs them: the system save a start reads, a new game, the
// slot save and continuing it from the title, payments, the calendar, events and script opcodes.
using System.Linq;
using Xunit;
using java.io;
using kairo.unity.util;
using data;
using game;
using main;

namespace tests {
	public class AppDataTests {
		private static AppData Apdat => Harness.Apdat;

		private static byte[] MapBytes() {
			var s = new ByteArrayOutputStream();
			Apdat.map_.Serialize(s);
			return s.ToByteArray();
		}

		/// <summary>Ends the day at the next frame of the play screen.</summary>
		private static void EndOfDay() {
			Apdat.save_.ints[13] = 86400 - Apdat.GetAddTime();
			Harness.Frame();
		}

		[Fact]
		public void SystemSaveKeepsCoinsAndTheCrashLogForTheNextStart() {
			Harness.NewGame(0);
			string log = Apdat.sysSave_.strs[2];
			int coins = Apdat.sysSave_.ints[16];
			Apdat.AddCoin(25);
			Apdat.AddErrorLog(new string('x', 10300));
			Apdat.AddErrorLog("last\n");
			// the next start reads the record store again (BootForm.Init: LoadSystem)
			Apdat.sysSave_ = null;
			Assert.True(Apdat.LoadSystem());
			Assert.Equal(coins + 25, Apdat.sysSave_.ints[16]);
			Assert.Equal(10240, Apdat.sysSave_.strs[2].Length);
			Assert.EndsWith("xxlast\n", Apdat.sysSave_.strs[2]);
			Apdat.sysSave_.strs[2] = log;
			Apdat.SubCoin(25);
		}

		[Fact]
		public void NewGameStartsTheCalendarAndKeepsOrWipesTheOtherSlots() {
			Harness.NewGame(0);
			Assert.Equal(8, Apdat.GetHour());
			Assert.Equal(0, Apdat.GetMonth());
			Assert.Equal(0, Apdat.GetYear());
			Assert.Equal(3, Apdat.GetSeason());	// January: winter
			Assert.Equal(1, Apdat.GetTownLevel());
			Assert.Equal(Apdat.mapList_[0].population_, Apdat.save_.ints[18]);
			Assert.True(Apdat.IsMenuOpen(4));	// building: from level 1
			Assert.False(Apdat.IsMenuOpen(7));	// research: from level 2
			Assert.Equal(EventData.STATE_DONE, Apdat.eventData_[0].state_);	// the opening ran
			Assert.True(Apdat.SaveDataExists(0));
			Assert.Equal(0, Apdat.sysSave_.ints[6]);

			// another map (as the map select starts it) keeps the saved slots and what was found
			Apdat.ExecuteScript(new[] { 8, 32 });
			Apdat.SaveGame();
			Apdat.AllInit();
			Assert.True(Apdat.NewGame(1, false));
			Assert.Equal(1, Apdat.map_.GetMapData().id_);
			Assert.True(Apdat.SaveDataExists(0) && Apdat.SaveDataExists(1));
			Assert.Equal(1, Apdat.chipModels_[32].state_);
			// starting over as the first game wipes the other slots and the finds
			Apdat.AllInit();
			Assert.True(Apdat.NewGame(0, true));
			Assert.False(Apdat.SaveDataExists(1));
			Assert.Equal(0, Apdat.chipModels_[32].state_);
		}

		[Fact]
		public void GameSavedInASlotContinuesFromTheTitleWithItsClockMoneyAndMap() {
			Harness.NewGame(0);
			Apdat.save_.ints[13] = 15 * 3600;
			Apdat.AddMoney(234, false);
			Apdat.OpenFloor(0);
			Apdat.ExecuteScript(new[] { 8, 32 });	// finds the bakery
			Apdat.chipModels_[32].AddBuildStock(2);
			MailManager.Init();	// one mail: two of one month come back from a load in the other order
			MailManager.AddMail(5, 0);
			int mails = MailManager.GetAllMailsNum();
			Harness.Frame();
			Harness.Soft(1);	// "保存": the save screen saves the slot
			Harness.RunUntil(() => Harness.Shows("游戏保存完成"), 5);
			int clock = Apdat.save_.ints[13];
			long money = Apdat.GetMoney();
			int stock = Apdat.chipModels_[32].GetBuildStock();
			byte[] map = MapBytes();
			byte[] record = RecordStore.ReadRecord(0, 1 + AppData.currentSaveSlot_);
			Harness.Ok();
			Harness.Frames(20);
			Assert.NotEqual(clock, Apdat.save_.ints[13]);

			// back at the title, OK continues the slot (TitleForm.ContinueGame)
			Harness.Forms.ChangeCurrentForm(Apdat.frmTitle_);
			Harness.Frames(45);
			Assert.Null(Apdat.save_);
			Harness.Ok();
			Assert.Same(Apdat.frmGame_, Harness.Top);
			Assert.Equal(clock, Apdat.save_.ints[13]);
			Assert.Equal(money, Apdat.GetMoney());
			Assert.Equal(map, MapBytes());
			Assert.Equal(2, Apdat.map_.GetFloorState(0));
			Assert.Equal(1, Apdat.chipModels_[32].state_);
			Assert.Equal(stock, Apdat.chipModels_[32].GetBuildStock());
			Assert.Equal(mails, MailManager.GetAllMailsNum());
			// everything read back is written again as it was
			Apdat.SaveGame();
			Assert.Equal(record, RecordStore.ReadRecord(0, 1 + AppData.currentSaveSlot_));
		}

		[Fact]
		public void PayCostTakesOnlyWhatCanBePaid() {
			Harness.NewGame(0);
			long money = Apdat.GetMoney();
			bool? paid = null;
			Assert.False(Apdat.PayCost((int)money + 1, AppData.CURRENCY_MONEY, p => paid = p));
			Harness.RunUntil(() => Harness.Shows("资金不够"), 20);	// the not-enough event 8
			Assert.Equal(money, Apdat.GetMoney());
			Harness.CloseOverlays();

			int coins = Apdat.sysSave_.ints[16];
			Assert.False(Apdat.PayCost(coins + 1, AppData.CURRENCY_COIN, p => paid = p));
			Harness.RunUntil(() => Harness.Shows("硬币不够"), 20);	// event 9
			Assert.Equal(coins, Apdat.sysSave_.ints[16]);
			Harness.CloseOverlays();
			Assert.Null(paid);

			// enough: taken at once, the payment is shown, then the callback runs
			Assert.True(Apdat.PayCost(300, AppData.CURRENCY_MONEY, p => paid = p));
			Assert.Equal(money - 300, Apdat.GetMoney());
			Harness.Frame();
			Assert.True(Harness.Shows("-300"));
			Harness.RunUntil(() => paid == true, 30);
			Assert.Same(Apdat.frmGame_, Harness.Top);
		}

		[Fact]
		public void CalendarRollsMonthsSeasonsAndYears() {
			Harness.NewGame(0);
			Apdat.save_.ints[AppData.DATA_MONTH] = 1;
			EndOfDay();
			Assert.Equal(2, Apdat.GetMonth());
			Assert.Equal(0, Apdat.GetSeason());	// March: spring
			Assert.Equal(0, Apdat.save_.ints[13]);	// midnight
			Harness.Frame();
			Assert.True(Harness.Shows("2月改变了模式"));	// the monthly report of February

			Apdat.save_.ints[AppData.DATA_MONTH] = 10;
			Apdat.save_.ints[9] = 2;
			EndOfDay();
			Assert.Equal(11, Apdat.GetMonth());
			Assert.Equal(3, Apdat.GetSeason());	// December: winter
			Assert.Equal(0, Apdat.GetYear());

			EndOfDay();
			Assert.Equal(0, Apdat.GetMonth());
			Assert.Equal(1, Apdat.GetYear());
			Assert.Equal(3, Apdat.GetSeason());
			Assert.Equal(1, Apdat.GetSysGame(0).ints[2]);
			// the yearly report, then the map select for the new year
			Assert.Equal("SubForm:21", Harness.Top.ToString());
			Assert.Contains(Enumerable.Range(0, Harness.Forms.GetFormsNum()), i => Harness.Forms.GetForm(i).ToString() == "SubForm:43");
		}

		[Fact]
		public void TownLevelsUpAfterTheMonthlyReportOnlyAtItsPopulation() {
			Harness.NewGame(0);
			Apdat.AddPopulation(Apdat.GetPopulationToTownLevelUp() - 1);
			EndOfDay();
			Harness.RunUntil(() => Harness.Top != Apdat.frmGame_ || Apdat.GetHour() >= 2, 400);
			Assert.Equal(1, Apdat.GetTownLevel());
			Assert.Same(Apdat.frmGame_, Harness.Top);

			Apdat.AddPopulation(1);
			EndOfDay();
			Harness.RunUntil(() => Harness.Top != Apdat.frmGame_, 400);
			Assert.Equal(2, Apdat.GetTownLevel());
			Assert.True(Apdat.IsMenuOpen(7) && Apdat.IsSubMenuNew(7));	// research opens at level 2
			Assert.Contains(Enumerable.Range(0, Harness.Forms.GetFormsNum()), i => Harness.Forms.GetForm(i).ToString() == "SubForm:42");
			Harness.RunUntil(() => Harness.Shows("城镇的等级提升了"), 40);	// event 1
		}

		[Fact]
		public void EventShowsItsTalkThenRunsItsScriptOnce() {
			Harness.NewGame(0);
			int mails = MailManager.GetAllMailsNum();
			Apdat.ExecEvent(4);	// talk 13, then {Mail 1 from character 0}; not a repeating event
			Harness.RunUntil(() => Harness.Shows("可以增加新的楼层了"), 40);
			Assert.Equal(mails, MailManager.GetAllMailsNum());
			Harness.CloseOverlays();
			Harness.Frames(2);
			Assert.Equal(mails + 1, MailManager.GetAllMailsNum());
			Assert.Contains(Enumerable.Range(0, mails + 1), i => MailManager.GetMail(i).mailData_.id_ == 1);

			Apdat.ExecEvent(4);
			Harness.Frames(2);
			Assert.Same(Apdat.frmGame_, Harness.Top);
			Assert.Equal(mails + 1, MailManager.GetAllMailsNum());
		}

		[Fact]
		public void ScriptOpcodesChangeWhatTheyName() {
			Harness.NewGame(0);
			Assert.Equal(0, Apdat.carModels_[3].state_);
			Assert.Equal(0, Apdat.routeData_[1].state_);
			Assert.Equal(0, Apdat.characters_[4].state_);
			Assert.Equal(0, Apdat.researchData_[1].state_);
			int population = Apdat.save_.ints[18];
			Apdat.ExecuteScript(new[] { 9, 3 });	// FindCar
			Apdat.ExecuteScript(new[] { 12, 4 });	// FindCharacter
			Apdat.ExecuteScript(new[] { 11, 1 });	// FindResearch
			Apdat.ExecuteScript(new[] { 13, 150 });	// Population
			Apdat.ExecuteScript(new[] { 14, Apdat.routeData_[1].foundRoutePoints_[0] });	// RoutePoint: route 1 is reached
			Assert.Equal(CarModel.STATE_FOUND, Apdat.carModels_[3].state_);
			Assert.Equal(Character.STATE_FOUND, Apdat.characters_[4].state_);
			Assert.Equal(ResearchData.STATE_FOUND, Apdat.researchData_[1].state_);
			Assert.Equal(population + 150, Apdat.save_.ints[18]);
			Assert.Equal(RouteData.STATE_FOUND, Apdat.routeData_[1].state_);

			// the car research result: the car is found and stocked, the new-train event shows
			ResearchData research = Apdat.researchData_[2];
			CarModel car = Apdat.carModels_[research.dataId_];
			int stock = car.GetStock();
			Apdat.ExecuteScript(new[] { 28, research.id_, -1 });
			Assert.Equal(CarModel.STATE_FOUND, car.state_);
			Assert.Equal(stock + research.num_, car.GetStock());
			Harness.RunUntil(() => Harness.Shows("开发成功"), 40);
			Harness.CloseOverlays();

			// a reward is paid when its get screen is closed
			long money = Apdat.GetMoney();
			Apdat.ExecuteScript(new[] { 3, 70 });
			Harness.Frame();
			Assert.Equal(money, Apdat.GetMoney());
			Harness.CloseOverlays();
			Assert.Equal(money + 70, Apdat.GetMoney());
		}
	}
}
