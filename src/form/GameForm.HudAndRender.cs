/*
 * Draws the game screen: the HUD layer and the dynamic layer of the scrolling map offscreen. Draw
 * registers the screen-wide drag touch, recomputes the HUD view size, clamps the zoom, and then
 * runs _draw. _draw paints the cached offscreen image, then each HUD element in a fixed order
 * inside one GL render pass, then any extra drawMethods_ delegates. After _draw, Draw registers
 * the touches queued in touchQueue_ and clears the queue. DynamicRender is the offscreen's render
 * callback. While it runs, VIEW_W/VIEW_H are set to the full game size, and it draws cursor
 * frames, z-sorted objects, the build-placement preview with affinity lines and frames, and the
 * expansion overlays.
 */
using System;
using main;
using data;
using game;
using surface;
using ext.util;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;

//  ゲーム画面
namespace form
{
	public partial class GameForm : MyFormBase 
	{
		//////////////////// 描画メソッド ////////////////////

		//  キャラクター、ビルド等描画
		public override void Draw(Graphics g)
		{
			// The base form draws first, so everything below is painted and registered after it.
			base.Draw(g);

			//  ゲーム画面全体をタッチできるようにする
			if (view_.CheckFirstTouch(19))
			{
				// When CheckFirstTouch(19) is true, touch 19 covers a 2000x2000 area starting at
				// -1000,-1000, with flags 8+32 (40), so a drag is caught even when it leaves the
				// view.
				GameView.AddTouch(
					g, 19,
					-1000, -1000, 2000, 2000,
					0, TouchOption.Drag(1,1).Flag(8+32)
				);
			}else{

				// Otherwise touch 19 covers only the view rectangle. VIEW_W/VIEW_H are recomputed
				// a few lines below, so this call uses the size from the previous frame.
				GameView.AddTouch(
					g, 19,
					VIEW_X,VIEW_Y,VIEW_W,VIEW_H,0,
					TouchOption.Drag(1,1)
				);

			}

			//  ゲーム画面のサイズ
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			// The HUD size is the game size minus the VIEW_X/VIEW_Y offsets. DynamicRender swaps
			// these fields to the full game size while it runs and restores them afterwards.
			VIEW_H = view_.GetGameHeight() - VIEW_Y;

			//  エラー箇所
			errFunc_ = 2;
			// errFunc_ stays 2 while drawing runs and is set back to -1 only at the very end. If
			// _draw throws, the rethrow skips that reset and errFunc_ keeps the value 2.
			errLine_ = 0;

			//  スケールを許容範囲に収める
			int clampedScale = main.AppData.Clamp(scale_, GetScaleMin(), GetScaleMax()) ; 
			// SetScale is called only when the value actually changes. For example, with limits
			// 50..200 and scale_ at 250, the scale becomes 200.
			if( clampedScale != scale_ ){
				SetScale(clampedScale);
			}

			// In debug builds errLine_ is logged before the exception is rethrown to the caller.
			try
			{
				_draw( g );
			}
			catch ( System.Exception ex )
			{
				if (Config.DEBUG)
				{
					kairo.unity.util.Log.Info("errLine = " + errLine_);
				}
				throw ex;
			}

			//  touchMan描画
			foreach (object[] touch in touchQueue_)
			{
				// Each queued entry is an object array in the same order as a direct AddTouch
				// call: [0] is an optional Graphics (null means use g), [1] the id, [2]..[6] the
				// ints, and [7] the TouchOption.
				GameView.AddTouch(
					(touch[0] == null) ? g : (Graphics)touch[0], (int)touch[1],
					(int)touch[2], (int)touch[3], (int)touch[4], (int)touch[5], (int)touch[6],
					(TouchOption)touch[7]
				);
			}
			// The queue is emptied after registration, so each queued touch is active for one
			// frame only and must be queued again to persist.
			touchQueue_.Clear();

			// Shortcut touches are registered after the queued touches.
			Shortcut.RegisterTouches();

			//  ゲーム画面のクリッピングを初期化する
			g.SetOrigin(0, 0);

			// This is reached only when no exception escaped, marking that drawing finished.
			errFunc_ = -1;
		}

		//  実際に描画する
		private void _draw(Graphics g)
		{
			// Every HUD element below is drawn inside this one GL pass, in call order. Each method
			// decides for itself, based on state_ and whether this form is on top, whether to draw
			// anything.
			g.BeginGLRender(true);

			//  背景
			DrawOffscreen(g);

			//  画面上部のバー
			DrawTopBar(g);

			//  表示中のフロアボタン
			DrawVisibleFloorButtons(g);

			//  新着郵便アイコン
			DrawMailIcon(g);

			//  ミニメニュー
			DrawMiniMenu(g);

			//  HOTEL / FLOOR ボタン
			DrawBuildModeButtons(g);

			//  チュートリアル
			DrawTutorialFrame(g);

			//  ポップアップ
			DrawPopup(g);

			//ミッション
			DrawMissionFrame(g);

			//  顧客レベルアップ
			DrawCustomerLevelUp(g);

			//  料金変更ポップアップ
			DrawFareUpPopup(g);

			//  フィーバーゲージ
			DrawFeverGauge(g);

			//  フィーバーボタン
			DrawFeverButton(g);

			//  フィーバーメーター
			DrawFeverMeter(g);

			//  VIPボタン
			DrawVipButton(g);

			//  手前カットボタン（エアコン等のモード）
			DrawFrontCutButton(g);

			//  パーティクル
			DrawParticles(g);

			//  撮影ボタン
			DrawCaptureButton(g);


			// Extra draw delegates run after all built-in HUD elements and before the debug info.
			foreach (DrawMethod draw in drawMethods_)
			{
				draw(g);
			}

			//  デバッグ情報
			DrawDebugInfo(g);



			g.EndGLRender(false);
		}


