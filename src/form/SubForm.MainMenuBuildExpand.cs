/*
 * Runs four SubForm screens: the main menu, the build list, the station-expansion choice and the
 * floor picker. Each screen has an Init that fills list state, an Update that handles one input
 * per frame and returns the result of the Push, Pop or formMan_ call it makes, and a Draw that
 * renders from the same fields. A dialog is stored in dialog_ when it is pushed, and on a later
 * frame Update takes it, clears the field and reads result_ and dialogId_. Shared fields change
 * meaning per screen: in the expand screen value1_ is the area id, value2_ the floor and bool1_
 * whether a floor is opened as well. The floor picker hands its choice to the expand screen by
 * pushing it with addFloor set.
 */
namespace form
{

	using java.lang;
	using java.util;
	using ext.util;
	using kairo.common.cfg;
	using kairo.unity;
	using kairo.unity.form;
	using kairo.unity.native;
	using kairo.unity.surface;
	using kairo.unity.ui;
	using kairo.unity.util;
	using lobi;
	using main;
	using surface;
	using system.form;
	using system.install;
	using data;
	using game;

	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Handles one main-menu frame and returns true when no form change is made. Pending dialog
		/// answers are handled before any key input, so each answer is read once and takes priority
		/// over keys.
		/// </summary>
		private bool UpdateMainMenu()
		{
			apdat_.resCom_.seb[65].Frame();
			apdat_.resCom_.seb[107].Frame();

			if (dialog_ != null) {
				// The dialog is taken and dialog_ cleared before branching, so a follow-up dialog
				// pushed below can reuse the field without the old result being read again.
				SubForm dialog = dialog_;
				dialog_ = null;

				if (dialog.dialogId_ == DLGID_PURCHASE_HIGHSPEED_MODE) {
					if (dialog.result_ == 0) {	// レンタル
						// Answer 0 chains into a second confirmation. That dialog's id sends its
						// own answer to the rental branch on a later frame.
						dialog_ = MakeDialog(DIALOG_SIDE_CHARAS, "重启游戏的话\n高速模式就会中断。\n※游戏中断后会被关闭。", MyFormBase.LT("", 20), 0, "确认");
						dialog_.dialogId_ = DLGID_HIGHSPEED_MODE_RENTAL;
						dialog_.fontSize_ = 10;

						return Push(dialog_);
					} else if (dialog.result_ == 1) {	// 永続的に使用可能
						system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
						BillingForm billingForm = new BillingForm(3);
						billingForm.item_ = billing.GetItem(1);
						return formMan_.Push(billingForm);
					}
				} else if (dialog.dialogId_ == DLGID_HIGHSPEED_MODE_RENTAL) {
					if (dialog.result_ == 0) {
						// The rental is applied only from the PayCost callback, which receives the
						// paid value. The menu stays open because true is returned.
						apdat_.PayCost(20, 2, (paid) => {
							apdat_.RentHighspeedMode();
						});

						return true;
					}
				} else if (dialog.dialogId_ == DLGID_EXIT) {
					if (dialog.result_ == 1) {
						return formMan_.RemoveAllForms();
					}
				}
			}

			int status;

			status = scrollList_.Update();

			if (canvas_.CheckKeyPulse(1048576)) {
				// select2_ indexes subMenus_, the entries for the current tab select_. Dispatch
				// below depends on both the tab index and the entry type.
				int type = subMenus_[select2_];

				// Locked entries only fire an event and consume the input, so nothing below runs
				// for them.
				if (!apdat_.IsMenuOpen(type)) {
					// 未開
					apdat_.ExecEvent(13);
					return true;
				}

				// Install-bonus and chat entries clear their new mark further down, and only when
				// KairoPlugin reports the KairoClub package as installed.
				if (type != MENU_INSTALL_BONUS && type != MENU_LOBI_CHAT) {
					apdat_.DeleteSubMenuNew(type);
				}

				if (select_ == 0) {
					if (type == MENU_BUILD) {
						Pop();
						return Push(new SubForm(TYPE_BUILD));
					} else if (type == MENU_EXPAND) {
						// With no expandable area the menu stays open. Otherwise the game form
						// enters ExpandMode(0), shows an assist popup and the menu pops itself.
						if (apdat_.map_.GetExpandableAreaNum() == 0) {
							apdat_.ExecEvent(82);
							return true;
						} else {
							apdat_.ExecEvent(40);
							apdat_.frmGame_.ExpandMode(0);
							PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "请选择一个场所", true);
							return Pop();
						}
					} else if (type == MENU_ADD_AREA) {
						// A null area means nothing can be added. Otherwise the menu pops, mode 1
						// is entered, the target floor is made visible if hidden, and a
						// camera-move form centred on the area is pushed through apdat_. The event
						// and popup run in its callback, and this branch ends at the final return
						// true.
						Area target = apdat_.map_.GetYoungestAddableArea();
						if (target == null) {
							apdat_.ExecEvent(83);
							return true;
						} else {
							Pop();
							apdat_.frmGame_.ExpandMode(1);

							if (!apdat_.frmGame_.IsVisible(target.floor_)) {
								apdat_.frmGame_.ChangeFloorVisible(target.floor_, true);
							}

							int[] xy = apdat_.map_.GetAreaCenter(target.floor_, target.rect_);
							SubForm sub = CreateCameraMove(xy, () => {
								apdat_.ExecEvent(42);
								PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "请选择一个场所", true);
							});
							apdat_.Push(sub);
						}
					}
				} else if (select_ == 1) {
					if (type == MENU_RESEARCH) {
						return Push(new SubForm(TYPE_RESEARCH));
					} else if (type == MENU_TRAIN_SET) {
						return Push(new SubForm(TYPE_TRAIN_SET_SELECT));
					} else if (type == MENU_ROUTE_SELECT) {
						return Push(CreateRouteSelect(null));
					} else if (type == MENU_TARGET_CUSTOMER) {
						return Push(new SubForm(TYPE_TARGET_CUSTOMER_SELECT));
					}
				} else if (select_ == 2) {
					if (type == MENU_ITEM_BOX) {
						return Push(CreateItemBox(0));
					} else if (type == MENU_SHOP_SELECT) {
						return Push(new SubForm(TYPE_SHOP_SELECT));
					} else if (type == MENU_INSTALL_BONUS) {
						apdat_.ExecEvent(68);

						if (KairoPlugin.IsInstalledApplication(KairoClub.PACKAGE_NAME)) {
							apdat_.DeleteSubMenuNew(type);
						}

						return Push(new InstallForm(0));
					} else if (type == MENU_LOBI_CHAT) {
						apdat_.ExecEvent(69);

						if (KairoPlugin.IsInstalledApplication(KairoClub.PACKAGE_NAME)) {
							apdat_.DeleteSubMenuNew(type);
						}

						return Push(CreateLobi(0, MyLobi.CHAT_NUMBER_GENERAL));
					} else if (type == MENU_HIGHSCORE) {
						// Setting this slot to 1 marks the high-score entry as seen. DrawMainMenu
						// shows a badge of 1 while the slot is still 0.
						apdat_.sysSave_.ints[28] = 1;
					return Push(new SubForm(TYPE_HIGHSCORE));
				}
			} else if (select_ == 3) {
					if (type == MENU_CUSTOMER_LIST) {
						return Push(new SubForm(TYPE_CUSTOMER_LIST));
					} else if (type == MENU_CAR_PICTURE_BOOK) {
						return Push(new SubForm(TYPE_CAR_PICTURE_BOOK));
					} else if (type == MENU_BALANCE_REPORT) {
						return Push(new SubForm(TYPE_BALANCE_REPORT));
					} else if (type == MENU_SAVE) {
						return Push(new SubForm(TYPE_SAVE));
					} else if (type == MENU_CONFIG) {
						return Push(new SubForm(TYPE_CONFIG));
					} else if (type == MENU_MANUAL) {
						return Push(new SubForm(TYPE_MANUAL));
					} else if (type == MENU_TITLE) {
						// ゲーム保存
						apdat_.OnSaveGame(true);
						// The game is saved first, then reservedAllInit_ is set and the title form
						// replaces the current one.
						apdat_.reservedAllInit_ = true;
						return formMan_.ChangeCurrentForm(apdat_.frmTitle_);
					} else if (type == MENU_EXIT) {
						// The exit dialog's answer is read at the top of this method on a later
						// frame. Answer 1 removes all forms.
						dialog_ = MakeDialog("结束游戏", "否\t是", 0, "信息");
						dialog_.dialogId_ = DLGID_EXIT;
						return Push(dialog_);
					}
				}
			} else if (canvas_.CheckKeyPulse(33554432)) {
				// If missions are locked, only an event fires. Otherwise MissionManager resumes a
				// suspended mission, or fires event 100 and starts a new one.
				if (!apdat_.IsMenuOpen(MENU_MISSION)) {
					// 未開
					apdat_.ExecEvent(13);
					return true;
				} else {
					MissionManager mm = MissionManager.GetInstance();

					if (mm.IsSuspended()) {
						mm.ResumeMission();
					} else {
						apdat_.ExecEvent(100);
						mm.StartMission();
					}
				}
			} else if (canvas_.CheckKeyPulse(1 << GameForm.KEYID_GAME_SPEED_BUTTON)) {
				// 3倍速ボタン: 高速モードがあれば切り替え、なければ案内
				if (apdat_.IsHighspeedModeOpen()) {
					// Toggles the speed slot between 1 and 0. Any value other than 1 becomes 1;
					// for example 0 becomes 1 and 2 becomes 1. Without high-speed mode, a
					// rent-or-buy dialog is pushed instead.
					apdat_.sysSave_.ints[23] = apdat_.sysSave_.ints[23] == 1 ? 0 : 1;
				} else {
					dialog_ = MakeDialog(DIALOG_HIGH_SPEED_MODE, string.Empty, MyFormBase.LT("[c<0>]租借", 20) + "\t购买", 0, "高速模式");
					dialog_.dialogId_ = DLGID_PURCHASE_HIGHSPEED_MODE;
					return Push(dialog_);
				}
			} else if (canvas_.CheckKeyRepeat(524288)) {
				// Tab cycling wraps. With 4 tabs, 3+1 gives 0, and 0-1 gives (0-1+4)%4 = 3; adding
				// Length first keeps C#'s % from returning -1. AddSubMenu then rebuilds the
				// entries for the new tab.
				select_ = (select_ + 1) % menus_.Length;
				AddSubMenu(SUB_MENU[select_], true);
				UpdateSoftLabel();
			} else if (canvas_.CheckKeyRepeat(131072)) {
				select_ = (select_ - 1 + menus_.Length) % menus_.Length;
				AddSubMenu(SUB_MENU[select_], true);
				UpdateSoftLabel();
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			} else if (apdat_.IsPushSoftLabel(7)) {
				return Push(new SubForm(TYPE_SAVE));
			} else if (apdat_.IsPushSoftLabel(11)) {
				Canvas.OpenBrowser(Config.URL_SITE);
			}

			return true;
		}

		/// <summary>
		/// Applies only to the main-menu type. The left label is softLabels_[11] on the MENU_INFO
		/// tab and [7] on other tabs, matching the IsPushSoftLabel(11) and (7) checks that open the
		/// site or the save screen.
		/// </summary>
		private void UpdateSoftLabel()
		{
			if (type_ == TYPE_MAIN_MENU) {
				if (MAIN_MENU[select_] == MENU_INFO) {
					SetSoftLabel(AppData.softLabels_[11], AppData.softLabels_[3], null, null);
				} else {
					SetSoftLabel(AppData.softLabels_[7], AppData.softLabels_[3], null, null);
				}
			}
		}

		/// <summary>
		/// Draws tabs at 48-pixel rows on the left and the scrollable entry list on the right. Both
		/// register touch areas, which feed the indexes that UpdateMainMenu reads.
		/// </summary>
		private void DrawMainMenu(Graphics g)
		{
			apdat_.DrawMailIcon(g);

			int[] pos = AppData.SetOffsetPos(g, 0, 264, 0, view_.GetGameHeight(), Lib.ANCHOR_HEIGHT_CENTER);

			// The origin is clamped so the menu never starts above y 35.
			if (pos[1] < 35) {
				g.SetOrigin(pos[0], 35);
			}

			int offsetX, offsetY;
			int tabWidth, tabHeight;

			// Slots 4 and 5 of each sprite array are used as width and height for the layout
			// below.
			int[] arr = apdat_.resCom_.seb[14].GetSprite();
			offsetX = arr[4];

			arr = apdat_.resCom_.seb[15].GetSprite();
			tabWidth = arr[4];
			tabHeight = arr[5];

			arr = apdat_.resCom_.seb[13].GetSprite();
			int iconWidth = arr[4];
			int iconHeight = arr[5];

			arr = apdat_.resCom_.seb[12].GetSprite();
			int buttonWidth = arr[4];
			int buttonHeight = arr[5];

			apdat_.resCom_.DrawSeb(g, 0, 0, 14);
			apdat_.resCom_.DrawSeb(g, offsetX - 1, 0, 11);

			int lineH = 48;

			// The highlight sprite is drawn first, so the tab text and icons sit on top of it.
			apdat_.resCom_.DrawSeb(g, 0, select_ * lineH, 15);

			TutorialManager tm = TutorialManager.GetInstance();

			for (int i = 0; i < menus_.Length; i++) {
				int px = 0;
				int py = i * lineH;

				int type = menus_[i];

				if (i == select_) {
					g.SetColor(AppData.DEF_COLOR_BLACK);

					g.DrawString(MENU_STR[type], px + 33, py + 21);
				} else {
					g.SetColor(AppData.DEF_COLOR_WHITE);
					g.DrawStringBold(MENU_STR[type], px + 30, py + 21, Lib.GetColorOfRGB(70, 70, 70));
				}

				{
					int w = iconWidth / 2;
					int h = iconHeight / 2;

					apdat_.DrawSebScale(g, px, py + 12, apdat_.resCom_.seb[13], i, w, h);
				}

				int num = apdat_.GetSubMenuNewNum(i);

				if (num > 0) {
					apdat_.DrawNumberCircle(g, px + 1, py + 8, num);
				}

				if (apdat_.IsMainMenuNew(i)) {
					apdat_.resCom_.DrawSeb(g, px + 1, py + 36, 65);
				}

				GameView.AddTouch(g, 3, px, py, tabWidth, tabHeight, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
			}

			int ox = offsetX + 9;
			int oy = 9;
			int elementH = scrollList_.GetElementHeight();
			int listWidth = buttonWidth;

			scrollList_.DrawScrollBar(g, ox + listWidth + 2, oy);
			scrollList_.AddAreaTouch(g, ox, oy, listWidth);
			scrollList_.ClipRect(g, ox, oy, listWidth);

			int scroll = scrollList_.GetScroll();
			int columns = scrollList_.GetWidth();
			int areaHeight = scrollList_.GetAreaHeight();

			for (int i = 0; i < subMenus_.Length; i++) {
				int px = ox;
				// Element i sits in row i / columns; with 2 columns, elements 0 and 1 share row 0.
				// Elements lying wholly outside oy..oy+areaHeight are skipped, touch registration
				// included.
				int py = oy + elementH * (i / columns) + scroll;

				if (py + elementH < oy || py > oy + areaHeight) {
					continue;
				}

				int type = subMenus_[i];

				apdat_.resCom_.DrawSeb(g, px, py, 12);

				// Locked entries are darkened and show placeholder text instead of their name.
				if (!apdat_.IsMenuOpen(type)) {
					Lib.FillAlpha(g, Lib.BLACK, px, py, listWidth, buttonHeight);
					g.SetColor(201, 218, 255);
					g.DrawString("? ? ? ?", px + (listWidth / 2), py + (buttonHeight / 2), 34);
				} else {
					g.SetColor(54, 54, 54);

					if (type == MENU_EXPAND || type == MENU_ADD_AREA) {
						g.DrawString(MENU_STR[type], px + 20, py + (buttonHeight / 2), 32);

						// Expand and add-area entries show their cost right-aligned. The returned
						// text width w places the icon just left of it, and the entry is darkened
						// when no area is available.
						int cost = (type == MENU_EXPAND) ? apdat_.map_.GetExpandCost() : apdat_.map_.GetAddAreaCost();

						int w = apdat_.DrawNumImage(g, MyFormBase.LT("<0>万～", MyFormBase.Comma(cost)), 26, px + listWidth - 6, py + (buttonHeight / 2), 36, false, 100);
						apdat_.resCom_.DrawSebAnchor(g, px + listWidth - w - 8, py + (buttonHeight / 2), 34, 36);

						if (type == MENU_EXPAND && apdat_.map_.GetExpandableAreaNum() == 0) {
							Lib.FillAlpha(g, Lib.BLACK, px, py, 152, 36);
						} else if (type == MENU_ADD_AREA && apdat_.map_.GetAddableAreaNum() == 0) {
							Lib.FillAlpha(g, Lib.BLACK, px, py, 152, 36);
						}
					} else if (type == MENU_RESEARCH) {
						g.DrawString(MENU_STR[type], px + 5, py + (buttonHeight / 2), 32);

						DrawMiniResearcherList(g, px + 32, py + 3);
					} else {
						g.DrawString(MENU_STR[type], px + (listWidth / 2), py + (buttonHeight / 2), 34);
					}

					int newNum = 0;

					// Badge counts are recomputed every frame. Items count when in category 0 with
					// a non-zero type, state 1 and stock above 0. Customers count when state 1,
					// type 1 and new_; car models count when state 1 and new_.
					if (type == MENU_ITEM_BOX) {
						foreach (data.ItemData item in apdat_.itemData_) {
							if (item.category_ != 0 || item.type_ == 0 || item.state_ != 1 || item.GetStock() <= 0) {
								continue;
							}

							newNum++;
						}
					} else if (type == MENU_INSTALL_BONUS) {	// KC
						MyInstall install = MyInstall.GetInstance();
						long lastMillis = install.lastReceivedTimeMillis_;
						int lastDay = apdat_.GetRealDay(lastMillis);
						int realDay = apdat_.GetRealDay();

						// The badge shows while nothing has ever been received (lastMillis 0) or
						// while the real day differs from the day of the last receipt.
						if (lastMillis == 0 || realDay != lastDay) {
							newNum = 1;
						}
					} else if (type == MENU_HIGHSCORE) {	// ハイスコア
						int highscoreSeen = apdat_.sysSave_.ints[28];

						if (highscoreSeen == 0) {
							newNum = 1;
						}
					} else if (type == MENU_CUSTOMER_LIST) {
						foreach (data.Character chara in apdat_.characters_) {
							if (chara.state_ != 1 || chara.type_ != 1 || !chara.new_) {
								continue;
							}

							newNum++;
						}
					} else if (type == MENU_CAR_PICTURE_BOOK) {
						foreach (CarModel carModel in apdat_.carModels_) {
							if (carModel.state_ != 1 || !carModel.new_) {
								continue;
							}

							newNum++;
						}
					}

					if (newNum > 0) {
						apdat_.DrawNumberCircle(g, px + 123, py + 6, newNum);
					}

					if (apdat_.IsSubMenuNew(type)) {
						apdat_.resCom_.DrawSeb(g, px + 1, py + 1, 65);
					}

					// セール
					if (apdat_.IsSubMenuSale(type)) {
						apdat_.resCom_.DrawSeb(g, px + 109, py - 1, 107);
					}

					// チュートリアル
					TutorialManager tm2 = TutorialManager.GetInstance();

					if (tm2.IsTutoring() && type == tm2.GetTargetMenu()) {
						// loopCounter_ / 10 % 2 alternates between 0 and 1 every ten frames,
						// making the tutorial arrow bob one pixel.
						apdat_.resCom_.DrawSeb(g, px + 119 + (loopCounter_ / 10 % 2), py + 9, 139);
					}
				}

				scrollList_.AddElementTouch(g, px, py, buttonWidth, buttonHeight, oy, areaHeight, i, 1);
			}

			scrollList_.PopClip(g);

			// チュートリアル
			if (tm.IsTutoring()) {
				// GetMainMenu gives -1 when the tutorial target has no tab. The tab arrow is drawn
				// only when that tab is not selected and menus_[targetIndex] equals targetIndex.
				int targetIndex = apdat_.GetMainMenu(tm.GetTargetMenu());

				if (targetIndex != -1) {
					int px = 0;
					int py = targetIndex * lineH;
					int type = menus_[targetIndex];

					if (targetIndex != select_ && type == targetIndex) {
						apdat_.resCom_.DrawSeb(g, px + 57 + (loopCounter_ / 10 % 2), py + 18, 139);
					}
				}
			}

			DrawMainMenuUnderBox(g, 2, 209);
			apdat_.DrawGameSpeedButton(g);
		}

		/// <summary>
		/// Fills four category lists of chip ids. List 0 starts with the destruct chip, plus the
		/// atrium chip if its model state is 1. Every non-null chip model with a non-zero state and
		/// flag 2048 is then appended to its category list.
		/// </summary>
		private void InitBuild()
		{
			aryList_ = Lib.CreateArray<Vector>(4, () => new Vector());
			aryList_[0].Add(apdat_.destructChip_);

			if (apdat_.chipModels_[apdat_.atriumChip_].state_ == 1) {
				aryList_[0].Add(apdat_.atriumChip_);
			}

			foreach (ChipModel cm in apdat_.chipModels_) {
				if (cm == null) {
					continue;
				}

				if (cm.state_ == 0) {
					continue;
				}

				if (!cm.Check(2048)) {
					continue;
				}

				int category = cm.category_;

				// A category outside 0..3 would overrun aryList_, so the chip is logged and left
				// out.
				if (category < 0 || category >= 4) {
					Log.Println("[SubForm.InitBuild] チップモデルのカテゴリが不正です。 id = " + cm.id_ + ", name = " + cm.name_);
				} else {
					aryList_[cm.category_].Add(cm.id_);
				}
			}

			// boolArray_[c] is true when category c holds at least one chip marked new_.
			boolArray_ = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select<Vector, bool>(aryList_, v => v.Count<int>(x => apdat_.chipModels_[x].new_) > 0));

			int imax = aryList_[select_].Size();

			// The scroll list is sized to the current tab's list only.
			scrollList_ = new ScrollList(2, 4, imax, imax, 57, 1, 786432, 6, true).SetElementSize(BUILD_BUTTON_WIDTH, 57).SetListAreaHeightMax(186).SetTouchOptionFlag(17);
			ScrollListElementRender = new ScrollListElementRenderMethod(DrawBuildListBoxRender);

			bool noStock = true;

			// Stops at the first chip with build stock above 0. Which event fires depends on
			// whether any chip in any category has stock.
			foreach (Vector aryList in aryList_) {
				foreach (int chipId in aryList) {
					if (apdat_.chipModels_[chipId].GetBuildStock() > 0) {	// ストックがある
						noStock = false;
						break;
					}
				}

				if (!noStock) {
					break;
				}
			}

			if (noStock) {
				apdat_.ExecEvent(116);
			} else {
				apdat_.ExecEvent(35);
			}
		}

		private bool UpdateBuild()
		{
			apdat_.resCom_.seb[107].Frame();
			apdat_.resCom_.seb[65].Frame();

			scrollList_.Update();

			// The chosen chip loses its new mark and the game enters destruct or build mode. Only
			// 1x1 and 2x2 chips fire a size event.
			if (canvas_.CheckKeyPulse(1048576)) {
				int chipId = (int)aryList_[select_].ElementAt(select2_);
				ChipModel chipModel = apdat_.chipModels_[chipId];
				chipModel.new_ = false;

				if (chipId == apdat_.destructChip_) {
					apdat_.frmGame_.DestructMode();
				} else {
					apdat_.frmGame_.BuildMode(chipId);

					if (chipModel.sizeWidth_ == 1 && chipModel.sizeHeight_ == 1) {
						apdat_.ExecEvent(86);
					} else if (chipModel.sizeWidth_ == 2 && chipModel.sizeHeight_ == 2) {
						apdat_.ExecEvent(87);
					}
				}

				if (chipId == 51) {
					apdat_.ExecEvent(6);
				}

				// The form is recorded with PushTmpStack before it pops, and the chip's
				// explanation is shown as an assist popup.
				formMan_.PushTmpStack(this);
				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, chipModel.explain_, false);

				return Pop();
			} else if (apdat_.IsPushSoftLabel(19)) {
				bool1_ = !bool1_;
			} else if (apdat_.IsPushSoftLabel(3)) {
				// Leaving saves only when the auto-save slot is 0.
				if (apdat_.sysSave_.ints[SAVE_INTS_AUTO_SAVE] == 0) {
					apdat_.OnSaveGame(true);
				}

				return Pop();
			}

			return true;
		}

		private void DrawBuild(Graphics g)
		{
			DrawWindow(g, "建筑");

			if (apdat_.save_.ints[9] == 0) {
				DrawSeb(g, 4, 5, 3, 107);
			}

			DrawBuildTabs(g, 28, 28);

			// An empty category shows a balloon instead of the list.
			if (aryList_[select_].IsEmpty()) {
				DrawAssistFukidashi(g, "尚未发现…", 40, 113, 164, 24, 34);
			} else {
				DrawScrollList(g, 12, 48);
			}

			if (apdat_.IsSeason(0)) {
				DrawSaleBox(g, 7, 241);
			}
		}

		// 地域拡張画面生成
		public static SubForm CreateExpand(MapChip mapchip)
		{
			// A map chip supplies its floor and expandable area id, with no floor opening.
			return CreateExpand(mapchip.floor_, mapchip.expandableAreaId_, false);
		}

		// 地域拡張画面生成
		public static SubForm CreateExpand(int floor, int expandAreaId, bool addFloor)
		{
			return new SubForm(TYPE_EXPAND) {
				value1_ = expandAreaId,
				value2_ = floor,
				bool1_ = addFloor,
			};
		}

		private void InitExpand()
		{
		}

		private bool UpdateExpand()
		{
			if (dialog_ != null) {
				SubForm dialog = dialog_;
				dialog_ = null;

				// Only an answer of 0 with option 1 selected charges. For example, an area cost of
				// 300 plus a floor cost of 500 when bool1_ is set gives 800.
				if (dialog.result_ == 0 && select_ == 1) {
					Map map = apdat_.maps_[0];
					int cost = map.GetAddAreaCost();

					if (bool1_) {
						cost += map.GetAddFloorCost();
					}

					// The whole expansion happens in the callback. It opens floor value2_ when
					// adding a floor, adds area value1_ on it, shows the floor, resets the game
					// state, counts the expansion in save slot 24, clears category-0 mail for a
					// new floor and pops every subform.
					apdat_.PayCost(cost, 1, (paid) => {
						if (bool1_) {
							apdat_.OpenFloor(value2_);
						}

						ConstructArea area = map.AddFloorArea(value1_, value2_);

						apdat_.frmGame_.visibleFloor_[value2_] = true;
						apdat_.frmGame_.ChangeState(0);

						apdat_.save_.ints[24]++;

						if (bool1_) {
							MailManager.RemoveMailCategoryOf(0);
						}

						apdat_.PopAllSubForms();

						// カメラ移動
						if (bool1_) {
							int[] xy = map.GetAreaCenter(area.floor_, area.rect_.ToDownRightAnchor());

							SubForm sub = CreateCameraMove(xy, () => {
								apdat_.ExecEvent(3);
							});
							apdat_.Push(sub);
						} else {
							apdat_.ExecEvent(104);
						}

					});

					return true;
				}
			}

			// Wraps to 0 at int.MaxValue instead of overflowing.
			frame_ = (frame_ + 1) % int.MaxValue;

			if (canvas_.CheckKeyPulse(1048576)) {	// 選択
				Map map = apdat_.maps_[0];

				if (select_ == 0) {	// 新規設置
					// Option 0 places a new platform. It needs an addable platform, then passes
					// area, floor and the floor flag to PlatformMode and closes all subforms.
					if (map.GetAddablePlatformNum() <= 0) {
						apdat_.ExecEvent(14);
						return true;
					}

					apdat_.frmGame_.PlatformMode(value1_, value2_, bool1_);
					return apdat_.PopAllSubForms();
				} else if (select_ == 1) {	// 拡張工事
					// The dialog shows the same sum that the dialog branch above charges. Its
					// dialogId_ is not set, so the answer is read without an id check.
					dialog_ = MakeDialog(MyFormBase.LT("扩建需要\n费用 <0>万", MyFormBase.Comma(map.GetAddAreaCost() + (bool1_ ? map.GetAddFloorCost() : 0))), "決定", 0, "确认");
					return Push(dialog_);
				}
			} else if (canvas_.CheckKeyRepeat(262144)) {
				// Left and right wrap over EXPAND_TYPE_NAMES. Backing out resets the game state
				// before popping.
				select_ = (select_ + 1) % EXPAND_TYPE_NAMES.Length;
			} else if (canvas_.CheckKeyRepeat(65536)) {
				select_ = (select_ - 1 + EXPAND_TYPE_NAMES.Length) % EXPAND_TYPE_NAMES.Length;
			} else if (apdat_.IsPushSoftLabel(3)) {	// 戻る
				apdat_.frmGame_.ChangeState(0);
				return Pop();
			}

			return true;
		}

		private void DrawExpand(Graphics g)
		{
			DrawWindow(g, "站点扩建");

			int px = 6;
			int py = 33;

			Lib.FillBox(g, px, py, 224, 52, new int[]{Lib.GetColorOfRGB(174, 173, 172), Lib.GetColorOfRGB(234, 234, 234)});
			apdat_.DrawFukidashi(g, "扩建站点。\n要进行扩建吗？", Lib.GetColorOfRGB(75, 75, 75), px + 2, py - 4, 220, 41, 203, 32, false, 0);

			apdat_.DrawChara(g, px + 212, py + 50, 39, frame_, 28, 100);

			Map map = apdat_.maps_[0];

			px = 14;
			py = 89;
			int w = 100;
			int h = 70;

			for (int i = 0; i < EXPAND_TYPE_NAMES.Length; i++) {
				int px2 = px + (w + 8) * i;
				int py2 = py;

				Lib.FillBox(g, px2, py2, w, h, new int[]{Lib.GetColorOfRGB(241, 242, 242), Lib.GetColorOfRGB(132, 132, 132)});
				apdat_.resCom_.DrawSeb(g, px2 + 2, py2 + 2, 27, i);
				Lib.FillBox(g, px2 + 1, py2 + h - 16 - 1, w - 1 - 1, 16, Lib.GetColorOfRGB(50, 50, 50));
				g.SetColor(AppData.DEF_COLOR_WHITE);
				g.DrawString(EXPAND_TYPE_NAMES[i], px2 + 50, py2 + h - 16 - 1 + 8, 34);

				if (i == select_) {
					apdat_.DrawCursorRect(g, px2, py2, w, h, frame_);
				}

				// Option 0 shows the addable platform count; other options show the number of
				// expandable areas.
				int num = map.expandableAreas_.Size();

				if (i == 0) {
					num = map.GetAddablePlatformNum();
				}

				apdat_.DrawNumberCircle(g, px2 - 7, py2 - 7, num);

				GameView.AddTouch(g, 3, px2, py2, w, h, 131072 | i);
			}

			px = 6;
			py = 163;
			w = 224;
			h = 71;

			Lib.FillBox(g, px, py, w, h, new int[]{Lib.GetColorOfRGB(174, 174, 174), Lib.GetColorOfRGB(231, 231, 231), Lib.GetColorOfRGB(255, 255, 255)});

			g.SetColor(30, 30, 30);
			g.DrawString(MyFormBase.LT("费用:<0>万", MyFormBase.Comma(map.GetAddAreaCost())), px + 112, py + 11, 2);

			px += 3;
			py += 33;

			Lib.DrawRepeatSeb(g, apdat_.resCom_.seb[30], px, py, 218, 35);		// 文字背景
			g.SetColor(AppData.DEF_COLOR_WHITE);
			Lib.DrawString2(g, EXPAND_EXPLAINS[select_], px, py, 218, 35, 34, 4);
		}

		public static SubForm CreateAddFloor(int mode)
		{
			return new SubForm(TYPE_ADD_FLOOR) {
				mode_ = mode,
			};
		}

		/// <summary>
		/// Makes one label per possible floor. bool1_ stays true only when every existing floor has
		/// state 2.
		/// </summary>
		private void InitAddFloor()
		{
			Map map = apdat_.map_;

			textAry_ = new string[map.GetFloorsMaxNum()];

			for (int i = 0; i < textAry_.Length; i++) {
				textAry_[i] = MakeFloorStr(map, i, "B", "F");
			}

			bool1_ = true;

			foreach (Floor floor in map.floor_) {
				if (map.GetFloorState(floor.floorNo_) != 2) {
					bool1_ = false;
					break;
				}
			}

			// Otherwise the cursor starts on the first state-1 floor next to a state-2 floor. Rows
			// run top-down, so floor i is row max-1-i; with 5 floors, floor 1 is row 3.
			if (!bool1_) {
				for (int i = 0; i < map.floor_.Length; i++) {
					if (map.GetFloorState(i) == 1) {
						if (apdat_.map_.GetFloorState(i + 1) == 2 || apdat_.map_.GetFloorState(i - 1) == 2) {
							select_ = map.GetFloorsMaxNum() - 1 - i;
							break;
						}
					}
				}
			}

			if (mode_ == 0) {
				apdat_.ExecEvent(44);
			}
		}

		private bool UpdateAddFloor()
		{
			frame_ = (frame_ + 1) % int.MaxValue;

			if (dialog_ != null) {
				SubForm dialog = dialog_;
				dialog_ = null;

				// Accepting the cost dialog opens the expand screen for that floor with area 0 and
				// addFloor true.
				if (dialog.result_ == 0) {
					int floorNo = apdat_.map_.GetFloorsMaxNum() - 1 - select_;

					return Push(CreateExpand(floorNo, 0, true));
				}
			}

			if (canvas_.CheckKeyPulse(1048576)) {
				int floorNo = apdat_.map_.GetFloorsMaxNum() - 1 - select_;
				int state = apdat_.map_.GetFloorState(floorNo);

				// Mode 0 only offers state-1 floors for purchase. Mode 1 only accepts a state-2
				// floor, returns it in value1_ and pops with 0; backing out of mode 1 pops with 1.
				if (mode_ == 0) {
					if (state == 1) {
						string floorStr = MakeFloorStr(apdat_.map_, floorNo, "地下", "楼");

						dialog_ = MakeDialog(DIALOG_SIDE_CHARAS, MyFormBase.LT("<0>的扩建需要\n费用 <1>万", floorStr + "\t" + MyFormBase.Comma(apdat_.map_.GetAddFloorCost())), "決定", 0, "确认", null);
						return Push(dialog_);
					}
				} else if (mode_ == 1) {
					if (state == 2) {
						value1_ = floorNo;
						return Pop(0);
					}
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				if (mode_ == 1) {
					return Pop(1);
				} else {
					return Pop();
				}
			}

			return true;
		}
	}
}
