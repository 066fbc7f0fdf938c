// Tests of the screens as FormManager runs them: the title's choices, the error report, and the
// sub forms opened from where the game opens them (the main menu, the map, mails, events).
using System;
using System.IO;
using System.Linq;
using Xunit;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using form;
using game;
using main;
using System.Collections.Generic;

namespace tests {
	/// <summary>
	/// Most tests start from Harness.NewGame or the title. They steer the forms only through
	/// Harness keys, soft keys, taps and frame steps, then read the top form's type_ or the texts
	/// on screen. Tests that change saved system values put the old ones back in finally blocks, so
	/// later tests start from the same numbers.
	/// </summary>
	public class FormTests {
		private static AppData A => Harness.Apdat;
		/// <summary>
		/// -1 when the top form isn't a SubForm, e.g. the play screen itself, so Kind then equals
		/// no TYPE_ constant.
		/// </summary>
		private static int Kind => Harness.Top is SubForm s ? s.type_ : -1;

		/// <summary>Closes the talks (or the sub forms of that kind) on top with OK.</summary>
		private static void Talks(int kind = SubForm.TYPE_TALK) {
			// Two frames first let a talk opened by the last input reach the top before Kind is
			// read. OK is then pressed once a frame while the top stays of that kind, at most 60
			// times, so a talk that never closes ends the loop instead of hanging the test.
			Harness.Frames(2);
			for (int i = 0; i < 60 && Kind == kind; i++) {
				Harness.Ok();
				Harness.Frame();
			}
		}

		/// <summary>OK, then a frame without it (a key held on two frames is pressed once).</summary>
		private static void Ok() {
			Harness.Ok();
			Harness.Frames(2);
		}

		private static void Key(int bit) {
			Harness.Key(bit);
			Harness.Frame();
		}

		private static void Soft(int n) {
			Harness.Soft(n);
			Harness.Frames(2);
		}

		/// <summary>The 返回 soft key.</summary>
		private static void Back() {
			// Soft key 2, then two more frames, four in all, so the form underneath is on top
			// before the next check.
			Soft(2);
			Harness.Frames(2);
		}

		/// <summary>
		/// Taps the top form's region of this value: in its middle when it has a size; a region the blank
		/// art leaves 0x0 gets what a tap on it gets (the form's OnTouchEvent, then its keys and value).
		/// </summary>
		private static void Press(int value) {
			// A frame first so the regions read are those the current forms last registered.
			Harness.Frame();
			// When several regions share the value, the last one listed is taken; a value with no
			// region makes Last throw InvalidOperationException.
			TouchComponent c = GameView.GetInstance().GetTouchComponents(Harness.Forms).Last(t => t.value == value);
			if (c.w > 0 && c.h > 0) {
				// Tapping the centre: e.g. x 10 and w 40 give a tap at x 30.
				Harness.Tap(c.x + c.w / 2, c.y + c.h / 2);
				Harness.Frame();
				return;
			}
			// Otherwise the tap is acted out by hand on the top form, which must be a MyFormBase
			// or the cast throws.
			MyFormBase form = (MyFormBase)Harness.Top;
			if (form.OnTouchEvent(new TouchEvent { type = TouchEvent.TAP, component = c })) {
				// Only when the form takes the tap do the region's option keys get clicked.
				if (c.option != null && c.option.keys != 0) {
					Canvas.GetInstance().KeyClick(c.option.keys);
				}
				// A value whose upper half is 1 stands for a key, and its low five bits give the
				// bit, e.g. 0x10012 clicks 1 << 18.
				if (value >> 16 == 1) {
					Canvas.GetInstance().KeyClick(1 << (value & 31));
				} else {
					// Any other value goes to the form with its low 16 bits as the short. A menu
					// region, whose bits above 16 equal TYPE_MENU, also gets a select click unless
					// its option carries FLAG_NO_SELECT.
					form.SetTouchValue(value, (short)value);
					if ((value & 0x7FFF0000) == TouchOption.TYPE_MENU && (c.option == null || (c.option.flag & TouchOption.FLAG_NO_SELECT) == 0)) {
						Canvas.GetInstance().KeyClick(Canvas.KEY_SELECT);
					}
				}
			}
			Harness.Frames(2);
		}

		/// <summary>Opens the main menu with its soft key (unless open), taps the tab and the entry.</summary>
		private static void Menu(int tab, int entry) {
			// Soft key 2 is only sent when the main menu isn't already on top.
			if (Kind != SubForm.TYPE_MAIN_MENU) {
				Soft(2);
			}
			// The tab is TYPE_MENU plus the tab number and the entry 0xC0000 plus the entry
			// number, e.g. Menu(3, 4) presses TYPE_MENU|3, then 0xC0004.
			Press(TouchOption.TYPE_MENU | tab);
			Press(0xC0000 | entry);
			Talks();
		}

		/// <summary>The title with no slot saved, past its fade-in.</summary>
		private static void Title() {
			// A new game in slot 0 comes first, then FreshTitle, so the title sits over a booted
			// game.
			Harness.NewGame(0);
			Harness.FreshTitle();
			Harness.Frames(45);
		}

