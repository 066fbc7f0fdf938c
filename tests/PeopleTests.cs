// Passengers, trains, train sets, routes, mail, researchers and customers (issue 7), driven as the
// game joins them: the screens the menus push, GameForm frames, TrainManager and MailManager.
using System;
using System.Linq;
using data;
using form;
using game;
using java.io;
using main;
using Xunit;

namespace tests {
	public class PeopleTests {
		private static AppData A => Harness.Apdat;

		/** Plays frames (closing whatever the game pushes over the play screen) until done. */
		private static void Play(Func<bool> done, int max = 3000) {
			for (int i = 0; i < max && !done(); i++) {
				if (Harness.Top != A.frmGame_) {
					Harness.Ok();
				}
				Harness.Frame();
			}
			Assert.True(done(), "not reached; top: " + Harness.Top);
		}

		/** Closes the talks a screen opens with (kind 0) and lets the screen draw. */
		private static void Talks() {
			for (int i = 0, calm = 0; i < 200 && calm < 3; i++) {
				calm = Harness.Top.ToString() == "SubForm:0" ? 0 : calm + 1;
				if (calm == 0) {
					Harness.Ok();
				}
				Harness.Frame();
			}
		}

		/** Presses OK until the top form changes (screens that wait before they take the key). */
		private static void OkTillChange() {
			var top = Harness.Top;
			for (int i = 0; i < 200 && Harness.Top == top; i++) {
				Harness.Ok();
				Harness.Frame();
			}
			Talks();
		}

		/** OK, then a frame with the key released (held keys pulse once) */
		private static void Ok() {
			Harness.Ok();
			Harness.Frame();
		}

		private static void Push(SubForm f) {
			Harness.Forms.Push(f);
			Harness.Frames(2);
			Talks();
		}

		private static long Yen() {
			return A.GetMoney() * 10000 + A.save_.ints[12];
		}

		[Fact]
		public void ARouteChosenForAPlatformBringsTrainsThatCarryPassengersFromTheWicket() {
			Harness.NewGame(0);
			Map map = A.map_;
			Platform p = map.GetPlatform(0);
			TrainManager tm = TrainManager.GetInstance();
			Push(SubForm.CreateRouteSelect(p));	// a tap on the platform opens it
			Ok();
			Harness.Tap(50, 175);	// 是
			Harness.CloseOverlays();
			Assert.Equal(0, p.Route);
			TrainSet set = tm.SearchTrainSet(p.platformNo_);
			Assert.Equal(new[] { 0 }, set.carModelIds_);
			Assert.Equal(1, tm.CountRunningTrainSets());

			// a passenger who came in at the entrance passes the wicket and waits on the platform
			Human rider = null;
			Play(() => (rider = map.allHumans_.List.FirstOrDefault(h => h.Check(16) && h.state_ == Human.ST_WAIT_TRAIN)) != null);
			Assert.True(A.save_.ints[26] > 0);
			Assert.True(rider.GetCharacter().enterNumYearly_ > 0);
			Play(() => tm.SearchTrainStoppingAt(p.platformNo_) != null);
			Train train = tm.SearchTrainStoppingAt(p.platformNo_);
			long yen = Yen();
			Play(() => !map.allHumans_.Contains(rider), 200);
			Assert.Equal(Train.S_STOP, train.state_);
			Assert.True(Yen() - yen >= A.routeData_[0].GetFareMin());	// the fare
			// the train's badge: its load and its passengers
			Harness.Frame();
			Assert.True(Harness.Shows(train.CountPassengers() + "人"));
			Assert.True(Harness.Shows(train.ComputePassengerRate() + "%"));
			// it leaves, and the next one comes
			Play(() => tm.SearchTrainStoppingAt(p.platformNo_) == null && train.state_ == Train.S_GONE, 400);
			Play(() => tm.SearchTrainStoppingAt(p.platformNo_) != null);
		}

