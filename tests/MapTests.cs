// The station map (issue 6) as the player reaches it: the play screen (GameForm) in its modes,
// driven by keys and taps through the Harness; then the rules those jobs rest on.
using System.Linq;
using data;
using form;
using game;
using kairo.unity.surface;
using kairo.unity.ui;
using Xunit;

namespace tests {
	public class MapTests {
		private static main.AppData A => Harness.Apdat;
		private static GameForm G => Harness.Apdat.frmGame_;
		private static Map M => Harness.Apdat.map_;

		/// <summary>Puts the cursor on a cell (as GameForm.ReplaceMode places it on a facility).</summary>
		private static MapChip Aim(int floor, int xi, int yi) {
			Harness.CloseOverlays();
			MapChip c = M.GetMapChipAt(floor, xi, yi);
			G.SetCursor(c.drawX_ + 30, c.drawY_ + 15);
			return c;
		}

		/// <summary>A key press of its own on the top form (a key held on two frames in a row is no new press).</summary>
		private static void Press(int bit = 20) {
			Harness.Frame();
			Harness.Key(bit);
		}

		/// <summary>A key press on the play screen, after any talk that came up meanwhile.</summary>
		private static void Play(int bit = 20) {
			Harness.Frame();
			Harness.CloseOverlays();
			Harness.Key(bit);
		}

		/// <summary>Runs the play screen (closing talks that come up) until done.</summary>
		private static void RunPlay(System.Func<bool> done, int max) {
			for (int i = 0; i < max && !done(); i++) {
				Harness.CloseOverlays();
				Harness.Frame();
			}
			Assert.True(done());
		}

		private static int TopType => Harness.Top is SubForm s ? s.type_ : -1;

		/// <summary>Presses OK (talks, dialogs) until a SubForm of that type is on top.</summary>
		private static void OkUntil(int type) {
			for (int i = 0; i < 60 && TopType != type; i++) {
				Press();
			}
			Assert.Equal(type, TopType);
		}

		/// <summary>Taps the middle of the top form's touch region with that id and value.</summary>
		private static void TapRegion(int id, int value, bool play = false) {
			Harness.Frame();
			if (play) {
				Harness.CloseOverlays();
			}
			Harness.TapRegion(id, value);
		}

		private static float WorldTextX(string text) {
			return Graphics.GetFrameTexts().First(t => t.text.Contains(text)).x;
		}

		[Fact]
		public void NewGameOpensTheMapThePlayScreenDrawsAndScrolls() {
			Harness.NewGame(0);
			MapData md = A.mapList_[0];
			Assert.Equal(0, M.dataId_);
			Assert.Equal(md.topFloor_ - md.bottomFloor_ + 1, M.floor_.Length);
			Assert.Equal(1, M.GetGroundFloorIndex());
			Assert.Equal(2, M.GetFloorState(1));
			Assert.Equal(1, M.platforms_.Size());
			Assert.Equal(2, M.ticketMachines_.Size());
			Harness.Frame();
			Assert.True(Harness.Shows("路线选择"));	// the platform's caption, drawn from the map
			float x0 = WorldTextX("路线选择");
			int cx = A.save_.ints[1];
			for (int i = 0; i < 30; i++) {
				Harness.CloseOverlays();
				Harness.Key(18);
			}
			Assert.True(A.save_.ints[1] > cx);
			Assert.True(WorldTextX("路线选择") < x0);
			// ground that is a wooden device draws at the map's corners, where its neighbours are missing
			foreach (MapChip c in new[] { M.GetMapChipAt(1, 13, 0), M.GetMapChipAt(1, 0, 11) }) {
				ChipModel m = c.GetModel(false);
				long flag = m.flag_;
				m.flag_ |= ChipModel.FLAG_WOODEN_DEVICE;
				G.SetCursor(c.drawX_ + 30, c.drawY_ + 15);
				Harness.Frame();
				m.flag_ = flag;
				Assert.True(Harness.Shows(MyFormBase.Comma(A.GetMoney()) + "万"));	// the frame is drawn
			}
		}

