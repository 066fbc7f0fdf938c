/*
 * Handles the play screen's touch input, camera, zoom and floor visibility, and draws the
 * per-building overlays. OnTouchEvent routes the touch area to OnTouchCamera and other components
 * to popups, dialogs and menus. OnTouchCamera turns drags into camera or cursor moves, taps into
 * selection, catch, removal or expansion actions, and pinches into SetScale. The cursor lives in
 * apdat_.save_.ints[1] and [2], which GetCursorChip, GetHuman and SetCameraPosition share, and
 * visibleFloor_ decides which floors GetChip can pick from. ChangeState is the entry point for
 * mode changes, so BuildMode must set buildNo_ before calling it because the soft labels for state
 * 1 read that field.
 */
namespace form
{
	using System;
	using java.lang;
	using java.util;

	using ext.util;
	using kairo.common.cfg;
	using kairo.unity.form;
	using kairo.unity.graphics;
	using kairo.unity.m3d4.util3d;
	using kairo.unity.math;
	using kairo.unity.surface;
	using kairo.unity.ui;
	using kairo.unity.util;

	using UnityInput = UnityEngine.Input;

	public partial class GameForm : MyFormBase
	{
		//==============================================================
		// 関数 (Instance Function)
		//--------------------------------------------------------------
		//
		// 概要：sobFileに描かれている吹き出しを表示する処理
		//
		private void DrawItemLabel(game.MapChip chip, int x, int y)
		{
			game.Building building = chip.building_;
			if (building == null)
			{
				return;
			}
			data.ItemData item = building.GetAttachedItem();
			if (item == null)
			{
				return;
			}
			data.ChipModel model = building.model_;
			// Places the label up and to the right of the cell, 13 pixels higher per extra unit of
			// building height (sizeHeight_ 3 lifts it 26), and bobs it by 0 or 1 pixel, switching
			// every 10 frames of loopCounter_.
			int offX = x + 30;
			int offY = y - 20 - 13 * (model.sizeHeight_ - 1) + loopCounter_ / 10 % 2;
			int labelType;

			// Only item types 3, 5 and 4 have a label frame (0, 1 and 2); any other attached item
			// draws nothing.
			if (item.type_ == 3)
			{
				labelType = 0;
			}
			else if (item.type_ == 5)
			{
				labelType = 1;
			}
			else if (item.type_ == 4)
			{
				labelType = 2;
			}
			else
			{
				return;
			}
			// The label blinks as the remaining time shrinks: at or below 10 minutes it is hidden
			// on every even frame; at or below 30 minutes it is hidden in alternating 5-frame
			// blocks (loopCounter_ 0 to 4 hidden, 5 to 9 shown); above that it is always drawn.
			int time = building.GetAttachedItemTime();
			if (time <= Lib.ConvertMinuteToTime(10))
			{
				if (loopCounter_ % 2 == 0)
				{
					return;
				}
			}
			else if (time <= Lib.ConvertMinuteToTime(30))
			{
				if (loopCounter_ / 5 % 2 == 0)
				{
					return;
				}
			}
			// Depth chip.depth_ + 993 sorts the label just below the reward gauge layers, which
			// use depth_ + 994 to + 997.
			apdat_.InsertZSortObject(0, 9, chip.depth_ + 993, 49, labelType, offX, offY);
		}
		//
		// 概要：sobFileに描かれているゲージと数字
		//
		private void DrawRewardGauge(game.MapChip chip, int x, int y)
		{
			// Needs a chip whose building_ is set, since building_ is used without a null check.
			// Layers are stacked by depth: the gauge at +994, the reward icon at +996 and the
			// numbers at +997, all sorted relative to the chip's own depth.
			data.ChipModel model = chip.GetModel();
			int offX = x + 7 + 3;
			int offY = y - 45 - 13 * (model.sizeHeight_ - 1);

			// Models flagged 131072 lift the gauge another 13 pixels, the same step used per unit
			// of building height.
			if (model.Check(131072))
			{
				offY -= 13;
			}
			game.Building building = chip.building_;
			int type = building.GetRewardType();
		
			apdat_.InsertZSortGauge(0, 9, chip.depth_ + 994, 35, offX, offY, building.GetRewardGaugeRate(), true);
			apdat_.InsertZSortObject(0, 9, chip.depth_ + 996, 36, type, offX + 3, offY + 1);
			// For reward type 4, once save_.ints[18] has reached GetNextPopulation, a fixed image
			// replaces the reward count.
			if (type == 4 && apdat_.save_.ints[18] >= apdat_.GetNextPopulation())
			{
				apdat_.InsertZSortObject(0, 9, chip.depth_ + 997, 65, 0, offX + 18, offY + 1);
			}
			else
			{
				// Reward type 3 always shows 0 instead of the building's count.
				int n = (type == 3) ? 0 : building.GetRewardNum();
				apdat_.InsertZSortNum(0, 3, chip.depth_ + 997, 26, offX + 44, offY + 4, string.Empty + n, 4);
			}
			// A second "+value" line, 10 pixels below the count, appears only when the reward
			// value is positive.
			if (building.GetRewardValue() > 0)
			{
				apdat_.InsertZSortNum(0, 3, chip.depth_ + 997, 99, offX + 44, offY + 14, "+" + building.GetRewardValue(), 4);
			}
		}
		//==============================================================
		// 関数 (Instance Function)
		//--------------------------------------------------------------
		private bool CheckPlatformFence(game.MapChip neighborChip)
		{
			// Returns true when there is no neighbour chip, and false when the neighbour's model
			// type is 2 (queried with false) or its default model type is 6 or 15.
			if (neighborChip == null)
			{
				return true;
			}
			if (neighborChip.GetModelType(false) == data.ChipModel.TYPE_PLATFORM)
			{
				return false;
			}
			int modelType = neighborChip.GetModelType();
			if (modelType == data.ChipModel.TYPE_STAIR || modelType == data.ChipModel.TYPE_HELP_STAIR)
			{
				return false;
			}
			return true;
		}
		//
		//
		//
		public override bool Resume()
		{
			base.Resume();
			return true;
		}
		//
		//
		//
		public override bool Finish()
		{
			// Clearing the update and draw method lists after the base finish stops any registered
			// callbacks from running on the finished form.
			base.Finish();

			DisposeOffscreen();
			updateMethods_.RemoveAllElements();
			drawMethods_.RemoveAllElements();
			return true;
		}
		//
		// ピンチ操作さいの中間地点をリリースする
		//
		private void DisposeOffscreen()
		{
			// Each reference is nulled after disposal, so calling this again is a no-op.
			if (apdat_.graOffScreen_ != null)
			{
				apdat_.graOffScreen_.Dispose(false);
				apdat_.graOffScreen_ = null;
			}
			if (apdat_.imgOffScreen_ != null)
			{
				apdat_.imgOffScreen_.Dispose();
				apdat_.imgOffScreen_ = null;
			}
			if (offscreen_ != null)
			{
				offscreen_.Dispose();
				offscreen_ = null;
			}
		}
		//
		// 状態遷移
		//
		public void ChangeState(int state)
		{
			// Cleanup depends on the state being left. Leaving 6 clears the expansion preview that
			// the direction buttons wrote onto the platform area's floor. Leaving 8 drops item_.
			// Leaving 5, 6 or 8 removes the infinity popups.
			if (state_ == STATE_PLATFORM)
			{
				apdat_.map_.ClearOverwrite(platformArea_.floor_);
				game.PopupSystem.GetInstance().RemoveAllInfinityPopups();
			}
			else if (state_ == STATE_CHIP_SELECT)
			{
				item_ = null;
				game.PopupSystem.GetInstance().RemoveAllInfinityPopups();
			}
			else if (state_ == STATE_EXPAND)
			{
				game.PopupSystem.GetInstance().RemoveAllInfinityPopups();
			}
			SetStateSoftLabel(state);
			// The new state starts with frame 0, no open dialog and build tracking off, and the
			// static layer is redrawn so the new mode shows at once.
			frame_ = 0;
			dialog_ = null;
			state_ = state;
			isBuildTrack_ = false;
			UpdateStaticRender();
		}

