/*
 * Sets up the platform, replace and chip-select modes, decides where buildings and elevators may
 * go, draws the mini menu and mail icon, and runs the monthly report and building-info panels.
 * Placement checks walk a footprint that extends up and left from an anchor cell, at (xi - j, yi -
 * i). IsBuildPossibleOn holds the per-cell rules, and CheckMapChips and CheckMapChipsAny apply a
 * test to a whole area. The report and info panels run by adding update and draw delegates to
 * updateMethods_ and drawMethods_. An update that returns true ends its panel and removes its own
 * draw delegate.
 */
using System;
using System.Collections.Generic;
using form;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.surface;
using kairo.unity.ui;
using data;
using ext.util;
using game;
using java.io;
using java.lang;
using java.util;
using surface;
using kairo.unity.util;
using ext;
using kairo.unity.io;
using main;

namespace form
{
public partial class GameForm : MyFormBase
{
	/// <summary>
	/// Below ground, every floor is hidden before the target floor is shown. Above ground, the
	/// current visibility is kept and the target is added. The last platform area starts with
	/// direction 0, others with 2. The cursor and preview are set only if the area is found, and
	/// the popup text depends on the same last-area test.
	/// </summary>
	public void PlatformMode(int areaId, int floor, bool addFloor){
		this.ChangeState(GameForm.STATE_PLATFORM);
		this.platformAddFloor_ = addFloor;
		game.Map map = this.apdat_.maps_[0];
		int groundFloorIndex = map.GetGroundFloorIndex();
		if(floor < groundFloorIndex){
			for(int length = map.floor_.Length, i = 0; i < length; ++i){
				this.visibleFloor_[i] = false;
			}
		}
		this.visibleFloor_[floor] = true;
		this.platformArea_ = map.SearchExpandableArea(areaId, floor);
		bool last = map.IsLastPlatformArea(this.platformArea_);
		this.platformDir_ = last?0:2;
		if(this.platformArea_ != null){
			MapChip[][] mapchips;
			mapchips = map.floor_[this.platformArea_.floor_].mapchips_;
			MapChip mapChip;
			mapChip = mapchips[this.platformArea_.rect_.y][this.platformArea_.rect_.x];
			this.SetCursor(mapChip.drawX_ + 30 + 30, mapChip.drawY_ - 15 - 58);
			map.PreviewExpandPlatform(this.platformArea_.id_, floor, this.platformDir_);
		}
		    
		PopupSystem popupSystem;
		popupSystem = PopupSystem.GetInstance();
		if(last){
			popupSystem.CreatePopup(Popup.Type.Assist, 28, "设定为背对着车站。", true, string.Empty, new object[0]);
		} else 
		{
			popupSystem.CreatePopup(Popup.Type.Assist, 28, "把你的站点设定在哪个方向？", true, string.Empty, new object[0]);
		}
		this.CheckPlatformDir();
	}

	/// <summary>
	/// Loads the chip's model and building into the build state. A stair keeps two frames per
	/// direction, so frame 5 gives buildDir_ 2. Save slots 1 and 2 receive the parent cell's centre
	/// (drawX_+30, drawY_+15). The method always returns true.
	/// </summary>
	public bool ReplaceMode(MapChip chip){
		ChipModel model = chip.GetModel();
		this.buildNo_ = model.id_;
		this.replaceBuilding_ = chip.building_;
		this.ChangeState(STATE_REPLACE);
		this.buildBlinkWait_ = 0;
		this.focus_ = null;
		this.trackingFocus_ = false;
		this.catchHuman_ = null;
		this.buildTouchFrame_ = 0;
		this.isBuildTrack_ = false;
		this.buildDir_ = chip.GetFrame();
        if (model.type_ == ChipModel.TYPE_STAIR)
        {
            this.buildDir_ = chip.GetFrame() / 2;
        }
		MapChip parent;
		parent = chip.GetParent();
		this.apdat_.save_.ints[1] = parent.drawX_ + 30;
		this.apdat_.save_.ints[2] = parent.drawY_ + 15;
		return true;
	}

	public void ChipSelectMode(ItemData item){
		this.item_ = item;
		this.ChangeState(STATE_CHIP_SELECT);
	}

	/// <summary>
	/// A cell counts as in front of a stair when a neighbouring stair faces it. The direction is
	/// taken from the stair anchor's frame, dir = frame/2. Even frames match opposite pairs (i 0
	/// with dir 2, 1 with 3, 2 with 0, 3 with 1), and odd frames match when i == dir. For example,
	/// frame 4 seen from neighbour index 0 returns true.
	/// </summary>
	private bool IsOverlapStairFront(MapChip chip){
		int i = 0;
		while(i < 4){
			MapChip mapchip;
			mapchip = chip.map_.GetNeighborChip(chip, i);
			if(mapchip != null){
				if(mapchip.GetModelType() == ChipModel.TYPE_STAIR){
					mapchip = mapchip.building_.mapchip_;
					int frame;
					frame = mapchip.GetFrame();
					int dir;
					dir = frame / 2;
					if(frame % 2 == 0){
						if(i == 0 && dir == 2 || (i == 1 && dir == 3 || (i == 2 && dir == 0 || (i == 3 && dir == 1)))){
							return true;
						}
					
					}else if(i == dir){
						return true;
					}
				}
			}
			i += 1;
		}
		return false;
	}

