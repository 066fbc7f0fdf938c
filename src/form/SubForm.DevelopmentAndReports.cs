/*
 * Drives several SubForm screens: confirming a vehicle development, choosing and confirming
 * town-area development research, assigning target customers, easing the camera to a map cell,
 * browsing cars by type, showing income and expense per period, and a map level-up notice. Static
 * Create methods build a SubForm of a given type and pass their arguments through the shared
 * value1_, value2_, value3_ and research_ fields, which the matching Init and Update methods read
 * later. Update methods return true to stay open, or the result of Push or Pop. A child form is
 * kept in dialog_ before it is pushed; on a later update the parent clears dialog_ and reads the
 * child's result_ once. The fields page_, select_, scrollList_ and the ary/array fields hold
 * per-screen state and are shared by all these screens.
 */
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.surface;
using ext.util;
using main;
using game;
using data;

namespace form {
    public partial class SubForm : MyFormBase, JRunnable {
        /// <summary>
        /// Draws the vehicle development confirm panel from research_ and its car model in
        /// sections: a header with number, name and required hours, the cost with its currency
        /// icon, the car and two characters over a gradient, the car's parameters and a button.
        /// Each section reassigns wx/wy and places its parts as offsets from them.
        /// </summary>
        private void DrawTrainDevelopConfirm(Graphics g) {
            int wx = 0, wy = 0;
            DrawWindow(g, "车辆的开发", 1);

            wx = 6;
            wy = 32;
            Lib.FillBox(g, wx, wy, 224, 177, new int[] {
                    Color(197, 197, 197, 255), AppData.ColorWhite });
            int x, y;

            // 研究
            x = wx + 3;
            y = wy + 4;
            g.SetColor(222, 222, 222);
            g.DrawRect2(x, y, 218, 38);
            g.SetColor(AppData.ColorBlack);
            g.DrawString(LT("#<0>", research_.number_), x + 15, y + 4);
            g.DrawString(research_.name_, x + 109, y + 4, Graphics.HCENTER);
            g.SetColor(AppData.ColorGray);
            g.DrawString(LT("所要:<0>", LT("<0>时间", research_.periodHour_)), x + 9, y + 23);

            // 車両のコスト
            int priceSeb = apdat_.CheckPoint(research_.cost_) ? 26 : 112;
            // The cost is right-aligned at x+206, and DrawNumImage returns the drawn width, which
            // the next line uses to put the currency icon just left of the digits; a width of 40
            // puts the icon's right edge at x+164. The image set is 26 or 112, depending on
            // CheckPoint for the cost.
            int width = apdat_.DrawNumImage(g, Comma(research_.cost_), priceSeb, x + 206, y + 23, Graphics.RIGHT, false, 100);
            DrawCurrencyIcon(g, research_.currency_, x + 206 - width - 2, y + 22, Graphics.RIGHT);

            // その車両の模型
            int x2, y2, x3, y3;

            x2 = wx + 2;
            y2 = wy + 44;
            Lib.FillGradationRect2(g, x2, y2, 220, 87, Color(161, 180, 213, 255), Color(190, 215, 255, 255), Color(119, 171, 255, 255));
            // The clip keeps the car inside the 218x85 interior of the gradient panel. The PopClip
            // two calls later must stay paired with it, or later drawing would stay clipped.
            g.ClipRect(x2 + 1, y2 + 1, 218, 85, true);
            // research_.dataId_ must be a valid index into carModels_; the same model is also
            // passed to DrawCarParams below.
            CarModel carModel = apdat_.carModels_[research_.dataId_];
            apdat_.DrawCar(g, x2 + 140, y2 + 84, carModel.seb_, 2, carModel, 100);
            g.PopClip();
            apdat_.DrawChara(g, x2 + 18, y2 + 83, 38, loopCounter_, 34, 100);
            apdat_.DrawChara(g, x2 + 203, y2 + 83, 39, loopCounter_, 34, 100);

            // 製作する車両のパラメータ
            x3 = wx + 38;
            y3 = wy + 133;
            Lib.FillBox(g, x3, y3, 147, 41, new int[] {
                    Color(189, 189, 189, 255), Color(231, 231, 231, 255) });
            DrawCarParams(g, x3 + 2, y3 + 3, carModel, 0);

            // 「決定」ボタン
            wx = 71;
            wy = 212;
            DrawButton(g, "決定", wx, wy, 94, 3, 0, null);
        }

        /* ------------------------------ */

        // 周辺の開発