		public void SetStateSoftLabel(int state)
		{
			// softLabels_ is indexed by state; a null entry leaves the current labels untouched.
			// labels[0] is the right label and labels[1] the left.
			int[] labels = softLabels_[state];
			if (labels != null)
			{
				int right = labels[0];
				int left = labels[1];
				// In build mode, models flagged 8192 force the right label to index 0; this reads
				// buildNo_, so it must already hold the new model.
				if (state == STATE_BUILD)
				{
					data.ChipModel model = apdat_.chipModels_[buildNo_];
					if (model.Check(data.ChipModel.FLAG_ROTATE_NO))
					{
						right = 0;
					}
				}
				base.SetSoftLabel(main.AppData.softLabels_[right], main.AppData.softLabels_[left], null, null);
			}
		}
		//
		//
		//
		public void ResetOffscreen()
		{
		}

		public void InitOffscreen()
		{
		}

		public void StartCatch(game.Human human)
		{
			// Remembers the cursor at the moment the catch begins and switches to state 4.
			// trackingFocus_ is set last, after ChangeState has run.
			focus_ = human;
			catchHuman_ = human;
			catchMapChip_ = null;
			catchFrame_ = 0;
			catchStartCursorX_ = apdat_.save_.ints[1];
			catchStartCursorY_ = apdat_.save_.ints[2];
			ChangeState(STATE_CATCH);
			trackingFocus_ = true;
		}

