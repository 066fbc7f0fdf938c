/*
 * Queues z-sorted draw entries for map chips and building overlays through
 * apdat_.InsertZSortObject. MakeZMapChips runs in two passes over the shared viewMapChips_ list.
 * The first pass culls the static or dynamic chip set against the screen, then adds stair chips
 * with their end chips, and in build or replace mode the upper-floor chips near the cursor. The
 * second pass works out alpha, tint, sprite set and frame for each listed chip, then queues the
 * ground sprite, its wall, fence and wooden-edge pieces and, for building root chips, the building
 * sprite. DrawBuildingChipInfo runs the per-building overlay helpers in a fixed order.
 */
using System;
using game;
using data;
using cfg;
using ext.util;
using kairo.common.cfg;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.m3d4.util3d;

namespace form{
    public partial class GameForm : MyFormBase{
        /// <summary>
        /// dynamic picks dynamicMapChips_ and camera-relative draw positions; when false the draw
        /// offset is zero, so queued positions stay in map space.
        /// </summary>
        public void MakeZMapChips(Graphics g, Map map, bool dynamic){
            int drawOffsetX = dynamic ? VIEW_X - camX_ : 0;
            int drawOffsetY = dynamic ? VIEW_Y - camY_ : 0;
			// Culling always uses the camera offset, so a static chip is still tested against what
			// the camera shows, even though it is drawn without the offset.
			int screenOffsetX = VIEW_X - camX_;
			int screenOffsetY = VIEW_Y - camY_;

            // The screen rectangle runs from (0,0) to the game width and height.
            int screenX1 = 0;
            int screenY1 = 0;
            int screenX2 = screenX1 + GetGameWidth();
            int screenY2 = screenY1 + GetGameHeight();
			FastVector<MapChip> chips = dynamic ? dynamicMapChips_ : staticMapChips_;
            // The shared list is emptied but keeps its storage; DrawUpperFloorBackChips appends to
            // this same list later in the call.
            viewMapChips_.RemoveAllElementsKeep();
            for(int u = 0; u < chips.Size(); ++u){
				var chip = chips.ElementAt (u);
                // Chips flagged as hidden in buildings are left out while the state is deco,
                // blueprint or construct.
                if(chip.Check(MapChip.FLAG_HIDDEN_IN_BUILDING)
                  && (state_ == FormMain.PT_DECO
                  || state_ == FormMain.PT_BLUEPRINT
                  || state_ == FormMain.PT_CONSTRUCT)){
					continue;
                }
                // In build or replace mode, rail chips and model id 58 are left out on every floor
                // except the ground floor.
                if(chip.floor_ != map.GetGroundFloorIndex()
                  && (chip.GetModelType() == ChipModel.TYPE_RAIL
                  || chip.GetModelId() == 58)
                  && (state_ == STATE_BUILD || state_ == STATE_REPLACE)){
                    continue;
                }
                int drawX = screenOffsetX + chip.drawX_;
                int drawY = screenOffsetY + chip.drawY_;
				int[] rect;
				data.ChipModel model;
				kairo.unity.ui.Seb seb;
				int rectX, rectY, w, h;
				// Both branches take the bounds from the chip's own sprite; a building chip with a
				// ground model (groundModel_ != -1) also adds that sprite's height, e.g. h 40 plus
				// ground h 20 gives 60, while x, y and width stay as they were.
				if(chip.building_ == null){
					model = chip.GetModel();
					seb = apdat_.resChip_.seb[model.seb_];
					rect = apdat_.GetBRectSeb(seb, drawX, drawY, chip.GetFrame());
					rectX = rect[0];
					rectY = rect[1];
					w = rect[2];
					h = rect[3];
				} else{
					model = chip.GetModel();
					seb = apdat_.resChip_.seb[model.seb_];
					rect = apdat_.GetBRectSeb(seb, drawX, drawY, chip.GetFrame());
					rectX = rect[0];
					rectY = rect[1];
					w = rect[2];
					h = rect[3];
					if(chip.groundModel_ != -1){
						model = apdat_.chipModels_[chip.groundModel_];
						seb = apdat_.resChip_.seb[model.seb_];
						rect = apdat_.GetBRectSeb(seb, drawX, drawY, chip.groundFrame_);
						h += rect[3];
					}
				}
				// The top edge moves up 44 pixels and the height grows by 44, so the bottom edge
				// stays put: y 100, h 30 becomes y 56, h 74, with the bottom still at 130.
				rectY -= 44;
				h += 44;
                // Inclusive overlap test, so a rectangle that only touches a screen edge still
                // counts as visible.
                if(rectX <= screenX2 && rectX + w >= screenX1
                  && rectY <= screenY2 && rectY + h >= screenY1){
                    viewMapChips_.Add(chip);
                }
            }
            // Stairs are added even when culled, so both ends show once either floor is visible;
            // the Contains checks stop a chip from being listed twice.
            foreach(var stair in map.stairs_){
                var stairModel = stair.GetModel();
                if(stair.GetModel().type_ != ChipModel.TYPE_STAIR){
    				continue;
                }
                // Escalators are handled only in the dynamic pass.
                if(stairModel.Check(ChipModel.FLAG_ESCALATOR) && !dynamic){
                    continue;
                }
                var stairChip = map.GetMapChipAt(stair.floor_, stair.xi_, stair.yi_);
                if(stairChip == null){
                    continue;
                }
                MapChip target;
                // Choice of end chip: escalators use downStairEndChip_ for dir 0 and 1 and its
                // neighbour at (1,0) or (0,1) for dir 2 and 3; plain stairs use the end chip for
                // dir 0, the neighbour in direction 1 for dir 1, and offsets (1,1) and (0,1) for
                // dir 2 and 3; any other dir skips the stair.
                if(stairModel.Check(ChipModel.FLAG_ESCALATOR)){
                    if(stair.dir_ == 0){
                        target = stair.downStairEndChip_;
                    } else if(stair.dir_ == 1){
                        target = stair.downStairEndChip_;
                    } else if(stair.dir_ == 2){
                        target = map.GetNeighborChip(stair.downStairEndChip_, 1, 0);
                    } else if(stair.dir_ == 3){
                        target = map.GetNeighborChip(stair.downStairEndChip_, 0, 1);
                    } else{
                        continue;
                    }
                } else{
                    if(stair.dir_ == 0){
                        target = stair.downStairEndChip_;
                    }else if(stair.dir_ == 1){
                        target = map.GetNeighborChip(stair.downStairEndChip_, stair.dir_);
                    }else if(stair.dir_ == 2){
                        target = map.GetNeighborChip(stair.downStairEndChip_, 1, 1);
                    }else if(stair.dir_ == 3){
                        target = map.GetNeighborChip(stair.downStairEndChip_, 0, 1);
                    }else{
                        continue;
                    }
                }
                // No end chip was found, so neither chip is added.
                if(target == null){
                    continue;
                }
                var stairFloor = stairChip.floor_;
                var targetFloor = target.floor_;
                // visibleFloor_ is indexed by floor number; either end being visible is enough.
                if(visibleFloor_[stairFloor] || visibleFloor_[targetFloor]){
                    if(!viewMapChips_.Contains (stairChip)){
                        viewMapChips_.Add(stairChip);
                    }
                    if(!viewMapChips_.Contains(target)){
                        viewMapChips_.Add(target);
                    }
                }
            }
			// When the selected build model (buildNo_) is a stair or an elevator, chips on the
			// floor above the cursor are added so the placement can be seen through.
			if(state_ == STATE_BUILD || state_ == STATE_REPLACE){
				var cm = apdat_.chipModels_[buildNo_];
				if(cm.type_ == ChipModel.TYPE_STAIR || cm.type_ == ChipModel.TYPE_ELEVATOR){
					var topChip = GetCursorChip(true);
					DrawUpperFloorBackChips(
						topChip,
						viewMapChips_
					);
				}
			}
            // The second pass queues entries in list order; the depth values passed to
            // InsertZSortObject set the final drawing order.
            for(int w = 0; w < viewMapChips_.Size(); ++w){
                var chip = viewMapChips_.ElementAt(w);
                var x = drawOffsetX + chip.drawX_;
                var y = drawOffsetY + chip.drawY_;
                // alpha falls to 128 for a chip the current build model can't be placed on, or one
                // under the cursor in deco mode.
                var alpha = 0xff;
                var model = chip.GetModel(false);
                var isUnderGround = map.IsUnderground(chip.floor_);
                int addColor = -1;
                if(((state_ == STATE_BUILD || state_ == STATE_REPLACE)
                  && !IsBuildPossibleOn(chip, buildNo_, null, -1))
                  || (state_ == FormMain.PT_DECO && chip.CheckView(MapChip.DVIEW_CURSOR))){
                    alpha = 128;
                }
                // In build or replace mode, chips on hidden floors get a grey tint.
                if(state_ == STATE_BUILD || state_ == STATE_REPLACE){
                    if(!IsVisible(chip.floor_)){
                        addColor = ext.util.Lib.GetColorOfRGB (160, 160, 160);
                    }
                }
                // Later assignments win: a non-zero chip.color_ replaces the time-zone colour,
                // which replaces the grey; -1 means no tint.
                if(apdat_.GetPriority() == 0 && state_ == FormMain.PT_DECO
                  && model.Check(ChipModel.FLAG_TIME_ZONE_COLOR) && !isUnderGround){
                    addColor = timeZoneColors_[0];
                }
                if(chip.color_ != 0){
                    addColor = chip.color_;
                }
                // enable only skips the ground sprite; building root chips still reach the
                // building section below.
                var enable = !model.IsEmptyChip();
                if(!IsVisible(chip.floor_) && chip.GetModelType() == ChipModel.TYPE_STAIR){
                    enable = false;
                }
                if(enable){
                    var floor = chip.floor_;
                    var seb = model.seb_;
                    var frame = chip.GetFrame(false);
                    var enableLight = true;
                    var hiddenByCursor = false;
                    // In expand mode, chips under the second cursor view are drawn with the hide
                    // chip's sprite at frame 0, depending on expandMode_ and the model id.
                    if(state_ == STATE_EXPAND && chip.CheckView(MapChip.DVIEW_CURSOR_2)){
                        if((expandMode_ == EXPAND_MODE_ADD_AREA && model.id_ == apdat_.expandableChip_)
                          || (expandMode_ == EXPAND_MODE_EXPAND && (model.id_ == apdat_.hideChip_ || model.id_ == 54 || model.id_ == 59))){
                            var hideModel = apdat_.chipModels_[apdat_.hideChip_];
                            seb = hideModel.seb_;
                            frame = 0;
                            hiddenByCursor = true;
						}
					}
                    // Hide and expandable chips are redrawn: on the ground floor with the wild
                    // chip's sprite and frame (xi+yi)%3 (xi 4, yi 7 gives 2); below ground with
                    // model 10's sprite; above ground the continue skips the whole chip, building
                    // sprite included.
                    if(!hiddenByCursor && (model.id_ == apdat_.hideChip_ || model.id_ == apdat_.expandableChip_)){
						if(floor == map.GetGroundFloorIndex())
						{	var wildModel = apdat_.chipModels_[apdat_.wildChip_];
							seb = wildModel.seb_;
							frame = (chip.xi_ + chip.yi_) % 3;
						 }
						else if(floor < map.GetGroundFloorIndex())
						{	var undergroundModel = apdat_.chipModels_[10];
							seb = undergroundModel.seb_;
						 }
						else
							continue;
					}
					else if(!hiddenByCursor && model.id_ == 54 && !map.IsExpandedArea(chip.expandableAreaId_, floor))
					{	var wildModel = apdat_.chipModels_[apdat_.wildChip_];
						seb = wildModel.seb_;
						frame = (chip.xi_ + chip.yi_) % 3;
						enableLight = false;
					}

                    // Rotating ground chips animate with loopCounter_; with 25 ticks and 4 frames
                    // the frame is 1.
                    if(chip.Check(MapChip.FLAG_ROTATE) && chip.building_ == null){
                        frame = loopCounter_ % apdat_.resChip_.seb[seb].GetMaxFrame();
                    }
                    // Debug builds queue an extra marker that uses landId_ as its frame, and paint
                    // special-flag chips red.
                    if(Config.DEBUG && MyConfig.DEBUG_GAME_FORM){
                        apdat_.InsertZSortObject(chip.landId_, 3, chip.depth_ + 1, 77, chip.landId_, x + 30, y - 15, 0, alpha, addColor);
                        if(kairo.unity.util.BitUtil.Check(chip.flag_, MapChip.FLAG_SPECIAL)){
                            addColor = MyFormBase.Color(255, 0, 0, 255);
                        }
                    }
                    // The light layer sits one depth above the chip and is queued only at priority
                    // 0, with light allowed, a light sprite set and lightAlpha_ above zero; its
                    // alpha argument is lightAlpha_ plus 1000.
                    apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_, seb, frame, x, y, 0, alpha, addColor);
					if(apdat_.GetPriority() == 0 && enableLight && model.sebLight_ != -1 && lightAlpha_ > 0)
					{	apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, model.sebLight_, frame, x, y, 0, lightAlpha_ + 1000);
					}
				
					var blocks = map.floor_[floor].mapchips_;
					// With save setting CONFIG_WALL_TILE at 0, walls and fences get edge pieces
					// from the four neighbours: CheckWall codes 0, 3, 2 and 1 test yi-1, xi-1,
					// yi+1 and xi+1. Back edges go at depth+1, front edges at the parent's
					// depth+999, and stair neighbours use frames 8 to 15.
					if(apdat_.save_.ints[ApipIdManager.AP_MANAGER_INT_CONFIG_WALL_TILE] == 0)
					{	if(model.type_.IsAny (ChipModel.TYPE_WALL, ChipModel.TYPE_FENCE))
						{	var wallSeb = isUnderGround ? 301 : 300;
							var neighbor = map.GetMapChipAt(floor, chip.xi_, chip.yi_ - 1);
							if(apdat_.CheckWall(chip, neighbor, 0))
								apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, wallSeb, 0, x, y, 0, 255, addColor);
							else if(neighbor.GetModelId(false) == 0 && neighbor.GetModelType() == ChipModel.TYPE_STAIR)
							{	var prior = chip.depth_;
								if(chip.CheckChild())
									prior = chip.GetParent().depth_;
								// Frame 8 or 9 depends on whether the stair's parent is one column
								// to the right of this chip.
								if(neighbor.GetParent().xi_ - 1 == chip.xi_)
									apdat_.InsertZSortObject(chip.landId_, 4, prior + 1, wallSeb, 8, x, y, 0, 255, addColor);
								else
									apdat_.InsertZSortObject(chip.landId_, 4, prior + 1, wallSeb, 9, x, y, 0, 255, addColor);
							 }
							neighbor = map.GetMapChipAt(floor, chip.xi_ - 1, chip.yi_);
							if(apdat_.CheckWall(chip, neighbor, 3))
							{	int index = 1;
								// A forest neighbour swaps the side piece to frame 16.
								if(neighbor.GetModelType() == ChipModel.TYPE_FOREST)
								{	index = 16;
								}
								apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, wallSeb, index, x, y, 0, 255, addColor);
							}
							else if(neighbor.GetModelId(false) == 0 && neighbor.GetModelType() == ChipModel.TYPE_STAIR)
							{	var prior = chip.depth_;
								if(chip.CheckChild())
									prior = chip.GetParent().depth_;
								if(neighbor.GetParent().yi_ == chip.yi_)
									apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, wallSeb, 10, x, y, 0, 255, addColor);
								else
									apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, wallSeb, 11, x, y, 0, 255, addColor);
							}
							neighbor = map.GetMapChipAt(floor, chip.xi_, chip.yi_ + 1);
							if(apdat_.CheckWall(chip, neighbor, 2))
							{	var prior = chip.depth_;
								if(chip.CheckChild())
									prior = chip.GetParent().depth_;
								apdat_.InsertZSortObject(chip.landId_, 4, prior + 999, wallSeb, 2, x, y, 0, 255, addColor);
							}
							else if(neighbor.GetModelId(false) == 0 && neighbor.GetModelType() == ChipModel.TYPE_STAIR)
							{	var prior = chip.depth_;
								if(chip.CheckChild())
									prior = chip.GetParent().depth_;
								if(neighbor.GetParent().xi_ - 1 == chip.xi_)
									apdat_.InsertZSortObject(chip.landId_, 4, prior + 999, wallSeb, 12, x, y, 0, 255, addColor);
								else
									apdat_.InsertZSortObject(chip.landId_, 4, prior + 999, wallSeb, 13, x, y, 0, 255, addColor);
							}
							neighbor = map.GetMapChipAt(floor, chip.xi_ + 1, chip.yi_);
							if(apdat_.CheckWall(chip, neighbor, 1))
							{	var prior = chip.depth_;
								if(chip.CheckChild())
									prior = chip.GetParent().depth_;
								int index = 3;
								if(neighbor.GetModelType() == ChipModel.TYPE_FOREST)
								{	index = 16;
								}
								apdat_.InsertZSortObject(chip.landId_, 4, prior + 999, wallSeb, index, x, y, 0, 255, addColor);
							}
							else if(neighbor.GetModelId(false) == 0 && neighbor.GetModelType() == ChipModel.TYPE_STAIR)
							{	var prior = chip.depth_;
								if(chip.CheckChild())
									prior = chip.GetParent().depth_;
								if(neighbor.GetParent().yi_ == chip.yi_)
									apdat_.InsertZSortObject(chip.landId_, 4, prior + 999, wallSeb, 14, x, y, 0, 255, addColor);
								else
									apdat_.InsertZSortObject(chip.landId_, 4, prior + 999, wallSeb, 15, x, y, 0, 255, addColor);
							}
						}
						// Fences next to a platform fence get joints: the xi+1 side uses frame 1
						// at parent depth+998, the xi-1 side frame 3 at depth+1; sprite 304
						// underground, otherwise 302.
						if(model.type_ == ChipModel.TYPE_FENCE)
						{	var neighbor = map.GetMapChipAt(floor, chip.xi_ + 1, chip.yi_);
							if(CheckPlatformFence(neighbor))
							{	var prior = chip.depth_;
								if(chip.CheckChild())
									prior = chip.GetParent().depth_;
								int sebInd = isUnderGround ? 304 : 302;
								apdat_.InsertZSortObject(chip.landId_, 4, prior + 998, sebInd, 1, x, y, 0, 255, addColor);
							 }
							neighbor = map.GetMapChipAt(floor, chip.xi_ - 1, chip.yi_);
							if(CheckPlatformFence(neighbor))
							{	int sebInd = isUnderGround ? 304 : 302;
								apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, sebInd, 3, x, y, 0, 255, addColor);
							}
						}
						// Wooden ground devices draw a border on each side whose neighbour is
						// missing or isn't a wooden device; sides 0 and 2 also need the neighbour
						// not to be a wall. Sprite 306 is used when the frame is 1, otherwise 25.
						if(model.Check (ChipModel.FLAG_GROUND))
						{	if(model.Check(ChipModel.FLAG_WOODEN_DEVICE))
							{	int sebInd = 25;
								if(frame == 1)
								{	sebInd = 306;
								}
								var n00 = map.GetNeighborChip(chip, 0);
								var n10 = map.GetNeighborChip(chip, 1);
								var n20 = map.GetNeighborChip(chip, 2);
								var n30 = map.GetNeighborChip(chip, 3);
								if(n00 == null || (!n00.GetModel(false).Check(ChipModel.FLAG_WOODEN_DEVICE) && n00.GetModelType(false) != ChipModel.TYPE_WALL))
								{	int type = 0;
									if(n10 == null || !n10.GetModel(false).Check(ChipModel.FLAG_WOODEN_DEVICE))
									{	type = 4;
									}
									apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, sebInd, type, x, y);
								}
								if(n10 == null || !n10.GetModel(false).Check(ChipModel.FLAG_WOODEN_DEVICE))
								{	var prior = chip.depth_;
									if(chip.CheckChild())
										prior = chip.GetParent().depth_;
									apdat_.InsertZSortObject(chip.landId_, 4, prior + 998, sebInd, 1, x, y);
								}                                                                    
								if(n20 == null || (!n20.GetModel(false).Check(ChipModel.FLAG_WOODEN_DEVICE) && n20.GetModelType(false) != ChipModel.TYPE_WALL))
								{	var prior = chip.depth_;
									if(chip.CheckChild())
										prior = chip.GetParent().depth_;
									int type = 2;
									if(n30 == null || !n30.GetModel(false).Check(ChipModel.FLAG_WOODEN_DEVICE))
									{	type = 6;
									}
									apdat_.InsertZSortObject(chip.landId_, 4, prior + 997, sebInd, type, x, y);
								}
								if(n30 == null || !n30.GetModel(false).Check(ChipModel.FLAG_WOODEN_DEVICE))
								{	apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 2, sebInd, 3, x, y);
								}
							}
                        }
                    }
                }
                // Only the root chip of a building draws the building sprite; child chips and
                // plain ground stop here.
                if(chip.CheckChild() || chip.building_ == null){
                    continue;
                }
				var tm = chip.GetModel();
				// With front cut on in build, replace or destruct mode, buildings on the cursor's
				// floor whose top-left chip lies right of or below the cursor are not drawn.
				if(isFrontCut_)
				{	if(state_ == STATE_BUILD || state_ == STATE_REPLACE || state_ == STATE_DESTRUCT)
					{	var cursorChip = GetCursorChip(true);
						if(cursorChip != null){
							var topLeft = chip.building_.mapchips_[0][0];
							if(cursorChip.floor_ == chip.floor_ && (topLeft.xi_ > cursorChip.xi_ || topLeft.yi_ > cursorChip.yi_)){
								continue;
							}
						}
					}
				}
				// The root chip is the bottom-right cell of the footprint; height 2, width 3 at
				// (10,20) covers rows 19–20 and columns 8–10. Each cell gets three layers of
				// sprite 400 at depths depth+i*10+j+1 to +3.
				if (chip.IsConstructing ()) {
					int buildFrame = chip.GetBuildFrame();
					for(int i = 0; i < tm.sizeHeight_; ++i){
						for(int j = 0; j < tm.sizeWidth_; ++j){
							var buildChip = chip.map_.floor_[chip.floor_].mapchips_[chip.yi_ - (tm.sizeHeight_ - 1) + i][chip.xi_ - (tm.sizeWidth_ - 1) + j];
							x = buildChip.drawX_ + drawOffsetX;
							y = buildChip.drawY_ + drawOffsetY - model.height_;
							apdat_.InsertZSortObject (chip.landId_, 4, chip.depth_ + i * 10 + j + 2 - 1, 400, buildFrame, x, y, 0);
							apdat_.InsertZSortObject (chip.landId_, 4, chip.depth_ + i * 10 + j + 2, 400, buildFrame, x, y, 1);
							apdat_.InsertZSortObject (chip.landId_, 4, chip.depth_ + i * 10 + j + 2 + 1, 400, buildFrame, x, y, 2);
						}
					}
				} else if(chip.IsWanted()){
					if(tm.sizeWidth_ == 2){
						tm = apdat_.chipModels_[401];
					} else if(tm.sizeWidth_ == 4){
						tm = apdat_.chipModels_[402];
					} else{
						continue;
					}
					apdat_.InsertZSortObject(
						chip.landId_, 4, chip.depth_ + 1, tm.seb_, 0, x, y, 0, alpha, addColor
					);
				} else{
					// Building sprites are lifted by the chip model's height and start two depth
					// steps above the chip.
					y -= model.height_;
					int prior = chip.depth_ + 2;
					int seb = tm.seb_;
					int frame = chip.GetFrame ();
					var enableLight = true;
					// The expand-mode cursor and unexpanded model 59 swap in the hide or wild
					// sprite, with no light.
					if (state_ == STATE_EXPAND && expandMode_ == EXPAND_MODE_EXPAND && chip.CheckView(MapChip.DVIEW_CURSOR_2)) {
						var hideModel = apdat_.chipModels_[apdat_.hideChip_];
						seb = hideModel.seb_;
						frame = 0;
						enableLight = false;
					} else if(tm.id_ == 59 && !map.IsExpandedArea(chip.expandableAreaId_, chip.floor_))
					{	var wildModel = apdat_.chipModels_[apdat_.wildChip_];
						seb = wildModel.seb_;
						frame = (chip.xi_ + chip.yi_) % 3;
						enableLight = false;
					 }
					// Apart from the listed types and model 120, frames 0 and 3 get +990 depth so
					// they sort above nearby chips.
					if(!tm.type_.IsAny(ChipModel.TYPE_WICKET,
					  9, ChipModel.TYPE_STAIR)
					  && tm.id_ != 120){
						if(frame == 0 || frame == 3){
							prior += 990;
						}
					}
					// Building rotation uses frame_, not loopCounter_; a building's sebFrame_
					// other than -1 then overrides any frame chosen so far.
					if(chip.Check(MapChip.FLAG_ROTATE)){
						frame = frame_ % apdat_.resChip_.seb[seb].GetMaxFrame();
					}
					var b = chip.building_;
					if(b.sebFrame_ != -1)
						frame = b.sebFrame_;
					// Buildings that use stock and have run out are tinted grey.
					if(tm.Check(ChipModel.FLAG_NO_STOCK) && b.GetStockMax () > 0 && b.GetStock() <= 0)
						addColor = MyFormBase.Color(128, 128, 128, 255);
					if(state_ == STATE_BUILD || state_ == STATE_DESTRUCT
					  || state_ == STATE_REPLACE){
						// Stairs in build, replace or destruct mode pass alpha 1064 as it is.
						if(tm.type_ == ChipModel.TYPE_STAIR){
							alpha = 1064;
						}
					}	
					int layer = 0;
					// Escalator layer follows frame_: frame_ 10 gives 10/2%4 = 1, and direction 2
					// (frame/2) reverses it to 3-1 = 2. Layers 4 and 5 go at prior+500 and
					// prior+996.
					if(tm.Check(ChipModel.FLAG_ESCALATOR))
					{	var dir = frame / 2;
						if(dir == 2)
							layer = 3 - frame_ / 2 % 4;
						else
							layer = frame_ / 2 % 4;
						apdat_.InsertZSortObject(chip.landId_, 4, prior + 500, seb, frame, x, y, 4, alpha, addColor);
						apdat_.InsertZSortObject(chip.landId_, 4, prior + 996, seb, frame, x, y, 5, alpha, addColor);
					}
					// Elevator entries get rising depths: with prior p, layer 0 at p, the npc
					// sprite at p+2, layer 2 at p+3 and layer 3 at p+4; without the npc sprite,
					// layers 2 and 3 take p+2 and p+3.
					if(tm.type_ == ChipModel.TYPE_ELEVATOR)
					{	apdat_.InsertZSortObject(chip.landId_, 4, prior++, seb, frame, x, y, 0, alpha, addColor);
						prior++;
						int id = frame;
						int sebStair = 0;
						// The npc sprite is 352+2*frame by default, 353+2*frame in the backside
						// state and none in the warp state; its frame comes from the elevator.
						int npc = 352 + (id * 2);
						var elev = b.elevator_;
						if(elev != null)
						{	sebStair = elev.GetFrame();
							if(elev.GetState() == Elevator.STATE_STOP_AT_TOP)
								npc = 352 + (id * 2);
							else if(elev.GetState () == Elevator.STATE_WARP)
								npc = -1;
							else if(elev.GetState () == Elevator.STATE_BACKSIDE)
								npc = 353 + (id * 2);
						}
						if(npc != -1)
							apdat_.InsertZSortObject(chip.landId_, 4, prior++, npc, sebStair, x, y, layer, alpha, addColor);
						apdat_.InsertZSortObject(chip.landId_, 4, prior++, seb, frame, x, y, 2, alpha, addColor);
						apdat_.InsertZSortObject(chip.landId_, 4, prior, seb, frame, x, y, 3, alpha, addColor);
					}
					else
					{	apdat_.InsertZSortObject(chip.landId_, 4, prior, seb, frame, x, y, layer, alpha, addColor);
					}
					// Back buildings at frame 0 or 3 add sprite 303 four depth steps up.
					if(tm.type_ == ChipModel.TYPE_BACK_BUILDING)
					{	if(frame == 0 || frame == 3)
							apdat_.InsertZSortObject(chip.landId_, 4, prior + 4, 303, frame, x, y, 0, alpha, addColor);
					}
					// Model 60 shows the number label of the first platform on this floor whose
					// RectLeftUpBase holds the chip, using frame platformNo_+1.
					if(tm.id_ == 60){
						foreach(var platform in map.platforms_){
							if(platform.floor_ == chip.floor_
							  && platform.RectLeftUpBase.Contains(chip.xi_, chip.yi_)){
								apdat_.InsertZSortObject(chip.landId_, ApipIdManager.AP_MANAGER_IMAGE_PSEUDO_MODEL, prior + 1, 34, platform.platformNo_ + 1, x + 23, y - 12, 0, alpha, addColor);
								break;
							}
						}
					}
					if(apdat_.GetPriority() == 0 && enableLight && tm.sebLight_ != -1 && lightAlpha_ > 0)
					{	apdat_.InsertZSortObject(chip.landId_, 4, prior + 3, tm.sebLight_, frame, x, y, 0, lightAlpha_ + 1000);
					}
				}
			}
		}

        /// <summary>
        /// Overlays for a building chip; chip.building_ must be set, because several helpers read
        /// it without a check. Each helper returns early when its case does not apply.
        /// </summary>
        private void DrawBuildingChipInfo(Graphics g, MapChip chip, int x, int y, int frame, int depth){
            DrawWantedGauge(chip, x, y);
            DrawEventCornerChara(chip, x, y, frame, depth);
            DrawItemLabel(chip, x, y);
            // The reward gauge is shown when save int 50 is 0 and there is a reward value or the
            // reward frame is below 15.
            if(apdat_.save_.ints[50] == 0){
                if(chip.building_.GetRewardValue() > 0 || chip.building_.GetRewardFrame() < 15){
                    DrawRewardGauge(chip, x, y);
                }
            }
            DrawPresent(g, chip, x, y);
            DrawBadLocationMark(chip, x, y);
            DrawNarrowMark(chip, x, y);
            DrawWicketBoard(chip, x, y);
            DrawVisitorList(g, x, y, chip);
        }

        /// <summary>
        /// Queues one entry per layer of body sprite 46, animated by loopCounter_, placed at x+70
        /// when frame is 2 and at x-10 otherwise.
        /// </summary>
        private void DrawEventCornerChara(MapChip chip, int x, int y, int frame, int depth){
            if(chip.GetModelId() != ApipIdManager.AP_MANAGER_MODEL_CHIP_EVENT_CORNER){
                return;
            }
            var seb = 46;
            var s = apdat_.resBody_.seb[seb];
            var withNum = s.GetMaxFrame();
            var offsetX = (frame == 2 ? 70 : -10);
            var offsetY = -54;
            for(int i = 0; i < s.GetLayersNum(); ++i){
                apdat_.InsertZSortObject(
                    chip.building_.eventCornerChara_,
                    ApipIdManager.AP_MANAGER_IMAGE_HUMAN,
                    depth + 1 + i,
                    seb, loopCounter_ % withNum,
                    x + offsetX, y + offsetY,
                    i
                );
            }
        }

        /// <summary>
        /// The badge rises 18 pixels per extra footprint row: height 3 gives y-36-36 = y-72.
        /// </summary>
        private void DrawWantedGauge(MapChip chip, int x, int y){
            if(!chip.IsWanted()){
                return;
            }
			var b = chip.building_;
			var offsetX = x - 11;
			var offsetY = y - 36 - 18 * (b.model_.sizeHeight_ - 1);
			// The progress gauge is shown while applyFrame_ is not negative.
			if(b.applyFrame_ >= 0)
			{	apdat_.InsertZSortGauge(
					0, ApipIdManager.AP_MANAGER_IMAGE_PSEUDO_MODEL, chip.depth_ + 2, 
					38, offsetX + 21, offsetY + 10, b.GetWantedProgressRate(), true
				);
			 }
			if(b.GetAppliedNum() > 0){
				// (loopCounter_/10)%2 bobs the badge by one pixel every 10 ticks.
				offsetY += (loopCounter_ / 10) % 2;
				apdat_.InsertZSortObject(0, 3, chip.depth_ + 2, 109, 0, offsetX, offsetY, 0);
				apdat_.InsertZSortNum(0, 3, chip.depth_ + 3, 26, offsetX + 48, offsetY + 5, "" + b.GetAppliedNum(), 2);
			}
        }

        private void DrawPresent(Graphics g, MapChip chip, int x, int y){
            if(chip.building_.present_ == -1){
                return;
            }
            var model = chip.GetModel();
            var presentX = x + (30);
            // The sine term bobs the present up to 6 pixels either way; each extra footprint row
            // lifts it 13 pixels.
            var presentY = y - 20 - 13 * (model.sizeHeight_ - 1) + (int)(FastMath.Sin(loopCounter_ * 6) * 6);
            if(apdat_.GetPriority() == 0){
                apdat_.InsertZSortObject(0, ApipIdManager.AP_MANAGER_IMAGE_PSEUDO_MODEL, chip.depth_ + 998, 10, 0, presentX, presentY);
            }
            apdat_.InsertZSortObject(0, ApipIdManager.AP_MANAGER_IMAGE_PSEUDO_MODEL, chip.depth_ + 999, 8, 0, presentX, presentY);
            var us = chip.building_.mapchip_;
            // The 32×32 touch area is centred on the present and carries the building chip's
            // floor, xi and yi.
            AddTouch(g, 3, presentX - 16, presentY - 16, 32, 32, 1835008,
                TouchOption.Create(new int[]{
                    us.floor_, us.xi_, us.yi_
                }).Flag(4));
        }

		private void DrawBadLocationMark(MapChip chip, int x, int y)
		{	var b = chip.building_;
			// Hidden when save int 50 is 1; the frame comes from the model's goodLocation_.
			if(!b.Check(Building.FLAG_BAD_LOCATION) || apdat_.save_.ints[50] == 1)
				return;
			var model = b.model_;
			var exPosX = x + (30);
			var exPosY = y - 8 - 13 * (model.sizeHeight_ - 1) + (loopCounter_ / 10) % 2;
			apdat_.InsertZSortObject(0, ApipIdManager.AP_MANAGER_IMAGE_PSEUDO_MODEL, chip.depth_ + 999, 56, model.goodLocation_, exPosX, exPosY);
		}

		private void DrawNarrowMark(MapChip chip, int x, int y)
		{	var b = chip.building_;
			if(!b.Check(Building.FLAG_NARROW) || apdat_.save_.ints[50] == 1)
				return;
			var model = b.model_;
			var narrowX = x + (30);
			var narrowY = y - 8 - 13 * (model.sizeHeight_ - 1) + (loopCounter_ / 10) % 2;
			// When the bad-location mark is also shown, this mark moves up 20 pixels so the two
			// don't overlap.
			if(b.Check(Building.FLAG_BAD_LOCATION))
				narrowY -= 20;
			apdat_.InsertZSortObject(0, ApipIdManager.AP_MANAGER_IMAGE_PSEUDO_MODEL, chip.depth_ + 999, 42, 0, narrowX, narrowY);
		}

        private void DrawWicketBoard(MapChip chip, int x, int y){
            if(chip.GetModel().type_ != ChipModel.TYPE_WICKET)
                return;
            // The wicket board shows sprite 52 from 6:00 to 6:19 and sprite 53 during hour 0.
            if(apdat_.GetHour() == 6 && apdat_.GetMinute() < 20)
            {   var s = apdat_.resGame_.seb[52];
                var withNum = s.GetMaxFrame();
                apdat_.InsertZSortObject(0, ApipIdManager.AP_MANAGER_IMAGE_PSEUDO_MODEL,
                    chip.depth_ + 999, 52, loopCounter_ % withNum, x + 5, y - 15);
			}
            else if(apdat_.GetHour () == 0)
            {   var s = apdat_.resGame_.seb[53];
                var withNum = s.GetMaxFrame();
                apdat_.InsertZSortObject(0, ApipIdManager.AP_MANAGER_IMAGE_PSEUDO_MODEL,
                    chip.depth_ + 999, 53, loopCounter_ % withNum, x + 5, y - 15);
			}
		}

		/// <summary>
		/// Starts from the parent of the cursor chip and looks at the floor above; nothing is added
		/// on the top floor or when that floor is already visible.
		/// </summary>
		private void DrawUpperFloorBackChips(MapChip chip, FastVector<MapChip> viewMapChips)
		{	if(chip == null)
				return;
			var map = apdat_.map_;
			var parent = chip.GetParent();
			var floor = parent.floor_ + 1;
			if(floor >= map.GetFloorsMaxNum())
				return;
			if(IsVisible(floor))
				return;
			var model = apdat_.chipModels_[buildNo_];
			// maxXi and maxYi are the upper stair offset plus 2 or 3 cells, chosen by buildDir_;
			// escalators and plain stairs get the same sizes.
			var offset = Map.GetUpFloorStairOffset(model, buildDir_);
			var upperXi = parent.xi_ + offset[0];
			var upperYi = parent.yi_ + offset[1];
			int maxXi = 0;
			int maxYi = 0;
			if(model.type_ == ChipModel.TYPE_STAIR)
			{	if(model.Check (ChipModel.FLAG_ESCALATOR))
				{	if(buildDir_ == 0)
					{	maxXi = (upperXi + 2);
						maxYi = (upperYi + 3);
					}
					else if(buildDir_ == 1)
					{	maxXi = (upperXi + 2);
						maxYi = (upperYi + 2);
					}
					else if(buildDir_ == 2)
					{	maxXi = (upperXi + 2);
						maxYi = (upperYi + 2);
					}
					else if(buildDir_ == 3)
					{	maxXi = (upperXi + 3);
						maxYi = (upperYi + 2);
					}
				}
				else
				{	if(buildDir_ == 0)
					{	maxXi = (upperXi + 2);
						maxYi = (upperYi + 3);
					}
					else if(buildDir_ == 1)
					{	maxXi = (upperXi + 2);
						maxYi = (upperYi + 2);
					}
					else if(buildDir_ == 2)
					{	maxXi = (upperXi + 2);
						maxYi = (upperYi + 2);
					}
					else if(buildDir_ == 3)
					{	maxXi = (upperXi + 3);
						maxYi = (upperYi + 2);
					}
				}
			}
			else if(model.type_ == ChipModel.TYPE_ELEVATOR)
			{	maxXi = (upperXi + 2);
				maxYi = (upperYi + 2);
			}
			// Every cell from (0,0) up to, but not including, (maxXi, maxYi) is tested and
			// appended when on screen; with upperXi 5 and dir 0, columns 0 to 6 are scanned.
			for(int i = 0; i < maxYi; ++i)
			{	for(int j = 0; j < maxXi; ++j)
				{	var upperChip = map.GetMapChipAt(floor, j, i);
					if(IsInScreen (upperChip))
						viewMapChips.Add(upperChip);
				}
			}
		}

        /// <summary>
        /// Uses the same bounds and 44-pixel top extension as the first pass of MakeZMapChips,
        /// always with the camera offset; null or empty chips are off screen.
        /// </summary>
        private bool IsInScreen(MapChip chip){
            if(chip == null || chip.IsEmptyChip()){
                return false;
            }
			int drawOffsetX = VIEW_X - camX_;
            int drawOffsetY = VIEW_Y - camY_;
            int screenX1 = 0;
            int screenY1 = 0;
            int screenX2 = screenX1 + GetGameWidth();
            int screenY2 = screenY1 + GetGameHeight();
			int[] rect;
			data.ChipModel model;
			kairo.unity.ui.Seb seb;
			int fl = chip.floor_;
			var map = apdat_.map_;
			int width = map.GetWidthNum(fl);
			int height = map.GetHeightNum(fl);
			MapChip[][] blocks = map.GetMapChips(fl);
            var drawX = drawOffsetX + chip.drawX_;
            var drawY = drawOffsetY + chip.drawY_;
			int rectX, rectY, w, h;
			if(chip.building_ == null){
				model = chip.GetModel();
				seb = apdat_.resChip_.seb[model.seb_];
				rect = apdat_.GetBRectSeb(seb, drawX, drawY, chip.GetFrame());
				rectX = rect[0];
				rectY = rect[1];
				w = rect[2];
				h = rect[3];
            } else{
				model = chip.GetModel();
				seb = apdat_.resChip_.seb[model.seb_];
				rect = apdat_.GetBRectSeb(seb, drawX, drawY, chip.GetFrame());
				rectX = rect[0];
				rectY = rect[1];
				w = rect[2];
				h = rect[3];
				if(chip.groundModel_ != -1){
					model = apdat_.chipModels_[chip.groundModel_];
					seb = apdat_.resChip_.seb[model.seb_];
					rect = apdat_.GetBRectSeb(seb, drawX, drawY, chip.groundFrame_);
					h += rect[3];
				}
			}
			rectY -= 44;
			h += 44;
			if(rectX <= screenX2 && rectX + w >= screenX1
			  && rectY <= screenY2 && rectY + h >= screenY1){
			   	return true;
		    }
			return false;
        }

        private void DrawVisitorList(Graphics g, int x, int y, MapChip chip){
            // Only models with flag 16 and the mansion flag, a positive capacity and at least one
            // visiting human show the list.
            if(!chip.GetModel().Check(16) || !chip.GetModel().Check(ChipModel.FLAG_MANSION)){
                return;
            }
			var capacity = chip.GetModel().capacity_;
            if(capacity <= 0){
                return;
            }
			var count = chip.building_.CountVisitingHumans();
            if(count <= 0){
                return;
            }
			var offsetX = 4;
			var offsetY = -50;
            var z = 0;
            // Capacity over 4 moves the origin and picks background frame 1.
            if(capacity > 4){
                offsetX = -13;
                offsetY = -73;
                z = 1;
            }
			var visitorIds = chip.building_.GetVisitingHumanIndices ();
			int n = -1;
        	// Each id is looked up by a linear scan of allHumans_; ids with no match, or humans no
        	// longer visiting, are skipped without using a slot.
        	for(int i = 0; i < count; ++i)
        	{	var visitorId = visitorIds.ElementAt (i);
				Human human = null;
				foreach(var candidate in apdat_.map_.allHumans_){
					if(candidate.id_ == visitorId){
						human = candidate;
						break;
					}
				}
        		if(human == null || !human.Check(Human.BIT_VISITING))
        			continue;
        		++n;
				// Icons fill rows of 6, 14 pixels apart, with rows 19 pixels apart: n 7 lands at
				// column 1, row 1.
				var offX2 = (x + offsetX + (n % 6) * 14);
				var offY2 = (y + offsetY + (n / 6) * 19);
				apdat_.InsertZSortObject(human.characterIndex_, 5, chip.depth_ + 996, 14, 0, offX2, offY2);
			}
			// The background goes one depth below the icons and is drawn only when at least one
			// icon was queued.
			if(n >= 0)
				apdat_.InsertZSortObject(0, ApipIdManager.AP_MANAGER_IMAGE_PSEUDO_MODEL, chip.depth_ + 995, 21, z, x, y);
		}
	}
}