        /** 周辺の開発へ */
        public static SubForm CreateTownDevelop(int researcherIndex) {
            // The researcher index travels in value1_ and is later passed on to the confirm form
            // and to StartResearch.
            return new SubForm(TYPE_TOWN_DEVELOP) { value1_ = researcherIndex };
        }
        /// <summary>
        /// Builds the unlocked list (page 0) and the locked list (page 1) of category-2 research
        /// and sizes the scroll list for the current page. The row counts 3/5 and area heights
        /// 101/184 are the same values that the page switches in UpdateTownDevelop apply, so both
        /// places must change together.
        /// </summary>
        private void InitTownDevelop() {
            ResearchManager instance = ResearchManager.GetInstance();

            // 表示用のリスト作成
            ary1_ = instance.GetUnlockedResearchList(2);
            ary2_ = instance.GetLockedResearchList(2);

            // タームの取得
            textTables_ = instance.MakeTermTexts(2);

            int size = (page_ == 0) ? ary1_.Size() : ary2_.Size();
            int height = (page_ == 0) ? 3 : 5;
            int rh = (page_ == 0) ? 101 : 184;
            // The element count and the maximum are both the list size; rows are 216x36 and are
            // drawn by TownDevelopListBoxRender.
            scrollList_ = new ScrollList(1, height, size, size, 36, 1, 0x020000, 0, true).SetElementSize(216, 36);
            scrollList_.SetListAreaHeightMax(rh);
            this.ScrollListElementRender = TownDevelopListBoxRender;
            apdat_.ExecEvent(59, null, string.Empty, -1);
        }
        /// <summary>
        /// The first key check opens the confirm form for the selected unlocked research on page 0,
        /// or an unlock dialog for the selected locked research on page 1. The next two key checks
        /// switch pages, and soft label 3 closes the form.
        /// </summary>
        private bool UpdateTownDevelop() {
            // ダイアログ画面を閉じて（キャンセル以外の）処理をする
            if (dialog_ != null) {
                // dialog_ is cleared before its result is read, so each result is handled once;
                // only an unlock dialog answered with result 0 calls UnlockResearch.
                SubForm dlg = dialog_;
                dialog_ = null;
                if (dlg.dialogId_ == DLGID_INVEST_UNLOCK && dlg.result_ == 0) {
                    UnlockResearch();
                }
            }
            apdat_.resCom_.seb[65].Frame();
            scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(1048576)) {
                // 実施可能
                if (page_ == 0) {
                    if (!ary1_.IsEmpty()) {
                        ResearchData research = ary1_.ElementAt(select_) as ResearchData;
                        // Passes the researcher index from value1_ and the chosen ResearchData on
                        // to the confirm form; the result of Push becomes this update's result.
                        return base.Push(CreateTownDevelopConfirm(value1_, research));
                    }
                }
                else {
                    if (!ary2_.IsEmpty()) {
                        // Clamps select_ to the last index so that ElementAt stays in range: with
                        // 2 entries and select_ at 4, select_ becomes 1.
                        if (select_ >= ary2_.Size()) {
                            select_ = ary2_.Size() - 1;
                        }
                        ResearchData research = ary2_.ElementAt(select_) as ResearchData;
                        // dialog_ keeps the reference so that a later update can check its
                        // dialogId_ and result_.
                        dialog_ = MakeInvestUnlockDialog(research);
                        dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
                        base.Push(dialog_);
                    }
                }
            } else if (canvas_.CheckKeyPulse(33554432)) {
                // タブ1: 実施可能
                page_ = 0;
                // Selection and scroll are reset because the other list may be shorter than the
                // previous page's list.
                select_ = 0;
                scrollList_.SetElementsNum(ary1_.Size());
                scrollList_.SetElementsMaxNum(ary1_.Size());
                scrollList_.ResetScroll();
                scrollList_.SetHeight(3);
                scrollList_.SetListAreaHeightMax(101);
            } else if (canvas_.CheckKeyPulse(67108864)) {
                // タブ2: 投資して解放
                page_ = 1;
                select_ = 0;
                scrollList_.SetElementsNum(ary2_.Size());
                scrollList_.SetElementsMaxNum(ary2_.Size());
                scrollList_.ResetScroll();
                scrollList_.SetHeight(5);
                scrollList_.SetListAreaHeightMax(184);
            } else if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }
        /// <summary>
        /// Draws the map name and town level. Page 0 also shows a stats panel above a short list,
        /// and page 1 shows a taller list. Both page buttons are drawn, plus a hint bubble on page
        /// 1.
        /// </summary>
        private void DrawTownDevelop(Graphics g) {
            int wx = 0, wy = 0;
            DrawWindow(g, "周边的开发", 0);
            g.SetColor(AppData.ColorBlack);
            Map map = apdat_.maps_[0];
            MapData mapData = map.GetMapData();
            g.DrawString(mapData.name_, wx + 10, wy + 31);
            g.DrawString(LT("Lv<0>", apdat_.save_.ints[22]), wx + 96, wy + 31);
            if (page_ == 0) {
                wx = 8;
                wy = 48;
                apdat_.resCom_.DrawSebImg(g, wx, wy, 90, mapData.imgId_, 0, -1);
                int x, y;
                x = wx + 52;
                y = wy + 1;
                Lib.FillBox(g, x, y, 165, 67, new int[] { Color(255,255,255,128), Color(128,128,128,128) });
                string[] labels = new string[]{"人口", string.Empty, "路线", "特产"};
                g.SetColor(AppData.ColorWhite);
                // Rows are 16 pixels apart. Row 1 has an empty label and shows a population meter
                // and the population still needed for the next town level.
                for (int i = 0; i < labels.Length; i++) {
                    int tx = x + 17,
                        ty = y + 3 + (i * 16);
                    g.DrawString(labels[i], tx, ty, Graphics.HCENTER);
                    if (i == 0) {
                        g.DrawString(LT("<0>人", Comma(apdat_.save_.ints[18])), tx + 76, ty, Graphics.HCENTER);
                    } else if (i == 1) {
                        apdat_.DrawHorizontalMeter(g, 88, tx - 12, ty, apdat_.GetPopulationRate());
                        apdat_.resCom_.DrawSeb(g, tx + 95, ty + 2, 84);
                        g.PushFont(10);
                        g.DrawString(LT("<0>人", apdat_.GetPopulationToTownLevelUp()), tx + 96 + 14, ty + 2);
                        g.PopFont();
                    } else if (i == 2) {
                        g.DrawString(LT("<0>路线", apdat_.map_.GetRoutesNum()), tx + 76, ty, Graphics.HCENTER);
                    } else if (i == 3) {
                        // Draws six attribute icons, n = 1 to 6, 17 pixels apart: n=1 starts at
                        // tx+27 and n=6 at tx+112, each with its value right-aligned beside it.
                        for (int n = 1; n < 7; n++) {
                            DrawAttributeIcon(g, n, tx + 76 - 49 + ((n - 1) * 17), ty - 1);
                            apdat_.DrawNumImage(g, apdat_.map_.GetAttributeValue(n), 77, tx + 76 - 48 + 15 + ((n - 1) * 17), (ty - 1) + 9, Graphics.RIGHT, false, 100);
                        }
                    }
                }
            }
            // With no unlocked research on page 0, a bubble replaces the list. Page 1 always draws
            // its list, moved up to y 49 because it has no stats panel.
            if (page_ == 0 && ary1_.IsEmpty()) {
                DrawNoInvestFukidashi(g, 8, 165);
            } else {
                wx = 8;
                wy = 135;
                if (page_ == 1) {
                    wy = 49;
                }
                DrawScrollList(g, wx, wy);
            }
            wx = 15;
            wy = 241;
            DrawInvestButton(g, "实施可能", wx, wy, page_ == 0, 7, 0x010019);
            // The number circle shows the unlocked count on both pages.
            apdat_.DrawNumberCircle(g, wx - 4, wy - 4, ary1_.Size());
            DrawInvestButton(g, "查看条件", wx + 109, wy, page_ == 1, 7, 0x01001a);
            if (page_ == 1) {
                // The origin and font pushed here are popped in reverse order once the hint is
                // drawn.
                g.PushOrigin(0, 0, false);
                g.PushFont(10);
                DrawAssistFukidashi(g, "毎月15:00条件会被检查。",
                    (view_.GetGameWidth() - 202) / 2, view_.GetGameHeight() - 19,
                    202, 17, 34, -4);
                g.PopFont();
                g.PopOrigin();
            }
        }

