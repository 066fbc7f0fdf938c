/*
 * Draws the cells of the sub-form's list boxes and panels: car model tiles, a two-button parameter
 * switch, affinity rows, train platforms, routes, research slots, build-investment entries, unlock
 * terms and mail counters. Render callbacks get a list index and read the matching object from
 * ary1_ or ary2_. They then pass it to a Draw*Box method that paints with apdat_ and the Graphics
 * state. The methods share loopCounter_ to time bobbing sprites and blinking text. Several of them
 * set deleteNew_ on the data they draw. UnlockResearch is the one action here: it spends coins,
 * rebuilds the current lists and resizes scrollList_.
 */
using System;
using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.surface;
using java.lang;
using ext.util;
using data;
using game;
using main;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Paints a 50x51 car tile. A current tile gets a different border and an anchored marker.
		/// Any other tile shows a "new" badge, its stock and its price. The tile is dimmed when the
		/// stock is 0 and the price cannot be paid.
		/// </summary>
		private void DrawCarBox(Graphics g, int x, int y, CarModel model, bool current, int frame = 2)
		{
			if (current)
				Lib.FillBox(g, x, y, 50, 51, Color(245, 242, 228), Color(239, 208, 83));
			else
				Lib.FillBox(g, x, y, 50, 51, Color(245, 242, 228), Color(155, 142, 105));

			// The clip keeps the car sprite inside the 48x49 interior; it must be popped before
			// the text and badges are drawn.
			g.ClipRect(x + 1, y + 1, 48, 49);
			apdat_.DrawCar(g, x + 39, y + 45, model.seb_, frame, model, 50);
			g.PopClip();

			if (!current && model.new_) {
				apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 65);
			}

			g.PushFont(6);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(CarModel.TYPE_NAMES[model.type_], x + 3, y + 3, AppData.ColorBlack);
			g.PopFont();

			if (!current) {
				apdat_.DrawNumImage(g, "×" + model.GetStock(), 78, x + 49, y + 1, 4, false, 100);
			}
			
			if (current) {
				apdat_.resCom_.DrawSebAnchor(g, x + 25, y + 39, 66, 2);
			} else {
				apdat_.DrawNumImage(g, LT("<0>万", model.GetPrice()), 77, x + 46, y + 42, 4, false, 100);
			}

			// Dimming needs both conditions: a model still in stock stays bright even when it is
			// unaffordable.
			if (model.GetStock() <= 0 && !apdat_.CheckMoney(model.GetPrice())) {
				Lib.FillAlpha(g, Lib.BLACK, x, y, 50, 51);
			}

			model.deleteNew_ = true;
			// loopCounter_ / 10 % 2 moves the sprite 1 px every 10 ticks, for example 0..9 gives 0
			// and 10..19 gives 1. Here the frame comes from array1_ keyed by model id.
			apdat_.resCom_.DrawSeb(g, x + 25, y + 6 + loopCounter_ / 10 % 2, 128, array1_[model.id_]);
		}

		/// <summary>
		/// The two buttons overlap by one pixel, because the second starts at x+33. The selected
		/// one (index equal to select3_) is always drawn last so its border stays on top.
		/// </summary>
		private void DrawCarParamSwitchBox(Graphics g, int x, int y)
		{
			if (select3_ == 0) {
				DrawCarParamSwitchButton(g, "全体", x + 34 - 1, y, 34, 14, 1);
				DrawCarParamSwitchButton(g, "个别", x, y, 34, 14, 0);
			} else {
				DrawCarParamSwitchButton(g, "个别", x, y, 34, 14, 0);
				DrawCarParamSwitchButton(g, "全体", x + 34 - 1, y, 34, 14, 1);
			}
		}

		private void DrawCarParamSwitchButton(Graphics g, string str, int x, int y, int w, int h, int index)
		{
			Lib.FillBox(g, x, y, w, h, Color(207, 192, 163), AppData.ColorWhite);
			g.PushFont(10);
			g.SetColor(AppData.ColorBlue);
			g.DrawString(str, x + w / 2, y + h / 2, 34);
			g.PopFont();

			// Only the unselected button is dimmed and registers a touch area. Its touch id is
			// 0x10000 | (26 + index), since + binds tighter than |, giving 0x1001A for index 0 and
			// 0x1001B for index 1.
			if (index != select3_) {
				Lib.FillAlpha(g, Lib.BLACK, x, y, w, h);
				GameView.AddTouch(g, 5, x, y, w, h, 0x10000 | 26 + index, TouchOption.Create().Margin(10, 10, 10, 10));
			}
		}

		private void DrawAffinityListBox(Graphics g, int x, int y, int generation, int gender, int affinity, int change)
		{
			DrawAffinityBox(g, x, y, generation, gender, affinity);
			apdat_.resCom_.DrawSeb(g, x + 26, y + 2, 59, gender);
			// A zero change counts as non-negative and takes the blue color.
			g.SetColor(change >= 0 ? AppData.ColorBlue : AppData.ColorRed);
			g.DrawString(Character.GENERATION_STRS[generation], x + 51, y + 1, 2);
			// The format "+#;-#;#" gives "+5" for 5 and "-3" for -3. For 0 the "#" section prints
			// nothing, so no number appears.
			g.DrawString(change.ToString("+#;-#;#"), x + 51, y + 12, 2);
		}

		/// <summary>
		/// Render callback: the list index selects a Platform from ary1_, and the platform cell is
		/// drawn with a fixed green car background.
		/// </summary>
		private void DrawTrainPlaceListBoxRender(Graphics g, int index, int x, int y)
		{
			Platform platform = ary1_.ElementAt(index) as Platform;
			DrawTrainPlaceBox(g, index, x, y, platform, Color(141, 225, 122));
		}

		/// <summary>
		/// Paints a 220x60 platform cell. The train set is looked up by the platform's number, and
		/// a null result marks the platform as empty. The right side shows one of three texts: no
		/// route set, place a new car, or the train's parameters.
		/// </summary>
		private void DrawTrainPlaceBox(Graphics g, int index, int x, int y, Platform platform, int trainBgColor)
		{
			TrainManager manager = TrainManager.GetInstance();
			TrainSet trainSet = manager.SearchTrainSet(platform.platformNo_);
			bool isEmpty = trainSet == null;
			bool notOperation = trainSet != null && trainSet.platformNo_ == -1;

			if (isEmpty) {
				Lib.FillBox(g, x, y, 220, 60, Color(167, 171, 163), Color(213, 218, 213));
			} else {
				Lib.FillBox(g, x, y, 220, 60, Color(167, 171, 163), Color(231, 231, 231));
			}

			int x3 = x + 1;
			int y3 = y + 1;

			if (isEmpty) {
				Lib.FillBox(g, x3, y3, 70, 58, Color(173, 173, 173));
				apdat_.resCom_.DrawSeb(g, x3 + 6, y3 + 26, 75);
			} else {
				Lib.FillBox(g, x3, y3, 70, 58, trainBgColor);
				// The set's first car (index 0) stands for the whole train in the thumbnail.
				CarModel model = trainSet[0];
				apdat_.DrawCar(g, x3 + 48, y3 + 51, model.seb_, 2, model, 50);
				// Unlike DrawCarBox, the bobbing sprite frame here comes from array1_ keyed by the
				// list index.
				apdat_.resCom_.DrawSeb(g, x3 + 35, y3 + 21 + (loopCounter_ / 10 % 2), 128, array1_[index]);
			}

			int x4 = x + 71;
			int y4 = y + 1;

			g.SetColor(AppData.ColorBlack);
			Map map = apdat_.maps_[0];
			g.DrawString(apdat_.MakeFloorStr(map, platform.floor_, "B", "F"), x4 + 3, y4 + 5);
			// Platform numbers are 0-based and shown 1-based.
			g.DrawString(LT("<0>班线", platform.platformNo_ + 1), x4 + 20, y4 + 5);
			// A missing route takes priority over the empty check, so a routeless platform never
			// shows the placement prompt.
			if (platform.Route == -1) {
				g.SetColor(76, 76, 76);
				g.DrawString("路線が設定されていません", x + 146, y + 24, 2);
			} else if (isEmpty) {
				g.SetColor(76, 76, 76);
				g.DrawString("配置新的车辆", x + 146, y + 24, 2);
			} else {
				DrawTrainParams(g, x4 + 3, y4 + 20, trainSet, true);
			}

			// The cell is dimmed when its train set is the one held in trainSet_ or when no route
			// is set. Only the trainSet_ match also gets the marker.
			if (trainSet == trainSet_ || platform.Route == -1) {
				Lib.FillAlpha(g, Lib.BLACK, x, y, 220, 60);
			}

			if (trainSet == trainSet_) {
				apdat_.resCom_.DrawSebAnchor(g, x + 35, y + 31, 66, 34);
			}
		}

		/// <summary>
		/// Only state_ 1 draws the full route card; every other state draws the hidden card.
		/// </summary>
		private void DrawRouteSelectListBoxRender(Graphics g, int index, int x, int y)
		{
			RouteData route = ary1_.ElementAt(index) as RouteData;
			if (route.state_ == 1)
				DrawRouteBox(g, x, y, route);
			else
				DrawUnfoundRouteBox(g, x, y, route);
		}

		/// <summary>
		/// Paints a 218x40 route card. The left block holds the ground image, the rank stars and
		/// badges. The right block holds the customer mix, the name and the fare range. An overlay
		/// is added when a platform already runs this route.
		/// </summary>
		private void DrawRouteBox(Graphics g, int x, int y, RouteData route)
		{
			Lib.FillBox(g, x, y, 218, 40, AppData.ColorWhite, Color(229, 235, 237));

			// 矩形（左）
			{
				int x2 = x + 1;
				int y2 = y + 1;

				Lib.FillBox(g, x2, y2, 58, 38, Color(92, 120, 147), Color(112, 149, 255));
				g.SetColor(AppData.ColorWhite);
				g.DrawLine(x2 + 1, y2 + 2, x2 + 1 + 55, y2 + 2, 1);
				g.DrawLine(x2 + 1, y2 + 1, x2 + 1, y2 + 1 + 36);
				g.SetColor(141, 175, 229);
				g.DrawLine(x2 + 1 + 55, y2 + 1, x2 + 1 + 55, y2 + 1 + 36);

				// 地面の雰囲気画像
				apdat_.resCom_.DrawSeb(g, x2 + 13, y2 + 23, 104, 0);

				// 難易度
				DrawRankStars(g, x2 + 3, y2 + 24, route.rank_, 5, -1);

				if (route.Check(2))
					apdat_.resCom_.DrawSeb(g, x2 - 1, y2 - 1, 67);
				if (route.new_)
					apdat_.resCom_.DrawSeb(g, x2 + 2, y2 + 2, 65);
			}

			// 矩形（右）
			int x3 = x + 59;
			int y3 = y + 1;
			g.PushFont(10);
			g.ClipRect(x3 + 3, y3, 154, 18);

			int platform = TrainManager.GetInstance().SearchPlatformNoOfRoute(route.id_);
			Platform p = apdat_.map_.GetPlatform(platform);
			int generationUnderAffinity = apdat_.GetGroundUnderAffinity(route);

			// 客層の割合
			{
				// rates is indexed [generation][gender]. Two passes (cnt 0 and 1) walk the same
				// columns right to left from x3+145, so the upper and lower icon rows line up.
				int[][] rates = route.GetCustomerRates(generationUnderAffinity);		
				for (int cnt = 0; cnt < 2; cnt++) {
					int x4 = x3 + 145;
					int y4 = y3 + 5;

					// Generations and genders are visited from last to first, so the last entry
					// sits at the right edge.
					for (int generation = rates.Length - 1; generation >= 0; generation--) {
						for (int gender = rates[generation].Length - 1; gender >= 0; gender--) {
							int rate = rates[generation][gender];
							if (rate == 0)
								continue;

							// 最低1（人数の４分の１）でとぎります
							int iconNum = AppData.ClampMin(rate / 25, 1);

							// Each column advances by at most two icon widths, since the base row
							// holds at most two icons. For example, rate 60 gives 2 icons (22 px),
							// rate 10 clamps to 1 icon (11 px), and rate 100 gives 4 icons: two in
							// the base row and two more in the upper row.
							DrawGenerationRate(g, x4, y4, generation, gender, iconNum, cnt);

							x4 -= AppData.ClampMax(iconNum, 2) * 11;
						}
					}
				}
			}
			
			g.PopClip();

			// 路線名
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(route.name_, x3 + 3, y3 + 4, AppData.ColorBlack);

			// 運賃
			Lib.FillBox(g, x3 + 3, y3 + 18, 154, 19, Color(195, 231, 247));
			g.SetColor(AppData.ColorBlue);
			g.DrawString("运费", x3 + 49, y3 + 23);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("<0>円～", Comma(route.GetFareMin())), x3 + 117, y3 + 23, 4);
			g.DrawString(LT("<0>円", Comma(route.GetFareMax())), x3 + 155, y3 + 23, 4);

			g.PopFont();

			// 線路設置中（運行中）
			if (platform != -1) {
				Lib.FillAlpha(g, Lib.BLACK, x, y, 218, 40);
				apdat_.resCom_.DrawSeb(g, x + 19, y + 21 + (loopCounter_ / 10 % 2), 128, generationUnderAffinity);

				// 周期
				g.SetColor(AppData.ColorWhite);
				// The period month is stored 0-based and shown +1.
				g.DrawStringBold(LT("<0>月目", route.GetPeriodMonth() + 1), x + 29, y + 23, AppData.ColorBlack, 2);

				g.DrawStringBold(LT("<0>号线运行中", platform + 1), x + 109, y + 20, AppData.ColorBlack, 34);
			}

			route.deleteNew_ = true;
		}

		private void DrawGenerationRate(Graphics g, int x, int y, int generation, int gender, int num, int line)
		{
			if (line == 0 && num > 2) {
				for (int cnt = num - 2, cnt2 = 0; cnt2 < cnt; cnt2++) {
					// The sprite frame is generation * 2 + gender, the same scheme
					// DrawGenerationBox uses.
					apdat_.resCom_.DrawSeb(g, x + 5 - cnt2 * 11, y - 7, 74, generation * 2 + gender);
				}
			} else if (line == 1) {
				for (int cnt = AppData.ClampMax(num, 2), cnt2 = 0; cnt2 < cnt; cnt2++) {
					apdat_.resCom_.DrawSeb(g, x - cnt2 * 11, y, 74, generation * 2 + gender);
				}
			}
		}

		/// <summary>
		/// Paints the card for a route with state_ not equal to 1. It shows a placeholder name and
		/// the found route points counted for the current map's id.
		/// </summary>
		private void DrawUnfoundRouteBox(Graphics g, int x, int y, RouteData route)
		{
			Lib.FillBox(g, x, y, 218, 40, AppData.ColorWhite, Color(57, 52, 83));

			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);
			g.DrawString("？？？？", x + 15, y + 20, 32);

			int map = apdat_.map_.GetMapData().id_;
			g.DrawString(LT("路线点数 <0>发现", route.foundRoutePoints_[map]), x + 122, y + 20, 32);

			g.PopFont();
		}

		/// <summary>
		/// Draws both genders of one generation side by side, using frames generation * 2 and
		/// generation * 2 + 1.
		/// </summary>
		private void DrawGenerationBox(Graphics g, int x, int y, int generation)
		{
			apdat_.resCom_.DrawSeb(g, x, y, 81);
			apdat_.resCom_.DrawSebAnchor(g, x + 23, y + 1, 82, generation, 2);
			apdat_.resCom_.DrawSeb(g, x + 1, y + 24, 59, 0);
			apdat_.resCom_.DrawSeb(g, x + 8, y + 16, 74, generation * 2);
			apdat_.resCom_.DrawSeb(g, x + 38, y + 24, 59, 1);
			apdat_.resCom_.DrawSeb(g, x + 26, y + 16, 74, generation * 2 + 1);
		}

		/// <summary>
		/// Shows a research type's label and a counter circle with how many researches of that type
		/// are unlocked.
		/// </summary>
		private void DrawResearchTypeNumBox(Graphics g, int x, int y, int type)
		{
			Lib.FillGradationRect2(g, x, y, 73, 28, AppData.ColorWhite, Color(161, 198, 243), Color(63, 139, 231));
			g.SetColor(AppData.ColorWhite);
			g.DrawString(AppData.ResearchStrs[type], x + 24, y + 14);

			ResearchManager manager = ResearchManager.GetInstance();
			apdat_.DrawNumberCircle(g, x - 1, y - 1, manager.GetNumUnlockedResearchOf(type));
		}

		private void ResearchListBoxRender(Graphics g, int index, int x, int y)
		{
			DrawResearchBox(g, x, y, index);
		}

		/// <summary>
		/// Chooses the slot look by comparing index with the open-slot count. With 3 open slots,
		/// indices 0..2 are slots, 3 is the buy-a-slot cell with its coin cost, and 4 and up are
		/// dimmed and locked. An open slot without a researcher shows the recruit cell.
		/// </summary>
		private void DrawResearchBox(Graphics g, int x, int y, int index)
		{
			int x2 = x + 2;
			int y2 = y + 2;

			ResearchManager manager = ResearchManager.GetInstance();
			Researcher researcher = manager.GetResearcher(index);
			int openSlots = manager.GetOpenSlotsNum();

			g.PushFont(10);
			if (index == openSlots) {
				Lib.FillBox(g, x, y, 222, 50, Color(112, 112, 106), AppData.ColorGray);
				Lib.FillBox(g, x2, y2, 46, 46, Color(102, 102, 88));
				apdat_.resCom_.DrawSebAnchor(g, x2 + 23, y2 + 23, 62, 34);

				apdat_.resCom_.DrawSeb(g, x + 65, y + 17, 55);
				apdat_.DrawNumImage(g, manager.GetOpenSlotCoinCost(), 26, x + 83, y + 20, 1, false, 100);

				g.SetColor(AppData.ColorWhite);
				g.DrawString("研究员追加", x + 110, y + 25, 32);
			}
			else if (index > openSlots) {
				Lib.FillBox(g, x, y, 222, 50, Color(112, 112, 106), AppData.ColorGray);
				Lib.FillBox(g, x2, y2, 46, 46, Color(102, 102, 88));
				Lib.FillAlpha(g, Lib.BLACK, x, y, 222, 50);
				apdat_.resCom_.DrawSebAnchor(g, x2 + 23, y2 + 23, 62, 34);
			}
			else if (researcher == null) {
				Lib.FillBox(g, x, y, 222, 50, Color(112, 112, 106), AppData.ColorGray);
				Lib.FillBox(g, x2, y2, 46, 46, Color(102, 102, 88));

				g.SetColor(AppData.ColorWhite);
				g.DrawString("研究员募集", x + 111, y + 25, 34);
			}
			else {
				Character character = researcher.GetCharacter();
				// A newly hired character gets a full-width highlight with the hiring message
				// instead of the usual details.
				if (character.newEmploy_) {
					Lib.FillBox(g, x, y, 222, 50, Color(130, 154, 255), AppData.ColorWhite, Color(48, 97, 199));
					DrawStringBold(g, LT("<0>采用", researcher.GetCharacter().name_), x, y, 222, 50, AppData.ColorBlack, 34, AppData.ColorWhite);
				} else {
					// 背景
					Lib.FillBox(g, x, y, 222, 50, Color(224, 224, 212), AppData.ColorWhite);
					Lib.FillBox(g, x2, y2, 46, 46, Color(204, 204, 176));

					apdat_.DrawHuman(g, x2 + 22, y2 + 44, 1, loopCounter_, character, 100, -1);

					if (researcher.IsRunning()) {
						int baseX = x2 + 44;
						int baseY = y2;
						apdat_.resCom_.DrawSeb(g, x2 + 2, y2 + 2, 83);
						apdat_.resCom_.DrawSeb(g, x2, y2 + 36, 84);
						// Remaining time is divided by 3600 and clamped to at least 1. For
						// example, 7300 gives 2 and 1800 still shows 1.
						int remainHours = AppData.ClampMin(researcher.GetRemainingTime() / 60 / 60, 1);
						apdat_.DrawNumImage(g, remainHours, 77, baseX - 4, baseY + 37, 4, false, 100);
						apdat_.resCom_.DrawSebAnchor(g, baseX, baseY + 37, 77, 27, 4);
					}

					int maxLen;
					string msg;
					// A running researcher gets a wider bubble (189). Otherwise the bubble is 119
					// wide, ending at x+146, which leaves room for the instruction button drawn at
					// x+159.
					if (researcher.IsRunning()) {
						maxLen = 189;
						ResearchData research = researcher.GetResearch();
						msg = LT("现在 <0>实施中", research.name_);
					} else {
						maxLen = 119;
						msg = "怎么办？";
					}
					apdat_.DrawFukidashi(g, msg, AppData.ColorBlack, x + 27, y + 2, maxLen, 25, 11, 34, true, 0);

					// The delay text blinks: it shows while loopCounter_ / 20 is even, for ticks
					// 0..19, 40..59 and so on.
					if (researcher.IsDelay() && loopCounter_ / 20 % 2 == 0) {
						g.SetColor(AppData.ColorRed);
						g.DrawStringBold("延迟中…", x + 211, y + 8, AppData.ColorWhite, 4);
					}

					if (!researcher.IsRunning()) {
						Lib.FillBox(g, x + 159, y + 4, 61, 16, Color(236, 240, 227), Color(212, 218, 201));
						g.SetColor(AppData.ColorBlack);
						g.DrawString("指示", x + 159 + 30, y + 4 + 8, 34);
					}

					g.SetColor(AppData.ColorLightGray);
					// Every 40 ticks the bottom line switches between skill plus level and name
					// plus salary.
					if (loopCounter_ / 40 % 2 == 0) {
						g.DrawString(LT("得意:<0>", character.GetSkill().name_), x + 51, y + 34);
						// 最大レベルのとき表示を少し変えます
						bool levelMax = researcher.IsLevelMax();
						string levelStr = levelMax ? "MAX" : "" + researcher.GetLevel();
						// "Lv" is placed by measuring the level string, so it ends one pixel
						// before the level text that is anchored at x+216.
						g.DrawString("Lv", x + 216 - Lib.StringWidth(g, levelStr) - 1, y + 34, 4);
						g.SetColor(levelMax ? AppData.ColorRed : AppData.ColorLightGray);
						g.DrawString(levelStr, x + 216, y + 34, 4);
					} else {
						g.DrawString(character.name_, x + 51, y + 34);
						g.DrawString("工资", x + 172, y + 34);
						g.DrawString(LT("<0>万", researcher.GetSalary()), x + 216, y + 34, 4);
					}
				}
			}

			g.PopFont();
		}

		private void DrawTotalSalary(Graphics g, int x, int y)
		{
			int salary = ResearchManager.GetInstance().TotalSalary();
			Lib.FillBox(g, x, y, 224, 18, Color(63, 106, 125), AppData.ColorWhite, Color(112, 151, 163));
			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);
			g.DrawString("合计工资", x + 112 - 8, y + 9, 36);
			g.DrawString(LT("", salary), x + 112 + 8, y + 9, 32);
			g.PopFont();
		}

		/// <summary>
		/// Builds one two-column row per entry of research.termScript_, where element 0 of each
		/// entry is the Script.Type. Only TownLevel, ItemTypeNum and ItemNum fill the row; any
		/// other type leaves both strings null. For ItemNum, element 1 indexes itemData_ and
		/// element 2 is the count.
		/// </summary>
		private string[][] CreateInvestTermStringTable(ResearchData research)
		{
			int[][] termScript = research.termScript_;
			string[][] str = new string[termScript.Length][];
			for (int i = 0; i < str.Length; i++) {
				str[i] = new string[2];

				int[] oneTerm = termScript[i];
				Script.Type type = (Script.Type)oneTerm[0];
				if (type == Script.Type.TownLevel) {
					str[i][0] = LT("城镇LVが<0>", oneTerm[1]);
					str[i][1] = LT("", 1);
				} else if (type == Script.Type.ItemTypeNum) {
					str[i][0] = LT("道具收集了<0>种", oneTerm[1]);
					str[i][1] = LT("", 1);
				} else if (type == Script.Type.ItemNum) {
					ItemData item = apdat_.itemData_[oneTerm[1]];
					str[i][0] = LT("道具:<0><1>个", item.name_ + "\t" + oneTerm[2]);
					str[i][1] = LT("", 1);
				}
			}
			return str;
		}

		/// <summary>
		/// On page 0 the list shows build entries from ary1_. Otherwise it shows unlock terms from
		/// ary2_, whose strings come from textTables_ at the same index, so both must hold the same
		/// number of entries.
		/// </summary>
		private void BuildInvestListBoxRender(Graphics g, int index, int x, int y)
		{
			if (page_ == 0) {
				ResearchData research = ary1_.ElementAt(index) as ResearchData;
				DrawBuildInvestBox(g, x, y, research);
			}
			else {
				ResearchData research = ary2_.ElementAt(index) as ResearchData;
				DrawInvestTermBox(g, index, x, y, research);
			}
		}

		/// <summary>
		/// Models larger than 1x1 are drawn at half scale. The offsets shrink with scale: at 100,
		/// x2-5 and y2+3; at 50, x2+10 and y2+18, since 29*50/100 rounds down to 14.
		/// </summary>
		private void DrawBuildInvestBox(Graphics g, int x, int y, ResearchData research)
		{
			research.deleteNew_ = true;

			ChipModel model = apdat_.chipModels_[research.dataId_];

			Lib.FillBox(g, x, y, 216, 36, Color(193, 193, 193), AppData.ColorWhite);
			int x2 = x + 2;
			int y2 = y + 2;
			Lib.FillBox(g, x2, y2, 50, 32, Color(184, 204, 185));
			g.ClipRect(x2, y2, 50, 32);
			int scale = 100;
			if (model.sizeWidth_ > 1 || model.sizeHeight_ > 1)
				scale = 50;
			DrawScaledChipModel(g, model, x2 + 25 - 30 * scale / 100, y2 + 32 - 29 * scale / 100, scale);
			g.PopClip();

			if (model.state_ == 1) {
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("所有完成", x2 + 25, y2 + 21, 2);
				g.PopFont();
			}

			if (research.new_) {
				apdat_.resCom_.DrawSeb(g, x2 + 1, y2 + 21, 65);
			}
			
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("#<0>", research.number_), x + 78, y + 6, 4);
			g.DrawString(research.name_, x + 85, y + 6);

			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(LT("所要:<0>", LT("<0>时间", research.periodHour_)), x + 56, y + 21);
			g.PopFont();

			// The number font depends on whether the point cost can be paid.
			int font = apdat_.CheckPoint(research.cost_) ? 26 : 112;
			int width = apdat_.DrawNumImage(g, Comma(research.cost_), font, x + 209, y + 22, 4, false, 100);
			// DrawNumImage returns the drawn width, which places the currency icon 2 px left of
			// the number.
			DrawCurrencyIcon(g, research.currency_, x + 209 - width - 2, y + 20, 4);
		}

		private void DrawInvestTermBox(Graphics g, int index, int x, int y, ResearchData research)
		{
			Lib.FillBox(g, x, y, 216, 36, Color(164, 164, 164), Color(210, 215, 217));
			apdat_.resCom_.DrawSeb(g, x + 10, y + 8, 62);
			g.PushFont(10);
			DrawString(g, LT("#<0>", research.number_), x + 17, y + 25, 2, AppData.ColorBlack);
			g.PopFont();

			string[][] strTable = textTables_[index];
			// Term rows are 16 px apart. Each row draws column 0 in the current font and column 1
			// in font 10 at the right edge.
			for (int cnt = 0; cnt < strTable.Length; cnt++) {
				int x2 = x + 35;
				int y2 = y + 4 + cnt * 16;
				DrawString(g, strTable[cnt][0], x2, y2, 1, AppData.ColorBlack);
				g.PushFont(10);
				DrawString(g, strTable[cnt][1], x2 + 177, y2 + 18, 4, AppData.ColorBlue);
				g.PopFont();
			}
		}

		private SubForm MakeInvestUnlockDialog(ResearchData research)
		{
			return MakeDialog("确认要解锁吗", "[c" + research.unlockCost_ + "]解除", 0, "信息");
		}

		/// <summary>
		/// Works on the ary2_ entry at select_. If enough coins are held, it spends unlockCost_ and
		/// unlocks the research. It then re-runs the init for the current type_, and this must come
		/// before scrollList_ is resized, because the sizes are read from ary2_ afterwards. The
		/// confirmation uses the research fetched before the rebuild.
		/// </summary>
		private void UnlockResearch()
		{
			ResearchData research = ary2_.ElementAt(select_) as ResearchData;
			if (apdat_.CheckCoin(research.unlockCost_)) {
				apdat_.SubCoin(research.unlockCost_);
				ResearchManager.GetInstance().UnlockResearch(research);
				if (type_ == TYPE_TRAIN_DEVELOP)
					InitTrainDevelop();
				else if (type_ == TYPE_TOWN_DEVELOP)
					InitTownDevelop();
				else if (type_ == TYPE_BUILD_INVEST)
					InitBuildInvest();
				scrollList_.SetElementsNum(ary2_.Size());
				scrollList_.SetElementsMaxNum(ary2_.Size());
				scrollList_.ResetScroll();
				Push(CreateMessageBox("#" + research.number_ + " " + research.name_ + " 已解锁!\n现在可以研究"));
			} else {
				// Without enough coins nothing is spent and the shortfall event 2 is raised.
				apdat_.ExecNotEnoughEvent(2);
			}
		}

		/// <summary>
		/// Returns the mail count for each of the three mail types 0..2, in type order.
		/// </summary>
		private int[] GetMailsNumEachType()
		{
			int[] nums = new int[3];
			for (int cnt = 0; cnt < nums.Length; cnt++) {
				nums[cnt] = MailManager.GetMailsNumTypeOf(cnt);
			}
			return nums;
		}

		private void DrawMailsNumBox(Graphics g, int x, int y, int mailType, int num)
		{
			g.SetColor(AppData.ColorLightGray);
			// A light-gray outline is drawn 1 px down-right before the filled box, so it shows as
			// an offset edge.
			g.DrawRect2(x + 1, y + 1, 62, 22);
			Lib.FillBox(g, x, y, 62, 22, AppData.ColorLightGray, Color(232, 232, 232));

			g.SetColor(AppData.ColorBlack);
			g.DrawString(MailData.MailStrs[mailType], x + 31, y + 11, 34);

			// The counter circle appears only for a positive count.
			if (num > 0) {
				apdat_.DrawNumberCircle(g, x - 7, y - 1, num);
			}
		}
	}
}
