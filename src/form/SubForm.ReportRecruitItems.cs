/*
 * Adds further SubForm screens using the same split into factory, Init, per-frame Update and Draw,
 * with state shared through fields such as array1_, value1_, textTable_, ary1_ and select_. The
 * yearly report scores the year's results, records per-map data and high scores, and on confirm
 * gives way to the national ranking. That screen updates the ranking and may push the ranking
 * bonus. Researcher recruitment pays its cost through a callback that adds or swaps the
 * researcher. The item box pushes follow-up dialogs into dialog_ and applies their result_ on its
 * next Update.
 */
using ext.util;
using game;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.ui;
using main;
using surface;
using kairo.unity.surface;

namespace form
{
    /**
     * シーン内で遷移する画面単位を管理するクラス
     */
    public partial class SubForm : MyFormBase, JRunnable
    {
        private void DrawMapLevelUp(Graphics g)
        {
            // loopCounter2_ drives the fade-in: alpha is eased up to 255 while the offset dy
            // shrinks from 15 to 0.
            int alpha = Graph.Easing(0, 255, 5, loopCounter2_, 80);
            int dy = Graph.Easing(15, 0, 5, loopCounter2_, 80);
            g.SetRenderMode(1, alpha);

            // 背景描画
            AppData.SetOffsetPosCenter(g, 240, 111, dy);
            int originX = 0;
            int originY = 0;
            Lib.FillGradationRectV(g, originX, originY, 240, 111, Color(255, 255, 245, 255), Color(255, 239, 158, 255), 2);

            int x = originX + 10;
            int y = originY + 6;
            // value1_ selects both the frame drawn here and the entry read from
            // popEvent_.population_.
            apdat_.resCom_.DrawSeb(g, x, y, 90, value1_);

            // 発展のお知らせ描画
            int x2 = x + 25;
            int y2 = y + 24;
            Lib.FillBox(g, x2, y2, 170, 34, new int[] { Color(255, 255, 255, 192), Color(192, 192, 192, 224) });

            // The displayed cost is read from save_.ints[22].
            int cost = apdat_.save_.ints[22];

            int popLevel = popEvent_.population_[value1_];
            g.SetColor(AppData.ColorBlack);
            game.Map map = apdat_.maps_[0];
            g.DrawString(map.GetMapData().name_, x2 + 85, y2 + 4, 2);
            g.DrawString(LT("", popLevel), x2 + 85, y2 + 19, 2);

            apdat_.DrawChara(g, x + 22, y + 80, 41, loopCounter_, 34, 100);
            apdat_.DrawChara(g, x + 199, y + 80, 41, loopCounter_, 28, 100);

            g.DrawString(LT("", cost), originX + 120, originY + 95, 2);
            apdat_.resCom_.DrawSebAnchor(g, originX + 120, originY - 13, 87, 2);

            originX = 5;
            originY = 114;
            // The first bonus box is drawn only when value3_ is positive, and it pushes the second
            // box down by 24.
            if (value3_ > 0)
            {
                DrawMapLevelUpBonusBox(g, LT("", value3_), originX, originY, false);
                originY += 24;
            }

            DrawMapLevelUpBonusBox(g, LT("", 5), originX, originY, true);
            g.SetRenderMode();
            GameView.AddTouch(2);
        }

        /// ------------------------------
        /// 年間レポート
        /// ------------------------------
        public static SubForm CreateYearlyReport(int[] results)
        {
            // The results array must hold seven values in the order InitYearlyReport reads them.
            return new SubForm(TYPE_YEARLY_REPORT) { array1_ = results };
        }