		[Fact]
		public void TitleOkStartsANewGameThroughTheMapSelect() {
			Title();
			// Three OKs in turn: the title, the map select showing 港湾站, and its menu's 从最初开始.
			Ok();
			Assert.Equal(SubForm.TYPE_MAP_SELECT, Kind);
			Assert.True(Harness.Shows("港湾站"));
			Ok();
			Assert.Equal(SubForm.TYPE_MAP_SELECT_MENU, Kind);
			Assert.True(Harness.Shows("从最初开始"));
			Ok();
			// RunUntil caps the wait at 100 frames for the welcome text.
			Harness.RunUntil(() => Harness.Shows("欢迎来到车站"), 100);
			Harness.CloseOverlays();
			Assert.Equal(1000, A.GetMoney());
			Assert.True(A.SaveDataExists(0));
		}

		[Fact]
		public void TitleExitAndSiteAskFirst() {
			Title();
			Soft(2);
			Assert.True(Harness.Shows("结束游戏"));
			Ok();	// 否
			Assert.Same(A.frmTitle_, Harness.Top);
			Soft(1);
			Assert.True(Harness.Shows("连接到星海乐园"));
			// Console output is captured around the yes, because opening the site is printed as
			// "[browser] " followed by URL_SITE. The finally restores stdout even when Ok throws.
			TextWriter stdout = Console.Out;
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			try {
				Ok();	// 是
			} finally {
				Console.SetOut(stdout);
			}
			Assert.Contains("[browser] " + kairo.common.cfg.Config.URL_SITE, printed.ToString());
			Soft(2);
			// After key 16 the next OK answers 是; Ended stays false until that OK.
			Key(16);
			Assert.False(Harness.Ended);
			Ok();	// 是
			// Ending the game empties the form stack.
			Assert.Equal(0, Harness.Forms.GetFormsNum());
			Assert.True(Harness.Ended);
		}

		[Fact]
		public void TitleHeldStarKeyOffersToStartOver() {
			Title();
			// BUTTON_NEW_GAME is fed on two frames in a row, the held key the title reacts to.
			Canvas.GetInstance().FeedKeys(Device.BUTTON_NEW_GAME);
			Harness.Frame();
			Canvas.GetInstance().FeedKeys(Device.BUTTON_NEW_GAME);
			Harness.Frames(2);
			Assert.True(Harness.Shows("确认要重新开始吗？"));
			// As on the exit question, key 16 moves the answer so the OK confirms.
			Key(16);
			Ok();
			Harness.Frame();
			Assert.Equal(SubForm.TYPE_MAP_SELECT, Kind);
		}

		/// <summary>
		/// A form whose Update always throws, pushed to set off the error report.
		/// </summary>
		private class Failing : FormBase {
			public Failing() : base(9) {
			}

			public override bool Update() {
				throw new InvalidOperationException("form failed");
			}
		}

		[Fact]
		public void ErrorReportSendsTheCrashWhenAgreed() {
			Title();
			// Dialog.Answer is swapped for one that always answers yes. The finally puts the old
			// one back, so the swap can't leak into other tests.
			Func<Dialog, int> answer = Dialog.Answer;
			Dialog.Answer = d => Dialog.BUTTON_YES;
			try {
				Harness.Forms.Push(new Failing());
				Harness.Frame();
			} finally {
				Dialog.Answer = answer;
			}
			// After the throw only the SpForm remains, one form on the stack, showing the
			// exception's message.
			Assert.IsType<SpForm>(Harness.Top);
			Assert.Equal(1, Harness.Forms.GetFormsNum());
			Assert.True(Harness.Shows("form failed"));
			// The report count is taken before OK so the test proves exactly one new report, and
			// that it carries the message.
			int reports = system.LocalServer.Reports.Count;
			Ok();
			Assert.Equal(reports + 1, system.LocalServer.Reports.Count);
			Assert.Contains("form failed", system.LocalServer.Reports.Last());
			Assert.True(Harness.Shows("发送完成。"));
			Ok();
			// Closing the sent notice leaves no forms.
			Assert.Equal(0, Harness.Forms.GetFormsNum());
		}