		public void StartCatchChip(game.MapChip chip)
		{
			// Unlike StartCatch, this keeps the current state and turns build tracking on; a null
			// chip does nothing.
			if (chip == null)
			{
				return;
			}
			focus_ = null;
			catchHuman_ = null;
			catchMapChip_ = chip;
			catchFrame_ = 0;
			catchStartCursorX_ = apdat_.save_.ints[1];
			catchStartCursorY_ = apdat_.save_.ints[2];
			trackingFocus_ = false;
			isBuildTrack_ = true;
		}
		//
		// タッチ中の座標にあるvisibleFloor_の一番上にあるchipを返す
		//
		private game.MapChip GetCursorChip(bool ignoreViewFlag = false)
		{
			// The cursor point is shifted down 12 before the lookup.
			return GetChip(apdat_.save_.ints[1], apdat_.save_.ints[2] + 12, ignoreViewFlag);
		}
		//
		// 指定位置のマップチップを返す
		// 
		private game.MapChip GetChip(int x, int y, bool ignoreViewFlag = false)
		{
			// Floors are scanned from the highest index down, so a chip on an upper floor wins
			// over one under it. Each floor's point is offset by its floor height before
			// converting to a cell. Returns null when no visible floor has a selectable chip
			// there.
			game.Map map = apdat_.maps_[0];
			for (int i = map.floor_.Length - 1; i >= 0; --i)
			{
				if (!visibleFloor_[i])
				{
					continue;
				}
				int tx = x;
				int ty = y + game.Map.GetFloorHeight(i);
				int[] cellPoint = map.GetCellLocation(tx, ty);
				if (!map.CheckDataRange(i, cellPoint[0], cellPoint[1]))
				{
					continue;
				}
				game.MapChip chip = map.floor_[i].mapchips_[cellPoint[1]][cellPoint[0]];
				if (chip == null)
				{
					continue;
				}
				if (chip.IsEmptyChip())
				{
					continue;
				}
				// Chips flagged 16384 can be picked only in states 1 and 7, while model type 1 and
				// model id 58 are never picked in those states.
				if (chip.Check(data.ChipModel.FLAG_ATRIUM) && state_ != STATE_BUILD && state_ != STATE_REPLACE)
				{
					continue;
				}
				if ((chip.GetModelType() == data.ChipModel.TYPE_RAIL || chip.GetModelId() == 58) && (state_ == STATE_BUILD || state_ == STATE_REPLACE))
				{
					continue;
				}
				// Above the ground floor index, hide and expandable status chips are skipped,
				// except in state 5 when CheckView(1) passes; with ignoreViewFlag they are always
				// skipped (below).
				if (!ignoreViewFlag && i > map.GetGroundFloorIndex())
				{
					if (chip.GetModelId(false) == apdat_.hideChip_ || chip.GetModelId(false) == apdat_.expandableChip_)
					{
						if (state_ == STATE_EXPAND)
						{
							if (!chip.CheckView(1))
							{
								continue;
							}
						}
						else
						{
							continue;
						}
					}
				}
				// 地下1階、地下2階のような状態表示chipは選択不可
				if (ignoreViewFlag && i > map.GetGroundFloorIndex())
				{
					if (chip.GetModelId(false) == apdat_.hideChip_ || chip.GetModelId(false) == apdat_.expandableChip_)
					{
						continue;
					}
				}
				return chip;
			}
			return null;
		}
		//
		// 出現地点から人をランダムに出現させる
		//
		public void AppearPassenger()
		{
			// Spawns only from hour 6 up to but not including hour 21. If the random spawn chip or
			// the new human is null, nothing more happens.
			if (apdat_.GetHour() < 6 || apdat_.GetHour() >= 21)
			{
				return;
			}
			game.Map map = apdat_.map_;
			game.MapChip chip = ext.util.IntExtensions.Random(map.humanAppearChips_);
			if (chip == null)
			{
				return;
			}
			game.Human human = apdat_.CreateHuman(map);
			if (human == null)
			{
				return;
			}
			int[] center = chip.GetCenter();
			// The start direction follows the spawn cell's edge: column 0 gives 1, the last column
			// of its floor gives 3, row 0 gives 2, and any other cell gives 0.
			int dir;
			if (chip.xi_ == 0)
			{
				dir = 1;
			}
			else if (chip.xi_ == map.GetWidthNum(chip.floor_) - 1)
			{
				dir = 3;
			}
			else if (chip.yi_ == 0)
			{
				dir = 2;
			}
			else
			{
				dir = 0;
			}
			human.floor_ = chip.floor_;
			human.flag_ = BitUtil.On(human.flag_, 16);
			human.SetPosition(center[0], center[1], dir);

			// The human targets a random ticket machine in the same land as the spawn chip.
			Vector<game.Building> ticketMachinesInLand = ext.util.IntExtensions.Where(map.ticketMachines_, (game.Building b) =>
			{
				return b.mapchip_.landId_ == chip.landId_;
			} );
			game.Building building = ext.util.IntExtensions.Random(ticketMachinesInLand);
			// With no ticket machine in that land, the human walks to another spawn point in the
			// same land but a different column and is then removed, and bit 256 is set. If there
			// is no such point, it is removed at once.
			if (building == null)
			{
				Vector<game.MapChip> otherSpawnChipsInLand = ext.util.IntExtensions.Where(map.humanAppearChips_, (game.MapChip c) =>
				{
					//同じエリアの出現場所/同じX座標は対象外だったらtrue
					return c.landId_ == chip.landId_ && !(c.xi_ == chip.xi_);
				} );
				game.MapChip mapChip = ext.util.IntExtensions.Random(otherSpawnChipsInLand);
				if (mapChip == null)
				{
					human.AddCommandRemove();
					return;
				}
				//条件に合致する出現場所へ移動する
				human.AddCommandMoveRoute(map.GetCellCenter(mapChip.xi_, mapChip.yi_));
				human.AddCommandRemove();
				human.BitOn(game.Human.BIT_PASS_THROUGH);
				return;
			}
			// The human already exists, so every failure from here queues AddCommandRemove rather
			// than leaving it idle.
			game.MapChip targetChip = building.mapchip_;
			if (targetChip == null)
			{
				human.AddCommandRemove();
				return;
			}
			human.SetTarget(map, targetChip.floor_, targetChip.xi_, targetChip.yi_, 0);
			Vector<game.Platform> connectedPlatforms = map.GetConnectedPlatforms(chip);
			// The platform is chosen at random among the platforms connected to the spawn chip
			// whose Route is not -1.
			game.Platform platform = ext.util.IntExtensions.Random(ext.util.IntExtensions.Where(connectedPlatforms, (game.Platform p) =>
			{
				return p.Route != -1;
			} ));
			if (platform == null)
			{
				human.AddCommandRemove();
				return;
			}
			human.platformNo_ = platform.platformNo_;
		}
		//==============================================================
		// 関数 (Touch)
		//--------------------------------------------------------------
		public override int GetTouchValue(int type, int index)
		{
			// 下位ビットマスク
			type &= unchecked((int)0xFFFF0000);
			// The switch sees only the high 16 bits, so any payload in the low half does not
			// change the match; the masked type is also what reaches the base class.
			switch (type)
			{
				case 0x180000:
					return hideMiniMenu_ ? 1 : 0;
				case 0x190000:
					return miniMenuSelect_;
				case 0x1a0000:
					return platformDir_;
				default:
					return base.GetTouchValue(type, index);
			}
		}