        private void InitYearlyReport()
        {
            CreateBgOffscreen();

            BalanceRecordManager recordManager = BalanceRecordManager.GetInstance();
            // Indices 0 to 6 hold sales, expenses, profit, station users, population increase,
            // total satisfaction and total property.
            long sales = array1_[0];
            long expenses = array1_[1];
            long profit = array1_[2];
            int stationUsers = array1_[3];
            int populationIncrease = array1_[4];
            int totalSatisfaction = array1_[5];
            int totalProperty = array1_[6];
            // Points mirror the report's nine rows, and the blank rows 0, 1, 3 and 6 score 0.
            // Profit counts in full, even when negative. The other values are divided and passed
            // to ClampMin with 1; for example, 2345 station users / 10 gives 234.
            int[] points = new int[]
            {
                0,
                0,
                (int)profit,
                0,
                AppData.ClampMin(stationUsers / 10, 1),
                AppData.ClampMin(populationIncrease / 1, 1),
                0,
                AppData.ClampMin(totalSatisfaction / 100, 1),
                AppData.ClampMin(totalProperty / 100, 1)
            };

            // The total score is the sum of all nine point slots.
            value1_ = Lib.Sum(points);

            var mapInfo = apdat_.map_.GetMapData();
            int id = mapInfo.id_;

            // The score and the summed equipment capacity and empty slots of every facility are
            // stored in the map's game record, at ints[8], ints[10] and ints[9].
            apdat_.GetSysGame(id).ints[8] = value1_;
            int equipmentMax = 0;
            int emptySlots = 0;
            foreach (Building current in apdat_.map_.facilities_)
            {
                equipmentMax += current.GetEquipmentMax();
                emptySlots += current.GetEmptyEquipSlotsNum();
            }

            apdat_.GetSysGame(id).ints[10] = equipmentMax;
            apdat_.GetSysGame(id).ints[9] = emptySlots;

            // The map's best score is replaced only when beaten. The overall high score is checked
            // only inside that branch, and sysSave_.ints[28] is reset to 0 when it is replaced.
            if (value1_ > apdat_.GetMapHighscore(id))
            {
                apdat_.UpdateMapHighscore(id, value1_);
                if (value1_ > apdat_.GetHighScore())
                {
                    apdat_.SetHighScore(value1_);
                    apdat_.sysSave_.ints[28] = 0;
                }
            }

            // Three parallel rows hold labels, values and points. An empty point string tells
            // DrawYearlyReport not to draw a dark box for that row.
            textTable_ = new string[][]
            {
                new string[] {"销售", "经费", "利益", string.Empty, "站利用", "人口増加", string.Empty, "合计满足", "合计财产"},
                new string[]
                {
                    LT("<0>万", Comma(sales)), LT("<0>万", Comma(expenses)), LT("<0>万", Comma(profit)), 
                    string.Empty, LT("<0>人", Comma(stationUsers)), LT("<0>人", Comma(populationIncrease)), string.Empty,
                    Comma(totalSatisfaction), Comma(totalProperty)
                },
                new string[]
                {
                    string.Empty, string.Empty, LT("<0>pt", points[2]), string.Empty,
                    LT("<0>pt", points[4]), LT("<0>pt", points[5]), string.Empty,
                    LT("<0>pt", points[7]), LT("<0>pt", points[8])
                },
            };

            // array1_ is overwritten with per-row value colors, with negative profit in red. This
            // must stay after the results have been read above.
            array1_ = new int[]
            {
                AppData.ColorBlack, AppData.ColorBlack, (profit >= 0) ? AppData.ColorBlack : AppData.ColorRed, 0,
                AppData.ColorBlack, AppData.ColorBlack, 0, AppData.ColorBlack, AppData.ColorBlack
            };

            apdat_.PlayBgm(0);
        }

        private bool UpdateYearlyReport()
        {
            if (canvas_.CheckKeyPulse(1048576))
            {
                // The national ranking is pushed before this report pops.
                base.Push(new SubForm(TYPE_NATIONAL_RANKING));
                return Pop();
            }

            return true;
        }

