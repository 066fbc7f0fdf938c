/*
 * Draws the rows, boxes and backgrounds of the secondary screens and applies the rewards of mails
 * that the player opens. Most methods are per-row renderers that a scroll list calls with a row
 * index and a position, and they read the rows from the shared lists ary1_, ary2_, aryList_ and
 * textTable_, which must be filled before the list draws. The shared counters loopCounter_,
 * frame2_, select_, page_ and processStep_ drive the animation, the highlighting and which list is
 * shown. Some renderers also change state as they draw, by setting deleteNew_ on research rows and
 * car models. OnMailButtonClicked takes a mail, runs its rewards through apdat_ and removes it
 * from MailManager.
 */
using game;
using surface;
using ext.util;
using kairo.unity;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using main;
using java.lang;
using java.util;
using Property = kairo.unity.util.Property;
using kairo.unity.surface;

namespace form
{
	/// <summary>
	/// 従来のフォームリストと別枠で管理しているフォーム。
	/// </summary>
	public partial class SubForm : MyFormBase, JRunnable
	{
		// メール数を表示する描画処理。
		private void DrawMailsNumBoxList(Graphics g, int x, int y)
		{
			// Draws one counter box per mail type 0 to 2, set 70 pixels apart, so box i sits at x
			// + i * 70.
			for (int i = 0; i < 3; i++)
			{
				int x2 = x + i * 70;
				int y2 = y;
				DrawMailsNumBox(g, x2, y2, i, game.MailManager.GetMailsNumTypeOf(i));
			}
		}

		// [メールを選択]、[メールボックス]画面：メールリストの描画処理。
		// リストが空でも呼ばれることがある。
		private void MailBoxListBoxRender(Graphics g, int index, int x, int y)
		{
			// DrawMailListBox returns on a missing mail, which is why an empty list draws nothing
			// here.
			DrawMailListBox(g, index, x, y);
		}

