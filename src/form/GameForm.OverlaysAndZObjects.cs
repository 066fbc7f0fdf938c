/*
 * Builds each frame of the main play screen from the shared application data object, in two kinds
 * of output. World objects are queued into a depth-sorted list by MakeZObjects and drawn later in
 * depth order: map chips, building info, elevator cars, people, trains, speech balloons and
 * effects. Overlays draw straight to the Graphics: selection frames, building buttons, expansion
 * spots, construction gauges and platform direction choices. Every routine that shows something
 * tappable calls AddTouch in the same pass, which scales the rectangle by the zoom and window
 * ratio and queues it, so tap regions follow what was drawn. Most routines test state_ first and
 * do nothing outside the states they serve.
 */
using System;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.graphics;
using kairo.unity.math;
using ext.util;

namespace form {
  public partial class GameForm : MyFormBase {
    /// <summary>
    /// Returns {xi, yi, width, height} for the cells a model covers when placed at chip. Only
    /// models with type_ 6 are adjusted: they grow one cell along buildDir_ and, for the floor
    /// above, shift by the stair offset. Example: a 2x3 type-6 model at (10, 4) with buildDir_ 1
    /// gives {11, 4, 3, 3}.
    /// </summary>
    int[] GetBuildArea(game.MapChip chip, data.ChipModel model, bool isUpFloor = false) {
      int xi = chip.xi_;
      int yi = chip.yi_;
      int width = model.sizeWidth_;
      int height = model.sizeHeight_;
      if (model.type_ != data.ChipModel.TYPE_STAIR) return new int[] { xi, yi, width, height };

      // Growth toward +x or +y also moves the origin, because areas are read from the origin
      // toward smaller indices (see DrawSelectFramesInArea). Growth toward -x or -y only widens
      // the area.
      if (buildDir_ == 0) { height += 1; } else if (buildDir_ == 1) { xi += 1; width += 1; } else if (buildDir_ == 2) { yi += 1; height += 1; } else if (buildDir_ == 3) { width += 1; }

      if (isUpFloor) {
        var offset = game.Map.GetUpFloorStairOffset(model, buildDir_);
        xi += offset[0];
        yi += offset[1];
        // For directions 1 and 2 this cancels the origin shift made above, leaving only the stair
        // offset. For directions 0 and 3 it moves the origin one cell forward instead.
        if (buildDir_ == 0) { yi += 1; } else if (buildDir_ == 1) { xi -= 1; } else if (buildDir_ == 2) { yi -= 1; } else if (buildDir_ == 3) { xi += 1; }
        // With model flag 256*1024 set, the extent along the build axis on the upper floor is
        // fixed at two cells, replacing the size-plus-one from above.
        if (model.Check(256 * 1024)) {
          if (buildDir_ == 0) { height = 2; } else if (buildDir_ == 1) { width = 2; } else if (buildDir_ == 2) { height = 2; } else if (buildDir_ == 3) { width = 2; }
        }
      }
      return new int[] { xi, yi, width, height };
    }

    /// <summary>
    /// Draws one frame per cell of an area laid out as GetBuildArea returns it, walking from the
    /// origin toward smaller indices. For example, {5, 3, 2, 2} covers x 5 and 4 by y 3 and 2. A
    /// width or height of zero or less draws nothing.
    /// </summary>
    void DrawSelectFramesInArea(Graphics g, int[] area, int floor, int selectFrame, int offX, int offY) {
      int xi = area[0];
      int yi = area[1];
      int width = area[2];
      int height = area[3];
      for (int yIndex = yi; yIndex > yi - height; --yIndex) {
        for (var xIndex = xi; xIndex > xi - width; --xIndex) {
          DrawSelectFrame(g, floor, xIndex, yIndex, selectFrame, offX, offY);
        }
      }
    }

    void DrawSelectFrame(Graphics g, int floor, int xi, int yi, int selectFrame, int offX, int offY) {
      int[] pos = apdat_.GetCellCenter(xi, yi);
      // The frame is raised by GetFloorHeight, so the same cell on a higher floor appears
      // higher on screen.
      apdat_.resGame_.DrawSeb(g, pos[0] - 30 + offX, pos[1] - 15 + offY - game.Map.GetFloorHeight(floor), 0, selectFrame);
    }

    void DrawBackground(Graphics g, Offscreen offscreen) {
      // Fills the background with timeZoneColors_[1] when time-zone coloring is on, otherwise with
      // a fixed RGB color.
      if (apdat_.timezoneColorEnable_) {
        g.GLClear(false, true, false, timeZoneColors_[1]);
      } else {
        g.GLClear(false, true, false, Lib.GetColorOfRGB(0, 140, 220, 255));
      }
    }