		[Fact]
		public void MainMenuTabsOpenTheSettingsWhoseKeysChangeTheSlots() {
			Harness.NewGame(0);
			Soft(2);
			Assert.Equal(SubForm.TYPE_MAIN_MENU, Kind);
			Assert.True(Harness.Shows("建筑"));
			Press(TouchOption.TYPE_MENU | 3);
			Assert.Equal(SubForm.TYPE_MAIN_MENU, Kind);
			Assert.True(Harness.Shows("设定变更"));
			Press(0xC0003);
			Assert.Equal(SubForm.TYPE_CONFIG, Kind);
			Assert.True(Harness.Shows("画面优先"));
			// sys is the same array as sysSave_.ints, so each key's change shows in it at once.
			// The old quality and bgm are restored and saved in finally because the settings
			// persist between runs.
			int[] sys = A.sysSave_.ints;
			int quality = sys[MyFormBase.SAVE_INTS_QUALITY], bgm = sys[MyFormBase.SAVE_INTS_BGM];
			try {
				// Key 18 flips quality between 0 and 1, e.g. 1 becomes 0.
				Key(18);
				Assert.Equal(1 - quality, sys[MyFormBase.SAVE_INTS_QUALITY]);
				// Nine presses of key 19, then key 16, lower bgm by exactly one.
				for (int i = 0; i < 9; i++) {
					Key(19);
				}
				Key(16);
				Assert.Equal(bgm - 1, sys[MyFormBase.SAVE_INTS_BGM]);
				Back();
				Assert.Equal(SubForm.TYPE_MAIN_MENU, Kind);
				// Dropping sysSave_ and loading again shows the new bgm was written out, not just
				// held in memory.
				A.sysSave_ = null;
				A.LoadSystem();	// what the next start reads
				Assert.Equal(bgm - 1, A.sysSave_.ints[MyFormBase.SAVE_INTS_BGM]);
			} finally {
				// The finally writes through A.sysSave_, which after LoadSystem is a new array
				// that sys no longer reaches.
				A.sysSave_.ints[MyFormBase.SAVE_INTS_QUALITY] = quality;
				A.sysSave_.ints[MyFormBase.SAVE_INTS_BGM] = bgm;
				A.SaveSystem();
			}
		}

		[Fact]
		public void ManualTurnsItsPagesToTheAboutPage() {
			Harness.NewGame(0);
			Menu(3, 4);
			Assert.True(Harness.Shows("方法 1 / 6"));
			// Key 16 from page 1 wraps to page 6, the about page, and key 18 from there wraps back
			// to 1.
			Key(16);
			Assert.True(Harness.Shows("方法 6 / 6"));
			Assert.True(Harness.Shows("关于这个游戏"));
			Key(18);
			Assert.True(Harness.Shows("方法 1 / 6"));
			Harness.TapRegion(6, 0x10000 | 18);	// the right arrow
			Harness.Frame();
			Assert.True(Harness.Shows("方法 2 / 6"));
			Harness.Tap(40, 30);	// above the left arrow, within its margin
			Harness.Frame();
			Assert.True(Harness.Shows("方法 1 / 6"));
			// A tap on the page itself selects, which closes the manual back to the main menu.
			Harness.Tap(120, 200);	// the page itself: select
			Assert.Equal(SubForm.TYPE_MAIN_MENU, Kind);
		}

		[Fact]
		public void ActionTabOpensInstallBonusChatAndRanking() {
			Harness.NewGame(0);
			// Calls records each install request as a string; the count must grow by exactly one,
			// with the last entry naming form 0.
			int installs = system.install.MyInstall.Calls.Count;
			Menu(2, 2);
			Assert.Equal("InstallForm 0", system.install.MyInstall.Calls.Last());
			Assert.Equal(installs + 1, system.install.MyInstall.Calls.Count);
			Talks();
			Menu(2, 3);
			Assert.Equal("OpenChat " + lobi.MyLobi.CHAT_NUMBER_GENERAL, lobi.MyLobi.Calls.Last());
			Harness.RunUntil(() => Kind != SubForm.TYPE_LOBI, 20);	// it closes once the chat is open
			Talks();
			Menu(2, 4);
			Assert.Equal(SubForm.TYPE_HIGHSCORE, Kind);
			Assert.True(Harness.Shows("年间分数"));
			Press(TouchOption.TYPE_MENU | 0);	// 排名查看
			Assert.Equal("OpenRanking " + lobi.MyLobi.RANKING_NUMBER_PLAY_POINT, lobi.MyLobi.Calls.Last());
			// The score is sent just before the ranking opens, so SendScore is the second-last
			// call.
			Assert.StartsWith("SendScore", lobi.MyLobi.Calls[lobi.MyLobi.Calls.Count - 2]);
			Harness.RunUntil(() => Harness.Shows("游戏保存完成"), 30);
		}

		[Fact]
		public void MainMenuExitEndsTheGameWhenConfirmed() {
			Harness.NewGame(0);
			Menu(3, 0);
			Back();
			GameView view = GameView.GetInstance();
			view.TouchDown(140, 200);	// the list's last entry is below its fold
			view.TouchMove(140, 120);
			view.TouchUp(140, 120);
			Harness.Frames(2);
			// 0xC0005, the sixth entry, is pressed after the drag has scrolled the list.
			Press(0xC0005);
			Assert.True(Harness.Shows("结束游戏"));
			Ok();	// 否
			Assert.Equal(SubForm.TYPE_MAIN_MENU, Kind);
			Press(0xC0005);
			// Key 18, then OK, answers 是, as key 16 does on the title.
			Key(18);
			Assert.False(Harness.Ended);
			Ok();	// 是
			Assert.Equal(0, Harness.Forms.GetFormsNum());
			Assert.True(Harness.Ended);
		}