        // 周辺の開発・確認

        /** 周辺の開発・確認へ */
        public static SubForm CreateTownDevelopConfirm(int researcherIndex,
                ResearchData research) {
            // Carries both the researcher index and the chosen research, which
            // UpdateTownDevelopConfirm needs to start the research.
            return new SubForm(TYPE_TOWN_DEVELOP_CONFIRM) { value1_ = researcherIndex, research_ = research };
        }

        /// <summary>
        /// Label i is paired with bonusValues_ index 0, 2, 6 and 3, in that order. A label whose
        /// bonus is zero or negative becomes null, so only positive bonuses keep their text for the
        /// 2x2 grid drawn by DrawTownDevelopConfirm.
        /// </summary>
        private void InitTownDevelopConfirm() {
            textAry_ = new string[] { "财产UP", "新的客人发现", "人口UP", "路线点数UP" };
            int[] bonusValues = new int[] {
                    research_.bonusValues_[0],
                    research_.bonusValues_[2],
                    research_.bonusValues_[6],
                    research_.bonusValues_[3]
                };
            for (int i = 0; i < bonusValues.Length; i++) {
                if (bonusValues[i] <= 0) {
                    textAry_[i] = null;
                }
            }
        }
        /// <summary>
        /// The first key check opens a dialog showing the map name, research name and cost. Result
        /// 0 pays the cost and starts the research. Result 1 needs 5 coins, pays the cost, spends
        /// the coins, and starts and completes the research at once. Both results end by returning
        /// to the research form and showing a message.
        /// </summary>
        private bool UpdateTownDevelopConfirm() {
            if (dialog_ != null) {
                SubForm dlg = dialog_;
                dialog_ = null;
                if (dlg.result_ == 0) {
                    // The steps after payment are inside the PayCost callback, so BackTo,
                    // StartResearch, the event and the message run only when PayCost invokes it.
                    // BackTo runs before the message box is pushed.
                    apdat_.PayCost(this.research_.cost_, this.research_.currency_, (bool paid) => {
                        BackTo(TYPE_RESEARCH);
                        ResearchManager.GetInstance().StartResearch(this.value1_, this.research_.id_);
                        apdat_.ExecEvent(120, null, string.Empty, -1);
                        base.Push(CreateMessageBox("周边的开发\n可以开始了。"));
                    });
                    return true;
                } else if (dlg.result_ == 1) {
                    // The coins are checked before PayCost; with fewer than 5 coins,
                    // ExecNotEnoughEvent(2) runs and no cost is paid.
                    if (apdat_.CheckCoin(5)) {
                        apdat_.PayCost(this.research_.cost_, this.research_.currency_, (bool paid) => {
                            BackTo(TYPE_RESEARCH);
                            apdat_.SubCoin(5);
                            ResearchManager.GetInstance().StartResearch(this.value1_, this.research_.id_);
                            // CompleteResearch uses the same researcher index right after
                            // StartResearch, so the research finishes in the same callback.
                            ResearchManager.GetInstance().CompleteResearch(this.value1_);
                            apdat_.ExecEvent(21, null, string.Empty, -1);
                            apdat_.ExecEvent(120, null, string.Empty, -1);
                            base.Push(CreateMessageBox("周边的开发\n可以开始了。"));
                        });
                    } else {
                        apdat_.ExecNotEnoughEvent(2);
                    }
                    return true;
                }
            }
            if (canvas_.CheckKeyPulse(1048576)) {
                // The button string holds two labels separated by a tab. The second label embeds
                // the coin count 5, which matches the CheckCoin and SubCoin calls above.
                dialog_ = MakeDialog(4, LT("<0>的周边", apdat_.map_.GetMapData().name_) + 
                        "\n" + this.research_.name_ +
                        "\n" + LT("费用 <0>万", Comma(this.research_.cost_)),
                        "決定\t[c" + 5 + "]完成", 0, "确认", null);
                return base.Push(dialog_);
            }
            if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }
        private void DrawTownDevelopConfirm(Graphics g) {
            int wx = 0, wy = 0;
            DrawWindow(g, "周边的开发", 0);
            g.SetColor(AppData.ColorBlack);
            g.DrawString(apdat_.map_.GetMapData().name_, wx + 10, wy + 31);
            g.DrawString(LT("Lv<0>", apdat_.save_.ints[22]), wx + 96, wy + 31);
            apdat_.DrawHorizontalMeter(g, 88, wx + 124, wy + 31, apdat_.GetPopulationRate());

            wx = 6;
            wy = 46;
            Lib.FillBox(g, wx, wy, 224, 161, new int[] {
                    Color(197, 197, 197, 255), AppData.ColorWhite });
            DrawTownDevelopBox(g, wx + 4, wy + 3, research_, false);

            // 説明
            int x, y;
            x = wx + 6;
            y = wy + 43;
            g.SetColor(200, 200, 200);
            g.DrawRect2(x, y, 212, 78);
            g.PushFont(10);
            TextLayout.Draw(g, research_.text_, x, y, 212, 78,
                    AppData.ColorLightGray, 4, 34);

            // Grid position: the column comes from i%2 (108 pixels apart) and the row from i/2 (18
            // pixels apart), so i=3 lands at wx+112, wy+143. Null entries from
            // InitTownDevelopConfirm are passed on unchanged, and the 10-point font pushed above
            // still applies until PopFont.
            for (int i = 0; i < textAry_.Length; i++) {
                int tx = wx + 4 + ((i % 2) * 108),
                    ty = wy + 125 + ((i / 2) * 18);
                DrawTownDevelopEffectBox(g, tx, ty, textAry_[i]);
            }
            g.PopFont();

            wx = 71;
            wy = 211;
            DrawButton(g, "決定", wx, wy, 94, 5, 0x010014, TouchOption.Create().Margin(10, 10, 10, 10));
        }

