/*
 * Builds the text rows and draws the boxes that SubForm shows for building bonuses, item and
 * equipment parameters, customer cards, train-set slots and car stats. The Update methods rebuild
 * ary1_, ary2_ or ary3_ from building_ and apdat_ as arrays of strings, and the matching Draw
 * methods read those rows back by index, so an Update call has to run before its list is drawn.
 * ary1_ and ary2_ are reused elsewhere in this file as lists of CarModel, so what they hold
 * depends on which screen filled them last. Blinking and bobbing effects come from loopCounter_,
 * and type_ and mode_ decide which version of a box is drawn.
 */
using data;
using main;

namespace form
{
public partial class SubForm : MyFormBase, java.lang.JRunnable
{
    // -------------------------------
    private void UpdateBuildInfoCombinationStrs()
    {
        // A new vector is made on every call so rows from the last building never stay behind;
        // with no building the list is left empty and no rows are drawn.
        ary1_ = new java.util.Vector();
        if (building_ == null) {
            return;
        }

        // Each entry is a pair {affinityId, addValue}. Every row added here has four columns,
        // mark, name, parameter and value, which DrawBuildInfoListBox reads as strs[0] to strs[3].
        foreach (int[] entry in building_.affinityList_)
        {
            int affinityId = entry[0]; // アフィニティID
            int addValue = entry[1]; // 追加値
            AffinityData data = apdat_.affinityData_[affinityId];
            // An affinity whose effect is the rent parameter is dropped for a building that takes
            // no rent. The empty branch is there so that such an affinity adds no row at all.
            if (data.effectType_ == ChipModel.PARAM_RENT && !building_.IsRent())
            {
                // 賃貸でないのに家賃効果
                // 何も表示しない
            }
            else
            {
                ary1_.Add(new string[] { AffinityData.GetMark(data), AffinityData.GetModelName(data), AffinityData.GetEffect(data), AffinityData.GetValueStr(data, addValue) });
            }
        }

        // Each nearby chip can add up to six rows, one for each parameter index 0 to 5 whose
        // around value is above zero.
        foreach (int chipModelId in building_.aroundParamUpChips_)
        {
            ChipModel data = apdat_.chipModels_[chipModelId];

            // 家賃効果は家賃センターじゃないときには表示しない
            for(int i=0; i<6; i++)
            {
                // The rent parameter is skipped for buildings that take no rent, the same rule
                // used for affinities above.
                if (i == ChipModel.PARAM_RENT && !building_.IsRent())
                {
                    continue;
                }

                int v = data.aroundParams_[i];
                // Only positive boosts are listed. For example, aroundParams_ {10, 0, 0, 0, 0, 0}
                // gives one row whose value reads "+10%".
                if (v <= 0)
                {
                    continue;
                }

                string chipName = data.name_;
                ary1_.Add(new string[]
                {
                    "○", // 記号
                    chipName, // 効果名
                    ChipModel.PARAM_NAMES[i], // パラメータ名
                    "+" + v + "%" // 補正値
                });
            }
        }

        // The narrow-site penalty adds a "×" row for each parameter except fare and equip max, and
        // except rent when the building takes no rent. Each row shows "-" followed by NARROW_RATE
        // and "%".
        if (building_.Check(game.Building.FLAG_NARROW) == true)
        {
            for (int i = 0; i < 6; i++)
            {
                if (i == ChipModel.PARAM_FARE || i == ChipModel.PARAM_EQUIP_MAX)
                {
                    continue;
                }
                if (i == ChipModel.PARAM_RENT && !building_.IsRent())
                {
                    continue;
                }

                ary1_.Add(new string[]
                {
                    "×", // 記号
                    "难过街", // 効果名
                    ChipModel.PARAM_NAMES[i], // パラメータ名
                    "-" + game.Building.NARROW_RATE + "%" // 補正値
                });
            }
        }
        // The bad-location penalty leaves out stock max and equip max instead. Its label is picked
        // by the model's goodLocation_, where 0 picks the first label.
        if (building_.Check(game.Building.FLAG_BAD_LOCATION) == true)
        {
            for (int i = 0; i < 6; i++)
            {
                if (i == ChipModel.PARAM_STOCK_MAX || i == ChipModel.PARAM_EQUIP_MAX)
                {
                    continue;
                }
                if (i == ChipModel.PARAM_RENT && !building_.IsRent())
                {
                    continue;
                }

                ary1_.Add(new string[]
                {
                    "×", // 記号
                    building_.model_.goodLocation_ == 0 ? "站点相性" : "候车厅相性", // 効果名
                    ChipModel.PARAM_NAMES[i], // パラメータ名
                    "-" + game.Building.BAD_LOCATION_RATE + "%" // 補正値
                });
            }
        }

        // The season row is added only for a positive bonus and is written without a "%" sign.
        if (building_.GetSeasonBonus() > 0)
        {
            ary1_.Add(new string[]
            {
                "○", // 記号
                "季节奖励", // 効果名
                ChipModel.PARAM_NAMES[ChipModel.PARAM_QUALITY], // パラメータ名
                "+" + building_.GetSeasonBonus() // 補正値
            });
        }

        // Any parameter with a nonzero trader value gets a row. Its value text comes from that
        // index's entry in PARAM_RATE_FORMATS, filled in by LT with v.
        for (int i = 0; i < 6; i++)
        {
            int v = building_.GetTradersParam(i);
            if (v == 0)
            {
                continue;
            }
            string rate = ChipModel.PARAM_RATE_FORMATS[i];

            ary1_.Add(new string[]
            {
                "○", // 記号
                "业者奖励", // 効果名
                ChipModel.PARAM_NAMES[i], // パラメータ名
                "+" + LT(rate, v) // 補正値
            });
        }

        // The map attribute row has an empty mark and parameter column. The map name and attribute
        // name are joined with a tab to fill LT's <0> and <1> placeholders, the same way the
        // level-unlock dialog builds its text.
        int mapBonus = building_.GetMapAttributeValue();
        if (mapBonus > 0)
        {
            ary1_.Add(new string[]
            {
                "", // 記号
                LT("<0>の<1>值", apdat_.map_.GetMapData().name_ + ("\t" + AppData.AttributeStrs[building_.model_.attribute_])), // 効果名
                "", // パラメータ名
                "+" + mapBonus // 補正値
            });
        }
    }
    // -------------------------------
    private void UpdateBuildInfoEquipmentParamStrs()
    {
        // Fills ary2_ with two-column rows, a heading and a value. A row is added only for a
        // positive equipment bonus.
        ary2_ = new java.util.Vector();
        if (building_ == null)
        {
            return;
        }

        int v1 = building_.GetEquipmentParam(ChipModel.PARAM_QUALITY);
        int v2 = building_.GetEquipmentParam(ChipModel.PARAM_STOCK_MAX);
        int v3 = building_.GetEquipmentParam(ChipModel.PARAM_CHARGE);
        int v6 = building_.GetEquipmentParam(ChipModel.PARAM_RENT);

        if (v1 > 0)
        {
            ary2_.Add(new string[]
            {
                "品质", // 見出し語
                LT("+<0>%", v1) // 補正値
            });
        }
        // Stock, use and rent rows also need the building's own base value to be above zero, so a
        // building with no stock shows no stock row even when equipment adds stock.
        if (v2 > 0 && building_.GetStockMax() > 0)
        {
            ary2_.Add(new string[]
            {
                "库存", // 見出し語
                LT("+<0>", v2) // 補正値
            });
        }
        if (v3 > 0 && building_.GetCharge() > 0)
        {
            ary2_.Add(new string[]
            {
                "使用", // 見出し語
                LT("+<0>%", v3) // 補正値
            });
        }
        if (v6 > 0 && building_.GetRent() > 0)
        {
            ary2_.Add(new string[]
            {
                "租金", // 見出し語
                LT("+<0>%", v6) // 補正値
            });
        }
    }
    // -------------------------------
    void UpdateItemParamStrs(data.ItemData item)
    {
        // Fills ary3_ with the item's bonuses as two-column rows. The values come only from item,
        // but a null building_ still leaves the list empty.
        ary3_ = new java.util.Vector();
        if (building_ == null)
        {
            return;
        }

        int v1 = item.paramQualityRate_;
        int v2 = item.paramStock_;
        int v3 = item.paramChargeRate_;
        int v6 = item.paramRentRate_;

        // Stock is shown as a plain amount, while quality, use and rent are shown as percentages,
        // which matches the building equipment rows.
        if (v1 > 0)
        {
            ary3_.Add(new string[]
            {
                ChipModel.PARAM_NAMES[ChipModel.PARAM_QUALITY], // 見出し語
                LT("+<0>%", v1) // 補正値
            });
        }
        if (v2 > 0)
        {
            ary3_.Add(new string[]
            {
                ChipModel.PARAM_NAMES[ChipModel.PARAM_STOCK_MAX], // 見出し語
                LT("+<0>", v2) // 補正値
            });
        }
        if (v3 > 0)
        {
            ary3_.Add(new string[]
            {
                ChipModel.PARAM_NAMES[ChipModel.PARAM_CHARGE], // 見出し語
                LT("+<0>%", v3) // 補正値
            });
        }
        if (v6 > 0)
        {
            ary3_.Add(new string[]
            {
                ChipModel.PARAM_NAMES[ChipModel.PARAM_RENT], // 見出し語
                LT("+<0>%", v6) // 補正値
            });
        }
    }
    // -------------------------------
    void DrawRankStars(kairo.unity.ui.Graphics g, int x, int y, int rank, int max, int padding = 0)
    {
        // Draws max star sprites, each 11 + padding pixels apart; the first rank of them use frame
        // 0 and the rest use frame 1. For example, rank 2 and max 5 give two frame-0 stars and
        // three frame-1 stars.
        for (int i = 0; i < max; i++)
        {
            apdat_.resCom_.DrawSeb(g, x + i * (11 + padding), y, 79, i < rank ? 0 : 1);
        }
    }
    // -------------------------------
    void DrawBuildInfoListBox(kairo.unity.ui.Graphics g, int index, int x, int y)
    {
        // Reads one row built by UpdateBuildInfoCombinationStrs and draws its columns at x, x+16,
        // x+112 and x+188, with only the parameter name in blue.
        string[] strs = ary1_.ElementAt(index) as string[];

        g.SetColor(50, 50, 50);
        g.DrawString(strs[0], x, y);
        g.DrawString(strs[1], x + 16, y);
        g.SetColor(24, 80, 243);
        g.DrawString(strs[2], x + 112, y);
        g.SetColor(50, 50, 50);
        g.DrawString(strs[3], x + 188, y, 4);
    }
    // -------------------------------
    void DrawItemParamBox(kairo.unity.ui.Graphics g, data.ItemData item, int x, int y)
    {
        // The panel is 221×52. The item icon sits on the left, the name at x+37, the bonus rows at
        // x+109 and a cancel button near the right edge.
        ext.util.Lib.FillBox(g, x, y, 221, 52, new int[]{
            AppData.ColorWhite,
            Color(0, 0, 0, 192)
        });
        DrawItemIcon(g, item, x + 3, y + 11, false, false, false, true);
        
        g.PushFont(10);
        {
            g.SetColor(AppData.ColorWhite);
            g.DrawString(item.name_, x + 37, y + 26, 32);
            {
                // The rows are centred around y+26 with a 14-pixel step: _y =
                // y+26-(count-1)*7+i*14. With three rows this gives y+12, y+26 and y+40, and with
                // one row y+26.
                int count = ary3_.Size();
                for (int i = 0; i < count; i++)
                {
                    var strs = ary3_.ElementAt(i) as string[];
                    var key = strs[0];
                    var value = strs[1];
                    int _x = x + 109;
                    int _y = y + 26 - (count - 1) * 7 + i * 14;
                    g.DrawString(key, _x, _y, 32);
                    g.DrawString(value, _x + 60, _y, 36);
                }
            }
        }
        g.PopFont();
        
        DrawCancelButton(g, x + 194, y + 16, 21);
    }
    // -------------------------------
    void DrawCustomerBox(kairo.unity.ui.Graphics g, int x, int y, data.Character chara, int index = 0)
    {
        // An empty slot draws a grey 40×54 box and returns, so the code below always has a
        // character to work with.
        if (chara == null)
        {
            ext.util.Lib.FillBox(g, x, y, 40, 54, new int[] {
                ext.util.Lib.GetColorOfRGB(109, 116, 103),
                ext.util.Lib.GetColorOfRGB(84, 99, 82)
            });
            return;
        }

        ext.util.Lib.FillBox(g, x, y, 40, 54, new int[] {
            ext.util.Lib.GetColorOfRGB(211, 249, 253),
            ext.util.Lib.GetColorOfRGB(74, 174, 255)
        });

        g.SetColor(AppData.DEF_COLOR_WHITE);
        g.PushFont(10);
        // At max level the label changes every 40 frames (loopCounter_/40%2), between "Lv"
        // followed by a sprite and the numeric "Lv n".
        if (chara.IsMaxLevel())
        {
            if (loopCounter_ / 40 % 2 == 0)
            {
                g.DrawString("Lv", x + 3, y + 5);
                apdat_.resCom_.DrawSeb(g, x + 3 + 12, y + 5, 92);
            }
            else
            {
                g.DrawString("Lv " + chara.level_, x + 20, y + 5, 2);
            }
        }
        else
        {
            g.DrawString("Lv " + chara.level_, x + 20, y + 5, 2);
        }
        g.PopFont();

        // A locked level shows a lock sprite and a sprite that bobs 1 pixel every 10 frames, and
        // adds a touch area over the card.
        if (chara.IsLevelLocked())
        {
            // ロックマーク
            apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 62);
            apdat_.resCom_.DrawSeb(g, x + 10, y + 3 + loopCounter_ / 10 % 2, 135);

            {
                // The touch area is clipped to the scroll list's visible band, which starts at
                // y=49 and is GetAreaHeight() tall. For example, a card at y=39 gets touchY=49 and
                // touchH=54-(49-39)=44. With an area height of 200, a card at y=220 keeps
                // touchY=220 and gets touchH=249-220=29.
                int touchX = x;
                int touchY = y;
                int touchW = 40;
                int touchH = 54;
                if (touchY < 49)
                {
                    touchY = 49;
                    touchH = main.AppData.Clamp(54 - (49 - y), 0, 54);
                }
                else if (touchY > 49 + scrollList_.GetAreaHeight() - touchH)
                {
                    touchY = main.AppData.Clamp(touchY, 49, 49 + scrollList_.GetAreaHeight());
                    touchH = main.AppData.Clamp(49 + scrollList_.GetAreaHeight() - touchY, 0, 54);
                }

                // A card scrolled fully out of view has touchH 0 and adds no touch. The touch
                // value ORs the row index into a fixed constant, so each card has its own value.
                if (touchH > 0)
                {
                    kairo.unity.surface.GameView.AddTouch(g, 11, touchX, touchY, touchW, touchH, 131072 | index, kairo.unity.surface.TouchOption.Create(8).Keys(33554432).Margin(0, 0, 0, 0));
                }
            }
        }