		[Fact]
		public void BuildMoveAndRemoveAFacility() {
			Harness.NewGame(0);
			ChipModel bench = A.chipModels_[22];
			int stock = bench.GetBuildStock();
			int price = bench.GetPrice();
			G.BuildMode(22);
			long money = A.GetMoney();
			MapChip a = Aim(1, 4, 1);
			// the bottom bar: its information button shows the chip, its build button builds at the cursor
			TapRegion(5, 0x10001, true);
			Assert.Equal(SubForm.TYPE_BUILD_INFO, TopType);
			Harness.Frame();
			Assert.True(Harness.Shows(bench.name_));
			Harness.Soft(2);
			TapRegion(5, 0x10014, true);
			Assert.Same(bench, a.building_.model_);
			Assert.Contains(a.building_, M.facilities_.List);
			Assert.Equal(stock - 1, bench.GetBuildStock());
			Assert.Equal(money - price, A.GetMoney());
			int no = a.building_.buildNo_;

			// move: select it on the play screen, the move button, then OK on the new place (no charge)
			G.ChangeState(GameForm.STATE_MAIN);
			Aim(1, 4, 1);
			Play();
			Play(25);
			money = A.GetMoney();
			MapChip b = Aim(1, 8, 1);
			Play();
			Assert.Null(a.building_);
			Assert.Same(bench, b.building_.model_);
			Assert.Equal(no, b.building_.buildNo_);
			Assert.Equal(money, A.GetMoney());
			Assert.Equal(stock - 1, bench.GetBuildStock());

			// remove: the stock comes back
			Building moved = b.building_;
			G.DestructMode();
			Aim(1, 8, 1);
			Play();
			Assert.Null(b.building_);
			Assert.DoesNotContain(moved, M.buildings_.List);
			Assert.Equal(stock, bench.GetBuildStock());
		}

		[Fact]
		public void WithTooLittleMoneyNothingIsBuiltAndCoinsMayPay() {
			Harness.NewGame(0);
			int coins = A.sysSave_.ints[16];
			try {
				ChipModel bench = A.chipModels_[22];
				int stock = bench.GetBuildStock();
				int coinPrice = main.AppData.GetBuildCoinPrice(bench.GetPrice());
				G.BuildMode(22);
				A.save_.lngs[0] = 0;
				A.sysSave_.ints[16] = 0;
				MapChip c = Aim(1, 4, 1);
				Play();
				Assert.Null(c.building_);
				Assert.Equal(stock, bench.GetBuildStock());
				Assert.Equal(93, ((SubForm)Harness.Top).dialogId_);	// "pay with coins?"
				Press();			// yes, but no coins either
				Harness.CloseOverlays();
				Assert.Null(c.building_);
				A.sysSave_.ints[16] = coinPrice;
				Aim(1, 4, 1);
				Play();
				Press();
				Harness.Frames(2);
				Assert.Same(bench, c.building_.model_);
				Assert.Equal(0, A.sysSave_.ints[16]);
				Assert.Equal(0, A.GetMoney());
				Assert.Equal(stock - 1, bench.GetBuildStock());
			} finally {
				A.sysSave_.ints[16] = coins;
			}
		}

		[Fact]
		public void FacilitiesGoOnlyOnOpenFreeGroundOfTheMap() {
			Harness.NewGame(0);
			G.BuildMode(22);
			long money = A.GetMoney();
			// rail, a ticket machine, an unopened area slot, the floor above (not opened), unopened ground
			foreach (int[] p in new[] { new[] { 1, 3, 5 }, new[] { 1, 2, 2 }, new[] { 1, 4, 7 }, new[] { 2, 4, 1 }, new[] { 1, 1, 1 } }) {
				MapChip c = M.GetMapChipAt(p[0], p[1], p[2]);
				Building before = c.building_;
				Aim(p[0], p[1], p[2]);
				Play();
				Assert.Same(before, c.building_);
			}
			// a 2x2 shop reaching over the map's edge (anchored at its far corner)
			A.chipModels_[30].AddBuildStock(1);
			G.BuildMode(30);
			Aim(1, 2, 0);
			Play();
			Assert.Null(M.GetMapChipAt(1, 2, 0).building_);
			Assert.Equal(money, A.GetMoney());
			// a bench likes the platform: there it is well placed, on the concourse it is not
			G.BuildMode(22);
			MapChip pl = Aim(1, 5, 4);
			Play();
			G.BuildMode(22);
			MapChip fl = Aim(1, 4, 1);
			Play();
			G.ChangeState(GameForm.STATE_MAIN);
			RunPlay(() => M.invalidBuildings_.IsEmpty(), 10);
			Assert.False(pl.building_.Check(Building.FLAG_BAD_LOCATION));
			Assert.True(fl.building_.Check(Building.FLAG_BAD_LOCATION));
			Assert.True(fl.building_.GetQuality() < pl.building_.GetQuality());
		}