		public override void SetTouchValue(int type, int value)
		{
			// 下位ビットマスク
			type &= unchecked((int)0xFFFF0000);
			switch (type)
			{
				case 0x180000:
					// A value of 0 hides the mini menu and any other value shows it; either way
					// miniMenuFrame_ restarts at 0.
					hideMiniMenu_ = (value == 0) ? true : false;
					miniMenuFrame_ = 0;
					break;
				case 0x190000:
					miniMenuSelect_ = value;
					break;
				case 0x1a0000:
					platformDir_ = value;
					break;
				// 0x1c0000 is accepted and ignored here; taps on it are handled in OnTouchEvent.
				case 0x1c0000:
					break;
				default:
					base.SetTouchValue(type, value);
					break;
			}
		}

		public override bool OnTouchEvent(TouchEvent e)
		{
			// Returns false on the paths that fully handle the event and true otherwise. Component
			// values carry an action in their high 16 bits and a payload in the low 16.
			TouchComponent c = e.component;
			int type = e.type;
			int value = c.value;

			const int COMPONENT_ID_TOUCH_AREA = 19;
			if (c.id == COMPONENT_ID_TOUCH_AREA)
			{
				OnTouchCamera(type, value, e);
				return false;
			}
			else if (c.id == 3) // 吹き出し & 外壁ポップアップ
			{
				if ((value & unchecked((int)0xFFFF0000)) == 0x170000)
				{
					if (type == 5)
					{
						// Passing auto false makes SetVisible fire the show or hide events for
						// this manual toggle.
						ChangeFloorVisible(value & 0xFFFF, false);
					}
					return false;
				}
				else if ((value & unchecked((int)0xFFFF0000)) == 0x1b0000)
				{
					// 外壁から(プラットホーム番号・径路番号)を押した時
					if (type == 5)
					{
						// The payload packs two numbers in base 1000: a value of 2003 gives floor = 2
						// and areaId = 3 for GetPlatform.
						int payload = value & 0xFFFF;
						int areaId = payload % 1000;
						int floor = payload / 1000;
						game.Platform platform = apdat_.maps_[0].GetPlatform(areaId, floor);
						if (platform != null)
						{
							delayForms_.Add(SubForm.CreateRouteSelect(platform));
							return false;
						}
					}
					return false;
				}
				else if ((value & unchecked((int)0xFFFF0000)) == 0x1c0000)
				{
					if (type == 2)
					{
						// The present is picked up only when args holds exactly three entries
						// (floor, x, y) and a chip exists at that cell.
						int[] args = c.option.args;
						if (args != null && args.Length == 3)
						{
							int floor = args[0];
							int x = args[1];
							int y = args[2];
							game.Map map = apdat_.maps_[0];
							game.MapChip chip = map.GetMapChipAt(floor, x, y);
							if (chip != null)
							{
								PickUpPresent(chip.building_);
							}
						}
					}
				}
			}
			else if (c.id == 5)
			{
				// The shortcut handler always sees the event first; payload 29 then asks for
				// confirmation, carrying the component's args into the dialog.
				main.Shortcut.OnTouchEvent(e); // ショートカットキーの起動
				if (type == 5)
				{
					int payload = value & 65535;
					if (payload == 29)
					{
						dialog_ = SubForm.MakeDialog("要结束工程吗?", "[c" + 10 + "]结束" , 0, "信息");
						dialog_.dialogId_ = DLGID_EXPAND_SPEED_UP;
						dialog_.arg_ = c.option.args;
						Push(dialog_);
						return false;
					}
				}
			}
			else if (c.id == 24)
			{
				if (type == 2 && state_ == STATE_PLATFORM)
				{
					game.Map map = apdat_.maps_[0];
					// Direction buttons work only while choosing an expansion (state 6) and not on
					// the last platform area; ChangeState clears this preview when state 6 is
					// left.
					if (!map.IsLastPlatformArea(platformArea_))
					{
						platformDir_ = value & 65535;
						map.PreviewExpandPlatform(platformArea_.id_, platformArea_.floor_, platformDir_);
						CheckPlatformDir();
					}
				}
			}
			else if (c.id == 39)
			{
				if (type == 5)
				{
					switch(value & 0xFFFF)
					{
						case 0:
						dialog_ = SubForm.MakeDialog("要中断今天的任务吗？", "是\t否", 1, "信息");
						dialog_.dialogId_ = DLGID_MISSION_SUSPEND;
						Push(dialog_);
						break;

						case 1:
						Push(new SubForm(57));
						break;

						case 2:
						// Toggles sysSave_.ints[29] between 0 and 1.
						apdat_.sysSave_.ints[29] = (apdat_.sysSave_.ints[29] + 1) % 2;
						break;

						case 3:
						// Follows the VIP only when nothing is focused: it shows only the VIP's
						// floor and then starts the catch.
						if (focus_ == null)
						{
							game.Human vip = apdat_.map_.SearchVip();
							if (vip != null)
							{
								SetVisibleOnlyOne(vip.floor_);
								StartCatch(vip);
							}
						}
						break;

						case 4:
						isFrontCut_ = !isFrontCut_;
						UpdateStaticRender();
						break;
					}
				}
			}
			return true;
		}
		//
		// フロアの表示状態を調べる
		//
		public bool IsVisible(int floor)
		{
			return visibleFloor_[floor];
		}
		//
		// フロアの表示状態を変更する
		//
		public void ChangeFloorVisible(int floor, bool auto = true)
		{
			// The last visible floor can never be hidden.
			bool beforeVisible = visibleFloor_[floor];
			int allVisibleNum = Lib.Count(visibleFloor_, true, 0, -1);
			if (allVisibleNum <= 1 && beforeVisible)
			{
				return;
			}
			game.Map map = apdat_.maps_[0];
			int floorNum = map.floor_.Length;
			int groundFloorIndex = map.GetGroundFloorIndex();
			// Underground floors (indices below the ground index) are shown exclusively. Example
			// with ground index 2 and floors 2 and 3 visible: tapping 0 leaves only 0 visible, and
			// then tapping 3 hides 0 and shows 3. With no underground floor visible, tapping a
			// floor at or above the ground index just toggles it.
			int undergroundVisibleNum = Lib.Count(visibleFloor_, true, 0, groundFloorIndex);
			bool isUndergroundVisible = undergroundVisibleNum > 0;

			if (isUndergroundVisible)
			{
				if (floor >= groundFloorIndex) // 地上を表示しようとしたら、地下の表示をオフしておく
				{
					for (int i = 0; i < floorNum; i++)
					{
						if (i < groundFloorIndex)
						{
							SetVisible(i, false, auto);
						}
					}
					SetVisible(floor, true, auto);
				}
				else // 地下を表示しようとしたら全フロアの表示をオフする
				{
					for (int i = 0; i < floorNum; i++)
					{
						SetVisible(i, false, auto);
					}
					SetVisible(floor, true, auto);
				}
			}
			else
			{
				if (floor >= groundFloorIndex)
				{
					SetVisible(floor, !beforeVisible, auto);
				}
				else // 地下を表示しようとしたら全フロアの表示をオフする
				{
					for (int i = 0; i < floorNum; i++)
					{
						SetVisible(i, false, auto);
					}
					SetVisible(floor, true, auto);
				}
			}
		}