		/// <summary>
		/// Scales the offscreen image, which holds the static layer plus DynamicRender's output,
		/// between the HUD view rectangle and a rectangle of GetGameWidth() x GetGameHeight(). That
		/// is the size DynamicRender draws at.
		/// </summary>
		private void DrawOffscreen(Graphics g)
		{
			//  静的な描画が済んでいるOffscreen画像を描く
			g.DrawScaledImage(
				offscreen_.Image,
				VIEW_X, VIEW_Y, VIEW_W, VIEW_H,
				VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight()
			);
		}

		//  ゲーム画面最上部UI
		private void DrawTopBar(Graphics g)
		{
			// When another form is on top, the whole bar is shifted up 20 pixels. The matching
			// PopOrigin at the end of the method undoes this.
			bool isTop = apdat_.IsTopForm(this);

			if (!isTop) g.PushOrigin(0, -20, false);

			apdat_.DrawSebScale(
				g,
				VIEW_W, 0,
				apdat_.resCom_.seb[5], 0,
				128, 50
			);

			//  時間
			int sec = apdat_.save_.ints[13];
			// The stored seconds are split into hours and minutes. For example, 45000 gives hour
			// 12 and minute 30. The hour is not wrapped at 24.
			int hour = sec / 60 / 60;
			int minute = (sec / 60) % 60;
			Matrix m = new Matrix();
			// The minute hand turns 6 units per minute around the pivot (1.5, 9), so minute 30
			// gives 180.
			m.SetRotate(minute * 6, 1.5f, 9);
			g.PushMatrix(m);
			apdat_.DrawSebScale(g,
				VIEW_W - 114, 10,
				apdat_.resCom_.seb[57], 0,
				50
			);
			g.PopMatrix();
			// The hour hand turns half a unit per elapsed minute, using integer division. For
			// 12:30 that is (12*60+30)*6/12 = 375.
			m.SetRotate((hour * 60 + minute) * 6 / 12, 1.5f, 9);
			g.PushMatrix(m);
			apdat_.DrawSebScale(g,
				VIEW_W - 114, 10,
				apdat_.resCom_.seb[57], 1,
				50
			);
			g.PopMatrix();
			// The digital clock pads minutes to two digits, so 9 hours 5 minutes shows as "9:05".
			apdat_.DrawNumImage(g,
			hour.ToString() + ":" +
			(minute).ToString().PadLeft(2, '0'), 23, VIEW_W - 76, 1, 4, false, 50);


			// 客数
			apdat_.DrawNumImage(g, LT("<0>人", apdat_.map_.TotalCustomers()), 143, VIEW_W - 74,  11,  4, false, 50) ;  

			//  西暦
			apdat_.DrawNumImage(g, apdat_.GetYear() + 1, 22, VIEW_W - 50, 4, 4, false, 50);
			//  月
			apdat_.DrawNumImage(g, apdat_.save_.ints[10] + 1, 22, VIEW_W - 23, 4, 4, false, 50);

			//  季節とお金
			apdat_.DrawSebScale(g,
				VIEW_W - 1 - 15, 2,
				apdat_.resCom_.seb[120], apdat_.save_.ints[9],
				50
			);
			long money = apdat_.GetMoney();
			//  （通常状態の金額はアイコンのオフセットが 6 で、マイナスの場合は 121 になるので気を付けて）
			int numId = (money >= 0) ? 6 : 121;
			// DrawNumImage returns the drawn width. That width is used to place the money icon
			// just left of the number.
			int width = apdat_.DrawNumImage(g, LT("<0>万", Comma(money)), numId, VIEW_W - 1, 22, 4, true, 50);
			// For example, a 40-pixel-wide amount puts the 11x11 icon at VIEW_W - 2 - 40 - 11 - 1
			// = VIEW_W - 54.
			apdat_.DrawSebScale(g,
				VIEW_W - 2 - width - 11 - 1, 22,
				apdat_.resCom_.seb[21], 0,
				11, 11
			);

			//  手持ちポイント
			apdat_.DrawNumImage(g, Comma(apdat_.GetPoint()), 6, VIEW_W - 51, 37, 4, false, 50);

			//  コイン
			apdat_.DrawNumImage(g, Comma(apdat_.sysSave_.ints[16]), 6, VIEW_W - 1, 37, 4, false, 50);

			if (!isTop) g.PopOrigin();
		}

		//ビューポートのフロアボタンのスケール取得 %
		private int GetFloorButtonScale()
        {
			// A system setting chooses the floor-button zoom in percent: 150 when the setting is
			// 0, otherwise 100. All floor-button and VIP-button geometry is scaled by this value.
			if (apdat_.sysSave_.ints[29] == 0)
			{
				return 150;
			}
			else
			{

				return 100;
			}
		}

		//  表示中のフロアボタン
		private void DrawVisibleFloorButtons(Graphics g)
		{
			// Floor buttons are hidden while capturing a photo.
			if (state_ == STATE_CAPTURE)
			{
				return;
			}

			game.Map map = apdat_.map_;

			int floorNum = map.floor_.Length;

			int visFloorStep = GetFloorButtonScale();	//フロアボタンの拡大率

			int floorButtonY = VISIBLE_FLOOR_BUTTON_Y;

			// The row step is scaled with integer division, so at 150 percent it grows by half,
			// truncated.
			int step = VISIBLE_FLOOR_BUTTON_STEP * visFloorStep / 100;

			//  各階
			for (int f = floorNum - 1; f >= 0; --f)
			{
				// Only floors whose state is 2 get a button. The loop runs from the highest floor
				// index down, and floorButtonY advances only for drawn buttons, so the highest
				// listed floor sits at the top. The end cap and the cancel button are placed
				// directly below the last button drawn.
				if (map.GetFloorState(f) == 2)
				{
					DrawVisibleFloorToggleButton(g, f, VIEW_W, floorButtonY);
					floorButtonY += step;
				}
			}

			//  フロアボタンの下端
			IntExtensions.DrawSebScaleLine(
				apdat_.resGame_, g,
				VIEW_W,
				floorButtonY,
				12,
				7,
				1,
				visFloorStep
			);

			//フロアを「取り消す」ボタン
			GameView.AddButton(
				g, 2,
				VIEW_W - 25, floorButtonY,
				25, VISIBLE_FLOOR_BUTTON_STEP,
				9, 12, 7, 0, -1, new int[] { 20, 0, 0, 10 }
			);

		}


