/*
 * Draws the dialog box contents and the event screens of a sub-window, and advances the event
 * screens frame by frame. Each dialog renderer gets the box origin and draws characters, prices or
 * buttons into it. Button presses arrive as touch codes of 131072 plus the button index. Event
 * kinds come as Init, Update and Draw groups that share frame_, array1_ (the int array passed when
 * the event was made), chipModel_, chara_, eventText_, ary1_ and gameObjects_. Most event updates
 * count frame_ up to 40, which also drives the reveal of the event text, and close on a confirm
 * press once it gets there.
 */
using System;
using ext.util;
using java.lang;
using java.util;
using kairo.unity;
using kairo.unity.ui;
using surface;
using kairo.unity.surface;
using kairo.unity.graph;
using kairo.unity.m3d4.util3d;
using data;
using kairo.unity.util;
using main;
using system.billing;
using system.billing.ui;
using game;
using form;
namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		private void DialogBuildInvestRender(kairo.unity.ui.Graphics g, int x, int y)
		{
			// The same looping character sprite is drawn on both sides of the box, with the left
			// one at x+18 and the right one at x+194.
			apdat_.DrawChara(g, x + 18, y + 71, 38, loopCounter_, 34, 100);
			apdat_.DrawChara(g, x + 194, y + 71, 39, loopCounter_, 34, 100);
		}
		
		private void DialogSpeedUpRender(kairo.unity.ui.Graphics g, int x, int y)
		{
			// Only the right-hand character of the build-invest layout is drawn, at the same spot.
			apdat_.DrawChara(g, x + 194, y + 71, 39, loopCounter_, 34, 100);
		}
		
		private void DialogButtonsRender(kairo.unity.ui.Graphics g, int x, int y)
		{
			int cnt = selectButtons_.Length;
			// Buttons are 94 px wide and start 120 px apart, so the row spans 120*cnt-26 px, from
			// the first button's left edge to the last button's right edge. With 2 buttons that is
			// 214 px, and the x passed in is replaced by a centered one.
			int w = (98 + 22) * cnt - 26;
			x = (AppData.WINDOW_SIZES[1][0] - w) / 2;
			y = 114;
			for (int i = 0; i < cnt; i++)
			{
				int touchX = x + (98 + 22) * i;
				int touchY = y;
				bool disable = false;
				// In dialog type 3 the second button is disabled once the train set passed as arg_
				// is placed.
				if (dialogType_ == 3 && i == 1)
				{
					TrainSet trainSet = arg_ as TrainSet;
					disable = trainSet.IsPlaced();
				}
				string buttonName = selectButtons_[i];
				// A caption of the form "[c<amount>]<label>" becomes a coin button. For example,
				// "[c50]Buy" loses "[c", then splits on "]" into "50" and "Buy", and
				// DrawCoinButton gets the label Buy and the amount 50.
				if (buttonName.StartsWith("[c"))
				{
					buttonName = StringUtil.Replace(buttonName, "[c", string.Empty);
					string[] tmp = StringUtil.Split(buttonName, "]");
					DrawCoinButton(g, tmp[1], int.Parse(tmp[0]), touchX, touchY, 0, 0);
				}
				else
				{
					DrawButton(g, selectButtons_[i], touchX, touchY, 94, 0, 0, null);
					// Only plain buttons get the dark overlay when disabled; coin buttons are
					// drawn as usual.
					if (disable)
					{
						Lib.FillAlpha(g, Lib.BLACK, touchX, touchY, 94, 24);
					}
				}
				// Disabled buttons get no touch area. When touchAnywhere_ is set, the single touch
				// registered after the loop takes the place of the per-button areas.
				if (!touchAnywhere_ && !disable)
				{
					GameView.AddTouch(g, 3, touchX, touchY, 94, 24, 131072 | i);
				}
			}
			if (dialogType_ == 3 && TutorialManager.GetInstance().GetTargetMenu() == 8)
			{
				// The tutorial marker sits just right of the first button's edge.
				// loopCounter_/10%2 switches between 0 and 1 every 10 frames, so it bobs by one
				// pixel.
				apdat_.resCom_.DrawSeb(g, x + 94 - 3 + loopCounter_ / 10 % 2, y + 3, 139);
			}
			if (touchAnywhere_)
			{
				GameView.AddTouch(2);
			}
		}
		
		private void DialogRankingBonusRender(kairo.unity.ui.Graphics g, int x, int y)
		{
			// After arg_ is substituted, text_ must hold two tab-separated parts: the bold title
			// line and the plain line drawn in the box below it.
			text_ = MyFormBase.LT(text_, (string)arg_);
			string[] tmp = StringUtil.Split(text_, "\t");
			string t = tmp[0];
			string m = tmp[1];
			FillBox(g, x + 32, y + 11, 150, 23, new int[]
			{
				MyFormBase.Color(187, 238, 108, 255),
				MyFormBase.Color(213, 245, 165, 255)
			});
			DrawStringBold(g, t, x + 32, y + 11, 150, 23, AppData.ColorWhite, 34, MyFormBase.Color(62, 92, 64, 255));
			FillBox(g, x + 32, y + 36, 150, 23, new int[]
			{
				MyFormBase.Color(199, 199, 199, 255),
				MyFormBase.Color(219, 219, 223, 255)
			});
			DrawString(g, m, x + 32, y + 36, 150, 23, 34, MyFormBase.Color(80, 80, 80, 255));
			apdat_.DrawChara(g, x + 15, y + 71, 41, loopCounter_, 34, 100);
			apdat_.DrawChara(g, x + 197, y + 71, 41, loopCounter_, 28, 100);
		}
		
		private void DialogHighSpeedModeRender(kairo.unity.ui.Graphics g, int x, int y)
		{
			BillingItem item = MyBilling.GetInstance().GetItem(1);
			string price = item.GetPrice();
			// If billing item 1 reports no price, a placeholder is shown instead.
			if (price.Length == 0 || price.Equals(string.Empty))
			{
				price = "￥---";
			}
			g.SetColor(AppData.ColorBlack);
			Lib.DrawString2(g, MyFormBase.LT(string.Empty, price), x, y + 12, DialogBoxWidth, DialogBoxHeight, 2, 10);
			g.PushFont(7);
			g.SetColor(AppData.ColorGray);
			g.DrawString("※部分机种无法进入高速模式", x + 107, y + 56, 2);
			g.PopFont();
			DrawSideCharas(g, x + 107, y + 71, 176, 37, frame_, 34);
		}
		
		private void InitEventNormal()
		{
		}
		
		/// <summary>
		/// Returning true keeps the event open; closing goes through Pop.
		/// </summary>
		private bool UpdateEventNormal()
		{
			apdat_.resCom_.seb[47].Frame();
			// While confirm is held, frame_ advances four steps per frame instead of one, so the
			// text from 0 reaches 40 in 10 frames rather than 40.
			int n = 1;
			if (canvas_.CheckKeyState(1048576))
			{
				n = 4;
			}
			for (int i = 0; i < n; i++)
			{
				frame_++;
				// frame_ is capped at 40. Only after that cap is reached does a confirm pulse
				// close the form.
				if (frame_ > 40)
				{
					frame_ = 40;
					if (canvas_.CheckKeyPulse(1048576))
					{
						return Pop();
					}
				}
			}
			return true;
		}
		
		private void DrawEventText(kairo.unity.ui.Graphics g, int x, int y)
		{
			x++;
			// The text panel sits 132 px below the event origin and is 228x76.
			y += 132;
			g.SetColor(255, 255, 255);
			Lib.FillBox(g, x, y, 228, 76, -1);
			// As frame_ goes from 0 to 40, the clip height eases from 0 to 76, so the text is
			// revealed from the top down.
			int renderHeight = Graph.Easing(0, 76, 40, frame_, 0);
			g.PushClip(x, y, 228, renderHeight);
			TextLayout.Draw(g, eventText_, x, y, 228, 76, Lib.GetColorOfRGB(30, 30, 30), 6, 34);
			g.PopClip();
			// The page-end sprite 47, whose animation the updates advance, appears only once the
			// reveal is complete.
			if (frame_ < 40)
			{
				GameView.AddTouch(6);
			}
			else
			{
				apdat_.resCom_.DrawSeb(g, x + 214, y + 68, 47);
				GameView.AddTouch(2);
			}
		}
		
		private void DrawEventHappy(kairo.unity.ui.Graphics g, int x, int y)
		{
			resEvent_.DrawSeb(g, x + 50, y + EventBgHeight, 0, 0);
			resEvent_.DrawSeb(g, x + EventBgWidth - 50, y + EventBgHeight, 0, 1);
		}
		
		private void DrawEventSad(kairo.unity.ui.Graphics g, int x, int y)
		{
			apdat_.DrawChara(g, x + 45, y + 88, 91, 0, 28, 100);
			apdat_.DrawChara(g, x + 90, y + 88, 91, 0, 34, 100);
			apdat_.DrawChara(g, x + 135, y + 88, 91, 0, 37, 100);
			apdat_.DrawChara(g, x + 180, y + 88, 91, 0, 38, 100);
			// The black alpha fill goes over the characters drawn just before it, darkening the
			// whole background.
			Lib.FillAlpha(g, Lib.BLACK, x, y, EventBgWidth, EventBgHeight);
		}
		
		private void InitEventNewCustomer()
		{
			// array1_[0] holds the index of the character to show.
			chara_ = apdat_.characters_[array1_[0]];
		}
		
		private void DrawEventNewCustomer(kairo.unity.ui.Graphics g, int x, int y)
		{
			resEvent_.DrawSeb(g, x + 115, y + 9, 4);
			apdat_.DrawHuman(g, x + 115, y + 9 + 50, 6, loopCounter_, chara_, 100, -1);
			apdat_.DrawChara(g, x + 35, y + 126, 41, loopCounter_, 34, 200);
			apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
		}
		
		private void InitEventPresent()
		{
			chara_ = apdat_.characters_[array1_[0]];
		}
		
		private void DrawEventPresent(kairo.unity.ui.Graphics g, int x, int y)
		{
			apdat_.resGame_.DrawSeb(g, x + 115, y + 35, 8);
			resEvent_.DrawSeb(g, x + 115, y, 6);
			apdat_.DrawChara(g, x + 45, y + 116, 43, loopCounter_, 28, 100);
			apdat_.DrawChara(g, x + 90, y + 116, 38, loopCounter_, 37, 100);
			apdat_.DrawHuman(g, x + 133, y + 116, 2, loopCounter_, chara_, 100, -1);
			apdat_.DrawFukidashi(g, "感谢您一如", Lib.GetColorOfRGB(44, 24, 15), x + 71, y + 68, 88, 20, 55, 34, false, 0);
		}
		
		private void InitEventRemovalRequest()
		{
			// A random chip model is shown. Soft label 3 is the one UpdateEventRemovalRequest
			// treats as cancel.
			chipModel_ = apdat_.chipModels_[Lib.Random(apdat_.chipModels_.Length)];
			base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
		}
		
		private bool UpdateEventRemovalRequest()
		{
			if (canvas_.CheckKeyPulse(1048576))
			{
				// The form is popped in the payment callback whatever the value of paid, so this
				// method returns true and leaves closing to the callback.
				apdat_.PayCost((int)RemovalRequestCost, 1, delegate(bool paid)
				{
					Pop();
				});
				return true;
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}
		
		private void DrawEventRemovalRequest(kairo.unity.ui.Graphics g, int x, int y)
		{
			resEvent_.DrawSeb(g, x + 115, y + 9, 4);
			if (chipModel_ != null)
			{
				// The 64x64 clip keeps the scaled model inside the sign frame drawn at the same
				// spot.
				g.ClipRect(x + 115 - 32 + 3, y + 9 + 3, 64, 64, true);
				DrawScaledChipModel(g, chipModel_, x + 115 - 15, y + 9 + 3 + 64 - 15 - 1, 50);
				g.PopClip();
			}
			apdat_.resBody_.DrawSeb(g, x + 199, y + 117, 6, loopCounter_);
			apdat_.DrawFukidashi(g, "既往支持", Lib.GetColorOfRGB(44, 24, 15), x + 199 - 28, y + 117 - 30 - 16, 50, 20, 20, 34, false, 0);
			int bx = x + 23;
			int by = y + 159;
			// The 30x17 clip above (bx,by) shows only the upper part of the character.
			g.PushClip(bx - 15, by - 27, 30, 17);
			apdat_.DrawChara(g, bx, by, 38, 0, 28, 100);
			g.PopClip();
			string t = "费用";
			string c = ": ";
			string m = MyFormBase.Comma(RemovalRequestCost);
			string s = t + c + m;
			Font font = g.GetFont();
			int w = font.StringWidth(s);
			g.SetColor(45, 45, 45);
			bx = x + 115;
			by = y + 134;
			g.DrawString(s, bx, by, 2);
			bx = x + 1;
			by = y + 151;
			Lib.FillBox(g, bx, by, 228, 57, Lib.GetColorOfRGB(237, 237, 237));
			g.SetColor(45, 45, 45);
			g.DrawString("放弃委托", bx + 114, by + 8, 2);
			int btnX = bx + 114 - 47;
			int btnY = by + 29;
			DrawButton(g, "決定", btnX, btnY, 94, 0, 0, null);
			// The decide button uses touch code 131072, the same code DialogButtonsRender gives
			// its first button.
			GameView.AddTouch(g, 3, btnX, btnY, 94, 24, 131072);
		}
		
		/// <summary>
		/// This event has two phases in array1_[0]. Phase 0 shows the success screen. A confirm
		/// press at frame_ 40 sets frame_ back to 0, picks eventText_ from array1_[1] and moves to
		/// phase 1. It returns at once, so the same press cannot also close the form. Phase 1
		/// closes on the next confirm press at 40.
		/// </summary>
		private bool UpdateEventResearchComplete()
		{
			apdat_.resCom_.seb[47].Frame();
			int n = 1;
			if (canvas_.CheckKeyState(1048576))
			{
				n = 4;
			}
			for (int i = 0; i < n; i++)
			{
				if (array1_[0] == 0)
				{
					frame_++;
					if (frame_ > 40)
					{
						frame_ = 40;
						if (canvas_.CheckKeyPulse(1048576))
						{
							frame_ = 0;
							if (array1_[1] == 0)
							{
								eventText_ = MyFormBase.LT("新的设备「<0>」发现!", "拉面屋");
							}
							else if (array1_[1] == 1)
							{
								eventText_ = MyFormBase.LT("", 10L);
							}
							array1_[0] = 1;
							return true;
						}
					}
				}
				else if (array1_[0] == 1)
				{
					frame_++;
					if (frame_ > 40)
					{
						frame_ = 40;
						if (canvas_.CheckKeyPulse(1048576))
						{
							return Pop();
						}
					}
				}
			}
			return true;
		}
		
		private void DrawEventResearchComplete(kairo.unity.ui.Graphics g, int x, int y)
		{
			if (array1_[0] == 0)
			{
				resEvent_.DrawSeb(g, x + 115, y + 9, 4);
				apdat_.DrawChara(g, x + 115, y + 9 + 51, 38, loopCounter_, 34, 100);
				apdat_.DrawFukidashi(g, "成功做到了", AppData.ColorBlack, x + 115 - 40, y + 9 + 5 + loopCounter_ / 10 % 2, 82, 21, 49, 34, true, 0);
				apdat_.DrawChara(g, x + 35, y + 126, 41, loopCounter_, 34, 200);
				apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
			}
			else if (array1_[0] == 1)
			{
				if (array1_[1] == 0)
				{
					resEvent_.DrawSeb(g, x + 115, y + 9, 4);
					chipModel_ = apdat_.chipModels_[172];
					int n = 100;
					// Models larger than one cell are drawn at 50 percent. The offsets scale with
					// n: at 100 the draw point is x+85, y+47, and at 50 it is x+100, y+62.
					if (chipModel_.sizeWidth_ > 1 || chipModel_.sizeHeight_ > 1)
					{
						n = 50;
					}
					g.ClipRect(x + 115 - 32, y + 9 + 3, 64, 64, true);
					DrawScaledChipModel(g, chipModel_, x + 115 - 30 * n / 100, y + 9 + 3 + 64 - 29 * n / 100, n);
					g.PopClip();
					apdat_.DrawFukidashi(g, "新发现", AppData.ColorBlack, x + 115 - 40, y + 9 + 5 - 13 + loopCounter_ / 10 % 2, 82, 21, 49, 34, true, 0);
					apdat_.DrawChara(g, x + 35, y + 126, 41, loopCounter_, 34, 200);
					apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
				}
				else
				{
					if (array1_[1] == 1)
					{
						// Ten item icons go in a 5x2 grid with 33 px columns and 35 px rows. For
						// k=7 that is column 2, row 1, at x+101, y+62.
						for (int k = 0; k < 10; k++)
						{
							int itemX = x + 35 + k % 5 * 33;
							int itemY = y + 27 + k / 5 * 35;
							DrawItemIcon(g, apdat_.itemData_[k], itemX, itemY, false, true, false, true);
						}
					}
				}
			}
		}
		
		private void InitEventOpening()
		{
			// Positions and speeds are fixed point with 4096 units per pixel. x is shifted 40960
			// units (10 px) left, and y starts about 163840 units (40 px) above the top.
			gameObjects_ = new GameObject[128];
			for (int i = 0; i < gameObjects_.Length; i++)
			{
				gameObjects_[i] = new GameObject();
				GameObject o = gameObjects_[i];
				o.x_ = AppData.Random(1064960) - 40960;
				o.y_ = AppData.Random(30) - 163840;
				o.speed_ = AppData.Random(24576) + 4096;
				o.sebLine_ = AppData.Random(5);
				// Each particle starts on a random animation frame and line, so they do not
				// flutter in step.
				o.sebFrame_ = AppData.Random(resEvent_.seb[3].GetMaxFrame());
			}
		}
		
		private bool UpdateEventOpening()
		{
			int gameH = view_.GetGameHeight();
			for (int i = 0; i < gameObjects_.Length; i++)
			{
				GameObject o = gameObjects_[i];
				// Particles that have fallen below the game height are skipped from then on, both
				// here and in the draw.
				if (o.y_ / 4096 > gameH)
				{
					continue;
				}
				// The fall step is speed times sin squared, so it pulses with the animation frame
				// and is never negative; particles never move up.
				float s = FastMath.Sin((float)(o.sebFrame_ * 8 * 2));
				o.y_ += (int)((float)o.speed_ * s * s);
				// The animation advances speed/4096/2+1 frames: a speed of 4096 gives 1 per frame,
				// and 28671 gives 6/2+1 = 4.
				o.sebFrame_ += o.speed_ / 4096 / 2 + 1;
				int sebMax = resEvent_.seb[3].GetMaxFrame() - 1;
				// Frames past the last one wrap back. With sebMax 9, frame 11 becomes 2.
				if (o.sebFrame_ > sebMax)
				{
					o.sebFrame_ -= sebMax;
				}
			}
			if (canvas_.CheckKeyPulse(1048576))
			{
				return Pop();
			}
			return true;
		}
		
		private void DrawEventOpening(kairo.unity.ui.Graphics g, int x, int y)
		{
			// The window is ended and the origin reset so the opening scene covers the whole game
			// area, not the window.
			view_.EndWindow();
			g.PushOrigin(0, 0, false);
			int gw = view_.GetGameWidth();
			int gh = view_.GetGameHeight();
			g.SetColor(127, 213, 255);
			// The sky fill leaves the bottom 80 px for the ground sprite, which is anchored to the
			// bottom edge.
			g.FillRect(x, y, gw, gh - 80);
			resEvent_.DrawSebAnchor(g, x, gh, 11, 64);
			int bx = x + 24;
			int by = y + 19;
			resEvent_.DrawSeb(g, bx, by, 10);
			g.SetColor(117, 82, 115);
			g.DrawString(eventText_, bx + 97, by + 21, 34);
			apdat_.DrawChara(g, x + 100, gh - 67, 43, loopCounter_, 28, 100);
			apdat_.DrawChara(g, x + 123, gh - 67, 38, loopCounter_, 37, 100);
			apdat_.DrawChara(g, x + 146, gh - 67, 38, loopCounter_, 38, 100);
			for (int j = 0; j < 4; j++)
			{
				apdat_.DrawChara(g, x + 11 + j * 17, gh - 56, 43, loopCounter_ + j % 2 * 10, 34, 100);
				apdat_.DrawChara(g, x + 178 + j * 17, gh - 56, 44, loopCounter_ + j % 2 * 10, 34, 100);
			}
			resEvent_.DrawSeb(g, x + gw / 2, gh - 65, 9);
			for (int j = 0; j < gameObjects_.Length; j++)
			{
				GameObject o = gameObjects_[j];
				if (o.y_ / 4096 > gh)
				{
					continue;
				}
				float s = FastMath.Sin((float)(o.sebFrame_ * 8 * 2));
				float n = FastMath.Cos((float)(o.sebFrame_ * 8 * 2));
				// The sideways sway uses cos of the same angle, with amplitude (5-speed/4096)*5.
				// Speed 4096 sways 20 px and speed 16384 sways 5 px, so slower particles sway
				// more.
				int x2 = o.x_ / 4096 + (int)(-n * (float)((4 - o.speed_ / 4096 + 1) * 5));
				int y2 = o.y_ / 4096 + (int)(s * s * 5);
				Lib.DrawSebLine(g, resEvent_, x2, y2, 3, o.sebFrame_, o.sebLine_);
			}
			GameView.AddTouch(2);
			g.PopOrigin();
		}
		
		private void InitEventBuildingLevelUp()
		{
			int id = array1_[0];
			ChipModel cm = apdat_.chipModels_[id];
			// ary1_ collects rows of {name, new value, unit, "+delta"} for
			// DrawEventBuildingLevelUpText to list.
			ary1_ = new Vector();
			for (int i = 0; i < 6; i++)
			{
				// Parameter 2 is listed only for models with rewardType_ 1.
				if (i == 2 && cm.rewardType_ != 1)
				{
					continue;
				}
				// The old value is read at level_-1. Only parameters that rose are listed: for
				// example, 120 going to 150 adds "+30".
				int oldValue = cm.GetParam(i, cm.level_ - 1);
				int newValue = cm.GetParam(i);
				int deltaValue = newValue - oldValue;
				if (deltaValue > 0)
				{
					ary1_.Add(new string[]
					{
						ChipModel.PARAM_NAMES[i],
						MyFormBase.Comma(newValue),
						ChipModel.PARAM_UNITS[i],
						"+" + deltaValue
					});
				}
			}
		}
		
		private void DrawEventBuildingLevelUp(kairo.unity.ui.Graphics g, int x, int y)
		{
			resEvent_.DrawSeb(g, x + 115, y + 9, 4);
			int id = array1_[0];
			chipModel_ = apdat_.chipModels_[id];
			int n = 100;
			if (chipModel_.sizeWidth_ > 1 || chipModel_.sizeHeight_ > 1)
			{
				n = 50;
			}
			g.ClipRect(x + 115 - 32, y + 9 + 3, 64, 64, true);
			DrawScaledChipModel(g, chipModel_, x + 115 - 30 * n / 100, y + 9 + 3 + 64 - 29 * n / 100, n);
			g.PopClip();
			apdat_.resCom_.DrawSebAnchor(g, x + 115, y - 2, 87, 2);
			int bx = x + 75;
			int by = y + 83;
			Lib.FillBox(g, bx, by, 80, 20, new int[]
			{
				MyFormBase.Color(55, 86, 15, 255),
				MyFormBase.Color(182, 232, 120, 255),
				MyFormBase.Color(138, 198, 88, 255)
			});
			g.SetColor(AppData.ColorBlack);
			// The level is substituted into the <0> slot of the template.
			g.DrawString(MyFormBase.LT("Lv<0>", chipModel_.level_), bx + 40, by + 10, 34);
			int ct = chipModel_.levelTermChara_;
			apdat_.DrawHuman(g, x + 27, y + 126, 1, loopCounter_, ct);
			DrawFukidashi(g, "很好用", x + 36, y + 100 + loopCounter_ / 10 % 2, MyFormBase.Color(39, 81, 129, 255));
			apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 100);
		}
		
		private void DrawEventBuildingLevelUpText(kairo.unity.ui.Graphics g, int x, int y)
		{
			int id = array1_[0];
			ChipModel cm = apdat_.chipModels_[id];
			x++;
			y += 132;
			Lib.FillBox(g, x, y, 228, 76, AppData.ColorWhite);
			// This panel reveals its text with the same 40-frame easing as DrawEventText.
			int renderHeight = Graph.Easing(0, 76, 40, frame_, 0);
			g.PushClip(x, y, 228, renderHeight);
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			// The name and the level are joined with a tab so that they fill <0> and <1> in the
			// template.
			g.DrawString(MyFormBase.LT("<0>升级到Lv<1>了！", cm.name_ + "\t" + cm.level_), x + 114, y + 8, 2);
			int listX = 25;
			int listY = y + 28;
			for (int i = 0; i < ary1_.Size(); i++)
			{
				string[] param = ary1_.ElementAt(i) as string[];
				string name = param[0];
				string value = param[1];
				string unit = param[2];
				string delta = param[3];
				// Rows fill two columns 105 px apart, with rows 14 px apart. For i=3 that is
				// column 1 at x 130, on the second row.
				int colX = listX + i % 2 * 105;
				int rowY = listY + i / 2 * 14;
				g.SetColor(AppData.ColorBlue);
				g.DrawString(name, colX, rowY);
				g.SetColor(AppData.ColorBlack);
				// The value and the unit are both drawn at colX+66 with different anchors, so they
				// meet at that point.
				g.DrawString(value, colX + 66, rowY, 4);
				g.DrawString(unit, colX + 66, rowY);
				g.SetColor(AppData.ColorYellow);
				g.DrawStringBold(delta, colX + 90, rowY, AppData.ColorBlack, 2);
			}
			g.PopFont();
			g.PopClip();
			if (frame_ < 40)
			{
				GameView.AddTouch(6);
			}
			else
			{
				apdat_.resCom_.DrawSeb(g, x + 214, y + 68, 47);
				GameView.AddTouch(2);
			}
		}
		
		private void InitEventRankingAchievement()
		{
			// With no array or an empty array, mapData_ is left as it was, and the draw skips the
			// map banner when it is null.
			if (array1_ != null && array1_.Length > 0)
			{
				mapData_ = apdat_.mapList_[array1_[0]];
			}
		}
		
		/// <summary>
		/// This update never closes the form itself.
		/// </summary>
		private bool UpdateEventRankingAchievement()
		{
			return true;
		}
		
		private void DrawEventRankingAchievement(kairo.unity.ui.Graphics g, int x, int y)
		{
			apdat_.DrawHuman(g, x + 92, y + 102, 1, loopCounter_, 8);
			apdat_.DrawHuman(g, x + 138, y + 102, 2, loopCounter_, 8);
			apdat_.DrawHuman(g, x + 69, y + 107, 1, loopCounter_, 8);
			apdat_.DrawHuman(g, x + 161, y + 107, 2, loopCounter_, 8);
			resEvent_.DrawSeb(g, x + 50, y + EventBgHeight, 0, 0);
			resEvent_.DrawSeb(g, x + EventBgWidth - 50, y + EventBgHeight, 0, 1);
			if (mapData_ != null)
			{
				IntExtensions.DrawSebImg(apdat_.resCom_, g, x + 85, y + 12, 64, mapData_.imgId_, 0, -1);
				apdat_.resCom_.DrawSeb(g, x + 85 + 17, y + 12 + 3, 65);
				g.SetColor(89, 172, 216);
				g.DrawLine(x + 85, y + 12, x + 85, y + 12 + 84, 1);
				Lib.FillAlpha(g, Lib.BLACK, x, y + 103, EventBgWidth, 19);
				g.SetColor(AppData.ColorWhite);
				g.DrawStringBold(MyFormBase.LT("新的地图 <0>", mapData_.name_), x + 115, y + 103 + 3, AppData.ColorBlack, 2);
			}
		}
		
		private void InitEventNewBuilding()
		{
			// array1_[0] is the chip model id. DrawEventNewBuilding also reads array1_[1], where 0
			// picks the new-discovery caption and anything else picks the added caption.
			chipModel_ = apdat_.chipModels_[array1_[0]];
		}
		
		private bool UpdateEventNewBuilding()
		{
			apdat_.resCom_.seb[47].Frame();
			int n = 1;
			if (canvas_.CheckKeyState(1048576))
			{
				n = 4;
			}
			for (int i = 0; i < n; i++)
			{
				frame_++;
				if (frame_ > 40)
				{
					frame_ = 40;
					if (canvas_.CheckKeyPulse(1048576))
					{
						return Pop();
					}
				}
			}
			return true;
		}
		
		private void DrawEventNewBuilding(kairo.unity.ui.Graphics g, int x, int y)
		{
			resEvent_.DrawSeb(g, x + 115, y + 9, 4);
			int n = 100;
			if (chipModel_.sizeWidth_ > 1 || chipModel_.sizeHeight_ > 1)
			{
				n = 50;
			}
			g.ClipRect(x + 115 - 32, y + 9 + 3, 64, 64, true);
			DrawScaledChipModel(g, chipModel_, x + 115 - 30 * n / 100, y + 9 + 3 + 64 - 29 * n / 100, n);
			g.PopClip();
			string s = array1_[1] == 0 ? "新发现" : "追加!";
			apdat_.DrawFukidashi(g, s, AppData.ColorBlack, x + 115 - 40, y + 9 + 5 - 13 + loopCounter_ / 10 % 2, 82, 21, 49, 34, true, 0);
			apdat_.DrawChara(g, x + 35, y + 126, 41, loopCounter_, 34, 200);
			apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
		}
		
		private void InitEventNewTrain()
		{
			// array1_[0] is an index into the car models.
			carModel_ = apdat_.carModels_[array1_[0]];
		}
		
		private bool UpdateEventNewTrain()
		{
			apdat_.resCom_.seb[47].Frame();
			// This uses the same 40-frame count as the other events, four steps per frame while
			// confirm is held, and closes on confirm once frame_ reaches 40.
			int n = 1;
			if (canvas_.CheckKeyState(1048576))
			{
				n = 4;
			}
			for (int i = 0; i < n; i++)
			{
				frame_++;
				if (frame_ > 40)
				{
					frame_ = 40;
					if (canvas_.CheckKeyPulse(1048576))
					{
						return Pop();
					}
				}
			}
			return true;
		}
	}
}