		private void SetVisible(int floor, bool visible, bool auto)
		{
			// Only floors whose state is 2 change, so a floor in another state keeps its flag even
			// when SetVisibleOnlyOne or ChangeFloorVisible asks to hide it.
			if (apdat_.map_.GetFloorState(floor) == 2)
			{
				visibleFloor_[floor] = visible;
				if (!auto)
				{
					// Event 119 follows a manual show and 118 a manual hide; auto changes fire no
					// event.
					if (visible)
					{
						apdat_.ExecEvent(119, null, string.Empty, -1);
					}
					else
					{
						apdat_.ExecEvent(118, null, string.Empty, -1);
					}
				}
				UpdateStaticRender();
			}
		}
		//
		//	指定したフロアだけ見えるようにする
		//
		public void SetVisibleOnlyOne(int floor)
		{
			// Uses auto true, so no show or hide events fire.
			for (int i = 0;i < visibleFloor_.Length;i++)
			{
				if (i == floor)
				{
					SetVisible(i, true, true);
				}
				else
				{
					SetVisible(i, false, true);
				}
			}
		}
		//
		// カメラ操作
		//
		public void OnTouchCamera(int type, int v, TouchEvent e)
		{
			TouchComponent c = e.component;
			int[] cameraPoint = null;
			// Screen points become world points by scaling with 100 / scale_ from the camera
			// origin: at scale_ 200, e.x 100 maps to camX_ + 50. Drag deltas are scaled the same
			// way.
			int touchX = camX_ + ((e.x * 100) / scale_);
			int touchY = camY_ + (((e.y - VIEW_Y) * 100) / scale_);
			float dx = (e.dx * 100) / scale_;
			float dy = (e.dy * 100) / scale_;
			switch(type)
			{
			case 0: // タッチ開始
				// A new touch clears the drag history and fling speed, assumes a camera drag, and
				// records the screen point for the 4-pixel slop check.
				touchCameraPoint_.RemoveAllElements();
				touchCameraSpeed_.Set(0f, 0f, 0f);
				touchDragCamera_ = true;
				touchBuildDrag_ = false;
				cursorHideWait_ = CURSOR_HIDE_WAIT;
				buildDownX_ = e.x;
				buildDownY_ = e.y;

				isBuildTrack_ = false;
				buildLock_ = true;
				touchBuildDragFrame_ = 0;

				if (state_ == STATE_MAIN)
				{
				// ﾌｫｰｶｽしている人物を選択解除したい
				apdat_.save_.ints[1] = touchX;
				apdat_.save_.ints[2] = touchY;
				game.MapChip chip = GetCursorChip();
				game.Human cursorHuman = GetHuman();
				if (cursorHuman == null)
				{
					if (focus_ != null)
					{
						if (chip != null)
						{
							focus_ = null;
						}
						if (focusWait_ <= 0)
						{
							focus_ = null;
						}
					}
				}
				else
				{
					if (focus_ != cursorHuman && kairo.common.cfg.Config.DEBUG && catchHumanEnable_)
					{
						focus_ = cursorHuman;
						focusWait_ = 6;
						trackingFocus_ = false;
						kairo.unity.surface.TouchEffect effect = view_.AddEffect(kairo.unity.surface.TouchEffect.ID_HUMAN, 0, 0, -1, null);
						effect.arg_ = focus_;
					}
				}
				if (chip != null)
				{
					touchedChip_ = chip;
				}
				}
				else if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT || state_ == STATE_EXPAND || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT)
				{
					touchBuildDrag_ = false;
					// In edit states, touching one of the cells from GetBuildRoadLastLocation,
					// matched by cell index or by CheckTouchCell, turns this touch into a build
					// drag instead of a camera drag. The offset is stored from the first of those
					// cells to the touched one.
					game.MapChip target = GetChip(touchX, touchY, true);
					if (target != null)
					{
						int looseTargetX = target.xi_;
						int looseTargetY = target.yi_;
						bool isInside = false;

						int[][] touchChipLocations = GetBuildRoadLastLocation();
						if (touchChipLocations != null)
						{
							foreach (int[] car in touchChipLocations)
							{
								if (looseTargetX == car[0] && looseTargetY == car[1] || CheckTouchCell(car[2], car[0], car[1], touchX, touchY))
								{
									isInside = true;
									touchOffsetXi_ = touchChipLocations[0][0] - car[0];
									touchOffsetYi_ = touchChipLocations[0][1] - car[1];
									break;
								}
							}
						}

						if (isInside)
						{
							touchBuildDrag_ = true;
							touchDragCamera_ = false;
						}
					}
				}
				break;

			case 8: // 指をスライド中
				// Two or more fingers are left to the pinch case.
				if (UnityInput.touchCount >= 2)
				{
					break;
				}
				// While locked, moves under 4 screen pixels on both axes are ignored; the first
				// larger move unlocks for the rest of the touch.
				if (buildLock_ && Math.Abs(buildDownX_ - e.x) < 4 && Math.Abs(buildDownY_ - e.y) < 4)
				{
					break;
				}
				buildLock_ = false;
				if (touchDragCamera_)
				{
					// タッチ下の場所を用いるためここでカーソルをﾘｾｯﾄする
					if (touchCursorRevision_)
					{
						SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
						touchCursorRevision_ = false;
					}

					// A single step longer than 25 world units (625 is 25 squared) sets
					// touchSkip_.
					if ((dx * dx + dy * dy) > 625.0f)
					{
						touchSkip_ = true;
					}
					cursorHideWait_ = 0;
					// In edit states a drag moves the cursor against the finger instead of moving
					// the camera.
					if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT || state_ == STATE_EXPAND || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT)
					{
						SetCursor(apdat_.save_.ints[1] - (int)dx, apdat_.save_.ints[2] - (int)dy);
					}
					else
					{
						SetCameraPosition(camX_ - (int)dx, camY_ - (int)dy);
					}
				}
				if (touchBuildDrag_)
				{
					apdat_.save_.ints[1] = touchX;
					apdat_.save_.ints[2] = touchY;
					//カーソルをリセットする
					touchCursorRevision_ = true;
					UpdateStaticRender();
				}
				if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT || state_ == STATE_EXPAND || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT)
				{
					cursorHideWait_ = CURSOR_HIDE_WAIT;
				}
				cameraPoint = null;
				// touchCameraPoint_ keeps the last five deltas with the newest at index 0; once
				// full, the oldest array is reused rather than allocating a new one.
				if (touchCameraPoint_.Size() < 5)
				{
					cameraPoint = new int[]{(int)dx, (int)dy};
				}
				else
				{
					cameraPoint = touchCameraPoint_.LastElement();
					cameraPoint[0] = (int)dx;
					cameraPoint[1] = (int)dy;
					touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
				}
				touchCameraPoint_.InsertElementAt(cameraPoint, 0);
				break;

