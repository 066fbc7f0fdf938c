/*
 * Draws and updates event popups for new trains, rewards, recruits, item use and moves, along with
 * row renderers for the settings list, build tabs and shop boxes. Event draw methods get an (x, y)
 * origin from DrawEvent and read state advanced by their update methods in frame_, loopCounter_
 * and the value fields. Several update methods repeat their per-tick step four times while the key
 * checked with 1048576 is held, so animations run faster. The box renderers draw and register
 * touch areas from apdat_ models and item data without changing them.
 */
using data;
using ext.util;
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;
using system;
using system.billing.ui;
using System;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		private void DrawEventNewTrain(Graphics g, int x, int y)
		{
			resEvent_.DrawSeb(g, x + 115, y + 9, 4);
			apdat_.DrawCar(g, x + 9 + 49 + 72, y + 3 + 62 - 4 + 6, carModel_.seb_, 2, carModel_, 50);
			// array1_[1] == 0 selects the "新发现" label; any other value selects "追加!".
			string text = array1_[1] == 0 ? "新发现" : "追加!";
			// The speech bubble bobs one pixel every 10 ticks via loopCounter_ / 10 % 2.
			apdat_.DrawFukidashi(g, text, AppData.ColorBlack, x + 115 - 40, y + 9 + 5 - 13 + loopCounter_ / 10 % 2, 82, 21, 49, 34, true);
			apdat_.DrawChara(g, x + 35, y + 126, 41, loopCounter_, 34, 200);
			apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
		}

//----------------------------------------------------------------------

		private bool UpdateEventGet()
		{
			// Seb 47 advances once per update, however many steps the loop below runs.
			apdat_.resCom_.seb[47].Frame();
			int speed = 1;
			if (canvas_.CheckKeyState(1048576))
			{
				speed = 4;
			}
			for (int i = 0; i < speed; i++)
			{
				// frame_ counts up to 40 and is then held there. Only after that does a key pulse
				// grant the reward and close the screen.
				frame_++;
				if (frame_ <= 40)
				{
					continue;
				}
				frame_ = 40;
				if (!canvas_.CheckKeyPulse(1048576))
				{
					continue;
				}
				// array1_ holds the reward's type, model or item index, and amount. Types 0..5 add
				// money, coins, points, car stock, build stock or item stock. Any other type
				// grants nothing but still closes.
				int type = array1_[0];
				int index = array1_[1];
				int amount = array1_[2];
				if (type == 0)
				{
					apdat_.AddMoney(amount, isDisplayNow: false);
				}
				else if (type == 1)
				{
					apdat_.AddCoin(amount);
				}
				else if (type == 2)
				{
					apdat_.AddPoint(amount, false);
				}
				else if (type == 3)
				{
					CarModel carModel = apdat_.carModels_[index];
					carModel.AddStock(amount);
				}
				else if (type == 4)
				{
					ChipModel chipModel = apdat_.chipModels_[index];
					chipModel.AddBuildStock(amount);
				}
				else if (type == 5)
				{
					ItemData itemData = apdat_.itemData_[index];
					itemData.AddStock(amount);
				}
				// When save_ is set, the save form is pushed before Pop() is called, and the
				// method returns Pop()'s result.
				if (save_)
				{
					Push(new SubForm(TYPE_SAVE));
				}
				return Pop();
			}
			return true;
		}

		private void DrawEventGet(Graphics g, int x, int y)
		{
			int type = array1_[0];
			int value = array1_[1];
			resEvent_.DrawSeb(g, x + 115, y + 9, 4);
			DrawGetObj(g, type, value, x + 115, y + 9);
			apdat_.DrawChara(g, x + 35, y + 126, 41, loopCounter_, 34, 200);
			apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
			if (bool1_)
			{
				// When bool1_ is set, a white overlay fades from alpha 255 toward 0 as frame_
				// advances.
				int alpha = Graph.Easing(255, 0, 10, frame_, -100);
				Lib.FillAlpha(g, AppData.ColorWhite, x, y, EventBgWidth, EventBgHeight, alpha);
			}
		}

		private void DrawGetObj(Graphics g, int type, int value, int x, int y)
		{
			// Types 0..2 draw fixed icons, while types 3..5 look up a model or item by value.
			// Other types draw nothing.
			if (type == 0)
			{
				apdat_.resCom_.DrawSebAnchor(g, x, y + 35, 34, 34);
			}
			else if (type == 1)
			{
				apdat_.resCom_.DrawSebAnchor(g, x, y + 35, 55, 34);
			}
			else if (type == 2)
			{
				apdat_.resCom_.DrawSebAnchor(g, x, y + 35, 50, 34);
			}
			else if (type == 3)
			{
				CarModel carModel = apdat_.carModels_[value];
				apdat_.DrawCar(g, x + 15, y + 57, carModel.seb_, 2, carModel, 50);
			}
			else if (type == 4)
			{
				ChipModel model = apdat_.chipModels_[value];
				DrawChipModel(g, x, y, model);
			}
			else if (type == 5)
			{
				ItemData item = apdat_.itemData_[value];
				DrawItemIcon(g, item, x - 16, y + 35 - 16);
			}
		}

		private void DrawChipModel(Graphics g, int x, int y, ChipModel model)
		{
			// Models larger than 1x1 are drawn at half scale inside a 64x64 clip centred on x. At
			// scale 50 they are placed at x - 15, y + 3 + 64 - 14.
			int scale = 100;
			if (model.sizeWidth_ > 1 || model.sizeHeight_ > 1)
			{
				scale = 50;
			}
			g.ClipRect(x - 32, y + 3, 64f, 64f);
			DrawScaledChipModel(g, model, x - 30 * scale / 100, y + 3 + 64 - 29 * scale / 100, scale);
			g.PopClip();
		}