		[Fact]
		public void SpeedButtonRentsTheHighSpeedModeForCoinsThenToggles() {
			Harness.NewGame(0);
			int[] sys = A.sysSave_.ints;
			// The value the test keeps as coins is set to 30 and restored in finally, along with
			// leaving high speed mode. Renting takes 20, leaving 10. sys[23] reads 1 once rented,
			// and the next press of the speed button sets it to 0 with x1 shown.
			int coins = sys[16];
			try {
				sys[16] = 30;
				Soft(2);
				Press(0x10000 | GameForm.KEYID_GAME_SPEED_BUTTON);
				Harness.Frames(2);	// the store's billing form closes itself
				Assert.True(Harness.Shows("※部分机种无法进入高速模式"));
				Ok();	// rent
				Assert.True(Harness.Shows("重启游戏的话"));
				Ok();
				Harness.RunUntil(() => A.IsHighspeedModeOpen(), 30);
				Assert.Equal(10, sys[16]);
				Assert.Equal(1, sys[23]);
				Press(0x10000 | GameForm.KEYID_GAME_SPEED_BUTTON);
				Assert.Equal(0, sys[23]);
				Assert.True(Harness.Shows("x1"));
			} finally {
				sys[16] = coins;
				A.ReturnHighspeedMode();
			}
		}

		/// <summary>The mail box's row of the first mail of that MailData.</summary>
		private static int MailRow(int mailDataId) {
			// Returns the first match. The loop has no upper bound, so a mail of that MailData
			// must be in the box.
			int i = 0;
			while (MailManager.GetMail(i).mailData_.id_ != mailDataId) {
				i++;
			}
			return i;
		}

		[Fact]
		public void MailIconOpensTheMailBoxWhereNewsIsDeleted() {
			Harness.NewGame(0);
			int mails = MailManager.GetAllMailsNum();
			Press(0x190004);	// the mail icon
			Talks();
			Assert.Equal(SubForm.TYPE_MAIL_BOX, Kind);
			Assert.True(Harness.Shows("邮件 " + mails + "通"));
			// MailRow turns MailData 5 into its row, the index of the TYPE_MENU region.
			Press(TouchOption.TYPE_MENU | MailRow(5));	// the opening news: read at once
			Assert.Equal(SubForm.TYPE_NEWS, Kind);
			Assert.True(Harness.Shows(A.news_[0].title_));
			// Deleting asks first: OK alone answers 否 and keeps the count, while key 18, then OK,
			// answers 是 and removes one mail.
			Press(0x10019);	// 删除
			Ok();	// 否
			Assert.Equal(mails, MailManager.GetAllMailsNum());
			Press(0x10019);
			Key(18);
			Ok();	// 是
			Assert.Equal(mails - 1, MailManager.GetAllMailsNum());
			Assert.Equal(SubForm.TYPE_MAIL_BOX, Kind);
		}



		/// <summary>Taps the region of this value, then closes the talks it brings.</summary>
		private static void Step(int value) {
			Press(value);
			Talks();
		}

		[Fact]
		public void BuildPaletteTabsAndChipsStartTheBuildModes() {
			Harness.NewGame(0);
			Menu(0, 0);
			Assert.Equal(SubForm.TYPE_BUILD, Kind);
			Assert.True(Harness.Shows("设施"));
			// On the first tab, row 0 puts the play screen in STATE_DESTRUCT; on the 设施 tab, row 0
			// puts it in STATE_BUILD.
			Step(0xC0000);	// the first of the first tab: destroy
			Assert.Equal(GameForm.STATE_DESTRUCT, A.frmGame_.state_);
			Back();
			Assert.Equal(GameForm.STATE_MAIN, A.frmGame_.state_);
			Menu(0, 0);
			Press(TouchOption.TYPE_MENU | 1);	// 设施
			Assert.Equal(SubForm.TYPE_BUILD, Kind);
			Step(0xC0000);
			Assert.Equal(GameForm.STATE_BUILD, A.frmGame_.state_);
			Back();	// back to the palette it came from
			Assert.Equal(SubForm.TYPE_BUILD, Kind);
			Back();
			Assert.Same(A.frmGame_, Harness.Top);
		}

		/// <summary>The shop select of the main menu, then one of its two shops.</summary>
		private static void Shop(int which) {
			Menu(2, 1);
			Step(TouchOption.TYPE_MENU | which);
		}

