/*
 * Runs four sub form screens: the facility info, which has a stats page and a page listing how
 * nearby facilities match, the customer info, the customer list and the map select. Each screen
 * has an Init that builds the tables and lists, an Update that handles keys and soft labels, and a
 * Draw that renders from that state. They share page_, select_, scrollList_, mode_ and the
 * counters. Child dialogs follow one pattern: the form stores the dialog in dialog_ and pushes it,
 * and the next Update takes it back, clears dialog_ and acts on the result_ the dialog left, so
 * each result is handled once.
 */
using kairo;
using kairo.unity;
using kairo.unity.form;
using System;
using System.Linq;
using UnityEngine;
using game;
using data;
using main;
using surface;
using ext.util;
using BitUtil = kairo.unity.util.BitUtil;
using Graphics = kairo.unity.ui.Graphics;
using kairo.unity.ui;
using kairo.unity.surface;

namespace form {
    /// <summary>
    /// フォーム画面型
    /// 各種サブフォーム
    /// </summary>
    public partial class SubForm : MyFormBase, java.lang.JRunnable {

		//施設の情報
		private void DrawBuildInfo(Graphics g)
		{
			// The model's Check(16) flag splits buildings from other chips; buildings get the page
			// counter, a 100-wide image box, the stats panel, the equipment grid and the page
			// arrows.
			bool isBuild = chipModel_.Check(16);
			string title = LT("设施的情报");
			if(isBuild)
			{
				title += " " + (page_ + 1) + " / " + pagesNum_;
			}
			DrawWindow(g, title, 1);
			if(page_ == 0)
			{
				int x = 4, y = 29;
				int w = isBuild ? 100 : 228;
				int h = 85;
				Lib.FillGradationRect2(g, x, y, w, h, Lib.GetColorOfRGB( 169, 169, 157 ), Lib.GetColorOfRGB( 247, 246, 233 ), Lib.GetColorOfRGB( 219, 219, 203 ));
				g.PushClip( x + 1, y + 1, w - 2, h - 2 );

				int viewSize = 100;
				int chipDy = 0;
				
				// Scale by footprint: 1x1 stays at 100 and is lifted 5 pixels, a side of 2 stays
				// at 100, and anything else is halved. For a 1x1 building the chip lands at x
				// 4+50-30 = 24, y 114-29-8 = 77.
				if(chipModel_.sizeWidth_ == 1 && chipModel_.sizeHeight_ == 1)
				{
					viewSize = 100;
					chipDy = 5;
				}
				else if(chipModel_.sizeWidth_ == 2 || chipModel_.sizeHeight_ == 2)
				{
					viewSize = 100;
				}
				else
				{
					viewSize = 50;
				}

				DrawScaledChipModel(g, chipModel_, x + w / 2 - 30 * viewSize / 100, (y + h) - 29 * viewSize / 100 - (3 + chipDy), viewSize);
				g.PopClip();
				if(isBuild)
				{
					DrawAttributeIcon(g, chipModel_.attribute_, x + 2, y + 2);
					if(building_ != null && building_.GetAttributeValue() > 0)
					{
						// The attribute number is only drawn when the building's value is above
						// zero.
						apdat_.DrawNumImage(g, building_.GetAttributeValue(), 52, x + 20, y + 5, 1, false, 100);
					}

					if(building_ != null && building_.trader_ != null)
					{
						DrawRankStars(g, x + 64, y + 4, building_.trader_.rank_, 3, 0);
					}

					// The charge bubble blinks 40 frames on and 40 off, and bobs 1 pixel every 10
					// frames through dy2.
					if(building_ != null && building_.model_.rewardType_ == 1 && building_.GetCharge() > 0 && loopCounter_ / 40 % 2 == 0)
					{
	                    int dy2 = loopCounter_ / 10 % 2;
					    apdat_.resCom_.DrawSeb(g, x + 50, y + 38 + dy2, 113);
						g.PushFont(Graphics.SIZE_SMALL);
						g.SetColor(64, 64, 64);
						g.DrawString(LT("使用<0>円～", Comma(building_.GetCharge())), x + 50 - 30, y + 38 - 17 + dy2);
						g.PopFont();
					}

					// LT fills <0> and <1> from the tab-separated level and max level.
					string lv = LT("Lv<0>/<1>", chipModel_.level_ + "\t" + chipModel_.levelMax_);
					
					g.SetColor(255, 255, 255);
					g.DrawStringBold(lv, x + w/2, y + 70, Lib.GetColorOfRGB(67, 68, 67), Graphics.HCENTER);
					
					x = 105;
					y = 29;
					Lib.FillBox(g, x, y, 120, 85, new int[]{Lib.GetColorOfRGB(210, 211, 211), Lib.GetColorOfRGB(86, 86, 86)});
					Lib.FillBox(g, x + 2, y + 63, 116, 20, Color(64, 64, 64, 255));
					g.SetColor(main.AppData.DEF_COLOR_WHITE);
					g.PushFont(Graphics.SIZE_SMALL);
					if(mapchip_ != null)
					{
  						MapData data = apdat_.mapList_[map_.dataId_];
					    g.DrawString(MakeFloorStr(apdat_.map_, mapchip_.floor_, "B", "F"), x + 6, y + 8);
					}
					g.DrawString(chipModel_.name_, x + 30, y + 8);
					if(building_ != null)
					{
					   	g.DrawString(LT("#<0>", building_.GetBuildNo()), x + 116, y + 8, Graphics.TOP | Graphics.RIGHT);
				   	}
					if(building_ != null)
					{
						// Four rows: quality, stock over its maximum, monthly rent and full
						// capacity, all read from the placed building.
						string[][] ary = new string[][]{
							new string[]{"品质", ""+building_.GetQuality()},
							new string[]{"库存", building_.GetStock() + "/" + building_.GetStockMax()},
							new string[]{"租金/月", LT("<0>万", Comma(building_.GetRent()))},
							new string[]{"满员", Comma(building_.GetRewardMax())},
						};
						g.SetColor(131, 255, 83);
						for(int n = 0;n < ary.Length;n++)
						{
							int dx = x + 5;
							int dy = y + 22 + n * 14;
							string a = ary[n][0];
							string b = ary[n][1];

							// Row 3 moves 5 pixels down, gets the reward type icon and has its
							// label shifted 17 pixels to make room.
							if(n==3)
							{
								dy += 5;
							    apdat_.resGame_.DrawSeb(g, dx-1, dy-4, 36, chipModel_.rewardType_);
								g.DrawString(a, dx + 17, dy - 1);
							}
							else
							{
								g.DrawString(a, dx, dy);
							}
							
							// The numbers are right-aligned at dx+111, and the width ux that
							// DrawNumImage returns puts sprite 34 just left of the rent figure.
							int ux = apdat_.DrawNumImage(g, b, 26, dx + 111, dy, 4, false, 100);
							if(n==2)
							{
							    apdat_.resCom_.DrawSebAnchor(g, dx+111-ux-3, dy-1, 34, Graphics.RIGHT);
							}
						}
					}
					else
					{
						// With no placed building, the same rows come from the chip model, and
						// stock shows only the maximum.
						string[][] ary = new string[][]{
							new string[]{"品质", ""+chipModel_.GetQuality()},
							new string[]{"库存", ""+chipModel_.GetStockMax()},
							new string[]{"租金/月", LT("<0>万", Comma(chipModel_.GetRent()))},
							new string[]{"满员", Comma(chipModel_.rewardMax_)},
						};
						g.SetColor(131, 255, 83);
						for(int n = 0;n < ary.Length;n++)
						{
							int dx = x + 5;
							int dy = y + 22 + n * 14;
							string a = ary[n][0];
							string b = ary[n][1];
							if(n==3)
							{
								dy += 5;
							    apdat_.resGame_.DrawSeb(g, dx-1, dy-4, 36, chipModel_.rewardType_);
								g.DrawString(a, dx + 17, dy - 1);
							}
							else
							{
								g.DrawString(a, dx, dy);
							}
							int ux = apdat_.DrawNumImage(g, b, 26, dx + 111, dy, 4, false, 100);
							if(n==2)
							{
							    apdat_.resCom_.DrawSebAnchor(g, dx+111-ux-3, dy-1, 34, Graphics.RIGHT);
							}
						}
					}
					g.PopFont();
				}

				x = 4;
				y = 115;
				int bw = isBuild ? 221 : 228;
				Lib.FillBox(g, x, y, bw, 107, new int[]{Lib.GetColorOfRGB( 249, 249, 249 ), Lib.GetColorOfRGB( 221, 221, 221 )});
				g.PushFont(Graphics.SIZE_SMALL);
				if(isBuild)
				{
					// Ten slots form a 5x2 grid, 32 wide and 33 apart vertically; for example i =
					// 7 sits in column 2, row 1, at x+66, y+37.
					for(int i = 0;i < 10;i++)
					{
						int dx = x + 2 + (i % 5) * 32;
						int dy = ( y + 4 ) + ( i / 5 ) * 33;
						// itemId stays -1 unless a building exists, so the else branch below can
						// dereference building_ without a null check.
						int itemId = -1;
						if(building_ != null)
						{
							itemId = building_.equipmentSlots_[i];
						}
						if(itemId == -1)
						{
						    Lib.FillBox(g, dx, dy, 32, 32, Lib.GetColorOfRGB(108, 108, 108));
							// The slot cap comes from the model unless a building is placed, in
							// which case the building's own cap wins.
							int equipmentMax = chipModel_.GetEquipmentMax();
							if(building_ != null)
							{
								equipmentMax = building_.GetEquipmentMax();
							}
							// Empty slots under the cap get a frame, a label and a touch area
							// carrying 131072 | i, the slot index; empty slots past the cap are
							// grey and not touchable.
							if(i < equipmentMax)
						    {
								g.SetColor(60, 134, 76);
								
								g.DrawRect2(dx, dy, 32, 32);
								g.SetColor(0xd1, 0xf7, 0xf2);
								g.DrawString("空缺", dx + 16, dy + 16, Graphics.VCENTER | Graphics.HCENTER);
						        GameView.AddTouch(g, 11, dx, dy, 32, 32, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
						  	}
						}
						else
						{
							DrawItemIcon(g, apdat_.itemData_[itemId], dx, dy, false, false, false, false);
							// A filled slot beyond the building's current cap is dimmed and marked
							// as lacking.
							if(i >= building_.GetEquipmentMax())
							{
								Lib.FillAlpha(g, Lib.BLACK, dx, dy, 32, 32);
								Lib.FillBox(g, dx, dy + 10, 32, 11, Lib.GetColorOfRGB(156, 169, 175));
								g.SetColor(main.AppData.DEF_COLOR_BLACK);
								g.DrawString("粹不足", dx + 16, dy + 10 + 5, Graphics.VCENTER | Graphics.HCENTER);
							}
							// The cursor is drawn only on the selected slot while an item is
							// chosen.
							if(i == select_ && item_ != null)
							{
								DrawCursorRect( g, dx, dy, 32, 32 );
							}
							GameView.AddTouch(g, 11, dx, dy, 32, 32, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
						}
					}
					g.PopFont();

					Lib.FillBox(g, x + 163, y + 4, 57, 65, new int[]{Lib.GetColorOfRGB( 241, 254, 252 ), Lib.GetColorOfRGB( 171, 227, 245 )});
					g.PushFont(Graphics.SIZE_SMALL);
					g.SetColor(0, 0, 0);
					g.DrawStringBold("设备", x + 163 + 28, y + 4+3, main.AppData.DEF_COLOR_WHITE, Graphics.TOP | Graphics.HCENTER);

					// Each ary2_ entry is a name and value pair; names are left-aligned and values
					// right-aligned 51 pixels further, in rows 12 pixels apart.
					for(int i = 0;i < ary2_.Size();i++)
					{
						int dx = x + 163+ 3;
						int dy = y + 4 + 16 + i * 12;
						
						string[] ary = (string[])ary2_.ElementAt(i);
						g.SetColor(80, 86, 253);
						g.DrawString(ary[0], dx, dy);
						g.SetColor(46, 46, 46);
						g.DrawString(ary[1], dx + 51, dy, Graphics.RIGHT);
					}

					Lib.FillBox(g, x + 1, y + 70, 219, 33, new int[]{main.AppData.DEF_COLOR_WHITE, Lib.GetColorOfRGB(0xBB, 0xE5, 0xD7)});

					// The level-up hint appears only when the model can level and names a
					// character whose use triggers it.
					if(chipModel_.levelMax_ > 1 && chipModel_.levelTermChara_ != -1)
					{
						if(chipModel_.level_ >= chipModel_.levelMax_)
						{
							g.SetColor(45, 45, 45);
							g.DrawString("等级最大。", x + 109, y + 70 + 12, Graphics.HCENTER);
						}
						else
						{
	    					Character chara = apdat_.characters_[chipModel_.levelTermChara_];
							apdat_.DrawHuman(g, x + 1 + 16, y + 70 + 31, 1, loopCounter_, chara, 100, -1);
	    					
	    					g.SetColor(45, 45, 45);
							Lib.DrawString2(g, LT("<0> <co=ff1e1e><1>回</co>利用LV提升", chara.name_ + "\t" + Comma(chipModel_.remainingUseCountToLevelUp_)), x + 1 + 26, y + 70 + 1, 188, 31, Graphics.VCENTER | Graphics.HCENTER);
	    				}
	    			}
				}
				else
				{
					int dx = x + 2, dy = y + 3;
   					Lib.FillBox(g, dx, dy, 224, 101, Color(0x6c, 0x6c, 0x6c, 255));
				
					g.SetColor(main.AppData.ColorWhite);
					if(mapchip_ != null)
					{
  						MapData data = apdat_.mapList_[map_.dataId_];
					    g.DrawString(MakeFloorStr(apdat_.map_, mapchip_.floor_, "B", "F"), dx + 55, dy + 18);
					}
					g.DrawString(chipModel_.name_, dx + 78, dy + 18);
					if(building_ != null)
					{
			        	g.DrawString(LT("#<0>", building_.GetBuildNo()), dx + 154, dy + 18);
					}
					g.DrawString("等级最大", dx + 112, dy + 55, 2);
				}
				g.PopFont();

				// The item detail box covers the lower panel, at y 115+70 = 185.
				if(item_ != null)
				{
					DrawItemParamBox(g, item_, x, y + 70);
				}
			}
			else if(page_ == 1)
			{
				//周辺施設の相性
				g.SetColor(50, 50, 50);
				g.DrawString("周边设备的相性", winW_ / 2, 32, Graphics.TOP | Graphics.HCENTER);
				
				int x = 4, y = 48;
				Lib.FillBox(g, x, y, 221, 174, new int[]{Lib.GetColorOfRGB( 0xff, 0xff, 0xff ), Lib.GetColorOfRGB( 0xdd, 0xdd, 0xdd )});
				DrawScrollList(g, x + 13, y + 8);
			}
			
			{
				int sx = winW_/2;
				int y = 224;
				g.SetColor(45, 45, 45);
				
				g.DrawString(chipModel_.explain_, sx, y, Graphics.HCENTER);
				
				if(isBuild)
				{
					GameView.AddTouch(g, 13, 226, 29, 6, 195, 917504, TouchOption.Create(new int[]{pagesNum_, 1, 917504}).Flag(2));
				
					// The arrow sprites sit above and below the window, animated by loopCounter_,
					// with touch areas 65553 at the top and 65555 at the bottom.
					apdat_.resCom_.DrawSeb(g, winW_ / 2, -1, 49, loopCounter_, 0);
					apdat_.resCom_.DrawSeb(g, winW_ / 2, winH_ + 1, 49, loopCounter_, 1);
				
					GameView.AddTouch(g, 6, winW_ / 2 - 14, -11, 28, 11, 65553, TouchOption.Create(2).Margin(120, 120, 120, 10));
					GameView.AddTouch(g, 6, winW_ / 2 - 14, winH_ + 1, 28, 11, 65555, TouchOption.Create(2).Margin(120, 120, 10, 120));
				}
			}
		}
		
		//--------------------------------------------------------------------------
		//顧客情報

		public static SubForm CreateCustomerInfo(Character chara, int mode)
		{
			// The object initializer sets chara_ and mode_ after the constructor; mode_ 1 adds the
			// change button and lets the 33554432 key pop with 0.
			return new SubForm(TYPE_CUSTOMER_INFO){ chara_ = chara, mode_ = mode };
		}

		private void InitCustomerInfo()
		{
			// Six label and value pairs, drawn two per row by DrawCustomerInfo.
			textTable_ = new string[][]{
				new string[]{"偏好", AppData.AttributeStrs[chara_.attribute_]},
				new string[]{"所持金", MyFormBase.YEN(chara_.GetMoney())},
				new string[]{"EXP", chara_.exp_ + "/" + chara_.GetLevelExp()},
				new string[]{"体力", ""+chara_.GetHp()},
				new string[]{"财产", LT("<0>万", Comma(chara_.GetProperty()))},
				new string[]{"满足基准", ""+chara_.GetSatisfactionToExp()},
			};

			CharaEventData ceData = apdat_.charaEventData_[chara_.charaEvent_];
			java.util.Vector<string[]> v = new java.util.Vector<string[]>();
			// Empty scripts are skipped; EVENT_LEVELS shares their index, and reached levels are
			// marked in the first column.
			for(int i = 0;i < ceData.script_.Length;i++)
			{
				if(ceData.script_[i].Length == 0)
				{
					continue;
				}
				int level = CharaEventData.EVENT_LEVELS[i];
				v.Add(new string[]{chara_.level_ >= level ? "达成" : "", LT("", level), ceData.GetEventText(i)});
			}
			textTable2_ = v.ToArray();

			// The list holds exactly one row per kept event.
			scrollList_ = new ext.util.ScrollList(1, 7, textTable2_.Length, textTable2_.Length, 9, 5, 131072, 27, true).SetElementSize(196, 9);
			ScrollListElementRender = DrawCustomerPlan;
		}
		
		private bool UpdateCustomerInfo()
		{	
			if(dialog_ != null)
			{
				SubForm dialog = dialog_;
				dialog_ = null;
				// Only result 0 from the level unlock dialog unlocks the character.
				if(dialog.dialogId_ == DLGID_CHARA_LEVEL_UNLOCK && dialog.result_ == 0)
				{
					UnlockCharaLevel(chara_.id_);
				}
			}

			scrollList_.Update(true);
			if(canvas_.CheckKeyPulse(33554432))
			{
				if(mode_ == 1)
				{
					return Pop(0);
				}
			}
			else if(canvas_.CheckKeyPulse(67108864))
			{
				dialog_ = MakeCharaLevelUnlockDialog(chara_.id_);
				return base.Push(dialog_);
			}

			// Soft label 3 closes the screen with result 1 in every mode.
			if(apdat_.IsPushSoftLabel(3))
			{
				return Pop(1);
			}
			
			return true;
		}
		
		private void DrawCustomerInfo(Graphics g)
		{
			DrawWindow(g, "客人情报", 1);

			// 顧客名・世代
			int x = 52, y = 31;
			g.SetColor(main.AppData.DEF_COLOR_BLACK);
			g.DrawString(chara_.name_, x, y, Graphics.HCENTER);

			x = 139;
			y = 31;
			apdat_.resCom_.DrawSeb(g, x, y, 58, chara_.generation_);
			string genStr =  Character.GENERATION_STRS[chara_.generation_];
			// Generation 3 shows its name bare; the others are wrapped in the generation format.
			if(chara_.generation_ != 3)
			{
				genStr = LT("第<0>世代", genStr);
			}
			g.DrawString(genStr, x + 24, y);
			
			// 属性・所持金・体力・EXP・財産
			g.PushFont(Graphics.SIZE_SMALL);
			x = 45; y = 47;
			int w = 181, h = 54;
			Lib.FillBox(g, x, y, w, h, new int[]{Lib.GetColorOfRGB( 255, 255, 255 ), Lib.GetColorOfRGB( 211, 211, 211 )});
			for(int i = 0;i < textTable_.Length;i++)
			{
				// Two columns 89 pixels apart and rows 14 apart; for example i = 3 lands at x2 =
				// 139, y2 = 70. Left-column values are centred at +50, right-column ones
				// right-aligned at +81.
				int x2 = x + 5 + (i % 2) * 89;
				int y2 = y + 9 + (i / 2) * 14;
				string[] m = textTable_[i];
				g.SetColor(0, 60, 255);
				g.DrawString(m[0], x2, y2);
				g.SetColor(main.AppData.DEF_COLOR_BLACK);
				g.DrawString(m[1], i % 2 == 0 ? x2 + 50 : x2 + 81, y2, i % 2 == 0 ? Graphics.HCENTER : Graphics.RIGHT);
				if(i == 0)
				{
					DrawAttributeIcon(g, chara_.attribute_, x2 + 23, y2 - 3);
				}
				else if(i == 1)
				{
					apdat_.resCom_.DrawSeb(g, x2 - 14, y2 - 1, 122, 0);
				}
				else if(i == 3)
				{
					apdat_.resCom_.DrawSeb(g, x2 - 15, y2 - 1, 122, 1);
				}
				else if(i == 5)
				{
					apdat_.resCom_.DrawSeb(g, x2 - 14, y2 - 1, 50, 0, 0);
				}
			}
			
			// 顧客パラメータボックス
			x = 6;
			y = 47;
			DrawCustomerBox(g, x, y, chara_, 0);
			
			// プラン情報
			x = 6;
			y = 102;
			w = 220;
			h = 120;
			Lib.FillBox(g, x, y, w, h, new int[]{Lib.GetColorOfRGB( 171, 171, 171 ), Lib.GetColorOfRGB( 255, 255, 255 )});
			int tx = x + 2, ty = y + 2;
			Lib.FillBox(g, tx, ty, 216, 16, new int[]{Lib.GetColorOfRGB( 131, 165, 185 ), Lib.GetColorOfRGB( 191, 231, 255 )});
			g.SetColor(main.AppData.DEF_COLOR_BLACK);
			g.DrawString(LT("<0>的预定", chara_.name_), tx + 108, ty + 8, Graphics.VCENTER | Graphics.HCENTER);
			int lx = x + 12, ly = y + 21;
			DrawScrollList(g, lx, ly);
			
			// 解説
			x = winW_ / 2; y = 230;
			g.SetColor(main.AppData.DEF_COLOR_BLACK);
			g.DrawString2(chara_.text_, x, y, Graphics.HCENTER);
			
			g.PopFont();
			
			bool isPayment = mode_ == 1;
			bool isLevelLocked = chara_.IsLevelLocked();
			if(isPayment)
			{
				// With both buttons shown, change sits at 123 and unlock at 10; a single button is
				// centred at 67.
				int bx = isLevelLocked ? 123 : 67, by = 241;
				DrawButton(g, "get变更", bx, by, 103, 5, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
			}
			if(isLevelLocked)
			{
				int bx = isPayment ? 10 : 67, by = 241;
				DrawButton(g, "等级上限提升", bx, by, 103, 5, 65562, TouchOption.Create().Margin(10, 10, 10, 10));
			}
		}
		
		//--------------------------------------------------------------------------
		//顧客一覧

		public static SubForm CreateCustomerList(int mode)
		{
			return new SubForm(TYPE_CUSTOMER_LIST){ mode_ = mode };
		}

		private void InitCustomerList()
		{
			// One page per generation 0 to 3; page i lists characters with state_ 1, type_ 1 and
			// that generation.
			pagesNum_ = 4;
			
			aryList_ = new java.util.Vector[pagesNum_];
			for(int i = 0;i < aryList_.Length;i++)
			{
				aryList_[i] = new java.util.Vector();
				foreach(Character c in apdat_.characters_)
				{
					if(c.state_ == 1 && c.type_ == 1 && c.generation_ == i)
					{
						aryList_[i].Add(c);
					}
				}
			}

			// value1_ counts the same characters across all generations.
			value1_ = 0;
			foreach(Character c in apdat_.characters_)
			{
				if(c.type_ == 1 && c.state_ == 1)
				{
					value1_ ++;
				}
			}

			Map map = apdat_.maps_[0];//town
			// 時間ごとの延べ顧客数はではなく、現在いる顧客数を数える
			value2_ = map.TotalCustomers();
			// The list is sized for whatever page page_ holds at init.
			int n = aryList_[page_].Size();
			scrollList_ = new ext.util.ScrollList(2, 3, n, n, 56, 0, 131072, 0, true).SetElementSize(109, 56).SetScrollBarOffset(2);
			ScrollListElementRender = DrawCustomerListBoxRender;

			if(mode_ == 0)
			{
				apdat_.ExecEvent(70, null, string.Empty, -1);
			}
			else if(mode_ == 1)
			{
				apdat_.ExecEvent(65, null, string.Empty, -1);
			}
		}
		
		private bool UpdateCustomerList()
		{
			if(dialog_ != null)
			{
				SubForm dialog = dialog_;
				dialog_ = null;
				if(dialog.dialogId_ == DLGID_CHARA_LEVEL_UNLOCK && dialog.result_ == 0)
				{
					Character chara = (Character)aryList_[page_].ElementAt(select_);
					UnlockCharaLevel(chara.id_);
				}
			}

			// frame_ wraps back to 0 before reaching int.MaxValue instead of overflowing.
			frame_ = ( frame_ + 1 ) % int.MaxValue;
			apdat_.resCom_.seb[65].Frame();
			int rs = scrollList_.Update(true);
			bool pageUpdate = false;
			// Page flags from the scroll list wrap around: page 3 forward goes to 0, and page 0
			// back gives (0-1+4)%4 = 3.
			if(BitUtil.Check(rs, 0x00040000))
			{
				page_ = (page_ + 1) % pagesNum_;
				pageUpdate = true;
			}
			else if(BitUtil.Check(rs, 0x00010000))
			{
				page_ = (page_ - 1 + pagesNum_) % pagesNum_;
				pageUpdate = true;
			}
			
			if(pageUpdate)
			{
				// After a page turn the list is resized to the new page and scrolled back to the
				// top.
				scrollList_.SetElementsNum(aryList_[page_].Size());
				scrollList_.SetElementsMaxNum(aryList_[page_].Size());
				scrollList_.ResetScroll();
			}
			if(canvas_.CheckKeyPulse(1048576))
			{
				// On an empty page the select key does nothing.
				if(aryList_[page_].IsEmpty())
				{
					return true;
				}
				Character chara = (Character)aryList_[page_].ElementAt(select_);
				if(mode_ == 0)
				{
					// Mode 0 clears the new mark and opens the info; mode 1 refuses customers that
					// are already targets, otherwise returns the id; mode 2 levels up.
					chara.new_ = false;
					return base.Push(CreateCustomerInfo(chara, 0));
				}
				else if(mode_ == 1)
				{
					if(apdat_.IsTargetCustomer(chara.id_))
					{
						return true;
					}
					return Pop(chara.id_);
				}
				else if(mode_ == 2)
				{
					if(chara.IsMaxLevel())
					{
						return Push("已达到最大等级");
					}
				    if(chara.IsLevelLocked())
				    {
						dialog_ = MakeCharaLevelUnlockDialog(chara.id_);
						return base.Push(dialog_);
				    }

				    // The level-up message box is pushed and this form pops with the id in the
				    // same call.
				    chara.LevelUp(false, false);
					base.Push(CreateMessageBox(LT("客人升级了\n<0>升级为Lv<1>了！", chara.name_ + "\t" + chara.level_)));
					return Pop(chara.id_);
				}
			}
			else if(canvas_.CheckKeyPulse(33554432))
			{
				// This key opens the unlock dialog for the selected customer without first
				// checking whether its level is locked.
				if(aryList_[page_].IsEmpty())
				{
					return true;
				}
			    Character chara = (Character)aryList_[page_].ElementAt(select_);
				dialog_ = MakeCharaLevelUnlockDialog(chara.id_);
				return base.Push(dialog_);
			}
			else if(apdat_.IsPushSoftLabel(3))
			{
				if(mode_ == 0)
				{
					// Mode 0 pops without touching result_; modes 1 and 2 return -1.
					return Pop();
				}
				else if(mode_ == 1)
				{
					return Pop(-1);
				}
				else if(mode_ == 2)
				{
					return Pop(-1);
				}
			}
			return true;
		}
		
		private void DrawCustomerList(Graphics g)
		{
			string name = LT("客人") + " " + (page_ + 1) + "/" + pagesNum_;
			DrawWindow(g, name, 0);
			
			int x = winW_ / 2, y = 32;
			apdat_.resCom_.DrawSeb(g, x - 66, y, 58, page_);
			g.SetColor(main.AppData.DEF_COLOR_BLACK);
			string genStr =  Character.GENERATION_STRS[page_];
			if(page_ != 3)
			{
				genStr = LT("第<0>世代", genStr);
			}
			g.DrawString(genStr, x, y, Graphics.HCENTER);
			
			// InitCustomerList sets pagesNum_ to 4, so the arrows are always drawn here.
			if(pagesNum_ > 1)
			{
				DrawArrowLR(g, y + 6, 148, 18, 16, 16, 18, 0);
			}
			
			if(aryList_[page_].IsEmpty())
			{
				DrawAssistFukidashi(g, "尚未发现…", 40, 113, 164, 24, 34, 0);
			}
			else
			{
				x = 6;
				y = 49;
				DrawScrollList(g, x, y);
			}
			
			g.SetColor(main.AppData.DEF_COLOR_BLACK);
			x = 47; y = 222;
			g.DrawString("发现", x, y);
			g.DrawString(LT("<0>名", value1_), x + 55, y, Graphics.RIGHT);
			x = 119;
			g.DrawString("滞在中", x, y);
			g.DrawString(LT("<0>名", value2_), x + 67, y, Graphics.RIGHT);
		}
		
		//--------------------------------------------------------------------------
		//途中から
		
		public static SubForm CreateMapSelect(bool save, bool firstGame)
		{
			// bool1_ and bool2_ are passed on unchanged to the map select menu.
			return new SubForm(TYPE_MAP_SELECT){ bool1_ = save, bool2_ = firstGame };
		}
		private void InitMapSelect()
		{
			pagesNum_ = apdat_.mapList_.Length;
			
			ary1_ = new java.util.Vector();
			foreach(MapData md in apdat_.mapList_)
			{
				// An empty station name is filled in from the map data's default.
				if(apdat_.GetStationName(md.id_).Equals(string.Empty))
				{
					apdat_.SetStationName(md.id_, md.stationName_);
				}
				int[] ints = apdat_.GetSysGame(md.id_).ints;
				// Stat 11 is seeded with the map's population when zero; for the loaded map with a
				// save, it is refreshed from save_.ints[18].
				if(ints[11] == 0)
				{
					ints[11] = md.population_;
				}
				else if(apdat_.save_ != null && md.id_ == apdat_.map_.GetMapData().id_)
				{
					ints[11] = apdat_.save_.ints[18];
				}
				// arg is -1 when the map has no save, otherwise stat 2 plus 1; one random text per
				// map is kept, so ary1_ parallels mapList_.
				int arg;
				if(!apdat_.SaveDataExists(md.id_))
				{
					arg = -1;
				}
				else
				{
					kairo.unity.util.Property sys = apdat_.GetSysGame(md.id_);
					arg = sys.ints[2] + 1;
				}
				java.util.Vector<MapTextData> texts = apdat_.MakeMapTextVector(md.mapTexts_, arg);
				ary1_.Add(Lib.RandomElement<MapTextData>(texts));
			}

			textLay_ = new TextLayout();
			textLay_.SetSize(220, 29);
			textLay_.SetFontSize(Graphics.SIZE_SMALL);
			textLay_.SetAnchor(Graphics.VCENTER | Graphics.HCENTER);
			textLay_.SetColor(AppData.ColorBlack);
			textLay_.SetLineSpace(3);
			textLay_.SetSpeed(1000);
			textLay_.SetText(((MapTextData)ary1_.FirstElement()).text_);
		}
		private bool UpdateMapSelect()
		{	
			if(dialog_ != null)
			{
				SubForm dialog = dialog_;
				dialog_ = null;
				// Result 1, the second choice of the same-map dialog, closes the map select.
				if(dialog.result_ == 1)
				{
					return Pop();
				}
			}
			
			apdat_.resCom_.seb[65].Frame();

			textLay_.Frame();
		
			int n = apdat_.mapList_.Length;
			// Three rows are visible, so scrollValue_ runs from 0 to n-3; for n = 5, scrollMax is
			// 3.
			int scrollMax = n - 3 + 1;
			if(canvas_.CheckKeyRepeat(262144))
			{
				// Down moves the selection and the scroll together. Past the last map both wrap to
				// 0; for n = 5, select 4 with scroll 2 becomes 5 and 3, which wraps to 0 and 0.
				// Otherwise the scroll is clamped at scrollMax-1.
				scrollValue_ ++;
				select_ ++;
				if(scrollValue_ >= scrollMax)
				{
					if(select_ >= n)
					{
						scrollValue_ = 0;
						select_ = 0;
					}
					else
					{
						scrollValue_ = scrollMax - 1;
					}
				}
	    	}
			else if(canvas_.CheckKeyRepeat(65536))
			{
				// Up mirrors the down branch: above the first map, the selection wraps to n-1 and
				// the scroll to scrollMax-1.
				scrollValue_ --;
				select_ --;
				if(scrollValue_ < 0)
				{
					if(select_ < 0)
					{
						scrollValue_ = scrollMax - 1;
						select_ = n - 1;
					}
					else
					{
						scrollValue_ = 0;
					}
				}
			}

			// The text restarts only when the selection changes, because oldSelect_ is refreshed
			// every frame.
			if(select_ != oldSelect_)
			{
				textLay_.SetText(((MapTextData)ary1_.ElementAt(select_)).text_);
				textLay_.Reset();
			}
			oldSelect_ = select_;

			if(canvas_.CheckKeyPulse(1048576))
			{
				MapData md = apdat_.mapList_[select_];
				game.Map map = apdat_.map_;
				// A closed map only fires event 17.
				if(!md.IsOpen())
				{
					apdat_.ExecEvent(17, null, string.Empty, -1);
					return true;
				}
				// Choosing the map already loaded asks for confirmation first, instead of opening
				// the menu.
				if(map != null && map.dataId_ == md.id_)
				{
					dialog_ = MakeDialog("确认在同一地图\n继续游戏嘛?", "否\t是", 0, "确认");
					return base.Push(dialog_);
				}
				int[] opts;
				// Menu options depend on the map: with a save, 2 (or 3 once restartCostBilling_ is
				// set) plus 1 and 4; with no save, 0 and 4 on a first game and 5 and 4 otherwise.
				if(apdat_.SaveDataExists(select_))
				{
					int billingOpt = 2;//ok
					if(md.restartCostBilling_ != -1)//購入後
					{
						billingOpt = 3;//ok＋追加課金案内
					}
					opts = new int[]{billingOpt, 1, 4};
				}
				else if(bool2_)
				{
					opts = new int[]{0, 4};
				}
				else
				{
					opts = new int[]{5, 4};
				}
				return base.Push(CreateMapSelectMenu(md.id_, opts, bool1_, bool2_));
	    	}
			else if(canvas_.CheckKeyPulse(33554432))
			{
				apdat_.ShowStationNameInputPanel(select_);
			}
			else if(apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}
    }
}