        private void DrawYearlyReport(Graphics g)
        {
            g.PushOrigin(0, 0);
            // The window is ended around DrawRankingBg so the background covers the whole screen,
            // and then reopened for the report.
            view_.EndWindow();
            DrawRankingBg(g);
            view_.BeginWindow(g);

            DrawRankingTitleBox(g, LT("<0>年目的年间报告书", apdat_.GetYear()), 9, 37);
            Lib.FillBox(g, 4, 70, 232, 200, new int[]
            {
                Color(140, 140, 140, 255),
                Color(255, 255, 255, 255)
            });

            var rows = this.textTable_[0].Length;
            DrawLines(g, rows, 5, 88, 230, 16, Color(213, 245, 255, 255));
            DrawStringArray(g, textTable_[0], 10, 76, 16, AppData.ColorBlue, 1, 10);
            DrawStringArray(g, textTable_[1], 174, 75, 16, array1_, 4, 12);

            for (int i = 0; i < rows; i++)
            {
                // Dark boxes sit only behind rows that have point text.
                if (this.textTable_[2][i].Length != 0)
                {
                    int boxX = 176;
                    int y = 72 + i * 16;
                    Lib.FillBox(g, boxX, y, 59, 15, Color(60, 60, 60, 255));
                }
            }

            DrawStringArray(g, textTable_[2], 227, 74, 16, Color(255, 198, 44, 255), 4, 12);

            Lib.FillBox(g, 6, 234, 228, 34, new int[]
            {
                Color(220, 224, 175, 255),
                Color(248, 255, 182, 255)
            });

            g.PushFont(10);
            g.SetColor(AppData.ColorBlue);
            g.DrawString("合计点数", 10f, 253f);
            g.PopFont();

            g.PushFont(18);
            g.SetColor(83, 246, 62);
            g.DrawStringBold(LT("", value1_), 229f, 246f, AppData.ColorBlack, 4);
            g.PopFont();

            apdat_.DrawFukidashi(g, "近年蒸蒸日上。", AppData.ColorBlack, 9, view_.GetGameHeight() - 42, 222, 25, 210, 34, false, 0);
            apdat_.DrawChara(g, 227, view_.GetGameHeight() - 2, 39, loopCounter_, 28, 100);

            GameView.AddTouch(2);
            g.PopOrigin();
        }

        /// ------------------------------
        /// 年間全国ランキング
        /// ------------------------------
        private void InitNationalRanking()
        {
            CreateBgOffscreen();

            // The rank is read before and after UpdateRanking. A smaller number afterwards sets
            // bool1_, and DrawNationalRanking shows the marker from frame 95 only when it is set.
            int from = apdat_.GetCurrentMapRank();
            apdat_.UpdateRanking();
            value1_ = apdat_.GetCurrentMapRank();

            if (value1_ < from)
            {
                bool1_ = true;
            }

            value2_ = apdat_.GetCurrentMapHighscore();
            // ranking_ can be null. UpdateNationalRanking then grants no bonus.
            ranking_ = apdat_.GetRankingData(value2_);
            int length = apdat_.ranking_.Length;
            textTable_ = Lib.CreateDoubleArray<string>(3, length, null);

            for (int i = 0; i < length; i++)
            {
                // Each entry holds a kind, an id, points and a rank at indices 0 to 3. Kind 0
                // takes a station name, kind 1 a rankingData_ name, and any other kind keeps
                // "---".
                int[] entry = this.apdat_.ranking_[i];
                int rank = entry[3];
                int id = entry[1];
                int points = entry[2];
                string name = "---";

                if (entry[0] == 0)
                {
                    name = this.apdat_.GetStationName(id);
                }
                else if (entry[0] == 1)
                {
                    name = this.apdat_.rankingData_[id].name_;
                }

                this.textTable_[0][i] = LT("", rank);
                this.textTable_[1][i] = name;
                this.textTable_[2][i] = LT("<0>pt", Comma(points));
            }

            string text;
            // Outside the ranked range, the player's name is wrapped in the out-of-ranking text.
            if (apdat_.IsRankIn(value1_))
            {
                text = apdat_.save_.strs[AppData.SAVES_NAME];
            }
            else
            {
                text = LT("<0>在圈外", apdat_.save_.strs[AppData.SAVES_NAME]);
            }

            textAry_ = new string[] { LT("", value1_), text, LT("<0>pt", Comma(value2_)) };
            int count = apdat_.rankingData_.Length;
            scrollList_ = new ext.util.ScrollList(1, 10, count, count, 26, 1, 131072, 0, true).SetElementSize(212, 26).SetScrollBarOffset(2);
            ScrollListElementRender = NationalRankingListRender;
        }

        private bool UpdateNationalRanking()
        {
            // The marker's animation frame is advanced every update, whether or not it is drawn.
            apdat_.resCom_.seb[95].Frame();
            scrollList_.Update();

            if (apdat_.IsPushSoftLabel(21))
            {
                // The bonus is pushed only when the player ranks in and bonus data exists;
                // otherwise the form just closes.
                if (!apdat_.IsRankIn(value1_) || ranking_ == null)
                {
                    return Pop();
                }

                base.Push(CreateRankingBonus(value1_, ranking_));
                apdat_.ExecEvent();
                return Pop();
            }

            return true;
        }