		[Fact]
		public void ItemShopSellsForPointsAndRefusesWithoutThem() {
			Harness.NewGame(0);
			// The player gets exactly the poster's price in points, so one purchase leaves 0 and
			// the second press is refused with a talk.
			data.ItemData poster = A.itemData_[3];
			A.AddPoint(poster.GetPrice(), false);
			Shop(0);
			Assert.Equal(SubForm.TYPE_ITEM_SHOP, Kind);
			Assert.True(Harness.Shows("道具菜单"));
			int stock = poster.GetStock();
			Press(TouchOption.TYPE_MENU | 3);
			// Up to 40 frames for the buy form, then four more for its text.
			Harness.RunUntil(() => Kind == SubForm.TYPE_ITEM_BUY, 40);
			Harness.Frames(4);
			Assert.True(Harness.Shows("促销海报 购入"));
			Assert.Equal(stock + 1, poster.GetStock());
			Assert.Equal(0, A.GetPoint());
			// The buy form's own talks close first, then the ordinary talks behind it.
			Talks(SubForm.TYPE_ITEM_BUY);
			Talks();
			Press(TouchOption.TYPE_MENU | 3);	// no points left
			Assert.Equal(SubForm.TYPE_TALK, Kind);
			Talks();
			Assert.Equal(stock + 1, poster.GetStock());
			Assert.Equal(SubForm.TYPE_ITEM_SHOP, Kind);
		}

		[Fact]
		public void CoinShopSellsCoinsForMoney() {
			Harness.NewGame(0);
			// The coin count is restored in finally. The 1000 money added covers the coin price.
			int coins = A.sysSave_.ints[16];
			try {
				A.AddMoney(1000, false);
				Shop(1);
				Assert.Equal(SubForm.TYPE_COIN_SHOP, Kind);
				Harness.RunUntil(() => Harness.Shows("硬币商店"), 10);
				long money = A.GetMoney();
				Press(TouchOption.TYPE_MENU | 2);	// 硬币10枚
				Assert.Equal(coins + 10, A.sysSave_.ints[16]);
				// Money drops by exactly GetCoinPrice(10) and the coins rise by 10.
				Assert.Equal(money - A.GetCoinPrice(10), A.GetMoney());
				Harness.RunUntil(() => Harness.Shows("硬币10枚 购入"), 40);
			} finally {
				A.sysSave_.ints[16] = coins;
			}
		}

		[Fact]
		public void PhotoModeTakesAndSharesAPictureThenSaves() {
			Harness.NewGame(0);
			Shop(1);
			int shares = SocialConnector.Calls.Count;
			Press(TouchOption.TYPE_MENU | 5);	// 纪念照片
			Assert.Same(A.frmGame_, Harness.Top);
			Assert.Equal(GameForm.STATE_CAPTURE, A.frmGame_.state_);
			Assert.True(Harness.Shows("撮影"));
			Ok();
			// The share call's last space-separated word is a file path, and the picture must
			// exist there.
			Harness.RunUntil(() => SocialConnector.Calls.Count > shares, 20);
			Assert.StartsWith("Share 我的车站 " + kairo.common.cfg.Config.URL_SITE, SocialConnector.Calls.Last());
			Assert.True(File.Exists(SocialConnector.Calls.Last().Split(' ').Last()));
			Harness.RunUntil(() => Harness.Shows("游戏保存完成"), 40);
			Assert.Equal(GameForm.STATE_MAIN, A.frmGame_.state_);
		}

		[Fact]
		public void FacilityInfoEquipsAnItemFromTheBoxAndTakesItOff() {
			Harness.NewGame(0);
			data.ItemData badge = A.itemData_[0];
			int stock = badge.GetStock();
			Building shop = A.map_.GetMapChipAt(1, 13, 2).building_;	// the station's shop
			// The cursor goes 30 right and 15 down from the shop's draw position, so the OK lands
			// on the building.
			A.frmGame_.SetCursor(shop.mapchip_.drawX_ + 30, shop.mapchip_.drawY_ + 15);
			Ok();	// the facility's balloon with its buttons
			Key(26);	// its info
			Talks();
			Assert.Equal(SubForm.TYPE_BUILD_INFO, Kind);
			Assert.True(Harness.Shows(shop.model_.name_));
			int quality = shop.GetQuality();
			Ok();	// an empty slot: the item box
			Talks();
			Assert.Equal(SubForm.TYPE_ITEM_BOX, Kind);
			Press(TouchOption.TYPE_MENU | 0);
			Key(25);	// 装备
			// The wait lasts until the top form's ToString reads "SubForm:48", at most 20 frames.
			Harness.RunUntil(() => Harness.Forms.GetTopForm().ToString() == "SubForm:48", 20);
			Assert.Equal(stock - 1, badge.GetStock());
			// Equipping takes one badge from stock and must raise the shop's quality; taking it
			// off restores both.
			Assert.True(shop.GetQuality() > quality);
			Talks(SubForm.TYPE_ITEM_EQUIP);
			Talks();
			Assert.Equal(SubForm.TYPE_BUILD_INFO, Kind);
			Ok();	// the slot now shows the badge; 18 takes it off
			Soft(1);
			Assert.Equal(stock, badge.GetStock());
			Assert.Equal(quality, shop.GetQuality());
		}

		[Fact]
		public void CarBookPagesThroughTheFoundCars() {
			Harness.NewGame(0);
			Menu(3, 1);
			Assert.Equal(SubForm.TYPE_CAR_PICTURE_BOOK, Kind);
			Assert.True(Harness.Shows(A.carModels_[0].name_));
			// The header starting with 车辆一览 is kept so the test can prove key 18 changed the page.
			string page = Harness.Texts().First(t => t.StartsWith("车辆一览"));
			Key(18);
			Assert.NotEqual(page, Harness.Texts().First(t => t.StartsWith("车辆一览")));
		}