		private void DrawMailListBox(Graphics g, int index, int x, int y)
		{
			// GetMail can return null for an index with no mail, and then the row is left blank.
			Mail mail = game.MailManager.GetMail(index);
			if (mail == null)
			{
				return;
			}

			MailData mailData = mail.mailData_;
			// The year and month are stored from zero and shown from one, so month_ 0 is shown as
			// month 1.
			int year = mail.year_ + 1;
			int month = mail.month_ + 1;
			Lib.FillBox(g, x, y, 218, 22, new int[2] { Color(196, 196, 196, 255), AppData.ColorWhite });
			g.SetColor(AppData.ColorLightGray);
			// The two numbers go to LT as one tab-separated string, in the order of the
			// placeholders <0> and <1>.
			g.DrawString(LT("<0>年<1>月", year + "\t" + month), x + 8, y + 6);
			// The portrait slot depends on the mail type: types 0 and 1 draw a clipped character,
			// type 2 draws a fixed sprite, and any other type leaves the slot empty.
			if (mailData.type_ == 0)
			{
				g.ClipRect(x + 61, y + 1, 30f, 20f);
				Character charaData = mail.charaData_;
				// A character with id 0 is drawn with DrawChara, one with an event image with
				// DrawEventChara, and every other one with DrawHuman.
				if (charaData.id_ == 0)
				{
					apdat_.DrawChara(g, x + 77, y + 27, 38, loopCounter_, 28);
				}
				else if (charaData.imgId_ != -1)
				{
					apdat_.DrawEventChara(g, x + 77, y + 27, charaData, false);
				}
				else
				{
					apdat_.DrawHuman(g, x + 77, y + 27, 1, loopCounter_, charaData);
				}

				g.PopClip();
			}
			else if (mailData.type_ == 1)
			{
				g.ClipRect(x + 66, y + 1, 20f, 20f);
				apdat_.DrawHuman(g, x + 77, y + 27, 1, loopCounter_, mail.charaData_);
				g.PopClip();
			}
			else if (mailData.type_ == 2)
			{
				apdat_.resCom_.DrawSeb(g, x + 65, y + 1, 89);
			}

			string text;
			if (mailData.type_ == 2)
			{
				// For type 2 the subject is the news title whose index is the second value of the
				// first script entry, and it is drawn in blue and not black.
				int newsIndex = mailData.script_[0][1];
				text = apdat_.news_[newsIndex].title_;
				g.SetColor(AppData.ColorBlue);
			}
			else
			{
				text = mailData.name_;
				g.SetColor(AppData.ColorBlack);
			}

			g.PushFont(10);
			// The subject is clipped to a 123-pixel strip, so long subjects are cut off before the
			// marker area.
			g.ClipRect(x + 92, y + 1, 123f, 20f);
			g.DrawString(text, x + 92, y + 11, 32);
			g.PopClip();
			g.PopFont();
			// The marker is drawn only on the selected row and only while frame2_ is above zero.
			if (frame2_ > 0 && index == select_)
			{
				apdat_.resCom_.DrawSeb(g, x + 198, y + 8, 2);
			}

			// A read mail is dimmed unless its category is 0, so category 0 mails never look read.
			if (mail.read_ && mailData.category_ != 0)
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, 218, 22);
			}
		}

		private void OnMailButtonClicked(Mail mail)
		{
			MailData mailData = mail.mailData_;
			// Category 2 grants a research result and category 3 runs the mail's own script. No
			// other category does anything here.
			if (mailData.category_ == 2)
			{
				ResearchData researchData = mail.researchData_;
				int param = -1;
				// param is taken only when the first script entry has opcode 15, and otherwise
				// stays -1, which later turns off the extra event.
				if (mailData.script_.Length > 0)
				{
					int[] entry = mailData.script_[0];
					if (entry[0] == 15)
					{
						param = entry[1];
					}
				}

				// itemReceived_ is set before any script runs, whatever the research type.
				mail.itemReceived_ = true;
				if (researchData.type_ == 1)
				{
					apdat_.ExecuteScript(new int[3] { 29, researchData.id_, param });
				}
				else if (researchData.type_ == 0)
				{
					apdat_.ExecuteScript(new int[3] { 28, researchData.id_, param });
				}
				else if (researchData.type_ == 2)
				{
					// Type 2 reads bonus slots 0, 6 and 3. For example, with slots {3, _, -1, 20,
					// _, _, 500}, every character in state 1 gets 3 extra property, the population
					// grows by 500, the route points grow by 20, and no script runs because slot 2
					// is -1.
					int property = researchData.bonusValues_[0];
					int population = researchData.bonusValues_[6];
					int routePoint = researchData.bonusValues_[3];
					for (int i = 0; i < apdat_.characters_.Length; i++)
					{
						Character character = apdat_.characters_[i];
						if (character.state_ == 1)
						{
							character.AddExtraProperty(property);
						}
					}

					int currentPopulation = apdat_.save_.ints[18];
					// The completion form is pushed before the script, the population and the
					// route points change, so it is created from the bonus values alone and not
					// from the updated totals.
					apdat_.Push(CreateTownDevelopComplete(property, population, routePoint, currentPopulation));
					int residentId = researchData.bonusValues_[2];
					if (residentId != -1)
					{
						apdat_.ExecuteScript(new int[2] { 27, residentId });
					}

					apdat_.AddPopulation(population);
					apdat_.AddRoutePoint(routePoint);
					if (param != -1)
					{
						apdat_.Push(MakeGetEvent(5, param, 1, false));
					}
				}

				// Every category 2 mail is removed once it is handled, including one with an
				// unknown research type.
				MailManager.RemoveMail(mail);
			}
			else if (mailData.category_ == 3)
			{
				// A category 3 mail stays in the box after its script runs unless Check(1) holds.
				MailManager.ExecScript(mail, true);
				if (mailData.Check(1))
				{
					MailManager.RemoveMail(mail);
				}
			}
		}

		// 画面 [ResearcherLevelUp] [行先選択、得意分野を選んだ場合]、[研究室に入って、得意分野と
		// アイテムを選んだ場合] の「追加」ボタンの処理
		private void DrawResearcherLevelUpItemIcon(Graphics g, int x, int y, int itemId, bool addable)
		{
			// An itemId of -1 is an empty slot, drawn as a green box in place of an item icon.
			if (itemId == -1)
			{
				Lib.FillBox(g, x, y, 32, 32, new int[2]
				{
					Color(60, 133, 78, 255),
					Color(167, 229, 181, 255)
				});
				if (addable)
				{
					g.SetColor(AppData.ColorWhite);
					g.DrawString("追加", x + 16, y + 16, 34);
				}

				// The dark overlay is drawn after the label, so an empty slot always looks dimmed,
				// even when it can take an item.
				Lib.FillAlpha(g, Lib.BLACK, x, y, 32, 32);
			}
			else
			{
				ItemData item = apdat_.itemData_[itemId];
				DrawItemIcon(g, item, x, y, false, false, false, false);
			}
		}

		// 画面 [ResearcherLevelUp] [行先選択、得意分野を選んだ場合]、[研究室に入って、得意分野と
		// アイテムを選んだ場合]：アイテムリストを描画する。
		// 現状、リストが空の時は呼ばれないと思われる。
		private void ResearcherLevelUpItemListBoxRender(Graphics g, int index, int x, int y)
		{
			// Each row is an ItemData from ary1_. A different element type would give null from
			// the as-cast.
			DrawItemIcon(g, ary1_.ElementAt(index) as ItemData, x, y, true, true, false, true);
		}

		// 画面 [TrainDevelopSelect] リスト
		private void TrainDevelopListBoxRender(Graphics g, int index, int x, int y)
		{
			// Page 0 lists the development projects from ary1_, and any other page lists the
			// invest-term rows from ary2_, which also get the row index.
			if (this.page_ == 0)
			{
				ResearchData research = ary1_.ElementAt(index) as ResearchData;
				DrawTrainDevelopBox(g, x, y, research);
			}
			else
			{
				ResearchData research = ary2_.ElementAt(index) as ResearchData;
				DrawInvestTermBox(g, index, x, y, research);
			}
		}

		// 画面 [TrainDevelopSelect] リストの中の各行
		private void DrawTrainDevelopBox(Graphics g, int x, int y, ResearchData research)
		{
			// Drawing a row is enough to set deleteNew_, so a row shown once is flagged at once.
			// The new_ badge below still appears in this same pass.
			research.deleteNew_ = true;
			CarModel carModel = apdat_.carModels_[research.dataId_];
			Lib.FillBox(g, x, y, 216, 36, new int[2]
			{
				Color(193, 193, 193, 255),
				AppData.ColorWhite
			});
			int x2 = x + 2;
			int y2 = y + 2;
			Lib.FillBox(g, x2, y2, 50, 32, Color(184, 204, 185, 255));
			g.ClipRect(x2, y2, 50f, 32f);
			apdat_.DrawCar(g, x2 + 32, y2 + 27, carModel.seb_, 2, carModel, 25);
			g.PopClip();
			if (carModel.state_ == 1)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("所有完成", x2 + 25, y2 + 21, 2);
				g.PopFont();
			}

			if (research.new_)
			{
				apdat_.resCom_.DrawSeb(g, x2 + 1, y2 + 21, 65);
			}

			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("#<0>", research.number_), x + 78, y + 6, 4);
			g.DrawString(research.name_, x + 85, y + 6);
			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(LT("所要:<0>", LT("<0>时间", research.periodHour_)), x + 56, y + 21);
			g.PopFont();
			// The cost is drawn with font 26 when CheckPoint says the player can pay and with font
			// 112 when not.
			int font = apdat_.CheckPoint(research.cost_) ? 26 : 112;
			int width = apdat_.DrawNumImage(g, Comma(research.cost_), font, x + 209, y + 22, 4);
			// The number ends at x + 209, so the currency icon goes just left of its width. For
			// example, a number 30 pixels wide puts the icon at x + 177.
			DrawCurrencyIcon(g, research.currency_, x + 209 - width - 2, y + 20, 4);
		}

		// 画面 [TownDevelopSelect] リスト
		private void TownDevelopListBoxRender(Graphics g, int index, int x, int y)
		{
			if (page_ == 0)
			{
				ResearchData research = ary1_.ElementAt(index) as ResearchData;
				DrawTownDevelopBox(g, x, y, research);
			}
			else
			{
				ResearchData research = ary2_.ElementAt(index) as ResearchData;
				DrawInvestTermBox(g, index, x, y, research);
			}
		}

		// 画面 [TownDevelopSelect] 街開発リストの中の各行
		private void DrawTownDevelopBox(Graphics g, int x, int y, ResearchData research, bool rect = true)
		{
			// The rows are built like the train rows, but the cost is checked with CheckMoney and
			// gets the 万 suffix.
			research.deleteNew_ = true;
			Lib.FillBox(g, x, y, 216, 36, AppData.ColorWhite);
			// Passing rect as false leaves out the grey border, for uses where the box stands
			// alone.
			if (rect)
			{
				g.SetColor(193, 193, 193);
				g.DrawRect2(x, y, 216f, 36f);
			}

			// research.chara_ indexes apdat_.characters_ directly, so it must be a valid character
			// index.
			Character character = apdat_.characters_[research.chara_];
			apdat_.DrawHuman(g, x + 17, y + 35, 1, loopCounter_, character);
			if (research.new_)
			{
				apdat_.resCom_.DrawSeb(g, x + 4, y + 24, 65);
			}

			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("#<0>", research.number_), x + 47, y + 6, 4);
			g.DrawString(research.name_, x + 55, y + 6);
			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(LT("所要:<0>", LT("<0>时间", research.periodHour_)), x + 34, y + 24);
			g.PopFont();
			int font = apdat_.CheckMoney(research.cost_) ? 26 : 112;
			int width = apdat_.DrawNumImage(g, LT("<0>万", Comma(research.cost_)), font, x + 209, y + 24, 4);
			DrawCurrencyIcon(g, research.currency_, x + 209 - width - 2, y + 22, 4);
		}

		// 街開発の効果を表示する枠
		private void DrawTownDevelopEffectBox(Graphics g, int x, int y, string effect)
		{
			// A null effect draws a plain dark box with no text, as an empty effect slot.
			if (effect == null)
			{
				Lib.FillBox(g, x, y, 107, 15, Color(112, 90, 78, 255));
			}
			else
			{
				Lib.FillBox(g, x, y, 107, 15, new int[3]
				{
					Color(235, 189, 167, 255),
					Color(255, 205, 151, 255),
					Color(255, 189, 116, 255)
				});
				g.SetColor(AppData.ColorBrown);
				g.DrawString(effect, x + 53, y + 7 + 1, 34);
			}
		}

		// 画面 [TargetCustomerSelect]：お客さんリストの描画処理。
		private void DrawTargetCustomerSelectListRender(Graphics g, int index, int x, int y)
		{
			// An id of -1 leaves chara null, and DrawCustomerListBox gets null for that row.
			int targetCustomerId = apdat_.GetTargetCustomerId(index);
			Character chara = null;
			if (targetCustomerId != -1)
			{
				chara = apdat_.characters_[targetCustomerId];
			}

			int offsetY = 0;
			// During step 1 each row runs a 10-frame fade-and-drop that starts 2 frames after the
			// row above it. The row fades out and moves down 10 pixels over 5 frames, then fades
			// back in and rises over the next 5. For example, with frame2_ at 7, row 1 gets rowFrame =
			// 5 and starts the return phase.
			if (processStep_ == 1)
			{
				int rowFrame = frame2_ - index * 2;
				int alpha;
				// Rows whose start lies ahead of frame2_ get a negative rowFrame and fall into the
				// first branch.
				if (rowFrame < 5)
				{
					alpha = Graph.Easing(255, 0, 5, rowFrame);
					offsetY = Graph.Easing(0, 10, 5, rowFrame);
				}
				else
				{
					int returnFrame = rowFrame - 5;
					alpha = Graph.Easing(0, 255, 5, returnFrame);
					offsetY = Graph.Easing(10, 0, 5, returnFrame);
				}

				g.SetRenderMode(1, alpha);
			}

			DrawCustomerListBox(g, index, x, y + offsetY, chara);
			if (processStep_ == 1)
			{
				// The render mode is reset after the row, so the alpha set for one row does not
				// carry over to the next.
				g.SetRenderMode();
			}
		}

		// 画面 [TargetCustomerSelect]：「おまかせ」ボタン
		private void DrawTargetCustomerAutoSelectButton(Graphics g, int x, int y)
		{
			DrawButtonBase(g, x, y, 94);
			apdat_.resCom_.DrawSeb(g, x + 3, y + 5, 50);
			apdat_.DrawNumImage(g, 5L, 26, x + 21, y + 11, 4);
			g.SetColor(AppData.ColorBlack);
			g.DrawString("おまかせ", x + 47, y + 12, 34);
			g.ClipRect(x + 76, y + 1, 17f, 20f);
			apdat_.DrawChara(g, x + 83, y + 29, 39, loopCounter_, 28);
			g.PopClip();
			// The touch area is registered with the same 94 by 24 size as the drawn button.
			GameView.AddButton(g, 0, x, y, 94, 24, 3, 147);
		}

		// 図鑑リスト
		private void CarPictureBookListRender(Graphics g, int index, int x, int y)
		{
			// aryList_ holds one list per page, and page_ picks which one the rows come from.
			CarModel model = aryList_[page_].ElementAt(index) as CarModel;
			DrawCarModelBox(g, x, y, model);
		}

		// 図鑑リストの各項目
		private void DrawCarModelBox(Graphics g, int x, int y, CarModel model)
		{
			Lib.FillBox(g, x, y, 220, 60, new int[2]
			{
				Color(167, 171, 163, 255),
				Color(231, 231, 231, 255)
			});
			int x2 = x + 1;
			int y2 = y + 1;
			Lib.FillBox(g, x2, y2, 70, 58, Color(141, 225, 122, 255));
			apdat_.DrawCar(g, x2 + 48, y2 + 51, model.seb_, 2, model, 50);
			if (model.new_)
			{
				apdat_.resCom_.DrawSeb(g, x2, y2, 65);
			}

			int x3 = x + 71;
			int y3 = y + 1;
			g.SetColor(AppData.ColorBlack);
			g.DrawString(model.name_, x3 + 3, y3 + 5);
			DrawCarParams(g, x3 + 3, y3 + 20, model, 0);
			// deleteNew_ is set after the new_ badge is drawn, so the badge shows in the first
			// pass in which the model appears.
			model.deleteNew_ = true;
		}

		// マップレベルアップのボーナス表示枠
		private void DrawMapLevelUpBonusBox(Graphics g, string str, int x, int y, bool coin)
		{
			Lib.FillBox(g, x, y, 229, 22, new int[2]
			{
				Color(121, 150, 130, 255),
				Color(28, 32, 32, 255)
			});
			// The coin flag picks which icon is drawn on the left.
			if (coin)
			{
				apdat_.resCom_.DrawSeb(g, x + 20, y + 11, 46);
			}
			else
			{
				apdat_.resCom_.DrawSeb(g, x + 7, y + 6, 65);
			}

			g.SetColor(AppData.ColorWhite);
			g.DrawString(str, x + 114, y + 11, 34);
		}

		// DrawRankingBgで使用する背景素材を作る。
		private void CreateBgOffscreen()
		{
			// The previous offscreen image is disposed before it is replaced, so calling this
			// again, for example after a size change, does not keep the old image.
			if (this.offscreen_ != null)
			{
				this.offscreen_.Dispose();
			}

			// The image is 32 pixels larger than the game area on each side, so shifting it by up
			// to 32 pixels in DrawRankingBg still covers the screen.
			int width = view_.GetGameWidth() + 32;
			int height = view_.GetGameHeight() + 32;
			offscreen_ = Image.CreateImage(width, height, Image.Format.RGB888);
			Offscreen.Render(offscreen_, (Graphics g, Offscreen offscreen) =>
			{
				int columns = width / 32 + 1;
				// Tiles of 32 pixels are laid in rows and columns past the image edge, and the
				// extra rows cover the bottom of the image.
				int rows = height / 32 + 4;
				for (int i = 0; i < rows; i++)
				{
					for (int j = 0; j < columns; j++)
					{
						apdat_.resCom_.DrawSeb(g, j * 32, i * 32, 94);
					}
				}

				return true;
			});
		}

		// ランキングの背景素材
		private void DrawRankingBg(Graphics g)
		{
			// The background moves one pixel per frame left and down, and repeats every 32 frames.
			// For example, with loopCounter_ at 40 the offset is 8 and the image is drawn at (-8,
			// -24). CreateBgOffscreen must have run first.
			g.DrawImage(offscreen_, -(loopCounter_ % 32), loopCounter_ % 32 - 32);
		}

		// ランキングの見出し枠
		private void DrawRankingTitleBox(Graphics g, string title, int x, int y)
		{
			Lib.FillBox(g, x, y, 222, 30, new int[3]
			{
				Color(153, 169, 179, 255),
				Color(255, 255, 255, 255),
				Color(56, 81, 238, 255)
			});
			g.SetColor(AppData.ColorWhite);
			g.DrawString(title, x + 111, y + 15, 34);
		}

		// 全国ランキングのリスト
		private void NationalRankingListRender(Graphics g, int index, int x, int y)
		{
			DrawRankingListFrame(g, x, y);
			// textTable_ holds three columns with one entry per ranking row, and the third column
			// is right-aligned at x + 202.
			string rankStr = textTable_[0][index];
			string nameStr = textTable_[1][index];
			string pointStr = textTable_[2][index];
			g.SetColor(AppData.ColorWhite);
			g.DrawString(rankStr, x + 9, y + 7);
			g.DrawString(nameStr, x + 43, y + 7);
			g.DrawString(pointStr, x + 202, y + 7, 4);
		}

		// ランキングリストの枠
		private void DrawRankingListFrame(Graphics g, int x, int y)
		{
			// The frame is built from three pieces: frame 0 of sprite 96 as the left cap, frame 1
			// stretched to 196 pixels, and frame 2 as the right cap at x + 204.
			apdat_.resCom_.DrawSeb(g, x, y, 96, 0);
			apdat_.DrawSebScale(g, x + 8, y, apdat_.resCom_.seb[96], 1, 196, 26);
			apdat_.resCom_.DrawSeb(g, x + 8 + 196, y, 96, 2);
		}

		// アイテムの各パラメーターを文字列の配列にして返す。
		private static string[] MakeItemParamStrs(ItemData item)
		{
			// tmpItemParamStrs_ is one static buffer cleared on every call, so each call gives the
			// lines for its own item only.
			tmpItemParamStrs_.RemoveAllElements();
			// A parameter that is zero is left out. An item with all four at zero gives an empty
			// array, and the order of the lines stays fixed.
			if (item.paramQualityRate_ != 0)
			{
				tmpItemParamStrs_.Add("品质 " + LT("+<0>%", item.paramQualityRate_));
			}

			if (item.paramStock_ != 0)
			{
				tmpItemParamStrs_.Add("库存 " + LT("+<0>", item.paramStock_));
			}

			if (item.paramChargeRate_ != 0)
			{
				tmpItemParamStrs_.Add("使用费 " + LT("+<0>%", item.paramChargeRate_));
			}

			if (item.paramRentRate_ != 0)
			{
				tmpItemParamStrs_.Add("租金 " + LT("+<0>%", item.paramRentRate_));
			}

			return tmpItemParamStrs_.ToArray();
		}

		private void ItemBoxListRender(Graphics g, int index, int x, int y)
		{
			ItemData itemData = ary1_.ElementAt(index) as ItemData;
			DrawItemIcon(g, itemData, x, y, true, true, false, true);
			if (index == select_)
			{
				// pulse switches between 0 and 1 every 10 frames, so the selection frame grows by
				// one pixel on each side and pulses around the 32-pixel icon.
				int pulse = loopCounter_ / 10 % 2;
				int x2 = x - 1 - pulse;
				int y2 = y - 1 - pulse;
				int width = 34 + pulse * 2;
				int height = 34 + pulse * 2;
				Lib.FillBox(g, x2, y2, width, height, new int[3]
				{
					Color(64, 140, 255, 255),
					Color(148, 191, 255, 255),
					0
				});
			}
		}

		private void ItemBoxListBgRender(Graphics g, int index, int x, int y)
		{
			// The background strip is drawn only for the first cell of each row of the grid, so
			// each row gets one strip under all its cells.
			if (index % scrollList_.GetWidth() == 0)
			{
				DrawItemBoxListBg(g, x - 5, y - 4);
			}
		}

		// 画面 [ItemBox]：アイテム欄の背景。
		private void DrawItemBoxListBg(Graphics g, int x, int y)
		{
			Lib.FillBox(g, x, y, 217, 40, AppData.ColorWhite);
			int x2 = x + 2;
			int y2 = y + 3;
			Lib.FillBox(g, x2, y2, 213, 34, new int[2]
			{
				Color(130, 190, 185, 255),
				Color(195, 247, 243, 255)
			});
		}

		// ハイスコア画面のボタン
		private void DrawHighscoreButton(Graphics g, string str, int x, int y, int index)
		{
			Lib.FillBox(g, x, y, 74, 66, new int[3]
			{
				Color(149, 163, 139, 255),
				Color(238, 238, 238, 255),
				Color(208, 236, 188, 255)
			});
			g.SetColor(AppData.ColorBlack);
			TextLayout.Draw(g, str, x, y, 74f, 66f, AppData.ColorBlack, 4, 34);
			// The row index is ORed with 131072 into the touch value, and the bit sits above the
			// index.
			GameView.AddTouch(g, 3, x, y, 74, 66, 131072 | index);
		}

		private void DrawMapSelectBox(Graphics g, int x, int y, int index)
		{
			MapData mapData = apdat_.mapList_[index];
			Map map = apdat_.maps_[0];
			// A map that is not open is drawn only as a dimmed box with one icon. It still gets
			// the cursor and a touch area below.
			if (!mapData.IsOpen())
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, 60, 85);
				apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 42, 62, 34);
			}
			else
			{
				apdat_.resCom_.DrawSebImg(g, x, y, 64, mapData.imgId_, 0, -1);
				// The badge at the top is drawn when the map has no save data yet.
				bool saveExists = apdat_.SaveDataExists(index);
				if (!saveExists)
				{
					apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 4, 65, 2);
				}

				// maps_[0] is the loaded map, and the second marker shows when its dataId_ matches
				// this entry.
				if (map != null && map.dataId_ == mapData.id_)
				{
					apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 20, 66, 2);
				}

				if (saveExists)
				{
					Property property = apdat_.sysSave_.pros[index];
					int rank = property.ints[5];
					// Ranks up to 100 are shown as a place, and higher values as 圏外. For example,
					// 37 gives 37位 and 150 gives 圏外.
					string text = (rank <= 100) ? LT("<0>位", rank) : "圏外";
					g.SetColor(AppData.ColorWhite);
					g.DrawString(LT("年间 <0>", text), x + 30, y + 73, 2);
				}
			}

			if (index == select_)
			{
				// The cursor moves one pixel up and down every 10 frames.
				apdat_.resCom_.DrawSeb(g, x + 27, y + 17 + loopCounter_ / 10 % 2, 0);
			}

			GameView.AddTouch(g, 24, x, y, 60, 85, 131072 | index, TouchOption.Create().Margin(0, 0, 0, 0));
		}
		
		private void MakeTraderParamStrs()
		{
			// ary2_ is rebuilt so that element i holds the parameter pairs of trader i in ary1_.
			// DrawTraderBox reads both lists by the same index, so this must run again whenever
			// ary1_ changes.
			ary2_ = new Vector();
			foreach (TraderData traderData in ary1_)
			{
				int[] traderParams = traderData.params_;
				// Parameter slots 0, 1, 2 and 5 are shown, and only when they are positive. Slots
				// 0, 2 and 5 are shown as percentages and slot 1 as a plain number.
				int qualityRate = traderParams[ChipModel.PARAM_QUALITY];
				int stock = traderParams[ChipModel.PARAM_STOCK_MAX];
				int chargeRate = traderParams[ChipModel.PARAM_CHARGE];
				int rentRate = traderParams[ChipModel.PARAM_RENT];
				Vector<string[]> paramStrs = new Vector<string[]>();
				if (qualityRate > 0)
				{
					paramStrs.Add(new string[2]
					{
						ChipModel.PARAM_NAMES[ChipModel.PARAM_QUALITY],
						LT("+<0>%", qualityRate)
					});
				}

				if (stock > 0)
				{
					paramStrs.Add(new string[2]
					{
						ChipModel.PARAM_NAMES[ChipModel.PARAM_STOCK_MAX],
						LT("+<0>", stock)
					});
				}

				if (chargeRate > 0)
				{
					paramStrs.Add(new string[2]
					{
						"使用",
						LT("+<0>%", chargeRate)
					});
				}

				if (rentRate > 0)
				{
					paramStrs.Add(new string[2]
					{
						ChipModel.PARAM_NAMES[ChipModel.PARAM_RENT],
						LT("+<0>%", rentRate)
					});
				}

				ary2_.Add(paramStrs);
			}
		}

		private void TraderSelectListRender(Graphics g, int index, int x, int y)
		{
			DrawTraderBox(g, index, x, y);
		}

		private void DrawTraderBox(Graphics g, int index, int x, int y)
		{
			TraderData traderData = ary1_.ElementAt(index) as TraderData;
			// Whether the trader's id is in building_.appliedTraders_ decides the colours, the
			// pose, the label, the parameter line and the 決定 button.
			bool applied = building_.appliedTraders_.Contains(traderData.id_);
			if (applied)
			{
				Lib.FillBox(g, x, y, 219, 39, new int[2]
				{
					AppData.ColorWhite,
					Color(170, 223, 192, 255)
				});
			}
			else
			{
				Lib.FillBox(g, x, y, 219, 39, new int[2]
				{
					AppData.ColorWhite,
					Color(114, 145, 135, 255)
				});
			}

			g.PushFont(10);
			int x2 = x + 1;
			int y2 = y + 1;
			if (applied)
			{
				Lib.FillBox(g, x2, y2, 34, 37, new int[2]
				{
					Color(184, 240, 142, 255),
					Color(153, 220, 100, 255)
				});
			}
			else
			{
				Lib.FillBox(g, x2, y2, 34, 37, new int[2]
				{
					Color(134, 134, 134, 255),
					Color(74, 90, 84, 255)
				});
			}

			Character character = apdat_.characters_[traderData.chara_];
			// A character with an event image is drawn as is, and the others get pose 5 when
			// applied and pose 1 when not.
			if (character.imgId_ != -1)
			{
				apdat_.DrawEventChara(g, x2 + 17, y2 + 35, character, false);
			}
			else
			{
				int pose = applied ? 5 : 1;
				apdat_.DrawHuman(g, x2 + 17, y2 + 35, pose, loopCounter_, traderData.chara_);
			}

			if (applied)
			{
				g.SetColor(AppData.ColorBlack);
				g.DrawString("要!", x2 + 17, y2 + 2, 2);
			}
			else
			{
				g.SetColor(AppData.ColorWhite);
				g.DrawString("嗯", x2 + 17, y2 + 2, 2);
			}

			DrawRankStars(g, x2 + 1, y2 + 25, traderData.rank_, 3);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(TraderData.TYPE_NAMES[traderData.type_], x + 39, y + 5);
			g.DrawString(traderData.name_, x + 87, y + 5);
			g.PopFont();
			if (applied)
			{
				g.SetColor(3, 98, 227);
				// The parameter pairs are set out in columns 70 pixels apart, with the value 30
				// pixels right of its name. Four pairs reach x + 279, past the 219-pixel row.
				Vector<string[]> paramStrs = ary2_.ElementAt(index) as Vector<string[]>;
				for (int i = 0; i < paramStrs.Size(); i++)
				{
					int x3 = x + 39 + i * 70;
					int y3 = y + 22;
					string[] strs = paramStrs.ElementAt(i);
					g.DrawString(strs[0], x3, y3);
					g.DrawString(strs[1], x3 + 30, y3);
				}
			}
			else
			{
				g.SetColor(AppData.ColorWhite);
				g.DrawString("没有申请人…", x + 39, y + 22);
			}

			if (applied)
			{
				int buttonX = x + 186;
				int buttonY = y + 4;
				Lib.FillBox(g, buttonX, buttonY, 30, 30, new int[3]
				{
					Color(34, 137, 203, 255),
					Color(128, 220, 253, 255),
					Color(57, 168, 244, 255)
				});
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("決定", buttonX + 15, buttonY + 15, 34);
				g.PopFont();
			}
		}

		// 研究員の得意分野とレベルを描画する。
		private void DrawSkillBox(Graphics g, int x, int y, Researcher researcher)
		{
			// The whole string "text Lv level" is measured so that the line can be centred at x +
			// 112 while being drawn in three pieces.
			Lib.FillBox(g, x, y, 224, 33, new int[2]
			{
				AppData.ColorGray,
				AppData.ColorWhite
			});
			g.PushFont(10);
			g.SetColor(AppData.ColorGray);
			bool levelMax = researcher.IsLevelMax();
			string skillStr = LT("得意：<0>", researcher.GetSkill().name_);
			string levelStr = levelMax ? "MAX" : (string.Empty + researcher.GetLevel());
			string lineStr = skillStr + " Lv" + levelStr;
			int lineWidth = Lib.StringWidth(g, lineStr);
			g.DrawString(skillStr, x + 112 - lineWidth / 2, y + 5);
			// Lv is aligned to end where the level begins, and the level is aligned to the right
			// edge of the centred line. A maximum level is shown as a red MAX.
			g.DrawString("Lv", x + 112 + lineWidth / 2 - Lib.StringWidth(g, levelStr), y + 5, 4);
			g.SetColor(levelMax ? AppData.ColorRed : AppData.ColorGray);
			g.DrawString(levelStr, x + 112 + lineWidth / 2, y + 5, 4);
			g.SetColor(AppData.ColorGray);
			g.DrawString(researcher.GetSkill().explain_, x + 112, y + 19, 2);
			g.PopFont();
		}
	}
}