		[Fact]
		public void PassengersUseAnOpenFacilityAndAreSatisfied() {
			Harness.Served();
			Map map = A.map_;
			Building bench = map.Build(22, 1, 9, 1, true, 0, false, true);
			Human user = null;
			Play(() => (user = map.allHumans_.List.FirstOrDefault(h => h.Check(Human.BIT_VISITING) && bench.CountVisitingHumans() > 0)) != null);
			Assert.Equal(Human.ST_FACILITY, user.state_);
			Play(() => !user.Check(Human.BIT_VISITING), 500);
			Assert.True(bench.GetVisitorCount() > 0);
			Play(() => user.satisfactionAddBuffer_.IsEmpty(), 100);	// it takes effect bit by bit
			Assert.True(user.GetSatisfactionRate() > 0);
			// ticket machines and wickets are passed, not visited as facilities
			Assert.DoesNotContain(map.allHumans_.List, h => h.state_ == Human.ST_FACILITY && h.targetModel_.type_ != ChipModel.TYPE_FACILITY);
		}

		[Fact]
		public void ATrainSetIsComposedBoughtAndPlacedAndRuns() {
			Harness.NewGame(0);
			Platform p = A.map_.GetPlatform(0);
			p.Route = 0;
			TrainManager tm = TrainManager.GetInstance();
			CarModel bought = A.carModels_[1];
			Assert.Equal(0, bought.GetStock());
			long money = A.GetMoney();
			Push(new SubForm(SubForm.TYPE_TRAIN_SET_SELECT));	// 车辆编成 in the main menu
			Ok();	// the first slot: compose
			Talks();
			Harness.Tap(120, 240);	// the second car of the list
			Talks();
			int spent = (int)money - bought.GetPrice() + 1;
			A.SubMoney(spent, false);
			Harness.TapRegion(3, 0x10014);	// 购入, with too little money
			Talks();
			Assert.Equal(0, bought.GetStock());
			A.AddMoney(spent, false);
			Harness.TapRegion(3, 0x10014);	// 购入
			OkTillChange();
			Harness.Frames(30);
			Assert.Equal(money - bought.GetPrice(), A.GetMoney());
			Harness.Key(25);	// 编成完了
			Talks();
			OkTillChange();
			TrainSet set = tm.GetTrainSet(0);
			Assert.Equal(new[] { 1 }, set.carModelIds_);
			Assert.Equal(0, bought.GetStock());
			Assert.False(set.IsPlaced());
			Ok();	// the set: 改变编成 / 配置
			Harness.Frame();
			Harness.Tap(170, 175);	// 配置
			Talks();
			Ok();	// platform 1
			Talks();
			Assert.True(Harness.Shows(set.name_ + "的1番线配置完成。"));
			OkTillChange();
			Harness.Soft(2);	// back to the station
			Harness.Frame();
			Assert.Same(A.frmGame_, Harness.Top);
			Assert.Equal(p.platformNo_, set.platformNo_);
			Assert.Equal(1, tm.CountRunningTrainSets());
			Play(() => tm.SearchTrainStoppingAt(p.platformNo_) != null);
			Assert.Equal(1, tm.SearchTrainStoppingAt(p.platformNo_).cars_.ElementAt(0).modelId_);
		}