		[Fact]
		public void ItemBoxUsesAGuestTicketOnACustomer() {
			Harness.NewGame(0);
			data.ItemData ticket = A.itemData_[7];	// 贵宾招待券: a customer's level up
			ticket.AddStock(1);
			Menu(2, 0);
			Assert.Equal(SubForm.TYPE_ITEM_BOX, Kind);
			// MakeItemList(false).IndexOf gives the ticket's row in the box, which is the index of
			// the TYPE_MENU region.
			Press(TouchOption.TYPE_MENU | A.MakeItemList(false).IndexOf(ticket));
			Assert.True(Harness.Shows(ticket.name_));
			Key(25);	// 使用
			Talks();
			Assert.Equal(SubForm.TYPE_CUSTOMER_LIST, Kind);
			// The first found customer is the one the test expects at row 0 of the customer list.
			data.Character guest = A.characters_.First(c => c.type_ == data.Character.TYPE_CUSTOMER && c.state_ == data.Character.STATE_FOUND);
			int level = guest.level_;
			Press(TouchOption.TYPE_MENU | 0);
			Assert.Equal(level + 1, guest.level_);
			Assert.True(Harness.Shows(guest.name_ + "升级为Lv" + (level + 1)));
			Talks(SubForm.TYPE_MESSAGE_BOX);
			Assert.Equal(SubForm.TYPE_ITEM_BOX, Kind);
			Assert.Equal(0, ticket.GetStock());
		}

		[Fact]
		public void AWantedShopChoosesItsTraderFromTheApplicants() {
			Harness.NewGame(0);
			// A shop is built, and the first trader whose type_ matches its model's traderType_ is
			// added as its only applicant.
			Building shop = A.map_.Build(30, 1, 9, 1, true, 0, false, true);
			data.TraderData trader = A.traders_.First(t => t.type_ == shop.model_.traderType_);
			shop.appliedTraders_.Add(trader.id_);
			A.frmGame_.SetCursor(shop.mapchip_.drawX_ + 30, shop.mapchip_.drawY_ + 15);
			Ok();
			Talks();
			Assert.Equal(SubForm.TYPE_TRADER_SELECT, Kind);
			Assert.True(Harness.Shows(trader.name_));
			Ok();
			Assert.Same(trader, shop.trader_);
			// Choosing sets the shop's trader and empties the applicant list.
			Assert.True(shop.appliedTraders_.IsEmpty());
		}

		/// <summary>A researcher in slot 0 and the research menu of that slot open.</summary>
		private static ResearchManager ResearchMenu() {
			Harness.NewGame(0);
			// Money and points of 10000 each cover the costs in the research tests that use this
			// menu.
			A.OpenMenu(7, false);
			ResearchManager rm = ResearchManager.GetInstance();
			rm.AddResearcher(0, 9);
			A.AddMoney(10000, false);
			A.AddPoint(10000, false);
			Menu(1, 0);
			Assert.Equal(SubForm.TYPE_RESEARCH, Kind);
			Step(TouchOption.TYPE_MENU | 0);	// the new researcher's mark goes first
			Step(TouchOption.TYPE_MENU | 0);
			Assert.Equal(SubForm.TYPE_RESEARCH_MENU, Kind);
			return rm;
		}

		[Fact]
		public void BuildInvestStartsTheResearchItPaysFor() {
			ResearchManager rm = ResearchMenu();
			data.ResearchData bakery = A.researchData_[5];
			Step(TouchOption.TYPE_MENU | 1);
			Assert.True(Harness.Shows("要投资就趁现在"));	// none open yet: OK does nothing
			Ok();
			Assert.Equal(SubForm.TYPE_BUILD_INVEST, Kind);
			Back();
			// Once set to STATE_FOUND, the research appears in GetUnlockedResearchList(1), and its
			// index there is the region pressed.
			bakery.ChangeState(data.ResearchData.STATE_FOUND);
			Step(TouchOption.TYPE_MENU | 1);
			Assert.Equal(SubForm.TYPE_BUILD_INVEST, Kind);
			Press(TouchOption.TYPE_MENU | rm.GetUnlockedResearchList(1).IndexOf(bakery));
			Assert.True(Harness.Shows(bakery.name_));
			Ok();	// 決定
			// Up to 40 frames for the researcher in slot 0 to start on the chosen research.
			Harness.RunUntil(() => rm.GetResearcher(0).IsRunning(), 40);
			Assert.Same(bakery, rm.GetResearcher(0).GetResearch());
			Harness.RunUntil(() => Harness.Shows("新的设施开发"), 40);
			Talks(SubForm.TYPE_MESSAGE_BOX);
			Talks();
			Assert.Equal(SubForm.TYPE_RESEARCH, Kind);
		}