        /* ------------------------------ */

        // 人物にあったイベント

        /** 人物にあったイベント: 初期化 */
        private void InitTargetCustomerSelect() {
            // Two columns by three rows of 109x56 cells, one for each of the six target slots,
            // with no scroll bar.
            scrollList_ = new ScrollList(2, 3, 6, 6, 56, 0, 0x020000, 0, true).SetElementSize(109, 56);
            scrollList_.SetDrawsScrollBar(false);
            this.ScrollListElementRender = DrawTargetCustomerSelectListRender;
            apdat_.ExecEvent(64, null, string.Empty, -1);
            // Event 108 fires at most once, because the loop stops at the first slot whose
            // customer is level-locked; empty slots return -1 and are skipped.
            for (int i = 0; i < 6; i++) {
                int customerId = apdat_.GetTargetCustomerId(i);
                if (customerId != -1) {
                    Character character = apdat_.characters_[customerId];
                    if (character.IsLevelLocked()) {
                        apdat_.ExecEvent(108, null, string.Empty, -1);
                        break;
                    }
                }
            }
            // array1_ holds the recommended ids, and bool1_ holds the result of comparing the
            // current targets with them. bool1_ is recomputed after each attach or detach and is
            // set to true once an auto change starts.
            array1_ = apdat_.MakeRecommendedTargetCustomerIds();
            bool1_ = apdat_.CompareTargetCustomerIds(array1_);
            processStep_ = TARGET_CUSTOMER_STEP_NORMAL;
        }

