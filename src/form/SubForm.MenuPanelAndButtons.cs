/*
 * Draws parts of the sub-form: a researcher slot grid, the panel under the main menu that changes
 * with the selected menu, ranking bonus boxes, list rows for stations and season events, and
 * several button styles that also register touch areas through GameView. Every method draws
 * straight onto the passed Graphics and reads shared form state such as select_, loopCounter_,
 * ary1_, array1_, array2_, the value fields and scrollList_, along with AppData through apdat_.
 * Blinking marks come from integer division of loopCounter_. Each PushFont, ClipRect and
 * SetRenderMode change is undone before the method returns. DrawScrollList walks the scroll list's
 * elements and hands each visible one to ScrollListElementRender with its index and position.
 */
using System;
using System.Text.RegularExpressions;
using kairo.unity;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.graph;
using java.lang;
using ext.util;
using main;
using surface;
using data;
using game;
using java.util;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Draws ten researcher slots in a 5x2 grid. Open slots below GetOpenSlotsNum show a
		/// portrait, darkened and overlaid with the remaining hours while the researcher is
		/// running. The other slots show the closed look.
		/// </summary>
		private void DrawMiniResearcherList(Graphics g, int x, int y)
		{
			ResearchManager instance = ResearchManager.GetInstance();
			int openNum = instance.GetOpenSlotsNum();
			for (int i = 0; i < 10; i++)
			{
				// The step is 23x14 while cells are 24x15, so neighbouring borders overlap by one
				// pixel. For example, i = 7 gives column 2, row 1, which places the cell at (x+46,
				// y+14).
				int _x = x + (i % 5) * 23;
				int _y = y + (i / 5) * 14;
				if (i < openNum)
				{
					Lib.FillBox(g, _x, _y, 24, 15, new int[]{AppData.ColorWhite, Color(167, 205, 222, 255)});
					Researcher r = instance.GetResearcher(i);
					if (r != null)
					{
						// Clipping to the cell's inner 22x13 keeps the portrait inside its frame,
						// and PopClip restores the previous clip.
						g.ClipRect(_x + 1, _y +1, 22, 13, true);
						apdat_.DrawHuman(g, _x + 8, _y + 7, 1, 0, r.GetCharacter(), 100, -1);
						g.PopClip();
						if (r.IsRunning())
						{
							Lib.FillAlpha(g, Lib.BLACK, _x + 1, _y + 1, 22, 13);
							// The remaining time is raised to at least 1 hour, so a researcher
							// with under an hour left shows 1 rather than 0.
							int hour = AppData.ClampMin(Lib.ConvertTimeToHour(r.GetRemainingTime()), 1);
							apdat_.DrawNumImage(g, hour, 77, _x + 24, _y + 7, 4, false, 100);
						}
					}
				}
				else
				{
					Lib.FillBox(g, _x, _y, 24, 15, new int[]{AppData.ColorWhite, Color(211, 211, 220, 255)});
					apdat_.resCom_.DrawSebAnchor(g, _x + 12, _y + 7, 136, 34);
				}
			}
		}

		/// <summary>
		/// The content depends on the menu at select_. Develop shows the population target, manage
		/// shows six target customers, and action shows today's mission. Any other menu shows
		/// level, map, station, rank and the stats held in value1_, value2_, value3_, longValue1_
		/// and save slots 18 and 26.
		/// </summary>
		private void DrawMainMenuUnderBox(Graphics g, int x, int y)
		{
			apdat_.resCom_.DrawSeb(g, x, y, 93);
			int menu = MAIN_MENU[select_];


			if (menu == MENU_DEVELOP)
			{
				g.PushFont(10);
				Lib.DrawTextBox(g, "下一目标", AppData.ColorWhite, x + 82, y + 5, 76, 14, new int[]{Color(255, 175, 190, 255), Color(237, 69, 89, 255)});
				int nowPopulation = apdat_.save_.ints[18];
				int nextPopulation = apdat_.GetNextPopulation();

				int uiY1 = y + 23;
				int uiY2 = y + 34;

				// Once the current population reaches the target, a fixed two-line message
				// replaces the numbers.
				if (nowPopulation >= nextPopulation)
				{
					g.SetColor(79, 79, 79);
					g.DrawString("已达成", x + 120, uiY1, Graphics.HCENTER);
					g.DrawString("等到月底", x + 120, uiY2, Graphics.HCENTER);
				}
				else
				{
					string[] strs = new string[]{
						apdat_.map_.GetMapData().name_, "人口", Comma(nextPopulation), "人为目标", "现在", LT("<0>人", Comma(nowPopulation)), "以及", LT("<0>人", Comma(apdat_.GetPopulationToTownLevelUp()))
					};

					// Widths are measured once so that each line can be centred on x+120 from the
					// sum of its pieces plus 12 px of gaps.
					int[] w = new int[strs.Length];
					for (int i = 0; i < w.Length; i++)
					{
						w[i] = Lib.StringWidth(g, strs[i]);
					}

					{
						// Line one places the pieces at offsets 0, w0+6, w0+w1+12 and w0+w1+w2+13.
						// With widths 40, 20, 30 and 30, the sum is 132 and the line starts at
						// x+54.
						int sumWidth = w[0] + w[1] + w[2] + w[3] + 12;

						g.SetColor(AppData.ColorBlue);
						g.DrawString(strs[0], x + 120 - sumWidth / 2, uiY1);
						g.DrawString(strs[1], x + 120 - sumWidth / 2 + w[0] + 6, uiY1);
						g.DrawString(strs[3], x + 120 - sumWidth / 2 + w[0] + w[1] + w[2] + 12 + 1, uiY1);


						g.SetColor(AppData.ColorWhite);
						// The target number is drawn last, in bold white with ColorBlack, so it
						// overlays its slot between the blue pieces.
						g.DrawStringBold(strs[2], x + 120 - sumWidth / 2 + w[0] + w[1] + 12, uiY1, AppData.ColorBlack);
					}
					{
						// Line two uses the same scheme: the current population at w4+6, the
						// connector at w4+w5+12, and the population for the next town level at
						// w4+w5+w6+12.
						int sumWidth = w[4] + w[5] + w[6] + w[7] + 12;

						g.SetColor(AppData.ColorBlue);
						g.DrawString(strs[4], x + 120 - sumWidth / 2, uiY2);
						g.DrawString(strs[6], x + 120 - sumWidth / 2 + w[4] + w[5] + 12, uiY2);


						g.SetColor(AppData.ColorWhite);
						g.DrawStringBold(strs[5], x + 120 - sumWidth / 2 + w[4] + 6, uiY2, AppData.ColorBlack);

						g.DrawStringBold(strs[7], x + 120 - sumWidth / 2 + w[4] + w[5] + w[6] + 12, uiY2, AppData.ColorBlack);
					}
				}
				g.PopFont();
			}
			else if (menu == MENU_MANAGE)
			{
				g.SetColor(AppData.ColorBlack);

				g.PushFont(10);
				g.DrawString("调査目标", x + 120, y + 6, Graphics.HCENTER);
				g.PopFont();

				// Six customer slots sit 22 px apart starting at x+69. An id of -1 marks an empty
				// slot, which is drawn as a plain sprite.
				for (int i = 0; i < 6; i++)
				{
					int _x =  x + 60 + 9 + 22 * i;
					int _y = y + 30;
					int customerId = apdat_.GetTargetCustomerId(i);
					if (customerId == -1 )
					{
						apdat_.resCom_.DrawSeb(g, _x, _y, 116);
					}
					else {
						// 顧客キャラクタの描画
						Character chara = apdat_.characters_[customerId];
						apdat_.DrawHuman(g, _x, _y, 1, loopCounter_, chara, 100);
						// レベルをシールで描画
						int w = 11 + Lib.MeasureNumImageWidth(chara.level_, 77);
						apdat_.resCom_.DrawSeb(g, _x - w / 2, _y - 6, 117);
						apdat_.DrawNumImage(g, chara.level_, 77, _x + w / 2, _y - 8 + 2, 4, false, 100);

						// 経験値ゲージを描画
						Lib.DrawGauge(g, _x - 11, _y + 4 - 1, 22, 4, chara.GetExpRate(), Color(149, 209, 233, 255), Color(149, 209, 233, 255));

						// 常連客マーク表示
						if (chara.isResidents_)
						{
							apdat_.resCom_.DrawSeb(g, _x - 14, _y - 10, 114);
						}
						
						// 季節限定マーク
						if (apdat_.IsSeason(chara.season_) && loopCounter_ / 20 % 2 == 0)
						{
							apdat_.resCom_.DrawSeb(g, _x + 1, _y - 7, 119, chara.season_);
						}
						
						if (chara.IsLevelLocked() && loopCounter_ / 10 % 2 == 0)
						{
							apdat_.resCom_.DrawSebAnchor(g, _x, _y-8, 115, 2);
						}
					}
				}
			}
			else if (menu == MENU_ACTION)
			{
				// While the mission menu is closed, a grey "？？？？" box is drawn whose touch reports
				// 1<<16|25.
				if (apdat_.IsMenuOpen(MENU_MISSION))
				{
					// ミッション表示
					g.PushFont(10);

					g.SetColor(AppData.ColorBlack);
					g.DrawStringBold(LT("<0>/<1>", apdat_.GetRealMonth() + "\t" + apdat_.GetRealDay()), x + 34, y + 7, AppData.ColorWhite, Graphics.RIGHT);
					g.DrawStringBold("今日的任务", x + 40, y + 7, AppData.ColorWhite);

					MissionManager mm = MissionManager.GetInstance();
					MissionData mission = mm.GetTodayMission();
					
					if (mm.IsCompleted())
					{
						g.SetColor(79, 79, 79);
						g.DrawString("明天也要挑战。", x + 120, y + 17, Graphics.HCENTER);
						g.PopFont();
					}
					else if (mission != null)
					{
						// The reward template is chosen by rewardType_ from REWARD_TEXTS, filled
						// with GetReward, and right-aligned at x+217.
						g.DrawString(LT(MissionData.REWARD_TEXTS[mission.rewardType_], mm.GetReward()), x + 120 + 120 - 23, y + 7, Graphics.RIGHT);

						if (mm.IsChallenging())
						{
							// ゲージの表示
							mm.DrawProgressGauge(g, x + 24, y + 22);

							g.SetColor(AppData.ColorBlack);
							g.DrawString(mm.MakeTodayMissionTermText(), x + 120, y + 34, Graphics.HCENTER);

							g.PopFont();
						}
						else
						{
							g.PopFont();
							int _x = x + 77;
							int _y = y + 17;
							// The same number serves as the sprite id and as the value the button
							// reports.
							int touchValue = 129;
							apdat_.resCom_.DrawSeb(g, _x, _y, touchValue);
							g.SetColor(AppData.ColorWhite);
							// The label reads "continue" when the mission is suspended and
							// "challenge" otherwise.
							string buttonStr = mm.IsSuspended() ? "继续" : "挑战";
							g.DrawString(buttonStr, _x + 43, _y + 11, Graphics.HCENTER | Graphics.VCENTER);

							// 残りプレイ回数
							apdat_.DrawNumberCircle(g, _x + 86 - 5, _y, mm.GetTodayRemainingMissionNum());

							// タッチエリアセット
							GameView.AddButton(g, 0, _x, _y, 86, 23, 3, touchValue);

							// チュートリアル
							TutorialManager tm = TutorialManager.GetInstance();
							if (tm.IsTutoring() && tm.GetTargetMenu() == MENU_MISSION)
							{
								// The tutorial pointer shifts one pixel every 10 ticks to draw
								// attention to the button.
								apdat_.resCom_.DrawSeb(g, _x + 86 + 2 + loopCounter_ / 10 % 2, _y + 2, 139);
							}
						}
					}
					else
					{
						g.PopFont();
					}
				}
				else
				{
					int boxX = x + 1;
					int boxY = y + 1;
					Lib.DrawTextBox(g, "？？？？", AppData.ColorWhite, boxX, boxY, 234, 53, new int[]{Color(139, 138, 146, 255)});
					GameView.AddTouch(g, 5, boxX, boxY, 234, 53, 1 << 16 | 25);
				}
			}
			else
			{
				// The header row is drawn 5 px lower, and y is restored afterwards so the stat
				// rows keep the original base.
				y += 5;
				g.PushFont(10);

				g.SetColor(AppData.ColorBlue);
				MapData mapData = apdat_.map_.GetMapData();
				// レベル
				g.DrawString(LT("Lv<0>", apdat_.save_.ints[22]), x + 7, y);
				// マップ名表記
				g.DrawString(mapData.name_, x + 66, y, Graphics.HCENTER);
				// 商業施設名表記
				g.DrawString(apdat_.GetStationName(mapData.id_), x + 136, y, Graphics.HCENTER);
				// ランキング(圏外は表示を隠す)
				int rank = apdat_.GetMapRank(mapData.id_);
				// Ranks above 100 show "---". For example, rank 101 gives "---" and rank 3 gives
				// "3".
				string rankStr = rank <= 100 ? "" + rank : "---";
				g.DrawString(LT("位次：<0>", rankStr), x + 172, y);

				y -= 5;
				g.SetColor(AppData.ColorBlack);
				// 人口表示
				g.DrawString("人口", x+ 9, y + 17);
				g.DrawString(":", x + 52, y + 17);
				g.DrawString(LT("<0>人", apdat_.save_.ints[18]), x + 46, y + 17);
								
				// 合計財產表示
				g.DrawString("合计财产", x+ 9, y + 34);
				g.DrawString(":", x + 52, y + 34);
				g.DrawString(LT("<0>万", Comma(value2_)), x + 46, y + 34);
								
				// 品質平均表示
				g.DrawString("品质平均", x+ 9, y + 51);
				g.DrawString(":", x + 52, y + 51);
				g.DrawString(LT("<0>", value3_), x + 46, y + 51);

				// The right column moves 30 px, so its labels, colons and values land at x+80,
				// x+172 and x+179 in the original coordinates.
				x += 30;
				// 店子利用数
				g.DrawString("现在利用", x + 50, y + 17);
				g.DrawString(":", x + 142, y + 17);
				g.DrawString(LT("<0>人", Comma(value1_)), x + 149, y + 17);
				// 累積利用数
				g.DrawString("今月利用", x + 50, y + 34);
				g.DrawString(":", x + 142, y + 34);
				g.DrawString(LT("<0>人", Comma(apdat_.save_.ints[26])), x + 149, y + 34);
				
				// 売上数
				g.DrawString("今月销售", x + 50, y + 51);
				g.DrawString(":", x + 142, y + 51);
				g.DrawString(LT("<0>万", Comma(longValue1_)), x + 149, y + 51);
				g.PopFont();
			}
		}

		/// <summary>
		/// Type 1 treats value as an index into itemData_ and shows the item's icon and name. Other
		/// types index RANKING_BONUS_ICON_SEBS for the icon and show value as a number, formatted
		/// through Comma and LT for type 0.
		/// </summary>
		private void DrawRankingBonusBox(Graphics g, int x, int y, int type, int value)
		{
			Lib.FillBox(g, x, y, 121, 24, new int[]{Color(77, 113, 147, 255), Color(101, 81, 134, 255)});
			DrawRankingBonusIcon(g, x + 5, y, type, value);
			DrawRankingBonusName(g, x + 77, y + 15, type, value);
		}
		private void DrawRankingBonusIcon(Graphics g, int x, int y, int type, int value)
		{
			if (type == 1)
			{
				ItemData item = apdat_.itemData_[value];
				DrawItemIcon(g, item, x, y, false, false, false, true);
			}
			else
			{
				Lib.FillBox(g, x, y, 24, 24, new int[]{Color(255, 236, 181, 255), Color(225, 194, 108, 255)});
				apdat_.resCom_.DrawSebAnchor(g, x + 15, y + 15, RANKING_BONUS_ICON_SEBS[type], Graphics.HCENTER | Graphics.VCENTER);
			}
		}

		private void DrawRankingBonusName(Graphics g, int x, int y, int type, int value)
		{
			if (type == 1)
			{
				ItemData item = apdat_.itemData_[value];
				g.SetColor(AppData.ColorWhite);
				g.DrawString(item.name_, x, y, 34);
			}
			else
			{
				string text = "" + value;
				if (type == 0)
				{
					text = LT("<0>万", Comma(value));
				}
				apdat_.DrawNumImage(g, text, 58, x, y, 34, false, 100);
			}
		}

		/// <summary>
		/// Row renderer that maps index through ary1_ to a map id. With save data for that map, it
		/// shows the last profits. Without it, it shows a not-yet-developed note and darkens the
		/// whole 200x44 row.
		/// </summary>
		private void StationProfitsListRender(Graphics g, int index, int x, int y)
		{
			int id = (int)ary1_.ElementAt(index);
			MapData mapData = apdat_.mapList_[id];

			Lib.FillBox(g, x, y, 200, 44, new int[]{ Color(138, 138, 138, 255), Color(255, 243, 235, 255) });

			{
				int imgX = x + 1;
				int imgY = y + 1;
				g.ClipRect(imgX, imgY, 45, 42, true);
				g.DrawImage(apdat_.resCom_.img[mapData.imgId_], imgX, imgY, 1, 25, 100, 48);
				g.PopClip();
			}

			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(mapData.name_, x + 52, y + 10);

			{
				g.DrawString(apdat_.GetStationName(id), x + 139, y + 10);
				
				if (apdat_.SaveDataExists(id))
				{
					// DrawNumImage returns the drawn width, which lets the icon sit 2 px left of
					// the right-aligned amount.
					int w = apdat_.DrawNumImage(g, LT("<0>万", Comma(apdat_.GetMapLastProfits(id))), 58, x + 193, y + 17, Graphics.RIGHT, false, 100);
					apdat_.resCom_.DrawSebAnchor(g, x + 193 - w - 2, y + 31 - 3, 34, 4);
				}
				else 
				{
					g.DrawString("尚未开发…", x + 100 + 76, y + 31 - 3, Graphics.HCENTER);
					Lib.FillAlpha(g, Lib.BLACK, x, y, 200, 44);
				}
			}
			g.PopFont();
		}

		/// <summary>
		/// array1_[index] of 0 marks the row inactive, and array2_[index] is the check animation
		/// frame. Events with state_ 1 show month_ + 1, the name and the cost, while other states
		/// show "？？？？". The touch value 1&lt;&lt;17|index carries the row index.
		/// </summary>
		private void DrawSeasonEventSelectListBox(Graphics g, int x, int y, int index)
		{
			SeasonEventData data = ary1_.ElementAt(index) as SeasonEventData;
			bool inactive = array1_[index] == 0;

			Lib.FillBox(g, x, y, 212, 34, new int[]{ Color(228, 228, 228, 255), AppData.ColorWhite });
			DrawCheckBox(g, x + 5, y + 12, index, array2_[index], inactive);
			g.PushFont(10);

			{
				if (data.state_ == 1)
				{
					g.SetColor(201, 201, 201);
					g.DrawString(LT("<0>月", data.month_ + 1), x + 22, y + 5, Graphics.RIGHT);
					g.SetColor(inactive ? Color(184, 184, 184, 255) : Color(201, 201, 201, 255));
					g.DrawString(data.name_, x + 69, y + 5);
					if (inactive)
					{
						// The cost is drawn at half alpha while inactive, and SetRenderMode() then
						// restores normal drawing.
						g.SetRenderMode(0, 128);
					}
					int cost = SeasonEventManager.GetInstance().GetCost(data);
					int width = DrawCostNumImage(g, data.costType_, cost, 58, x + 206, y + 23, Graphics.RIGHT);
					if (inactive)
					{
						g.SetRenderMode();
					}

					// コインが足りていない場合
					if (!apdat_.CheckCost(cost, data.costType_))
					{
						apdat_.resCom_.DrawSebAnchor(g, x + 206 - width - 2 - 9, y + 23 - 7 + loopCounter_ / 10 % 2, 138, Graphics.HCENTER);
					}
				}
				else {
					g.SetColor(201, 201, 201);
					g.DrawString("？？？？", x + 122, y + 19, Graphics.HCENTER | Graphics.VCENTER);
				}
			}
			g.PopFont();
			GameView.AddTouch(g, 11, x, y, 212, 34, 1 << 17 | index, TouchOption.Create().Margin(0, 0, 0, 0));
		}

		/// <summary>
		/// The check sprite's x offset and alpha are eased with Graph.Easing over frame. The flag
		/// selects the direction: 16 to -1 with alpha 128 to 255, or the reverse.
		/// </summary>
		private void DrawCheckBox(Graphics g, int x, int y, int index, int frame, bool isChecked)
		{
			//  チェックボックス背景
			Lib.FillBox(g, x, y, 212, 14, new int[]{ Color(151, 152, 183, 255), Color(214, 214, 113, 255) });
			
			int chX, chA;
			if (isChecked)
			{
				chX = Graph.Easing(16, -1, 5, frame, 80);
				chA = Graph.Easing(128, 255, 5, frame, 80);
			}
			else 
			{
				chX = Graph.Easing(-1, 16, 5, frame, 80);
				chA = Graph.Easing(255, 128, 5, frame, 80);
			}
			g.SetRenderMode(0, chA);
			apdat_.resGame_.DrawSeb(g, x + chX, y - 5, 13);
			g.SetRenderMode();
		}

		/// <summary>
		/// Chooses the first text set: 1 when the researcher is at max level, 2 when no item in
		/// ary1_ has stock, and 0 otherwise. The max-level case wins over the no-item case. One
		/// line is picked at random from the set and filled with the level cap. The other two texts
		/// are always the first entry of their sets.
		/// </summary>
		private void UpdateResearcherLevelUpTexts()
		{
			// アイテム未所持判定
			bool noItem = true;
			// The foreach casts each element of ary1_ to ItemData, so ary1_ must hold items here.
			foreach (ItemData item in ary1_)
			{
				if (item.GetStock() > 0)
				{
					noItem = false;
					break;
				}
			}

			int type;
			// 解研究員が最高レベルの場合
			if (researcher_.IsLevelMax())
			{
				type = 1;
			}
			else if (noItem)
			{
				type = 2;
			}
			else 
			{
				type = 0;
			}

			string[] s0 = RESEARCHER_LEVEL_UP_TEXTS[0][type];
			string t0 = s0[Lib.Random(s0.Length)];
			t0 = LT(t0, researcher_.GetLevelMax());
			string t1 = RESEARCHER_LEVEL_UP_TEXTS[1][0][0];
			string t2 = RESEARCHER_LEVEL_UP_TEXTS[2][0][0];

			textAry_ = new string[]{t0, t1, t2};
		}

		private void DrawSideCharas(Graphics g, int x, int y, int padding, int sebId, int frame, int imgId)
		{
			// The two characters stand padding/2 to the left and right of x, using sprites sebId+1
			// and sebId+2.
			apdat_.DrawChara(g, x - padding / 2, y, sebId + 1, frame, imgId, 100);
			apdat_.DrawChara(g, x + padding / 2, y, sebId + 2, frame, imgId, 100);
		}

		/// <summary>
		/// Builds a variable-width button from sprite 17. Frame 0 is drawn at x, frame 1 is
		/// stretched to w-4 by 24 from x+2, and frame 2 is drawn at x+w-2. For example, w = 100
		/// gives a 96 px middle piece and the right piece at x+98.
		/// </summary>
		private static void DrawButtonBase(Graphics g, int x, int y, int w)
		{
			AppData app = AppData.GetInstance();
			app.resCom_.DrawSeb(g, x, y, 17);
			app.DrawSebScale(g, x + 2, y, app.resCom_.seb[17], 1, w - 4, 24);
			app.resCom_.DrawSeb(g, x + 2 + w - 4, y, 17, 2);
		}

		/// <summary>
		/// strW is measured before the first &lt;...&gt; tag is removed. The tag is drawn alone at
		/// the left edge of that width, and the rest is drawn bold, anchored at the right edge. A
		/// touch area of w by 24 is added only for a nonzero touchId.
		/// </summary>
		public static void DrawButton(Graphics g, string str, int x, int y, int w, int touchId = 0, int touchValue = 0, TouchOption touchOption = null)
		{
			// 画像から描画
			DrawButtonBase(g, x, y, w);
			
			g.SetColor(50, 50, 50);
			int strW = Lib.StringWidth(g, str);
			Match match = Regex.Match(str, "<[^>]*>");
			if (match.Success)
			{
				string special = match.Value;
				str = str.Replace(special, "");
				g.DrawString(special,  x + w / 2  - strW / 2, y + 12, 17); 
			}
			g.DrawStringBold(str,  x + w / 2  + strW / 2, y + 12, Lib.GetColorOfRGB(215, 215, 215), 36); 

			// タッチ領域を生成
			if (touchId != 0)
			{
				GameView.AddTouch(g, touchId, x, y, w, 24, touchValue, touchOption);
			}
		}

		private void DrawButton2(Graphics g, string str, int x, int y, int seb, int color, int touchId = 0, int touchValue = 0, TouchOption touchOption = null)
		{
			// Entries 4 and 5 of the sprite rectangle give the button size, and the text is laid
			// out inside it with 4 px removed at the top and bottom.
			int[] rect = apdat_.resCom_.seb[seb].GetSprite(0, 0);
			int w = rect[4];
			int h = rect[5];
			apdat_.resCom_.DrawSeb(g, x, y, seb);

			g.SetColor(50, 50, 50);
			TextLayout.Draw(g, str, x, y + 4, w, h - 8, color, Graphics.HCENTER, 34);
			if (touchId != 0)
			{
				GameView.AddTouch(g, touchId, x, y, w, 24, touchValue, touchOption);
			}
		}

		private void DrawButtonWithChara(Graphics g, string str, int x, int y, int w, Character chara, int touchId = 0, int touchValue = 0, TouchOption touchOption = null)
		{
			DrawButton(g, str, x, y, w, touchId, touchValue, touchOption);

			// The portrait is clipped to a 14x15 window just left of the centred label, so only
			// part of the figure shows.
			int strW = g.GetFont().StringWidth(str);
			int _x = x + (w - strW) / 2 - 10;
			g.ClipRect(_x - 8 , y + 5, 14, 15, true);
			apdat_.DrawHuman(g, _x, y + 30, 1, 0, chara, 100);
			g.PopClip();
		}

		/// <summary>
		/// Builds a fixed 94 px version of DrawButtonBase's three-piece frame, with the coin icon
		/// and count at the left and the label from x+24.
		/// </summary>
		private void DrawCoinButton(Graphics g, string str, int coinNum, int x, int y, int touchId = 0, int touchValue = 0)
		{
			// 画像から描画
			apdat_.resCom_.DrawSeb(g, x, y, 17);
			apdat_.DrawSebScale(g, x + 2, y, apdat_.resCom_.seb[17], 1, 94 - 4, 24);
			apdat_.resCom_.DrawSeb(g, x + 2 + 94-4, y, 17, 2);

			apdat_.resCom_.DrawSeb(g, x + 5, y + 4, 102);
			apdat_.DrawNumImage(g, coinNum, 58, x + 17, y + 12, 1, false, 100);
			g.SetColor(50, 50, 50);
			g.DrawStringBold(str, x + 24, y + 12, Lib.GetColorOfRGB(215, 215, 215), 34); 

			// タッチ領域を生成
			if (touchId != 0)
			{
				GameView.AddTouch(g, touchId, x, y, 94, 24, touchValue);
			}
		}

		private void DrawCancelButton(Graphics g, int x, int y, int key = 22)
		{
			apdat_.resCom_.DrawSeb(g, x, y, 104);
			// The touch value is 1<<16|key, with key 22 by default. A 20 px margin on each side
			// enlarges the hit area around the 22x22 icon.
			GameView.AddTouch(g, 5, x, y, 22, 22, 1 << 16 | key, TouchOption.Create().Margin(20,20,20,20));
		}

		private void DrawInvestButton(Graphics g, string str, int x, int y, bool focus, int touchId = 0, int touchValue = 0)
		{
			// When focus is set, the sprite is drawn at half alpha and the text in grey.
			if (focus)
			{
				g.SetRenderMode(0, 128);
			}
			apdat_.resCom_.DrawSeb(g, x, y, 85);
			if (focus)
			{
				g.SetRenderMode();
			}

			if (focus)
			{
				g.SetColor(189, 189, 189);
			}
			else 
			{
				g.SetColor(AppData.ColorBlack);
			}
			g.DrawString(str, x + 13, y + 15, 34); 
			
			if (touchId != 0)
			{
				GameView.AddTouch(g, touchId, x, y, 96, 30, touchValue, TouchOption.Create().Margin(10,10,10,10));
			}
		}

		/// <summary>
		/// The size scales as a percentage: scale 150 on a 20x10 sprite gives 30x15. Frame 0 is
		/// used when flag 8192 is set; otherwise frame 2 is passed through ClampMax with the last
		/// frame index. Type 7 always forces frame 2.
		/// </summary>
		private void DrawScaledChipModel(Graphics g, ChipModel model, int x, int y, int scale)
		{
			if (model == null)
			{
				return;
			}
			Seb seb = apdat_.resChip_.seb[model.seb_];
			int[] rect = seb.GetSprite(0, 0);

			int w = rect[4] * scale / 100;
			int h = rect[5] * scale / 100;

			int f = 0;
			if (!model.Check(8192))
			{
				f = AppData.ClampMax(2, seb.GetMaxFrame() - 1);
			}
			if (model.type_ == 7)
			{
				f = 2;
			}
			apdat_.DrawSebScale(g, x, y, seb, f, w, h);
		}

		private void DrawAttributeIcon(Graphics g, int attribute, int x, int y)
		{
			// Attribute n uses frame n-1, and an attribute of 0 or below draws nothing.
			int frame = attribute - 1;
			if (frame < 0)
			{
				return;
			}
			apdat_.resCom_.DrawSeb(g, x, y, 115, frame);
		}

		/// <summary>
		/// icon_ indexes a sheet of 32x32 cells, 10 per row. For example, icon_ 23 gives column 3,
		/// row 2, and a source of (96,64). The icon is darkened when out of stock (by default) or,
		/// if asked, when its price fails CheckPoint. deleteNew_ is set on every call, whatever
		/// newMark is.
		/// </summary>
		private void DrawItemIcon(Graphics g, ItemData item, int x, int y, bool drawsStock = false, bool darkNoStock = true, bool darkNoMoney = false, bool newMark = true)
		{
			g.DrawImage(apdat_.resCom_.img[45], x, y, item.icon_ % 10 * 32, item.icon_ / 10 * 32, 32, 32);
			if (drawsStock)
			{
				apdat_.DrawNumImage(g, "×" + item.GetStock(), 102, x+24, y + 24, 4, false, 100);
			}

			if ((darkNoStock && item.GetStock() == 0) || (darkNoMoney && !apdat_.CheckPoint(item.GetPrice())))
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, 32, 32);
			}

			if (newMark && item.new_)
			{
				apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 48);
			}

			item.deleteNew_ = true;
		}
		
		/// <summary>
		/// Orientation 0 lays elements out in rows of w columns and adds scroll to y. Otherwise it
		/// lays them out in columns of h rows and adds scroll to x. sumColW is the width of w
		/// columns minus the trailing gap plus the right margin.
		/// </summary>
		private void DrawScrollList(Graphics g, int x, int y)
		{
			// スクロールリストの描画
			int px = x;
			int py = y;
			int altW = scrollList_.elementWidth;
			int altH = scrollList_.elementHeight;
			int colW = altW + scrollList_.GetColumnSpace();
			int rowH = scrollList_.GetElementHeight();
			int w = scrollList_.GetWidth();
			int h = scrollList_.GetHeight();
			int sumColW = (colW) * w - scrollList_.GetColumnSpace() + scrollList_.GetMargin()[1];
			int maxAreaH = scrollList_.GetAreaHeight();
			
			int orientation = scrollList_.Orientation;

			if (orientation == 0)
			{
				scrollList_.DrawScrollBar(g, px + sumColW + scrollList_.scrollBarOffset, py);
			}
			else 
			{
				scrollList_.DrawScrollBar(g, px, py + maxAreaH + scrollList_.scrollBarOffset);
			}

			scrollList_.AddAreaTouch(g, px, py, sumColW);
			scrollList_.ClipRect(g, px, py, sumColW);
			int scroll = scrollList_.GetScroll();
			
			for (int i = 0; i < scrollList_.elementsNum; i++)
			{
				int _x, _y;
				if (orientation == 0)
				{
					// For example, w = 3 and i = 7 give column 1, row 2.
					_x = px + (i % w) * colW;
					_y = py + (i / w) * rowH + scroll;
					// Elements wholly outside the visible area are skipped, so they get neither
					// rendering nor touch areas.
					if (_y > (py + maxAreaH) || _y + altH < py)
					{
						continue;
					}
				}
				else {
					_x = px + (i / h) * colW + scroll;
					_y = py + (i % h) * rowH;
					if (_x > (px + sumColW) || _x + altW < px)
					{
						continue;
					}
				}

				ScrollListElementRender.Invoke(g, i, _x, _y);

				// スクロール領域内でタッチを受け取るように
				if (orientation == 0)
				{
					// The element touch is registered with the area bounds as well as the
					// element's own rectangle.
					scrollList_.AddElementTouch(g, _x, _y, altW, altH, py, maxAreaH, i, scrollList_.GetTouchOptionFlag());
				}
				else {
					scrollList_.AddElementTouchHorizontal(g, _x, _y, altW, altH, px, sumColW, i, scrollList_.GetTouchOptionFlag());
				}
			}
			// This pops the clip pushed by scrollList_.ClipRect above, so the scroll bar stays
			// outside it and later drawing is unclipped.
			scrollList_.PopClip(g);
		}
	}
}