		[Fact]
		public void TownDevelopmentFinishedWithCoinsCompletesFromItsMail() {
			ResearchManager rm = ResearchMenu();
			int coins = A.sysSave_.ints[16];
			try {
				// Five coins go in and finishing takes all five, leaving 0.
				A.sysSave_.ints[16] = 5;
				data.ResearchData plaza = A.researchData_[10];
				Step(TouchOption.TYPE_MENU | 2);
				Assert.True(Harness.Shows("要投资就趁现在"));	// none open yet: OK does nothing
				Ok();
				Assert.Equal(SubForm.TYPE_TOWN_DEVELOP, Kind);
				Back();
				plaza.ChangeState(data.ResearchData.STATE_FOUND);
				Step(TouchOption.TYPE_MENU | 2);
				Assert.Equal(SubForm.TYPE_TOWN_DEVELOP, Kind);
				Step(TouchOption.TYPE_MENU | rm.GetUnlockedResearchList(2).IndexOf(plaza));
				Assert.Equal(SubForm.TYPE_TOWN_DEVELOP_CONFIRM, Kind);
				Ok();
				// Key 18, then OK, picks 完成 instead of the first choice.
				Key(18);
				Ok();	// [c5]完成
				Harness.RunUntil(() => Harness.Shows("可以开始了"), 60);
				Assert.Equal(0, A.sysSave_.ints[16]);
				Assert.False(rm.GetResearcher(0).IsRunning());
				// Back on the play screen, the first mail of category 2 is opened from the mail
				// box.
				Harness.ToGame();
				int population = A.save_.ints[18];
				Press(0x190004);
				Talks();
				Step(TouchOption.TYPE_MENU | Enumerable.Range(0, MailManager.GetAllMailsNum()).First(i => MailManager.GetMail(i).mailData_.category_ == 2));
				Press(TouchOption.TYPE_MENU | 0);	// 确定
				// a great success (by chance) hands on an item first: its event stands on top
				Harness.RunUntil(() => {
					if (Kind == SubForm.TYPE_EVENT) {
						Ok();
					}
					return Harness.Shows("周边的开发完成!");
				}, 200);
				// The population in save_.ints[18] must grow by exactly plaza's bonusValues_[6].
				Assert.Equal(population + plaza.bonusValues_[6], A.save_.ints[18]);
			} finally {
				A.sysSave_.ints[16] = coins;
			}
		}

		[Fact]
		public void TrainDevelopUnlocksAResearchAndStartsIt() {
			ResearchManager rm = ResearchMenu();
			data.ResearchData commuter = A.researchData_[0];
			Step(TouchOption.TYPE_MENU | 0);
			Assert.Equal(SubForm.TYPE_TRAIN_DEVELOP, Kind);
			Assert.True(Harness.Shows("要投资就趁现在"));	// none open yet
			// The conditions view shows the first locked research's requirement before it is
			// unlocked.
			Press(0x1001A);	// 查看条件
			Assert.True(Harness.Shows("城镇LV3以上"));
			Ok();	// the first locked one
			Ok();	// 解除
			Assert.True(Harness.Shows("#1 " + commuter.name_ + " 已解锁!"));
			Talks(SubForm.TYPE_MESSAGE_BOX);
			Talks();
			Press(0x10019);	// 实施可能
			Step(TouchOption.TYPE_MENU | 0);
			Assert.Equal(SubForm.TYPE_TRAIN_DEVELOP_CONFIRM, Kind);
			Assert.True(Harness.Shows("最大乘客数"));
			long points = A.GetPoint();
			Ok();
			Ok();	// 決定
			Harness.RunUntil(() => Harness.Shows("新的车辆开发"), 60);
			Assert.Same(commuter, rm.GetResearcher(0).GetResearch());
			// Starting the development costs exactly commuter.cost_ in points.
			Assert.Equal(points - commuter.cost_, A.GetPoint());
		}

		[Fact]
		public void TargetCustomersArePickedChangedAndLeftToTheStaff() {
			Harness.NewGame(0);
			A.OpenMenu(10, false);
			Menu(1, 3);
			Assert.Equal(SubForm.TYPE_TARGET_CUSTOMER_SELECT, Kind);
			Assert.True(Harness.Shows("未设定"));
			Ok();	// an empty slot: the customer list
			Talks();
			Assert.Equal(SubForm.TYPE_CUSTOMER_LIST, Kind);
			Ok();
			int first = A.GetTargetCustomerId(0);
			Assert.NotEqual(-1, first);
			Ok();	// the slot set: its customer's info
			Talks();
			Assert.Equal(SubForm.TYPE_CUSTOMER_INFO, Kind);
			Assert.True(Harness.Shows(A.characters_[first].name_ + "的预定"));
			Press(0x10019);	// get变更
			Talks();
			Assert.Equal(SubForm.TYPE_CUSTOMER_LIST, Kind);
			Press(TouchOption.TYPE_MENU | 1);
			Assert.NotEqual(first, A.GetTargetCustomerId(0));
			Assert.NotEqual(-1, A.GetTargetCustomerId(0));
			Soft(1);	// 解除
			Assert.Equal(-1, A.GetTargetCustomerId(0));
			A.AddPoint(5, false);
			// Five points are added and おまかせ spends all five.
			Press(0);	// おまかせ, for 5 points
			Harness.RunUntil(() => Kind == SubForm.TYPE_TALK, 100);
			Talks();
			Harness.Frames(30);
			// Afterwards the six target slots must equal MakeRecommendedTargetCustomerIds, in
			// order.
			Assert.Equal(A.MakeRecommendedTargetCustomerIds(), Enumerable.Range(0, 6).Select(A.GetTargetCustomerId));
			Assert.Equal(0, A.GetPoint());
		}