		//  表示しているフロアのボタン
		//  floor := フロア番号
		//  x,  y := ボタンの右上座標
		private void DrawVisibleFloorToggleButton(Graphics g, int floor, int x, int y)
		{

			// x is the right edge of the button. The touch registered at the end of this method
			// ORs the floor index into its last argument, 0x170000 | floor.
			game.Map map = apdat_.map_;
			MapData mapData = apdat_.mapList_[map.dataId_];

			// The sprite frame comes from the map's bottom floor plus the index plus 2.
			// visibleFloor_ selects the on/off variant.
			int realFloor = mapData.bottomFloor_ + floor + 2;
			int visFloorStep = GetFloorButtonScale();	//フロアボタンの拡大率

			//  表示するフロアのトグル
			//  フロアボタンを描く
			IntExtensions.DrawSebScaleLine(
				apdat_.resGame_, g,
				x, y,
				12,
				realFloor,
				visibleFloor_[floor] ? 1 : 0,
				visFloorStep
			);

			//拡大ボタン押したら拡大処理
			if (state_ == STATE_EXPAND)
			{
				//  フロアを広げるときの描画用

				int baseX = visibleFloor_[floor] ? 25 : 18;
				// The expand marker sits further left when the floor is visible (25 rather than 18
				// before scaling).
				baseX = baseX * visFloorStep / 100;
				int fh = 28 * visFloorStep / 100;

				// The marker jitters by one pixel, switching every 10 ticks of loopCounter_.
				int fX = x - baseX - fh + 4 + (loopCounter_ / 10) % 2;
				int fY = y;
				
				IntExtensions.DrawSebScale(
				apdat_.resGame_, g,
					fX, fY, 57, 0, visFloorStep
				);

				// These offsets truncate toward zero: at 150 percent, -9 becomes -13 and 2 becomes
				// 3.
				int numX = -9 * visFloorStep / 100;
				int numY = 2 * visFloorStep / 100;

				//  フロア追加分の数を表示する
				if (expandMode_ == EXPAND_MODE_EXPAND)
				{
					// In expand mode the badge shows the expandable-area count for this floor; in
					// add-area mode it shows the addable-area count.
					apdat_.DrawNumImage(
						g,
						map.GetExpandableAreaNum(floor), 26, fX + fh + numX, fY + numY, 4, false, visFloorStep
					);
				}

				//  段数を表示する
				else if (expandMode_ == EXPAND_MODE_ADD_AREA)
				{
					apdat_.DrawNumImage(
						g,
						map.GetAddableAreaNum(floor), 26, fX + fh + numX, fY + numY, 4, false, visFloorStep
					);
				}
			}

			//  チュートリアルの対象なら指を示す
			TutorialManager tutorial = TutorialManager.GetInstance();
			// The animated finger is shown only when the active tutorial targets type 3, which is
			// floor buttons.
			if (tutorial.IsTutoring() && tutorial.GetTargetType() == 3)
			{
				int fingerX = -33 * visFloorStep / 100;
				int fingerY = 7 * visFloorStep / 100;

				//センター指
				IntExtensions.DrawSebScale(
						apdat_.resCom_, g,
						x + fingerX, y + fingerY, 4,
						loopCounter_, visFloorStep
					);
			}

			//  フロアボタンのタッチ領域
			GameView.AddTouch(
				g, 3,
				x - 30, y, 30, VISIBLE_FLOOR_BUTTON_STEP,
				0x170000 | floor
			);
		}


		//  ホテル、フロアボタン
		private void DrawBuildModeButtons(Graphics g)
		{
			// These shortcuts exist only in build and replace states.
			if (state_ != STATE_BUILD && state_ != STATE_REPLACE)
			{
				return;
			}

			g.PushOrigin(0, 0, false);

			Seb seb = apdat_.resGame_.seb[2];
			int maxFrame = seb.GetMaxFrame();
			// Each frame of sprite 2 contributes half its sprite width and height. The summed
			// half-widths give the row width used for centering.
			int[] widthArr = new int[seb.GetMaxFrame()];
			int[] heightArr = new int[seb.GetMaxFrame()];
			for (int i = 0; i < maxFrame; ++i)
			{
				widthArr[i] = seb.GetSprite(i, 0)[4] / 2;
				heightArr[i] = seb.GetSprite(i, 0)[5] / 2;
			}
			int width = 0;
			for (int i = 0; i < maxFrame; ++i)
			{
				width += widthArr[i];
			}

			// The row is centered horizontally and sits 25 pixels above the bottom, based on the
			// first frame's height.
			int drawX = (VIEW_W - width) / 2;
			int drawY = VIEW_H - heightArr[0] - 25;

			// Each pair holds a Shortcut.Type value and the argument passed to AddShortcut. Type 0
			// leaves an empty slot of that frame's width. Rows are indexed by frame number.
			int[][] buildModeButtons = new int[][] { 
				new int[] { 0, 21 }, 
				new int[] { 1, 1 },
				new int[] { 2, 20 }
			};

			data.ChipModel model = apdat_.chipModels_[buildNo_];
			for (int i = 0; i < maxFrame; ++i)
			{
				int w = widthArr[i];
				int h = heightArr[i];
				Shortcut.Type type = (Shortcut.Type)buildModeButtons[i][0];

				//  先頭は空き
				if (buildModeButtons[i][0] == 0)
				{
					drawX += w;
				}
				else
                {
					Shortcut.AddShortcut(g, type, drawX, drawY, buildModeButtons[i][1], false, null);
					drawX += w;
				}
			}

			g.PopOrigin();
		}

