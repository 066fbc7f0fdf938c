/*
 * Holds a set of small sub-form screens, and each is built from a static factory, an Init step, a
 * per-frame Update step and a Draw step. A factory stores its arguments in shared fields such as
 * value1_, bool1_, array1_ and building_. Init turns those into the list in ary1_, a scroll list
 * or a starting processStep_. Update reads key pulses and soft labels and returns the result of
 * Push or Pop, while Draw renders from the same fields, so Init must run before the other two use
 * them. Several banners share one cycle: fade in over frame_, wait for a confirm pulse, fade out,
 * then pop.
 */
namespace form {
using System;
using System.Collections.Generic;
using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.util;
using ext.util;
using java.util;

using data;
using game;
using lobi;
using main;
using surface;
using kairo.unity.surface;

/**
 * サブフォーム
 */
public partial class SubForm : MyFormBase, java.lang.JRunnable {
	// アイテム欄表示
	void DrawItemBox(Graphics g) {
		// The title carries the item count, taken from the size of ary1_.
		DrawWindow(g, LT("道具") + " " + LT("全<0>种", ary1_.Size()));
		int cursorTop = 12;
		int y = 35; 
		// An empty list draws only a placeholder and returns early, because the scroll list and
		// ElementAt(select_) below both need at least one element.
		if (ary1_.IsEmpty()) {
			g.SetColor(AppData.ColorBlack);
			g.DrawString("没有道具", 10f, 50f);
			return;
		}
		DrawScrollList(g, cursorTop, y);
		int x = 7;
		y = 195;
		Lib.FillBox(g, x, y, 217, 40, AppData.ColorWhite);
		// select_ indexes ary1_. The parameter text in textAry_ is built by InitItemBox for the
		// first item and rebuilt by UpdateItemBox when the selection is confirmed.
		ItemData item = ary1_.ElementAt(select_) as ItemData;
		DrawItemParamBox(g, x + 2, y + 3, item, textAry_);
		// The equip and level-up modes show a confirm button. Normal mode shows a use button,
		// except for items of type 0, which UpdateItemBox also ignores in mode 0.
		if (mode_ == ITEM_BOX_MODE_EQUIP || mode_ == ITEM_BOX_MODE_LEVEL_UP) {
			DrawButton(g, "決定", 71, 242, 94, 5, 65561);
		} else if (mode_ == ITEM_BOX_MODE_NORMAL) {
			string str = "使用";
			if (item.type_ == 0) {
				str = "装备专用";
			}
			DrawButton(g, str, 71, 242, 94, 5, 65561);
		}
	}

	// アイテム装備演出の作成
	public static SubForm CreateItemEquip(ItemData item, Building building, int[] oldParams, int oldAttributeValue) {
		// Keeps the building's parameters and attribute value from before equipping, so
		// InitItemEquip can subtract them from the current values.
		return new SubForm(TYPE_ITEM_EQUIP) {
			item_ = item,
			building_ = building,
			array1_ = oldParams,
			value1_ = oldAttributeValue,
		};
	}

	// アイテム装備演出の初期化
	void InitItemEquip() {
		processStep_ = ITEM_EQUIP_STEP_FADE_IN;
		// The six slots follow the indices of array1_ and ChipModel.PARAM_NAMES, and slots 3 and 4
		// are fixed at 0. Because of this, array1_ needs at least six entries.
		int[] paramAry = {		
			building_.GetQuality(),
			building_.GetStockMax(),
			building_.GetCharge(),
			0,
			0,
			building_.GetRent()
		};
		int[] diffParamAry = new int[6];
		for (int i = 0; i < 6; i++) {
			// Example: an old quality of 5 and a current quality of 8 give a diff of 3, which is
			// shown as (+3).
			diffParamAry[i] = paramAry[i] - array1_[i];
		}
		ary1_ = new java.util.Vector();
		for (int i = 0; i < 6; i++) {
			// The rent slot is skipped for buildings that are not rented, and slot 2 is skipped
			// unless the model's rewardType_ is 1.
			if (i == 5 && ! building_.IsRent()) {
				continue;
			}
			if (i == 2 && building_.model_.rewardType_ != 1) {
				continue;
			}
			// Only increases are listed, so an unchanged or lowered parameter adds no entry.
			if (diffParamAry[i] > 0) {
				ary1_.Add(new string[] {
					ChipModel.PARAM_NAMES[i],
					LT(ChipModel.PARAM_FORMATS[i], paramAry[i]),
					LT("(+<0>)", diffParamAry[i])	
				});
			}
		}
		// This is the fallback when no parameter rose. A gain in the model's attribute becomes a
		// single one-string entry, and it appears only when attribute is above 0 and the value
		// grew. DrawItemEquip recognises this one-string shape.
		if (ary1_.IsEmpty()) {
			int attribute = building_.model_.attribute_;
			int newValue = building_.GetAttributeValue();
			int oldValue = value1_;
			int diff = newValue - oldValue;
			if (attribute > 0 && diff > 0) {
				string attrPic = "<pic=" + AppData.ATTRIBUTE_PIC_KEYS[attribute] + ">";
				ary1_.Add(new string[] {
					LT("<0> +<1>", attrPic + "\t" + diff)	
				});
			}
		}
	}