		[Fact]
		public void AddAFloorFinishTheWorkWithCoinsAndShowOrHideFloors() {
			Harness.NewGame(0);
			int coins = A.sysSave_.ints[16];
			try {
				int cost = M.GetAddAreaCost() + M.GetAddFloorCost();
				Harness.CloseOverlays();
				Harness.Forms.Push(SubForm.CreateAddFloor(0));	// as the mail "可以增加楼层" opens it
				Harness.Frames(2);
				OkUntil(15);
				Press();						// the cursor starts on the first floor to add: B1
				Harness.Frames(2);
				Assert.True(Harness.Shows("地下1的扩建需要"));
				Harness.Soft(2);				// 返回
				TapRegion(11, 0x20000 | 0);		// the top row: 2F
				Press();						// 決定
				OkUntil(14);
				Press(18);						// 拡張工事 (a floor area)
				Press();
				Harness.Frames(2);
				Assert.True(Harness.Shows("费用 " + MyFormBase.Comma(cost) + "万"));	// the floor's cost shown too
				long money = A.GetMoney();
				Press();						// 決定
				Harness.RunUntil(() => M.GetFloorState(2) == Floor.STATE_OPEN, 60);
				Assert.Equal(money - cost, A.GetMoney());
				Harness.CloseOverlays();
				Assert.Equal(1, A.save_.ints[24]);
				ConstructArea work = M.constructAreas_.FirstElement();
				Assert.Equal(2, work.floor_);
				Assert.Null(M.SearchFloorArea(0, 2));

				A.sysSave_.ints[16] = 10;
				TapRegion(5, 65565, true);		// the work's gauge button
				Press();						// [c10]结束
				Harness.Frames(2);
				Harness.CloseOverlays();
				Assert.True(M.constructAreas_.IsEmpty());
				Assert.Equal(0, A.sysSave_.ints[16]);
				Assert.NotNull(M.SearchFloorArea(0, 2));
				Assert.Equal(A.floorChip_, M.GetMapChipAt(2, 4, 1).groundModel_);
				Assert.Equal(1, M.GetAddableAreaNum(2));	// the next slot of 2F may be opened now

				// floor buttons: 1F and 2F shown; hide 2F, show it again; the last one stays
				Assert.True(G.IsVisible(1) && G.IsVisible(2));
				TapRegion(3, 0x170002, true);
				Assert.False(G.IsVisible(2));
				TapRegion(3, 0x170001, true);
				Assert.True(G.IsVisible(1));
				TapRegion(3, 0x170002, true);
				TapRegion(3, 0x170001, true);
				Assert.False(G.IsVisible(1));
				Assert.True(G.IsVisible(2));
			} finally {
				A.sysSave_.ints[16] = coins;
			}
		}

		/// <summary>Opens 2F on map 0 with its first floor area (what AddAFloor... does through the forms).</summary>
		private static void Open2F() {
			A.OpenFloor(2);
			M.AddFloorArea(0, 2);
			M.CompleteExpandConstruct(Map.AREA_FLOOR, 2, 0, -1);
			G.visibleFloor_[2] = true;
		}