        // The resident and recruit markers are drawn after the figure so that they sit on top of
        // it.
        apdat_.DrawHuman(g, x + 20, y + 43, 5, loopCounter_, chara, 100, -1);
        {
            if (chara.isResidents_)
            {
                apdat_.resCom_.DrawSeb(g, x + 1, y + 31, 114);
            }
            if (chara.IsRecruit())
            {
                apdat_.resCom_.DrawSeb(g, x + 1, y + 20, 137);
            }
        }

        // The footer draws a gender sprite, but only on the customer list and customer info
        // screens.
        DrawCustomerBoxFooter(g, x, y, chara);

        // A season accepted by IsSeason is drawn as a sprite framed by the season number; any
        // other season is written as text taken from SEASON_STRS.
        if (apdat_.IsSeason(chara.season_))
        {
            apdat_.resCom_.DrawSeb(g, x + 26, y + 33, 119, chara.season_);
        }
        else
        {
            g.SetColor(AppData.ColorWhite);
            g.DrawString(AppData.SEASON_STRS[chara.season_], x + 28, y + 42);
        }

        if (chara.new_)
        {
            apdat_.resCom_.DrawSeb(g, x + 1, y + 43, 65);
        }
    }
    // -------------------------------
    void DrawCustomerBoxFooter(kairo.unity.ui.Graphics g, int x, int y, data.Character chara)
    {
        // Other screen types draw no footer.
        if (type_ == TYPE_CUSTOMER_LIST || type_ == TYPE_CUSTOMER_INFO)
        {
            apdat_.resCom_.DrawSeb(g, x + 2, y + 43, 59, chara.gender_);
        }
    }
    // -------------------------------
    void DrawCustomerPlan(kairo.unity.ui.Graphics g, int index, int x, int y)
    {
        // A row of textTable2_ has three columns. A non-empty first column marks a hit, which is
        // drawn in red, and the rest of the row is drawn with render mode (1, 128) until
        // SetRenderMode() resets it.
        string[] strs = textTable2_[index];

        bool isHit = strs[0].Length > 0;
        if (isHit)
        {
            g.SetColor(AppData.ColorRed);
            g.DrawString(strs[0], x, y);
            g.SetRenderMode(1, 128);
        }
        g.SetColor(0, 60, 255);
        g.DrawString(strs[1], x + 34, y);

        g.SetColor(AppData.ColorBlack);
        g.DrawString(strs[2], x + 80, y);

        if (isHit)
        {
            g.SetRenderMode();
        }
    }
    // -------------------------------
    void DrawCustomerListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
    {
        // aryList_ holds one vector of characters per page, so index counts within the current
        // page_.
        data.Character chara = aryList_[page_].ElementAt(index) as data.Character;
        DrawCustomerListBox(g, index, x, y, chara);
    }
    // -------------------------------
    void DrawCustomerListBox(kairo.unity.ui.Graphics g, int index, int x, int y, data.Character chara)
    {
        // The 40-pixel customer card is drawn at x, and a 68×54 info panel is drawn next to it at
        // x+39.
        g.PushFont(10);

        int boxX, boxY;
        {
            const int BoxWidth = 68;
            const int BoxHeight = 54;

            boxX = x + 39;
            boxY = y;
            ext.util.Lib.FillBox(g, boxX, boxY, BoxWidth, BoxHeight, new int[] {
                ext.util.Lib.GetColorOfRGB(255, 255, 255),
                ext.util.Lib.GetColorOfRGB(211, 211, 211)
            });

            // レベル、経験値
            if (chara != null)
            {
                // The customer list always shows name, preference and EXP. Other screens switch
                // every 40 frames between that view and the target-month, drop-off and generation
                // view.
                if (type_ == TYPE_CUSTOMER_LIST || loopCounter_ / 40 % 2 == 0)
                {
                    g.SetColor(AppData.DEF_COLOR_BLACK);
                    g.DrawString(chara.name_, boxX + BoxWidth / 2, boxY + 4, 2);

                    g.SetColor(15, 124, 245);
                    g.DrawString("偏好", boxX + 3, boxY + 23);
                    DrawAttributeIcon(g, chara.attribute_, boxX + 31, boxY + 19);

                    apdat_.DrawNumImage(g, 2L, 52, boxX + 49, boxY + 22, 1, false, 100);

                    g.SetColor(15, 124, 245);
                    g.DrawString("EXP", boxX + 3, boxY + 39);
                    g.SetColor(AppData.ColorBlack);
                    g.DrawString(chara.exp_ + "/" + chara.GetLevelExp(), boxX + 44, boxY + 39, 2);
                }
                else
                {
                    // The target month is stored from zero, so 1 is added before it is shown.
                    int startM = apdat_.GetTargetCustomerMonth(chara.id_);

                    g.SetColor(AppData.ColorBlack);
                    g.DrawString(LT("设定<0>月目", startM+1), boxX + 3, boxY + 4);
                    
                    g.SetColor(15, 124, 245);
                    g.DrawString("下车", boxX + 3, boxY + 23);
                    g.DrawString("/年", boxX + 67, boxY + 23, 4);

                    g.SetColor(AppData.ColorBlack);
                    g.DrawString(Comma(chara.getDownNumYearly_), boxX + 52, boxY + 23, 4);

                    apdat_.resCom_.DrawSeb(g, boxX + 2, boxY + 37, 58, chara.generation_);

                    // The label for generation 3 is moved 15 pixels left of where the other
                    // generations' labels go.
                    int dx = chara.generation_ == 3 ? -15 : 0;
                    g.SetColor(AppData.DEF_COLOR_BLACK);
                    g.DrawString(data.Character.GENERATION_STRS[chara.generation_], boxX + 24 + dx, boxY + 40);
                }
            }
        }

        boxX = x;
        // The card is drawn after the info panel, so it sits on top at the left edge of the row.
        DrawCustomerBox(g, boxX, boxY, chara, index);

        // An empty row gets a dark band with placeholder text drawn across both the card and the
        // panel.
        if (chara == null)
        {
            ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, x, y + 16 + 2, 107, 16);
            g.SetColor(AppData.ColorWhite);
            g.DrawString("未设定", x + 53, y + 16 + 2 + 8, 34);
        }