	// アイテム装備演出の更新
	bool UpdateItemEquip() {
		// Fade in runs until frame_ passes 3, which takes four updates from 0. frame_ is then
		// reset so the fade-out also counts from 0. The waiting step holds until a confirm pulse.
		if (processStep_ == ITEM_EQUIP_STEP_FADE_IN) {
			frame_++;
			if (frame_ > 3) {
				frame_ = 0;
				processStep_ = ITEM_EQUIP_STEP_FADE_WAITING;
			}
		} else if (processStep_ == ITEM_EQUIP_STEP_FADE_WAITING) {
			if (canvas_.CheckKeyPulse(1048576)) {
				processStep_ = ITEM_EQUIP_STEP_FADE_OUT;
			}
		} else if (processStep_ == ITEM_EQUIP_STEP_FADE_OUT) {
			frame_++;
			if (frame_ > 3) {
				// Once the fade-out passes 3 frames, the banner returns Pop's result and closes
				// itself.
				return Pop();
			}
		}
		return true;
	}

	// アイテム装備演出の描画
	void DrawItemEquip(Graphics g) {
		AppData.SetOffsetPosCenter(g, 225, 48);
		int y = 0;
		int alpha = 0xff;
		if (processStep_ == ITEM_EQUIP_STEP_FADE_IN) {
			// During fade in, y is eased between -10 and 0 and alpha between 0 and 255, with
			// frame_ as the progress. Fade out eases y down to 10 and alpha back to 0. The waiting
			// step stays at y 0 and full alpha.
			y = Graph.Easing(-10, 0, 3, frame_);
			alpha = Graph.Easing(0, 255, 3, frame_);
		} else if (processStep_ == ITEM_EQUIP_STEP_FADE_OUT) {
			y = Graph.Easing(0, 10, 3, frame_);
			alpha = Graph.Easing(255, 0, 3, frame_);
		}
		// The alpha render mode covers everything drawn until the argument-less SetRenderMode call
		// at the end.
		g.SetRenderMode(1, alpha);
		Lib.FillBox(g, 0, y, 225, 48,
				Color(130, 154, 255, 255),
				AppData.ColorWhite,
				Color(48, 97, 199, 255));
		g.SetColor(AppData.ColorWhite);
		g.DrawStringBold(LT("<0> 设置", item_.name_), 112, y + 8, AppData.ColorBlack, 2);
		int count = ary1_.Size();
		// There are three layouts. With no entries, a "no effect" line is drawn. With one
		// single-string entry (the attribute fallback), that string is centered. Otherwise each
		// entry is drawn as a name, value and yellow diff column.
		if (count == 0) {
			g.DrawStringBold("没有效果", 112, y + 25, AppData.ColorBlack, 2);
		} else {
			string[] firstStrings = ary1_.ElementAt(0) as string[];
			if (count == 1 && firstStrings.Length == 1) {
				g.DrawStringBold(firstStrings[0], 112, y + 25, AppData.ColorBlack, 2);
			} else {
				for (int i = 0; i < count; i++) {
					string[] strAry = ary1_.ElementAt(i) as string[];
					// Columns step 80 pixels apart (90 minus 10 per index). With two entries, for
					// example, x is 67 for the first and 147 for the second.
					int x = 112 - (count - 1) * 90 / 2 + i * 90 - i * 10;
					int textY = y + 25;
					g.SetColor(AppData.ColorWhite);
					g.DrawStringBold(strAry[0], x, textY, AppData.ColorBlack, 4);
					g.DrawStringBold(strAry[1], x + 5, textY, AppData.ColorBlack);
					g.SetColor(AppData.ColorYellow);
					// The diff is placed 2 pixels after the measured width of the value string, so
					// it follows the value whatever its length.
					g.DrawStringBold(strAry[2], x + 5 + Lib.StringWidth(g, strAry[1]) + 2, textY, AppData.ColorBlack);
				}
			}
		}
		g.SetRenderMode();
		GameView.AddTouch(2);
	}