		[Fact]
		public void StairsAndElevatorsJoinFloors() {
			Harness.NewGame(0);
			Open2F();
			ChipModel stair = A.chipModels_[11], elevator = A.chipModels_[15];
			int stairStock = stair.GetBuildStock(), elevatorStock = elevator.GetBuildStock();
			G.BuildMode(11);
			MapChip back = Aim(1, 4, 1);		// on the back row its upper part would stand off the map
			Play();
			Assert.Null(back.building_);
			Play(30);							// turned to face 1: the upper part stands two cells back (-x), on 2F
			MapChip low = Aim(1, 9, 2);
			Play();
			MapChip up = M.GetMapChipAt(2, 7, 2);
			Assert.Same(stair, low.building_.model_);
			Assert.Equal(12, up.building_.model_.id_);
			Assert.Same(up.building_, M.GetMapChipAt(2, 6, 2).building_);
			Assert.Contains(up, M.GetFloorLinks(low).List);
			Assert.Contains(low, M.GetFloorLinks(up).List);
			Assert.Equal(stairStock - 1, stair.GetBuildStock());

			G.BuildMode(15);
			MapChip e1 = Aim(1, 4, 1);
			Play();
			MapChip e2 = M.GetMapChipAt(2, 4, 1);
			Assert.Same(elevator, e1.building_.model_);
			Assert.Same(elevator, e2.building_.model_);
			Assert.Contains(e2, M.GetFloorLinks(e1).List);
			G.ChangeState(GameForm.STATE_MAIN);		// move it: no stock comes or goes
			Aim(2, 4, 1);
			Play();
			Play(25);
			Aim(1, 3, 1);
			Play();
			e1 = M.GetMapChipAt(1, 3, 1);
			e2 = M.GetMapChipAt(2, 3, 1);
			Assert.Same(elevator, e2.building_.model_);
			Assert.Null(M.GetMapChipAt(1, 4, 1).building_);
			Assert.Equal(elevatorStock - 1, elevator.GetBuildStock());
			Elevator car = M.elevators_.FirstElement();
			int h = car.GetHeight();
			RunPlay(() => car.GetHeight() != h, 200);	// the car runs between 1F and 2F

			G.DestructMode();
			Aim(2, 7, 2);							// the upper part is no facility of its own: nothing happens
			Play();
			Assert.NotNull(up.building_);
			Assert.Equal(stairStock - 1, stair.GetBuildStock());
			Aim(1, 9, 2);
			Play();
			Assert.Null(low.building_);
			Assert.Null(up.building_);
			Assert.True(M.stairs_.List.All(s => s.GetModel() != stair));
			Assert.Equal(stairStock, stair.GetBuildStock());
			Aim(2, 3, 1);
			Play();
			Assert.Null(e1.building_);
			Assert.Null(e2.building_);
			Assert.True(M.elevators_.IsEmpty());
			Assert.Equal(elevatorStock, elevator.GetBuildStock());
		}

		/// <summary>Lets the one work in progress run out its last frames on the play screen.</summary>
		private static void EndWorkByTime() {
			M.constructAreas_.FirstElement().frame_ = ConstructArea.FRAME_MAX - 10;
			RunPlay(() => M.constructAreas_.IsEmpty(), 30);
		}

		[Fact]
		public void ExpandAPlatformAndAFloorArea() {
			Harness.NewGame(0);
			int coins = A.sysSave_.ints[16];
			try {
				Platform p = M.GetPlatform(0);
				int length = p.GetLength(), cost = M.GetExpandCost();
				Assert.Equal(3, M.GetExpandableAreaNum());	// the platform both ways, the concourse to the left
				G.ExpandMode(0);							// as the menu 站点延长 does
				long money = A.GetMoney();
				Aim(1, 12, 3);								// reserved ground right of the platform
				Play();
				Assert.Equal(95, ((SubForm)Harness.Top).dialogId_);
				Press();
				Harness.RunUntil(() => !M.constructAreas_.IsEmpty(), 30);
				Assert.Equal(money - cost, A.GetMoney());
				Assert.True(M.GetExpandCost() > cost);
				Assert.Equal(2, M.GetExpandableAreaNum());
				A.sysSave_.ints[16] = 10;
				TapRegion(5, 65565, true);
				Press();
				Harness.Frames(2);
				Harness.CloseOverlays();
				Assert.Equal(length + 2, p.GetLength());
				Assert.Equal(13, p.GetXi());
				Assert.Equal(18, M.GetMapChipAt(1, 13, 4).groundModel_);
				Assert.True(M.GetMapChipAt(1, 13, 4).IsPassable());

				G.ExpandMode(0);
				MapChip hidden = Aim(1, 1, 1);
				Play();
				Assert.Equal(94, ((SubForm)Harness.Top).dialogId_);
				Press();
				Harness.RunUntil(() => !M.constructAreas_.IsEmpty(), 30);
				Assert.False(hidden.IsPassable());
				EndWorkByTime();
				Assert.Equal(A.floorChip_, hidden.groundModel_);
				Assert.Equal(14, M.SearchFloorArea(0, 1).rect_.width);
				Assert.Equal(2, A.save_.ints[23]);
			} finally {
				A.sysSave_.ints[16] = coins;
			}
		}