        private void DrawNationalRanking(Graphics g)
        {
            g.PushOrigin(0, 0);
            view_.EndWindow();
            DrawRankingBg(g);
            view_.BeginWindow(g);
            DrawRankingTitleBox(g, "年间全国排名", 9, 7);
            DrawScrollList(g, 14, 39);

            // 画面下部のテキスト描画
            int x = 0;
            int y = view_.GetGameHeight() - 25;
            apdat_.DrawSebScale(g, x, y, apdat_.resCom_.seb[97], 0, view_.GetGameWidth(), 25);

            g.PushFont(10);
            g.SetColor(AppData.ColorYellow);
            g.DrawString(textAry_[0], x + 10, y + 7);
            g.DrawString(textAry_[1], x + 53, y + 7);
            g.DrawString(textAry_[2], x + 230, y + 7, 4);
            g.PopFont();

            if (bool1_)
            {
                apdat_.resCom_.DrawSeb(g, x + 4, y - 8, 95);
            }
            g.PopOrigin();
        }

        /// ------------------------------
        /// 雇用相談
        /// ------------------------------
        public static SubForm CreateRecruitSelect(int slotIndex)
        {
            // value1_ is the researcher slot index that the hire fills or replaces.
            return new SubForm(TYPE_RECRUIT_SELECT) { value1_ = slotIndex };
        }

        private void InitRecruitSelect()
        {
            ResearchManager researchers = ResearchManager.GetInstance();
            ary1_ = new Vector();

            foreach (data.Character obj in apdat_.characters_)
            {
                // Recruitable characters point through researcherCharaId_ to the character
                // offered. That character is offered only if its state_ is not 2 and it is not
                // already a researcher, and Init moves each offered character to state 1.
                if (obj != null && obj.IsRecruit())
                {
                    data.Character character = apdat_.characters_[obj.researcherCharaId_];

                    if (character.state_ != 2 && researchers.SearchResearcher(character.id_) == null)
                    {
                        character.ChangeState(1);
                        ary1_.Add(character);
                    }
                }
            }

            pagesNum_ = ary1_.Size();

            // Mode 0 adds a researcher to an empty slot, and mode 1 swaps out the researcher
            // already in it.
            if (ResearchManager.GetInstance().GetResearcher(value1_) == null)
            {
                mode_ = 0;
            }
            else
            {
                mode_ = 1;
            }

            // With no candidates, event 15 runs and the form pops before any mode event. Update
            // and Draw also guard against the empty list.
            if (ary1_.IsEmpty())
            {
                apdat_.ExecEvent(15);
                Pop();
                return;
            }

            if (mode_ == 0)
            {
                apdat_.ExecEvent(55);
            }
            else if (mode_ == 1)
            {
                apdat_.ExecEvent(61);
            }
        }

        private bool UpdateRecruitSelect()
        {
            apdat_.resCom_.seb[65].Frame();

            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }

            if (ary1_.IsEmpty())
            {
                return true;
            }

            if (canvas_.CheckKeyRepeat(262144))
            {
                // Paging wraps around. With 3 pages, moving forward from page 2 gives 0, and
                // moving back from 0 gives (−1 + 3) % 3 = 2.
                page_ = ((page_ + 1) % pagesNum_);
            }
            else if (canvas_.CheckKeyRepeat(65536))
            {
                page_ = (((page_ - 1) + pagesNum_) % pagesNum_);
            }

            if (canvas_.CheckKeyPulse(1048576))
            {
                data.Character chara = (ary1_.ElementAt(page_) as data.Character);
                // The callback handles the hire. In mode 1 it first removes the research menu,
                // then it pushes the character's second talk, clears new_ and pops.
                apdat_.PayCost(chara.recruitCost_, 1, (bool paid) =>
                {
                    if (mode_ == 0)
                    {
                        ResearchManager.GetInstance().AddResearcher(value1_, chara.id_);
                    }
                    else
                    {
                        apdat_.RemoveSubForm(TYPE_RESEARCH_MENU);
                        ResearchManager.GetInstance().ChangeResearcher(value1_, chara.id_);
                    }

                    base.Push(MakeTalkForm(chara.talks_[1], chara.id_, string.Empty));
                    chara.new_ = false;
                    Pop();
                });

                // Update returns at once, and closing the form is left to the PayCost callback.
                return true;
            }