		//ポップアップ描画
		private void DrawPopup(Graphics g)
        {
			if(state_ == STATE_CAPTURE || !apdat_.IsTopForm(this))
            {
				return;
            }

			// The popup baseline starts at the view bottom. It drops by the building-info offset
			// while that box is shown and rises 32 pixels during a mission so it clears the
			// mission frame.
			int y = VIEW_H;
			
			//建築情報BOX表示中はずらす
			if(IsBuildingInfoShow())
            {
				y += GetBuildingInfoOffsetY();
			}
			
			//ミッション中は上にずらす
			if (state_ == STATE_MAIN && MissionManager.GetInstance().IsChallenging())
			{
				y -= 32;
			}

			PopupSystem.GetInstance().Draw(g, y);
		}

		//ミッション進行状況描画
		public void DrawMissionFrame(Graphics g)
        {
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}

			MissionManager mission = MissionManager.GetInstance();
			if(!mission.IsChallenging())
            {
				return;
            }

			//  下
			int x = 8;
			// The mission frame sits 32 pixels above the bottom and follows the building-info
			// offset, just like the popups do.
			int y = view_.GetGameHeight() - 32;

			//建築情報BOX表示中はずらす
			if (IsBuildingInfoShow())
			{
				y += GetBuildingInfoOffsetY();
			}

			//  背景
			apdat_.resCom_.DrawSeb(g, x, y, 131);

			//  ミッションゲージ
			g.PushFont(10);
			mission.DrawProgressGauge(g, x + 15, y + 4);

			// The returned width of the date text places separator sprite 132 right after it.
			int nextDayTimeWidth = apdat_.DrawNumImage(g,
				apdat_.GetRealMonth() + "/" + apdat_.GetRealDay(),
				133,
				x + 5, 
				y + 1,
				1,
				false,
				100
			);

			apdat_.resCom_.DrawSeb(g,
				x + 5 + nextDayTimeWidth + 1,
				y + 1,
				132
			);

			g.SetColor(AppData.ColorWhite);
			g.DrawString(mission.MakeTodayMissionTermText(), x + 113, y + 18, 2);
			g.PopFont();

			//  ボタン
			apdat_.resCom_.DrawSeb(g, x + 222, y - 3, 134);
			GameView.AddButton(g, 0, x + 222, y - 3, 7, 7, 3, 134, 0, 0, -1, null);
		}

		//  チュートリアル枠
		private void DrawTutorialFrame(Graphics g)
		{
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}

			TutorialManager manager = TutorialManager.GetInstance();
			if(!manager.IsTutoring())
            {
				return;
            }

			//  下
			int x = 10;
			// The tutorial frame is anchored 48 pixels above the bottom edge.
			int y = view_.GetGameHeight() - 48;

