/*
 * Builds, updates and draws several sub-screens of the same form: the add-floor list, the item
 * shop, the coin shop and the building info view. Each screen has an Init step that fills
 * itemList_ or string lists and creates scrollList_, an Update step run per frame that reads keys
 * and soft labels and returns true to stay open or the result of Push/Pop, and a Draw step that
 * renders from the same state. The fields select_, scrollList_, itemList_, item_, bool1_, bool2_
 * and dialog_ are shared between these steps. A dialog pushed in Update is read back at the top of
 * a later Update through dialog_ and its result_.
 */
using System.Linq;
using kairo.unity.ui;
using kairo.unity.form;
using java.lang;
using java.util;
using system;
using surface;
using system.form;
using ext.util;
using main;
using data;
using game;
using kairo.unity.surface;
using kfw.panel;

namespace form {
    public partial class SubForm : MyFormBase, JRunnable {
        /// <summary>
        /// Draws one 26-pixel row per floor, stacked 27 pixels apart, then a bottom panel with
        /// cost, two characters and a message for the selected row.
        /// </summary>
        private void DrawAddFloor(Graphics g) {
            DrawWindow(g, ADD_FLOOR_TITLES[mode_], 0);
            int x = 14;
            int y = 30;
            for (int i = 0; i < apdat_.map_.floor_.Length; i++) {
                int rowX = x;
                int rowY = y + i * 27;
                // Rows run from the top floor down: with GetFloorsMaxNum() of 5, row 0 is floor 4
                // and row 4 is floor 0.
                int floorNo = apdat_.map_.GetFloorsMaxNum() - 1 - i;
                // floorState indexes both colour tables below; state 0 still gets its background
                // box but nothing else.
                int floorState = apdat_.map_.GetFloorState(floorNo);
                Lib.FillBox(g, rowX, rowY, 208, 26, AddFloorListBoxColors[floorState]);

                if (floorState == 0) {
                    continue;
                }
                g.SetColor(AddFloorStrColors[floorState]);
                g.DrawString(MakeFloorStr(apdat_.map_, floorNo, "B", "F"), (float)(rowX + 25), (float)(rowY + 7), 2);
                if (floorState == 1) {
                    if (mode_ == 0) {
                        // In mode 0 an unbuilt floor can be chosen only when the floor directly
                        // above or below is in state 2, so floors are added next to existing ones.
                        if (apdat_.map_.GetFloorState(floorNo + 1) == 2 || apdat_.map_.GetFloorState(floorNo - 1) == 2) {
                            apdat_.resCom_.DrawSebAnchor(g, (float)(rowX + 104 + 1), (float)(rowY + 1), 35, 3, 2);
                            g.SetColor(47, 47, 47);
                            g.DrawStringBold("扩建", (float)(rowX + 104 + 1), (float)(rowY + 13 - 1), Lib.GetColorOfRGB(255, 255, 255), 34);
                            apdat_.resCom_.DrawSeb(g, (float)(rowX + 184), (float)(rowY + 2), 36);
                            // The touch id puts the row index i in the low bits under 131072, the
                            // same flag passed to the scroll lists in this form.
                            kairo.unity.surface.GameView.AddTouch(g, 11, rowX, rowY, 208, 26, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
                        } else {
                            // Rows without a state-2 neighbour are greyed over and get no touch
                            // area.
                            Lib.FillAlpha(g, MyFormBase.Color(64, 64, 64, 255), rowX + 1, rowY + 1, 206, 24);
                            DrawString(g, "不扩建", rowX, rowY, 208, 26, 34, MyFormBase.Color(70, 71, 104, 255));
                        }
                    }
                } else {
                    MapData mapData = apdat_.mapList_[apdat_.map_.dataId_];
                    int topFloor = mapData.topFloor_;
                    // The frame is picked from the distance to the map's top floor: with topFloor_
                    // 3, row 2 gives 2 and frame 0, row 3 gives 1 and frame 1, row 4 gives 0 and
                    // frame 2.
                    int num5 = topFloor + 1 - i;
                    int floor;
                    if (num5 >= 2) {
                        floor = 0;
                    } else if (num5 == 1) {
                        floor = 1;
                    } else {
                        floor = 2;
                    }
                    apdat_.resCom_.DrawSebAnchor(g, (float)(rowX + 104 + 1), (float)(rowY + 1), 35, floor, 2);
                    // Rows in this branch are touchable only in mode 1; in mode 0 they are drawn
                    // without a touch area.
                    if (mode_ == 1) {
                        kairo.unity.surface.GameView.AddTouch(g, 11, rowX, rowY, 208, 26, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
                    }
                }

                // The cursor is hidden while bool1_ is set, the same flag that switches the bottom
                // panel to the map name.
                if (!bool1_ && i == select_) {
                    apdat_.resCom_.DrawSeb(g, (float)(rowX - 4), (float)(rowY + 12), 4);
                }
            }

            x = 6;
            y = 166;
            Lib.FillBox(g, x, y, 224, 71, new int[]{Lib.GetColorOfRGB(174, 174, 174), Lib.GetColorOfRGB(231, 231, 231), Lib.GetColorOfRGB(255, 255, 255)});

            if (mode_ == 0) {
                if (bool1_) {
                    g.SetColor(AppData.ColorBlack);
                    g.DrawString(apdat_.map_.GetMapData().name_, (float)(x + 112), (float)(y + 11), 2);
                } else {
                    // The text turns red when the money check fails for the sum of the floor cost
                    // and the area cost.
                    int addFloorCost = apdat_.map_.GetAddFloorCost();
                    int addAreaCost = apdat_.map_.GetAddAreaCost();
                    if (apdat_.CheckMoney(addFloorCost + addAreaCost)) {
                        g.SetColor(AppData.ColorBlack);
                    } else {
                        g.SetColor(AppData.ColorRed);
                    }
                    // Both costs are joined with a tab into one argument string for the two
                    // placeholders.
                    g.DrawString(LT("费用:<0>万+増设:<1>万", Comma(addFloorCost) + "\t" + Comma(addAreaCost)), (float)(x + 112), (float)(y + 11), 2);
                }
            }

            apdat_.DrawChara(g, x + 16, y + 31, 38, frame_, 34, 100);
            apdat_.DrawChara(g, x + 208, y + 31, 39, frame_, 34, 100);
            x += 3;
            y += 33;
            Lib.DrawRepeatSeb(g, apdat_.resCom_.seb[30], x, y, 218, 35);
            // Uses the same row-to-floor mapping as the loop, so the message names the floor under
            // select_.
            string msg = MakeFloorStr(apdat_.map_, apdat_.map_.GetFloorsMaxNum() - 1 - select_, "地下", "楼");
            string text;
            if (mode_ == 0) {
                if (bool1_) {
                    text = "全部楼层追加。\n可以经营其他地图而。";
                } else {
                    text = LT("", msg);
                }
            } else {
                text = LT("", msg);
            }
            g.SetColor(AppData.DEF_COLOR_WHITE);
            Lib.DrawString2(g, text, x, y, 218, 35, 34, 4);
        }

        /// <summary>
        /// Lists only items of shop type 0 with a positive price that are sold every day
        /// (dayOfWeek_ 0) or on today's real weekday.
        /// </summary>
        private void InitItemShop() {
            int realDayOfWeek = apdat_.GetRealDayOfWeek();
            itemList_ = new Vector<data.ItemData>();
            foreach (ItemData item in apdat_.itemData_) {
                if (item.shopType_ != 0) {
                    continue;
                }
                if (item.GetPrice() <= 0) {
                    continue;
                }
                if (item.dayOfWeek_ != 0 && item.dayOfWeek_ != realDayOfWeek) {
                    continue;
                }
                itemList_.Add(item);
            }
            // The list size is taken from itemList_ after filtering, so it must be built after the
            // loop.
            scrollList_ = new ScrollList(2, 4, itemList_.Size(), itemList_.Size(), 40, 1, 131072, 0, true);
            apdat_.ExecEvent(66, null, string.Empty, -1);
        }

        /// <summary>
        /// Returns true to keep the screen open; only the cancel soft label closes it, through Pop.
        /// </summary>
        private bool UpdateItemShop() {
            // Advances the animations of the seb entries 107 and 65 once per frame.
            apdat_.resCom_.seb[107].Frame();
            apdat_.resCom_.seb[65].Frame();
            scrollList_.Update(true);
            // Confirm buys the selected item, but only items with currency_ 0 are handled here.
            if (canvas_.CheckKeyPulse(1048576)) {
                ItemData item = itemList_.ElementAt(select_);
                if (item.currency_ == 0) {
                    // The callback adds one unit of stock, pushes the purchase message and fires
                    // event 112.
                    apdat_.PayCost(item.GetPrice(), 0, delegate(bool paid) {
                        item.AddStock(1);
                        apdat_.Push(CreateItemBuy(item));
                        apdat_.ExecEvent(112, null, string.Empty, -1);
                    });
                    return true;
                }
            } else if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }

        /// <summary>
        /// Lays out itemList_ as a grid inside the scroll area, then draws the explanation, an
        /// optional sale box and the buy button.
        /// </summary>
        private void DrawItemShop(Graphics g) {
            DrawWindow(g, "道具菜单", 0);
            if (apdat_.IsSeason(1)) {
                DrawSeb(g, 4, 5, 3, 107);
            }
            int left = 7;
            int top = 31;
            int listX = left;
            int listY = top;
            int boxWidth = ItemShopBoxWidth;
            int boxHeight = ItemShopBoxHeight;
            int space = 1;
            int spanX = boxWidth + space;
            int elementHeight = scrollList_.GetElementHeight();
            int columns = scrollList_.GetWidth();
            // The list width covers every column with one-pixel gaps between them, plus 4 pixels.
            int listWidth = spanX * columns - space + 4;
            int areaHeight = scrollList_.GetAreaHeight();
            scrollList_.DrawScrollBar(g, listX + listWidth + 3, listY);
            scrollList_.AddAreaTouch(g, listX, listY, listWidth);
            scrollList_.ClipRect(g, listX, listY, listWidth);
            int scroll = scrollList_.GetScroll();
            for (int i = 0; i < itemList_.Size(); i++) {
                // Column is i % columns and row is i / columns; with 2 columns, item 3 sits in
                // column 1 of row 1, shifted by the current scroll.
                int boxX = listX + i % columns * spanX;
                int boxY = listY + i / columns * elementHeight + scroll;
                // Boxes wholly above or below the visible area are skipped, both for drawing and
                // for touch.
                if (boxY + elementHeight < listY || boxY > listY + areaHeight) {
                    continue;
                }

                // Every other element gets a light 217-pixel background strip.
                if (i % 2 == 0) {
                    Lib.FillBox(g, boxX, boxY, 217, 40, Lib.GetColorOfRGB(235, 241, 241));
                }

                DrawItemShopBox(g, itemList_.ElementAt(i), boxX + 2, boxY + 3);
                if (i == select_) {
                    DrawCursorRect(g, boxX + 2, boxY + 3, boxWidth, boxHeight);
                }

                scrollList_.AddElementTouch(g, boxX, boxY, boxWidth, boxHeight, listY, areaHeight, i, 17);
            }
            scrollList_.PopClip(g);
            // The explanation box is drawn only when the list has items, since it reads the
            // element at select_.
            if (!itemList_.IsEmpty()) {
                DrawItemExplainBox(g, 7, 196, itemList_.ElementAt(select_));
            }
            bool isSale = apdat_.IsSeason(1);
            if (isSale) {
                DrawSaleBox(g, 7, 241);
            }
            // The buy button moves down 25 pixels when the sale box takes its place.
            int y = isSale ? 266 : 241;
            DrawButton(g, "买", 70, y, 96, 5, 65556, TouchOption.Create().Margin(10, 10, 10, 10));
        }

        /// <summary>
        /// Puts the first type-16 item found at the head of the list, then every shop-type-1 item
        /// that is not type 16, so at most one type-16 item appears.
        /// </summary>
        private void InitCoinShop() {
            itemList_ = new Vector<data.ItemData>();
            foreach (ItemData item in apdat_.itemData_) {
                if (item.type_ == 16) {
                    itemList_.Add(item);
                    break;
                }
            }
            foreach (ItemData item in apdat_.itemData_) {
                if (item.type_ != 16) {
                    if (item.shopType_ == 1) {
                        itemList_.Add(item);
                    }
                }
            }
            scrollList_ = new ScrollList(2, 3, itemList_.Size(), itemList_.Size(), 65, 0, 131072, 0, true);
            // Opening the coin shop also pushes a billing form of kind 6 on top of it.
            base.Push(new BillingForm(6));
            apdat_.ExecEvent(67, null, string.Empty, -1);
        }

        /// <summary>
        /// Checks, in order, a background-thread state, a closed dialog, the pending ad and review
        /// flags and an unclaimed review reward before normal list input.
        /// </summary>
        private bool UpdateCoinShop() {
            // threadState_ 1 means the thread is still running: only threadFrame_ advances and all
            // input is ignored.
            if (threadState_ != 0) {
                if (threadState_ == 1) {
                    threadFrame_++;
                    return true;
                }
                // State 2 is read once and reset to 0; for thread type 0 the gift_ entries are
                // queued from last to first, keeping only tasks whose Enable() passes, and then
                // saved and applied.
                if (threadState_ == 2) {
                    threadState_ = 0;
                    if (threadType_ == 0) {
                        system.billing.ui.BillingManager billingManager = system.billing.ui.BillingManager.GetInstance();
                        for (int i = gift_.Length - 1; i >= 0; i--) {
                            system.billing.ui.ApplyTask applyTask = new system.billing.ui.ApplyTask(gift_[i]);
                            if (applyTask.Enable()) {
                                billingManager.AddApplyTask(applyTask);
                            }
                        }
                        system.KairoService.GetInstance().SaveAll();
                        billingManager.UpdateApplyTask(true);
                        return true;
                    }
                } else if (threadState_ == 3) {
                    threadState_ = 0;
                    return base.Push(new BillingForm(1));
                }
            }
            if (dialog_ != null) {
                SubForm subForm = dialog_;
                dialog_ = null;
                // Accepting the 24-hour ad dialog only sets bool1_ and fires event 80; the reward
                // itself is given on the next Update below.
                if (subForm.dialogId_ == DLGID_24H_AD && subForm.result_ == 1) {
                    bool1_ = true;
                    apdat_.ExecEvent(80, null, string.Empty, -1);
                    return true;
                }
            }
            // Clears two save slots, records the play time in lngs[6] and pushes a get event for
            // item_.num_; item_ must still hold the item chosen when the dialog was opened.
            if (bool1_) {
                bool1_ = false;
                apdat_.sysSave_.ints[20] = 0;
                apdat_.sysSave_.ints[34] = 0;
                apdat_.sysSave_.lngs[6] = apdat_.GetPlayTime();
                base.Push(MakeGetEvent(1, -1, item_.num_, false));
                item_ = null;
                return true;
            }
            // bool2_ is set when the review item is chosen and opens the store review page on the
            // following frame.
            if (bool2_) {
                bool2_ = false;
                apdat_.sysSave_.ints[18] = 0;
                Lib.OpenGooglePlayBrowser(app_.GetPackageName(), app_.GetPackageName(), "review");
                return true;
            }
            // Once reviewed but not yet rewarded, the first type-14 item's num_ is handed out
            // through a get event.
            if (apdat_.IsReviewed() && !apdat_.HasReviewedCoinGotten()) {
                apdat_.sysSave_.ints[19] = 0;
                foreach (ItemData item in apdat_.itemData_) {
                    if (item.type_ == 14) {
                        return base.Push(MakeGetEvent(1, -1, item.num_, true));
                    }
                }
            }
            apdat_.resCom_.seb[107].Frame();
            apdat_.resCom_.seb[65].Frame();
            scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(1048576)) {
                ItemData item = itemList_.ElementAt(select_);
                // Currency 1 pays the coin price for num_; on success the coins are added and the
                // total shown is read from sysSave_.ints[16] after AddCoin.
                if (item.currency_ == 1) {
                    if (apdat_.PayCost(apdat_.GetCoinPrice(item.num_), 1)) {
                        apdat_.AddCoin(item.num_);
                        string text = LT("<0> 购入", item.name_) + "\n" + LT("現在 <0>枚", Comma(apdat_.sysSave_.ints[16]));
                        apdat_.Push(CreateMessageBox(text));
                        apdat_.ExecEvent(113, null, string.Empty, -1);
                        return true;
                    }
                } else {
                    if (item.currency_ == 2) {
                        system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
                        BillingForm billingForm = new BillingForm(3);
                        // The billing product id is built from the price: a price of 120 gives
                        // "item_120_case0".
                        billingForm.item_ = billing.GetItem("item_" + item.GetPrice() + "_case0");
                        return formMan_.Push(billingForm);
                    }
                    if (item.currency_ == 3) {
                        // The ad item does nothing while ads are enabled; otherwise item_ is kept
                        // for the reward and a dialog tagged DLGID_24H_AD is pushed.
                        if (apdat_.IsAdEnabled()) {
                            return true;
                        }
                        item_ = item;
                        dialog_ = MakeDialog("ｹﾞｰﾑﾌﾟﾚｲ24時間\n広告を表示しますか？", "否\t是", 0, "确认");
                        dialog_.dialogId_ = DLGID_24H_AD;
                        return base.Push(dialog_);
                    }
                    if (item.currency_ == 4) {
                        // The review item can be taken only once, and not at all once the review
                        // is already recorded.
                        if (apdat_.HasReviewedCoinGotten() || apdat_.IsReviewed()) {
                            return true;
                        }
                        bool2_ = true;
                        apdat_.ExecEvent(81, null, string.Empty, -1);
                        return true;
                    }
                    // Currency 5 closes every sub-form, saves, and switches the game form into
                    // capture mode.
                    if (item.currency_ == 5) {
                        apdat_.PopAllSubForms();
                        apdat_.OnSaveGame(true);
                        apdat_.frmGame_.CaptureMode();
                        return true;
                    }
                }
            } else if (apdat_.IsPushSoftLabel(11)) {
                Canvas.OpenBrowser(kairo.common.cfg.Config.URL_SITE);
            } else {
                if (apdat_.IsPushSoftLabel(23)) {
                    // Soft labels are cleared while the code panel is shown.
                    SetSoftLabel(0, 0, -1, -1);
                    canvas_.UpdateSoftLabel();
                    try {
                        // A non-empty code is stored in password_ and thread type 0 is started; a
                        // null or empty entry does nothing.
                        new InputPanel(LT("支付专用\n输入店铺代码"), string.Empty, 12, 0, LT("店铺代码")).Show(canvas_, delegate(string password) {
                            if (password != null && password.Length > 0) {
                                password_ = password;
                                ThreadStart(0);
                            }
                        });
                        return true;
                    }
                    finally {
                        // Restores this form type's soft labels from configData_ as soon as Show
                        // returns or throws.
                        base.SetSoftLabel(AppData.softLabels_[SubForm.configData_[type_][0]], AppData.softLabels_[SubForm.configData_[type_][1]], null, null);
                    }
                }
                if (apdat_.IsPushSoftLabel(3)) {
                    return Pop();
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same grid layout and culling as the item shop, without striped rows or a
        /// cursor, and adds the sale box when season 3 is active.
        /// </summary>
        private void DrawCoinShop(Graphics g) {
            DrawWindow(g, "硬币商店", 0);
            if (apdat_.IsSeason(3)) {
                DrawSeb(g, 4, 5, 3, 107);
            }
            int left = 4;
            int top = 34;
            int listX = left;
            int listY = top;
            int boxWidth = CoinShopBoxWidth;
            int boxHeight = CoinShopBoxHeight;
            int space = 1;
            int spanX = boxWidth + space;
            int elementHeight = scrollList_.GetElementHeight();
            int columns = scrollList_.GetWidth();
            // Unlike the item shop, no extra 4 pixels are added to the width.
            int listWidth = spanX * columns - space;
            int areaHeight = scrollList_.GetAreaHeight();
            scrollList_.DrawScrollBar(g, listX + listWidth + 2, listY);
            scrollList_.AddAreaTouch(g, listX, listY, listWidth);
            scrollList_.ClipRect(g, listX, listY, listWidth);
            int scroll = scrollList_.GetScroll();
            for (int i = 0; i < itemList_.Size(); i++) {
                int boxX = listX + i % columns * spanX;
                int boxY = listY + i / columns * elementHeight + scroll;
                if (boxY + elementHeight < listY || boxY > listY + areaHeight) {
                    continue;
                }
                DrawCoinShopBox(g, itemList_.ElementAt(i), boxX, boxY);
                scrollList_.AddElementTouch(g, boxX, boxY, boxWidth, boxHeight, listY, areaHeight, i, 17);
            }
            scrollList_.PopClip(g);
            if (apdat_.IsSeason(3)) {
                DrawSaleBox(g, 7, 241);
            }
        }

        /// <summary>
        /// Opens the build info screen for a map chip; the model and building are read from it in
        /// InitBuildInfo.
        /// </summary>
        public static SubForm CreateBuildInfo(MapChip chip) {
            SubForm subForm = new SubForm(TYPE_BUILD_INFO);
            subForm.mapchip_ = chip;
            return subForm;
        }

        /// <summary>
        /// Opens the build info screen for a bare model, without a map chip.
        /// </summary>
        public static SubForm CreateBuildInfo(ChipModel model) {
            SubForm subForm = new SubForm(TYPE_BUILD_INFO);
            subForm.chipModel_ = model;
            return subForm;
        }

        /// <summary>
        /// Only a map chip supplies building_; when built from a ChipModel, building_ is not set
        /// here.
        /// </summary>
        private void InitBuildInfo() {
            map_ = apdat_.maps_[0];
            if (mapchip_ != null) {
                chipModel_ = mapchip_.GetModel();
                building_ = mapchip_.building_;
            }
            pagesNum_ = 2;
            // Both string lists are rebuilt before ary1_.Size() is read, so the scroll list
            // matches their result.
            UpdateBuildInfoCombinationStrs();
            UpdateBuildInfoEquipmentParamStrs();
            int count = ary1_.Size();
            scrollList_ = new ScrollList(1, 9, count, count, 12, 6, 131072, 0, true).SetElementSize(188, 12).SetScrollBarOffset(12);
            // List rows are drawn through DrawBuildInfoListBox instead of the default element
            // renderer.
            ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(DrawBuildInfoListBox);
        }

        private bool UpdateBuildInfo() {
            if (dialog_ != null) {
                SubForm subForm = dialog_;
                dialog_ = null;
                // A result other than -1 is the item id picked in the item box.
                if (subForm.result_ != -1) {
                    int itemId = subForm.result_;
                    // The building's values are captured before EquipItem so the equip screen can
                    // compare before and after.
                    int[] param = new int[]{building_.GetQuality(), building_.GetStockMax(), building_.GetCharge(), building_.GetFare(), building_.GetEquipmentMax(), building_.GetRent()};
                    int attributeValue = building_.GetAttributeValue();
                    building_.EquipItem(select_, itemId);
                    ItemData item = apdat_.itemData_[itemId];
                    // Equipping takes one unit from the item's stock; removing an item returns it
                    // below.
                    item.SubStock(1);
                    UpdateBuildInfoEquipmentParamStrs();
                    apdat_.ExecEvent(107, null, string.Empty, -1);
                    return base.Push(CreateItemEquip(item, building_, param, attributeValue));
                }
            }
            // Paging and equipment handling run only when the model passes Check(16); otherwise
            // only cancel is read.
            if (chipModel_.Check(16)) {
                if (page_ == 1) {
                    scrollList_.Update(false);
                }
                if (canvas_.CheckKeyRepeat(524288)) {
                    // Pages wrap around: adding pagesNum_ before the modulo keeps the index
                    // non-negative, so going back from page 0 gives (0 - 1 + 2) % 2 = 1.
                    page_ = (page_ + 1) % pagesNum_;
                    if (page_ == 1) {
                        scrollList_.ResetScroll();
                    }
                } else if (canvas_.CheckKeyRepeat(131072)) {
                    page_ = (page_ - 1 + pagesNum_) % pagesNum_;
                    if (page_ == 1) {
                        scrollList_.ResetScroll();
                    }
                }
                // Confirming an empty slot (-1) opens the item box; a filled slot shows its item's
                // values and offers soft label 18 to remove it.
                if (canvas_.CheckKeyPulse(1048576) && building_ != null) {
                    int itemId = building_.equipmentSlots_[select_];
                    if (itemId == -1) {
                        item_ = null;
                        dialog_ = CreateItemBox(1);
                        base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
                        return base.Push(dialog_);
                    }
                    item_ = apdat_.itemData_[itemId];
                    UpdateItemParamStrs(item_);
                    base.SetSoftLabel(AppData.softLabels_[18], AppData.softLabels_[3], null, null);
                }
                // Removing clears the slot, returns one unit to stock, rebuilds the parameter
                // strings and restores the default soft labels.
                if (apdat_.IsPushSoftLabel(18)) {
                    int itemId = building_.equipmentSlots_[select_];
                    if (itemId != -1) {
                        building_.RemoveItem(select_);
                        apdat_.itemData_[itemId].AddStock(1);
                        UpdateBuildInfoEquipmentParamStrs();
                        item_ = null;
                    }
                    base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
                }
            }
            if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }
    }
}