    /// <summary>
    /// Walks a width x height block starting at (xi, yi) toward larger indices, the opposite
    /// direction from DrawSelectFramesInArea. Cells with no chip are dropped by the null check in
    /// the overload below.
    /// </summary>
    void DrawSelectFrame(Graphics g, int floor, int xi, int yi, int width, int height, bool drawsSelectFrame, int offX, int offY) {
      game.Map map = apdat_.maps_[0];
      for (int yIndex = 0; yIndex < height; ++yIndex) {
        for (var xIndex = 0; xIndex < width; ++xIndex) {
          game.MapChip chip = map.GetMapChipAt(floor, xi + xIndex, yi + yIndex);
          DrawSelectFrame(g, chip, drawsSelectFrame, offX, offY);
        }
      }
    }

    /// <summary>
    /// Queues the frame into the depth-sorted list rather than drawing it. Its depth is the
    /// parent's depth plus 999, so it sorts after that building. Color index 0 is used in state 3
    /// and 1 otherwise.
    /// </summary>
    void DrawSelectFrame(Graphics g, game.MapChip selChip, bool drawsSelectFrame, int offX, int offY) {
      if (selChip == null) return;
      if (state_ == STATE_BUILD || state_ == STATE_PLATFORM || state_ == STATE_CATCH || state_ == STATE_EXPAND || state_ == STATE_REPLACE || state_ == STATE_CAPTURE) return;
      // Outside state 3, the frame shows only while cursorHideWait_ is positive, so it vanishes
      // together with the cursor.
      if (!drawsSelectFrame || state_ != STATE_DESTRUCT && cursorHideWait_ <= 0) return;
      // States 3 and 8 frame any chip; every other state frames only selectable chips.
      if (state_ != STATE_DESTRUCT && state_ != STATE_CHIP_SELECT && !IsSelectable(selChip)) return;
      data.ChipModel chipModel = selChip.GetModel(false);
      int height = selChip.drawY_ - chipModel.height_;
      int color = 1;
      if (state_ == STATE_DESTRUCT) color = 0;
      apdat_.InsertZSortObject(0, 9, selChip.GetParent().depth_ + 999, 0, color, selChip.drawX_ + offX, height + offY);
    }

    /// <summary>
    /// Draws the pointer only when this form is on top. It points at the selected chip while the
    /// cursor is showing, or at the caught person while focus tracking is on. The two cases never
    /// overlap, because the first requires tracking to be off.
    /// </summary>
    void DrawFingerCursor(Graphics g, game.MapChip selChip, int offX, int offY) {
      if (!apdat_.IsTopForm(this)) return;
      if (state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE || state_ == STATE_CAPTURE) return;

      if (selChip != null && IsSelectable(selChip) && cursorHideWait_ > 0 && !trackingFocus_ && state_ != STATE_PLATFORM) {
        apdat_.resCom_.DrawSeb(g, selChip.drawX_ + 30 + offX, selChip.drawY_ + 15 + offY - selChip.GetModel(false).height_, 0);
      } else if (trackingFocus_ && catchHuman_ != null) {
        // The person's drawX_ and drawY_ already include the camera offset, stored by DrawHumans,
        // so offX and offY are not added again here.
        apdat_.resCom_.DrawSeb(g, catchHuman_.drawX_, catchHuman_.drawY_ - 30 - 5 * 2, 0);
      }
    }

    void DrawPresentPopup(Graphics g, int offX, int offY) {
      apdat_.DrawPresentPopup(g, offX, offY);
    }

    void DrawOverlayTopAlpha(Graphics g) {
      Seb seb = apdat_.resGame_.seb[24];
      var layer = seb.GetSprite(0, 0)[5];
      // Stretches frame 0 of the overlay sprite over the whole view size.
      apdat_.DrawSebScale(g, 0, 0, seb, 0, VIEW_W, VIEW_H);
    }

    void DrawFloorLabel(Graphics g, int floor, int x, int y) {
      game.Map map = apdat_.maps_[0];
      data.MapData mapData = apdat_.mapList_[map.dataId_];
      // The label frame is offset by the map's bottomFloor_ plus 2. With bottomFloor_ -2 and floor
      // 3, frame 3 is used.
      int frame = (mapData.bottomFloor_ + floor) + 2;
      apdat_.resGame_.DrawSebAnchor(g, x, y, 11, frame, 2);
    }