//----------------------------------------------------------------------

		private void InitEventRecruit()
		{
			chara_ = apdat_.characters_[array1_[0]];
		}

		private void DrawEventRecruit(Graphics g, int x, int y)
		{
			resEvent_.DrawSeb(g, x + 115, y + 9, 4);
			apdat_.DrawHuman(g, x + 115 + 25, y + 9 + 62, 2, loopCounter_, chara_, 200);
			apdat_.DrawFukidashi(g, "雇佣", AppData.ColorBlack, x + 115 - 42, y - 1 + loopCounter_ / 10 % 2, 88, 20, 47, 34);
			apdat_.DrawChara(g, x + 45, y + 112, 43, loopCounter_, 28, 100);
			apdat_.DrawChara(g, x + 185, y + 112, 44, loopCounter_, 34, 100);
		}

//----------------------------------------------------------------------

		private void InitEventUseItem()
		{
			item_ = apdat_.itemData_[array1_[1]];
			// Seb 123 is reset to frame 0 so that the effect plays from the start on every use.
			apdat_.resCom_.seb[123].SetCurFrame(0);
		}

		private bool UpdateEventUseItem()
		{
			int speed = 1;
			if (canvas_.CheckKeyState(1048576))
			{
				speed = 4;
			}
			Seb seb = apdat_.resCom_.seb[123];
			for (int i = 0; i < speed; i++)
			{
				// After frame 45 the effect advances until its last frame and then holds. At frame
				// 75 the screen closes.
				if (frame_ > 45 && seb.GetCurFrame() < seb.GetMaxFrame() - 1)
				{
					seb.Frame();
				}
				frame_++;
				if (frame_ >= 75)
				{
					frame_ = 75;
					return Pop();
				}
			}
			return true;
		}

		private void DrawEventUseItemText(Graphics g, int x, int y)
		{
			x++;
			y += 132;
			Lib.FillBox(g, x, y, 228, 76, AppData.ColorWhite);
			TextLayout.Draw(g, eventText_, x, y, 228, 76, Lib.GetColorOfRGB(30, 30, 30), 6, 34);
			GameView.AddTouch(6);
		}

		private void DrawEventUseItem(Graphics g, int x, int y)
		{
			apdat_.DrawChara(g, x + 67, y + 112, 38, loopCounter_, 28, 100);
			apdat_.DrawChara(g, x + 85, y + 112, 38, loopCounter_, 34, 100);
			apdat_.DrawChara(g, x + 144, y + 112, 39, loopCounter_, 37, 100);
			apdat_.DrawChara(g, x + 163, y + 112, 39, loopCounter_, 38, 100);
			// offsetY eases from 0 toward -24, with time counted from frame 15. The icon shows
			// steadily until frame 30, blinks on even frames until 44, and is replaced by the
			// effect from 45. A white fade uses time counted from frame 55.
			int offsetY = Graph.Easing(0, -24, 20, frame_ - 15, 100);
			if (frame_ < 30 || (frame_ < 45 && frame_ % 2 == 0))
			{
				DrawItemIcon(g, item_, x + 100 + 1, y + 63 + offsetY);
			}
			if (frame_ >= 45)
			{
				apdat_.resCom_.DrawSeb(g, x + 115, y + 63 + offsetY, 123);
			}
			int alpha = Graph.Easing(0, 255, 20, frame_ - 55, 100);
			Lib.FillAlpha(g, AppData.ColorWhite, x, y, EventBgWidth, 131, alpha);
		}

		private void InitEventMove()
		{
			int index = array1_[0];
			chara_ = apdat_.characters_[index];
			// value2_ and value3_ seed the pose arguments that DrawEventMove passes to DrawHuman
			// and DrawChara.
			value2_ = 6;
			value3_ = 126;
			text_ = string.Empty;
		}

		private bool UpdateEventMove()
		{
			int speed = 1;
			if (canvas_.CheckKeyState(1048576))
			{
				speed = 4;
			}
			for (int i = 0; i < speed; i++)
			{
				frame_++;
				// value4_ wraps before int.MaxValue instead of overflowing.
				value4_ = (value4_ + 1) % int.MaxValue;
				// The resident walks in for 20 frames, eased from x 220 to 147, then changes pose
				// at 20 and says "您好" at 30. From 35 to 40 value4_ is reset every tick, holding
				// the other characters' animation. Later steps swap value3_ at 45 and 50, change
				// the text at 60, and swap value3_ again at 80.
				if (frame_ < 20)
				{
					value1_ = Graph.Easing(220, 147, 20, frame_, 80);
				}
				else if (frame_ == 20)
				{
					value2_ = 2;
				}
				else if (frame_ == 30)
				{
					text_ = "您好";
				}
				else if (frame_ >= 35 && frame_ <= 40)
				{
					value4_ = 0;
				}
				else if (frame_ == 40)
				{
					text_ = string.Empty;
					value3_ = 39;
				}
				else if (frame_ == 45)
				{
					value3_ = 127;
				}
				else if (frame_ == 50)
				{
					value3_ = 38;
				}
				else if (frame_ == 60)
				{
					text_ = "移居了!";
				}
				else if (frame_ == 80)
				{
					value3_ = 43;
				}
				// A key pulse closes the event at any point, even in the middle of the animation.
				if (canvas_.CheckKeyPulse(1048576))
				{
					return Pop();
				}
			}
			return true;
		}

		private void DrawEventMove(Graphics g, int x, int y)
		{
			apdat_.DrawChara(g, x + 52, y + 88, value3_, value4_, 28, 100);
			apdat_.DrawChara(g, x + 72, y + 88, value3_, value4_, 38, 100);
			apdat_.DrawChara(g, x + 93, y + 88, value3_, value4_, 37, 100);
			apdat_.DrawHuman(g, x + value1_, y + 88, value2_, loopCounter_, chara_, 100);
			if (text_.Length > 0)
			{
				DrawFukidashi(g, text_, x + value1_, y + 61 + loopCounter_ / 10 % 2, AppData.ColorBlue);
			}
		}

		private void DrawEventMoveText(Graphics g, int x, int y)
		{
			x++;
			y += 132;
			g.SetColor(255, 255, 255);
			Lib.FillBox(g, x, y, 228, 76, -1);
			// The text is revealed top-down by a clip whose height eases from 0 to 76. Until frame
			// 80 touch 6 is registered; after that the seb 47 indicator and touch 2 are used.
			int clipHeight = Graph.Easing(0, 76, 40, frame_);
			g.PushClip(x, y, 228f, clipHeight);
			TextLayout.Draw(g, eventText_, x, y, 228, 76, Lib.GetColorOfRGB(30, 30, 30), 6, 34);
			g.PopClip();
			if (frame_ < 80)
			{
				GameView.AddTouch(6);
				return;
			}
			apdat_.resCom_.DrawSeb(g, x + 214, y + 68, 47);
			GameView.AddTouch(2);
		}