		[Fact]
		public void RouteChosenFromTheMenuAsksForItsPlatform() {
			Platform p = Harness.Served();
			A.AddRoutePoint(30);	// finds the second route
			Menu(1, 2);
			Assert.Equal(SubForm.TYPE_ROUTE_SELECT, Kind);
			Press(TouchOption.TYPE_MENU | 0);	// already runs: nothing
			Assert.Equal(SubForm.TYPE_ROUTE_SELECT, Kind);
			Step(TouchOption.TYPE_MENU | 1);
			Assert.Equal(SubForm.TYPE_PLATFORM_SELECT, Kind);
			Assert.True(Harness.Shows("要设定哪一条线路"));
			Step(TouchOption.TYPE_MENU | 0);	// its one platform
			string route = A.routeData_[1].name_;
			Assert.True(Harness.Shows(route + "确认这样设定吗？"));
			Press(TouchOption.TYPE_MENU | 0);	// 是
			Talks();
			// The platform's Route becomes 1, the index of the routeData_ row whose name was
			// shown.
			Assert.Equal(1, p.Route);
			Assert.True(Harness.Shows(route + "开通了！"));
		}

		[Fact]
		public void AnOpenedItemShowsItsEventsAndPaysWhatTheyShow() {
			Harness.NewGame(0);
			data.ItemData envelope = A.itemData_[11];	// 红包: some money
			envelope.AddStock(1);
			long money = A.GetMoney();
			Menu(2, 0);
			Press(TouchOption.TYPE_MENU | A.MakeItemList(false).IndexOf(envelope));
			Key(25);	// 使用
			Assert.Equal(SubForm.TYPE_EVENT, Kind);
			// The text "获得了N万" is kept before OK, while money is still unchanged.
			string got = Harness.Texts().First(t => t.StartsWith("获得了"));
			Assert.Equal(money, A.GetMoney());
			Harness.Frames(45);
			Ok();
			// The amount is parsed from the text between its third character and 万, e.g. "获得了50万"
			// gives 50, and money must rise by exactly that much.
			Assert.Equal(money + int.Parse(got.Substring(3, got.IndexOf('万') - 3)), A.GetMoney());
			Assert.True(Harness.Shows("使用了" + envelope.name_));
			Harness.RunUntil(() => Kind == SubForm.TYPE_ITEM_BOX, 100);
			Assert.Equal(0, envelope.GetStock());
			Harness.Forms.Push(SubForm.MakeEvent(SubForm.EVENT_REMOVAL_REQUEST));	// a shop asks to leave
			// chipModel_ is read by reflection on each of 60 frames; a single distinct value means
			// the event kept the same building all along.
			var model = typeof(SubForm).GetField("chipModel_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			var shown = Enumerable.Range(0, 60).Select(i => { Harness.Frame(); return model.GetValue(Harness.Top); }).ToList();
			Assert.Equal(SubForm.TYPE_EVENT, Kind);
			Assert.Single(shown.Distinct());	// the same building all along
		}

		[Fact]
		public void MonthlyReportOpensTheOtherStationsProfits() {
			Harness.NewGame(0);
			// Ints 1, 6 and 7 of map 1's saved game are set for the test and restored in finally.
			int[] other = A.GetSysGame(1).ints;
			int[] kept = { other[1], other[6], other[7] };
			try {
				other[1] = 0;	// map 1 saved, with a year's profit
				other[6] = 12000;
				other[7] = 100;
				// Leaves the time exactly one GetAddTime short of 86400.
				A.save_.ints[13] = 86400 - A.GetAddTime();	// the month ends
				Harness.Frames(5);
				Assert.True(Harness.Shows("其他车站的销售额"));
				Press(1);	// 详细
				Assert.Equal(SubForm.TYPE_STATION_PROFITS, Kind);
				Assert.True(Harness.Shows(A.mapList_[1].name_));
				// The profit is shown with Comma's grouping, followed by 万.
				Assert.True(Harness.Shows(MyFormBase.Comma(A.GetMapLastProfits(1)) + "万"));
				Back();
				Assert.Same(A.frmGame_, Harness.Top);
			} finally {
				other[1] = kept[0];
				other[6] = kept[1];
				other[7] = kept[2];
			}
		}
	}
}