		[Fact]
		public void TheMailBoxOpensMailsRunsTheirGiftsAndShowsTheNews() {
			Harness.NewGame(0);
			// the opening sent the welcome mail, then the opening news: the newest stands on top
			Assert.Equal(new[] { 5, 0 }, new[] { MailManager.GetMail(0).mailDataId_, MailManager.GetMail(1).mailDataId_ });
			A.ExecuteScript(new[] { 16, 8, 1 });	// a customer's gift (100万)
			Assert.Equal(8, MailManager.GetMail(0).mailDataId_);
			Assert.Equal(3, MailManager.GetUnreadMailsNum());
			long money = A.GetMoney();
			int posters = A.itemData_[3].GetStock();
			Push(new SubForm(SubForm.TYPE_MAIL_BOX));	// the mail icon opens it
			Assert.True(Harness.Shows("客人的礼物"));
			Harness.Tap(10, 100);	// the first: the gift
			Talks();
			Assert.True(Harness.Shows("这个邮件在读取之后会被删除。"));
			OkTillChange();	// take it
			OkTillChange();
			Assert.Equal(money + 100, A.GetMoney());
			Assert.Equal(2, MailManager.GetAllMailsNum());	// read, then deleted
			Harness.Tap(10, 120);	// the welcome mail: its 确定 hands on the poster
			Talks();
			Harness.RunUntil(() => Harness.Shows("欢迎来到车站！"), 200);
			OkTillChange();
			OkTillChange();
			Assert.Equal(posters + 1, A.itemData_[3].GetStock());
			Harness.Tap(10, 100);	// the news mail
			Talks();
			Assert.Equal("SubForm:" + SubForm.TYPE_NEWS, Harness.Top.ToString());
			Assert.True(Harness.Shows(A.news_[0].title_));
			Assert.True(MailManager.GetMail(0).read_);
		}
		[Fact]
		public void AResearcherIsRecruitedLevelledAndLaidOff() {
			Harness.NewGame(0);
			A.AddMoney(1000, false);
			A.itemData_[12].AddStock(2);	// 研究手册 (exp)
			ResearchManager rm = ResearchManager.GetInstance();
			long money = A.GetMoney();
			Push(new SubForm(SubForm.TYPE_RESEARCH));	// 研究 in the main menu
			Ok();	// the empty slot: recruit
			Talks();
			OkTillChange();	// hire
			Harness.Frames(30);
			Talks();
			Researcher r = rm.GetResearcher(0);
			Character chara = r.GetCharacter();
			Assert.Equal(Character.TYPE_RESEARCHER, chara.type_);
			Assert.Equal(money - chara.recruitCost_, A.GetMoney());
			Assert.True(chara.newEmploy_);
			Ok();	// clears the new mark
			Ok();	// the researcher's menu
			Talks();
			int level = r.GetLevel();
			Harness.Tap(130, 170);	// LV提升
			Talks();
			Ok();	// choose items
			Harness.Frame();
			int index = A.MakeItemList(false).IndexOf(A.itemData_[12]);
			Harness.Tap(20 + 36 * index, 120);
			Harness.Tap(20 + 36 * index, 120);
			Harness.Key(25);
			Harness.Frame();
			Harness.Key(25);	// use them
			Harness.RunUntil(() => r.GetLevel() == level + 1, 200);
			Harness.RunUntil(() => Harness.Shows(level + "→" + (level + 2)), 100);	// the result: all the books' exp (doubled: they suit him)
			Harness.Frames(12);
			Harness.Key(25);
			Harness.Frames(15);
			Harness.Soft(2);
			Talks();
			Assert.Equal("SubForm:" + SubForm.TYPE_RESEARCH_MENU, Harness.Top.ToString());
			Harness.Tap(130, 255);	// 解雇
			Talks();
			Harness.Tap(170, 175);	// 是
			Talks();
			Assert.Null(rm.GetResearcher(0));
		}

		[Fact]
		public void TheCustomerListCountsTheCustomersInTheStationAndOpensTheirInfo() {
			Harness.Served();
			Map map = A.map_;
			Play(() => map.TotalCustomers() >= 2);
			int staying = map.TotalCustomers();
			int found = A.characters_.Count(c => c.type_ == Character.TYPE_CUSTOMER && c.state_ == Character.STATE_FOUND);
			Push(SubForm.CreateCustomerList(0));
			Assert.True(Harness.Shows(found + "名"));
			Assert.True(Harness.Shows(staying + "名"));
			// the page arrows send the left and right keys: a page on, and back
			Harness.Tap(200, 53);
			Assert.True(Harness.Shows("客人 2/4"));
			Harness.Tap(40, 53);
			Assert.True(Harness.Shows("客人 1/4"));
			Character first = A.characters_.First(c => c.type_ == Character.TYPE_CUSTOMER && c.state_ == Character.STATE_FOUND && c.generation_ == 0);
			Ok();
			Talks();
			Assert.True(Harness.Shows("客人情报"));
			Assert.True(Harness.Shows(first.name_ + "的预定"));
		}

		/** A customer waiting on the platform for a train, as one who walked there */
		private static Human Waiting(Platform p) {
			Human h = A.CreateHuman(A.map_);
			int[] c = A.map_.GetMapChipAt(p.floor_, p.xi_, p.yi_).GetCenter();
			h.floor_ = p.floor_;
			h.SetPosition(c[0], c[1], 0);
			h.platformNo_ = p.platformNo_;
			h.state_ = Human.ST_WAIT_TRAIN;
			return h;
		}