        /** 人物にあったイベント: 更新 */
        private bool UpdateTargetCustomerSelect() {
            apdat_.resCom_.seb[65].Frame();
            // Customer info with result 0 opens the customer list. A list result other than -1
            // attaches that customer to slot select_. A level-unlock dialog with result 0 unlocks
            // the level of the slot's customer, if the slot has one.
            if (dialog_ != null) {
                SubForm dlg = dialog_;
                dialog_ = null;
                if (dlg.type_ == TYPE_CUSTOMER_INFO) {
                    if (dlg.result_ == 0) {
                        dialog_ = CreateCustomerList(1);
                        return base.Push(dialog_);
                    }
                } else if (dlg.type_ == TYPE_CUSTOMER_LIST) {
                    if (dlg.result_ != -1) {
                        apdat_.AttachTargetCustomer(dlg.result_, select_);
                        bool1_ = apdat_.CompareTargetCustomerIds(array1_);
                    }
                } else if (dlg.dialogId_ == DLGID_CHARA_LEVEL_UNLOCK && dlg.result_ == 0) {
                    int targetId = apdat_.GetTargetCustomerId(select_);
                    if (targetId != -1) {
                        UnlockCharaLevel(targetId);
                    }
                }
            }
            // During an auto change all input is skipped by the early return. Slot index receives
            // array1_[index] on the update where frame2_ equals 5 + 2*index. With three ids, the
            // slots fill at frames 5, 7 and 9, and the step ends once frame2_ passes 12, which
            // restores soft label 18.
            if (processStep_ == TARGET_CUSTOMER_STEP_AUTO_CHANGE) {
                int maxLoopCounter2 = 4 * array1_.Length;
                for (int index = 0; index < array1_.Length; index++) {
                    int frameOffset = frame2_ - (index * 2);
                    if (frameOffset == 5) {
                        int id = array1_[index];
                        apdat_.AttachTargetCustomer(id, index);
                    }
                }
                frame2_++;
                if (frame2_ > maxLoopCounter2) {
                    processStep_ = TARGET_CUSTOMER_STEP_NORMAL;
                    SetSoftLabel(18, 3, -1, -1);
                }
                return true;
            }
            // The modulo keeps frame_ from overflowing: at int.MaxValue - 1 the sum is
            // int.MaxValue, which wraps to 0.
            frame_ = (frame_ + 1) % int.MaxValue;
            int listResult = scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(1048576)) {
                // An empty slot (-1) opens the customer list to choose someone, and an occupied
                // slot opens the info form for that character.
                int cid = apdat_.GetTargetCustomerId(select_);
                if (cid == -1) {
                    dialog_ = CreateCustomerList(1);
                    return base.Push(dialog_);
                } else {
                    Character chara = apdat_.characters_[cid];
                    dialog_ = CreateCustomerInfo(chara, 1);
                    return base.Push(dialog_);
                }
            }
            if (canvas_.CheckKeyPulse(33554432)) {
                int cid = apdat_.GetTargetCustomerId(select_);
                if (cid != -1) {
                    dialog_ = MakeCharaLevelUnlockDialog(cid);
                    return base.Push(dialog_);
                }
            } else if (canvas_.CheckKeyPulse(67108864)) {   // recommend target
                // When the targets already match the recommendation, only event 126 fires and
                // nothing is charged. Otherwise 5 is paid in currency 0, and the callback starts
                // the auto change with frame2_ reset and the soft labels cleared.
                if (bool1_) {
                    apdat_.ExecEvent(126, null, string.Empty, -1);
                    return true;
                }
                apdat_.PayCost(5, 0, (bool paid) => {
                    apdat_.ExecEvent(125, null, string.Empty, -1);
                    bool1_ = true;
                    loopCounter_ = 10;
                    frame2_ = 0;
                    processStep_ = TARGET_CUSTOMER_STEP_AUTO_CHANGE;
                    SetSoftLabel(0, 0, -1, -1);
                });
                return true;
            } else if (apdat_.IsPushSoftLabel(18)) {
                // Detaching empties the selected slot, so bool1_ is compared again.
                apdat_.DetachTargetCustomer(select_);
                bool1_ = apdat_.CompareTargetCustomerIds(array1_);
            } else if (apdat_.IsPushSoftLabel(3)) {
                // The game is saved before closing only when sysSave_.ints[36] is 0.
                if (apdat_.sysSave_.ints[36] == 0) {
                    apdat_.OnSaveGame(true);
                }
                return Pop();
            }
            return true;
        }

        /** 人物にあったイベント: 描画 */
        private void DrawTargetCustomerSelect(Graphics g) {
            int wx = 0, wy = 0;
            DrawWindow(g, "动向调查get", 0);
            wx = 6;
            wy = 27;
            g.PushFont(10);
            apdat_.DrawFukidashi(g, "更容易获得设定目标的欢心。\n等级也会提升。",
                    AppData.ColorBlack, wx, wy, 222, 31, 201, 34, false, 0);
            g.PopFont();
            apdat_.DrawChara(g, wx + 209, wy + 47, 39, loopCounter_, 28, 100);

            wx = 9;
            wy = 67;
            DrawScrollList(g, wx, wy);

            wx = (view_.GetGameWidth() - 94) / 2;
            wy = 241;
            DrawTargetCustomerAutoSelectButton(g, wx, wy);
            // The auto-select button is dimmed while bool1_ is true, which matches the update path
            // that then skips payment.
            if (bool1_) {
                Lib.FillAlpha(g, Lib.BLACK, wx, wy, 94, 24);
            }
        }

        /* ------------------------------ */

        // カメラ移動

        /** カメラ移動へ */
        public static SubForm CreateCameraMove(int[] cursorTargetPos, CameraMovedMethod cameraMovedMethod = null) {
            // Element 0 of the array is the target x, and element 1 is the target y.
            return CreateCameraMove(cursorTargetPos[0], cursorTargetPos[1], cameraMovedMethod);
        }

        /** カメラ移動へ */
        public static SubForm CreateCameraMove(int cursorTargetX, int cursorTargetY, CameraMovedMethod cameraMovedMethod = null) {
            // The target goes in value1_/value2_, and the optional callback in OnCameraMoved.
            return new SubForm(TYPE_CAMERA_MOVE) { value1_ = cursorTargetX, value2_ = cursorTargetY, OnCameraMoved = cameraMovedMethod };
        }

        private void InitCameraMove() {
            apdat_.frmGame_.shouldDraw_ = true;
        }
        /// <summary>
        /// Each update eases from the cursor position stored in save_.ints[1]/[2] toward the
        /// target, with 15 as the duration argument. Because frame_ is pre-incremented, updates 1
        /// to 15 move the cursor, and the 16th turns forced drawing off, runs the callback and then
        /// pops. Blur is disabled on every update.
        /// </summary>
        private bool UpdateCameraMove() {
            apdat_.frmGame_.blur_.enabled = false;
            if (++frame_ > 15) {
                apdat_.frmGame_.shouldDraw_ = false;
                if (OnCameraMoved != null) {
                    OnCameraMoved();
                }
                return Pop();
            }
            int curX = apdat_.save_.ints[1];
            int curY = apdat_.save_.ints[2];
            curX = Graph.Easing(curX, value1_, 15, frame_, 80);
            curY = Graph.Easing(curY, value2_, 15, frame_, 80);
            apdat_.frmGame_.SetCursor(curX, curY);
            return true;
        }
        /// <summary>
        /// This screen draws nothing itself; InitCameraMove sets frmGame_.shouldDraw_, which stays
        /// on until the move ends.
        /// </summary>
        private void DrawCameraMove(Graphics g) {
        }

        /* ------------------------------ */

        // 車両図鑑

        /** 車両図鑑へ: 初期化 */
        private void InitCarPictureBook() {
            // Keeps one vector per car type, so model.type_ must be 0 to 7. Dummy models and
            // models with state_ 0 are left out. Each type becomes a page, so pagesNum_ is 8 even
            // when some pages are empty.
            aryList_ = Lib.CreateVectorArray(8);
            foreach (CarModel model in apdat_.carModels_) {
                if (model.id_ == CarModel.IdDummy || model.state_ == 0) {
                    continue;   // ダミー車両は表示しない
                }
                aryList_[model.type_].Add(model);
            }
            pagesNum_ = aryList_.Length;

            // 累計で閲覧した車両の数を取得
            value1_ = 0;
            // value1_ counts every model whose state_ is 1; value2_ takes its count from
            // TrainManager.
            foreach (CarModel model in apdat_.carModels_) {
                if (model.state_ == 1) {    // 閲覧可
                    value1_++;
                }
            }
            // 運用データの、車両種類数
            value2_ = TrainManager.GetInstance().CountRunningCarTypes();

            // The list is first sized from type 0's vector; UpdateCarPictureBook resizes it
            // whenever the page changes.
            int height = aryList_[0].Size();
            scrollList_ = new ScrollList(1, 3, height, height, 59, 0, 131072, 0, true);
            scrollList_.SetElementSize(220, 59);
            scrollList_.SetScrollBarOffset(2);
            this.ScrollListElementRender = CarPictureBookListRender;
            apdat_.ExecEvent(71, null, string.Empty, -1);
        }

        /** 車両図鑑へ: 更新 */
        private bool UpdateCarPictureBook() {
            apdat_.resCom_.seb[65].Frame();
            scrollList_.Update(true);

            bool pageChanged = false;
            if (this.canvas_.CheckKeyRepeat(0x040000)) {
                // Page changes wrap around: with 8 pages, going forward from 7 gives 0, and going
                // back from 0 gives (0 - 1 + 8) % 8 = 7.
                page_ = (page_ + 1) % pagesNum_;
                pageChanged = true;
            } else if (this.canvas_.CheckKeyRepeat(0x10000)) {
                page_ = (page_ - 1 + pagesNum_) % pagesNum_;
                pageChanged = true;
            }

            if (pageChanged) {
                scrollList_.SetElementsNum(aryList_[page_].Size());
                scrollList_.SetElementsMaxNum(aryList_[page_].Size());
                scrollList_.ResetScroll();
            }

            if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }

        /** 車両図鑑へ: 描画 */
        private void DrawCarPictureBook(Graphics g) {
            DrawWindow(g, LT("车辆一览") + " " + (page_ + 1) + "/" + pagesNum_, 0);
            DrawArrowLR(g, 14, 178, 18, 16, 16, 18, 0);

            g.SetColor(AppData.ColorBlack);
            g.DrawString(CarModel.TYPE_NAMES[page_], winW_ / 2, 31, Graphics.HCENTER);

            // A type with no entries shows a bubble instead of the list.
            if (aryList_[page_].IsEmpty()) {
                DrawAssistFukidashi(g, "尚未发现…", 40, 113, 164, 24, 34, 0);
            }
            else {
                DrawScrollList(g, 5, 46);
            }

            g.PushFont(10);
            g.SetColor(AppData.ColorBlack);
            g.DrawString("发现", 66, 227);
            g.DrawString(LT("", value1_), 93, 227);
            g.DrawString("运行", 121, 227);
            g.DrawString(LT("", value2_), 148, 227);
            g.PopFont();
        }

        /* ------------------------------ */

        // 収支報告

        /** 収支報告へ: 初期化 */
        private void InitBalanceReport() {
            // Array slot i holds BalanceRecordPeriod i+1, so PERIOD_NAMES[0] gets no page, and
            // DrawBalanceReport looks names up at page_+1.
            int periodsNum = PERIOD_NAMES.Length - 1;
            int columnsNum = 2;
            int recordsNum = BALANCE_RECORD_NAMES.Length;
            BalanceRecordManager instance = BalanceRecordManager.GetInstance();
            // The layout is [period][0 = income, 1 = expense][record], filled with 0.
            longTripleArray_ = Lib.CreateLongTripleArray(periodsNum, columnsNum, recordsNum, 0L);
            for (int i = 0; i < periodsNum; i++) {
                // The per-type getters fill every record slot except the last, because the loop
                // stops at recordsNum - 1.
                for (int j = 0; j < recordsNum - 1; j++) {
                    longTripleArray_[i][0][j] = instance.GetIncome((BalanceRecordPeriod)(i + 1), (BalanceRecordType)j);
                    longTripleArray_[i][1][j] = instance.GetExpense((BalanceRecordPeriod)(i + 1), (BalanceRecordType)j);
                }
            }
            // The last slot holds the subtotal from the Compute*Subtotal methods, so the last
            // BALANCE_RECORD_NAMES entry lines up with the subtotal row.
            int subtotalIndex = recordsNum - 1;
            for (int i = 0; i < periodsNum; i++) {
                longTripleArray_[i][0][subtotalIndex] = instance.ComputeIncomeSubtotal((BalanceRecordPeriod)(i + 1));
                longTripleArray_[i][1][subtotalIndex] = instance.ComputeExpenseSubtotal((BalanceRecordPeriod)(i + 1));
            }
            longArray1_ = new long[periodsNum];
            for (int i = 0; i < periodsNum; i++) {
                // One net total per period, drawn later as the total line and coloured by its
                // sign.
                longArray1_[i] = instance.ComputeTotal((BalanceRecordPeriod)(i + 1));
            }
            pagesNum_ = periodsNum;
            apdat_.ExecEvent(73, null, string.Empty, -1);
        }

        /** 収支報告へ: 更新 */
        private bool UpdateBalanceReport() {
            // Pages wrap in both directions, the same way as in the car picture book.
            if (this.canvas_.CheckKeyRepeat(262144)) {
                page_ = (page_ + 1) % pagesNum_;
            } else if (this.canvas_.CheckKeyRepeat(65536)) {
                page_ = (page_ - 1 + pagesNum_) % pagesNum_;
            }
            if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }

        /** 収支報告へ: 描画 */
        private void DrawBalanceReport(Graphics g) {
            int wx = 0, wy = 0;
            DrawWindow(g, LT("收支一览") + " " + (page_ + 1) + "/" + pagesNum_, 0);
            DrawArrowLR(g, 14, 178, 18, 16, 16, 18, 0);

            wx = 8;
            wy = 32;
            Lib.FillBox(g, wx, wy, 220, 163, new int[] {
                    AppData.ColorWhite, Color(214, 214, 214, 255) });

            // 横線
            g.SetColor(182, 185, 193);
            g.DrawLine(wx + 1, wy + 20, wx + 1 + 220 - 2, wy + 20, 1f);
            g.DrawLine(wx + 1, wy + 20 + 122, wx + 1 + 220 - 2, wy + 20 + 122, 1f);

            // 縦線
            g.DrawLine(wx + 44, wy + 1, wx + 44, wy + 1 + 163 - 2, 1f);
            g.DrawLine(wx + 130, wy + 1, wx + 130, wy + 1 + 142 - 2, 1f);

            g.SetColor(AppData.ColorWhite);
            g.DrawStringBold(PERIOD_NAMES[page_ + 1], wx + 9, wy + 4, AppData.ColorBlack);
            int x, y;
            x = wx + 87;
            y = wy + 4;
            g.SetColor(13, 78, 241);
            g.DrawString("收入", x, y, Graphics.HCENTER);
            g.SetColor(255, 30, 19);
            g.DrawString("支出", wx + 175, y, Graphics.HCENTER);
            // The names, income and expense columns all start at wy+25 with rows 20 pixels apart,
            // which keeps each row aligned across the three columns.
            DrawStringArray(g, BALANCE_RECORD_NAMES, wx + 21, wy + 25, 20, AppData.ColorBlack, Graphics.HCENTER, 12);
            DrawValueStrArray(g, longTripleArray_[page_][0], "<0>万", wx + 127, wy + 25, 20, Color(13, 78, 241, 255), Color(13, 78, 241, 255), Graphics.RIGHT);
            DrawValueStrArray(g, longTripleArray_[page_][1], "<0>万", wx + 217, wy + 25, 20, Color(255, 30, 19, 255), Color(255, 30, 19, 255), Graphics.RIGHT);
            g.SetColor(AppData.ColorBlack);
            g.DrawString("合计", wx + 21, wy + 145, Graphics.HCENTER);
            long total = longArray1_[page_];
            // A zero or positive total is drawn in the income blue, and a negative total in the
            // expense red.
            if (total >= 0L) {
                g.SetColor(13, 78, 241);
            } else {
                g.SetColor(255, 30, 19);
            }
            g.DrawString(LT("<0>万", Comma(total)), wx + 214, wy + 145, Graphics.RIGHT);

            // 収支
            wx = 8;
            wy = 197;
            Lib.FillBox(g, wx, wy, 220, 39, new int[] {
                    AppData.ColorWhite, Color(187, 244, 212, 255) });
            g.SetColor(AppData.ColorWhite);
            g.DrawLine(wx + 1, wy + 20, wx + 1 + 220 - 2, wy + 20, 1f);
            g.DrawLine(wx + 44, wy + 1, wx + 44, wy + 1 + 39 - 2, 1f);
            g.DrawLine(wx + 130, wy + 1, wx + 130, wy + 1 + 39 - 2, 1f);
            apdat_.resCom_.DrawSeb(g, wx + 9 + 6, wy + 2, 55);
            apdat_.resCom_.DrawSeb(g, wx + 9 + 6, wy + 23, 50);
            g.SetColor(13, 78, 241);
            DrawValueStrArray(g, new long[] { 100L, 500L }, "<0>", wx + 89, wy + 4, 19, Color(13, 78, 241, 255), Color(13, 78, 241, 255), Graphics.HCENTER);
            g.SetColor(255, 30, 19);
            DrawValueStrArray(g, new long[] { 100L, 500L }, "<0>", wx + 175, wy + 4, 19, Color(255, 30, 19, 255), Color(255, 30, 19, 255), Graphics.HCENTER);
        }

        /* ------------------------------ */

        // 情報・地図レベルが上がった

        /** 情報・地図レベルが上がった: 初期化 */
        public static SubForm CreateMapLevelUp(int mapDataId, int popEventId, int addChipModelNum) {
            // The map data id goes in value1_, the pop-event id in value2_, and the added chip
            // model count in value3_.
            return new SubForm(TYPE_MAP_LEVEL_UP) { value1_ = mapDataId, value2_ = popEventId, value3_ = addChipModelNum };
        }
        private void InitMapLevelUp() {
            jingle_ = 9;
            // value2_ must be a valid index into popEventData_.
            popEvent_ = apdat_.popEventData_[value2_];
        }

        /** 情報・地図レベルが上がった */
        private bool UpdateMapLevelUp() {
            // ポップアップイベント演出表示
            if (loopCounter2_++ < 5) {
                return true;
            }
            apdat_.resCom_.seb[65].Frame();
            if (canvas_.CheckKeyPulse(1048576)) {
                // Each close through this key adds 5 coins before popping the form.
                apdat_.AddCoin(5);
                return Pop();
            }
            return true;
        }
    }
}
