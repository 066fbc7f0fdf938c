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
			apdat_.DrawCar(g, x + 9 + TYPE_HIGHSCORE + 72, y + 3 + TYPE_PAY_COST - 4 + 6, carModel_.seb_, 2, carModel_, TYPE_MAP_LOAD);
			string text = array1_[1] == 0 ? "新发现" : "追加!";
			apdat_.DrawFukidashi(g, text, AppData.ColorBlack, x + 115 - 40, y + 9 + 5 - 13 + loopCounter_ / 10 % 2, 82, 21, TYPE_HIGHSCORE, 34, true);
			apdat_.DrawChara(g, x + TYPE_TRAIN_DEVELOP_CONFIRM, y + 126, TYPE_BALANCE_REPORT, loopCounter_, 34, 200);
			apdat_.DrawChara(g, x + EventBgWidth - TYPE_TRAIN_DEVELOP_CONFIRM, y + 126, TYPE_BALANCE_REPORT, loopCounter_, TYPE_RESEARCH, 200);
		}

//----------------------------------------------------------------------

		private bool UpdateEventGet()
		{
			apdat_.resCom_.seb[TYPE_ITEM_BOX].Frame();
			int speed = 1;
			if (canvas_.CheckKeyState(1048576))
			{
				speed = 4;
			}
			for (int i = 0; i < speed; i++)
			{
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
				if (save_)
				{
					Push(new SubForm(6));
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
			apdat_.DrawChara(g, x + TYPE_TRAIN_DEVELOP_CONFIRM, y + 126, TYPE_BALANCE_REPORT, loopCounter_, 34, 200);
			apdat_.DrawChara(g, x + EventBgWidth - TYPE_TRAIN_DEVELOP_CONFIRM, y + 126, TYPE_BALANCE_REPORT, loopCounter_, TYPE_RESEARCH, 200);
			if (bool1_)
			{
				int alpha = Graph.Easing(255, 0, 10, frame_, -100);
				Lib.FillAlpha(g, AppData.ColorWhite, x, y, EventBgWidth, EventBgHeight, alpha);
			}
		}

		private void DrawGetObj(Graphics g, int type, int value, int x, int y)
		{
			if (type == 0)
			{
				apdat_.resCom_.DrawSebAnchor(g, x, y + TYPE_TRAIN_DEVELOP_CONFIRM, 34, 34);
			}
			else if (type == 1)
			{
				apdat_.resCom_.DrawSebAnchor(g, x, y + TYPE_TRAIN_DEVELOP_CONFIRM, TYPE_PLATFORM_SELECT, 34);
			}
			else if (type == 2)
			{
				apdat_.resCom_.DrawSebAnchor(g, x, y + TYPE_TRAIN_DEVELOP_CONFIRM, TYPE_MAP_LOAD, 34);
			}
			else if (type == 3)
			{
				CarModel carModel = apdat_.carModels_[value];
				apdat_.DrawCar(g, x + 15, y + 57, carModel.seb_, 2, carModel, TYPE_MAP_LOAD);
			}
			else if (type == 4)
			{
				ChipModel model = apdat_.chipModels_[value];
				DrawChipModel(g, x, y, model);
			}
			else if (type == 5)
			{
				ItemData item = apdat_.itemData_[value];
				DrawItemIcon(g, item, x - 16, y + TYPE_TRAIN_DEVELOP_CONFIRM - 16);
			}
		}

		private void DrawChipModel(Graphics g, int x, int y, ChipModel model)
		{
			int scale = SHOP_SELECT_MENU_SIZE;
			if (model.sizeWidth_ > 1 || model.sizeHeight_ > 1)
			{
				scale = TYPE_MAP_LOAD;
			}
			g.ClipRect(x - TYPE_MAIL, y + 3, 64f, 64f);
			DrawScaledChipModel(g, model, x - 30 * scale / SHOP_SELECT_MENU_SIZE, y + 3 + TYPE_ENTRANCE_LOAD - TYPE_RESEARCH_MENU * scale / SHOP_SELECT_MENU_SIZE, scale);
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
			apdat_.DrawHuman(g, x + 115 + 25, y + 9 + TYPE_PAY_COST, 2, loopCounter_, chara_, 200);
			apdat_.DrawFukidashi(g, "雇佣", AppData.ColorBlack, x + 115 - TYPE_MAP_LEVEL_UP, y - 1 + loopCounter_ / 10 % 2, DLGID_HIGHSPEED_MODE_RENTAL, 20, TYPE_ITEM_BOX, 34);
			apdat_.DrawChara(g, x + TYPE_RECRUIT_SELECT, y + 112, TYPE_YEARLY_REPORT, loopCounter_, TYPE_RESEARCH, SHOP_SELECT_MENU_SIZE);
			apdat_.DrawChara(g, x + 185, y + 112, 44, loopCounter_, 34, SHOP_SELECT_MENU_SIZE);
		}

//----------------------------------------------------------------------

		private void InitEventUseItem()
		{
			item_ = apdat_.itemData_[array1_[1]];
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
				if (frame_ > TYPE_RECRUIT_SELECT && seb.GetCurFrame() < seb.GetMaxFrame() - 1)
				{
					seb.Frame();
				}
				frame_++;
				if (frame_ >= DialogBoxHeight)
				{
					frame_ = DialogBoxHeight;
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
			apdat_.DrawChara(g, x + 67, y + 112, TYPE_TARGET_CUSTOMER_SELECT, loopCounter_, TYPE_RESEARCH, SHOP_SELECT_MENU_SIZE);
			apdat_.DrawChara(g, x + 85, y + 112, TYPE_TARGET_CUSTOMER_SELECT, loopCounter_, 34, SHOP_SELECT_MENU_SIZE);
			apdat_.DrawChara(g, x + 144, y + 112, TYPE_CAMERA_MOVE, loopCounter_, TYPE_TOWN_DEVELOP_CONFIRM, SHOP_SELECT_MENU_SIZE);
			apdat_.DrawChara(g, x + 163, y + 112, TYPE_CAMERA_MOVE, loopCounter_, TYPE_TARGET_CUSTOMER_SELECT, SHOP_SELECT_MENU_SIZE);
			int offsetY = Graph.Easing(0, -24, 20, frame_ - 15, SHOP_SELECT_MENU_SIZE);
			if (frame_ < 30 || (frame_ < TYPE_RECRUIT_SELECT && frame_ % 2 == 0))
			{
				DrawItemIcon(g, item_, x + SHOP_SELECT_MENU_SIZE + 1, y + TYPE_BACKGROUND_LOAD + offsetY);
			}
			if (frame_ >= TYPE_RECRUIT_SELECT)
			{
				apdat_.resCom_.DrawSeb(g, x + 115, y + TYPE_BACKGROUND_LOAD + offsetY, 123);
			}
			int alpha = Graph.Easing(0, 255, 20, frame_ - TYPE_PLATFORM_SELECT, SHOP_SELECT_MENU_SIZE);
			Lib.FillAlpha(g, AppData.ColorWhite, x, y, EventBgWidth, 131, alpha);
		}

		private void InitEventMove()
		{
			int index = array1_[0];
			chara_ = apdat_.characters_[index];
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
				value4_ = (value4_ + 1) % 2147483647;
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
				else if (frame_ >= TYPE_TRAIN_DEVELOP_CONFIRM && frame_ <= 40)
				{
					value4_ = 0;
				}
				else if (frame_ == 40)
				{
					text_ = string.Empty;
					value3_ = TYPE_CAMERA_MOVE;
				}
				else if (frame_ == TYPE_RECRUIT_SELECT)
				{
					value3_ = 127;
				}
				else if (frame_ == TYPE_MAP_LOAD)
				{
					value3_ = TYPE_TARGET_CUSTOMER_SELECT;
				}
				else if (frame_ == TYPE_LOBI)
				{
					text_ = "移居了!";
				}
				else if (frame_ == 80)
				{
					value3_ = TYPE_YEARLY_REPORT;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					return Pop();
				}
			}
			return true;
		}

		private void DrawEventMove(Graphics g, int x, int y)
		{
			apdat_.DrawChara(g, x + TYPE_TRAIN_SET_APPLY, y + DLGID_HIGHSPEED_MODE_RENTAL, value3_, value4_, TYPE_RESEARCH, SHOP_SELECT_MENU_SIZE);
			apdat_.DrawChara(g, x + 72, y + DLGID_HIGHSPEED_MODE_RENTAL, value3_, value4_, TYPE_TARGET_CUSTOMER_SELECT, SHOP_SELECT_MENU_SIZE);
			apdat_.DrawChara(g, x + DLGID_LAYOFF, y + DLGID_HIGHSPEED_MODE_RENTAL, value3_, value4_, TYPE_TOWN_DEVELOP_CONFIRM, SHOP_SELECT_MENU_SIZE);
			apdat_.DrawHuman(g, x + value1_, y + DLGID_HIGHSPEED_MODE_RENTAL, value2_, loopCounter_, chara_, SHOP_SELECT_MENU_SIZE);
			if (text_.Length > 0)
			{
				DrawFukidashi(g, text_, x + value1_, y + TYPE_TOWN_DEVELOP_COMPLETE + loopCounter_ / 10 % 2, AppData.ColorBlue);
			}
		}

		private void DrawEventMoveText(Graphics g, int x, int y)
		{
			x++;
			y += 132;
			g.SetColor(255, 255, 255);
			Lib.FillBox(g, x, y, 228, 76, -1);
			int clipHeight = Graph.Easing(0, 76, 40, frame_);
			g.PushClip(x, y, 228f, clipHeight);
			TextLayout.Draw(g, eventText_, x, y, 228, 76, Lib.GetColorOfRGB(30, 30, 30), 6, 34);
			g.PopClip();
			if (frame_ < 80)
			{
				GameView.AddTouch(6);
				return;
			}
			apdat_.resCom_.DrawSeb(g, x + DialogBoxWidth, y + 68, TYPE_ITEM_BOX);
			GameView.AddTouch(2);
		}

//----------------------------------------------------------------------

		private void DrawConfigListRender(Graphics g, int i, int x, int y)
		{
			int[] boxRights = new int[10] { 0, 0, 0, 0, 0, 0, 24, 212, 104, 10 };
			int top = y;
			int left = x + CoinShopBoxHeight;
			int right = boxRights[MyFormBase.WNDRET_BOX_RIGHT] - 15;
			int highlightWidth = TYPE_TOWN_DEVELOP;
			if (i == 9 || i == 10)
			{
				highlightWidth = TYPE_SHOP_SELECT;
			}
			else if (i == 12)
			{
				highlightWidth = TYPE_ITEM_EQUIP;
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
			if (i == 9 || i == 10)
			{
				g.SetColor(AppData.ColorBlack);
				g.DrawString((long)value, left - 12, top, 4);
				GameView.AddTouch(g, 23, touchX, top - 6, left + 20 - touchX, 22, 131072 | i, TouchOption.Create().ExtendValues(65552));
				GameView.AddTouch(g, 22, right - 20, top - 6, 240, 22, 131072 | i, TouchOption.Create().ExtendValues(65554));
				GameView.AddTouch(g, 21, left + 25, top - 6, right - left - TYPE_MAP_LOAD, 22, CONFIG_VALUES[i], TouchOption.Drag(g.GetOriginX() + left + 25, g.GetOriginY(), right - left - TYPE_MAP_LOAD, 0, 6, 0).Flag(4).ExtendValues(131072 | i));
			}
			else
			{
				for (int j = 0; j < CONFIG_VALUE_NAMES[i].Length; j++)
				{
					int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(left, right, 2, j, AppData.ClampMin(CONFIG_VALUE_NAMES[i].Length, 2));
					bool selected = false;
					if (i == 12)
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
						int width = TYPE_ITEM_EQUIP;
						if (CONFIG_VALUE_NAMES[i].Length == 3)
						{
							width = 24;
						}
						g.SetColor(159, 189, 255);
						g.FillRect(evenlyDivisionArea[0] + (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2 - (width + 4) / 2 - 1, top - 1, width + 4 + 2, 14f);
					}
					g.SetColor(30, 30, 30);
					if (i == 12 && j == 0 && Config.ADMOB_ENABLE)
					{
						g.SetColor(128, 128, 128);
					}
					g.DrawString(CONFIG_VALUE_NAMES[i][j], evenlyDivisionArea[0] + (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2, top, 2);
					int touchValue;
					if (i == 12)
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
			for (int i = 0; i < 4; i++)
			{
				int tabX = dx + i * TYPE_RECRUIT_SELECT;
				int tabY = dy;
				bool selected = i == select_;
				apdat_.resCom_.DrawSeb(g, tabX, tabY, 17, selected ? 0 : 1);
				g.SetColor(selected ? AppData.ColorBlack : AppData.ColorWhite);
				g.DrawString(ChipModel.CATEGORY_STR[i], tabX + 22, tabY + 9 + 1, 34);
				if (boolArray_[i])
				{
					DrawSeb(g, tabX, tabY - 5, 3, CoinShopBoxHeight);
				}
				GameView.AddTouch(g, 3, tabX, tabY, 44, 19, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
			}
			g.PopFont();
		}

		private void DrawBuildListBoxRender(Graphics g, int index, int x, int y)
		{
			DrawBuildBox(g, index, x, y);
		}

		private void DrawBuildBox(Graphics g, int index, int x, int y)
		{
			int modelIndex = (int)aryList_[select_].ElementAt(index);
			ChipModel chipModel = apdat_.chipModels_[modelIndex];
			apdat_.resCom_.DrawSeb(g, x, y, 18);
			g.ClipRect(x + 2, y + 2, 98f, 44f);
			int scale = TYPE_MAP_LOAD;
			if (chipModel.sizeWidth_ == 1 && chipModel.sizeHeight_ == 1)
			{
				scale = SHOP_SELECT_MENU_SIZE;
			}
			DrawScaledChipModel(g, chipModel, x + TYPE_TRADER_SELECT - 30 * scale / SHOP_SELECT_MENU_SIZE, y + 57 - TYPE_RESEARCH_MENU * scale / SHOP_SELECT_MENU_SIZE - 3, scale);
			g.PopClip();
			if (chipModel.new_)
			{
				apdat_.resCom_.DrawSeb(g, x + 1, y + 2, CoinShopBoxHeight);
			}
			if (!chipModel.IsInifinity())
			{
				apdat_.DrawNumImage(g, "×" + chipModel.GetBuildStock(), 78, x + SHOP_SELECT_MENU_SIZE, y + 3, 4, isMinus: false, SHOP_SELECT_MENU_SIZE);
				if (chipModel.IsStockLimit())
				{
					apdat_.resCom_.DrawSebAnchor(g, x + 101, y + 14, 146, 4);
				}
			}
			if (bool1_)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				if (chipModel.addNumLevelInterval_ > 0)
				{
					g.DrawStringBold(MyFormBase.LT("城镇Lv<0>1个", chipModel.addNumLevelInterval_), x + 3, y + 4, MyFormBase.Color(DLGID_24H_AD, DLGID_24H_AD, DLGID_24H_AD));
				}
				if (chipModel.attribute_ != 0)
				{
					DrawAttributeIcon(g, chipModel.attribute_, x + 1, y + TYPE_MAIL_BOX);
					string text = AppData.AttributeStrs[chipModel.attribute_];
					g.DrawStringBold(MyFormBase.LT("", text), x + 18, y + 34, MyFormBase.Color(DLGID_24H_AD, DLGID_24H_AD, DLGID_24H_AD));
				}
				g.PopFont();
			}
			if (index == select2_ && GameView.CheckMarker(11, 786432 | index))
			{
				g.SetColor(AppData.ColorWhite);
				g.DrawStringBold(chipModel.name_, x + TYPE_TRADER_SELECT, y + TYPE_MAIL, AppData.ColorBlack, 2);
			}
			int price = chipModel.GetPrice();
			string text2 = MyFormBase.LT("<0>万", MyFormBase.Comma(price));
			int priceSeb = GetPriceSeb(price, 1);
			int priceWidth = 19 + apdat_.GetNumImageWidth(text2, priceSeb, SHOP_SELECT_MENU_SIZE);
			apdat_.resCom_.DrawSeb(g, x + TYPE_TRADER_SELECT - priceWidth / 2, y + TYPE_RECRUIT_SELECT, 34);
			apdat_.DrawNumImage(g, text2, priceSeb, x + TYPE_TRADER_SELECT + priceWidth / 2, y + TYPE_ITEM_BOX, 4, isMinus: false, SHOP_SELECT_MENU_SIZE);
			if (!apdat_.CheckMoney(price) || (!chipModel.IsInifinity() && chipModel.GetBuildStock() <= 0))
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, BUILD_BUTTON_WIDTH, 57, TYPE_ENTRANCE_LOAD);
			}
		}

		private void DrawItemShopBox(Graphics g, ItemData item, int x, int y)
		{
			Lib.FillBox(g, x, y, ItemShopBoxWidth, 34, new int[2]
			{
				Lib.GetColorOfRGB(129, 191, 185),
				Lib.GetColorOfRGB(193, 245, 241)
			});
			DrawItemIcon(g, item, x + 1, y + 1, true, false, true, true);
			g.PushFont(10);
			g.SetColor(66, 66, 66);
			g.DrawString(item.name_, x + TYPE_TRAIN_DEVELOP_CONFIRM, y + 4);
			g.PopFont();
			apdat_.resCom_.DrawSeb(g, x + TYPE_TRAIN_DEVELOP_CONFIRM, y + 18, SHOP_SELECT_MENU_SIZE, item.dayOfWeek_);
			int priceSeb = apdat_.CheckPoint(item.GetPrice()) ? TYPE_TRAIN_PLACE : 112;
			int priceWidth = apdat_.DrawNumImage(g, MyFormBase.Comma(item.GetPrice()), priceSeb, x + BUILD_BUTTON_WIDTH, y + 21, 4, isMinus: false, SHOP_SELECT_MENU_SIZE);
			apdat_.resCom_.DrawSebAnchor(g, x + BUILD_BUTTON_WIDTH - priceWidth - 3, y + 18, TYPE_MAP_LOAD, 4);
		}

		private void DrawItemExpainBox(Graphics g, int x, int y, ItemData item)
		{
			Lib.FillBox(g, x, y, 217, 40, new int[2]
			{
				MyFormBase.Color(157, 157, 157),
				AppData.ColorWhite
			});
			g.PushFont(10);
			g.SetColor(DLGID_RENEW, DLGID_RENEW, DLGID_RENEW);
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
			if (item.category_ == 1)
			{
				DrawCoinOnStand(g, x + TYPE_PLATFORM_SELECT, y + 19);
				int countWidth = apdat_.GetNumImageWidth((long)item.num_, TYPE_TRAIN_SET_APPLY, SHOP_SELECT_MENU_SIZE) + 1 + 12;
				apdat_.DrawNumImage(g, (long)item.num_, TYPE_TRAIN_SET_APPLY, x + TYPE_PLATFORM_SELECT - countWidth / 2 + 1, y + 14, 1, isMinus: false, SHOP_SELECT_MENU_SIZE);
				apdat_.resCom_.DrawSebAnchor(g, x + TYPE_PLATFORM_SELECT + countWidth / 2 + 1, y + 14, TYPE_MESSAGE_BOX, 4);
				if (loopCounter_ < TYPE_LOBI)
				{
					apdat_.resCom_.DrawSebAnchor(g, x + TYPE_PLATFORM_SELECT, y + 30 + loopCounter_ / 10 % 2, 144, 0, 2);
				}
			}
			else if (item.category_ == 2)
			{
				string text = item.name_;
				if (item.type_ == 16 && apdat_.sysSave_.ints[TYPE_MAIL_BOX] == 0)
				{
					text = "自由分享吧";
				}
				string[] lines = StringUtil.Split(text, "<br>");
				var font = g.GetFont();
				int height = font.GetHeight();
				int lineHeight = height + 3;
				int textHeight = lines.Length * lineHeight - 3;
				g.PushFont(9);
				g.SetColor(255, 255, 255);
				for (int i = 0; i < lines.Length; i++)
				{
					g.DrawStringBold(lines[i], x + TYPE_PLATFORM_SELECT, y + (CoinShopBoxHeight - textHeight) / 2 + i * lineHeight - 2, Lib.GetColorOfRGB(TYPE_RECRUIT_SELECT, TYPE_RECRUIT_SELECT, TYPE_RECRUIT_SELECT), 34);
				}
				g.PopFont();
				if (item.currency_ == 2 && loopCounter_ < TYPE_LOBI)
				{
					apdat_.resCom_.DrawSebAnchor(g, x + TYPE_PLATFORM_SELECT, y + 30 + loopCounter_ / 10 % 2, 144, 1, 2);
				}
			}
			Lib.FillBox(g, x + 1, y + 44, 108, 20, Lib.GetColorOfRGB(143, 143, 143));
			if (item.currency_ == 1)
			{
				int coinPrice = apdat_.GetCoinPrice(item.num_);
				string text2 = MyFormBase.LT("<0>万", MyFormBase.Comma(coinPrice));
				int priceSeb = GetPriceSeb(coinPrice, 1);
				int priceWidth = 17 + apdat_.GetNumImageWidth(text2, priceSeb, SHOP_SELECT_MENU_SIZE);
				apdat_.resCom_.DrawSeb(g, x + (CoinShopBoxWidth - priceWidth) / 2, y + TYPE_ITEM_BOX, 34);
				apdat_.DrawNumImage(g, text2, priceSeb, x + (CoinShopBoxWidth + priceWidth) / 2 + 1, y + TYPE_HIGHSCORE, 4, isMinus: false, SHOP_SELECT_MENU_SIZE);
			}
			else if (item.currency_ == 2)
			{
				system.billing.ui.BillingItem billingItem = system.billing.MyBilling.GetInstance().GetItem("item_" + item.GetPrice() + "_case0");
				string priceText = billingItem.GetPrice();
				priceText = ((priceText.Length > 0) ? priceText : "￥---");
				g.SetColor(AppData.ColorWhite);
				g.DrawString(priceText, x + TYPE_PLATFORM_SELECT, y + TYPE_MESSAGE_BOX, 34);
			}
			else if (item.currency_ == 3)
			{
				if (!apdat_.IsAdEnabled())
				{
					g.SetColor(255, 255, 255);
					g.DrawString("免费", x + TYPE_PLATFORM_SELECT, y + TYPE_MESSAGE_BOX, 34);
				}
			}
			else if (item.currency_ == 4)
			{
				if (!apdat_.HasReviewedCoinGotten())
				{
					g.SetColor(255, 255, 255);
					g.DrawString("免费", x + TYPE_PLATFORM_SELECT, y + TYPE_MESSAGE_BOX, 34);
				}
			}
			else if (item.currency_ == 5)
			{
				g.SetColor(255, 255, 255);
				g.DrawString("免费", x + TYPE_PLATFORM_SELECT, y + TYPE_MESSAGE_BOX, 34);
			}
			if (item.currency_ == 3)
			{
				if (apdat_.IsAdEnabled())
				{
					Lib.FillAlpha(g, Lib.BLACK, x + 1, y + 1, 108, TYPE_BACKGROUND_LOAD);
					long remainMillis = AppData.AD_TIME_MILLIS - apdat_.GetAdElapsedTimeMillis();
					int hours = (int)(remainMillis / 1000 / 60 / 60);
					int minutes = (int)(remainMillis / 1000 / 60 % 60);
					int seconds = (int)(remainMillis / 1000 % 60);
					string text3 = StringUtil.FormatString(string.Empty + hours, 2, '0');
					string text4 = StringUtil.FormatString(string.Empty + minutes, 2, '0');
					string text5 = StringUtil.FormatString(string.Empty + seconds, 2, '0');
					g.PushFont(10);
					g.SetColor(255, 255, 255);
					g.DrawString(MyFormBase.LT("剩余 <0>时间<1>分<2>秒", text3 + "\t" + text4 + "\t" + text5), x + TYPE_PLATFORM_SELECT, y + TYPE_SHOP_SELECT, 34);
					g.PopFont();
				}
			}
			else if (item.currency_ == 4 && apdat_.IsReviewed())
			{
				Lib.FillAlpha(g, Lib.BLACK, x + 1, y + 1, 108, TYPE_BACKGROUND_LOAD);
				g.PushFont(10);
				g.SetColor(255, 255, 255);
				g.DrawString("非常感谢", x + TYPE_PLATFORM_SELECT, y + TYPE_SHOP_SELECT, 34);
				g.PopFont();
			}
			if (item.category_ == 1 && apdat_.IsCostSale(3))
			{
				DrawSeb(g, x, y, 3, 107);
			}
		}

		private void DrawCoinOnStand(Graphics g, int x, int y)
		{
			apdat_.resCom_.DrawSebAnchor(g, x, y + 25, TYPE_TRADER_SELECT, 66);
			apdat_.resCom_.DrawSeb(g, x, y, TYPE_ITEM_BUY);
		}
	}
}