		[Fact]
		public void AddAPlatformInAnAreaSlot() {
			Harness.NewGame(0);
			A.routeData_[1].ChangeState(RouteData.STATE_FOUND);	// a second route: a second platform may be added
			int cost = M.GetAddAreaCost();
			G.ExpandMode(1);						// as the menu 站点增设 does
			long money = A.GetMoney();
			Aim(1, 4, 7);
			Play();
			OkUntil(14);
			Press();								// 新規設置
			Play(16);								// the rail on the band's top row instead
			Play();
			Assert.Equal(96, ((SubForm)Harness.Top).dialogId_);
			Press();
			Harness.RunUntil(() => !M.constructAreas_.IsEmpty(), 30);
			Assert.Equal(money - cost, A.GetMoney());
			Assert.Equal(1, A.save_.ints[24]);
			EndWorkByTime();
			Platform p = M.GetPlatform(1);
			Assert.Equal(Map.DIR_DOWN, p.dir_);
			Assert.Equal(6, p.GetRailYi());
			Assert.Equal(ChipModel.TYPE_RAIL, M.GetMapChipAt(1, 4, 6).GetModelType());
			Assert.Equal(ChipModel.TYPE_PLATFORM, M.GetMapChipAt(1, 4, 8).GetModelType());
			Assert.Equal(13, M.SearchTrainAppearChip(p).xi_);
			Assert.Equal(0, M.GetAddablePlatformNum());
			Assert.Equal(1, M.GetAddableAreaNum(1));	// the last slot may be opened now
			// on a floor that opens with it, the dialog shows the floor's cost too, as it charges
			A.routeData_[2].ChangeState(RouteData.STATE_FOUND);
			cost = M.GetAddAreaCost() + M.GetAddFloorCost();
			G.PlatformMode(0, 2, true);				// as 新規設置 does after the add-floor screen chose 2F
			money = A.GetMoney();
			Play();
			Harness.Frame();
			Assert.True(Harness.Shows("费用 " + MyFormBase.Comma(cost) + "万"));
			Press();
			Harness.RunUntil(() => !M.constructAreas_.IsEmpty(), 30);
			Assert.Equal(money - cost, A.GetMoney());
		}

		[Fact]
		public void ApplyAnItemToAFacility() {
			Harness.NewGame(0);
			ItemData ticket = A.itemData_[4];			// 补货券: stock comes back while it is attached
			ticket.AddStock(2);
			int items = ticket.GetStock();
			G.ChipSelectMode(ticket);					// as the item list does
			MapChip c = Aim(1, 13, 2);					// the shop
			Play();
			Building b = c.building_;
			Assert.Same(ticket, b.GetAttachedItem());
			Assert.Equal(items - 1, ticket.GetStock());
			G.ChipSelectMode(ticket);					// one at a time: the second is not spent
			Aim(1, 13, 2);
			Play();
			Assert.Equal(items - 1, ticket.GetStock());

			b.AddStock(-b.GetStockMax());
			M.SubBuildingsItemTime(3600);				// an hour attached
			Assert.True(b.GetStock() > 0);
			M.SubBuildingsItemTime(23 * 3600);			// 24 hours: it is used up
			Assert.Null(b.GetAttachedItem());
		}

		/// <summary>What a save must keep of a map (not stock or clocks, which run on).</summary>
		private static string Layout(Map m) {
			var t = new System.Text.StringBuilder();
			foreach (Floor f in m.floor_) {
				t.Append(f.state_).Append(f.openedAreasNum_).Append(':');
				foreach (MapChip[] row in f.mapchips_) {
					foreach (MapChip c in row) {
						t.Append(c.groundModel_).Append('.').Append(c.groundFrame_).Append('.').Append(c.underStack_.Size()).Append(',');
					}
				}
			}
			foreach (Building b in m.buildings_) {
				t.Append($"|b{b.model_.id_} {b.mapchip_.floor_},{b.mapchip_.xi_},{b.mapchip_.yi_} {b.frame_} {b.buildNo_}");
			}
			foreach (Map.Stair s in m.stairs_) {
				t.Append($"|s{s.floor_},{s.xi_},{s.yi_} {s.upper_?.mapchip_.xi_}");
			}
			foreach (Elevator e in m.elevators_) {
				t.Append($"|e{e.bottom_}-{e.top_} {e.GetXi()},{e.GetYi()}");
			}
			foreach (Platform p in m.platforms_) {
				t.Append($"|p{p.id_} {p.floor_} {p.platformNo_} {p.xi_},{p.yi_} {p.width_}x{p.height_} {p.dir_} {p.Route}");
			}
			foreach (Area a in m.floorAreas_.List.Cast<Area>().Concat(m.expandableAreas_.List)) {
				t.Append($"|a{a.id_} {a.floor_} {a.rect_.x},{a.rect_.y} {a.rect_.width}x{a.rect_.height}");
			}
			foreach (ConstructArea w in m.constructAreas_) {
				t.Append($"|w{w.areaType_} {w.floor_} {w.areaId_} {w.dir_} {w.rect_.x},{w.rect_.y} {w.rect_.width}x{w.rect_.height}");
			}
			return t.ToString();
		}