			case 5: // 指をﾀｯﾌﾟ
				// A tap counts only if no drag move was recorded since the touch began.
				if (touchCameraPoint_.Size() == 0)
				{
					if (state_ == STATE_MAIN)
					{
						if (focus_ != null)
						{
							if (trackingFocus_)
							{
								// While tracking, a tap inside a box bw wide and 38 tall, centred
								// above the focused human's head, sends the key click.
								int x = camX_ + ((e.x * 100) / scale_);
								int y = camY_ + (((e.y - VIEW_Y) * 100) / scale_);
								int bw = 26;
								int bh = 38;
								if (KairoMath.CheckHitPointRect(x, y, (int)focus_.x_ - bw / 2, (int)(focus_.y_ - bh - focus_.GetHeight()), bw, bh))
								{
									canvas_.KeyClick(Canvas.KEY_SELECT);
								}
							}
							else
							{
								// When not tracking, the cursor is recentred, the catch starts,
								// and bit 1 of save_.ints[7] is set.
								apdat_.save_.ints[1] = camX_ + GetGameWidth() / 2;
								apdat_.save_.ints[2] = camY_ + GetGameHeight() / 2;

								StartCatch(focus_);
								if (!BitUtil.Check(apdat_.save_.ints[7], 1))
								{
									apdat_.save_.ints[7] |= 1;
								}
							}
						}
						else
						{
							canvas_.KeyClick(Canvas.KEY_SELECT);
						}
					}

					if (touchBuildDrag_)
					{
						canvas_.KeyClick(Canvas.KEY_SELECT);
						game.MapChip chip = GetCursorChip(true);
						if (state_ == STATE_BUILD || state_ == STATE_REPLACE)
						{
							if (chip != null)
							{
								kairo.unity.surface.TouchEffect effect = view_.AddEffect(kairo.unity.surface.TouchEffect.ID_MAPCHIP, 0, 0, -1, null);
								effect.arg_ = new int[]{chip.xi_, chip.yi_, buildNo_, chip.floor_, buildDir_, chip.GetModel(false).height_};
							}
						}
					} 
					else if (state_ == STATE_DESTRUCT || state_ == STATE_CHIP_SELECT)
					{
						// 撤去モード
						int x = camX_ + ((e.x * 100) / scale_);
						int y = camY_ + (((e.y - VIEW_Y) * 100) / scale_);
						game.MapChip chip = GetChip(x, y, true);

						if (chip != null)
						{
							apdat_.save_.ints[1] = camX_ + GetGameWidth() / 2;
							apdat_.save_.ints[2] = camY_ + GetGameHeight() / 2;
							StartCatchChip(chip);
						}
					}
					else if (state_ == STATE_EXPAND)
					{
						int x = camX_ + ((e.x * 100) / scale_);
						int y = camY_ + (((e.y - VIEW_Y) * 100) / scale_);
						// Without ignoreViewFlag, hidden status chips are pickable here only when
						// CheckView(1) passes.
						game.MapChip chip = GetChip(x, y);
						if (chip != null)
						{
							game.Map map = chip.map_;
							int id = chip.GetModelId(false);
							if (map.IsExpandableArea(chip.expandableAreaId_, chip.floor_) &&
							    map.GetFloorState(chip.floor_) != 0)
							{
								// Mode 0 on a hide chip or model 54 looks for a platform first and
								// then a floor area. The rectangle's origin is moved to its last
								// cell (x 4 and width 3 give x 6) before centring the camera, and
								// the camera move is pushed before the dialog.
								if (expandMode_ == EXPAND_MODE_EXPAND && id.IsAny(apdat_.hideChip_, 54))
								{
									game.Platform platform = map.LookUpPlatformInExpandableRect(chip);
									if (platform != null)
									{
										ext.util.Rect rect = platform.GetExpandableRect(chip.xi_, chip.yi_);
										ext.util.Rect rect2 = new ext.util.Rect(rect.x + rect.width - 1,
										                                rect.y + rect.height - 1,
										                                rect.width, rect.height);
										int[] areaCenter = map.GetAreaCenter(platform.floor_, rect2);
										Push(SubForm.CreateCameraMove(areaCenter[0], areaCenter[1], null));
										dialog_ = MakeExpandPlatformDialog(platform, chip);
										Push(dialog_);
									}
									else
									{
										game.ExpandableArea area = map.LookUpFloorAreaInExpandableRect(chip);
										if (area != null)
										{
											ext.util.Rect rect = area.GetExpandableRect(chip.xi_, chip.yi_);
											ext.util.Rect rect2 = new ext.util.Rect(rect.x + rect.width - 1,
											                                rect.y + rect.height - 1,
											                                rect.width, rect.height);
											int[] areaCenter = map.GetAreaCenter(area.floor_, rect2);
											Push(SubForm.CreateCameraMove(areaCenter[0], areaCenter[1], null));
											dialog_ = MakeExpandFloorAreaDialog(area, chip);
											Push(dialog_);
										}
									}
								}
								else if (expandMode_ == EXPAND_MODE_ADD_AREA && id == apdat_.expandableChip_)
								{
									// Mode 1 on an expandable chip centres on that expandable
									// area's rectangle and opens the expand form.
									apdat_.save_.ints[1] = camX_ + GetGameWidth() / 2;
									apdat_.save_.ints[2] = camY_ + GetGameHeight() / 2;
									game.Area area = map.SearchExpandableArea(chip.expandableAreaId_, chip.floor_);
									int[] areaCenter = map.GetAreaCenter(area.floor_, area.rect_);
									Push(SubForm.CreateCameraMove(areaCenter[0], areaCenter[1], null));
									Push(SubForm.CreateExpand(chip));
								}
							}
						}
					}
					touchCursorRevision_ = true;
				}
				break;

