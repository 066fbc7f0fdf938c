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
            int a = Graph.Easing(0, 255, 5, loopCounter2_, 80);
            int b = Graph.Easing(15, 0, 5, loopCounter2_, 80);
            g.SetRenderMode(1, a);

            // 背景描画
            AppData.SetOffsetPosCenter(g, 240, 111, b);
            int originX = 0;
            int originY = 0;
            Lib.FillGradationRectV(g, originX, originY, 240, 111, Color(255, 255, 245, 255), Color(255, 239, 158, 255), 2);

            int x = originX + 10;
            int y = originY + 6;
            apdat_.resCom_.DrawSeb(g, x, y, DLGID_RENEW, value1_);

            // 発展のお知らせ描画
            int x2 = x + 25;
            int y2 = y + 24;
            Lib.FillBox(g, x2, y2, 170, 34, new int[] { Color(255, 255, 255, 192), Color(192, 192, 192, 224) });

            int cost = apdat_.save_.ints[22];

            int popLevel = popEvent_.population_[value1_];
            g.SetColor(AppData.ColorBlack);
            game.Map map = apdat_.maps_[0];
            g.DrawString(map.GetMapData().name_, x2 + 85, y2 + 4, 2);
            g.DrawString(LT("", popLevel), x2 + 85, y2 + 19, 2);

            apdat_.DrawChara(g, x + 22, y + 80, TYPE_BALANCE_REPORT, loopCounter_, 34, SHOP_SELECT_MENU_SIZE);
            apdat_.DrawChara(g, x + 199, y + 80, TYPE_BALANCE_REPORT, loopCounter_, TYPE_RESEARCH, SHOP_SELECT_MENU_SIZE);

            g.DrawString(LT("", cost), originX + 120, originY + DLGID_SPEED_UP, 2);
            apdat_.resCom_.DrawSebAnchor(g, originX + 120, originY - 13, DLGID_24H_AD, 2);

            originX = 5;
            originY = 114;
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
            return new SubForm(TYPE_YEARLY_REPORT) { array1_ = results };
        }

        private void InitYearlyReport()
        {
            CreateBgOffscreen();

            BalanceRecordManager recordManager = BalanceRecordManager.GetInstance();
            long uriage = array1_[0];
            long uriage2 = array1_[1];
            long uriage3 = array1_[2];
            int num = array1_[3];
            int num2 = array1_[4];
            int num3 = array1_[5];
            int num4 = array1_[6];
            int[] array = new int[]
            {
                0,
                0,
                (int)uriage3,
                0,
                AppData.ClampMin(num / 10, 1),
                AppData.ClampMin(num2 / 1, 1),
                0,
                AppData.ClampMin(num3 / SHOP_SELECT_MENU_SIZE, 1),
                AppData.ClampMin(num4 / SHOP_SELECT_MENU_SIZE, 1)
            };

            value1_ = Lib.Sum(array);

            var mapInfo = apdat_.map_.GetMapData();
            int id = mapInfo.id_;

            apdat_.GetSysGame(id).ints[8] = value1_;
            int num9 = 0;
            int num10 = 0;
            foreach (Building current in apdat_.map_.facilities_)
            {
                num9 += current.GetEquipmentMax();
                num10 += current.GetEmptyEquipSlotsNum();
            }

            apdat_.GetSysGame(id).ints[10] = num9;
            apdat_.GetSysGame(id).ints[9] = num10;

            if (value1_ > apdat_.GetMapHighscore(id))
            {
                apdat_.UpdateMapHighscore(id, value1_);
                if (value1_ > apdat_.GetHighScore())
                {
                    apdat_.SetHighScore(value1_);
                    apdat_.sysSave_.ints[TYPE_RESEARCH] = 0;
                }
            }

            textTable_ = new string[][]
            {
                new string[] {"销售", "经费", "利益", string.Empty, "站利用", "人口増加", string.Empty, "合计满足", "合计财产"},
                new string[]
                {
                    LT("<0>万", Comma(uriage)), LT("<0>万", Comma(uriage2)), LT("<0>万", Comma(uriage3)), 
                    string.Empty, LT("<0>人", Comma(num)), LT("<0>人", Comma(num2)), string.Empty,
                    Comma(num3), Comma(num4)
                },
                new string[]
                {
                    string.Empty, string.Empty, LT("<0>pt", array[2]), string.Empty,
                    LT("<0>pt", array[4]), LT("<0>pt", array[5]), string.Empty,
                    LT("<0>pt", array[7]), LT("<0>pt", array[8])
                },
            };

            array1_ = new int[]
            {
                AppData.ColorBlack, AppData.ColorBlack, (uriage3 >= 0) ? AppData.ColorBlack : AppData.ColorRed, 0,
                AppData.ColorBlack, AppData.ColorBlack, 0, AppData.ColorBlack, AppData.ColorBlack
            };

            apdat_.PlayBgm(0);
        }

        private bool UpdateYearlyReport()
        {
            if (canvas_.CheckKeyPulse(1048576))
            {
                base.Push(new SubForm(44));
                return Pop();
            }

            return true;
        }

        private void DrawYearlyReport(Graphics g)
        {
            g.PushOrigin(0, 0);
            view_.EndWindow();
            DrawRankingBg(g);
            view_.BeginWindow(g);

            DrawRankingTitleBox(g, LT("<0>年目的年间报告书", apdat_.GetYear()), 9, TYPE_TOWN_DEVELOP_CONFIRM);
            Lib.FillBox(g, 4, 70, 232, 200, new int[]
            {
                Color(140, 140, 140, 255),
                Color(255, 255, 255, 255)
            });

            var textTable_rows = this.textTable_[0].Length;
            DrawLines(g, textTable_rows, 5, DLGID_HIGHSPEED_MODE_RENTAL, EventBgWidth, 16, Color(213, 245, 255, 255));
            DrawStringArray(g, textTable_[0], 10, 76, 16, AppData.ColorBlue, 1, 10);
            DrawStringArray(g, textTable_[1], 174, DialogBoxHeight, 16, array1_, 4, 12);

            for (int i = 0; i < textTable_rows; i++)
            {
                if (this.textTable_[2][i].Length != 0)
                {
                    int boxWidth = 176;
                    int y = 72 + i * 16;
                    Lib.FillBox(g, boxWidth, y, TYPE_SEASON_EVENT, 15, Color(TYPE_LOBI, TYPE_LOBI, TYPE_LOBI, 255));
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
            g.SetColor(83, 246, TYPE_PAY_COST);
            g.DrawStringBold(LT("", value1_), 229f, 246f, AppData.ColorBlack, 4);
            g.PopFont();

            apdat_.DrawFukidashi(g, "近年蒸蒸日上。", AppData.ColorBlack, 9, view_.GetGameHeight() - TYPE_MAP_LEVEL_UP, 222, 25, 210, 34, false, 0);
            apdat_.DrawChara(g, 227, view_.GetGameHeight() - 2, TYPE_CAMERA_MOVE, loopCounter_, TYPE_RESEARCH, SHOP_SELECT_MENU_SIZE);

            GameView.AddTouch(2);
            g.PopOrigin();
        }

        /// ------------------------------
        /// 年間全国ランキング
        /// ------------------------------
        private void InitNationalRanking()
        {
            CreateBgOffscreen();

            int from = apdat_.GetCurrentMapRank();
            apdat_.UpdateRanking();
            value1_ = apdat_.GetCurrentMapRank();

            if (value1_ < from)
            {
                bool1_ = true;
            }

            value2_ = apdat_.GetCurrentMapHighscore();
            ranking_ = apdat_.GetRankingData(value2_);
            int length = apdat_.ranking_.Length;
            textTable_ = Lib.CreateDoubleArray<string>(3, length, null);

            for (int i = 0; i < length; i++)
            {
                int[] array = this.apdat_.ranking_[i];
                int value = array[3];
                int index = array[1];
                int value2 = array[2];
                string value3 = "---";

                if (array[0] == 0)
                {
                    value3 = this.apdat_.GetStationName(index);
                }
                else if (array[0] == 1)
                {
                    value3 = this.apdat_.rankingData_[index].name_;
                }

                this.textTable_[0][i] = LT("", value);
                this.textTable_[1][i] = value3;
                this.textTable_[2][i] = LT("<0>pt", Comma(value2));
            }

            string text;
            if (apdat_.IsRankIn(value1_))
            {
                text = apdat_.save_.strs[AppData.SAVES_NAME];
            }
            else
            {
                text = LT("<0>在圈外", apdat_.save_.strs[AppData.SAVES_NAME]);
            }

            textAry_ = new string[] { LT("", value1_), text, LT("<0>pt", Comma(value2_)) };
            int num = apdat_.rankingData_.Length;
            scrollList_ = new ext.util.ScrollList(1, 10, num, num, TYPE_TRAIN_PLACE, 1, 131072, 0, true).SetElementSize(212, TYPE_TRAIN_PLACE).SetScrollBarOffset(2);
            ScrollListElementRender = NationalRankingListRender;
        }

        private bool UpdateNationalRanking()
        {
            apdat_.resCom_.seb[DLGID_SPEED_UP].Frame();
            scrollList_.Update();

            if (apdat_.IsPushSoftLabel(21))
            {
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
            DrawScrollList(g, 14, TYPE_CAMERA_MOVE);

            // 画面下部のテキスト描画
            int x = 0;
            int y = view_.GetGameHeight() - 25;
            apdat_.DrawSebScale(g, x, y, apdat_.resCom_.seb[DLGID_TRAIN_SET_CONFIRM], 0, view_.GetGameWidth(), 25);

            g.PushFont(10);
            g.SetColor(AppData.ColorYellow);
            g.DrawString(textAry_[0], x + 10, y + 7);
            g.DrawString(textAry_[1], x + TYPE_MESSAGE_BOX, y + 7);
            g.DrawString(textAry_[2], x + EventBgWidth, y + 7, 4);
            g.PopFont();

            if (bool1_)
            {
                apdat_.resCom_.DrawSeb(g, x + 4, y - 8, DLGID_SPEED_UP);
            }
            g.PopOrigin();
        }

        /// ------------------------------
        /// 雇用相談
        /// ------------------------------
        public static SubForm CreateRecruitSelect(int slotIndex)
        {
            return new SubForm(TYPE_RECRUIT_SELECT) { value1_ = slotIndex };
        }

        private void InitRecruitSelect()
        {
            ResearchManager researchers = ResearchManager.GetInstance();
            ary1_ = new Vector();

            foreach (data.Character obj in apdat_.characters_)
            {
                if (obj != null && obj.IsRecruit())
                {
                    data.Character character = apdat_.characters_[obj.researcherCharaId_];

                    if (character.state_ != 2 && researchers.SearchResearcher(character.id_) == null)
                    {
                        character.ChangeState(1);
                        ((Vector<object>)ary1_).Add(character);
                    }
                }
            }

            pagesNum_ = ((Vector<object>)ary1_).Size();

            if (ResearchManager.GetInstance().GetResearcher(value1_) == null)
            {
                mode_ = 0;
            }
            else
            {
                mode_ = 1;
            }

            if (((Vector<object>)ary1_).IsEmpty())
            {
                apdat_.ExecEvent(15);
                Pop();
                return;
            }

            if (mode_ == 0)
            {
                apdat_.ExecEvent(TYPE_PLATFORM_SELECT);
            }
            else if (mode_ == 1)
            {
                apdat_.ExecEvent(TYPE_TOWN_DEVELOP_COMPLETE);
            }
        }

        private bool UpdateRecruitSelect()
        {
            apdat_.resCom_.seb[CoinShopBoxHeight].Frame();

            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }

            if (((Vector<object>)ary1_).IsEmpty())
            {
                return true;
            }

            if (canvas_.CheckKeyRepeat(262144))
            {
                page_ = ((page_ + 1) % pagesNum_);
            }
            else if (canvas_.CheckKeyRepeat(65536))
            {
                page_ = (((page_ - 1) + pagesNum_) % pagesNum_);
            }

            if (canvas_.CheckKeyPulse(1048576))
            {
                data.Character chara = (((Vector<object>)ary1_).ElementAt(page_) as data.Character);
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

                return true;
            }

            return true;
        }

        private void DrawRecruitSelect(Graphics g)
        {
            if (((Vector<object>)ary1_).IsEmpty())
            {
                return;
            }

            DrawWindow(g, LT("研究员") + " " + (page_ + 1) + "/" + pagesNum_, 0);
            int x = 3;
            int  y = TYPE_RESEARCH;

            data.Character chara = (((Vector<object>)ary1_).ElementAt(page_) as data.Character);

            if (((Vector<object>)ary1_).Size() > 1)
            {
                DrawArrowLR(g, 14, 178, 18, 16, 16, 18);
            }

            apdat_.resCom_.DrawSeb(g, x, y, DLGID_EXIT);

            g.PushFont(10);
            apdat_.DrawFukidashi(g, chara.text_, Color(CoinShopBoxHeight, 109, 166, 255), x + 6, y, 219, 34, 125, TYPE_MAIL, true, 0);
            g.PopFont();

            apdat_.DrawHuman(g, x + 117, y + 86, 1, loopCounter_, chara, 200, -1);

            x = TYPE_ENTRANCE_LOAD;
            y = ItemShopBoxWidth;
            int width = 113;
            int height = 18;
            Lib.FillBox(g, x, y, width, height, new int[]
            {
                AppData.ColorWhite,
                Color(5, 9, 128, 255)
            });

            g.PushFont(10);
            g.SetColor(AppData.ColorWhite);
            g.DrawString("获得", x + 7, y + 9, TYPE_MAIL);
            g.PopFont();

            int wordWidth = apdat_.DrawNumImage(g, LT("<0>万", Comma(chara.recruitCost_)), TYPE_TRAIN_PLACE, x + 107, y + 9, TYPE_TOWN_DEVELOP, false, SHOP_SELECT_MENU_SIZE);
            apdat_.resCom_.DrawSebAnchor(g, x + 107 - wordWidth - 3, y + 9, 34, TYPE_TOWN_DEVELOP);

            x = 11;
            y = 129;
            width = DialogBoxWidth;
            height = 80;
            Lib.FillBox(g, x, y, width, height, new int[]
            {
                Color(121, 142, 158, 255),
                AppData.ColorWhite
            });

            g.SetColor(67, CoinShopBoxWidth, 167);
            DrawString(g, chara.name_, x + 7, y + 5);

            if (chara.new_)
            {
                apdat_.resCom_.DrawSeb(g, x + 7, y + 20, CoinShopBoxHeight);
            }

            DrawString(g, "工资", x + 127, y + 5);
            string text2 = LT("<0>万", Comma(chara.GetSalaryMin()));
            apdat_.resCom_.DrawSebAnchor(g, x + 209 - Lib.StringWidth(g, text2) - 5, y + 4, 34, 4);
            DrawString(g, text2, x + 209, y + 5, 4);
            DrawString(g, "得意", x + TYPE_ITEM_BUY, y + TYPE_RESEARCH);
            DrawString(g, chara.GetSkill().name_, x + 120, y + TYPE_RESEARCH, 2);
            DrawString(g, LT("Lv<0>", chara.level_), x + TYPE_ITEM_BUY, y + 44);
            apdat_.DrawHorizontalMeter(g, DLGID_HIGHSPEED_MODE_RENTAL, x + 72, y + 44, Researcher.GetExpRate(chara));

            g.PushFont(10);
            g.DrawString(chara.GetSkill().explain_, x + 107, y + TYPE_TOWN_DEVELOP_COMPLETE, 2);
            g.PopFont();

            y = 212;

            if (mode_ == 0)
            {
                DrawButton(g, "決定", 71, y, 94, 3, 0, null);
            }
            else
            {
                Researcher researcher = ResearchManager.GetInstance().GetResearcher(value1_);
                data.Character character = researcher.GetCharacter();
                DrawButtonWithChara(g, LT("<0>交换", character.name_), TYPE_RESEARCH, y, 175, character, 3, 0, null);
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
            AppData.SetOffsetPosCenter(g, 225, TYPE_ITEM_EQUIP);
            int a = 0;
            int num = 255;

            if (processStep_ == 0)
            {
                a = Graph.Easing(-10, 0, 3, frame_, -100);
                num = Graph.Easing(0, 255, 3, frame_, -100);
            }
            else if (processStep_ == 2)
            {
                a = Graph.Easing(0, 10, 3, frame_, -100);
                num = Graph.Easing(255, 0, 3, frame_, -100);
            }

            g.SetRenderMode(1, num);
            Lib.FillBox(g, 0, a, 225, TYPE_ITEM_EQUIP, new int[]
            {
                Color(EventBgHeight, 154, 255, 255),
                AppData.ColorWhite,
                Color(TYPE_ITEM_EQUIP, DLGID_TRAIN_SET_CONFIRM, 199, 255)
            });

            g.SetColor(AppData.ColorWhite);
            g.DrawStringBold(LT("<0> 购入", item_.name_), 112f, (float)(a + 8), AppData.ColorBlack, 2);
            g.DrawStringBold(LT("现在 <0>个", item_.GetStock()), 112f, (float)(a + TYPE_TRAIN_PLACE), AppData.ColorBlack, 2);
            g.SetRenderMode();
            GameView.AddTouch(2);
        }

        /// ------------------------------
        /// アイテムボックス
        /// ------------------------------
        public static SubForm CreateItemBox(int mode)
        {
            return new SubForm(TYPE_ITEM_BOX) { mode_ = mode };
        }

        private void InitItemBox()
        {
            bool eligibleFlag = (mode_ == 1);
            ary1_ = apdat_.MakeItemList(eligibleFlag);

            if (!((Vector<object>)ary1_).IsEmpty())
            {
                textAry_ = MakeItemParamStrs((((Vector<object>)ary1_).FirstElement() as data.ItemData));
            }

            scrollList_ = new ext.util.ScrollList(6, 4, ((Vector<object>)ary1_).Size(), ((Vector<object>)ary1_).Size(), 40, 1, 131072, 3, true).SetElementSize(TYPE_MAIL, TYPE_MAIL).SetScrollBarOffset(8).SetListAreaOffsetX(-5).SetListAreaOffsetY(-4).SetListAreaWidthMax(217).SetListAreaHeightMax(163);
            ScrollListElementRender += ItemBoxListBgRender;
            ScrollListElementRender += ItemBoxListRender;
            apdat_.ExecEvent(72);
        }

        private bool UpdateItemBox()
        {
            if(dialog_ != null)
            {
                SubForm subForm = this.dialog_;
                this.dialog_ = null;
                if(item_ != null)
                {
                    if(item_.type_ == 1)
                    {
                        if(subForm.result_ == 0)
                        {
                            item_.SubStock(1);
                            int value = subForm.value1_;
                            int num = Lib.Random(item_.value_);
                            foreach(Building current in apdat_.map_.facilities_)
                            {
                                if(current.mapchip_.floor_ == value)
                                {
                                    int stockMax = current.GetStockMax();
                                    if(stockMax > 0)
                                    {
                                        current.AddStock(stockMax * num / SHOP_SELECT_MENU_SIZE);
                                    }
                                }
                            }
                            base.Push(MakeEvent(0, "活动", LT("<0>的设施的库存恢复了！", MakeFloorStr(apdat_.map_, value, "B", "F")), false, string.Empty, null, false));
                        }
                    }
                    else if(item_.type_ == 7)
                    {
                        if(subForm.result_ != -1)
                        {
                            item_.SubStock(1);
                            int result_ = subForm.result_;
                            data.Character character = apdat_.characters_[result_];
                            data.CharaEventData.ExecEvent(character.level_, character.charaEvent_, result_);
                        }
                    }
                    item_ = null;
                }
            }
            apdat_.resCom_.seb[CoinShopBoxHeight].Frame();
            scrollList_.Update();
            if(canvas_.CheckKeyPulse(1048576))
            {
                if(((Vector<object>)ary1_).IsEmpty())
                {
                    return true;
                }
                textAry_ = MakeItemParamStrs((((Vector<object>)ary1_).ElementAt(select_) as data.ItemData));
            }
            else if(canvas_.CheckKeyPulse(33554432))
            {
                if(((Vector<object>)ary1_).IsEmpty())
                {
                    return true;
                }

                if(mode_ == 0)
                {
                    data.ItemData itemData = (((Vector<object>)ary1_).ElementAt(select_) as data.ItemData);
                    item_ = itemData;
                    if(itemData.type_ == 0 || itemData.type_ == 12)
                    {
                        return true;
                    }
                    if(itemData.GetStock() <= 0)
                    {
                        apdat_.ExecEvent(12);
                        return true;
                    }
                    if(itemData.type_ == 1)
                    {
                        if(apdat_.map_.facilities_.IsEmpty())
                        {
                            apdat_.ExecEvent(TYPE_MAIL_BOX);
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
                                apdat_.ExecEvent(TYPE_MAIL_BOX);
                                return true;
                            }
                            itemData.SubStock(1);
                            int num4 = Lib.Random(itemData.value_);
                            foreach(Building current2 in apdat_.map_.facilities_)
                            {
                                int stockMax2 = current2.GetStockMax();
                                if(stockMax2 > 0)
                                {
                                    current2.AddStock(stockMax2 * num4 / SHOP_SELECT_MENU_SIZE);
                                }
                            }
                            base.Push(MakeEvent(0, "活动", "全设施的库存恢复了！", false, string.Empty, null, false));
                        }
                        else
                        {
                            if(itemData.type_ == 3)
                            {
                                apdat_.frmGame_.ChipSelectMode(itemData);
                                PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, TYPE_RESEARCH, "请点击指示的设施");
                                apdat_.PopAllSubForms();
                                apdat_.ExecEvent(24);
                                return true;
                            }
                            if(itemData.type_ == 4)
                            {
                                apdat_.frmGame_.ChipSelectMode(itemData);
                                PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, TYPE_RESEARCH, "请点击库存的设施票");
                                apdat_.PopAllSubForms();
                                apdat_.ExecEvent(TYPE_TRAIN_PLACE);
                                return true;
                            }
                            if(itemData.type_ == 5)
                            {
                                apdat_.frmGame_.ChipSelectMode(itemData);
                                PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, TYPE_RESEARCH, "请点击满足UP的设施");
                                apdat_.PopAllSubForms();
                                apdat_.ExecEvent(TYPE_RESEARCH);
                                return true;
                            }
                            if(itemData.type_ == 6)
                            {
                                apdat_.frmGame_.ChipSelectMode(itemData);
                                PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, TYPE_RESEARCH, "请点击LV提升的设施");
                                return apdat_.PopAllSubForms();
                            }
                            if(itemData.type_ == 7)
                            {
                                this.dialog_ = CreateCustomerList(2);
                                return base.Push(this.dialog_);
                            }
                            if(itemData.type_ == 8)
                            {
                                Vector<data.CarModel> vector = new Vector<data.CarModel>();
                                foreach(data.CarModel carModel in apdat_.carModels_)
                                {
                                    if(carModel.state_ == 1)
                                    {
                                        vector.Add(carModel);
                                    }
                                }
                                data.CarModel carModel2 = Lib.RandomElement(vector);
                                if(carModel2 != null)
                                {
                                    itemData.SubStock(1);
                                    base.Push(MakeEvent(15, itemData.name_, new int[]
                                    {
                                        3,
                                        itemData.id_
                                    }, false));
                                    SubForm subForm2 = MakeGetEvent(3, carModel2.id_, 1, false);
                                    subForm2.winFlag_ = 2;
                                    subForm2.bool1_ = true;
                                    base.Push(subForm2);
                                }
                            }
                            else if(itemData.type_ == 9)
                            {
                                Vector<data.ChipModel> vector2 = new Vector<data.ChipModel>();
                                foreach(data.ChipModel chipModel in apdat_.chipModels_)
                                {
                                    if(chipModel != null && chipModel.state_ != 0 && !chipModel.IsInifinity() && !chipModel.IsStockLimit())
                                    {
                                        vector2.Add(chipModel);
                                    }
                                }
                                data.ChipModel chipModel2 = Lib.RandomElement(vector2);
                                if(chipModel2 == null)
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
                                    SubForm subForm3 = MakeGetEvent(4, chipModel2.id_, 1, false);
                                    subForm3.winFlag_ = 2;
                                    subForm3.bool1_ = true;
                                    base.Push(subForm3);
                                }
                            }
                            else if(itemData.type_ == 10)
                            {
                                itemData.SubStock(1);
                                base.Push(MakeEvent(15, itemData.name_, new int[]
                                {
                                    1,
                                    itemData.id_
                                }, false));
                                SubForm subForm4 = MakeGetEvent(1, -1, Lib.Random(itemData.value_), false);
                                subForm4.winFlag_ = 2;
                                subForm4.bool1_ = true;
                                base.Push(subForm4);
                            }
                            else if(itemData.type_ == 11)
                            {
                                itemData.SubStock(1);
                                base.Push(MakeEvent(15, itemData.name_, new int[]
                                {
                                    0,
                                    itemData.id_
                                }, false));
                                SubForm subForm5 = MakeGetEvent(0, -1, Lib.Random(itemData.value_), false);
                                subForm5.winFlag_ = 2;
                                subForm5.bool1_ = true;
                                base.Push(subForm5);
                            }
                            else if(itemData.type_ == 15)
                            {
                                itemData.SubStock(1);
                                base.Push(MakeEvent(15, itemData.name_, new int[]
                                {
                                    2,
                                    itemData.id_
                                }, false));
                                SubForm subForm6 = MakeGetEvent(2, -1, Lib.Random(itemData.value_), false);
                                subForm6.winFlag_ = 2;
                                subForm6.bool1_ = true;
                                base.Push(subForm6);
                            }
                        }
                    }
                }
                else if(mode_ == 2 || mode_ == 1)
                {
                    if(((Vector<object>)ary1_).IsEmpty())
                    {
                        return Pop();
                    }
                    data.ItemData itemData2 = (((Vector<object>)ary1_).ElementAt(select_) as data.ItemData);
                    if(itemData2.GetStock() <= 0)
                    {
                        apdat_.ExecEvent(12);
                        return true;
                    }
                    result_ = itemData2.id_;
                    return Pop();
                }
            }
            if(apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }
    }
}