	// 最高分表示の初期化
	void InitHighscore() {
	}

	// 最高分表示の更新
	bool UpdateHighscore() {
		if (canvas_.CheckKeyPulse(1048576)) {
			// Choice 0 runs event 99 and pushes a save form, then the ranking form from
			// CreateLobi. Choice 1 closes the screen.
			if (select_ == 0) {
				apdat_.ExecEvent(99);
				Push(new SubForm(TYPE_SAVE));
				return Push(CreateLobi(1, MyLobi.RANKING_NUMBER_PLAY_POINT));
			} else if (select_ == 1) {
				return Pop();
			}
		}
		// Soft label 3 also closes the screen, whatever is selected.
		if (apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}

	// 最高分表示の描画
	void DrawHighscore(Graphics g) {
		DrawWindow(g, "最高分");
		int x = 3;
		int y = 29;
		apdat_.resCom_.DrawSeb(g, x, y, 103);
		int boxX = x + 18;
		int boxY = y + 20;
		Lib.FillBox(g, boxX, boxY, 194, 48,
				Color(170, 170, 170, 192),
				Color(255, 255, 255, 192));
		g.SetColor(AppData.ColorYellow);
		g.DrawStringBold("年间分数", boxX + 97, boxY + 5, AppData.ColorDarkGray, 2);
		g.PushFont(16);
		g.SetColor(AppData.ColorBlack);		
		g.DrawString(LT("<0>pt", Comma(apdat_.GetHighScore())), boxX + 97, boxY + 25, 2);
		g.PopFont();
		apdat_.DrawChara(g, x + 24, y + 115, 38, loopCounter_, 34, 100);
		apdat_.DrawChara(g, x + 46, y + 115, 38, loopCounter_, 34, 100);
		apdat_.DrawChara(g, x + 182, y + 115, 44, loopCounter_, 37, 100);
		apdat_.DrawChara(g, x + 204, y + 115, 44, loopCounter_, 38, 100);
		x = 41;
		y = 165;
		// The buttons are passed index 0 and 1, the same values UpdateHighscore tests in select_.
		DrawHighscoreButton(g, "排名\n查看", x, y, 0);
		DrawHighscoreButton(g, "关闭", x + 81, y, 1);
	}

	// マップの読み込みの作成
	public static SubForm CreateMapLoad(int mapDataId, bool save, bool newGame, bool firstGame) {
		// value1_ is the save-slot id, bool1_ asks for a save first, bool2_ forces a new game and
		// bool3_ is passed on to NewGame.
		return new SubForm(TYPE_MAP_LOAD) {
			value1_ = mapDataId,
			bool1_ = save,
			bool2_ = newGame,
			bool3_ = firstGame
		};
	}

	// マップの読み込みの初期化
	void InitMapLoad() {
		// The save step is used only when a save was requested; otherwise loading starts straight
		// at the fade-out.
		processStep_ = bool1_ ? MAP_LOAD_STEP_SAVE : MAP_LOAD_STEP_FADE_OUT;
	}
	
	// マップの読み込みの更新
	bool UpdateMapLoad() {
		if (processStep_ == MAP_LOAD_STEP_SAVE) {
			// The step advances before the save form is pushed, so when control returns here the
			// fade-out runs instead of a second save.
			processStep_ = MAP_LOAD_STEP_FADE_OUT;
			return Push(new SubForm(TYPE_SAVE));
		} else if (processStep_ == MAP_LOAD_STEP_FADE_OUT) {
			frame_++;
			// After 11 frames the screen is fully faded and the title form is removed. frame_ is
			// not reset here, and the load step does not read it.
			if (frame_ > 10) {
				formMan_.RemoveForm(apdat_.frmTitle_);
				processStep_ = MAP_LOAD_STEP_LOAD;
			}
		} else if (processStep_ == MAP_LOAD_STEP_LOAD) {
			// The old game form is removed and all data is reinitialised before choosing between a
			// new game and a load.
			formMan_.RemoveForm(apdat_.frmGame_);
			apdat_.AllInit();
			Property prop = apdat_.sysSave_.pros[value1_];
			// A new game starts when it is forced or when the slot's ints[1] is -1. If NewGame
			// fails, every form is removed and an error message is pushed, which skips the
			// fade-in.
			if (bool2_ || prop.ints[1] == -1) {
				if (!apdat_.NewGame(value1_, bool3_)) {
					formMan_.RemoveAllForms();
					return Push("游戏开始失败");
				}
			} else {
				// On load, the slot becomes the current slot and is written to sysSave_.ints[6]
				// and saved. Loading then reads back the same ints[6], which equals value1_.
				AppData.currentSaveSlot_ = value1_;
				apdat_.sysSave_.ints[6] = value1_;
				apdat_.SaveSystem();
				apdat_.AllInit();
				apdat_.InitGameData();
				apdat_.LoadGame(apdat_.sysSave_.ints[6]);
				apdat_.OnGameLoaded();
			}
			formMan_.Push(this, apdat_.frmGame_, true);
			// frame_ restarts at 0 so the fade-in easing begins from full black.
			processStep_ = MAP_LOAD_STEP_FADE_IN;
			frame_ = 0;
		} else if (processStep_ == MAP_LOAD_STEP_FADE_IN) {
			frame_++;
			if (frame_ > 10) {
				// Pop's result is ignored here, and the method returns true as usual.
				Pop();
			}
		}
		return true;
	}

	// マップの読み込みの描画
	void DrawMapLoad(Graphics g) {
		// The fade-out overlay gets darker as frame_ rises, the load step draws solid black with a
		// loading caption, and the fade-in overlay lightens again.
		if (processStep_ == MAP_LOAD_STEP_FADE_OUT) {
			g.SetOrigin(0, 0);
			int alpha = Graph.Easing(0, 255, 10, frame_);
			Lib.FillAlpha(g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), alpha);
		} else if (processStep_ == MAP_LOAD_STEP_LOAD) {
			g.SetOrigin(0, 0);
			Lib.FillBox(g, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), 
					Color(0, 0, 0, 255));
			AppData.SetOffsetPosCenter(g, 180, 80);
			apdat_.resCom_.DrawSeb(g, 0, 0, 105);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold("正在读取中…",
					90, 90, AppData.ColorBlack, 2);
		} else if (processStep_ == MAP_LOAD_STEP_FADE_IN) {
			g.SetOrigin(0, 0);
			int alpha = Graph.Easing(255, 0, 10, frame_, 80);
			Lib.FillAlpha(g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), alpha);
		}
	}

	// トレーダー選択の作成
	public static SubForm CreateTraderSelect(Building building) {
		return new SubForm(TYPE_TRADER_SELECT) {
			building_ = building
		};
	}

	// トレーダー選択の初期化
	void InitTraderSelect() {
		ary1_ = new java.util.Vector();
		// Only traders whose type matches the building model's traderType_ are offered.
		foreach (TraderData data in apdat_.traders_) {
			if (data.type_ == building_.model_.traderType_) {
				ary1_.Add(data);
			}
		}
		MakeTraderParamStrs();
		int size = ary1_.Size();
		scrollList_ = new ScrollList(1, 3, size, size, 39, 1, 131072, 0)
				.SetElementSize(219, 39).SetScrollBarOffset(1);
		ScrollListElementRender += TraderSelectListRender;
		apdat_.ExecEvent(38);
	}

	// トレーダー選択の更新
	bool UpdateTraderSelect() {
		scrollList_.Update(true);
		if (canvas_.CheckKeyPulse(1048576)) {
			TraderData data = ary1_.ElementAt(select_) as TraderData;
			// A confirm is ignored unless the selected trader's id is among the building's
			// applicants.
			if (! building_.appliedTraders_.Contains(data.id_)) {
				return true;
			}
			// Assigning a trader resets both build waits to the model's full buildWait_ and clears
			// the applicant list. Because the list is cleared, the same applicants cannot be
			// chosen again.
			building_.trader_ = data;
			building_.buildMaxWait_ = building_.model_.buildWait_;
			building_.buildWait_ = building_.model_.buildWait_;
			building_.appliedTraders_.RemoveAllElements();
			return Pop();
		}
		if (apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}

	// トレーダー選択の描画
	void DrawTraderSelect(Graphics g) {
		DrawWindow(g, "业者的选择", 1);
		int x = 3;
		int y = 29;		
		Lib.FillBox(g, x, y, 230, 85,
				Color(169, 169, 157, 255),
				Color(235, 234, 215, 255));
		ChipModel model = building_.model_;
		g.ClipRect(x + 1, y + 1, 228, 83, true);
		// Models one tile wide are drawn at size 100, and wider models at 50.
		int size = model.sizeWidth_ == 1 ? 100 : 50;
		DrawScaledChipModel(g, model, x + 100, y + 58, size);
		g.PopClip();
		g.SetColor(AppData.ColorWhite);
		g.DrawStringBold(model.name_, x + 115, y + 5, AppData.ColorBlack, 2);
		g.SetColor(AppData.ColorWhite);
		g.DrawStringBold(LT("申请 <0>件",
				building_.appliedTraders_.Size()),
				x + 115, y + 69, AppData.ColorBlack, 2);
		DrawScrollList(g, 7, 116);
	}

	// 列車編成設定完了演出の作成
	public static SubForm CreateTrainSetApply(TrainSet trainSet) {
		return new SubForm(TYPE_TRAIN_SET_APPLY) {
			trainSet_ = trainSet
		};
	}

	// 列車編成設定完了演出の初期化
	void InitTrainSetApply() {
		processStep_ = TRAIN_SET_APPLY_STEP_FADE_IN;
	}

	// 列車編成設定完了演出の更新
	bool UpdateTrainSetApply() {
		// Uses the same fade-in, wait and fade-out cycle as the item equip banner.
		if (processStep_ == TRAIN_SET_APPLY_STEP_FADE_IN) {
			frame_++;
			if (frame_ > 3) {
				frame_ = 0;
				processStep_ = TRAIN_SET_APPLY_STEP_WAITING;
			}
		} else if (processStep_ == TRAIN_SET_APPLY_STEP_WAITING) {
			if (canvas_.CheckKeyPulse(1048576)) {
				processStep_ = TRAIN_SET_APPLY_STEP_FADE_OUT;
			}
		} else if (processStep_ == TRAIN_SET_APPLY_STEP_FADE_OUT) {
			frame_++;
			if (frame_ > 3) {
				return Pop();
			}
		}
		return true;
	}

	// 列車編成設定完了演出の描画
	void DrawTrainSetApply(Graphics g) {
		AppData.SetOffsetPosCenter(g, 225, 48);
		int y = 0;
		int alpha = 0xff;
		if (processStep_ == TRAIN_SET_APPLY_STEP_FADE_IN) {
			y = Graph.Easing(-10, 0, 3, frame_);
			alpha = Graph.Easing(0, 255, 3, frame_);
		} else if (processStep_ == TRAIN_SET_APPLY_STEP_FADE_OUT) {
			y = Graph.Easing(0, 10, 3, frame_);
			alpha = Graph.Easing(255, 0, 3, frame_);
		}
		g.SetRenderMode(1, alpha);
		Lib.FillBox(g, 0, y, 225, 48,
				Color(130, 154, 255, 255),
				AppData.ColorWhite,
				Color(48, 97, 199, 255));
		game.Map map = apdat_.maps_[0];
		// The floor text comes from the first map, with "B" and "F" passed to MakeFloorStr.
		string floorStr = apdat_.MakeFloorStr(map, trainSet_.floor_, "B", "F");
		// The platform number is shown one-based, so platformNo_ 0 appears as 1.
		string numberStr = "" + (trainSet_.platformNo_ + 1);
		g.SetColor(AppData.ColorWhite);
		// A platformNo_ of -1 gets the message for an unplaced train set instead of the floor and
		// line text.
		if (trainSet_.platformNo_ == -1) {
			g.DrawStringBold("未配置的车辆编成完毕。",
					112, y + 24, AppData.ColorBlack, 34);
		} else {
			g.DrawStringBold(LT("<0> <1>号线编成完毕",
					floorStr + "\t" + numberStr),
					112, y + 8, AppData.ColorBlack, 2);
			g.DrawStringBold("下一次发车会显示。",
					112, y + 26, AppData.ColorBlack, 2);
		}
		g.SetRenderMode();
		GameView.AddTouch(2);
	}

	// メッセージボックスの作成
	public static SubForm CreateMessageBox(string text) {
		return new SubForm(TYPE_MESSAGE_BOX) {
			text_ = text
		};
	}

	// メッセージボックスの初期化
	void InitMessageBox() {
		// The text is split on newlines once here, and DrawMessageBox draws one row per piece.
		textAry_ = StringUtil.Split(text_, "\n");
		processStep_ = MESSAGE_BOX_STEP_FADE_IN;
	}

	// メッセージボックスの更新
	bool UpdateMessageBox() {
		if (processStep_ == MESSAGE_BOX_STEP_FADE_IN) {
			frame_++;
			if (frame_ > 3) {
				frame_ = 0;
				processStep_ = MESSAGE_BOX_STEP_WAITING;
			}
		} else if (processStep_ == MESSAGE_BOX_STEP_WAITING) {
			if (canvas_.CheckKeyPulse(1048576)) {
				processStep_ = MESSAGE_BOX_STEP_FADE_OUT;
			}
		} else if (processStep_ == MESSAGE_BOX_STEP_FADE_OUT) {
			frame_++;
			if (frame_ > 3) {
				return Pop();
			}
		}
		return true;
	}

	// メッセージボックスの描画
	void DrawMessageBox(Graphics g) {
		AppData.SetOffsetPosCenter(g, 225, 48);
		int y = 0;
		int alpha = 0xff;
		if (processStep_ == MESSAGE_BOX_STEP_FADE_IN) {
			y = Graph.Easing(-10, 0, 3, frame_);
			alpha = Graph.Easing(0, 255, 3, frame_);
		} else if (processStep_ == MESSAGE_BOX_STEP_FADE_OUT) {
			y = Graph.Easing(0, 10, 3, frame_);
			alpha = Graph.Easing(255, 0, 3, frame_);
		}
		g.SetRenderMode(1, alpha);
		Lib.FillBox(g, 0, y, 225, 48,
				Color(130, 154, 255, 255),
				AppData.ColorWhite,
				Color(48, 97, 199, 255));
		g.SetColor(AppData.ColorWhite);
		int textHeight = textAry_.Length;
		for (int i = 0; i < textHeight; i++) {
			// The rows are centered vertically around y + 24. For two rows, the first is drawn at
			// y + 17 and the second at y + 32.
			g.DrawStringBold(textAry_[i], 112, y + 24 - (textHeight - 1) * 7 + i * 15, AppData.ColorBlack, 34);
		}
		g.SetRenderMode();
		GameView.AddTouch(2);
	}

	// ショップ選択の初期化
	void InitShopSelect() {
		apdat_.ExecEvent(111);
	}

	// ショップ選択の更新
	bool UpdateShopSelect() {
		if (canvas_.CheckKeyPulse(1048576)) {
			if (select_ == 0) {
				// The selector pops itself before pushing the chosen shop, so the shop takes its
				// place rather than opening on top of it.
				Pop();
				return Push(new SubForm(TYPE_ITEM_SHOP));
			} else if (select_ == 1) {
				Pop();
				return Push(new SubForm(TYPE_COIN_SHOP));
			}
		}
		if (apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}

	// ショップ選択の描画
	void DrawShopSelect(Graphics g) {
		DrawWindow(g, "去商店", 1);
		int x = 13;
		int y = 35; 
		// The two panels sit 104 pixels apart. Each touch area carries 131072 OR'd with the panel
		// index, which is 0 or 1.
		for (int i = 0; i < 2; i++) {
			int mx = x + i * 104;
			int my = y;
			Lib.FillGradationRect3(g, mx, my, SHOP_SELECT_MENU_SIZE, SHOP_SELECT_MENU_SIZE,
					Color(135, 135, 135, 255),
					Color(255, 255, 255, 255),
					SHOP_SELECT_GRADE_COLORS[i][0],
					SHOP_SELECT_GRADE_COLORS[i][1]);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(SHOP_SELECT_MENU_NAMES[i],
					mx + 50, my + 11, AppData.ColorBlack,
					2);
			if (i == 0) {
				DrawItemIcon(g, apdat_.itemData_[0], 
						mx + 35, my + 35,
						false, false, false, false);
			} else if (i == 1) {
				DrawCoinOnStand(g, mx + 50, my + 51);
			}
			apdat_.DrawHuman(g, mx + 15 + i * 69, my + 97,
					1 + i, loopCounter_, SHOP_SELECT_CHARAS[i]);
			GameView.AddTouch(g, 3,
					mx, my, SHOP_SELECT_MENU_SIZE, SHOP_SELECT_MENU_SIZE, 131072 | i);
		}
		// An item sale is checked first, so the coin sale banner appears only when there is no
		// item sale.
		if (apdat_.IsCostSale(1)) {	// アイテム
			DrawSaleBox(g, "道具销售中！", 4, winH_ + 1);
		} else if (apdat_.IsCostSale(3)) {	// コイン
			DrawSaleBox(g, "硬币销售中！", 4, winH_ + 1);
		}
	}

	// ホームを選択の初期化
	void InitPlatformSelect() {
		ary1_ = new java.util.Vector();
		// Only platforms whose Route is not -1 are listed.
		foreach (Platform platform in apdat_.map_.platforms_) {
			if (platform.Route != -1) {
				ary1_.Add(platform);
			}
		}
		// trainSets runs parallel to ary1_, holding the train set found for each listed platform's
		// number, and feeds the affinities stored in array1_.
		TrainSet[] trainSets = new TrainSet[ary1_.Size()];
		for (int i = 0; i < trainSets.Length; i++) {
			Platform platform = ary1_.ElementAt(i) as Platform;
			trainSets[i] = TrainManager.GetInstance().SearchTrainSet(platform.platformNo_);
		}
		array1_ = MakeTrainSetUpperUnderAffinities(trainSets);
		int size = ary1_.Size();
		scrollList_ = new ScrollList(1, 3, size, size, 60, 1, 131072, 0)
				.SetElementSize(220, 60).SetScrollBarOffset(2).SetListAreaHeightMax(199);
		// Plain assignment replaces any renderer already attached, unlike the += used by other
		// screens.
		ScrollListElementRender = DrawTrainPlaceListBoxRender;
		apdat_.ExecEvent(106);
	}

	// ホーム選択の更新
	bool UpdatePlatformSelect() {
		scrollList_.Update(true);
		if (canvas_.CheckKeyPulse(1048576)) {
			Platform platform = ary1_.ElementAt(select_) as Platform;
			// The chosen platform's number goes back through Pop.
			return Pop(platform.platformNo_);
		}
		if (apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}

	// ホーム選択の描画
	void DrawPlatformSelect(Graphics g) {
		int x = 0;
		int y = 0;
		DrawWindow(g, "号线的选择", 0);		
		x = 5;
		y = 29;
		DrawScrollList(g, x, y);
		x = 18;
		y = 242;
		apdat_.DrawFukidashi(g, "要设定哪一条线路",
				Color(117, 116, 116, 255),
				x, y, 202, 19, 158, 34, false, 0);
		apdat_.DrawChara(g, x + 166, y + 41, 39, loopCounter_, 28, 100);
	}

	// 利益ランキングボーナスの作成
	public static SubForm CreateRankingBonus(int rank, RankingData rankingData) {
		return new SubForm(TYPE_RANKING_BONUS) {
			value1_ = rank,
			ranking_ = rankingData
		};
	}

	// 利益ランキングボーナスの初期化
	void InitRankingBonus() {
		// Without ranking data the form pops at once and sets up nothing else.
		if (ranking_ == null) {
			Pop();
			return;
		}
		// value2_ is the base for the character animations in DrawRankingBonus (value2_ + 1 and +
		// 2). It switches to 42 once every row has appeared.
		value2_ = 37;
		// Each row is a pair of type and value. UpdateRankingBonus grants type 2 as coins, 0 as
		// money, 3 as points and 1 as one stock of the item with that id.
		doubleArray_ = new int[][] {
			new int[] { 2, ranking_.coin_ },
			new int[] { 0, ranking_.prize_ },
			new int[] { 3, ranking_.point_ },
			new int[] { 1, ranking_.items_[0] },
			new int[] { 1, ranking_.items_[1] },
			new int[] { 1, ranking_.items_[2] }
		};
		jingle_ = 7;
	}

	// 利益ランキングボーナスの更新
	bool UpdateRankingBonus() {
		// Rows start 5 frames apart, plus a 10-frame tail. With six rows this gives (6 + 1) × 5 +
		// 10 = 45 frames.
		int _EXEC_FRAME = (doubleArray_.Length + 1) * 5 + 10;
		frame_++;
		if (frame_ >= _EXEC_FRAME) {
			// frame_ is clamped so the draw offsets stay at their final positions while waiting
			// for input.
			frame_ = _EXEC_FRAME;
			// This runs once: it switches the animation base and restarts loopCounter_ so the new
			// animation starts from its beginning.
			if (value2_ != 42) {
				value2_ = 42;
				loopCounter_ = 0;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				// Rewards are granted only on a confirm after every row has appeared.
				foreach (int[] param in doubleArray_) {
					int type = param[0];
					int value = param[1];
					if (type == 2) {
						apdat_.AddCoin(value);
					} else if (type == 0) {
						apdat_.AddMoney(value);
					} else if (type == 3) {
						apdat_.AddPoint(value);
					} else if (type == 1) {
						ItemData itemData = apdat_.itemData_[value];
						itemData.AddStock(1);
					}
				}
				MapData mapData = apdat_.map_.GetMapData();
				// Only rank 1 earns the extra car, and only once per map. The flag is set before
				// the get event is pushed, and a car model in state 0 is moved to state 1.
				if (value1_ == 1 && ! mapData.rankingBonusGotten_) {
					mapData.rankingBonusGotten_ = true;
					CarModel model = apdat_.carModels_[mapData.rankingBonusCar_];
					if (model.state_ == 0) {
						model.ChangeState(1);
					}
					Push(MakeGetEvent(3, mapData.rankingBonusCar_, 3));
				}
				return Pop();
			}
		}
		return true;
	}

	// 利益ランキングボーナスの描画
	void DrawRankingBonus(Graphics g) {
		AppData.SetOffsetPosCenter(g, 220, 227);
		Lib.FillGradationRect3(g, 0, 0, 220, 227,
				Color(255, 247, 220, 255),
				Color(99, 85, 45, 255),
				Color(255, 226, 140, 255),
				Color(189, 155, 53, 255));
		int x = 9;
		int y = -18;
		Lib.FillBox(g, x, y, 202, 26,
				Color(159, 138, 71, 255),
				AppData.ColorWhite,
				Color(159, 138, 71, 255));
		g.SetColor(AppData.ColorWhite);
		g.DrawString(LT("", value1_), x + 50, y + 7, 4);
		g.DrawString("排名奖金", x + 116, y + 7, 2);
		g.PushFont(10);
		g.ClipRect(2, 11, 216, 202, true);
		for (int i = 0; i < doubleArray_.Length; i++) {
			// Row i lags by i × 5 frames and slides in from an x offset of 169. For example, row 2
			// at frame_ 20 has frame 10, and its stamp appears once frame passes 11.
			int frame = frame_ - i * 5;
			int xOffset = Graph.Easing(169, 0, 10, frame, 80);
			int lx = 49 + xOffset;
			int ly = 11 + i * 32;
			int[] param = doubleArray_[i];
			int type = param[0];
			int value = param[1];
			DrawRankingBonusBox(g, lx, ly, type, value);
			if (frame > 11) {
				apdat_.resCom_.DrawSeb(g, lx - 47, ly + 5, 124);
			}
		}
		g.PopClip();
		g.PopFont();
		apdat_.DrawChara(g, 14, 223, value2_ + 1, loopCounter_, 37, 100);
		apdat_.DrawChara(g, 33, 223, value2_ + 1, loopCounter_, 34, 100);
		apdat_.DrawChara(g, 186, 223, value2_ + 2, loopCounter_, 38, 100);
		apdat_.DrawChara(g, 205, 223, value2_ + 2, loopCounter_, 28, 100);
		// The closing line and touch area appear only after value2_ becomes 42, which is when
		// input is accepted.
		if (value2_ == 42) {
			g.SetColor(AppData.ColorWhite);
			g.DrawString("明年也要好好做", 110, 207, 2);
			GameView.AddTouch(2);
		}
	}

	// 他路線売上の初期化
	void InitStationProfits() {
		ary1_ = new java.util.Vector();
		foreach (MapData mapData in apdat_.mapList_) {
			// The current map is skipped, so only the other maps' ids are listed.
			if (mapData.id_ == apdat_.map_.GetMapData().id_) {
				continue;
			}
			ary1_.Add(mapData.id_);
		}
		// The comparator returns b's profit minus a's, which sorts maps by last profits from
		// highest to lowest. For a = 100 and b = 300 it returns 200, so a sorts after b.
		ary1_.List.Sort((object a, object b) => {
			return apdat_.GetMapLastProfits((int)b) - apdat_.GetMapLastProfits((int)a);
		});
		int size = ary1_.Size();
		scrollList_ = new ScrollList(1, 5, size, size, 44, 1, 131072, 0)
				.SetElementSize(200, 44).SetListAreaHeightMax(190).SetScrollBarOffset(7);
		ScrollListElementRender = StationProfitsListRender;
	}

	// 他路線売上の更新
	bool UpdateStationProfits() {
		scrollList_.Update(true);
		if (apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}

	// 他路線売上の描画
	void DrawStationProfits(Graphics g) {
		DrawWindow(g, "其他站点销售", 1);
		DrawScrollList(g, 18, 29);
		g.SetColor(AppData.ColorBlack);
		g.DrawString("其他站点开发销售额UP!", winW_ / 2, 223, 2);
		g.ClipRect(203, 220, 25, 18, true);
		apdat_.DrawChara(g, 213, 246, 39, loopCounter_, 28, 100);
		g.PopClip();
	}

	// 季節イベント選択
	void InitSeasonEventSelect() {
		ary1_ = new java.util.Vector();
		foreach (SeasonEventData data in apdat_.seasonEventData_) {
			// Only events whose season, taken from month_ + 1, equals the current season in
			// save_.ints[9] are listed.
			if (apdat_.GetSeason(data.month_ + 1) != apdat_.save_.ints[9]) {
				continue;
			}
			ary1_.Add(data);
		}
		// array1_ and array2_ get one entry per listed event, built by Lib.CreateArray with 1 and
		// 5.
		array1_ = Lib.CreateArray<int>(ary1_.Size(), 1);
		array2_ = Lib.CreateArray<int>(ary1_.Size(), 5);
		value1_ = 20;
		bool1_ = true;
	}
}
}