			case 1: // 指をﾘﾘｰｽ
				// The fling speed is the final delta minus the newest recorded one, stored in the
				// x and z parts of touchCameraSpeed_; the leftover fraction is reset.
				if (touchCameraPoint_.Size() > 0 && touchDragCamera_)
				{
					cameraPoint = touchCameraPoint_.FirstElement();
					touchCameraSpeed_.Set((float)((int)dx - cameraPoint[0]), 0.0f, (float)((int)dy - cameraPoint[1]));
					touchCameraDecimal_.Set(0.0f, 0.0f, 0.0f);
				}
				touchDragCamera_ = false;

				if (isPinch_)
				{
					isPinch_ = false;
				}
				break;

			case 12:
				touchBuildDrag_ = false;
				int[] range = GetScaleRange();
				// pinchScaleValue_ runs from the minimum to the maximum plus 40. Values above 100
				// lose 40, floored at 100, which holds zoom at 100 across a 40-point band: 130
				// gives 100, 150 gives 110 and 90 stays 90.
				pinchScaleValue_ = main.AppData.Clamp(pinchScaleValue_ + e.pinch, range[0], range[1] + PINCH_SCALE_PADDING);
				int pinchScale = pinchScaleValue_;
				if (pinchScale > 100)
				{
					pinchScale = main.AppData.ClampMin(pinchScale - PINCH_SCALE_PADDING, 100);
				}
				SetScale(pinchScale);
				touchDragCamera_ = false;
				isPinch_ = true;
				pinchScaleFrame_ = 0;
				break;
			}
		}
		//
		// カメラの位置を指定位置に移動させる
		//
		public void SetCameraPosition(int x, int y)
		{
			game.Map map = apdat_.maps_[0];
			int right = map.viewX_ + map.viewW_;
			int bottom = map.viewY_ + map.viewH_;

			// x is clamped to the map's view rectangle less one screen width. y takes the maximum
			// bound last, so on a map shorter than the screen the camera sits at bottom minus
			// screen height. The cursor is then recentred on the view.
			camX_ = main.AppData.Clamp(x, map.viewX_, right - GetGameWidth());
			camY_ = main.AppData.ClampMin(y, map.viewY_);
			camY_ = main.AppData.ClampMax(camY_, bottom - GetGameHeight());

			apdat_.save_.ints[1] = camX_ + GetGameWidth() / 2;
			apdat_.save_.ints[2] = camY_ + GetGameHeight() / 2;

			UpdateStaticRender();
		}
		//
		// ズーム率の最大と最少を配列にして返す
		//
		private int[] GetScaleRange()
		{
			// Returns one shared array, so callers must read it before the next call.
			getScaleRange_tmp[0] = GetScaleMin();
			getScaleRange_tmp[1] = GetScaleMax();
			return getScaleRange_tmp;
		}
		//
		// ズーム設定
		//
		private void SetScale(int scale)
		{
			int[] range = GetScaleRange();
			scale = main.AppData.Clamp(scale, range[0], range[1]);
			if (scale == scale_)
			{
				return;
			}
			// Keeps the view centre fixed: if the visible width drops from 400 to 200 when zooming
			// in, camX_ moves right by 100.
			int w = GetGameWidth();
			int h = GetGameHeight();
			scale_ = scale;
			SetCameraPosition(camX_ - (GetGameWidth() - w) / 2, camY_ - (GetGameHeight() - h) / 2);
			ResetOffscreen();
			UpdateStaticRender();
		}
		//
		// 規定ズームの最少
		//
		private int GetScaleMin()
		{ 
			// The map data's pinchScaleMin_ sets the minimum. Without a map it is 75 on views
			// wider than 240 and 50 otherwise, and narrow views in the editor always use 50.
			if (view_.GetGameWidth() > 240)
			{
				if (apdat_.map_ == null)
				{
					return 75;
				}
				return apdat_.map_.GetMapData().pinchScaleMin_;
			}
			else
			{
				if(Config.UNITY_EDITOR){
					return 50;
				}
				if(apdat_.map_ == null){
					return 50;
				}
				return(apdat_.map_.GetMapData().pinchScaleMin_);
			}
		}
		//
		// 規定ズームの最大
		//
		private int GetScaleMax()
		{ 
			return 200;
		}
		//
		// ズーム率を考慮したゲーム画面の幅
		//
		public int GetGameWidth()
		{
			// Visible world width: a 400-pixel usable area at scale_ 200 shows 200 units.
			return ((view_.GetGameWidth() - VIEW_X) * 100) / scale_;
		}
		//
		// ズーム率を考慮したゲーム画面の高さ
		//
		public int GetGameHeight()
		{
			return ((view_.GetGameHeight() - VIEW_Y) * 100) / scale_;
		}
		//
		// カーソルの位置にいる人を返す
		//
		internal game.Human GetHuman()
		{
			return GetHuman(apdat_.save_.ints[1], apdat_.save_.ints[2]); // カーソルの座標
		}
		//
		// 指定位置の近くにいる人を返す
		//
		internal game.Human GetHuman(int x, int y)
		{
			return GetHuman(x, y, 6, 6);
		}
		//
		// 指定位置の近くにいる人を返す
		//
		internal game.Human GetHuman(int x, int y, int px, int py)
		{
			// The hit box is 16 + px wide and 28 + py tall, centred on the human's x and ending at
			// the top of their height. Among visible hits, the one whose point 15 above the feet
			// is closest, by squared distance, wins. The defaults give 22 by 34.
			int w = 16 + px;
			int h = 28 + py;
			game.Human selected = null;
			int minD = 2147483647;
			game.Map map = apdat_.maps_[0];
			foreach (game.Human human in map.allHumans_)
			{
				int left = (int)human.x_ - w / 2;
				int top = (int)human.y_ - human.GetHeight() - h;
				bool hit = left < x && x < left + w && top < y && y < top + h;
				if (hit && human.Visible())
				{
					int dx = (int)(human.x_ - x);
					int dy = (int)(human.y_ - 15f - y);
					int d = dx * dx + dy * dy;
					if (d < minD)
					{
						selected = human;
						minD = d;
					}
				}
			}
			return selected;
		}
		//
		// カメラの位置からフィールドマップの座標系でどこを見ているかを求める
		//
		private int[] GetCurCellLocation()
		{
			// Copies into its own buffer because GetCellLocation returns a shared one.
			int[] location = GetCellLocation(apdat_.save_.ints[1], apdat_.save_.ints[2]);
			getCurCellLocation_tmp[0] = location[0];
			getCurCellLocation_tmp[1] = location[1];
			return getCurCellLocation_tmp;
		}
		//
		// 指定座標からマス目位置を求める
		//
		private int[] GetCellLocation(int x, int y)
		{
			game.Map map = apdat_.maps_[0];
			// The floor-0 cell is the fallback. Floors are scanned from the top; if any CHECK
			// offset around that floor's cell has a lot and the unshifted projection differs from
			// that cell, the unshifted cell is returned.
			int[] cellPoint = apdat_.GetCellLocation(x, y - game.Map.GetFloorHeight(0));
			int xi = cellPoint[0];
			int yi = cellPoint[1];
			bool found = false;
			for (int i = map.floor_.Length - 1; i >= 0 && !found; i--)
			{
				cellPoint = apdat_.GetCellLocation(x, y - game.Map.GetFloorHeight(i));
				xi = cellPoint[0];
				yi = cellPoint[1];
				for (int c = 0; c < CHECK.Length; c++)
				{
					int checkXi = xi + CHECK[c][0];
					int checkYi = yi + CHECK[c][1];
					if (!map.CheckLot(i, checkXi, checkYi))
					{
						continue;
					}
					cellPoint = apdat_.GetCellLocation(x, y);
					if (cellPoint[0] != xi || cellPoint[1] != yi)
					{
						xi = cellPoint[0];
						yi = cellPoint[1];
						found = true;
						break;
					}
				}
			}
			getCellLocation_tmp[0] = xi;
			getCellLocation_tmp[1] = yi;
			return getCellLocation_tmp;
		}
		//
		// 建設モードに変更する
		//
		public bool BuildMode(int no)
		{
			data.ChipModel model = apdat_.chipModels_[no];
			// buildNo_ is set before ChangeState(STATE_BUILD) because the soft labels for state 1 read it.
			buildNo_ = no;
			ChangeState(STATE_BUILD);
			buildBlinkWait_ = 0;
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_ = null;
			buildTouchFrame_ = 0;
			isBuildTrack_ = false;

			// The default build direction is 2; models flagged 8192 whose sprite has fewer than 4
			// frames use 0.
			buildDir_ = 2;
			if (model.Check(data.ChipModel.FLAG_ROTATE_NO))
			{
				kairo.unity.ui.Seb seb = apdat_.resChip_.seb[model.seb_];
				if (seb.GetMaxFrame() < 4)
				{
					buildDir_ = 0;
				}
			}
			return true;
		}
		//
		// 破壊モードに変更する
		//
		public bool DestructMode()
		{
			ChangeState(STATE_DESTRUCT);
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_ = null;
			return true;
		}
		//
		// 
		//
		public void ExpandMode(int mode)
		{
			ChangeState(STATE_EXPAND);
			// expandMode_ is read by taps in state 5: 0 opens expansion dialogs for hide or model
			// 54 chips, and 1 opens the expand form for expandable chips.
			expandMode_ = mode;
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_ = null;
		}
	}
}