            return true;
        }

        private void DrawRecruitSelect(Graphics g)
        {
            if (ary1_.IsEmpty())
            {
                return;
            }

            DrawWindow(g, LT("研究员") + " " + (page_ + 1) + "/" + pagesNum_, 0);
            int x = 3;
            int  y = 28;

            data.Character chara = (ary1_.ElementAt(page_) as data.Character);

            if (ary1_.Size() > 1)
            {
                // The left and right arrows are drawn only when there is more than one candidate.
                DrawArrowLR(g, 14, 178, 18, 16, 16, 18);
            }

            apdat_.resCom_.DrawSeb(g, x, y, 98);

            g.PushFont(10);
            apdat_.DrawFukidashi(g, chara.text_, Color(65, 109, 166, 255), x + 6, y, 219, 34, 125, 32, true, 0);
            g.PopFont();

            apdat_.DrawHuman(g, x + 117, y + 86, 1, loopCounter_, chara, 200, -1);

            x = 64;
            y = 106;
            int width = 113;
            int height = 18;
            Lib.FillBox(g, x, y, width, height, new int[]
            {
                AppData.ColorWhite,
                Color(5, 9, 128, 255)
            });

            g.PushFont(10);
            g.SetColor(AppData.ColorWhite);
            g.DrawString("获得", x + 7, y + 9, 32);
            g.PopFont();

            // DrawNumImage returns the drawn width, which places the icon 3 pixels left of the
            // number.
            int wordWidth = apdat_.DrawNumImage(g, LT("<0>万", Comma(chara.recruitCost_)), 26, x + 107, y + 9, 36, false, 100);
            apdat_.resCom_.DrawSebAnchor(g, x + 107 - wordWidth - 3, y + 9, 34, 36);

            x = 11;
            y = 129;
            width = 214;
            height = 80;
            Lib.FillBox(g, x, y, width, height, new int[]
            {
                Color(121, 142, 158, 255),
                AppData.ColorWhite
            });

            g.SetColor(67, 110, 167);
            DrawString(g, chara.name_, x + 7, y + 5);

            if (chara.new_)
            {
                apdat_.resCom_.DrawSeb(g, x + 7, y + 20, 65);
            }

            DrawString(g, "工资", x + 127, y + 5);
            string salary = LT("<0>万", Comma(chara.GetSalaryMin()));
            // The salary icon is placed using the measured width of the salary text, so it stays
            // to the left of that text whatever its length.
            apdat_.resCom_.DrawSebAnchor(g, x + 209 - Lib.StringWidth(g, salary) - 5, y + 4, 34, 4);
            DrawString(g, salary, x + 209, y + 5, 4);
            DrawString(g, "得意", x + 46, y + 28);
            DrawString(g, chara.GetSkill().name_, x + 120, y + 28, 2);
            DrawString(g, LT("Lv<0>", chara.level_), x + 46, y + 44);
            apdat_.DrawHorizontalMeter(g, 88, x + 72, y + 44, Researcher.GetExpRate(chara));

            g.PushFont(10);
            g.DrawString(chara.GetSkill().explain_, x + 107, y + 61, 2);
            g.PopFont();

            y = 212;

            if (mode_ == 0)
            {
                DrawButton(g, "決定", 71, y, 94, 3, 0, null);
            }
            else
            {
                // In mode 1 the slot held a researcher when Init ran, and the button shows that
                // researcher's name.
                Researcher researcher = ResearchManager.GetInstance().GetResearcher(value1_);
                data.Character character = researcher.GetCharacter();
                DrawButtonWithChara(g, LT("<0>交换", character.name_), 28, y, 175, character, 3, 0, null);
            }
        }

        /// ------------------------------
        /// アイテム購入確認
        /// ------------------------------
        public static SubForm CreateItemBuy(data.ItemData item)
        {
            return new SubForm(TYPE_ITEM_BUY) { item_ = item };
        }

        private void InitItemBuy()
        {
            // Steps 0, 1 and 2 are fade in, waiting and fade out, with the same frame counts as
            // the other banners.
            processStep_ = 0;
        }