		[Fact]
		public void SaveAndLoadKeepTheMap() {
			Harness.NewGame(0);
			Open2F();
			M.ExpandArea(M.GetPlatform(0), 1);		// a work left running
			G.BuildMode(15);
			Aim(1, 4, 1);
			Play();
			G.BuildMode(22);
			Aim(1, 6, 1);
			Play();
			Harness.Frame();
			Harness.Soft(1);						// 完成: the build ends and the game is saved
			Harness.CloseOverlays();
			Map before = M;
			string layout = Layout(before);
			Assert.Contains("|b15 2,4,1", layout);

			Harness.Forms.RemoveAllForms();			// back to the title, and continue there
			Harness.Forms.ChangeCurrentForm(A.frmTitle_);
			Harness.RunUntil(() => { Harness.Frame(); Harness.Key(20); return Harness.Forms.GetFormIndex(A.frmGame_) >= 0; }, 100);
			Harness.CloseOverlays();
			Assert.NotSame(before, M);
			Assert.Equal(layout, Layout(M));
			Assert.NotNull(M.GetMapChipAt(1, 4, 1).building_.elevator_);
		}

		[Fact]
		public void AreaRules() {
			Harness.NewGame(0);
			// area slots open in order: on 1F only the next one; closed floors have none
			Assert.Equal(1, M.GetAddableAreaNum(1));
			Assert.Equal(0, M.GetAddableAreaNum(0) + M.GetAddableAreaNum(2));
			Area next = M.GetYoungestAddableArea();
			Assert.Equal(2, next.id_);
			Assert.False(M.IsLastPlatformArea(next));
			M.AddFloorArea(2, 1);
			Assert.Equal(3, M.GetYoungestAddableArea().id_);
			Assert.True(M.IsLastPlatformArea(M.GetYoungestAddableArea()));	// nothing behind it: one way only
			A.OpenFloor(2);
			Assert.Equal(Floor.STATE_OPEN, M.GetFloorState(2));
			Assert.Equal(2, M.GetYoungestAddableArea().floor_);				// the smallest id first: 2F's first slot
			// a platform a found route: one route, one platform, none to add until a route is found
			Assert.Equal(0, M.GetAddablePlatformNum());
			A.routeData_[1].ChangeState(RouteData.STATE_FOUND);
			Assert.Equal(1, M.GetAddablePlatformNum());
			M.AddPlatform(3, 1, 13, 10, 14, 2, 2);
			Assert.Equal(0, M.GetAddablePlatformNum());
			// a strip being worked on is no longer offered
			Platform p = M.GetPlatform(0);
			Assert.Equal(3, M.GetExpandableAreaNum(1));
			M.ExpandArea(p, 1);
			Assert.Equal(2, M.GetExpandableAreaNum(1));
			Assert.Null(M.LookUpPlatformInExpandableRect(M.GetMapChipAt(1, 12, 3)));
			Assert.Same(p, M.LookUpPlatformInExpandableRect(M.GetMapChipAt(1, 0, 3)));
		}

		[Fact]
		public void CostRules() {
			Harness.NewGame(0);
			MapData md = A.mapList_[0];
			Assert.Equal(md.expandCost_[0], M.GetExpandCost());
			Assert.Equal(md.addAreaCost_[0], M.GetAddAreaCost());
			Assert.Equal(md.addFloorCost_[0], M.GetAddFloorCost());
			A.save_.ints[23] = 2;					// expansions done
			A.save_.ints[24] = 1;					// areas added
			A.OpenFloor(2);							// a floor opened since the start
			Assert.Equal(md.expandCost_[0] + 2 * md.expandCost_[1], M.GetExpandCost());
			Assert.Equal(md.addAreaCost_[0] + md.addAreaCost_[1], M.GetAddAreaCost());
			Assert.Equal(md.addFloorCost_[0] + md.addFloorCost_[1], M.GetAddFloorCost());
			A.game_.costRates_[main.Game.COST_EXPAND] = 50;		// research or a season lowers a cost
			Assert.Equal((md.expandCost_[0] + 2 * md.expandCost_[1]) / 2, M.GetExpandCost());
		}
	}
}