//----------------------------------------------------------------------

		private void DrawConfigListRender(Graphics g, int i, int x, int y)
		{
			// Works like DrawConfig's row body, but takes its origin from the scroll list. Only
			// the right edge is read from this fixed array.
			int[] boxRights = new int[10] { 0, 0, 0, 0, 0, 0, 24, 212, 104, 10 };
			int top = y;
			int left = x + 65;
			int right = boxRights[MyFormBase.WNDRET_BOX_RIGHT] - 15;
			int highlightWidth = 36;
			if (i == CONFIG_BGM || i == CONFIG_SE)
			{
				highlightWidth = 54;
			}
			else if (i == CONFIG_ORIENTATION)
			{
				highlightWidth = 48;
			}
			if (select_ == i)
			{
				g.SetColor(159, 189, 255);
				if (MyFormBase.Jp())
				{
					g.FillRect(x - 1, top - 1, highlightWidth + 2, 14f);
				}
				else
				{
					g.FillRect(x - 1, top - 1, 56f, 14f);
				}
			}
			int touchX = x + 30;
			GameView.AddTouch(g, 7, -120, top - 6, 120 + touchX, 22, 131072 | i);
			g.SetColor(30, 30, 30);
			g.DrawString(CONFIG_NAMES[i], x, top);
			int value = GetTouchValue(CONFIG_VALUES[i], 0);
			if (CONFIG_VALUE_REVERSE[i])
			{
				value = (value + 1) % 2;
			}
			if (i == CONFIG_BGM || i == CONFIG_SE)
			{
				g.SetColor(AppData.ColorBlack);
				g.DrawString(value, left - 12, top, 4);
				GameView.AddTouch(g, 23, touchX, top - 6, left + 20 - touchX, 22, 131072 | i, TouchOption.Create().ExtendValues(65552));
				GameView.AddTouch(g, 22, right - 20, top - 6, 240, 22, 131072 | i, TouchOption.Create().ExtendValues(65554));
				GameView.AddTouch(g, 21, left + 25, top - 6, right - left - 50, 22, CONFIG_VALUES[i], TouchOption.Drag(g.GetOriginX() + left + 25, g.GetOriginY(), right - left - 50, 0, 6, 0).Flag(4).ExtendValues(131072 | i));
			}
			else
			{
				for (int j = 0; j < CONFIG_VALUE_NAMES[i].Length; j++)
				{
					int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(left, right, 2, j, AppData.ClampMin(CONFIG_VALUE_NAMES[i].Length, 2));
					bool selected = false;
					if (i == CONFIG_ORIENTATION)
					{
						if (j == 0 && value == -1)
						{
							selected = true;
						}
						if (j == 1 && value != -1)
						{
							selected = true;
						}
					}
					else if (value == j)
					{
						selected = true;
					}
					if (selected)
					{
						int width = 48;
						if (CONFIG_VALUE_NAMES[i].Length == 3)
						{
							width = 24;
						}
						g.SetColor(159, 189, 255);
						g.FillRect(evenlyDivisionArea[0] + (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2 - (width + 4) / 2 - 1, top - 1, width + 4 + 2, 14f);
					}
					g.SetColor(30, 30, 30);
					if (i == CONFIG_ORIENTATION && j == 0 && Config.ADMOB_ENABLE)
					{
						g.SetColor(128, 128, 128);
					}
					g.DrawString(CONFIG_VALUE_NAMES[i][j], evenlyDivisionArea[0] + (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2, top, 2);
					int touchValue;
					if (i == CONFIG_ORIENTATION)
					{
						if (j == 0)
						{
							touchValue = -1;
						}
						else
						{
							touchValue = app_.GetOrientation();
						}
					}
					else
					{
						touchValue = j;
						if (CONFIG_VALUE_REVERSE[i])
						{
							touchValue = (touchValue + 1) % 2;
						}
					}
					if (j == 0)
					{
						GameView.AddTouch(g, 7, touchX, top - 6, evenlyDivisionArea[1] + 2 - touchX, 22, Tv(CONFIG_VALUES[i], touchValue), TouchOption.Create().ExtendValues(131072 | i));
					}
					else if (j == CONFIG_VALUE_NAMES[i].Length - 1)
					{
						GameView.AddTouch(g, 7, evenlyDivisionArea[0] - 2, top - 6, 240, 22, Tv(CONFIG_VALUES[i], touchValue), TouchOption.Create().ExtendValues(131072 | i));
					}
					else
					{
						GameView.AddTouch(g, 7, evenlyDivisionArea[0] - 2, top - 6, evenlyDivisionArea[1] - evenlyDivisionArea[0] + 4, 22, Tv(CONFIG_VALUES[i], touchValue), TouchOption.Create().ExtendValues(131072 | i));
					}
				}
				apdat_.resCom_.DrawSeb(g, left - 6 - frame_ % 40 / 10 + 2, top + 4 + 2 - 6, 8);
				apdat_.resCom_.DrawSeb(g, right + frame_ % 40 / 10 + 2, top + 4 + 2 - 6, 8, 0, 1);
			}
		}

//----------------------------------------------------------------------

		private void DrawBuildTabs(Graphics g, int dx, int dy)
		{
			g.PushFont(10);
			// Draws four category tabs 45 pixels apart. Each tab's touch value ORs its index into
			// 131072, and boolArray_[i] adds a badge.
			for (int i = 0; i < 4; i++)
			{
				int tabX = dx + i * 45;
				int tabY = dy;
				bool selected = i == select_;
				apdat_.resCom_.DrawSeb(g, tabX, tabY, 17, selected ? 0 : 1);
				g.SetColor(selected ? AppData.ColorBlack : AppData.ColorWhite);
				g.DrawString(ChipModel.CATEGORY_STR[i], tabX + 22, tabY + 9 + 1, 34);
				if (boolArray_[i])
				{
					DrawSeb(g, tabX, tabY - 5, 3, 65);
				}
				GameView.AddTouch(g, 3, tabX, tabY, BUILD_TAB_WIDTH, BUILD_TAB_HEIGHT, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
			}
			g.PopFont();
		}

		private void DrawBuildListBoxRender(Graphics g, int index, int x, int y)
		{
			DrawBuildBox(g, index, x, y);
		}

		private void DrawBuildBox(Graphics g, int index, int x, int y)
		{
			// aryList_[select_] lists the model indices for the selected tab. index is a position
			// in that list.
			int modelIndex = (int)aryList_[select_].ElementAt(index);
			ChipModel chipModel = apdat_.chipModels_[modelIndex];
			apdat_.resCom_.DrawSeb(g, x, y, 18);
			g.ClipRect(x + 2, y + 2, 98f, 44f);
			int scale = 50;
			if (chipModel.sizeWidth_ == 1 && chipModel.sizeHeight_ == 1)
			{
				scale = 100;
			}
			DrawScaledChipModel(g, chipModel, x + 51 - 30 * scale / 100, y + 57 - 29 * scale / 100 - 3, scale);
			g.PopClip();
			if (chipModel.new_)
			{
				apdat_.resCom_.DrawSeb(g, x + 1, y + 2, 65);
			}
			// The stock count and limit marker appear only for models whose stock is not infinite.
			if (!chipModel.IsInfinity())
			{
				apdat_.DrawNumImage(g, "×" + chipModel.GetBuildStock(), 78, x + 100, y + 3, 4, isMinus: false, 100);
				if (chipModel.IsStockLimit())
				{
					apdat_.resCom_.DrawSebAnchor(g, x + 101, y + 14, 146, 4);
				}
			}
			// When bool1_ is set, the level interval and attribute details are drawn in a small
			// bold font.
			if (bool1_)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				if (chipModel.addNumLevelInterval_ > 0)
				{
					g.DrawStringBold(MyFormBase.LT("城镇Lv<0>1个", chipModel.addNumLevelInterval_), x + 3, y + 4, MyFormBase.Color(87, 87, 87));
				}
				if (chipModel.attribute_ != 0)
				{
					DrawAttributeIcon(g, chipModel.attribute_, x + 1, y + 31);
					string text = AppData.AttributeStrs[chipModel.attribute_];
					g.DrawStringBold(MyFormBase.LT("", text), x + 18, y + 34, MyFormBase.Color(87, 87, 87));
				}
				g.PopFont();
			}
			// The name is drawn only on the select2_ row, and only while its marker check passes.
			if (index == select2_ && GameView.CheckMarker(11, 786432 | index))
			{
				g.SetColor(AppData.ColorWhite);
				g.DrawStringBold(chipModel.name_, x + 51, y + 32, AppData.ColorBlack, 2);
			}
			int price = chipModel.GetPrice();
			string priceText = MyFormBase.LT("<0>万", MyFormBase.Comma(price));
			int priceSeb = GetPriceSeb(price, 1);
			// The price width is 19 plus the width of the number image, centred on x + 51. For
			// example, a width of 60 puts the icon at x + 21 and anchors the number at x + 81.
			int priceWidth = 19 + apdat_.GetNumImageWidth(priceText, priceSeb, 100);
			apdat_.resCom_.DrawSeb(g, x + 51 - priceWidth / 2, y + 45, 34);
			apdat_.DrawNumImage(g, priceText, priceSeb, x + 51 + priceWidth / 2, y + 47, 4, isMinus: false, 100);
			// The box is dimmed when the price is unaffordable, or when a model with limited stock
			// has none left.
			if (!apdat_.CheckMoney(price) || (!chipModel.IsInfinity() && chipModel.GetBuildStock() <= 0))
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, BUILD_BUTTON_WIDTH, BUILD_BUTTON_HEIGHT, 64);
			}
		}

		private void DrawItemShopBox(Graphics g, ItemData item, int x, int y)
		{
			Lib.FillBox(g, x, y, ItemShopBoxWidth, ItemShopBoxHeight, new int[2]
			{
				Lib.GetColorOfRGB(129, 191, 185),
				Lib.GetColorOfRGB(193, 245, 241)
			});
			DrawItemIcon(g, item, x + 1, y + 1, true, false, true, true);
			g.PushFont(10);
			g.SetColor(66, 66, 66);
			g.DrawString(item.name_, x + 35, y + 4);
			g.PopFont();
			apdat_.resCom_.DrawSeb(g, x + 35, y + 18, 100, item.dayOfWeek_);
			// Seb 26 is used when the points cover the price, and 112 otherwise.
			int priceSeb = apdat_.CheckPoint(item.GetPrice()) ? 26 : 112;
			// DrawNumImage returns the width it drew, which places the point icon just left of the
			// number.
			int priceWidth = apdat_.DrawNumImage(g, MyFormBase.Comma(item.GetPrice()), priceSeb, x + 102, y + 21, 4, isMinus: false, 100);
			apdat_.resCom_.DrawSebAnchor(g, x + 102 - priceWidth - 3, y + 18, 50, 4);
		}

		private void DrawItemExplainBox(Graphics g, int x, int y, ItemData item)
		{
			Lib.FillBox(g, x, y, 217, 40, new int[2]
			{
				MyFormBase.Color(157, 157, 157),
				AppData.ColorWhite
			});
			g.PushFont(10);
			g.SetColor(90, 90, 90);
			g.DrawString(item.explain_, x + 108, y + 20, 34);
			g.PopFont();
		}

		private void DrawCoinShopBox(Graphics g, ItemData item, int x, int y)
		{
			Lib.FillBox(g, x, y, CoinShopBoxWidth, CoinShopBoxHeight, new int[2]
			{
				Lib.GetColorOfRGB(245, 245, 245),
				Lib.GetColorOfRGB(187, 187, 187)
			});
			// Category 1 shows a coin pack with a count. Category 2 shows its name split on
			// "<br>".
			if (item.category_ == 1)
			{
				DrawCoinOnStand(g, x + 55, y + 19);
				int countWidth = apdat_.GetNumImageWidth(item.num_, 52, 100) + 1 + 12;
				apdat_.DrawNumImage(g, item.num_, 52, x + 55 - countWidth / 2 + 1, y + 14, 1, isMinus: false, 100);
				apdat_.resCom_.DrawSebAnchor(g, x + 55 + countWidth / 2 + 1, y + 14, 53, 4);
				if (loopCounter_ < 60)
				{
					apdat_.resCom_.DrawSebAnchor(g, x + 55, y + 30 + loopCounter_ / 10 % 2, 144, 0, 2);
				}
			}
			else if (item.category_ == 2)
			{
				string text = item.name_;
				// Item type 16 shows a different label while sysSave_.ints[31] is 0.
				if (item.type_ == 16 && apdat_.sysSave_.ints[31] == 0)
				{
					text = "自由分享吧";
				}
				string[] lines = StringUtil.Split(text, "<br>");
				var font = g.GetFont();
				// The line height is measured with the font active before PushFont(9). With 3
				// lines of height h, the block height is 3(h + 3) - 3.
				int height = font.GetHeight();
				int lineHeight = height + 3;
				int textHeight = lines.Length * lineHeight - 3;
				g.PushFont(9);
				g.SetColor(255, 255, 255);
				for (int i = 0; i < lines.Length; i++)
				{
					g.DrawStringBold(lines[i], x + 55, y + (CoinShopBoxHeight - textHeight) / 2 + i * lineHeight - 2, Lib.GetColorOfRGB(45, 45, 45), 34);
				}
				g.PopFont();
				if (item.currency_ == 2 && loopCounter_ < 60)
				{
					apdat_.resCom_.DrawSebAnchor(g, x + 55, y + 30 + loopCounter_ / 10 % 2, 144, 1, 2);
				}
			}
			Lib.FillBox(g, x + 1, y + 44, 108, 20, Lib.GetColorOfRGB(143, 143, 143));
			// The price strip depends on currency_. Currency 1 is coin price in money, and 2 is a
			// store price looked up by "item_<price>_case0", with "￥---" if it is empty. Currency
			// 3 shows "免费" unless an ad is enabled, 4 shows it until the review coin is gotten,
			// and 5 always shows it.
			if (item.currency_ == 1)
			{
				int coinPrice = apdat_.GetCoinPrice(item.num_);
				string coinPriceText = MyFormBase.LT("<0>万", MyFormBase.Comma(coinPrice));
				int priceSeb = GetPriceSeb(coinPrice, 1);
				int priceWidth = 17 + apdat_.GetNumImageWidth(coinPriceText, priceSeb, 100);
				apdat_.resCom_.DrawSeb(g, x + (CoinShopBoxWidth - priceWidth) / 2, y + 47, 34);
				apdat_.DrawNumImage(g, coinPriceText, priceSeb, x + (CoinShopBoxWidth + priceWidth) / 2 + 1, y + 49, 4, isMinus: false, 100);
			}
			else if (item.currency_ == 2)
			{
				system.billing.ui.BillingItem billingItem = system.billing.MyBilling.GetInstance().GetItem("item_" + item.GetPrice() + "_case0");
				string priceText = billingItem.GetPrice();
				priceText = ((priceText.Length > 0) ? priceText : "￥---");
				g.SetColor(AppData.ColorWhite);
				g.DrawString(priceText, x + 55, y + 53, 34);
			}
			else if (item.currency_ == 3)
			{
				if (!apdat_.IsAdEnabled())
				{
					g.SetColor(255, 255, 255);
					g.DrawString("免费", x + 55, y + 53, 34);
				}
			}
			else if (item.currency_ == 4)
			{
				if (!apdat_.HasReviewedCoinGotten())
				{
					g.SetColor(255, 255, 255);
					g.DrawString("免费", x + 55, y + 53, 34);
				}
			}
			else if (item.currency_ == 5)
			{
				g.SetColor(255, 255, 255);
				g.DrawString("免费", x + 55, y + 53, 34);
			}
			if (item.currency_ == 3)
			{
				if (apdat_.IsAdEnabled())
				{
					Lib.FillAlpha(g, Lib.BLACK, x + 1, y + 1, 108, 63);
					// The remaining ad time is split into zero-padded parts. For example,
					// 3,723,000 ms gives "01", "02" and "03".
					long remainMillis = AppData.AD_TIME_MILLIS - apdat_.GetAdElapsedTimeMillis();
					int hours = (int)(remainMillis / 1000 / 60 / 60);
					int minutes = (int)(remainMillis / 1000 / 60 % 60);
					int seconds = (int)(remainMillis / 1000 % 60);
					string hoursText = StringUtil.FormatString(string.Empty + hours, 2, '0');
					string minutesText = StringUtil.FormatString(string.Empty + minutes, 2, '0');
					string secondsText = StringUtil.FormatString(string.Empty + seconds, 2, '0');
					g.PushFont(10);
					g.SetColor(255, 255, 255);
					g.DrawString(MyFormBase.LT("剩余 <0>时间<1>分<2>秒", hoursText + "\t" + minutesText + "\t" + secondsText), x + 55, y + 54, 34);
					g.PopFont();
				}
			}
			else if (item.currency_ == 4 && apdat_.IsReviewed())
			{
				Lib.FillAlpha(g, Lib.BLACK, x + 1, y + 1, 108, 63);
				g.PushFont(10);
				g.SetColor(255, 255, 255);
				g.DrawString("非常感谢", x + 55, y + 54, 34);
				g.PopFont();
			}
			// Coin packs get a sale badge when IsCostSale(3) is true.
			if (item.category_ == 1 && apdat_.IsCostSale(3))
			{
				DrawSeb(g, x, y, 3, 107);
			}
		}

		private void DrawCoinOnStand(Graphics g, int x, int y)
		{
			apdat_.resCom_.DrawSebAnchor(g, x, y + 25, 51, 66);
			apdat_.resCom_.DrawSeb(g, x, y, 46);
		}
	}
}
