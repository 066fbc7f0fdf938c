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
        private void DrawAddFloor(Graphics g) {
            DrawWindow(g, ADD_FLOOR_TITLES[mode_], 0);
            int num = 14;
            int num2 = 30;
            for (int i = 0; i < apdat_.map_.floor_.Length; i++) {
                int num3 = num;
                int num4 = num2 + i * 27;
                int floorsMaxNum = apdat_.map_.GetFloorsMaxNum() - 1 - i;
                int floorState = apdat_.map_.GetFloorState(floorsMaxNum);
                Lib.FillBox(g, num3, num4, 208, 26, AddFloorListBoxColors[floorState]);

                if (floorState == 0) {
                    continue;
                }
                g.SetColor(AddFloorStrColors[floorState]);
                g.DrawString(MakeFloorStr(apdat_.map_, floorsMaxNum, "B", "F"), (float)(num3 + 25), (float)(num4 + 7), 2);
                if (floorState == 1) {
                    if (mode_ == 0) {
                        if (apdat_.map_.GetFloorState(floorsMaxNum + 1) == 2 || apdat_.map_.GetFloorState(floorsMaxNum - 1) == 2) {
                            apdat_.resCom_.DrawSebAnchor(g, (float)(num3 + 104 + 1), (float)(num4 + 1), 35, 3, 2);
                            g.SetColor(47, 47, 47);
                            g.DrawStringBold("扩建", (float)(num3 + 104 + 1), (float)(num4 + 13 - 1), Lib.GetColorOfRGB(255, 255, 255), 34);
                            apdat_.resCom_.DrawSeb(g, (float)(num3 + 184), (float)(num4 + 2), 36);
                            kairo.unity.surface.GameView.AddTouch(g, 11, num3, num4, 208, 26, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
                        } else {
                            Lib.FillAlpha(g, MyFormBase.Color(64, 64, 64, 255), num3 + 1, num4 + 1, 206, 24);
                            DrawString(g, "不扩建", num3, num4, 208, 26, 34, MyFormBase.Color(70, 71, 104, 255));
                        }
                    }
                } else {
                    MapData mapData = apdat_.mapList_[apdat_.map_.dataId_];
                    int topFloor_ = mapData.topFloor_;
                    int num5 = topFloor_ + 1 - i;
                    int floor;
                    if (num5 >= 2) {
                        floor = 0;
                    } else if (num5 == 1) {
                        floor = 1;
                    } else {
                        floor = 2;
                    }
                    apdat_.resCom_.DrawSebAnchor(g, (float)(num3 + 104 + 1), (float)(num4 + 1), 35, floor, 2);
                    if (mode_ == 1) {
                        kairo.unity.surface.GameView.AddTouch(g, 11, num3, num4, 208, 26, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
                    }
                }

                if (!bool1_ && i == select_) {
                    apdat_.resCom_.DrawSeb(g, (float)(num3 - 4), (float)(num4 + 12), 4);
                }
            }

            num = 6;
            num2 = 166;
            Lib.FillBox(g, num, num2, 224, 71, new int[]{Lib.GetColorOfRGB(174, 174, 174), Lib.GetColorOfRGB(231, 231, 231), Lib.GetColorOfRGB(255, 255, 255)});

            if (mode_ == 0) {
                if (bool1_) {
                    g.SetColor(AppData.ColorBlack);
                    g.DrawString(apdat_.map_.GetMapData().name_, (float)(num + 112), (float)(num2 + 11), 2);
                } else {
                    int addFloorCost = apdat_.map_.GetAddFloorCost();
                    int addAreaCost = apdat_.map_.GetAddAreaCost();
                    if (apdat_.CheckMoney(addFloorCost + addAreaCost)) {
                        g.SetColor(AppData.ColorBlack);
                    } else {
                        g.SetColor(AppData.ColorRed);
                    }
                    g.DrawString(LT("费用:<0>万+増设:<1>万", Comma(addFloorCost) + "\t" + Comma(addAreaCost)), (float)(num + 112), (float)(num2 + 11), 2);
                }
            }

            apdat_.DrawChara(g, num + 16, num2 + 31, 38, frame_, 34, 100);
            apdat_.DrawChara(g, num + 208, num2 + 31, 39, frame_, 34, 100);
            num += 3;
            num2 += 33;
            Lib.DrawRepeatSeb(g, apdat_.resCom_.seb[30], num, num2, 218, 35);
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
            Lib.DrawString2(g, text, num, num2, 218, 35, 34, 4);
        }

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
            scrollList_ = new ScrollList(2, 4, itemList_.Size(), itemList_.Size(), 40, 1, 131072, 0, true);
            apdat_.ExecEvent(66, null, string.Empty, -1);
        }

        private bool UpdateItemShop() {
            apdat_.resCom_.seb[107].Frame();
            apdat_.resCom_.seb[65].Frame();
            scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(1048576)) {
                ItemData item = itemList_.ElementAt(select_);
                if (item.currency_ == 0) {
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

        private void DrawItemShop(Graphics g) {
            DrawWindow(g, "道具菜单", 0);
            if (apdat_.IsSeason(1)) {
                DrawSeb(g, 4, 5, 3, 107);
            }
            int num = 7;
            int num2 = 31;
            int num3 = num;
            int num4 = num2;
            int num5 = 106;
            int num6 = 34;
            int num7 = 1;
            int spanX = num5 + num7;
            int elementHeight_ = scrollList_.GetElementHeight();
            int num8 = scrollList_.GetWidth();
            int num9 = spanX * num8 - num7 + 4;
            int areaHeight_ = scrollList_.GetAreaHeight();
            scrollList_.DrawScrollBar(g, num3 + num9 + 3, num4);
            scrollList_.AddAreaTouch(g, num3, num4, num9);
            scrollList_.ClipRect(g, num3, num4, num9);
            int scroll_ = scrollList_.GetScroll();
            for (int i = 0; i < itemList_.Size(); i++) {
                int num11 = num3 + i % num8 * spanX;
                int num12 = num4 + i / num8 * elementHeight_ + scroll_;
                if (num12 + elementHeight_ < num4 || num12 > num4 + areaHeight_) {
                    continue;
                }

                if (i % 2 == 0) {
                    Lib.FillBox(g, num11, num12, 217, 40, Lib.GetColorOfRGB(235, 241, 241));
                }

                DrawItemShopBox(g, itemList_.ElementAt(i), num11 + 2, num12 + 3);
                if (i == select_) {
                    DrawCursorRect(g, num11 + 2, num12 + 3, num5, num6);
                }

                scrollList_.AddElementTouch(g, num11, num12, num5, num6, num4, areaHeight_, i, 17);
            }
            scrollList_.PopClip(g);
            if (!itemList_.IsEmpty()) {
                DrawItemExplainBox(g, 7, 196, itemList_.ElementAt(select_));
            }
            bool flag = apdat_.IsSeason(1);
            if (flag) {
                DrawSaleBox(g, 7, 241);
            }
            int y = flag ? 266 : 241;
            DrawButton(g, "买", 70, y, 96, 5, 65556, TouchOption.Create().Margin(10, 10, 10, 10));
        }

        private void InitCoinShop() {
            itemList_ = new Vector<data.ItemData>();
            foreach (ItemData item in apdat_.itemData_) {
                if (item.type_ == 16) {
                    itemList_.Add(item);
                    break;
                }
            }
            foreach (ItemData item2 in apdat_.itemData_) {
                if (item2.type_ != 16) {
                    if (item2.shopType_ == 1) {
                        itemList_.Add(item2);
                    }
                }
            }
            scrollList_ = new ScrollList(2, 3, itemList_.Size(), itemList_.Size(), 65, 0, 131072, 0, true);
            base.Push(new BillingForm(6));
            apdat_.ExecEvent(67, null, string.Empty, -1);
        }

        private bool UpdateCoinShop() {
            if (threadState_ != 0) {
                if (threadState_ == 1) {
                    threadFrame_++;
                    return true;
                }
                if (threadState_ == 2) {
                    threadState_ = 0;
                    if (threadType_ == 0) {
                        system.billing.ui.BillingManager instance = system.billing.ui.BillingManager.GetInstance();
                        for (int i = gift_.Length - 1; i >= 0; i--) {
                            system.billing.ui.ApplyTask applyTask = new system.billing.ui.ApplyTask(gift_[i]);
                            if (applyTask.Enable()) {
                                instance.AddApplyTask(applyTask);
                            }
                        }
                        system.KairoService.GetInstance().SaveAll();
                        instance.UpdateApplyTask(true);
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
                if (subForm.dialogId_ == DLGID_24H_AD && subForm.result_ == 1) {
                    bool1_ = true;
                    apdat_.ExecEvent(80, null, string.Empty, -1);
                    return true;
                }
            }
            if (bool1_) {
                bool1_ = false;
                apdat_.sysSave_.ints[20] = 0;
                apdat_.sysSave_.ints[34] = 0;
                apdat_.sysSave_.lngs[6] = apdat_.GetPlayTime();
                base.Push(MakeGetEvent(1, -1, item_.num_, false));
                item_ = null;
                return true;
            }
            if (bool2_) {
                bool2_ = false;
                apdat_.sysSave_.ints[18] = 0;
                Lib.OpenGooglePlayBrowser(app_.GetPackageName(), app_.GetPackageName(), "review");
                return true;
            }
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
                ItemData item2 = itemList_.ElementAt(select_);
                if (item2.currency_ == 1) {
                    if (apdat_.PayCost(apdat_.GetCoinPrice(item2.num_), 1)) {
                        apdat_.AddCoin(item2.num_);
                        string text = LT("<0> 购入", item2.name_) + "\n" + LT("現在 <0>枚", Comma(apdat_.sysSave_.ints[16]));
                        apdat_.Push(CreateMessageBox(text));
                        apdat_.ExecEvent(113, null, string.Empty, -1);
                        return true;
                    }
                } else {
                    if (item2.currency_ == 2) {
                        system.billing.MyBilling instance2 = system.billing.MyBilling.GetInstance();
                        BillingForm billingForm = new BillingForm(3);
                        billingForm.item_ = instance2.GetItem("item_" + item2.GetPrice() + "_case0");
                        return formMan_.Push(billingForm);
                    }
                    if (item2.currency_ == 3) {
                        if (apdat_.IsAdEnabled()) {
                            return true;
                        }
                        item_ = item2;
                        dialog_ = MakeDialog("ｹﾞｰﾑﾌﾟﾚｲ24時間\n広告を表示しますか？", "否\t是", 0, "确认");
                        dialog_.dialogId_ = DLGID_24H_AD;
                        return base.Push(dialog_);
                    }
                    if (item2.currency_ == 4) {
                        if (apdat_.HasReviewedCoinGotten() || apdat_.IsReviewed()) {
                            return true;
                        }
                        bool2_ = true;
                        apdat_.ExecEvent(81, null, string.Empty, -1);
                        return true;
                    }
                    if (item2.currency_ == 5) {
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
                    SetSoftLabel(0, 0, -1, -1);
                    canvas_.UpdateSoftLabel();
                    try {
                        new InputPanel(LT("支付专用\n输入店铺代码"), string.Empty, 12, 0, LT("店铺代码")).Show(canvas_, delegate(string password) {
                            if (password != null && password.Length > 0) {
                                password_ = password;
                                ThreadStart(0);
                            }
                        });
                        return true;
                    }
                    finally {
                        base.SetSoftLabel(AppData.softLabels_[SubForm.configData_[type_][0]], AppData.softLabels_[SubForm.configData_[type_][1]], null, null);
                    }
                }
                if (apdat_.IsPushSoftLabel(3)) {
                    return Pop();
                }
            }
            return true;
        }

        private void DrawCoinShop(Graphics g) {
            DrawWindow(g, "硬币商店", 0);
            if (apdat_.IsSeason(3)) {
                DrawSeb(g, 4, 5, 3, 107);
            }
            int num = 4;
            int num2 = 34;
            int num3 = num;
            int num4 = num2;
            int num5 = 110;
            int num6 = 65;
            int num7 = 1;
            int spanX = num5 + num7;
            int elementHeight_ = scrollList_.GetElementHeight();
            int num8 = scrollList_.GetWidth();
            int num9 = spanX * num8 - num7;
            int areaHeight_ = scrollList_.GetAreaHeight();
            scrollList_.DrawScrollBar(g, num3 + num9 + 2, num4);
            scrollList_.AddAreaTouch(g, num3, num4, num9);
            scrollList_.ClipRect(g, num3, num4, num9);
            int scroll_ = scrollList_.GetScroll();
            for (int i = 0; i < itemList_.Size(); i++) {
                int num11 = num3 + i % num8 * spanX;
                int num12 = num4 + i / num8 * elementHeight_ + scroll_;
                if (num12 + elementHeight_ < num4 || num12 > num4 + areaHeight_) {
                    continue;
                }
                DrawCoinShopBox(g, itemList_.ElementAt(i), num11, num12);
                scrollList_.AddElementTouch(g, num11, num12, num5, num6, num4, areaHeight_, i, 17);
            }
            scrollList_.PopClip(g);
            if (apdat_.IsSeason(3)) {
                DrawSaleBox(g, 7, 241);
            }
        }

        public static SubForm CreateBuildInfo(MapChip chip) {
            SubForm subForm = new SubForm(18);
            subForm.mapchip_ = chip;
            return subForm;
        }

        public static SubForm CreateBuildInfo(ChipModel model) {
            SubForm subForm = new SubForm(18);
            subForm.chipModel_ = model;
            return subForm;
        }

        private void InitBuildInfo() {
            map_ = apdat_.maps_[0];
            if (mapchip_ != null) {
                chipModel_ = mapchip_.GetModel();
                building_ = mapchip_.building_;
            }
            pagesNum_ = 2;
            UpdateBuildInfoCombinationStrs();
            UpdateBuildInfoEquipmentParamStrs();
            int num = ary1_.Size();
            scrollList_ = new ScrollList(1, 9, num, num, 12, 6, 131072, 0, true).SetElementSize(188, 12).SetScrollBarOffset(12);
            ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(DrawBuildInfoListBox);
        }

        private bool UpdateBuildInfo() {
            if (dialog_ != null) {
                SubForm subForm = dialog_;
                dialog_ = null;
                if (subForm.result_ != -1) {
                    int result_ = subForm.result_;
                    int[] param = new int[]{building_.GetQuality(), building_.GetStockMax(), building_.GetCharge(), building_.GetFare(), building_.GetEquipmentMax(), building_.GetRent()};
                    int attributeValue = building_.GetAttributeValue();
                    building_.EquipItem(select_, result_);
                    ItemData item = apdat_.itemData_[result_];
                    item.SubStock(1);
                    UpdateBuildInfoEquipmentParamStrs();
                    apdat_.ExecEvent(107, null, string.Empty, -1);
                    return base.Push(CreateItemEquip(item, building_, param, attributeValue));
                }
            }
            if (chipModel_.Check(16)) {
                if (page_ == 1) {
                    scrollList_.Update(false);
                }
                if (canvas_.CheckKeyRepeat(524288)) {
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
                if (canvas_.CheckKeyPulse(1048576) && building_ != null) {
                    int num = building_.equipmentSlots_[select_];
                    if (num == -1) {
                        item_ = null;
                        dialog_ = CreateItemBox(1);
                        base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
                        return base.Push(dialog_);
                    }
                    item_ = apdat_.itemData_[num];
                    UpdateItemParamStrs(item_);
                    base.SetSoftLabel(AppData.softLabels_[18], AppData.softLabels_[3], null, null);
                }
                if (apdat_.IsPushSoftLabel(18)) {
                    int num2 = building_.equipmentSlots_[select_];
                    if (num2 != -1) {
                        building_.RemoveItem(select_);
                        apdat_.itemData_[num2].AddStock(1);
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