        private bool UpdateItemBuy()
        {
            if (processStep_ == 0)
            {
                frame_++;

                if (frame_ > 3)
                {
                    frame_ = 0;
                    processStep_ = 1;
                }
            }
            else if (processStep_ == 1)
            {
                if (canvas_.CheckKeyPulse(1048576))
                {
                    processStep_ = 2;
                }
            }
            else if (processStep_ == 2)
            {
                frame_++;

                if (frame_ > 3)
                {
                    return Pop();
                }
            }

            return true;
        }

        private void DrawItemBuy(Graphics g)
        {
            AppData.SetOffsetPosCenter(g, 225, 48);
            int dy = 0;
            int alpha = 255;

            if (processStep_ == 0)
            {
                dy = Graph.Easing(-10, 0, 3, frame_, -100);
                alpha = Graph.Easing(0, 255, 3, frame_, -100);
            }
            else if (processStep_ == 2)
            {
                dy = Graph.Easing(0, 10, 3, frame_, -100);
                alpha = Graph.Easing(255, 0, 3, frame_, -100);
            }

            g.SetRenderMode(1, alpha);
            Lib.FillBox(g, 0, dy, 225, 48, new int[]
            {
                Color(130, 154, 255, 255),
                AppData.ColorWhite,
                Color(48, 97, 199, 255)
            });

            g.SetColor(AppData.ColorWhite);
            g.DrawStringBold(LT("<0> 购入", item_.name_), 112f, (float)(dy + 8), AppData.ColorBlack, 2);
            // The stock count comes from GetStock at draw time.
            g.DrawStringBold(LT("现在 <0>个", item_.GetStock()), 112f, (float)(dy + 26), AppData.ColorBlack, 2);
            g.SetRenderMode();
            GameView.AddTouch(2);
        }

        /// ------------------------------
        /// アイテムボックス
        /// ------------------------------
        public static SubForm CreateItemBox(int mode)
        {
            // In mode 0 the selected item is used. Modes 1 and 2 return the chosen item's id in
            // result_, and mode 1 also builds its list with the flag set to true.
            return new SubForm(TYPE_ITEM_BOX) { mode_ = mode };
        }

        private void InitItemBox()
        {
            bool eligibleFlag = (mode_ == 1);
            ary1_ = apdat_.MakeItemList(eligibleFlag);

            // The detail text is built only when the list has an item.
            if (!ary1_.IsEmpty())
            {
                textAry_ = MakeItemParamStrs((ary1_.FirstElement() as data.ItemData));
            }

            scrollList_ = new ext.util.ScrollList(6, 4, ary1_.Size(), ary1_.Size(), 40, 1, 131072, 3, true).SetElementSize(32, 32).SetScrollBarOffset(8).SetListAreaOffsetX(-5).SetListAreaOffsetY(-4).SetListAreaWidthMax(217).SetListAreaHeightMax(163);
            // Two renderers are chained, the background first and then the item.
            ScrollListElementRender += ItemBoxListBgRender;
            ScrollListElementRender += ItemBoxListRender;
            apdat_.ExecEvent(72);
        }