	/// <summary>
	/// Returns two flags: whether an elevator fits on this floor and on the floor above. Most
	/// checks can only clear a flag. Only the checks for an existing elevator at the anchor cell
	/// can set one back to true. A top floor, or an area the predicate rejects anywhere, clears the
	/// matching flag.
	/// </summary>
	private bool[] IsBuildElevatorPossible(int floor, int[] area){
		bool[] possible;
		possible = new bool[2]{
			true,
			true
		};
		game.Map map;
		int xi;
		int yi;
		int width;
		int height;
		map = this.apdat_.maps_[0];
		if(floor + 1 >= map.GetFloorsMaxNum()){
			possible[1] = false;
		}
		xi = area[0];
		yi = area[1];
		width = area[2];
		height = area[3];
		if(!this.CheckMapChips(floor, xi, yi, width, height, delegate(MapChip c){
			return !this.IsOverlapStairFront(c);
		})){
			possible[0] = false;
		}
		if(!this.CheckMapChips(floor + 1, xi, yi, width, height, delegate(MapChip c){
			return !this.IsOverlapStairFront(c);
		})){
			possible[1] = false;
		}
		// CheckMapChipsAny returns false for a floor out of range, so a missing upper floor is not
		// counted as a blocker here. The top-floor check above already cleared flag 1.
		if(this.CheckMapChipsAny(floor, xi, yi, width, height, delegate(MapChip c){
			return c.GetModelType(false) == ChipModel.TYPE_VILLAGE && c.GetFrame(false) != 0;
		})){
			possible[0] = false;
		}
		if(this.CheckMapChipsAny(floor + 1, xi, yi, width, height, delegate(MapChip c){
			return c.GetModelType(false) == ChipModel.TYPE_VILLAGE && c.GetFrame(false) != 0;
		})){
			possible[1] = false;
		}
		if(!this.CheckMapChips(floor, xi, yi, width, height, delegate(MapChip c){
			return c.Check(MapChip.CHIP_UNSETTLE_AREA);
		})){
			possible[0] = false;
		}
		if(!this.CheckMapChips(floor + 1, xi, yi, width, height, delegate(MapChip c){
			return c.Check(MapChip.CHIP_UNSETTLE_AREA);
		})){
			possible[1] = false;
		}
		// An area that is wholly elevator on both floors already holds a full elevator, so neither
		// floor may take a new one.
		if(this.CheckMapChips(floor, xi, yi, width, height, delegate(MapChip c){
			return c.GetModelType() == ChipModel.TYPE_ELEVATOR;
		})){
			if(this.CheckMapChips(floor + 1, xi, yi, width, height, delegate(MapChip c){
				return c.GetModelType() == ChipModel.TYPE_ELEVATOR;
			})){
				possible[0] = false;
				possible[1] = false;
			}
		
		}
		// When the anchor cell already holds an elevator facing buildDir_, the existing run may be
		// extended. Below, the cell must be that building's parent and the floor above wholly
		// unsettled. Above, the cell must be the building's anchor and this floor wholly
		// unsettled. A mismatched facing clears the flag instead.
		if(floor + 1 < map.floor_.Length){
			MapChip[][] lowerChips;
			MapChip[][] upperChips;
			lowerChips = map.floor_[floor].mapchips_;
			upperChips = map.floor_[floor + 1].mapchips_;
			MapChip lowerChip;
			MapChip upperChip;
			lowerChip = lowerChips[yi][xi];
			upperChip = upperChips[yi][xi];
			Building lowerBuilding;
			Building upperBuilding;
			lowerBuilding = lowerChip.building_;
			upperBuilding = upperChip.building_;
			ChipModel lowerModel;
			ChipModel upperModel;
			lowerModel = lowerBuilding != null?lowerBuilding.model_:null;
			upperModel = upperBuilding != null?upperBuilding.model_:null;
			if(lowerModel != null && lowerModel.type_ == ChipModel.TYPE_ELEVATOR){
				if(lowerChip.GetFrame() == this.buildDir_){
					MapChip parent;
					parent = lowerChip.GetParent();
					if(lowerBuilding != null && lowerBuilding.mapchip_ == parent){
						if(this.CheckMapChips(floor + 1, xi, yi, width, height, delegate(MapChip c){
							return c.Check(MapChip.CHIP_UNSETTLE_AREA);
						})){
							possible[0] = true;
						}
					}
				}else
				{
					possible[0] = false;
				}
			}
			if(upperModel != null && upperModel.type_ == ChipModel.TYPE_ELEVATOR){
				if(upperChip.GetFrame() == this.buildDir_){
					if(upperBuilding != null && upperBuilding.mapchip_ == upperChip){
						if(this.CheckMapChips(floor, xi, yi, width, height, delegate(MapChip c){
							return c.Check(MapChip.CHIP_UNSETTLE_AREA);
						})){
							possible[1] = true;
						}
					}
				}else
				{
					possible[1] = false;
				}
			}
		}
		return possible;
	}

	/// <summary>
	/// Tests every footprint cell back from the anchor and stops at the first failure. Area
	/// (5,7,2,2) checks (5,7), (4,7), (5,6) and (4,6), each first against the map's lot and then
	/// against IsBuildPossibleOn.
	/// </summary>
	private bool IsBuildPossible(int modelId, int floor, int[] area){
		ChipModel model;
		game.Map map;
		int xi;
		int yi;
		int width;
		int height;
		int x;
		int y;
		model = this.apdat_.chipModels_[modelId];
		map = this.apdat_.maps_[0];
		xi = area[0];
		yi = area[1];
		width = area[2];
		height = area[3];
		int i;
		i = 0;
		while(i < height){
			int j;
			j = 0;
			while(j < width){
				x = xi - j;
				y = yi - i;
				if(!map.CheckLot(floor, x, y)){
					return false;
				}
				MapChip mapchip;
				mapchip = map.GetMapChipAt(floor, x, y);
				if(!this.IsBuildPossibleOn(mapchip, modelId, area, this.buildDir_)){
					return false;
				}
				j += 1;
			}
			i += 1;
		}
		return true;
	}