		[Fact]
		public void AWaitingPassengerBoardsOnlyAStoppedTrainWithRoomAndOtherwiseGivesUp() {
			Platform p = Harness.Served();
			TrainManager tm = TrainManager.GetInstance();
			Play(() => tm.SearchTrainStoppingAt(p.platformNo_) != null);
			Train train = tm.SearchTrainStoppingAt(p.platformNo_);
			foreach (Car car in train.cars_) {
				car.passengers_ = car.capacity_;
			}
			Assert.Equal(100, train.ComputePassengerRate());
			Human h = Waiting(p);
			h.Control();
			Assert.True(h.Update());	// full: still waiting
			Assert.Equal(Human.ST_WAIT_TRAIN, h.state_);
			train.cars_.ElementAt(0).passengers_--;
			long yen = Yen();
			h.Control();
			Assert.False(h.Update());	// aboard
			Assert.Equal(train.CountCapacity(), train.CountPassengers());
			Assert.True(Yen() > yen);
			// a train that is not standing with open doors takes nobody; at last the passenger leaves
			Play(() => train.state_ == Train.S_LEAVE, 300);
			train.cars_.ElementAt(0).passengers_ = 0;
			Human late = Waiting(p);
			for (int i = 0; i < 5000 && late.state_ == Human.ST_WAIT_TRAIN; i++) {
				late.Control();
			}
			Assert.Equal(0, train.cars_.ElementAt(0).passengers_);
			Assert.Equal(Human.ST_EXIT_WICKET, late.state_);
			// a platform whose route is taken away sends its passengers out at once
			Human left = Waiting(p);
			p.Route = -1;
			left.Control();
			Assert.Equal(Human.ST_EXIT_WICKET, left.state_);
		}

		[Fact]
		public void AfterServiceHoursATrainComesOnlyForCustomersStillWaiting() {
			Platform p = Harness.Served();
			Map map = A.map_;
			TrainManager tm = TrainManager.GetInstance();
			RouteData route = A.routeData_[p.Route];
			bool stopped = false;
			map.allHumans_.RemoveAllElements();
			A.save_.ints[13] = route.lastTrainHour_ * 3600;	// the last train has gone
			tm.ResetFrame();
			Play(() => (stopped |= tm.SearchTrainStoppingAt(p.platformNo_) != null) || A.GetHour() == 1);
			Assert.False(stopped);
			Assert.True(map.allHumans_.IsEmpty());	// nobody comes at night either
			A.save_.ints[13] = route.lastTrainHour_ * 3600 + 1800;
			Human h = Waiting(p);
			Play(() => !map.allHumans_.Contains(h), 400);	// it boards
			Assert.True(A.GetHour() < route.firstTrainHour_);
		}

		private static int[] Ids() {
			return Enumerable.Range(0, MailManager.GetAllMailsNum()).Select(i => MailManager.GetMail(i).mailDataId_).ToArray();
		}

		[Fact]
		public void MailsKeepTheNewestFirstAndAreRemovedAndSavedInThatOrder() {
			Harness.NewGame(0);
			MailManager.Init();
			A.save_.ints[AppData.DATA_MONTH] = 3;
			MailManager.AddMail(3, 9, 0);	// research done
			A.save_.ints[AppData.DATA_MONTH] = 1;
			MailManager.AddMail(2, 9, 0);	// research delayed: older
			A.save_.ints[AppData.DATA_MONTH] = 2;
			MailManager.AddMail(1, 0, -1, "x");
			Assert.Equal(new[] { 3, 1, 2 }, Ids());
			A.save_.ints[AppData.DATA_YEAR]++;
			A.save_.ints[AppData.DATA_MONTH] = 0;
			MailManager.AddMail(8, 1);	// next year
			Assert.Equal(new[] { 8, 3, 1, 2 }, Ids());
			Assert.Equal(2, MailManager.GetMailsNumTypeOf(MailData.TypeResearch));
			MailManager.GetMail(2).read_ = true;
			Assert.Equal(3, MailManager.GetUnreadMailsNum());
			// saved and loaded in the same order, read marks and texts kept
			var o = new ByteArrayOutputStream();
			MailManager.Serialize(o);
			MailManager.Init();
			MailManager.Deserialize(new ByteArrayInputStream(o.ToByteArray()));
			Assert.Equal(new[] { 8, 3, 1, 2 }, Ids());
			Assert.True(MailManager.GetMail(2).read_);
			Assert.Equal("x", MailManager.GetMail(2).args_);
			Assert.Same(A.researchData_[0], MailManager.GetMail(1).researchData_);
			// removal: by category, by the researcher who sent it, by mail
			Assert.True(MailManager.RemoveMailCategoryOf(MailData.CategoryResearchReport));
			Assert.False(MailManager.RemoveMailCategoryOf(MailData.CategoryResearchReport));
			Assert.False(MailManager.RemoveResearchMail(MailData.CategoryResearchComplete, new Researcher(10)));
			Assert.True(MailManager.RemoveResearchMail(MailData.CategoryResearchComplete, new Researcher(9)));
			Assert.True(MailManager.RemoveMail(8));
			Assert.Equal(new[] { 1 }, Ids());
		}