        // ライン
        g.SetColor(103, 103, 103);
        // 背景枠
        g.DrawLine(x, y + 55, x + 108,  y + 55, 1f);
        g.DrawLine(x + 107, y + 1, x + 107, y + 54, 1);
        g.SetColor(130, 130, 130);
        g.DrawLine(x, y + 56, x + 108, y + 56, 1);

        g.PopFont();

        // When choosing targets in the customer list, a character that is already a target is
        // covered with a dark overlay and a bold label.
        if(type_ == TYPE_CUSTOMER_LIST && mode_ == CUSTOMER_LIST_MODE_TARGET_SELECT)
        {
            if(apdat_.IsTargetCustomer(chara.id_) == true)
            {
                ext.util.Lib.FillAlpha(g,ext.util.Lib.BLACK,x,y,107,54);
                g.SetColor(AppData.ColorWhite);
                g.DrawStringBold("选择完毕", x + 53, y + 27, AppData.ColorBlack, 34);
            }
        }

        // Drawing the row sets deleteNew_, which marks that the character has now been shown on
        // screen.
        if (chara != null)
        {
            chara.deleteNew_ = true;
        }
    }
    // -------------------------------
    static SubForm MakeCharaLevelUnlockDialog(int charaId)
    {
        // This method is static, so it gets the character through the AppData singleton. The
        // dialog text joins the current level and the next lock level with a tab, and the button
        // shows the unlock cost for the current level.
        data.Character chara = AppData.GetInstance().characters_[charaId];
        SubForm dialog = MakeDialog(LT("等级上限提升\nLv<0> → Lv<1>", chara.level_ + "\t" + chara.GetNextLockLevel()), "<pic=lamp>" + data.Character.GetLevelUnlockCost(chara.level_), 0, "信息");
        // dialogId_ tags the dialog, so a reply can be told apart from other dialogs' replies.
        dialog.dialogId_ = DLGID_CHARA_LEVEL_UNLOCK;

        AppData.GetInstance().ExecEvent(109, null, string.Empty, -1);

        return dialog;
    }
    // -------------------------------
    void UnlockCharaLevel(int charaId)
    {
        data.Character chara = apdat_.characters_[charaId];
        // The cost is looked up before the level changes. Unlocking the level and pushing the
        // event both happen inside the callback, so they run only when PayCost calls it.
        apdat_.PayCost(data.Character.GetLevelUnlockCost(chara.level_), 0, new PaidCostMethod(delegate(bool paid){
            chara.UnlockLevel();
            Push(MakeEvent(18, string.Empty, null, false));
        }));
    }

    // -------------------------------
    void DrawTrainSetListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
    {
        int trainBgColor = Color(141, 225, 122, 255);
        // The tutorial pointer is drawn on row 0 only, while the tutorial is aiming at the
        // train-set menu, and moves 1 pixel every 10 frames.
        DrawTrainSetBox(g, index, x, y, trainBgColor);

        if (index == 0 && game.TutorialManager.GetInstance().GetTargetMenu() == MENU_TRAIN_SET)
        {
            apdat_.resCom_.DrawSeb(g, x + 70 + loopCounter_ / 10 % 2, y + 21, 139);
        }
    }
    // -------------------------------
    void DrawTrainSetBox(kairo.unity.ui.Graphics g, int index, int x, int y, int trainBgColor)
    {
        game.TrainManager trainManager = game.TrainManager.GetInstance();
        // On the select screen an empty slot is dimmed unless the slot before it is filled, so
        // only the first empty slot after the filled ones stays active. For sets [A, null, null],
        // slot 1 is bright and slot 2 is dark; slot 0 is never dimmed.
        game.TrainSet trainSet = trainManager.GetTrainSet(index);
        bool dark = false;
        if(type_ == TYPE_TRAIN_SET_SELECT)
        {
            if(trainSet == null && index > 0)
            {
                if(trainManager.GetTrainSet(index - 1) == null)
                {
                    dark = true;
                }
            }
        }

        DrawTrainSetBox(g, x, y, index, trainSet, trainBgColor, dark);
    }
    // -------------------------------
    void DrawTrainSetBox(kairo.unity.ui.Graphics g, int x, int y, int index, game.TrainSet trainSet, int trainBgColor, bool dark = false)
    {
        const int HEIGHT = 60;
        const int IMAGE_AREA_WIDTH = 70;

        // A null set is drawn as an empty "add" slot. A set whose platformNo_ is -1 is treated as
        // not placed, so its image is darkened and it shows a red label.
        bool isVacancy = trainSet == null;
        bool isSettingOut = trainSet != null && trainSet.platformNo_ == -1;

        // 枠
        if (isVacancy)
        {
            ext.util.Lib.FillBox(g, x, y, 220, HEIGHT, new int[]{
                Color(167, 171, 163, 255),
                Color(213, 218, 213, 255)
            });
        }
        else
        {
            ext.util.Lib.FillBox(g, x, y, 220, HEIGHT, new int[]{
                Color(167, 171, 163, 255),
                Color(231, 231, 231, 255)
            });
        }

        // イメージ部分
        int _x = x + 1;
        int _y = y + 1;
        {
            if (isVacancy)
            {
                ext.util.Lib.FillBox(g, _x, _y, IMAGE_AREA_WIDTH, HEIGHT - 2, Color(173, 173, 173, 255));

                // +アイコン
                apdat_.resCom_.DrawSeb(g, _x + 6, _y + 26, 75);
            }
            else
            {
                ext.util.Lib.FillBox(g, _x, _y, IMAGE_AREA_WIDTH, HEIGHT - 2, trainBgColor);

                if (isSettingOut)
                {
                    ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, _x, _y, IMAGE_AREA_WIDTH, HEIGHT - 2);
                }

                // Only the first car of the set is drawn as the thumbnail.
                data.CarModel head = trainSet[0];
                apdat_.DrawCar(g, _x + 48, _y + 51, head.seb_, 2, head, 50);

                // Passing index -1 leaves out the bobbing sprite; otherwise its frame is
                // array1_[index].
                if (index != -1)
                {
                    apdat_.resCom_.DrawSeb(g, _x + 35, _y + 21 + loopCounter_ / 10 % 2, 128, array1_[index]);
                }

                if (!isSettingOut)
                {
                    // The bonus marker blinks every 20 frames and appears only on placed sets.
                    if (game.TrainSetManager.GetInstance().IsBonusTrainSet(trainSet) && loopCounter_ / 20 % 2 == 0)
                    {
                        apdat_.resCom_.DrawSebAnchor(g, _x + 35, _y, 145, 2);
                    }

                    // The arrival interval is shown only when the platform is linked to a route.
                    // It is converted from frames to time, then to minutes, and passed through
                    // ClampMin with 40 before it is drawn.
                    game.Platform platform = apdat_.map_.GetPlatform(trainSet.platformNo_);
                    if (platform.Route != -1)
                    {
                        data.RouteData route = apdat_.routeData_[platform.Route];
                        int appearanceIntervalFrame = game.TrainManager.GetInstance().GetTrainAppearanceIntervalFrame(trainSet, route);
                        int appearanceIntervalTime = ext.util.Lib.ConvertFrameToTime(appearanceIntervalFrame);
                        int appearanceIntervalMinute = ext.util.Lib.ConvertTimeToMinute(appearanceIntervalTime);
                        appearanceIntervalMinute = main.AppData.ClampMin(appearanceIntervalMinute, 40);

                        g.PushFont(10);
                        g.SetColor(AppData.ColorBlack);
                        g.DrawString("间隔约", _x + 1, _y + 47);
                        // The number is placed so that its right edge ends just left of the unit
                        // text, whose width is measured with the current font.
                        g.DrawStringBold(appearanceIntervalMinute + "", _x + 70 - 2 - ext.util.Lib.StringWidth(g, "分"), _y + 47, AppData.ColorWhite, 4);
                        g.DrawString("分", _x + 70 - 1, _y + 47, 4);
                        g.PopFont();
                    }
                }
            }
        }

        // 車種リスト箇所
        if (isVacancy)
        {
            // 追加ボタン部分
            g.SetColor(76, 76, 76);
            g.DrawString("新的车辆编成", x + 146, y + 24, 2);
        }

        _x = x + IMAGE_AREA_WIDTH + 1;
        _y = y + 1;
        if (!isVacancy)
        {
            if (isSettingOut)
            {
                g.SetColor(AppData.ColorRed);
                g.DrawString("未配置", _x + 3, _y + 5);
            }
            else
            {
                // The floor label uses maps_[0], while the platform above is looked up on
                // apdat_.map_.
                game.Map map = apdat_.maps_[0];
                g.SetColor(AppData.ColorBlack);
                g.DrawString(apdat_.MakeFloorStr(map, trainSet.floor_, "B", "F"), _x + 3, _y + 5);
                g.DrawString(LT("<0>班线", trainSet.platformNo_ + 1), _x + 20, _y + 5);
            }
            g.SetColor(AppData.ColorBlack);
            g.DrawString(trainSet.name_, _x + 71, _y + 5);
            DrawTrainParams(g, _x + 3, _y + 20, trainSet, true);
        }

        // The dark overlay is drawn last so that it covers everything drawn before it.
        if (dark)
        {
            ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, x, y, 220, HEIGHT);
        }
    }
    // -------------------------------
    void DrawCarParams(kairo.unity.ui.Graphics g, int x, int y, data.CarModel model, int groundUnderAffinity)
    {
        // A single car's speed, capacity and affinities are worked out for the given ground-under
        // affinity.
        DrawCarSetParams(g, x, y, model.GetSpeed(groundUnderAffinity), model.GetCapacity(true, groundUnderAffinity), model.GetCustomerAffinity(groundUnderAffinity));
    }
    // -------------------------------
    void DrawTrainParams(kairo.unity.ui.Graphics g, int x, int y, java.util.Vector cars, bool addsRouteAffinity, game.TrainSet trainSet)
    {
        // Adds up the stats of a loose list of cars. Cars with Check(1) set are skipped, and the
        // totals start from the route affinities when addsRouteAffinity is set and the set is
        // placed.
        int s = 0, cap = 0;
        // The affinity table is 3×2, one row per generation and one column per gender, matching
        // how DrawCarSetParams reads it.
        int[][] affinities = ext.util.Lib.CreateDoubleArray<int>(3, 2, 0);
        int[][] routeAffs = null;

        if (addsRouteAffinity && trainSet != null && trainSet.platformNo_ != -1)
        {
            // 本線追加分の相性をトータルに加える
            routeAffs = apdat_.map_.GetRouteAffinities(trainSet.platformNo_);
            if (routeAffs != null)
            {
                for (int i = 0; i < affinities.Length; i++)
                {
                    for (int j = 0; j < affinities[i].Length; j++)
                    {
                        affinities[i][j] += routeAffs[i][j];
                    }
                }
            }
        }

        for (int i = 0; i < cars.Size(); i++)
        {
            data.CarModel model = cars.ElementAt(i) as data.CarModel;
            if (model.Check(1))
            {
                continue;
            }
            // Each car's ground-under affinity depends on the platform, and is looked up with -1
            // when no train set is given.
            int affinity = apdat_.GetGroundUnderAffinity(model.id_, trainSet == null ? -1 : trainSet.platformNo_);

            s += model.GetSpeed(affinity);
            cap += model.GetCapacity(true, affinity);

            for (int k = 0; k < affinities.Length; k++)
            {
                for (int l = 0; l < affinities[k].Length; l++)
                {
                    affinities[k][l] += model.GetCustomerAffinity(affinity)[k][l];
                }
            }
        }

        DrawCarSetParams(g, x, y, s, cap, affinities);
    }
    // -------------------------------
    void DrawTrainParams(kairo.unity.ui.Graphics g, int x, int y, game.TrainSet trainSet, bool addsRouteAffinity)
    {
        // This version adds up every car in trainSet with no Check(1) filter, and reads
        // trainSet.Length and its cars directly.
        int s = 0, cap = 0;
        int[][] affinities = ext.util.Lib.CreateDoubleArray<int>(3, 2, 0);
        int[][] routeAffs = null;

        if (addsRouteAffinity && trainSet != null && trainSet.platformNo_ != -1)
        {
            routeAffs = apdat_.map_.GetRouteAffinities(trainSet.platformNo_);
            if (routeAffs != null)
            {
                for (int i = 0; i < affinities.Length; i++)
                {
                    for (int j = 0; j < affinities[i].Length; j++)
                    {
                        affinities[i][j] += routeAffs[i][j];
                    }
                }
            }
        }

        for (int i = 0; i < trainSet.Length; i++)
        {
            data.CarModel model = trainSet[i];
            int affinity = apdat_.GetGroundUnderAffinity(model.id_, trainSet == null ? -1 : trainSet.platformNo_);

            s += model.GetSpeed(affinity);
            cap += model.GetCapacity(true, affinity);

            for (int k = 0; k < affinities.Length; k++)
            {
                for (int l = 0; l < affinities[k].Length; l++)
                {
                    affinities[k][l] += model.GetCustomerAffinity(affinity)[k][l];
                }
            }
        }

        DrawCarSetParams(g, x, y, s, cap, affinities);
    }
    // -------------------------------
    void DrawCarSetParams(kairo.unity.ui.Graphics g, int x, int y, int maxSpeed, int maxCapacity, int[][] affinities)
    {
        g.PushFont(10);

        g.SetColor(52, 133, 255);
        g.DrawString("速度", x, y);

        g.SetColor(AppData.ColorBlack);
        g.DrawString((long)maxSpeed, x + 44, y, 4);

        g.SetColor(52, 133, 255);
        g.DrawString("最大乘客数", x + 60, y);
        g.SetColor(AppData.ColorBlack);
        g.DrawString(LT("<0>人", maxCapacity), x + 60 + 80, y, 4);

        g.SetColor(52, 133, 255);
        g.DrawString("相性", x, y + 12);

        // The six boxes are 20 pixels apart; box i shows generation i/2 and gender i%2. For
        // example, i=3 reads affinities[1][1].
        int affX = x + 22;
        int affY = y + 12;
        for (int i = 0; i < 6; i++)
        {
            int _x = affX + i * 20;
            int _y = affY;
            int generation = i / 2;
            int gender = i % 2;
            int value = affinities[generation][gender];

            DrawAffinityBox(g, _x, _y, generation, gender, value);
            // A box whose total is zero or less is dimmed with a black overlay.
            if (value <= 0)
            {
                ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, _x, _y, 20, 22);
            }
        }

        g.PopFont();
    }
    // -------------------------------
    void DrawPlatformSetNumBox(kairo.unity.ui.Graphics g, int x, int y)
    {
        ext.util.Lib.FillBox(g, x, y, 224, 18, new int[]{
                Color(63, 106, 125, 255),
                Color(255, 255, 255, 255),
                Color(112, 151, 163, 255),
            });
        {
            // 配置中/線路数
            game.Map map = apdat_.maps_[0];
            // The header shows the running train sets over the platform count of maps_[0], as
            // "running/platforms".
            int plNum = map.platforms_.Size();
            int tsNum = game.TrainManager.GetInstance().CountRunningTrainSets();

            g.PushFont(10);
            g.SetColor(AppData.ColorWhite);
            g.DrawString("站点设定", x + 111, y + 9, 36);
            g.DrawString(tsNum + "/" + plNum, x + 132, y + 9, 32);
            g.PopFont();
        }
    }
    // -------------------------------
    int[] MakeTrainSetUpperUnderAffinities(game.TrainSet[] trainSets)
    {
        // One value per train set. A null set, or one whose platform can't be found, keeps 0.
        int[] upperUnderAffinities = new int[trainSets.Length];
        for (int i = 0; i < trainSets.Length; i++)
        {
            game.TrainSet ts = trainSets[i];
            if (ts == null)
            {
                continue;
            }

            game.Platform platform = apdat_.map_.GetPlatform(ts.platformNo_);
            if (platform == null)
            {
                continue;
            }

            int[] affinities = apdat_.GetGroundUnderAffinities(ts.carModelIds_, platform.platformNo_, false, true);
            // Keeps the first nonzero affinity, or the last value if all are zero. For example,
            // [0, -1, 2] gives -1, and an empty array leaves 0.
            for (int j = 0; j < affinities.Length; j++)
            {
                upperUnderAffinities[i] = affinities[j];
                if (affinities[j] != 0)
                {
                    break;
                }
            }
        }
        return upperUnderAffinities;
    }
    // -------------------------------
    int GetSelectCarFrame(data.CarModel model)
    {
        // Here ary1_ holds CarModel entries. The list counts as selectable once it has at least
        // value2_ entries and its last entry is not the dummy empty seat.
        int size = ary1_.Size();
        bool selectable = size >= value2_;
        if (selectable)
        {
            data.CarModel last = ary1_.LastElement() as data.CarModel;
            if (last.id_ == data.CarModel.IdDummy)
            { // 空席はタッチ不可能
                selectable = false;
            }
        }

        // Choosing the frame: select_ 0 gives frame 0, and the last slot gives 1 for a car with
        // Check(4) set and 2 otherwise. The second-to-last slot follows the same rule as the last
        // when the list is not selectable, and every other slot gives 1.
        if (select_ == 0)
        {
            return 0;
        }
        else if (select_ == ary1_.Size() - 1)
        {
            if (model.Check(4))
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }
        else if (select_ == ary1_.Size() - 2 && !selectable)
        {
            if (model.Check(4))
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }
        else
        {
            return 1;
        }
    }
    // -------------------------------
    void CarBoxListRender(kairo.unity.ui.Graphics g, int index, int x, int y)
    {
        // Here ary2_ holds CarModel entries, and the frame for each box comes from
        // GetSelectCarFrame.
        data.CarModel model = ary2_.ElementAt(index) as data.CarModel;
        int frameIndex = GetSelectCarFrame(model);
        DrawCarBox(g, x, y, model, false, frameIndex);
    }
    // -------------------------------
}
}