        private bool UpdateItemBox()
        {
            // dialog_ is set when this form pushes a floor or customer dialog. The next Update
            // reads the dialog's result once and clears it, and item_ remembers which item opened
            // it.
            if(dialog_ != null)
            {
                SubForm subForm = this.dialog_;
                this.dialog_ = null;
                if(item_ != null)
                {
                    if(item_.type_ == 1)
                    {
                        // A result_ of 0 means a floor was chosen. One stock is used, and every
                        // facility on that floor with a positive stockMax gains stockMax × rate /
                        // 100. For example, 40 × 25 / 100 gives 10.
                        if(subForm.result_ == 0)
                        {
                            item_.SubStock(1);
                            int floor = subForm.value1_;
                            int rate = Lib.Random(item_.value_);
                            foreach(Building building in apdat_.map_.facilities_)
                            {
                                if(building.mapchip_.floor_ == floor)
                                {
                                    int stockMax = building.GetStockMax();
                                    if(stockMax > 0)
                                    {
                                        building.AddStock(stockMax * rate / 100);
                                    }
                                }
                            }
                            base.Push(MakeEvent(0, "活动", LT("<0>的设施的库存恢复了！", MakeFloorStr(apdat_.map_, floor, "B", "F")), false, string.Empty, null, false));
                        }
                    }
                    else if(item_.type_ == 7)
                    {
                        // result_ holds the chosen character's id, and -1 means nothing was
                        // picked, so no stock is used.
                        if(subForm.result_ != -1)
                        {
                            item_.SubStock(1);
                            int charaId = subForm.result_;
                            data.Character character = apdat_.characters_[charaId];
                            data.CharaEventData.ExecEvent(character.level_, character.charaEvent_, charaId);
                        }
                    }
                    // item_ is cleared so the dialog result is applied only once.
                    item_ = null;
                }
            }
            apdat_.resCom_.seb[65].Frame();
            scrollList_.Update();
            // Pulse 1048576 refreshes the detail text for the selection, and pulse 33554432 acts
            // on the selected item.
            if(canvas_.CheckKeyPulse(1048576))
            {
                if(ary1_.IsEmpty())
                {
                    return true;
                }
                textAry_ = MakeItemParamStrs((ary1_.ElementAt(select_) as data.ItemData));
            }
            else if(canvas_.CheckKeyPulse(33554432))
            {
                if(ary1_.IsEmpty())
                {
                    return true;
                }

                if(mode_ == 0)
                {
                    data.ItemData itemData = (ary1_.ElementAt(select_) as data.ItemData);
                    // item_ is set before the type checks, so a dialog pushed below still knows
                    // which item to apply. Types 0 and 12 do nothing here.
                    item_ = itemData;
                    if(itemData.type_ == 0 || itemData.type_ == 12)
                    {
                        return true;
                    }
                    // An item with no stock runs event 12 and is not applied.
                    if(itemData.GetStock() <= 0)
                    {
                        apdat_.ExecEvent(12);
                        return true;
                    }
                    if(itemData.type_ == 1)
                    {
                        // Types 1 and 2 need at least one facility, and event 31 runs when there
                        // is none. Type 1 then asks for a floor; type 2 restocks every facility at
                        // once.
                        if(apdat_.map_.facilities_.IsEmpty())
                        {
                            apdat_.ExecEvent(31);
                            return true;
                        }
                        this.dialog_ = CreateAddFloor(1);
                        return base.Push(this.dialog_);
                    }
                    else
                    {
                        if(itemData.type_ == 2)
                        {
                            if(apdat_.map_.facilities_.IsEmpty())
                            {
                                apdat_.ExecEvent(31);
                                return true;
                            }
                            itemData.SubStock(1);
                            int rate = Lib.Random(itemData.value_);
                            foreach(Building building in apdat_.map_.facilities_)
                            {
                                int stockMax = building.GetStockMax();
                                if(stockMax > 0)
                                {
                                    building.AddStock(stockMax * rate / 100);
                                }
                            }
                            base.Push(MakeEvent(0, "活动", "全设施的库存恢复了！", false, string.Empty, null, false));
                        }
                        else
                        {
                            if(itemData.type_ == 3)
                            {
                                // Types 3 to 6 switch the game into choosing a facility with this
                                // item and close all sub-forms, without using any stock here. Type
                                // 6 runs no event and returns the result of PopAllSubForms.
                                apdat_.frmGame_.ChipSelectMode(itemData);
                                PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "请点击指示的设施");
                                apdat_.PopAllSubForms();
                                apdat_.ExecEvent(24);
                                return true;
                            }
                            if(itemData.type_ == 4)
                            {
                                apdat_.frmGame_.ChipSelectMode(itemData);
                                PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "请点击库存的设施票");
                                apdat_.PopAllSubForms();
                                apdat_.ExecEvent(26);
                                return true;
                            }
                            if(itemData.type_ == 5)
                            {
                                apdat_.frmGame_.ChipSelectMode(itemData);
                                PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "请点击满足UP的设施");
                                apdat_.PopAllSubForms();
                                apdat_.ExecEvent(28);
                                return true;
                            }
                            if(itemData.type_ == 6)
                            {
                                apdat_.frmGame_.ChipSelectMode(itemData);
                                PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "请点击LV提升的设施");
                                return apdat_.PopAllSubForms();
                            }
                            if(itemData.type_ == 7)
                            {
                                this.dialog_ = CreateCustomerList(2);
                                return base.Push(this.dialog_);
                            }
                            if(itemData.type_ == 8)
                            {
                                // Type 8 picks a random car model in state 1. When none is found,
                                // no stock is used and nothing is pushed.
                                Vector<data.CarModel> carModels = new Vector<data.CarModel>();
                                foreach(data.CarModel carModel in apdat_.carModels_)
                                {
                                    if(carModel.state_ == 1)
                                    {
                                        carModels.Add(carModel);
                                    }
                                }
                                data.CarModel car = Lib.RandomElement(carModels);
                                if(car != null)
                                {
                                    itemData.SubStock(1);
                                    base.Push(MakeEvent(15, itemData.name_, new int[]
                                    {
                                        3,
                                        itemData.id_
                                    }, false));
                                    // Each reward is shown as a use event followed by a get event,
                                    // with winFlag_ 2 and bool1_ set on the get event.
                                    SubForm getEvent = MakeGetEvent(3, car.id_, 1, false);
                                    getEvent.winFlag_ = 2;
                                    getEvent.bool1_ = true;
                                    base.Push(getEvent);
                                }
                            }
                            else if(itemData.type_ == 9)
                            {
                                Vector<data.ChipModel> chipModels = new Vector<data.ChipModel>();
                                foreach(data.ChipModel chipModel in apdat_.chipModels_)
                                {
                                    // Type 9 chooses among chip models that are present, not in
                                    // state 0 and neither infinite nor stock-limited. With none
                                    // available, event 30 runs and no stock is used.
                                    if(chipModel != null && chipModel.state_ != 0 && !chipModel.IsInfinity() && !chipModel.IsStockLimit())
                                    {
                                        chipModels.Add(chipModel);
                                    }
                                }
                                data.ChipModel chip = Lib.RandomElement(chipModels);
                                if(chip == null)
                                {
                                    apdat_.ExecEvent(30);
                                }
                                else
                                {
                                    itemData.SubStock(1);
                                    base.Push(MakeEvent(15, itemData.name_, new int[]
                                    {
                                        4,
                                        itemData.id_
                                    }, false));
                                    SubForm getEvent = MakeGetEvent(4, chip.id_, 1, false);
                                    getEvent.winFlag_ = 2;
                                    getEvent.bool1_ = true;
                                    base.Push(getEvent);
                                }
                            }
                            else if(itemData.type_ == 10)
                            {
                                // Types 10, 11 and 15 always use one stock and grant an amount
                                // from Lib.Random(value_). They pass 1, 0 and 2 as the first
                                // get-event argument, with id -1.
                                itemData.SubStock(1);
                                base.Push(MakeEvent(15, itemData.name_, new int[]
                                {
                                    1,
                                    itemData.id_
                                }, false));
                                SubForm getEvent = MakeGetEvent(1, -1, Lib.Random(itemData.value_), false);
                                getEvent.winFlag_ = 2;
                                getEvent.bool1_ = true;
                                base.Push(getEvent);
                            }
                            else if(itemData.type_ == 11)
                            {
                                itemData.SubStock(1);
                                base.Push(MakeEvent(15, itemData.name_, new int[]
                                {
                                    0,
                                    itemData.id_
                                }, false));
                                SubForm getEvent = MakeGetEvent(0, -1, Lib.Random(itemData.value_), false);
                                getEvent.winFlag_ = 2;
                                getEvent.bool1_ = true;
                                base.Push(getEvent);
                            }
                            else if(itemData.type_ == 15)
                            {
                                itemData.SubStock(1);
                                base.Push(MakeEvent(15, itemData.name_, new int[]
                                {
                                    2,
                                    itemData.id_
                                }, false));
                                SubForm getEvent = MakeGetEvent(2, -1, Lib.Random(itemData.value_), false);
                                getEvent.winFlag_ = 2;
                                getEvent.bool1_ = true;
                                base.Push(getEvent);
                            }
                        }
                    }
                }
                else if(mode_ == 2 || mode_ == 1)
                {
                    if(ary1_.IsEmpty())
                    {
                        return Pop();
                    }
                    data.ItemData itemData2 = (ary1_.ElementAt(select_) as data.ItemData);
                    if(itemData2.GetStock() <= 0)
                    {
                        apdat_.ExecEvent(12);
                        return true;
                    }
                    // The chosen item's id is left in result_ for the form that pushed this one to
                    // read after the pop.
                    result_ = itemData2.id_;
                    return Pop();
                }
            }
            // Soft label 3 closes the item box in every mode.
            if(apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }
    }
}
