/*
 * Runs the per-frame game update for the main station map, and handles the placement, relocation,
 * removal and item-application actions that change facilities on it. UpdateMain is the frame
 * driver. It advances the clock through ProgressTime, runs registered update callbacks and delayed
 * scripts, and handles the cursor through MoveCursor. It then ticks humans, trains, buildings,
 * elevators and effects, in that order. Build, CheckBuild, Replace and Destruct share buildDir_,
 * state_ and the build-effect fields, and each finishes with UpdateStaticRender. ProgressTime
 * keeps a seconds-of-day counter in save_.ints[13] that rolls over at 86400, and it drives
 * UpdateTimeZoneColor, which sets the lighting for the current time zone.
 */
using System;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.m3d4.util3d;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using data;
using game;
using java.lang;
using java.util;
using ext.util;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Returns true when it hands control elsewhere partway through the frame, for example by
		/// pushing a form, entering replace mode or opening building info; the rest of the
		/// simulation then skips that frame. Returns false after a full update.
		/// </summary>
		private bool UpdateMain(int frameCount)
		{
			this.ProgressTime(this.apdat_.GetAddTime(), frameCount);
			this.apdat_.UpdateCustomerLevelUpPopup();
			this.apdat_.UpdateFareUpPopup();
			this.apdat_.UpdatePresentPopup();
			TrainManager.GetInstance().UpdateMaxPassengers();
			MissionManager.GetInstance().Update();
			TutorialManager.GetInstance().Update();
			// Each registered callback returns true once it is finished. Finished callbacks are
			// collected here and removed after the loop, so updateMethods_ is never changed while
			// it is being enumerated.
			Vector<GameForm.UpdateMethod> finishedMethods = new Vector<GameForm.UpdateMethod>();
			foreach (GameForm.UpdateMethod method in this.updateMethods_)
			{
				if (method())
				{
					finishedMethods.Add(method);
				}
			}
			foreach (GameForm.UpdateMethod finished in finishedMethods)
			{
				this.updateMethods_.Remove(finished);
			}
			finishedMethods.RemoveAllElements();
            if (this.canvas_.CheckKeyPulse(GameForm.KEY_BUILDING_MOVE_BUTTON))
            {
                // Chips flagged 8388608 cannot be moved. Otherwise the parent chip, which is the
                // facility's anchor, enters replace mode.
                if (this.selectedMapChip_ != null && !this.selectedMapChip_.Check(ChipModel.FLAG_REPLACE_NO))
                {
                    this.ReplaceMode(this.selectedMapChip_.GetParent());
                    return true;
                }
            }
            else if (this.canvas_.CheckKeyPulse(GameForm.KEY_BUILDING_INFO_BUTTON))
            {
                if (this.selectedMapChip_ != null)
                {
                    base.Push(SubForm.CreateBuildInfo(this.selectedMapChip_));
                    // The selection is cleared once the info form opens, so the info key does
                    // nothing again until a new chip is selected.
                    this.selectedMapChip_ = null;
                    return true;
                }
            }
            this.apdat_.UpdateCollectFukidashi();
            EffectManager.GetInstance().Update();
			// A pending event that produces a form takes priority: the frame stops here and the
			// form is pushed.
			FormBase f = this.apdat_.ExecEvent();
            if (f != null)
            {
                return base.Push(f);
            }
            // Counts each delayed event down by one per frame and runs its script when the count
            // reaches zero. After RemoveElementAt, i and delayEventNum both step back, so the element that
            // shifts into slot i is still visited this frame. For example, with three events where
            // the first expires, the old second and third are still decremented.
            int delayEventNum = this.apdat_.delayEvents_.Size();
            int i = 0;
            while (i < delayEventNum)
            {
                DelayEvent delayEvent = this.apdat_.delayEvents_.ElementAt(i);
                delayEvent.wait_--;
                if (delayEvent.wait_ <= 0)
                {
                    this.apdat_.delayEvents_.RemoveElementAt(i);
                    i--;
                    delayEventNum--;
                    this.apdat_.ExecuteScript(delayEvent.script_, delayEvent.argi_, delayEvent.line_, string.Empty, -1);
                }
                i++;
            }
            if (this.canvas_.CheckKeyPulse(-2147483648))
            {
                this.apdat_.game_.Fever();
            }
            this.MoveCursor();
            Map map = this.apdat_.maps_[0];
            // Camera tracking follows focus_ until that human is gone. The cursor sits 10 units
            // above the human's top, which is y_ minus GetHeight().
            if (this.trackingFocus_)
            {
                if (this.focus_ == null)
                {
                    this.trackingFocus_ = false;
                }
                else
                {
					this.SetCursor((int)focus_.x_, (int)(focus_.y_ - focus_.GetHeight() - 10f));
                }
            }
            if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
            {
                MapChip cursorChip = this.GetCursorChip(true);
                if (cursorChip != null)
                {
                    // Only chips flagged 512 or of model type 9 respond to a tap, and model ids 63
                    // and 64 are excluded. The order of checks is: a wanted building with
                    // applicants opens trader selection; otherwise a pending present is picked up;
                    // otherwise info is shown, plus a no-stock bubble when stock is empty.
                    if (cursorChip.Check(ChipModel.FLAG_SELECT) || cursorChip.GetModelType() == ChipModel.TYPE_CARPET)
                    {
                        if (cursorChip.GetModelId() != 63 && cursorChip.GetModelId() != 64)
                        {
                            Building building = cursorChip.building_;
                            if (cursorChip.IsWanted() && building.GetAppliedNum() > 0)
                            {
                                return base.Push(SubForm.CreateTraderSelect(building));
                            }
                            if (building.present_ != -1)
                            {
                                this.PickUpPresent(building);
                            }
                            else
                            {
                                this.ShowBuildingInfo(cursorChip);
                                if (building.IsStockEmpty())
                                {
                                    building.CreateNoStockFukidashi();
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            // Spawn rate and cap depend on rush. Normally a passenger appears every 40th frame
            // while fewer than 2048 humans exist. During rush one appears every frame up to 9999.
            int appearInterval = (!this.apdat_.game_.rush_) ? 40 : 1;
            int maxHumans = (!this.apdat_.game_.rush_) ? 2048 : 9999;
            if (this.frame2_ % appearInterval == 0 && map.allHumans_.Size() < maxHumans)
            {
                this.AppearPassenger();
            }
            int humanIndex = -1;
            try
            {
                // Humans are walked from the last index down. On an exception, the id of the human
                // at humanIndex is logged when Config.PRINT is set, and the exception is rethrown.
                humanIndex = map.allHumans_.Size() - 1;
                while (humanIndex >= 0)
                {
					Human human = map.allHumans_.ElementAt(humanIndex);
					human.Control();
                    humanIndex--;
                }
            }
            catch (Exception t)
            {
				if (Config.PRINT)
                {
					kairo.unity.util.Log.Info(t);
					kairo.unity.util.Log.Info("human.control [" + map.allHumans_.ElementAt(humanIndex).id_ + "] 发生未知错误。", null);
                }
                throw t;
            }
			// Human.Update returning false marks that human for removal. Removal waits until after
			// this pass so indices stay valid during the backward loop.
			Vector<Human> removedHumans = new Vector<Human>();
            try
            {
                humanIndex = map.allHumans_.Size() - 1;
                while (humanIndex >= 0)
                {
					Human human = map.allHumans_.ElementAt(humanIndex);
					if (!human.Update())
                    {
                        removedHumans.Add(human);
                    }
                    humanIndex--;
                }
            }
            catch (Exception t2)
            {
				if (Config.PRINT)
                {
					kairo.unity.util.Log.Info(t2);
					kairo.unity.util.Log.Info("human.update [" + map.allHumans_.ElementAt(humanIndex).id_ + "] 发生未知错误。", null);
                }
                throw t2;
            }
			foreach (Human removedHuman in removedHumans)
			{
				try
				{
					// Before a removed human leaves the list, any camera focus or catch referring
					// to it is dropped. Dropping a caught human also returns the form to state 0.
					if (removedHuman == this.focus_)
					{
						this.focus_ = null;
						this.trackingFocus_ = false;
					}
					if (removedHuman == this.catchHuman_)
					{
						this.catchHuman_ = null;
						this.ChangeState(STATE_MAIN);
					}
					map.allHumans_.Remove(removedHuman);
				}
				catch (Exception)
				{
				}
			}
			// Trains update before buildings, and elevators and expansion construction update
			// after buildings, all within the same frame.
			TrainManager.GetInstance().Update();
			foreach (Building building in map.buildings_)
			{
				building.Update();
			}
			map.UpdateElevators();
			map.UpdateExpandConstruct();
			// Buildings queued as invalid have their surrounding bonus parameters recomputed if
			// flagged, and the queue is emptied every frame so each entry is processed once.
			Vector<Building> invalidBuildings = map.invalidBuildings_;
			foreach (Building invalidBuilding in invalidBuildings)
			{
				if (invalidBuilding.isInvalidAroundParams_)
				{
					invalidBuilding.UpdateBonusParams(true, true, 30);
				}
			}
			if (!invalidBuildings.IsEmpty())
			{
				invalidBuildings.RemoveAllElements();
			}
			if (!map.updatesFareRangeBuildings_.IsEmpty())
			{
				this.apdat_.UpdateFareRange();
			}
			FukidashiSystem.GetInstance().Update();
			ParticleSystem.GetInstance().Update();
			return false;
		}

		/// <summary>
		/// Applies the held item_ to a building picked with the cursor. Once the select key is
		/// pulsed it always returns true, even when the pick is rejected. A rejection leaves the
		/// state unchanged, so the player can pick again. Returns false when the key was not
		/// pressed.
		/// </summary>
		private bool UpdateChipSelect()
		{
			this.MoveCursor();
			if (this.canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
			{
				MapChip cursorChip = this.GetCursorChip(true);
				if (cursorChip == null)
				{
					return true;
				}
				// The target must be a chip flagged 512 that has a building whose model carries
				// both flags 16 and 2048.
				if (!cursorChip.Check(ChipModel.FLAG_SELECT))
				{
					return true;
				}
				Building building = cursorChip.building_;
				if (building == null)
				{
					return true;
				}
				if (!building.model_.Check(ChipModel.FLAG_VISIT))
				{
					return true;
				}
				if (!building.model_.Check(ChipModel.FLAG_BUILD_ENABLE))
				{
					return true;
				}
				// Item types 3, 4 and 5 share one pattern: attach the item, take one from stock,
				// fire the matching event id, and return to state 0. Stock is only spent when
				// AttachItem succeeds.
				if (this.item_.type_ == 3)
				{
					if (!building.AttachItem(this.item_))
					{
						return true;
					}
					this.item_.SubStock(1);
					this.apdat_.ExecEvent(25, null, string.Empty, -1);
					this.ChangeState(STATE_MAIN);
				}
				else if (this.item_.type_ == 4)
				{
					if (!building.AttachItem(this.item_))
					{
						return true;
					}
					this.item_.SubStock(1);
					this.apdat_.ExecEvent(27, null, string.Empty, -1);
					this.ChangeState(STATE_MAIN);
				}
				else if (this.item_.type_ == 5)
				{
					if (!building.AttachItem(this.item_))
					{
						return true;
					}
					this.item_.SubStock(1);
					this.apdat_.ExecEvent(29, null, string.Empty, -1);
					this.ChangeState(STATE_MAIN);
				}
				else if (this.item_.type_ == 6)
				{
					// Type 6 raises the model's level instead of attaching. Models with levelMax_
					// of 1 or less are ignored silently. A model already at its maximum shows a
					// message, and no stock is spent.
					ChipModel model = building.model_;
					if (model.levelMax_ <= 1)
					{
						return true;
					}
					if (model.level_ >= model.levelMax_)
					{
						return this.Push("已达到最大等级");
					}
					model.LevelUp();
					this.item_.SubStock(1);
					this.ChangeState(STATE_MAIN);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds the current buildNo_ model at sel and pays for it with the chosen currency.
		/// Currency 1 uses money, currency 2 uses coins, and any other value charges nothing.
		/// Returns true only when the facility was placed.
		/// </summary>
		private bool Build(MapChip sel, int currency)
		{
			if (sel == null)
			{
				return false;
			}
			ChipModel chipModel = this.apdat_.chipModels_[this.buildNo_];
			// Building model 51 over a chip that already holds model 51 places model 9 instead.
			if (this.buildNo_ == 51 && sel.GetModelId(false) == 51)
			{
				chipModel = this.apdat_.chipModels_[9];
			}
			int[] buildArea = this.GetBuildArea(sel, chipModel, false);
			if (!this.CheckBuild(sel, chipModel, buildArea))
			{
				return false;
			}
			// A build stock of zero blocks building before any payment is taken.
			if (chipModel.GetBuildStock() == 0)
			{
				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, MyFormBase.LT("<0>并未持有", chipModel.name_), false, string.Empty, new object[0]);
				return false;
			}
			if (currency == 1)
			{
				if (this.apdat_.CheckMoney(chipModel.GetPrice()))
				{
					this.apdat_.SubMoney(chipModel.GetPrice(), false);
				}
				else
				{
					// When money is short, nothing is charged. A dialog with id 93 offers the coin
					// price from GetBuildCoinPrice, and the build stops here.
					this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("<0>不足\n要用硬币支付吗?", "金币"), "[c" + AppData.GetBuildCoinPrice(chipModel.GetPrice()) + "]建造", 0, "信息");
					this.dialog_.dialogId_ = 93;
					base.Push(this.dialog_);
					return false;
				}
			}
			else if (currency == 2)
			{
				int buildCoinPrice = AppData.GetBuildCoinPrice(chipModel.GetPrice());
				if (this.apdat_.CheckCoin(buildCoinPrice))
				{
					this.apdat_.SubCoin(buildCoinPrice);
				}
				else
				{
					this.apdat_.ExecNotEnoughEvent(2);
					return false;
				}
			}
			// Only after payment succeeds does the price feed the fever gauge, one unit move from
			// build stock to the built count, and the placement happen.
			this.apdat_.game_.AddFeverGauge(chipModel.GetPrice());
			chipModel.SubBuildStock(1);
			chipModel.AddBuildNum(1);
			this.Build(sel, chipModel, false);
			this.apdat_.ExecEvent(36, null, string.Empty, -1);
			return true;
		}

		/// <summary>
		/// Validates placement and shows a popup on failure. Type 8 models use the elevator check,
		/// which must pass on both of its results. Type 6 models also occupy the floor above, so
		/// their second area, from GetBuildArea with true, is checked on floor + 1.
		/// </summary>
		private bool CheckBuild(MapChip sel, ChipModel model, int[] area)
		{
            if (model.type_ == ChipModel.TYPE_ELEVATOR)
            {
                bool[] possible = this.IsBuildElevatorPossible(sel.floor_, area);
                if (!possible[0] || !possible[1])
                {
                    PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "无法建在那里", false, string.Empty, new object[0]);
                    return false;
                }
            }
            else
            {
                if (!this.IsBuildPossible(model.id_, sel.floor_, area))
                {
                    PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "无法建在那里", false, string.Empty, new object[0]);
                    return false;
                }
                if (model.type_ == ChipModel.TYPE_STAIR)
                {
					area = this.GetBuildArea(sel, model, true);
					if (!this.IsBuildPossible(model.id_, sel.floor_ + 1, area))
                    {
                        PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "无法建在那里", false, string.Empty, new object[0]);
                        return false;
                    }
                }
            }
			return true;
		}

		/// <summary>
		/// Places model on the map at sel. The footprint extends from sel toward lower x and y
		/// indices, so sel is the far corner. For example, a 3 by 2 model at (10, 5) covers x 8 to
		/// 10 and y 4 to 5. With buildDir_ 1 or 3 the width and height swap. The skip argument only
		/// reaches the plain-build branch.
		/// </summary>
		private void Build(MapChip sel, ChipModel model, bool skip)
		{
			Map map = sel.map_;
			int width = model.sizeWidth_;
			int height = model.sizeHeight_;
			if (this.buildDir_ == 1 || this.buildDir_ == 3)
			{
				width = model.sizeHeight_;
				height = model.sizeWidth_;
			}

            for (int j = 0; j < height; j++)
			{
				for (int k = 0; k < width; k++)
				{
					int xi = sel.xi_ - k;
					int yi = sel.yi_ - j;
                    MapChip mapChip = map.floor_[sel.floor_].mapchips_[yi][xi];
                    // Chips flagged 4 that are being built over keep their current model and frame
                    // on the under-stack. Models flagged 16384 skip this step, and a model id
                    // already on the stack is not pushed twice.
                    if (mapChip.Check(ChipModel.FLAG_GROUND))
					{
                        if (!model.Check(ChipModel.FLAG_ATRIUM) && !mapChip.CheckEqualUnderStack(mapChip.GetModelId()))
                        {
                            mapChip.InsertUnderStack(mapChip.GetModelId(), mapChip.GetFrame(), 0);
                        }
					}
				}
			}
			int frame = this.buildDir_;
			// Type 7 models take their frame from the floor's chip frame instead of from the build
			// direction.
			if (model.type_ == ChipModel.TYPE_FLOOR)
			{
                frame = map.GetFloorChipFrame(sel.floor_);
			}
			if (model.type_ == ChipModel.TYPE_STAIR)
			{
				// Type 6 models are placed as a pair: the part on this floor uses frame dir*2, and
				// model id+1 goes on floor + 1 with frame dir*2+1. The upper part is normally
				// offset by -2 times Map.DIRECT for the direction. If the upper model has flag
				// 262144, a fixed per-direction offset replaces this; for example, direction 1
				// gives (-2, 0). The upper part is built first.
				frame *= 2;
				ChipModel upperModel = this.apdat_.chipModels_[model.id_ + 1];
				int upperWidth = upperModel.sizeWidth_;
				int upperHeight = upperModel.sizeHeight_;
				if (this.buildDir_ == 1 || this.buildDir_ == 3)
				{
					upperWidth = upperModel.sizeHeight_;
					upperHeight = upperModel.sizeWidth_;
				}
				int upperOffsetX = Map.DIRECT[this.buildDir_][0] * -2;
				int upperOffsetY = Map.DIRECT[this.buildDir_][1] * -2;
				if (upperModel.Check(ChipModel.FLAG_ESCALATOR))
				{
					if (this.buildDir_ == 0)
					{
						upperOffsetX = 0;
						upperOffsetY = 1;
					}
					else if (this.buildDir_ == 1)
					{
						upperOffsetX = -2;
						upperOffsetY = 0;
					}
					else if (this.buildDir_ == 2)
					{
						upperOffsetX = 0;
						upperOffsetY = -2;
					}
					else if (this.buildDir_ == 3)
					{
						upperOffsetX = 1;
						upperOffsetY = 0;
					}
				}
                map.Build(model.id_ + 1, sel.floor_ + 1, sel.xi_ + upperOffsetX, sel.yi_ + upperOffsetY, false, frame + 1, this.state_ == STATE_REPLACE, true);
                map.Build(model.id_, sel.floor_, sel.xi_, sel.yi_, false, frame, this.state_ == STATE_REPLACE, true);
			}
			else if (model.type_ == ChipModel.TYPE_ELEVATOR)
			{
				// If an elevator already occupies this cell on this floor or the floor above, its
				// parent coordinates are reused. The new section then lines up with the existing
				// shaft instead of starting a new one.
				int elevatorXi = sel.xi_;
				int elevatorYi = sel.yi_;
				MapChip chipHere = map.floor_[sel.floor_].mapchips_[elevatorYi][elevatorXi];
				if (chipHere.GetModelType() == ChipModel.TYPE_ELEVATOR)
				{
					elevatorXi = chipHere.GetParent().xi_;
					elevatorYi = chipHere.GetParent().yi_;
				}
				else
				{
					int floor = sel.floor_ + 1;
					MapChip chipAbove = map.floor_[floor].mapchips_[elevatorYi][elevatorXi];
					if (chipAbove.GetModelType() == ChipModel.TYPE_ELEVATOR)
					{
						elevatorXi = chipAbove.GetParent().xi_;
						elevatorYi = chipAbove.GetParent().yi_;
					}
				}
				// The elevator spans sel.floor_ and the floor above. Each floor is built only if
				// it is not already type 8, and the stair registration uses the building on the
				// lower floor.
				for (int elevatorFloor = sel.floor_; elevatorFloor < sel.floor_ + 2; elevatorFloor++)
				{
					MapChip mapChipAt = map.GetMapChipAt(elevatorFloor, elevatorXi, elevatorYi);
					if (mapChipAt.GetModelType() != ChipModel.TYPE_ELEVATOR)
					{
						map.Build(model.id_, elevatorFloor, elevatorXi, elevatorYi, false, frame, this.state_ == STATE_REPLACE, true);
					}
					if (elevatorFloor == sel.floor_)
					{
						map.RegisterStair(mapChipAt.building_);
					}
				}
                // An elevator is registered only when none already exists at (elevatorXi, elevatorYi), so
                // extending a shaft does not create a duplicate.
                if (ext.util.IntExtensions.IndexOf<Elevator>(map.elevators_, delegate(Elevator e)
				{
					return e.GetXi() == elevatorXi && e.GetYi() == elevatorYi;
				}) == -1)
				{
					map.RegisterElevator(sel.floor_, elevatorXi, elevatorYi);
				}
			}
			else
			{
                map.Build(model.id_, sel.floor_, sel.xi_, sel.yi_, skip, frame, this.state_ == STATE_REPLACE, true);
			}
			// The build effect is drawn at sel for 40 frames.
			this.buildEffectX_ = sel.xi_;
			this.buildEffectY_ = sel.yi_;
			this.buildEffectWait_ = 40;
			this.UpdateStaticRender();
		}

		/// <summary>
		/// Moves the selected facility to sel. The order matters: the old building object is kept
		/// before Destruct removes it, the model is rebuilt at sel with skip set, and the old state
		/// is then copied into the new sel.building_. If placement at sel fails, nothing changes
		/// and the mode stays active.
		/// </summary>
		private void Replace(MapChip sel)
		{
			if (sel == null || this.selectedMapChip_ == null)
			{
				return;
			}
			ChipModel model = this.selectedMapChip_.building_.model_;
			int[] buildArea = this.GetBuildArea(sel, model, false);
			if (!this.CheckBuild(sel, model, buildArea))
			{
				return;
			}
			Building building = this.selectedMapChip_.building_;
			this.Destruct(this.selectedMapChip_);
			this.Build(sel, model, true);
			building.Copy(sel.building_);
			this.selectedMapChip_.UpdateAroundBonusParam();
			this.selectedMapChip_ = null;
			this.ChangeState(STATE_MAIN);
		}

		/// <summary>
		/// Removes the facility that owns sel. Models flagged 16777216 cannot be removed. Stairs
		/// and elevators use their own removal paths. Returns true when something was removed.
		/// </summary>
		private bool Destruct(MapChip sel)
		{
			if (sel == null || !this.IsSelectable(sel))
			{
				return false;
			}
			MapChip parent = sel.GetParent();
			ChipModel model = parent.GetModel();
			if (model.Check(ChipModel.FLAG_DESTRUCT_NO))
			{
				return false;
			}
			Map map = parent.map_;
            this.buildEffectX_ = parent.xi_;
            this.buildEffectY_ = parent.yi_;
			this.buildEffectWait_ = 40;
			// In state 7 the removal is passed to the map with that isReplace set. In that state,
			// ordinary facilities also do not return to build stock.
			bool isReplace = this.state_ == STATE_REPLACE;
			if (model.type_ == ChipModel.TYPE_STAIR)
			{
				map.DestructStair(parent, isReplace);
			}
			else if (model.type_ == ChipModel.TYPE_ELEVATOR)
			{
				map.DestructElevator(parent, isReplace);
			}
			else
			{
				map.Destruct(parent, true, isReplace);
				if (!isReplace)
				{
					model.AddBuildStock(1);
					model.SubBuildNum(1);
				}
			}
			this.UpdateStaticRender();
			return true;
		}

		private SubForm MakeExpandPlatformDialog(Platform platform, MapChip chip)
		{
			// The platform and chip are stored on the dialog, so the handler for
			// DLGID_EXPAND_PLATFORM can act on them after the player confirms. The cost shown
			// comes from the map's GetExpandCost.
			SubForm subForm = SubForm.MakeDialog(1, 
				MyFormBase.LT("<0> <1>延长推广工作\n费用 <2>万",
				this.apdat_.MakeFloorStr(chip.map_, chip.floor_, "B", "F") + "\t" + "站点" + "\t" + MyFormBase.Comma(chip.map_.GetExpandCost())), 
				"決定", 0, "确认", null);
			subForm.dialogId_ = GameForm.DLGID_EXPAND_PLATFORM;
			subForm.platform_ = platform;
			subForm.mapchip_ = chip;
			return subForm;
		}

		private SubForm MakeExpandFloorAreaDialog(ExpandableArea floorArea, MapChip chip)
		{
			// Same as the platform dialog, except the target is an ExpandableArea and the dialog
			// id is DLGID_EXPAND_FLOOR_AREA.
			SubForm subForm = SubForm.MakeDialog(1, 
				MyFormBase.LT("<0> <1>延长推广工作\n费用 <2>万",
				this.apdat_.MakeFloorStr(chip.map_, chip.floor_, "B", "F") + "\t" + "候车厅" + "\t" + MyFormBase.Comma(chip.map_.GetExpandCost())), 
				"決定", 0, "确认", null);
			subForm.dialogId_ = GameForm.DLGID_EXPAND_FLOOR_AREA;
			subForm.expandableArea_ = floorArea;
			subForm.mapchip_ = chip;
			return subForm;
		}

		/// <summary>
		/// Shorthand for MoveCursor(true), which reads the direction keys.
		/// </summary>
		public bool MoveCursor()
		{
			return this.MoveCursor(true);
		}

        /// <summary>
        /// Moves the cursor or camera from direction keys, touch-drag edge scrolling, or leftover
        /// touch momentum. With key set to false, only touch input and momentum apply. Returns true
        /// when the cursor coordinates in save_.ints[1] and [2] changed.
        /// </summary>
        public bool MoveCursor(bool key)
        {
            int dx = 0;
            int dy = 0;
            int step;
            int diagonalStep;
            // Speed grows the longer a direction is held. At a press count of 3 or less, the
            // straight step is 3 and the diagonal step is 4. Up to 20 they are 6 and 8; beyond 20
            // they are 12 and 10.
            if (this.cursorPressCnt_ <= 3)
            {
                step = 3;
                diagonalStep = 4;
            }
            else if (this.cursorPressCnt_ <= 20)
            {
                step = 6;
                diagonalStep = 8;
            }
            else
            {
                step = 12;
                diagonalStep = 10;
            }
            bool up = key && this.canvas_.CheckKeyState(131072);
            bool down = key && this.canvas_.CheckKeyState(524288);
            bool left = key && this.canvas_.CheckKeyState(65536);
            bool right = key && this.canvas_.CheckKeyState(262144);
            bool edgeScroll = false;
            if (!up && !down && !left && !right)
            {
                // In the cursor-driven states 1, 2, 3, 5, 7 and 8, dragging a build within 24
                // pixels of a view edge acts like pressing that direction. The bottom edge is
                // measured from VIEW_H - 22. Only this touch-edge case sets edgeScroll.
                if (this.state_ == STATE_BUILD || this.state_ == STATE_BUILD_ROAD || this.state_ == STATE_DESTRUCT || this.state_ == STATE_EXPAND || this.state_ == STATE_REPLACE || this.state_ == STATE_CHIP_SELECT)
                {
                    if (this.view_.CheckFirstTouch(19))
                    {
                        if (!this.isBuildTrack_ && this.touchBuildDrag_)
                        {
                            int touchX = (int)this.view_.lastTouchX;
                            int touchY = (int)this.view_.lastTouchY;
                            int edgeW = VIEW_W;
                            int edgeH = VIEW_H - 22;
                            if (touchY < VIEW_Y + 24)
                            {
                                up = true;
                            }
                            if (touchX > VIEW_X + edgeW - 24)
                            {
                                right = true;
                            }
                            if (touchY > VIEW_Y + edgeH - 24)
                            {
                                down = true;
                            }
                            if (touchX < VIEW_X + 24)
                            {
                                left = true;
                            }
                            edgeScroll = (up || right || down || left);
                        }
                    }
                }
            }
            // A diagonal moves the full diagonal step along x and half of it along y. For example,
            // holding right and up past 20 presses gives dx = 10 and dy = -5.
            if (right && up)
            {
                dx = diagonalStep / 1;
                dy = -diagonalStep / 2;
            }
            else if (right && down)
            {
                dx = diagonalStep / 1;
                dy = diagonalStep / 2;
            }
            else if (left && up)
            {
                dx = -diagonalStep / 1;
                dy = -diagonalStep / 2;
            }
            else if (left && down)
            {
                dx = -diagonalStep / 1;
                dy = diagonalStep / 2;
            }
            else if (up)
            {
                dy = -step;
            }
            else if (down)
            {
                dy = step;
            }
            else if (right)
            {
                dx = step;
            }
            else if (left)
            {
                dx = -step;
            }
            int oldCursorX = this.apdat_.save_.ints[1];
            int oldCursorY = this.apdat_.save_.ints[2];
            // With no direction input, the press count resets and touch momentum is applied
            // instead. Each frame the speed is added to the fractional accumulator, and then the
            // speed is divided by 1.75 and snapped to zero below 0.5. For example, a speed of 7 in
            // x moves 7, 4, 2, then 1 and 0 as whole units, and the remainder carries in
            // touchCameraDecimal_.
            if (dx == 0 && dy == 0)
            {
                this.cursorPressCnt_ = 0;
                if (this.touchCameraSpeed_.GetX() != 0f || this.touchCameraSpeed_.GetZ() != 0f)
                {
                    this.touchCameraDecimal_.Add(this.touchCameraSpeed_);
                    this.touchCameraSpeed_.Set(this.touchCameraSpeed_.GetX() / 1.75f, this.touchCameraSpeed_.GetY() / 1.75f, this.touchCameraSpeed_.GetZ() / 1.75f);
                    if (Math.Abs(this.touchCameraSpeed_.GetX()) < 0.5f)
                    {
                        this.touchCameraSpeed_.SetX(0f);
                    }
                    if (Math.Abs(this.touchCameraSpeed_.GetZ()) < 0.5f)
                    {
                        this.touchCameraSpeed_.SetZ(0f);
                    }
                    dx = (int)this.touchCameraDecimal_.GetX();
                    dy = (int)this.touchCameraDecimal_.GetZ();
                    this.touchCameraDecimal_.Add(-dx, 0f, -dy);
                    // In the cursor states momentum moves the cursor; in other states it pans the
                    // camera.
                    if (this.state_ == STATE_BUILD || this.state_ == STATE_BUILD_ROAD || this.state_ == STATE_DESTRUCT || this.state_ == STATE_EXPAND || this.state_ == STATE_REPLACE || this.state_ == STATE_CHIP_SELECT)
                    {
                        this.SetCursor(this.apdat_.save_.ints[1] + dx, this.apdat_.save_.ints[2] + dy);
                    }
                    else
                    {
                        this.SetCameraPosition(this.camX_ + dx, this.camY_ + dy);
                    }
                    // When the momentum has fully stopped, the cursor is shown for 40 frames.
                    // While a pan is still coasting in states 0 and 4, the cursor stays hidden.
                    if (this.touchCameraSpeed_.GetX() == 0f && this.touchCameraSpeed_.GetZ() == 0f)
                    {
                        this.cursorHideWait_ = CURSOR_HIDE_WAIT;
                    }
                    else if (this.state_ == STATE_MAIN || this.state_ == STATE_CATCH)
                    {
                        this.cursorHideWait_ = 0;
                    }
                    this.UpdateStaticRender();
                    return true;
                }
            }
            else
            {
                this.cursorPressCnt_++;
                if (edgeScroll)
                {
                    // Edge scrolling moves the cursor and camera together. The cursor is clamped
                    // inside the map view with a 6-unit margin at the far edges. The camera is
                    // clamped so the game area stays inside the view.
                    Map map = this.apdat_.maps_[0];
                    int viewRight = map.viewX_ + map.viewW_;
                    int viewBottom = map.viewY_ + map.viewH_;
                    this.apdat_.save_.ints[1] = AppData.Clamp(this.apdat_.save_.ints[1] + dx, map.viewX_, viewRight - 6);
                    this.apdat_.save_.ints[2] = AppData.Clamp(this.apdat_.save_.ints[2] + dy, map.viewY_, viewBottom - 6);
                    this.camX_ = AppData.Clamp(this.camX_ + dx, map.viewX_, viewRight - this.GetGameWidth());
                    this.camY_ = AppData.ClampMin(this.camY_ + dy, map.viewY_);
                    this.camY_ = AppData.ClampMax(this.camY_, viewBottom - this.GetGameHeight());
                }
                else
                {
                    // After touch input, the cursor is first snapped to the camera centre, so key
                    // movement starts from what is on screen.
                    if (this.touchCursorRevision_)
                    {
                        this.apdat_.save_.ints[1] = this.camX_ + this.GetGameWidth() / 2;
                        this.apdat_.save_.ints[2] = this.camY_ + this.GetGameHeight() / 2;
                        this.touchCursorRevision_ = false;
                    }
                    this.SetCursor(this.apdat_.save_.ints[1] + dx, this.apdat_.save_.ints[2] + dy);
                }
                this.touchCameraSpeed_.Set(0f, 0f, 0f);
                this.UpdateStaticRender();
            }
            // Compares against the cursor coordinates saved at entry. Movement keeps the cursor
            // visible for 40 frames; otherwise the hide counter counts down to zero.
            bool moved = oldCursorX != this.apdat_.save_.ints[1] || oldCursorY != this.apdat_.save_.ints[2];
            if (moved)
            {
                this.cursorHideWait_ = CURSOR_HIDE_WAIT;
            }
            else
            {
                this.cursorHideWait_ = AppData.ClampMin(this.cursorHideWait_ - 1, 0);
            }
            return moved;
        }

		/// <summary>
		/// Advances the seconds-of-day counter save_.ints[13] by add and runs every rollover,
		/// hourly and minute trigger this step crosses. Each pass of the loop below subtracts 86400
		/// once. It resets daily records and increments the month counter save_.ints[10], so a
		/// large add can roll several times.
		/// </summary>
		public void ProgressTime(int add, int frameCount)
		{
			this.errLine_ = 1000;
			// The starting time and month are captured before the update. They are used to
			// detect which boundaries this call crosses.
			int startSec = this.apdat_.save_.ints[13];
			int startMonth = this.apdat_.save_.ints[10];
			this.errLine_ = 1010;
			this.apdat_.save_.ints[13] += add;
			BalanceRecordManager balance = BalanceRecordManager.GetInstance();
			while (this.apdat_.save_.ints[13] >= 86400)
			{
				this.apdat_.save_.ints[13] -= 86400;
				balance.ResetIncome(BalanceRecordPeriod.Daily);
				balance.ResetExpense(BalanceRecordPeriod.Daily);
				TrainManager.GetInstance().ResetFrame();
				ResearchManager.GetInstance().PaySalary();
				if (startMonth == 0)
				{
					balance.ResetProfits();
				}
				balance.RecordProfit(startMonth);
				// The month figures for the report are read before the monthly records are reset a
				// few lines later. save_.ints[20] is added into ints[21] and ints[26] into
				// ints[27], and both sources are cleared.
				this.monthlyReports_[MONTHLY_REPORT_INCOME] = (int)balance.ComputeIncomeSubtotal(BalanceRecordPeriod.Monthly);
				this.monthlyReports_[MONTHLY_REPORT_EXPENSE] = (int)balance.GetExpense(BalanceRecordPeriod.Monthly, BalanceRecordType.Staff);
				this.monthlyReports_[MONTHLY_REPORT_MOVE_NUM] = this.apdat_.save_.ints[20];
				this.apdat_.save_.ints[27] += this.apdat_.save_.ints[26];
				this.apdat_.save_.ints[21] += this.apdat_.save_.ints[20];
				this.apdat_.save_.ints[20] = 0;
				this.apdat_.save_.ints[26] = 0;
				this.apdat_.save_.ints[10]++;
				balance.ResetIncome(BalanceRecordPeriod.Monthly);
				balance.ResetExpense(BalanceRecordPeriod.Monthly);
				this.apdat_.AddTargetCustomersMonth(1);
				foreach (RouteData route in this.apdat_.routeData_)
				{
					if (this.apdat_.map_.GetPlatformByRoute(route.id_) != null)
					{
						route.AddPeriodMonth(1);
					}
				}
				// Every map's sys-game ints[7] is rerolled between 75 and 110 on each rollover.
				foreach (MapData mapData in this.apdat_.mapList_)
				{
					this.apdat_.GetSysGame(mapData.id_).ints[7] = Lib.Random(75, 110);
				}
				// Profits from other maps are added to money here. They also count toward the
				// day's mission when a type 2 mission is in progress.
				int otherMapProfits = this.apdat_.TotalOtherMapLastProfits(40);
				this.apdat_.AddMoney(otherMapProfits, false);
				MissionManager mission = MissionManager.GetInstance();
				if (mission.IsChallenging() && mission.GetTodayMission().type_ == 2)
				{
					mission.AddValue(otherMapProfits);
				}
				// Checked after the month has incremented, so the season counter save_.ints[9]
				// advances when the new month is 2, 5, 8 or 11. It wraps from 3 back to 0.
				if ((this.apdat_.save_.ints[10] + 1) % 3 == 0)
				{
					this.apdat_.save_.ints[9]++;
					if (this.apdat_.save_.ints[9] >= 4)
					{
						this.apdat_.save_.ints[9] = 0;
					}
					this.apdat_.ChangeSeasonChip(this.apdat_.save_.ints[9]);
				}
				// When the month reaches 12, the yearly report is pushed using the totals before
				// they are reset. A year-specific event fires, chosen by GetYear before AddYear,
				// and the map select form is pushed. Yearly totals, counters and per-character
				// yearly counts are then cleared, and the month returns to 0.
				if (this.apdat_.save_.ints[10] >= 12)
				{
					base.Push(SubForm.CreateYearlyReport(new int[]
					{
						(int)balance.ComputeIncomeSubtotal(BalanceRecordPeriod.Yearly),
						(int)balance.ComputeExpenseSubtotal(BalanceRecordPeriod.Yearly),
						(int)balance.ComputeTotal(BalanceRecordPeriod.Yearly),
						this.apdat_.save_.ints[27],
						this.apdat_.save_.ints[21],
						this.apdat_.save_.ints[28],
						this.apdat_.TotalProperty()
					}));
					if (this.apdat_.GetYear() < 1)
					{
						this.apdat_.ExecEvent(74, null, string.Empty, -1);
					}
					else
					{
						this.apdat_.ExecEvent(92, null, string.Empty, -1);
					}
					base.Push(SubForm.CreateMapSelect(true, false));
					// The current map keeps its yearly total in sys-game ints[6] before the yearly
					// records are cleared.
					this.apdat_.GetSysGame(this.apdat_.map_.GetMapData().id_).ints[6] = (int)balance.ComputeTotal(BalanceRecordPeriod.Yearly);
					balance.ResetIncome(BalanceRecordPeriod.Yearly);
					balance.ResetExpense(BalanceRecordPeriod.Yearly);
					this.apdat_.save_.ints[27] = 0;
					this.apdat_.save_.ints[21] = 0;
					this.apdat_.save_.ints[28] = 0;
					foreach (Character character in this.apdat_.characters_)
					{
						character.getDownNumYearly_ = 0;
						character.enterNumYearly_ = 0;
					}
					this.apdat_.AddYear(1);
					this.apdat_.save_.ints[10] = 0;
				}
			}
			// The monthly report starts once per call, for the month that was current on entry,
			// even if several rollovers happened.
			if (this.apdat_.save_.ints[10] != startMonth)
			{
				this.StartMonthlyReport(startMonth);
			}
			int nowSec = this.apdat_.save_.ints[13];
			// Hour triggers fire only when the hour index goes up. A step that wraps past midnight
			// lowers it, so nothing fires. A step spanning several hours fires only for the final
			// hour; for example, moving from 10790 to 14500 seconds checks hour 4 only, skipping
			// the hour 3 restock.
			int hour = nowSec / 3600;
			int startHour = startSec / 3600;
			if (hour > startHour)
			{
				if (hour == 23)
				{
					this.apdat_.CollectRent();
				}
				else if (hour == 15 || hour == 22)
				{
					this.apdat_.CollectReward(1, false);
				}
				else if (hour == 5)
				{
					this.apdat_.CollectReward(2, false);
				}
				else if (hour == 3)
				{
					foreach (Building facility in this.apdat_.map_.facilities_)
					{
						facility.FillStock();
					}
					PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "设施库存进行补充", false, string.Empty, new object[0]);
				}
				if (hour == 7)
				{
					this.apdat_.UpdateCharacterDebut();
				}
				if (hour == 12 && (this.apdat_.GetMonth() + 1) % 3 == 0)
				{
					this.apdat_.ExecEvent(101, null, string.Empty, -1);
					base.Push(new SubForm(58));
				}
				// Hour 15 runs both the reward collection above and this research refresh when
				// menu 7 is open. The popup shows how many research items the refresh returned.
				if (hour == 15 && this.apdat_.IsMenuOpen(7))
				{
					int newResearchNum = ResearchManager.GetInstance().UpdateResearchList(true);
					if (newResearchNum > 0)
					{
						PopupSystem.GetInstance().CreatePopup(Popup.Type.NewFindResearch, 0, string.Empty, false, string.Empty, new object[]
						{
							newResearchNum
						});
					}
				}
				if (hour == 1)
				{
					this.autoSave_ = true;
				}
				this.UpdateStaticRender();
			}
			// At 23:55, when the minute value increases into 55 within hour 23, reward type 4 is
			// collected.
			int minute = nowSec / 60 % 60;
			int startMinute = startSec / 60 % 60;
			if (minute > startMinute && hour == 23 && minute == 55)
			{
				this.apdat_.CollectReward(4, false);
			}
			// Research progress and building item timers advance by the full add every call,
			// regardless of rollovers.
			ResearchManager.GetInstance().ProgressAllResearches(add);
			this.apdat_.map_.SubBuildingsItemTime(add);
			this.UpdateTimeZoneColor();
		}

        /// <summary>
        /// Sets every entry of timeZoneColors_ from four RGB keyframes per entry in
        /// TIME_ZONE_COLORS, plus the night light alpha. Each fade starts at a fixed second of the
        /// day and is passed a span of 3600: zone 0 at 21600 from keyframe 3 to 0, zone 1 at 25200
        /// from 0 to 1, zone 3 at 57600 from 1 to 2, and zone 4 at 68400 from 2 to 3.
        /// </summary>
        private void UpdateTimeZoneColor()
        {
            this.lightAlpha_ = 255;
            int timeZone = this.apdat_.GetTimeZone();
            for (int i = 0; i < this.timeZoneColors_.Length; i++)
            {
                int[][] keyframes = this.TIME_ZONE_COLORS[i];
                if (timeZone == 0)
                {
                    int fadeSec = this.apdat_.save_.ints[13];
                    fadeSec -= 21600;
                    int r = Graph.Easing(keyframes[3][0], keyframes[0][0], 3600, fadeSec, 0);
                    int g = Graph.Easing(keyframes[3][1], keyframes[0][1], 3600, fadeSec, 0);
                    int b = Graph.Easing(keyframes[3][2], keyframes[0][2], 3600, fadeSec, 0);
                    this.timeZoneColors_[i] = MyFormBase.Color(r, g, b, 255);
                    // The light fades out during zone 0 and back in during zone 4. It is 0 in
                    // zones 1 to 3 and stays at 255 in zone 5, where only the night keyframe is
                    // applied.
                    this.lightAlpha_ = Graph.Easing(255, 0, 3600, fadeSec, 0);
                }
                else if (timeZone == 1)
                {
                    int fadeSec = this.apdat_.save_.ints[13];
                    fadeSec -= 25200;
                    int r = Graph.Easing(keyframes[0][0], keyframes[1][0], 3600, fadeSec, 0);
                    int g = Graph.Easing(keyframes[0][1], keyframes[1][1], 3600, fadeSec, 0);
                    int b = Graph.Easing(keyframes[0][2], keyframes[1][2], 3600, fadeSec, 0);
                    this.timeZoneColors_[i] = MyFormBase.Color(r, g, b, 255);
                    this.lightAlpha_ = 0;
                }
                else if (timeZone == 2)
                {
                    this.timeZoneColors_[i] = MyFormBase.Color(keyframes[1][0], keyframes[1][1], keyframes[1][2], 255);
                    this.lightAlpha_ = 0;
                }
                else if (timeZone == 3)
                {
                    int fadeSec = this.apdat_.save_.ints[13];
                    fadeSec -= 57600;
                    int r = Graph.Easing(keyframes[1][0], keyframes[2][0], 3600, fadeSec, 0);
                    int g = Graph.Easing(keyframes[1][1], keyframes[2][1], 3600, fadeSec, 0);
                    int b = Graph.Easing(keyframes[1][2], keyframes[2][2], 3600, fadeSec, 0);
                    this.timeZoneColors_[i] = MyFormBase.Color(r, g, b, 255);
                    this.lightAlpha_ = 0;
                }
                else if (timeZone == 4)
                {
                    int fadeSec = this.apdat_.save_.ints[13];
                    fadeSec -= 68400;
                    int r = Graph.Easing(keyframes[2][0], keyframes[3][0], 3600, fadeSec, 0);
                    int g = Graph.Easing(keyframes[2][1], keyframes[3][1], 3600, fadeSec, 0);
                    int b = Graph.Easing(keyframes[2][2], keyframes[3][2], 3600, fadeSec, 0);
                    this.timeZoneColors_[i] = MyFormBase.Color(r, g, b, 255);
                    this.lightAlpha_ = Graph.Easing(0, 255, 3600, fadeSec, 0);
                }
                else if (timeZone == 5)
                {
                    this.timeZoneColors_[i] = MyFormBase.Color(keyframes[3][0], keyframes[3][1], keyframes[3][2], 255);
                }
            }
        }

        /// <summary>
        /// True only during the one-hour window in which UpdateTimeZoneColor is fading: from hour 6
        /// in zone 0, before hour 8 in zone 1, before 17 in zone 3 and before 20 in zone 4. Always
        /// false when save_.ints[3] is 1.
        /// </summary>
        public bool IsBackColorChangeTimeZone()
        {
            if (this.apdat_.save_.ints[3] == 1)
            {
                return false;
            }
            int timeZone = this.apdat_.GetTimeZone();
            if (timeZone == 0)
            {
                return this.apdat_.GetHour() > 5;
            }
            if (timeZone == 1)
            {
                return this.apdat_.GetHour() < 8;
            }
            if (timeZone == 2)
            {
                return false;
            }
            if (timeZone == 3)
            {
                return this.apdat_.GetHour() < 17;
            }
            if (timeZone != 4)
            {
                if (timeZone == 5)
                {
                    return false;
                }
                return false;
            }
            else
            {
                return this.apdat_.GetHour() < 20;
            }
        }

		/// <summary>
		/// Fever takes priority over the season. Seasons 0 and 1 play track 3, and all other
		/// seasons play track 2.
		/// </summary>
		public void PlayBgm()
		{
			if (this.apdat_.game_.IsFever())
			{
				this.apdat_.PlayBgm(1);
			}
			else if (this.apdat_.GetSeason() == 0 || this.apdat_.GetSeason() == 1)
			{
				this.apdat_.PlayBgm(3);
			}
			else
			{
				this.apdat_.PlayBgm(2);
			}
		}
	}
}