		[Fact]
		public void TrainSetSlotsCountsBonusSetsAndASavedRunningTrain() {
			Platform p = Harness.Served();	// slot 0
			TrainManager tm = TrainManager.GetInstance();
			TrainSetManager tsm = TrainSetManager.GetInstance();
			CarModel[] cars = A.carModels_;
			TrainSet a = tm.CreateTrainSet(1, new[] { cars[1] });
			TrainSet b = tm.CreateTrainSet(2, new[] { cars[2], cars[2] });
			Assert.Null(tm.CreateTrainSet(1, new[] { cars[0] }));
			Assert.Equal("新车辆03号", b.name_);
			Assert.Equal(3, tm.CountTrainStock());
			Assert.Equal(1, tm.CountRunningTrainSets());	// only the placed set on a route
			Assert.Equal(1, tm.CountRunningCarTypes());
			tm.RemoveTrainSet(a);	// the later sets move up
			Assert.Same(b, tm.GetTrainSet(1));
			Assert.Equal(2, tm.SearchEmptyTrainSetSlot());
			Assert.Same(tm.GetTrainSet(0), tm.SearchTrainSet(p.platformNo_));
			Assert.Equal(p.platformNo_, tm.SearchPlatformNoOfRoute(p.Route));
			// a set of one car model at the map's longest length comes 30% sooner
			RouteData route = A.routeData_[p.Route];
			int n = A.map_.GetMapData().carNumMax_;
			TrainSet full = new TrainSet(Enumerable.Repeat(cars[3], n).ToArray(), "");
			Assert.True(tsm.IsBonusTrainSet(full));
			Assert.Equal((n * cars[3].intervalFrame_ + route.intervalFrame_) * 70 / 100, tm.GetTrainAppearanceIntervalFrame(full, route));
			full.carModelIds_[0] = 0;
			Assert.False(tsm.IsBonusTrainSet(full));
			Assert.Equal(cars[0].intervalFrame_ + (n - 1) * cars[3].intervalFrame_ + route.intervalFrame_, tm.GetTrainAppearanceIntervalFrame(full, route));
			// saved with a train at the platform, loaded, and it goes on
			Play(() => tm.SearchTrainStoppingAt(p.platformNo_) != null);
			Train train = tm.SearchTrainStoppingAt(p.platformNo_);
			var o = new ByteArrayOutputStream();
			tm.Serialize(o);
			tm.Init();
			tsm.Init();
			tm.Deserialize(new ByteArrayInputStream(o.ToByteArray()));
			Train loaded = tm.SearchTrainStoppingAt(p.platformNo_);
			Assert.NotSame(train, loaded);
			Assert.Equal(train.CountPassengers(), loaded.CountPassengers());
			Assert.Equal(train.x_, loaded.x_);
			Assert.Equal(new[] { 2, 2 }, tm.GetTrainSet(1).carModelIds_);
			Assert.Equal("新车辆03号", tm.GetTrainSet(1).name_);
			Assert.Equal(p.platformNo_, tm.GetTrainSet(0).platformNo_);
			Play(() => loaded.state_ == Train.S_GONE, 400);
		}
	}
}