			//  フレーム
			manager.Draw(g, x, y);
		}

		//  レベルアップ表示
		private void DrawCustomerLevelUp(Graphics g)
		{
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}

			apdat_.DrawCustomerLevelUpPopup(g);
			
		}

		//  料金変更表示
		private void DrawFareUpPopup(Graphics g)
		{
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}

			apdat_.DrawFareUpPopup(g);
			
		}

		//フィーバーゲージ
		public void DrawFeverGauge(Graphics g)
		{
			// The gauge is drawn in every state except photo capture.
			if (state_ == STATE_CAPTURE)
			{
				return;
			}

			//常時描画
			int x = view_.GetGameWidth();
			int y = 50;
			apdat_.game_.DrawFeverGauge(g, x, y);
		}

		//  フィーバーボタン
		public void DrawFeverButton(Graphics g)
		{
			int x = view_.GetGameWidth() - 58 + 7;
			int y = 60;

			// Unlike the gauge, the fever button is drawn in every state. During fever time it
			// bobs one pixel every 10 ticks.
			if (apdat_.game_.IsFeverTimeZone())  // フィーバー時はボタンを振動させる
			{
				y += (loopCounter_ / 10) % 2;
			}
			apdat_.game_.DrawFeverButton(g, x, y);
		}
		//フィーバー残量メータ
		public void DrawFeverMeter(Graphics g)
		{
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}

			// The meter is centered assuming a width of 100.
			int x = (view_.GetGameWidth() - 100) / 2;
			int y = 55;
			apdat_.game_.DrawFeverMeter(g, x, y);
		}

		//パーティクル
		public void DrawParticles(Graphics g)
		{
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}

			ParticleSystem ps = ParticleSystem.GetInstance();
			ps.Draw(g);
		}
		
		//デジカメボタン
		public void DrawCaptureButton(Graphics g)
		{
			// The shutter button appears only in capture state, before a shot has been taken, and
			// when this form is on top.
			if (captured_ || state_ != STATE_CAPTURE || !apdat_.IsTopForm(this)) // 未撮影時のみ
			{
				return;
			}

			int x;
			int y;

			x = (view_.GetGameWidth() - 94) / 2;
			y = view_.GetGameHeight() - 24 - 2; // 下から２px上げて描画

			// タッチ範囲に余白をつける
			TouchOption tOpt = TouchOption.Create().Margin(10, 10, 10, 10);
			// A 10-pixel margin on every side enlarges the tap area beyond the 94-pixel-wide
			// button.
			SubForm.DrawButton(g, "撮影", x, y, 94, 5, 0x10014, tOpt);

		}

		//  VIPボタン
		private void DrawVipButton(Graphics g)
		{
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}

			game.Map map = apdat_.map_;
			Human vip = map.SearchVip();
			if (vip == null)
			{
				return;
			}

			int floorNum = map.floor_.Length;

			int visFloorStep = GetFloorButtonScale();	//フロアボタンの拡大率
			int step = VISIBLE_FLOOR_BUTTON_STEP * visFloorStep / 100;

			int x = VIEW_W;
			// The VIP button goes below the whole floor-button column. It uses the total floor
			// count plus one step, not the number of visible buttons, so its position does not
			// depend on floor states.
			int y = VISIBLE_FLOOR_BUTTON_Y + step * (floorNum + 1) + 5;

			apdat_.resGame_.DrawSebAnchor(
				g,
				x, y,
				68, 4
			);
			// Clipping to 40x23 shows only the upper part of the VIP character inside the button.
			g.ClipRect(VIEW_W - 40, y, 40, 23, true);
			apdat_.DrawHuman(g, x - 9, y + 28, 2, 0, vip.GetCharacter(), 100, -1);
			g.PopClip();

			//  VIPを移動する
			GameView.AddButton(g, 3, x - 40, y, 40, 26, 9,
				68, 0, 0, -1, new int[] { 10, 0, 0, 10 }
			);
		}

		//  手前カットボタン
		private void DrawFrontCutButton(Graphics g)
		{
			if ((state_ != STATE_BUILD && state_ != STATE_REPLACE && state_ != STATE_DESTRUCT) || !apdat_.IsTopForm(this))
			{
				return;
			}

			// Frame 1 indicates that front-cut mode is on.
			int frame = isFrontCut_ ? 1 : 0;

			g.PushOrigin(0, 0, false);

			apdat_.resGame_.DrawSeb(g,
				2, 2,
				69, frame
			);
			GameView.AddButton(g, 4, 2, 2, 32, 32,
				9, 69, frame, 0, -1, null
			);

			g.PopOrigin();
		}

		//  ピンチスケール中か
		private void DrawPinchScaleForDebug(Graphics g)
		{
			if (formMan_.IsPause())
			{
				return;
			}
			if (surface.GamePad.GetInstance().hide_)
			{
				return;
			}

			if (!Config.DEBUG)
			{
				return;
			}

			// The overlay stays visible while pinching and for PinchScaleHideFrame frames
			// afterwards.
			if (!isPinch_ && pinchScaleFrame_ >= PinchScaleHideFrame)
			{
				return;
			}

			// isPinch_ is cleared on every draw, so it must be set again for the overlay to stay
			// beyond the hide timer.
			isPinch_ = false;
			g.ClearClip();
			// This fills a half-transparent black box behind the zoom percentage.
			g.SetRenderMode(1, 128, 128);
			g.SetColor(0, 0, 0);
			g.FillRect(0, 14, 25, 14 );
			g.SetRenderMode();
			g.SetColor(255, 255, 255);

			g.DrawString(scale_ + "%",  25, 15 ,4);
		}

		//  タップした位置表示（デバッグ）
		private void DrawTouchedPosForDebug(Graphics g)
		{
			if (!Config.DEBUG)
			{
				return;
			}

			// Nothing is shown until a chip has been tapped.
			if (touchedChip_ == null)
			{
				return;
			}

			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);

			//タッチしたマップチップの位置情報
			g.DrawStringBold(
				touchedChip_.floor_ + ", (" + touchedChip_.xi_ + ", " + touchedChip_.yi_ + "), " + touchedChip_.landId_ + ", " + touchedChip_.GetModel().name_,
				0, view_.GetGameHeight() - 20, AppData.ColorBlack
			);
			g.PopFont();
		}


		//  静的描画を強制更新する
		public void UpdateStaticRender()
		{
			// DynamicRender reads this flag, re-renders the static layer once, and clears the
			// flag.
			isUpdateStaticRender_ = true;
		}

		//  Offscreenのレイアウト情報を返すデリゲートメソッド. 
		private void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			//  最小スケール時の画面サイズを返す
			width = view_.GetGameWidth() * 100 / GetScaleMin() + 1;
			// The offscreen is sized for the smallest zoom, plus 1. For example, width 480 at
			// minimum scale 50 gives 480*100/50+1 = 961.
			height = view_.GetGameHeight() * 100 / GetScaleMin() + 1;

			format = Image.Format.ARGB_8888;
			filterMode = Image.Filter.NEAREST;
		}

		//  Offscreenの動的レイヤーを描画するデリゲートメソッド. 
		//  戻り値 : 描画更新した場合は true、無変更の場合は false. 
		private bool DynamicRender(Graphics g, Offscreen offscreen)
		{
			// Redrawing is skipped only when nothing requested it, the offscreen already has
			// content, and the form is inactive. In that case false reports that nothing changed.
			if (!shouldDraw_ && !offscreen.IsEmpty && !Active())
			{
				return false;
			}

			g.SetClipEnable(false);

			//  カメラX座標.
			int offsetX = VIEW_X - camX_;
			//  カメラY座標.
			int offsetY = VIEW_Y - camY_;

			//  背景（空）.
			DrawBackground(g, offscreen);

			//  静的背景部分の描画.
			offscreen.SetStaticsTransform(offsetX, offsetY, 0, 1, 1);
			// The static layer is rebuilt only when UpdateStaticRender has requested it.
			if (isUpdateStaticRender_)
			{
				isUpdateStaticRender_ = false;
				offscreen.RenderStatics();
			}

			//  ゲーム画面サイズを変更する
			int tempW = VIEW_W;
			int tempH = VIEW_H;
			// The finally block restores the HUD size even if drawing throws. Helpers called
			// inside see VIEW_W/VIEW_H as the full game size.
			try
			{
				VIEW_W = GetGameWidth();
				VIEW_H = GetGameHeight();

				//  マップチップカーソル
				MapChip selChip = GetCursorChip(
					state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT
				);

				// The cursor is enabled only in build, destruct, replace and chip-select states.
				bool cursorEnabled = (selChip != null);
				if (cursorEnabled && state_ == STATE_BUILD)
				{
					// Both counters cycle 0..19 only while a build cursor exists. buildBlinkWait_
					// below 10 shows the preview, so it blinks at a half-duty cycle.
					buildBlinkWait_ = (buildBlinkWait_ + 1) % 20;
					buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
				}

				//  ZSortObjectを表示座標順にソート

				apdat_.ClearZSortObjects();  

				if (selChip != null)
				{
					ChipModel chipModel = selChip.GetModel();
					int floor = selChip.floor_;
					int cw = chipModel.sizeWidth_;
					int ch = chipModel.sizeHeight_;
					MapChip rootChip = selChip;

					// A chip that belongs to a building uses the building's root chip and the
					// dimensions of its mapchips grid instead of the chip model's size.
					if (selChip.building_ != null)
					{
						rootChip = selChip.building_.mapchip_;

						//  建物のサイズを使う
						cw = selChip.building_.mapchips_[0].Length;
						ch = selChip.building_.mapchips_.Length;
					}

					// The frame origin is the top-left cell. For example, root xi 10 with width 3
					// gives x = 8.
					int x = rootChip.xi_ - cw + 1;
					int y = rootChip.yi_ - ch + 1;

					DrawSelectFrame(g, floor, x, y, cw, ch, cursorEnabled, offsetX, offsetY);
				}

				MakeZObjects(g);
				apdat_.Zsort();
				apdat_.DrawZSortObjects(g);

				//ベースレイヤの深度を超えたレイヤに描画する
				MeshManager meshManager = g.GetMeshManager();
				// Overlays go on a depth layer past the deepest z-sorted layer so they appear
				// above the objects.
				meshManager.SetDepthLayer(apdat_.depthLayerMax_ + 1);

				if (apdat_.GetPriority() == 0)
				{
					DrawOverlayTopAlpha(g);
				}

				game.Map map = apdat_.maps_[0];

				//  通常モード
				if (state_ == STATE_MAIN)
				{
					if (selChip != null)
					{
						DrawBuildingButtons(g, selChip, false, offsetX, offsetY);
					}
				}

				//  建築モード/建て替えモード
				else if (state_ == STATE_BUILD || state_ == STATE_REPLACE)
				{
					if (selChip != null)
					{

						ChipModel model = apdat_.chipModels_[buildNo_];
						// Stairs use paired frames, so the direction is doubled. The upper part is
						// then drawn with frame dir+1. Floor chips take their frame from the map
						// instead.
						int dir = main.AppData.ClampMin(buildDir_, 0);

						if (model.type_ == ChipModel.TYPE_STAIR)
						{
							dir = buildDir_ * 2;
						}
						else if (model.type_ == ChipModel.TYPE_FLOOR)
						{
							dir = map.GetFloorChipFrame(selChip.floor_);
						}

						int height = selChip.GetModel(false).height_;

						//  周辺の建物.
						java.util.Vector<Building> buildings = map.GetAroundBuildings(
							selChip.floor_, selChip.xi_, selChip.yi_,
							model.sizeWidth_, model.sizeHeight_, 2, false
							, -1, null
						);

						//  周辺の建物から受けるアフィニティ
						foreach (Building building in buildings)
						{
							// The building being replaced is ignored, since it will not neighbor
							// the new one.
							if (state_ == STATE_REPLACE && building == replaceBuilding_)
							{
								continue;
							}
							AffinityData affinity = apdat_.SearchChipModelAffinity(building.model_.id_, model.id_);
							if (affinity == null)
							{
								continue;
							}

							bool isPositive = (AffinityData.GetValue(affinity, 2) > 0);

							//  アフィニティ対象が置かれているチップ
							MapChip targetChip = building.mapchip_;
							int frame;
							if (isPositive)
							{
								frame = 3;
							}
							else
							{
								frame = 4;
							}
							DrawSelectFrame(g, targetChip.floor_, targetChip.xi_, targetChip.yi_, frame, offsetX, offsetY - targetChip.GetModel(false).height_);

							//  アフィニティの線
							DrawBallLine(g, selChip.drawX_ + 30, selChip.drawY_ + 15 - height, targetChip.drawX_ + 30, targetChip.drawY_ + 15 - targetChip.GetModel(false).height_, offsetX, offsetY, isPositive ? 1 : 2);
						}
						// Bit 1 records a positive affinity and bit 2 a negative one, both given
						// by the new model to its neighbors.
						int auraFrame = 0;

						//設置時に自分が与えるアフィニティ
						foreach (Building building in buildings)
						{
							if (state_ == STATE_REPLACE && building == replaceBuilding_)
							{
								continue;
							}
							// The argument order is the reverse of the first loop, so this looks
							// up the new model's effect on each neighbor. Positive lines use frame
							// 0 here.
							AffinityData affinity = apdat_.SearchChipModelAffinity(model.id_, building.model_.id_);
							if (affinity == null)
							{
								continue;
							}

							bool isPositive = (AffinityData.GetValue(affinity, 2) > 0);
							if (isPositive)
							{
								auraFrame |= 1;
							}
							else
							{
								auraFrame |= 2;
							}

							//  アフィニティの線

							MapChip targetChip = building.mapchip_;
							DrawBallLine(g, selChip.drawX_ + 30, selChip.drawY_ + 15 - height, targetChip.drawX_ + 30, targetChip.drawY_ + 15 - targetChip.GetModel(false).height_, offsetX, offsetY, isPositive ? 0 : 2);
						}

						//  アフィニティ影響フレーム
						if (auraFrame != 0)
						{
							int frame;

							// Having both kinds picks frame 12, only positive picks 11, and only
							// negative picks 8.
							if (BitUtil.Check(auraFrame, 1) && BitUtil.Check(auraFrame, 2))
							{
								frame = 12;
							}
							else if (BitUtil.Check(auraFrame, 1))
							{
								frame = 11;
							}
							else
							{
								frame = 8;
							}

							DrawSelectFrame(g, selChip.floor_, selChip.xi_, selChip.yi_, frame, offsetX, offsetY - height + 35);
						}

						//  周囲に効果のある建物の範囲マーカー
						if (model.IsAroundParamUp())
						{
							// Range markers show frame 2 on cells of visitable, buildable
							// buildings (excluding the one being replaced) and frame 6 everywhere
							// else.
							java.util.Vector<MapChip> chips = map.GetAroundMapChips(selChip.floor_, selChip.xi_, selChip.yi_, model.sizeWidth_, model.sizeHeight_, 1, -1);
							foreach (MapChip chip in chips)
							{
								Building building = chip.building_;
								int frame;
								if (building != null && building != replaceBuilding_ && building.model_.Check(ChipModel.FLAG_VISIT) && building.model_.Check(ChipModel.FLAG_BUILD_ENABLE))
								{
									frame = 2;
								}
								else
								{
									frame = 6;
								}
								DrawSelectFrame(g, chip.floor_, chip.xi_, chip.yi_, frame, offsetX, offsetY - chip.GetModel(false).height_);
							}
						}

						//  建築シミュレート表示
						bool drew = false;
						// drew stays false during the hidden half of the blink, or when
						// DrawBuildChipModel skips the preview.
						if (buildBlinkWait_ < 10)
						{
							drew = DrawBuildChipModel(g, selChip, model, offsetX, offsetY, height, dir);
						}

						//  建築領域
						int frameNo = 9;
						//重複チェック
						int[] size = GetBuildArea(selChip, model, false);
						// flags[0] is the current floor and flags[1] the upper floor. The upper
						// flag defaults to true so single-floor models pass. Elevators fill both
						// flags from one check.
						bool[] flags = new bool[] { false, true };

						if(model.type_ == ChipModel.TYPE_ELEVATOR)
	                    {
							flags = IsBuildElevatorPossible(selChip.floor_, size);
						}
						else
						{
							//  建築可能かチェック
							flags[0] = IsBuildPossible(buildNo_, selChip.floor_, size);

							//  階をまたぐ場合は上の階も建築可能かチェック
							if (model.type_ == ChipModel.TYPE_STAIR)
							{
								int[] size2 = GetBuildArea(selChip, model, true);
								flags[1] = IsBuildPossible(buildNo_, selChip.floor_ + 1, size2);
							}
						}

						if (!flags[0])
						{
							// Frame 10 marks an area where building is not allowed. Frame 9 marks
							// an allowed one.
							frameNo = 10;  //  不可能建築領域（赤フレーム）
						}

						DrawSelectFramesInArea(g, size, selChip.floor_, frameNo, offsetX, offsetY - height);

						//  上の階に伸びる建物
						if ((drew && model.type_ == ChipModel.TYPE_STAIR) || model.type_ == ChipModel.TYPE_ELEVATOR)
						{
							// The offset moves from the selected cell to the cell where the stair
							// or elevator reaches the next floor.
							int[] direction = game.Map.GetUpFloorStairOffset(model, buildDir_);

							int offX = direction[0];
							int offY = direction[1];

							int[] pos = map.GetCellCenter(selChip.xi_ + offX, selChip.yi_ + offY);

							if (buildBlinkWait_ < 10)
							{
								if (model.type_ == ChipModel.TYPE_STAIR)
								{
									//  階段の上の部分を描画する
									apdat_.resChip_.DrawSeb(
										g,
										pos[0] - 30 + offsetX,
										pos[1] - 15 + offsetY - game.Map.GetFloorHeight(selChip.floor_ + 1) + (12 - height),
										model.seb_, dir + 1
									);
								}
								else if (model.type_ == ChipModel.TYPE_ELEVATOR)
								{
									apdat_.resChip_.DrawSeb(
										g,
										pos[0] - 30 + offsetX,
										pos[1] - 15 + offsetY - game.Map.GetFloorHeight(selChip.floor_ + 1) + (12 - height),
										model.seb_, dir, 0
									);
									// Elevators draw layers 0 and 2 of their frame, both here and
									// in DrawBuildChipModel.
									apdat_.resChip_.DrawSeb(g,pos[0] - 30 + offsetX,
										pos[1] - 15 + offsetY - game.Map.GetFloorHeight(selChip.floor_ + 1) + (12 - height),
										model.seb_, dir, 2
									);
								}
							}

							//  上の階の建築領域
							frameNo = 9;

							// The upper-floor area is recomputed and framed with flags[1].
							size = GetBuildArea(selChip, model, true);

							if (!flags[1])
							{
								frameNo = 10;
							}

							DrawSelectFramesInArea(g, size, selChip.floor_ + 1, frameNo, offsetX, offsetY - height);
						}

						//  フロアラベル
						DrawFloorLabel(
							g,
							selChip.floor_,
							selChip.drawX_ + 30 + offsetX,
							selChip.drawY_ + 29 - selChip.GetModel(false).height_ - 5 + offsetY
						);

						//  建物情報ボタン/建物移設ボタン
						DrawBuildingButtons(g, selChip,(flags[0] && flags[1]), offsetX, offsetY);

						//  在庫数
						if (state_ == STATE_BUILD && !model.IsInfinity())
						{
							int remainStock = model.GetBuildStock();

							int x = selChip.drawX_ - 7 + 60 + offsetX;
							// The stock badge rises 29 pixels for each extra row of the model's
							// height.
							int y = selChip.drawY_ - 8 - selChip.GetModel(false).height_ - (model.sizeHeight_ - 1) * 29 + offsetY;
							apdat_.DrawNumImage(g, LT("×<0>", remainStock), 78, x, y, 2, false, 100);
						}

						//  向きフレーム
						if (!model.Check(ChipModel.FLAG_ROTATE_NO))
						{
							int drawX = selChip.drawX_ + 30;
							int drawY = selChip.drawY_ + 15;

							// The arrow offset depends on the direction. For example, direction 0
							// on a 2x2 model moves it by 15+15 = 30 right and 7+22 = 29 up.
							if (buildDir_ == 0)
							{
								drawX += 15;
								drawY -= 7;

								drawX += (model.sizeWidth_ - 1) * 30 / 2;
								drawY -= (model.sizeHeight_ - 1) * 22;
							}
							else if (buildDir_ == 1)
							{
								drawX += 15;
								drawY += 7;

								drawX += (model.sizeWidth_ - 1) * 30 / 2;
								drawY -= (model.sizeHeight_ - 1) * 15 / 2;
							}
							else if (buildDir_ == 2)
							{
								drawX -= 15;
								drawY += 7;

								drawX -= (model.sizeWidth_ - 1) * 30 / 2;
								drawY -= (model.sizeHeight_ - 1) * 15 / 2;
							}
							else if (buildDir_ == 3)
							{
								drawX -= 15;
								drawY -= 7;

								drawX -= (model.sizeWidth_ - 1) * 30 / 2;
								drawY -= (model.sizeHeight_ - 1) * 22;
							}

							drawX += offsetX;
							drawY += offsetY;

							// The arrow is lifted by the height of the chip's model, matching the
							// other overlays.
							drawY -= selChip.GetModel(false).height_;

							apdat_.resGame_.DrawSeb(g,
								drawX, drawY,
								55, buildDir_
							);
						}
					}
				}

				//  ルート選択メッセージ
				DrawRouteSelectionMessage(g, offsetX, offsetY);

				//  ExpandableArea選択.
				DrawExpandableAreas(g, offsetX, offsetY);

				DrawPlatformExpandableAreas(g, offsetX, offsetY);

				DrawFloorExpandableAreas(g, offsetX, offsetY);

				DrawExpandConstructGauge(g, offsetX, offsetY);

				DrawPlatformDirSelection(g, offsetX, offsetY);

				DrawFingerCursor(g, selChip, offsetX, offsetY);

				DrawPresentPopup(g, offsetX, offsetY);

				//  走行中の列車の乗客数を表示
				if (state_ == STATE_MAIN && apdat_.save_.ints[50] == 0)
				{
					TrainManager.GetInstance().DrawRunningTrainsPassengerNum(g, offsetX, offsetY);
				}
			}
			finally
			{
				//  ゲーム画面サイズを元に戻す
				VIEW_W = tempW;
				VIEW_H = tempH;
			}

			return true;
		}

		//  選択中の位置に建物を仮表示する
		//  frame := 現在設置しようとしているフレーム番号
		private bool DrawBuildChipModel(Graphics g, MapChip selChip, data.ChipModel buildModel, int offX, int offY, int h, int frame)
		{
			// The preview is drawn relative to the selected chip, but the check uses the parent
			// chip's building.
			MapChip parent = selChip.GetParent();
			Building building = parent.building_;

			//  建築中の建物が対象と同じだったら建設シミュレートは行わない
			if (building != null)
			{
				// If that building is already wanted or under construction with the same model and
				// direction, the preview is skipped and false is returned. Stair frames are halved
				// first so they compare against buildDir_.
				if (building.IsWanted() || building.IsConstructing())
				{
					//  向き
					int dir = building.frame_;
					if (building.model_.type_ == ChipModel.TYPE_STAIR)
					{
						dir /= 2;
					}

					if (building.model_.id_ == buildNo_ && dir == buildDir_)
					{
						return false;
					}
				}
			}

			//  建物を表示する
			ChipModel chipModel = buildModel;
			if (buildModel.type_ == ChipModel.TYPE_ELEVATOR)
            {
				apdat_.resChip_.DrawSeb(g,
					selChip.drawX_ + offX,
					selChip.drawY_ + offY - h,
					chipModel.seb_, frame, 0
				);
				apdat_.resChip_.DrawSeb(g,
					selChip.drawX_ + offX,
					selChip.drawY_ + offY - h,
					chipModel.seb_, frame, 2
				);
			}
			else
            {
				Seb seb = apdat_.resChip_.seb[chipModel.seb_];
				int layers = seb.GetLayersNum();
				for (int l = 0; l < layers; ++l)
				{
					int[] info = seb.GetSprite(frame, l);
					// Layers whose sprite info[1] is negative are skipped.
					if (info[1] < 0)
					{
						continue;
					}
					apdat_.resChip_.DrawSeb(g,
						selChip.drawX_ + offX,
						selChip.drawY_ + offY - h,
						chipModel.seb_, frame, l
					);
				}
			}

			return true;
		}

		
		private void DrawBallLine(Graphics g, int sx, int sy, int ex, int ey, int offX, int offY, int frame)
		{
			// Six dots are placed at steps 0 through 5 of a 5-step Graph.Easing interpolation, so
			// both endpoints get a dot.
			for (int i = 0; i < 6; ++i)
			{
				int x = Graph.Easing(sx, ex, 5, i, 0);
				int y = Graph.Easing(sy, ey, 5, i, 0);
				apdat_.resGame_.DrawSeb(g,
					x + offX, y + offY,
					59, frame
				);
			}
		}
	}
}