    void DrawBuildingButtons(Graphics g, game.MapChip selChip, bool isBuildPossible, int offX, int offY) {
      data.ChipModel chipModel;
      // The model comes from the selected chip in state 0, or from buildNo_ while placing in
      // states 1 and 7; any other case draws no buttons.
      if (state_ == STATE_MAIN && IsSelectable(selChip)) { chipModel = selChip.GetModel(); } else if (state_ == STATE_BUILD || state_ == STATE_REPLACE) { chipModel = apdat_.chipModels_[buildNo_]; } else return;
      // Positions are taken from the parent chip, not the chip under the cursor.
      selChip = selChip.GetParent();
      // All buttons share one row, raised 29 per cell of the larger side plus 20. A size of 3 puts
      // the row 107 above drawY_. Each button registers a 24x24 tap region with a margin of 10 on
      // every side.
      int size = Math.Max(chipModel.sizeWidth_, chipModel.sizeHeight_);
      int x, y;
      // Only during placement (state 1) is an extra button drawn left of the build button.
      if (state_ == STATE_BUILD) {
        x = selChip.drawX_ + 30 - 20 - 20 - 3 + offX;
        y = selChip.drawY_ - size * 29 - 10 * 2 + offY;
        apdat_.resGame_.DrawSeb(g, x, y, 13, 2);
        AddTouch(g, 5, x, y, 24, 24, 65558, TouchOption.Create().Margin(10, 10, 10, 10));
      }

      /* build button. */
      if (isBuildPossible) {
        x = selChip.drawX_ + 30 - 6 * 2 + offX;
        y = selChip.drawY_ - size * 29 - 10 * 2 + offY;
        apdat_.resGame_.DrawSeb(g, x, y, 13, 0);
        AddTouch(g, 5, x, y, 24, 24, 65556, TouchOption.Create().Margin(10, 10, 10, 10));
      }

      /* direction change of the building. */
      if (state_ == STATE_BUILD || state_ == STATE_REPLACE) {
        // Models with flag 8192 get no direction button.
        if (!chipModel.Check(data.ChipModel.FLAG_ROTATE_NO)) {
          x = selChip.drawX_ + 30 + 3 + 8 * 2 + offX;
          y = selChip.drawY_ - size * 29 - 10 * 2 + offY;
          apdat_.resGame_.DrawSeb(g, x, y, 13, 3);
          AddTouch(g, 5, x, y, 24, 24, 65566, TouchOption.Create().Margin(10, 10, 10, 10));
        }
      }

      /* setting change button. */
      if (state_ == STATE_MAIN && IsSelectable(selChip) && !selChip.IsConstructing() && !chipModel.Check(data.ChipModel.FLAG_REPLACE_NO) && cursorHideWait_ > 0) {
        // Requires state 0, a selectable chip that is not under construction, a model without flag
        // 8388608, and a visible cursor.
        x = selChip.drawX_ + 30 + 9 + offX;
        y = selChip.drawY_ - size * 29 - 10 * 2 + offY;
        apdat_.resGame_.DrawSeb(g, x, y, 13, 4);
        AddTouch(g, 5, x, y, 24, 24, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
      }

      /* move button. */
      if (state_ == STATE_MAIN && IsSelectable(selChip) && chipModel.Check(data.ChipModel.FLAG_SELECT) && chipModel.Check(data.ChipModel.FLAG_BUILD_ENABLE) && cursorHideWait_ > 0) {
        // The move button needs both flags 512 and 2048 on the model.
        x = selChip.drawX_ + 30 - 11 * 3 + offX;
        y = selChip.drawY_ - size * 29 - 10 * 2 + offY;
        apdat_.resGame_.DrawSeb(g, x, y, 13, 1);
        AddTouch(g, 5, x, y, 24, 24, 65562, TouchOption.Create().Margin(10, 10, 10, 10));
      }
    }

    /// <summary>
    /// In state 0, labels every platform whose Route is still -1 with a tappable caption at the
    /// platform's center. Hidden floors and captions lying outside the view are skipped.
    /// </summary>
    void DrawRouteSelectionMessage(Graphics g, int offX, int offY) {
      if (state_ != STATE_MAIN) return;

      game.Map map = apdat_.maps_[0];
      foreach (game.Platform platform in map.platforms_) {
        if (platform.Route != -1) continue;
        if (!visibleFloor_[platform.floor_]) continue;

        int[] pos = map.GetAreaCenter(platform.floor_, new ext.util.Rect(platform.xi_, platform.yi_, platform.width_, platform.height_));
        int x = pos[0] + offX;
        int y = pos[1] + offY;

        // Skips the platform when its 88x24 caption box, centered on the point, does not overlap
        // the view.
        if (!KairoMath.CheckHitRect(x - 44, y - 12, 88, 24, 0, 0, VIEW_W, VIEW_H)) continue;

        apdat_.resGame_.DrawSebAnchor(g, x, y, 14, 34);
        g.SetColor(main.AppData.ColorBlack);
        g.DrawString("路线选择", x - 1, y - 3, 34);
        // The tap value ORs id_ + floor_*1000 into 1769472. Area 5 on floor 2 gives 1769472 |
        // 2005. The sum must stay below 65536 to keep clear of the high part, whose low 16 bits
        // are zero.
        AddTouch(g, 3, x - 44, y - 12, 88, 23, 1769472 | (platform.id_ + (platform.floor_ * 1000)));
      }
    }

    void DrawExpandableAreas(Graphics g, int offX, int offY) {
      // Runs only in state 5 with expand mode 1. It shows each expandable area whose id_ is below
      // its floor's openedAreasNum_, with a marker, a floor label and a price.
      if (state_ != STATE_EXPAND || expandMode_ != EXPAND_MODE_ADD_AREA) return;
      game.Map map = apdat_.maps_[0];
      foreach (game.Area area in map.expandableAreas_) {
        if (!visibleFloor_[area.floor_]) continue;
        game.Floor floor = map.floor_[area.floor_];
        if (area.id_ >= floor.openedAreasNum_) continue;

        int[] pos = map.GetAreaCenter(area.floor_, area.rect_);
        int x = pos[0] + offX;
        int y = pos[1] + offY;
        if (!KairoMath.CheckHitRect(x - 33, y - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) continue;

        apdat_.resGame_.DrawSeb(g, x, y, 5);
        // loopCounter_/10%2 alternates between 0 and 1 every ten ticks, so the marker bobs one
        // pixel: 25 gives 0 and 35 gives 1.
        apdat_.resGame_.DrawSebAnchor(g, x + 1, y - 24 + loopCounter_ / 10 % 2, 6, 1, 66);
        DrawFloorLabel(g, floor.floorNo_, x, y - 56 + loopCounter_ / 10 % 2);
        string cost = LT("<0>万", Comma(map.GetAddAreaCost()));
        // The price uses number style 26 when the money check passes and
        // 112 when it fails.
        int n = apdat_.CheckMoney(map.GetAddAreaCost()) ? 26 : 112;
        // The price width plus 16 for the sprite drawn before it. The pair spans from x -
        // costWidth/2 to x + costWidth/2 around the spot's center.
        int costWidth = 16 + apdat_.GetNumImageWidth(cost, n, 100);
        apdat_.resCom_.DrawSeb(g, x - costWidth / 2, y + 3, 34);
        apdat_.DrawNumImage(g, cost, n, x + costWidth / 2, y + 5, 4, false, 100);
      }
    }

    void DrawPlatformExpandableAreas(Graphics g, int offX, int offY) {
      // In expand mode 0, offers each of a platform's four expandable rects that has a positive
      // size and no construction already recorded for that platform and index.
      if (state_ != STATE_EXPAND || expandMode_ != EXPAND_MODE_EXPAND) return;
      game.Map map = apdat_.maps_[0];
      foreach (game.Platform platform in map.platforms_) {
        if (!visibleFloor_[platform.floor_]) continue;
        for (var i = 0; i < 4; ++i) {
          Rect expandableRect = platform.expandableRects_[i];
          if (expandableRect.width <= 0 || expandableRect.height <= 0) continue;
          // Construct type 0 marks platform expansions; DrawFloorExpandableAreas uses type 1, so
          // the same index i stays distinct per type.
          if (map.SearchConstructArea(0, platform.floor_, platform.id_, i) != null) continue;
          // Moves the origin to the far corner, matching the origin style GetBuildArea produces. A
          // 2x3 rect at (4, 6) becomes (5, 8) with the same size.
          Rect rect = new Rect(expandableRect.x + expandableRect.width - 1, expandableRect.y + expandableRect.height - 1, expandableRect.width, expandableRect.height);
          int[] pos = map.GetAreaCenter(platform.floor_, rect);
          int x = pos[0] + offX;
          int y = pos[1] + offY;
          if (!KairoMath.CheckHitRect(x - 33, y - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) continue;

          apdat_.resGame_.DrawSeb(g, x, y, 5);
          apdat_.resGame_.DrawSebAnchor(g, x + 1, y - 24 + loopCounter_ / 10 % 2, 6, 0, 66);
          DrawFloorLabel(g, platform.floor_, x, y - 56 + loopCounter_ / 10 % 2);
          string cost = LT("<0>万", Comma(map.GetExpandCost()));
          int numId = apdat_.CheckMoney(map.GetExpandCost()) ? 26 : 112;
          int costWidth = 16 + apdat_.GetNumImageWidth(cost, numId, 100);
          apdat_.resCom_.DrawSeb(g, x - costWidth / 2, y + 3, 34);
          apdat_.DrawNumImage(g, cost, numId, x + costWidth / 2, y + 5, 4, false, 100);
        }
      }
    }

    void DrawFloorExpandableAreas(Graphics g, int offX, int offY) {
      // Same flow as the platform version, but over map.floorAreas_ and using construct type 1.
      if (state_ != STATE_EXPAND || expandMode_ != EXPAND_MODE_EXPAND) return;
      game.Map map = apdat_.maps_[0];

      foreach (game.ExpandableArea expandableArea in map.floorAreas_) {
        if (!visibleFloor_[expandableArea.floor_]) continue;
        for (var i = 0; i < 4; ++i) {
          Rect expandableRect = expandableArea.expandableRects_[i];
          if (expandableRect.width <= 0 || expandableRect.height <= 0) continue;
          if (map.SearchConstructArea(1, expandableArea.floor_, expandableArea.id_, i) != null) continue;

          Rect rect = new Rect(expandableRect.x + expandableRect.width - 1, expandableRect.y + expandableRect.height - 1, expandableRect.width, expandableRect.height);
          int[] pos = map.GetAreaCenter(expandableArea.floor_, rect);
          int x = pos[0] + offX;
          int y = pos[1] + offY;
          if (!KairoMath.CheckHitRect(x - 33, y - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) continue;

          apdat_.resGame_.DrawSeb(g, x, y, 5);
          apdat_.resGame_.DrawSebAnchor(g, x + 1, y - 24 + loopCounter_ / 10 % 2, 6, 0, 66);
          DrawFloorLabel(g, expandableArea.floor_, x, y - 56 + loopCounter_ / 10 % 2);
          string cost = LT("<0>万", Comma(map.GetExpandCost()));
          int numId = (apdat_.CheckMoney(map.GetExpandCost()) ? 26 : 112);
          int costWidth = 16 + apdat_.GetNumImageWidth(cost, numId, 100);
          apdat_.resCom_.DrawSeb(g, x - costWidth / 2, y + 3, 34);
          apdat_.DrawNumImage(g, cost, numId, x + costWidth / 2, y + 5, 4, false, 100);
        }
      }
    }

    /// <summary>
    /// In every state, draws a progress meter and a tappable sprite for each construction on a
    /// visible floor.
    /// </summary>
    void DrawExpandConstructGauge(Graphics g, int offX, int offY) {
      game.Map map = apdat_.maps_[0];
      foreach (game.ConstructArea constructArea in map.constructAreas_) {
        if (!visibleFloor_[constructArea.floor_]) continue;

        game.Floor floor = map.floor_[constructArea.floor_];
        int[] pos = map.GetAreaCenter(constructArea.floor_, constructArea.rect_.ToDownRightAnchor());
        int x = pos[0] - 21 + offX;
        int y = pos[1] - 21 + offY;
        if (!KairoMath.CheckHitRect(x, y, 42, 7, 0, 0, VIEW_W, VIEW_H)) continue;

        // Progress is frame_ out of 2000, so frame_ 500 shows 25 percent.
        int percent = constructArea.frame_ * 100 / 2000;
        apdat_.DrawHorizontalMeter(g, apdat_.resGame_, 38, x, y, percent);
        int itemX = pos[0] + offX;
        int itemY = pos[1] - 17 * 3 + offY;
        apdat_.resGame_.DrawSebAnchor(g, itemX, itemY, 13, 6, 2);
        int[] extendAreaData = new int[] { constructArea.areaType_, constructArea.floor_, constructArea.areaId_, constructArea.dir_ };
        // The option carries areaType_, floor_, areaId_ and dir_ so the tap identifies this
        // construction. The margins of 20 are passed through AddTouch without scaling.
        AddTouch(g, 5, itemX - 11, itemY, 24, 24, 65565, TouchOption.Create(extendAreaData).Margin(20, 20, 20, 20));
      }
    }

    void DrawPlatformDirSelection(Graphics g, int offX, int offY) {
      // In state 6, offers two chips of platformArea_ as choices. The chip at offset (1, 0) sets
      // direction 2, and the chip at (1, -(height-1)) sets direction 0.
      if (state_ != STATE_PLATFORM) return;

      int[][] chipOffsetSrc = new int[][] { new int[] { 1, 0 }, new int[] { 1, -(platformArea_.rect_.height - 1) } };
      int[] platformDirs = new int[] { 2, 0 };
      string[] dirName = new string[] { "向正面", "向后面" };

      game.Map map = apdat_.maps_[0];
      for (int i = 0; i < chipOffsetSrc.Length; ++i) {
        /* the both directions cannot be specified because it is the last platform. */
        if (map.IsLastPlatformArea(platformArea_) && platformDirs[i] == 2) continue;

        game.MapChip chip = map.GetMapChipAt(platformArea_.floor_, platformArea_.rect_.x + chipOffsetSrc[i][0], platformArea_.rect_.y + chipOffsetSrc[i][1]);
        if (chip == null) continue;
        int bx = chip.drawX_ + offX;
        int by = chip.drawY_ + offY;
        apdat_.resGame_.DrawSeb(g, bx, by, 0, 1);

        bool isAttention = false;
        if (i == 0 && platformDir_ == 0 || i == 1 && platformDir_ == 2) isAttention = true;
        if (isAttention) g.SetRenderMode(0, 128, 128);
        int tx = bx + 30;
        int ty = by + 15;
        // The arrow of the currently chosen direction bobs, and only that choice gets the OK
        // shortcut.
        if (platformDir_ == platformDirs[i]) ty += loopCounter_ / 10 % 2;
        apdat_.resGame_.DrawSeb(g, tx, ty, 3, 0);
        g.SetColor(0, 0, 0);
        g.DrawString(dirName[i], tx, ty - 27, 34);
        if (isAttention) g.SetRenderMode();

        // The tap value ORs the direction into 1703936, so choice 0 sends 1703936 | 2.
        AddTouch(g, 24, bx - 7, by - 27, 70, 56, 1703936 | platformDirs[i]);
        if (platformDir_ == platformDirs[i])
          main.Shortcut.AddShortcut(g, main.Shortcut.Type.Ok, tx - 56, ty - 71, 20);
      }
    }

    void DrawDebugInfo(Graphics g) {
      // Does nothing unless DEBUG is on and PTW is off.
      if (!kairo.common.cfg.Config.DEBUG || kairo.common.cfg.Config.PTW) return;

      DrawPinchScaleForDebug(g);
      if (cfg.MyConfig.DEBUG_GAME_FORM) {
        DrawTouchedPosForDebug(g);
      }

      game.Map map = apdat_.maps_[0];
      if (cfg.MyConfig.DEBUG_GAME_FORM) {
        g.PushFont(6);
        foreach (game.Human human in map.allHumans_) {
          // Debug text positions are converted by hand: subtract the camera, then apply scale_ as
          // a percentage. x 600 with camX_ 200 at scale_ 150 gives 600.
          int x = ((int)human.x_ - camX_);
          int y = ((int)human.y_ - human.GetHeight() - camY_);
          x = x * scale_ / 100;
          y = y * scale_ / 100;
          if (IsVisible(human.floor_)) {
            g.SetColor(main.AppData.ColorWhite);
            g.DrawStringBold("状态:" + human.state_ + ", 号线:" + (human.platformNo_ + 1), x, y, main.AppData.ColorBlack);
            if (human.targetModel_ != null) {
              game.MapChip chip = map.GetMapChip(human.floor_, human.x_, human.y_);
              string dbgString = apdat_.MakeFloorStr(map, human.targetFloor_, "B", "F") + ", (" + human.targetXi_ + ", " + human.targetYi_ + "), " + human.targetModel_.name_;
              g.DrawStringBold(dbgString, x, y + 6, main.AppData.ColorBlack);
              int[] tpos = apdat_.GetCellCenter(human.targetXi_, human.targetYi_);
              tpos[1] -= game.Map.GetFloorHeight(human.targetFloor_) + human.targetModel_.height_;
              tpos[0] -= camX_;
              tpos[1] -= camY_;
              tpos[0] = tpos[0] * scale_ / 100;
              tpos[1] = tpos[1] * scale_ / 100;
              g.SetColor(255, 0, 255);
            }
            for (int i = 0; i < human.scripts_.Size(); ++i) {
              g.DrawString("" + human.scripts_.ElementAt(i)[0], x, y + 6 + 12 + 12 + i * 8);
            }
          }
        }
        g.PopFont();
      }
    }

    /// <summary>
    /// Redraws the static chips. It returns false without drawing when no redraw is pending or when
    /// sysSave_.ints[35] is 0. No redraw is pending when shouldDraw_ is off, the offscreen is
    /// filled and the form is inactive. The shared z-sort list is cleared first, so this pass draws
    /// only what MakeZMapChips queues here.
    /// </summary>
    bool StaticRender(Graphics g, Offscreen offscreen) {
      if (!shouldDraw_ && !offscreen.IsEmpty && !Active()) return false;
      if (apdat_.sysSave_.ints[35] == 0) return false;
      apdat_.ClearZSortObjects();
      MakeZMapChips(g, apdat_.map_, false);
      apdat_.Zsort();
      apdat_.DrawZSortObjects(g);
      return true;
    }

    void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value) {
      AddTouch(g, id, x, y, w, h, value, TouchOption.Create());
    }

    /// <summary>
    /// Converts a region to screen units, applying scale_ and then the window ratio, both as
    /// percentages. x 100 at scale_ 150 with ratio 200 gives 100*150/100*200/100 = 300. Division
    /// truncates at each step, and the ratio is truncated to int before use.
    /// </summary>
    void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option) {
      int gameWindowScale = (int)view_.GetScaleRatio();
      x = x * scale_ / 100 * gameWindowScale / 100;
      y = y * scale_ / 100 * gameWindowScale / 100;
      w = w * scale_ / 100 * gameWindowScale / 100;
      h = h * scale_ / 100 * gameWindowScale / 100;
      touchQueue_.Add(new object[] { g, id, x, y, w, h, value, option });
    }

    /// <summary>
    /// Queues each elevator car over its chip at depth + 3, lifted by the car's GetHeight. Cars in
    /// state 3, on hidden floors or on a chip under construction are skipped.
    /// </summary>
    void DrawElevatorCars(game.Map map, int offX, int offY) {
      foreach (game.Elevator elevator in map.elevators_) {
        if (elevator.GetState() == 3) continue;
        int floor = elevator.GetCurrentFloor();
        if (!visibleFloor_[floor]) continue;
        int xi = elevator.GetXi();
        int yi = elevator.GetYi();
        game.MapChip chip = map.GetMapChipAt(floor, xi, yi);
        if (chip.IsConstructing()) continue;
        data.ChipModel model = chip.GetModel();
        int frame = chip.GetFrame();
        int drawX = apdat_.GetIsometricX(xi, yi) + offX;
        int drawY = apdat_.GetIsometricY(xi, yi) + offY - elevator.GetHeight();
        apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 3, model.seb_, frame, drawX, drawY, 1);
      }
    }

    void DrawHumans(game.Map map, int offX, int offY) {
      // With isFrontCut_ on, people are hidden in states 1, 7 and 3.
      if (isFrontCut_) {
        if (state_ == STATE_BUILD || state_ == STATE_REPLACE || state_ == STATE_DESTRUCT) return;
      }
      foreach (game.Human human in map.allHumans_) {
        // The floor range is checked before visibleFloor_ is indexed, so people outside the map's
        // floors are skipped instead of indexing out of range.
        if (human.floor_ < 0 || human.floor_ >= map.floor_.Length || !visibleFloor_[human.floor_]) continue;
        if (human.Check(game.Human.BIT_HIDE)) continue;
        if (human.Check(game.Human.BIT_DRAW_CUT) && !human.Check(game.Human.BIT_SPECIAL)) continue;

        int x = ((int)human.x_ + offX);
        int y = ((int)human.y_ + offY - human.GetHeight());
        // Stored with the camera offset applied; DrawFingerCursor uses these values as screen
        // positions.
        human.drawX_ = x;
        human.drawY_ = y;
        int seb = human.seb_;
        int frame = human.frame_;
        if (human.overwriteSeb_ != -1) seb = human.overwriteSeb_;
        kairo.unity.ui.Seb humanSeb = apdat_.resBody_.seb[seb];
        int[] brect = apdat_.GetBRectSeb(humanSeb, x, y, frame);
        // Skips people whose sprite bounds miss the view; only these people get UpdatePaintInfo.
        if (!KairoMath.CheckHitRect(brect[0], brect[1], brect[2], brect[3], VIEW_X, VIEW_Y, VIEW_W, VIEW_H)) continue;

        human.UpdatePaintInfo(offX, offY);

        int alpha = human.alpha_;
        int bodyColor = -1;
        game.MapChip humanChip = map.GetMapChip(human.floor_, human.x_, human.y_);
        // At priority 0, a person on a chip with flag 65536 is tinted from timeZoneColors_[0]. A
        // color_ other than -1 overrides the tint.
        if (apdat_.GetPriority() == 0) {
          if (humanChip != null && humanChip.Check(data.ChipModel.FLAG_TIME_ZONE_COLOR)) { bodyColor = Lib.AddColor(timeZoneColors_[0], 50, 50, 30); }
        }
        if (human.color_ != -1) bodyColor = human.color_;

        // Each sprite layer is queued at depth_ + i + 1, so layers keep their order above the
        // person's own depth. Alpha is passed offset by 1000.
        for (int i = 0, layersNum = humanSeb.GetLayersNum(); i < layersNum; ++i) {
          apdat_.InsertZSortObject(human.characterIndex_, 5, human.depth_ + i + 1, seb, frame, x, y, i, alpha + 1000, bodyColor);
        }

        if (apdat_.GetPriority() == 0) {
          if (apdat_.IsTargetCustomer(human.characterIndex_)) {
            apdat_.InsertZSortObject(0, 9, human.depth_, 33, human.GetDestState(), x, y, 0);
          }
        }

        // While a satisfaction gain is pending, a satisfied person shows a fixed sprite; otherwise
        // a gauge and the rate as a number are shown.
        if (!human.satisfactionAddBuffer_.IsEmpty()) {
          if (human.satisfied_) {
            for (int layersNum = apdat_.resCom_.seb[50].GetLayersNum(), i = 0; i < layersNum; ++i) {
              apdat_.InsertZSortObject(0, 3, human.depth_ + 10 + i, 50, 1, x - 6, y - 13 * 3, i);
            }
          } else {
            apdat_.InsertZSortGauge(0, 3, human.depth_ + 10, 50, x - 6, y - 13 * 3, human.GetSatisfactionRate(), false);
            apdat_.InsertZSortNum(0, 3, human.depth_ + 12, 99, x - 6, y - 14 * 3, ("" + human.GetSatisfactionRate()), 2);
          }
        }

        if (human.Check(game.Human.BIT_SPECIAL)) {
          data.Character character = human.GetCharacter();
          if (character.generation_ == 3) {
            apdat_.InsertZSortObject(0, 9, human.depth_ + 1, 67, 0, x, y - 37);
          }
        }

        /* cost of a debugging character. */
        if (kairo.common.cfg.Config.DEBUG && apdat_.showHpCost_) {
          /* drawn in front so that it is not hidden. */
          apdat_.InsertZSortNum(0, 3, human.depth_ + 999, 99, x, y, ("" + human.hpCost_), 2);
        }
      }
    }

    void DrawTrains(int offX, int offY) {
      // Follows the same front-cut rule as DrawHumans; the train manager draws the trains itself.
      if (isFrontCut_) {
        if (state_ == STATE_BUILD || state_ == STATE_REPLACE || state_ == STATE_DESTRUCT) return;
      }
      game.TrainManager.GetInstance().Draw(offX, offY);
    }

    /// <summary>
    /// Queues info at depth + 2 for every building chip in the dynamic and static lists, skipping
    /// chips marked as children.
    /// </summary>
    void DrawBuildingChipsInfo(Graphics g, int offX, int offY) {
      int dynamicMapChipsSize = dynamicMapChips_.Size();
      for (int i = 0; i < dynamicMapChipsSize; ++i) {
        game.MapChip chip = dynamicMapChips_.ElementAt(i);
        if (chip.building_ == null) continue;
        if (chip.CheckChild()) continue;
        int bx = offX + chip.drawX_;
        int by = offY + chip.drawY_;
        int frame = chip.GetFrame();
        DrawBuildingChipInfo(g, chip, bx, by, frame, chip.depth_ + 2);
      }

      int staticMapChipsSize = staticMapChips_.Size();
      for (int i = 0; i < staticMapChipsSize; ++i) {
        game.MapChip chip = staticMapChips_.ElementAt(i);
        if (chip.building_ == null) continue;
        if (chip.CheckChild()) continue;
        int bx = offX + chip.drawX_;
        int by = offY + chip.drawY_;
        int frame = chip.GetFrame();
        DrawBuildingChipInfo(g, chip, bx, by, frame, chip.depth_ + 2);
      }
    }

    /// <summary>
    /// Builds objects for every map slot, skipping null slots.
    /// </summary>
    public void MakeZObjects(Graphics g) {
      foreach (game.Map map in apdat_.maps_) {
        if (map == null) continue;
        MakeZObjects(g, map);
      }
    }

    /// <summary>
    /// Queues all world objects for one map. VIEW_W and VIEW_H are swapped for the game area size
    /// so culling in the called routines uses it. The finally block restores them even if a routine
    /// throws.
    /// </summary>
    public void MakeZObjects(Graphics g, game.Map map) {
      /* back up the view size temporarily. */
      int savedViewW = VIEW_W;
      int savedViewH = VIEW_H;

      try {
        VIEW_W = GetGameWidth();
        VIEW_H = GetGameHeight();

        // Turns map coordinates into view coordinates: with VIEW_X 0 and camX_ 300, a point at x
        // 500 lands at 200.
        int offX = (VIEW_X - camX_);
        int offY = (VIEW_Y - camY_);

        MakeZMapChips(g, map, true);
        DrawBuildingChipsInfo(g, offX, offY);
        DrawElevatorCars(map, offX, offY);
        DrawHumans(map, offX, offY);
        DrawTrains(offX, offY);

        game.FukidashiSystem.GetInstance().Draw(offX, offY);
        game.EffectManager.GetInstance().Draw(offX, offY);
        apdat_.DrawCollectFukidashi(offX, offY, loopCounter_);

        if (selectedMapChip_ != null && cursorHideWait_ > 0) {
          game.MapChip selChip = selectedMapChip_.GetParent();
          game.Building building = selChip.building_;
          // The reward gauge shows only while the cursor is visible, for a building whose reward
          // value is zero or less, whose reward frame has reached 15, and whose reward type is not
          // 0.
          if (building != null && building.GetRewardValue() <= 0 && building.GetRewardFrame() >= 15 && building.GetRewardType() != 0) {
            data.ChipModel selChipModel = selChip.GetModel();
            int fdBaseX = offX + selChip.drawX_;
            // Raised by 25 plus 16 per cell of sizeHeight_ beyond the
            // first, so sizeHeight_ 3 adds 32.
            int fdBaseY = offY + selChip.drawY_ - 25 - (selChipModel.sizeHeight_ - 1) * 16;
            DrawRewardGauge(selChip, fdBaseX, fdBaseY);
          }
        }
      } finally {
        /* restore the view size. */
        VIEW_W = savedViewW;
        VIEW_H = savedViewH;
      }
    }
  }
}