	/// <summary>
	/// Applies the per-cell rules in order, and the first failure returns false. Occupied cells
	/// accept only an elevator on an elevator, or the building being replaced. Elevators need the
	/// area wholly elevator or wholly unsettled. Train entrances need a station area or a road.
	/// Other models need unsettled land, or a road placed on a station area.
	/// </summary>
	private bool IsBuildPossibleOn(MapChip chip, int buildModelId, int[] area = null, int buildDir = -1){
		if(chip == null){
			return false;
		}
		ChipModel model;
		model = this.apdat_.chipModels_[buildModelId];
		if(chip.building_ != null){
			if(model.type_ == ChipModel.TYPE_ELEVATOR){
				if(chip.GetModelType() != ChipModel.TYPE_ELEVATOR){
					return false;
		
				}
			}else{
				if(this.state_ == STATE_REPLACE && this.selectedMapChip_ != null && this.selectedMapChip_.building_ == chip.building_){
					return true;
				}
				return false;
			}
		}
		if(chip.GetModelType(false) == ChipModel.TYPE_VILLAGE && chip.GetFrame(false) != 0){
			return false;
		}
		if(!Lib.CheckLength<ChipModel>(this.apdat_.chipModels_, buildModelId)){
			return false;
		}
		game.Map map;
		map = chip.map_;
		if(model.type_ == ChipModel.TYPE_ELEVATOR){
			if(area != null){
				int floor;
				int xi;
				int yi;
				int width;
				int height;
				floor = chip.floor_;
				xi = area[0];
				yi = area[1];
				width = area[2];
				height = area[3];
				if(!this.CheckMapChips(floor, xi, yi, width, height, delegate(MapChip c){
					return c.GetModelType() == ChipModel.TYPE_ELEVATOR;
				})){
					if(!this.CheckMapChips(floor, xi, yi, width, height, delegate(MapChip c){
						return c.Check(MapChip.CHIP_UNSETTLE_AREA);
					})){
						return false;
					}
				
				}
			}else if(!chip.Check(MapChip.CHIP_UNSETTLE_AREA)){
				return false;
			
			}
		}else if(buildModelId == ChipModel.TRAIN_ENTRANCE_ID){
			if(!chip.Check(MapChip.CHIP_STATION_AREA) && chip.GetModelType(false) != ChipModel.TYPE_ROAD){
				return false;
			}
		}else if(!chip.Check(MapChip.CHIP_UNSETTLE_AREA)){
			if(!chip.Check(MapChip.CHIP_STATION_AREA) || model.type_ != ChipModel.TYPE_ROAD){
				return false;
			}
		}
		// A road may not be laid on an existing road or village cell.
		if(chip.GetModelType() == ChipModel.TYPE_ROAD || chip.GetModelType() == ChipModel.TYPE_VILLAGE){
			if(model.type_ == ChipModel.TYPE_ROAD){
				return false;
			}
		}
		if(this.IsOverlapStairFront(chip)){
			return false;
		}
		// For a stair with a known direction, the cell two steps back (i = (buildDir+2)%4, so
		// buildDir 1 gives 3) must not hold an even-frame stair facing i.
		if(model.type_ == ChipModel.TYPE_STAIR){
			if(buildDir != -1){
				int i;
				int[] direct;
				MapChip mapchip;
				i = (buildDir + 2) % 4;
				direct = game.Map.DIRECT[i];
				mapchip = map.GetNeighborChip(chip, direct[0] * 2, direct[1] * 2);
				if(mapchip != null && mapchip.GetModelType() == ChipModel.TYPE_STAIR){
					int frame;
					frame = mapchip.GetFrame();
					if(frame % 2 == 0){
						int dir;
						dir = frame / 2;
						if(dir == i){
							return false;
						}
                    }
                }
			}
		}
		// Models that must not be built on a floating floor may only go on a road or the train
		// entrance, and only above the ground floor.
		if(model.Check(ChipModel.FLAG_NOT_BUILD_ON_FLOATING_FLOOR)){
			if(chip.GetModelType() != ChipModel.TYPE_ROAD && chip.GetModelId(false) != ChipModel.TRAIN_ENTRANCE_ID){
				return false;
			}
			if(chip.floor_ <= this.apdat_.maps_[0].GetGroundFloorIndex()){
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True only if the predicate holds for every cell, walking up and left from the anchor. A
	/// floor out of range returns false, and a zero width or height returns true.
	/// </summary>
	private bool CheckMapChips(int floor, int xi, int yi, int width, int height, Func<MapChip, bool> predicate){
		Floor[] floors;
		floors = this.apdat_.map_.floor_;
		if(floor < 0 || floor >= floors.Length){
			return false;
		}
		MapChip[][] mapchips;
		int i;
		int j;
		mapchips = floors[floor].mapchips_;
		i = 0;
		while(i < height){
			j = 0;
			while(j < width){
				if(!predicate(mapchips[yi - i][xi - j])){
					return false;
				}
				j += 1;
			}
			i += 1;
		}
		return true;
	}

	/// <summary>
	/// True as soon as any cell matches. A floor out of range, or an empty area, returns false.
	/// </summary>
	private bool CheckMapChipsAny(int floor, int xi, int yi, int width, int height, Func<MapChip, bool> predicate){
		Floor[] floors;
		floors = this.apdat_.map_.floor_;
		if(floor < 0 || floor >= floors.Length){
			return false;
		}
		MapChip[][] mapchips;
		int i;
		int j;
		mapchips = floors[floor].mapchips_;
		i = 0;
		while(i < height){
			j = 0;
			while(j < width){
				if(predicate(mapchips[yi - i][xi - j])){
					return true;
				}
				j += 1;
			}
			i += 1;
		}
		return false;
	}

	/// <summary>
	/// Same camera offset that MakeZMapChips uses to place sprites on screen.
	/// </summary>
	public int GetViewOffsetX(){
		return VIEW_X - this.camX_;
	}

	public int GetViewOffsetY(){
		return VIEW_Y - this.camY_;
	}

	public MapChip GetBuildRoadLast(){
		return this.GetCursorChip(true);
	}

	/// <summary>
	/// One [x, y, floor] entry per footprint cell at index j + i*width. With width 2, index 3 is
	/// (xi-1, yi-1). Returns null when there is no cursor chip.
	/// </summary>
	public int[][] GetBuildRoadLastLocation(){
		MapChip mapChip;
		mapChip = this.GetBuildRoadLast();
		if(mapChip != null){
			int[][] locations;
			ChipModel model;
			int sizeWidth;
			int sizeHeight;
			int i;
			model = this.apdat_.chipModels_[this.buildNo_];
			sizeWidth = model.sizeWidth_;
			sizeHeight = model.sizeHeight_;
			locations = new int[sizeWidth * sizeHeight][];
			i = 0;
			while(i < sizeHeight){
				int j;
				int index;
				j = 0;
				while(j < sizeWidth){
					index = j + i * sizeWidth;
					locations[index] = new int[3];
					locations[index][0] = mapChip.xi_ - j;
					locations[index][1] = mapChip.yi_ - i;
					locations[index][2] = mapChip.floor_;
					j += 1;
				}
				i += 1;
			}
			return locations;
		}
		return null;
	}

	/// <summary>
	/// The touch point and the cell are compared in top-view space. The hit box extends range =
	/// 2000/scale_ beyond the cell on both ends, 20 at scale 100. The cell point is moved 30 to the
	/// right and raised by its floor height before the corners are transformed.
	/// </summary>
	private bool CheckTouchCell(int floor, int xi, int yi, int tx, int ty){
		int[] localizedPos;
		int[] cornerPos;
		int range;
		int left;
		int top;
		int right;
		int bottom;
		localizedPos = this.apdat_.TransformTopView(tx, ty);
		tx = localizedPos[0];
		ty = localizedPos[1];
		range = 2000 / this.scale_;
		localizedPos = this.apdat_.GetIsometric(xi, yi);
		localizedPos[0] += 30;
		localizedPos[1] -= game.Map.GetFloorHeight(floor);
		cornerPos = this.apdat_.TransformTopView(localizedPos[0], localizedPos[1] - range);
		left = cornerPos[0];
		top = cornerPos[1];
		cornerPos = this.apdat_.TransformTopView(localizedPos[0], localizedPos[1] + 30 + range);
		right = cornerPos[0];
		bottom = cornerPos[1];
		return KairoMath.CheckHitPointRect(tx, ty, left, top, right - left, bottom - top);
	}

	/// <summary>
	/// Advances the slide frame, capped at its length, and eases the menu between -MINI_MENU_W and
	/// 0. Once a hide has finished, the list is dropped.
	/// </summary>
	private void UpdateMiniMenu(){
		this.apdat_.resCom_.seb[65].Frame();
		this.miniMenuFrame_ += 1;
		if(this.miniMenuFrame_ > MINI_MENU_FRAME_LENGTH){
			this.miniMenuFrame_ = MINI_MENU_FRAME_LENGTH;
		}
		if(this.hideMiniMenu_){
			this.miniMenuOffsetX_ = Graph.Easing(0, -MINI_MENU_W, MINI_MENU_FRAME_LENGTH, this.miniMenuFrame_, 80);
			if(this.miniMenuFrame_ >= MINI_MENU_FRAME_LENGTH){
				this.miniMenuList_ = null;
			}
		}else{
			this.miniMenuOffsetX_ = Graph.Easing(-MINI_MENU_W, 0, MINI_MENU_FRAME_LENGTH, this.miniMenuFrame_, 80);
		}
		
	}

	/// <summary>
	/// Draws only for the top form in the main state. The origin is held at y 50 or lower so the
	/// bar stays clear of the top edge. The toggle's touch id carries the hide flag in its low bit.
	/// Items are drawn 48 pixels apart unless the menu is fully hidden, and they are touchable only
	/// while shown. Both paths restore the original origin.
	/// </summary>
	private void DrawMiniMenu(Graphics g){
		int originX;
		int originY;
		Seb seb;
		int[] spritePos;
		int spriteWidth;
		int spriteHeight;
		int[] barPos;
		bool touchable;
		int x;
		int y;
		if(!this.apdat_.IsTopForm(this)){
			return;
		}
		if(this.state_ != STATE_MAIN){
			return;
		}
		seb = this.apdat_.resCom_.seb[13];
		originX = g.GetOriginX();
		originY = g.GetOriginY();
		barPos = AppData.SetOffsetPos(g, 0, 204, 12, this.view_.GetGameHeight(), Lib.ANCHOR_HEIGHT_CENTER);
		if(barPos[1] < 50){
			g.SetOrigin(barPos[0], 50);
		}
		spritePos = seb.GetSprite(0, 0);
		spriteWidth = spritePos[4];
		spriteHeight = spritePos[5];
		touchable = this.view_.CheckFirstTouch(19) == false;
		x = 0;
		y = 177;
		if(this.hideMiniMenu_){
			this.apdat_.DrawSebScale(g, x, y + 12, seb, 4, spriteWidth / 2, spriteHeight / 2);
		}else{
			this.apdat_.DrawSebScale(g, x, y + 12, seb, 4, spriteWidth / 2, spriteHeight / 2);
			
		}
		if(touchable){
			GameView.AddTouch(g, 5, x, y + 12, 8, 28, 1572864 | (this.hideMiniMenu_?1:0), TouchOption.Create(8).Margin(0, 25, 10, 10));
		}
		if(this.hideMiniMenu_ && this.miniMenuFrame_ >= MINI_MENU_FRAME_LENGTH){
			g.SetOrigin(originX, originY);
		}else{
			int i;
			int menuX;
			int menuY;
			int newNum;
			TutorialManager tutorialManager;
			i = 0;
			while(i < SubForm.MAIN_MENU.Length){
				menuX = this.miniMenuOffsetX_;
				menuY = i * 48;
				this.apdat_.DrawSebScale(g, menuX, menuY, seb, i, spriteWidth / 2, spriteHeight / 2);
				newNum = this.apdat_.GetSubMenuNewNum(i);
				if(newNum > 0){
					this.apdat_.DrawNumberCircle(g, menuX, menuY - 4, newNum);
				}
				if(this.apdat_.IsMainMenuNew(i)){
					this.apdat_.resCom_.DrawSeb(g, (float)menuX, (float)(menuY + 24), 65);
				}
				tutorialManager = TutorialManager.GetInstance();
				if(tutorialManager.IsTutoring() && i == this.apdat_.GetMainMenu(tutorialManager.GetTargetMenu())){
					this.apdat_.resCom_.DrawSeb(g, (float)(menuX + 18 + this.loopCounter_ / 10 % 2), (float)(menuY + 6), 139);
				}
				if(touchable && !this.hideMiniMenu_){
					GameView.AddTouch(g, 5, menuX, menuY - 10, 25, 48, 1638400 | i, TouchOption.Create(8).Margin(0, 10, 0, 0));
				}
				i += 1;
			}
			g.SetOrigin(originX, originY);
		}
	}

	private void DrawMailIcon(Graphics g){
		if(!this.apdat_.IsTopForm(this)){
			return;
		}
		if(this.state_ != STATE_MAIN){
			return;
		}
		this.apdat_.DrawMailIcon(g, false);
		// メールに触るとメールボックス (ミニメニューの 4 番)
		if(MailManager.GetAllMailsNum() > 0){
			// The touch area matches the mail sprite's width and height (sprite entries 4 and 5)
			// and exists only while there is mail.
			int[] sprite = this.apdat_.resCom_.seb[48].GetSprite();
			GameView.AddTouch(g, 5, 4, 4, sprite[4], sprite[5], 1638400 | 4, TouchOption.Create(8));
		}
    }

	/// <summary>
	/// Fills the graph with profits for months 0 to month inclusive, so month 3 gives four bars,
	/// and highlights the last bar. Up to six target customers whose favourite season equals the
	/// current one (save slot 9) are collected, and empty slots (-1) are skipped. Registering the
	/// delegates starts the report.
	/// </summary>
	public void StartMonthlyReport(int month){
		BalanceRecordManager balanceRecordManager;
		int[] profits;
		int i;
		int season;
		int j;
		balanceRecordManager = BalanceRecordManager.GetInstance();
		profits = new int[month + 1];
		i = 0;
		while(i < profits.Length){
			profits[i] = balanceRecordManager.GetProfit(i);
			i += 1;
		}
		this.barGraph_.ChangeValues(profits);
		this.barGraph_.SetHighlightValueIndex(month);
		this.barGraph_.ResetFrame();
		this.monthlyReportFrame_ = 0;
		this.monthlyReportStep_ = MONTHLY_REPORT_STEP_BALANCE;
		season = this.apdat_.save_.ints[9];
		this.seasonTargets_.RemoveAllElements();
		j = 0;
		while(j < 6){
			int targetCustomerId;
			data.Character character;
			targetCustomerId = this.apdat_.GetTargetCustomerId(j);
			if(targetCustomerId == -1){
				j += 1;
				continue;
			}
			character = this.apdat_.characters_[targetCustomerId];
			if(character.season_ == season){
				this.seasonTargets_.Add(character);
			}
			j += 1;
		}
		this.updateMethods_.Add(new GameForm.UpdateMethod(this.UpdateMonthlyReport));
		this.drawMethods_.Add(new GameForm.DrawMethod(this.DrawMonthlyReport));
	}

	/// <summary>
	/// Balance step: the first select press jumps to frame 120 and the second to 160, and the graph
	/// animates after frame 50. Past 160 the town levels up. If month and previous month fall in
	/// different seasons (month 0 compares with 11), the season step starts instead of ending. In
	/// the season step, select sets the frame to 160, which is above 100 and so ends it in the same
	/// tick. Outside the main state, nothing advances.
	/// </summary>
	private bool UpdateMonthlyReport(){
		int month;
		int previousMonth;
		int season;
		int previousSeason;
		if(this.state_ != STATE_MAIN){
			return false;
		}
		if(this.monthlyReportStep_ == MONTHLY_REPORT_STEP_BALANCE){
			if(this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT)){
				if(this.monthlyReportFrame_ < 120){
					this.monthlyReportFrame_ = 120;
					this.barGraph_.Flush();
				}else
				{
					this.monthlyReportFrame_ = 160;
					this.barGraph_.Flush();
				}
			}
			if(this.monthlyReportFrame_ > 50){
				this.barGraph_.Update();
			}
			this.monthlyReportFrame_ += 1;
			if(this.monthlyReportFrame_ > 160){
				this.apdat_.LevelTownUp();
				month = this.apdat_.save_.ints[10];
				previousMonth = (this.apdat_.save_.ints[10] - 1 + 12) % 12;
				season = this.apdat_.GetSeason(month + 1);
				previousSeason = this.apdat_.GetSeason(previousMonth + 1);
				if(season != previousSeason){
					this.monthlyReportFrame_ = 0;
					this.monthlyReportStep_ = MONTHLY_REPORT_STEP_SEASON;
					return false;
				}
				this.drawMethods_.Remove(new GameForm.DrawMethod(this.DrawMonthlyReport));
				return true;
			}
		}else if(this.monthlyReportStep_ == MONTHLY_REPORT_STEP_SEASON){
			this.apdat_.resCom_.seb[107].Frame();
			if(this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT)){
				this.monthlyReportFrame_ = 160;
			}
			this.monthlyReportFrame_ += 1;
			if(this.monthlyReportFrame_ > 100){
				this.monthlyReportFrame_ = 0;
				this.drawMethods_.Remove(new GameForm.DrawMethod(this.DrawMonthlyReport));
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rows fade in 10 frames apart, starting at frames 10, 20 and 30. Each row eases its offset
	/// and alpha over 5 frames and counts its number up over 10 frames, starting 5 frames later. At
	/// report frame 25, the sales row is at frame 15 with its value fully counted, and the expense
	/// row is at frame 5. A stored month of 0 is shown as 12. After frame 120 the character and
	/// text switch to the profit or loss result.
	/// </summary>
	private void DrawMonthlyReport(Graphics g){
		if(this.state_ != STATE_MAIN){
			return;
		}
		int x;
		int y;
		int[] anchorPos;
		x = 0;
		y = 0;
		anchorPos = Lib.GetAnchorPos(190, 117);
		g.PushOrigin(anchorPos[0], anchorPos[1], false);
		this.apdat_.resGame_.DrawSeb(g, (float)x, (float)y, 16);
		if(this.monthlyReportStep_ == MONTHLY_REPORT_STEP_BALANCE){
			int lastMonth;
			int sales;
			int salary;
			int population;
			int frame;
			int offsetY;
			int alpha;
			int value;
			int numWidth;
			bool profit;
			int charaId;
			string str;
			g.SetColor(AppData.ColorWhite);
			lastMonth = this.apdat_.save_.ints[10];
			lastMonth = lastMonth == 0?12:lastMonth;
			g.DrawString(LT("<0>月改变了模式,", (long)lastMonth), (float)(x + 95), (float)(y - 9), 2);
			sales = this.monthlyReports_[MONTHLY_REPORT_INCOME];
			salary = this.monthlyReports_[MONTHLY_REPORT_EXPENSE];
			population = this.monthlyReports_[MONTHLY_REPORT_MOVE_NUM];
			frame = this.monthlyReportFrame_ - 10;
			offsetY = Graph.Easing(-5, 0, 5, frame, 80);
			alpha = Graph.Easing(0, 255, 5, frame, 80);
			value = Graph.Easing(0, sales, 10, frame - 5, 80);
			g.SetRenderMode(1, alpha);
			g.SetColor(AppData.ColorBlue);
			g.DrawString("销售", (float)(x + 11), (float)(y + 9 + offsetY));
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("<0>万", Comma(value)), (float)(x + 181), (float)(y + 9 + offsetY), 4);
			g.SetRenderMode();
			frame = this.monthlyReportFrame_ - 20;
			offsetY = Graph.Easing(-5, 0, 5, frame, 80);
			alpha = Graph.Easing(0, 255, 5, frame, 80);
			value = Graph.Easing(0, salary, 10, frame - 5, 80);
			g.SetRenderMode(1, alpha);
			g.SetColor(AppData.ColorBlue);
			g.DrawString("研究员工资", (float)(x + 11), (float)(y + 25 + offsetY));
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("<0>万", Comma(value)), (float)(x + 181), (float)(y + 25 + offsetY), 4);
			g.SetRenderMode();
			frame = this.monthlyReportFrame_ - 30;
			offsetY = Graph.Easing(-5, 0, 5, frame, 80);
			alpha = Graph.Easing(0, 255, 5, frame, 80);
			value = Graph.Easing(0, population, 10, frame - 5, 80);
			g.SetRenderMode(1, alpha);
			g.SetColor(AppData.ColorBlue);
			g.DrawString("城镇人口", (float)(x + 11), (float)(y + 41));
			this.apdat_.DrawHorizontalMeter(g, this.apdat_.resGame_, 50, x + 74, y + 43 + offsetY, this.apdat_.GetPopulationRate());
			numWidth = this.apdat_.DrawNumImage(g, LT("<0>人", Comma(this.apdat_.save_.ints[18])), 26, x + 76, y + 41, 1, false, 100);
			this.apdat_.DrawNumImage(g, "+" + value, 99, x + 76 + numWidth + 3, y + 44, 1, false, 100);
			g.SetRenderMode();
			this.DrawBalanceGraph(g, x + 3, y + 55);
			profit = sales - salary >= 0;
			charaId = 41;
			if(this.monthlyReportFrame_ > 120){
				if(profit){
					charaId = 43;
				}else{
					charaId = 91;
				}
			}
			g.PushClip((float)(x + 39), (float)(y + 98), 17f, 17f);
			this.apdat_.DrawChara(g, x + 47, y + 123, charaId, 0, 28, 100);
			g.PopClip();
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			str = "今月的…";
			if(this.monthlyReportFrame_ > 120){
				str = LT("今月有<0>。", profit?"黑字":"赤字");
			}
			g.DrawString(str, (float)(x + 58), (float)(y + 104));
			g.PopFont();
			this.DrawStationProfitsBox(g, x, y + 117 + 1);
		}else if(this.monthlyReportStep_ == MONTHLY_REPORT_STEP_SEASON){
			int boxX;
			int boxY;
			int season;
			int count;
			int saleX;
			int saleY;
			int costType;
			g.SetColor(AppData.ColorWhite);
			g.DrawString("季节", (float)(x + 95), (float)(y - 9), 2);
			boxX = x + 4;
			boxY = y + 7;
			Lib.FillBox(g, boxX, boxY, 182, 107, new int[]{
				Color(139, 183, 151, 255),
				Color(255, 241, 223, 255)
			});
			season = this.apdat_.save_.ints[9];
			this.apdat_.resGame_.DrawSeb(g, (float)(boxX + 2), (float)(boxY + 2), 17, season);
			count = this.seasonTargets_.Size();
			if(count > 0){
				int totalWidth;
				int centerX;
				int humanY;
				int i;
				g.ClipRect((float)(boxX + 2), (float)(boxY + 76), 98f, 29f, true);
				// Centres the humans 16 pixels apart. A count of 3 gives totalWidth 32 and offsets
				// of -16, 0 and 16.
				totalWidth = count * 16 - 16;
				centerX = boxX + 51;
				humanY = boxY + 112;
				i = 0;
				while(i < count){
					this.apdat_.DrawHuman(g, centerX - totalWidth / 2 + i * 16, humanY, 1, this.loopCounter_, this.seasonTargets_.ElementAt(i), 100, -1);
					i += 1;
				}
				g.PopClip();
				SubForm.DrawFukidashi(g, "喜欢的季节", centerX, boxY + 87 + this.loopCounter_ / 10 % 2, Color(0, 78, 255, 255));
			}
			saleX = boxX + 101;
			saleY = boxY + 73;
			Lib.FillBox(g, saleX, saleY, 79, 32, new int[]{
				Color(234, 192, 135, 255),
				Color(237, 255, 120, 255)
			});
			this.apdat_.resCom_.DrawSeb(g, (float)saleX, (float)saleY, 107);
			costType = main.Game.SALE_SEASON_COST_TYPES[season];
			g.PushFont(10);
			g.SetColor(107, 100, 89);
			g.DrawString(main.Game.COST_NAMES[costType], (float)(saleX + 42), (float)(saleY + 18), 4);
			g.DrawString("50%OFF", (float)(saleX + 77), (float)(saleY + 18), 4);
			g.PopFont();
		}
		g.PopOrigin();
	}

	/// <summary>
	/// Shown only when the other stations' profits are positive. The button registers touch id 1.
	/// The number and its icon are centred on x+95 using the measured text width plus 16.
	/// </summary>
	private void DrawStationProfitsBox(Graphics g, int x, int y){
		int profits;
		string text;
		int width;
		profits = this.apdat_.TotalOtherMapLastProfits(40);
		if(profits <= 0){
			return;
		}
		Lib.FillBox(g, x, y, 191, 45, new int[]{
			Color(152, 168, 239, 255),
			main.AppData.ColorWhite,
			Color(48, 97, 199, 255)
		});
		g.PushFont(10);
		g.SetColor(AppData.ColorWhite);
		g.DrawStringBold(LT("其他车站的销售额", 4L), (float)(x + 6), (float)(y + 7), AppData.ColorBlack);
		Lib.DrawButtonBox(g, "详细", x + 160, y + 3, 28, 18, AppData.ColorWhite, 1, new int[]{
			Color(11, 164, 172, 255),
			Color(42, 213, 222, 255)
		});
		GameView.AddTouch(g, GameView.ID_BUTTON, x + 160, y + 3, 28, 18, 1);
		g.PopFont();
		text = LT("<0>万", Comma(profits));
		width = 16 + this.apdat_.GetNumImageWidth(text, 26, 100);
		this.apdat_.DrawNumImage(g, text, 26, x + 95 + width / 2, y + 26, 2, false, 100);
		this.apdat_.resCom_.DrawSeb(g, (float)(x + 95 - width / 2), (float)(y + 25), 34);
	}

	/// <summary>
	/// Removing before adding keeps a single delegate pair registered and restarts the panel's
	/// timer when another chip is selected.
	/// </summary>
	private void ShowBuildingInfo(MapChip chip){
		this.selectedMapChip_ = chip;
		this.buildingInfoFrame_ = 0;
		this.updateMethods_.Remove(new GameForm.UpdateMethod(this.UpdateBuildingInfo));
		this.drawMethods_.Remove(new GameForm.DrawMethod(this.DrawBuildingInfo));
		this.updateMethods_.Add(new GameForm.UpdateMethod(this.UpdateBuildingInfo));
		this.drawMethods_.Add(new GameForm.DrawMethod(this.DrawBuildingInfo));
	}

	/// <summary>
	/// Ends the panel when the building is gone, when the destroy key is pressed on a finished
	/// building, when the info key opens a sub form for a town facility, or when the timer reaches
	/// its length. Each path clears the selection except the first.
	/// </summary>
	private bool UpdateBuildingInfo(){
		if(this.selectedMapChip_ == null || this.selectedMapChip_.building_ == null){
			this.drawMethods_.Remove(new GameForm.DrawMethod(this.DrawBuildingInfo));
			return true;
		}
		if(this.canvas_.CheckKeyPulse(268435456) && !this.selectedMapChip_.Check(MapChip.CHIP_UNDER_CONSTRUCTION)){
			this.Destruct(this.selectedMapChip_);
			this.selectedMapChip_ = null;
			return true;
		}
		if(this.canvas_.CheckKeyPulse(KEY_BUILDING_INFO_BUTTON) && this.selectedMapChip_.Check(MapChip.CHIP_TOWN_FACILITIES)){
			base.Push(SubForm.CreateBuildInfo(this.selectedMapChip_));
			this.drawMethods_.Remove(new GameForm.DrawMethod(this.DrawBuildingInfo));
			this.selectedMapChip_ = null;
			return true;
		}
		this.buildingInfoFrame_ += 1;
		if(this.buildingInfoFrame_ >= GameForm.BUILDING_INFO_FRAME_LENGTH){
			this.drawMethods_.Remove(new GameForm.DrawMethod(this.DrawBuildingInfo));
			this.selectedMapChip_ = null;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The panel's y follows GetBuildingInfoOffsetY. The destroy button is drawn only for finished
	/// buildings and the info button only for town facilities. Floor, name and number are laid out
	/// left to right using measured widths with 8-pixel gaps. Equipment slots are shown filled when
	/// the slot value is not -1.
	/// </summary>
	private void DrawBuildingInfo(Graphics g){
		if(this.selectedMapChip_ == null || this.selectedMapChip_.building_ == null){
			return;
		}
		int x;
		int y;
		data.ChipModel model;
		game.Building building;
		string floorStr;
		string name;
		string buildNoStr;
		Font font;
		int floorWidth;
		int nameWidth;
		int equipmentMax;
		int[] slots;
		int i;
		x = 0;
		y = this.view_.GetGameHeight() + this.GetBuildingInfoOffsetY();
		Lib.FillBox(g, x, y, 240, 29, new int[]{
			Color(103, 119, 134, 192),
			Color(200, 200, 200, 192)
		});
		if(!this.selectedMapChip_.Check(MapChip.CHIP_UNDER_CONSTRUCTION)){
			this.apdat_.resGame_.DrawSeb(g, (float)(x + 3), (float)(y + 2), 18, 0);
			GameView.AddTouch(g, 5, x + 3, y + 2, 29, 14, 65564, TouchOption.Create().Margin(120, 30, 10, 10));
		}
		if(this.selectedMapChip_.Check(MapChip.CHIP_TOWN_FACILITIES)){
			this.apdat_.resGame_.DrawSeb(g, (float)(x + 206), (float)(y + 2), 18, 1);
			GameView.AddTouch(g, 5, x + 206, y + 2, 29, 14, 65562, TouchOption.Create().Margin(131, 120, 10, 10));
		}
		g.SetColor(AppData.ColorBlack);
		g.PushFont(10);
		model = this.selectedMapChip_.GetModel();
		building = this.selectedMapChip_.building_;
		floorStr = this.apdat_.MakeFloorStr(this.apdat_.maps_[0], this.selectedMapChip_.floor_, "B", "F");
		name = model.name_;
		buildNoStr = LT("<0>号", (long)building.GetBuildNo());
		font = g.GetFont();
		floorWidth = font.StringWidth(floorStr);
		nameWidth = font.StringWidth(name);
		g.DrawString(floorStr, (float)(x + 39), (float)(y + 4));
		g.DrawString(name, (float)(x + 39 + floorWidth + 8), (float)(y + 4));
		g.DrawString(buildNoStr, (float)(x + 39 + floorWidth + 8 + nameWidth + 8), (float)(y + 4));
		g.DrawString("使用", (float)(x + 39), (float)(y + 16));
		g.DrawString(LT("<0>人", (long)building.GetVisitorCount()), (float)(x + 39 + 58), (float)(y + 16), 4);
		equipmentMax = building.GetEquipmentMax();
		slots = building.equipmentSlots_;
		i = 0;
		while(i < equipmentMax){
			int slotX;
			int slotY;
			int frame;
			slotX = x + 106 + i * 10;
			slotY = y + 16;
			frame = 0;
			if(slots[i] != -1){
				frame = 1;
			}
			this.apdat_.resCom_.DrawSeb(g, (float)slotX, (float)slotY, 118, frame);
			i += 1;
		}
		g.PopFont();
	}

	/// <summary>
	/// Slides the panel up 29 pixels over its first 5 frames and, from frame 235, eases it back
	/// down over 5 frames.
	/// </summary>
	public int GetBuildingInfoOffsetY(){
		if(this.buildingInfoFrame_ < 235){
			return Graph.Easing(0, -29, 5, this.buildingInfoFrame_, 80);
		}
		return Graph.Easing(-29, 0, 5, this.buildingInfoFrame_ - 235, 80);
	}

	public bool IsBuildingInfoShow(){
		return this.selectedMapChip_ != null && this.buildingInfoFrame_ < GameForm.BUILDING_INFO_FRAME_LENGTH;
	}

	private void DrawBalanceGraph(Graphics g, int x, int y){
		this.barGraph_.Draw(g, x, y);
	}
}
}
