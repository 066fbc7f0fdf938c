/*
 * Runs the main map screen: per frame, Update handles autosave, forms queued for later, soft-label
 * shortcuts and the mini menu, then calls _update once or several times depending on high-speed
 * mode, debug keys and frame skipping. Each _update tick first acts on a closed dialog left in
 * dialog_, eases the cursor toward a caught target, advances the game simulation, and then
 * branches on state_ for build, destruct, expand, platform, chip-select or capture input.
 * UpdateDrawMapChips sorts the chips of visible floors into dynamic and static draw lists, and
 * SetCursor keeps the cursor and camera inside the map view. Init must run before Update, because
 * it creates those lists, the shared offscreen with its blur, and the visibleFloor_ flags.
 */
using System.Threading;

using kairo;

using ext.util;
using main;
using data;
using game;
using java.util;
using UnityEngine;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using System;
using kairo.common;
using kairo.common.cfg;
using kairo.unity.m3d4.util3d;
using kairo.unity.util;
using kairo.unity.graphics;

namespace form
{
    public partial class GameForm : MyFormBase
    {
        /// <summary>
        /// The body is empty; every per-screen field that needs a starting value is set in Init
        /// instead.
        /// </summary>
        public GameForm():base(2)
        {
        }

        //-------------- Data -------------------------------
        public int state_;
        /// <summary>
        /// Mode values for state_. _update has branches for main, build and replace (which share
        /// one), destruct, expand, platform, chip select and capture; STATE_BUILD_ROAD gets no
        /// branch there, and STATE_CATCH only drives the cursor easing block.
        /// </summary>
        public const int STATE_MAIN = 0;
        public const int STATE_BUILD = 1;
        public const int STATE_BUILD_ROAD = 2;
        public const int STATE_DESTRUCT = 3;
        public const int STATE_CATCH = 4;
        public const int STATE_EXPAND = 5;//拡張
        public const int STATE_PLATFORM = 6;//段作成
        public const int STATE_REPLACE = 7;
        public const int STATE_CHIP_SELECT = 8;
        public const int STATE_CAPTURE = 9;

        /// <summary>
        /// Update sets errFunc_ to 1 before its shortcut and simulation section and back to -1 only
        /// when it reaches its last lines, so early returns in between leave 1 showing here.
        /// </summary>
        public override string ToString()
        {
            return "GameForm: " + state_ + ", " + errFunc_ + ", " + errLine_;
        }

        /// <summary>
        /// Values put in dialog_.dialogId_, counting down from 100 so each is distinct; _update
        /// checks the id of a closed dialog to decide what to do with its result.
        /// </summary>
        private const int DLGID_TESTLIMIT = 100;
        private const int DLGID_GET_TIME_FAILED = 99;
        private const int DLGID_STOCK_DOWN = 98;

        private const int DLGID_SITE_BANNER = 97;
        private const int DLGID_ADD_PLATFORM = 96;
        private const int DLGID_EXPAND_PLATFORM = 95;
        private const int DLGID_EXPAND_FLOOR_AREA = 94;
        private const int DLGID_BUILD_COIN = 93;
        private const int DLGID_EXPAND_SPEED_UP = 92;
        private const int DLGID_MISSION_SUSPEND = 91;


        /// <summary>
        /// Two groups of four RGB triples, each channel in the 0–255 range.
        /// </summary>
        private readonly int[][][] TIME_ZONE_COLORS = new int[][][]{
            new int[][]{
            new int[]{255,240,230},
            new int[]{255,255,255},
            new int[]{245,220,180},
            new int[]{45,75,120}
            },
            new int[][]{
            new int[]{140,235,255},
            new int[]{140,220,255},
            new int[]{240,170,110},
            new int[]{45,45,85}
            }
        };

        /// <summary>
        /// PinchScaleHideFrame is the ceiling for pinchScaleFrame_: Init starts the counter there,
        /// and Update counts it back up to this value one frame at a time while no pinch is active.
        /// </summary>
        public const int PINCH_SCALE_PADDING = 40;
        private const int PinchScaleHideFrame = 40;

        /// <summary>
        /// The catch and build-track easing block resets cursorHideWait_ to this value on every
        /// tick it runs.
        /// </summary>
        public const int CURSOR_HIDE_WAIT = 40;

        /// <summary>
        /// buildNo_ indexes apdat_.chipModels_; buildDir_ cycles 0 to 3, or toggles between 1 and 2
        /// for models flagged FLAG_TWO_DIR.
        /// </summary>
        private int buildNo_;
        private int[][] buildPerFloor_;
        private bool[][] buildPermissions_;
        private int[][] buildPerInfo_;
        private int buildDir_;
        private int buildBlinkWait_;

        /// <summary>
        /// monthlyReports_ gets three slots in Init, one for each index below MONTHLY_REPORT_END.
        /// </summary>
        private const int MONTHLY_REPORT_FRAME_LENGTH = 100;
        private const int MONTHLY_REPORT_STEP_BALANCE = 0;
        private const int MONTHLY_REPORT_STEP_SEASON = 1;
        private const int MONTHLY_REPORT_INCOME = 0;
        private const int MONTHLY_REPORT_EXPENSE = 1;
        private const int MONTHLY_REPORT_MOVE_NUM = 2;
        private const int MONTHLY_REPORT_END = 3;

        private const int BUILDING_INFO_FRAME_LENGTH = 240;

        private bool[][] buildAreaPermissions_;
        /// <summary>
        /// In build, replace and destruct modes buildEffectWait_ counts down once per tick and
        /// drops to 0 as soon as the cursor chip no longer matches buildEffectX_/buildEffectY_.
        /// </summary>
        public int buildEffectX_ = 0;
        public int buildEffectY_ = 0;
        public int buildEffectWait_ = 0;
        private int buildTouchFrame_;
        private game.Building replaceBuilding_;

        /// <summary>
        /// Init starts scale_ at 100 and pinchScaleValue_ at 120.
        /// </summary>
        public int scale_;

        public int pinchScaleValue_;
        private bool isPinch_;
        private int pinchScaleFrame_;
        /// <summary>
        /// Static, so every GameForm shares one offscreen; Init creates it only while it is still
        /// null.
        /// </summary>
        private static Offscreen offscreen_ = null;
        private bool isUpdateStaticRender_ = false;

        public const int EXPAND_MODE_EXPAND = 0;
        public const int EXPAND_MODE_ADD_AREA = 1;

        /// <summary>
        /// Init resets all of these touch and build-drag fields each time the screen starts.
        /// </summary>
        public bool isBuildTrack_;
        public int buildDownX_;
        public int buildDownY_;
        public bool buildLock_;
        public int touchBuildDragFrame_;
        public bool touchSkip_;
        public bool touchCursorRevision_;
        public int touchOffsetXi_;
        public int touchOffsetYi_;

        private int cursorPressCnt_;
        public int cursorHideWait_;

        public game.Human focus_ = null;
        public bool trackingFocus_;
        public bool trackingObjChipFocus_;
        private int focusWait_;
        private int focusObjChipWait_;

        /// <summary>
        /// The easing block reads catchHuman_ first and falls back to catchMapChip_, so one of the
        /// two must be set whenever state_ is STATE_CATCH or isBuildTrack_ is true.
        /// </summary>
        public game.Human catchHuman_ = null;
        public game.MapChip catchMapChip_ = null;
        private int catchFrame_;
        private int catchStartCursorX_;
        private int catchStartCursorY_;
        public bool catchHumanEnable_;

        private int expandMode_;

        /// <summary>
        /// platformDir_ toggles between 0 and 2 in platform mode; when platformAddFloor_ is set,
        /// the add-platform dialog also charges the floor cost and opens platformArea_'s floor.
        /// </summary>
        private int platformDir_;
        private game.Area platformArea_;
        private bool platformAddFloor_;

        private data.ItemData item_;

        /// <summary>
        /// Stays null until Init allocates it.
        /// </summary>
        private Vector<object[]> touchQueue_ = null;
        private int monthlyReportFrame_;
        private int monthlyReportStep_;
        private int[] monthlyReports_;

        private Vector<data.Character> seasonTargets_;

        private int buildingInfoFrame_;

        public int[] timeZoneColors_;
        private int camX_;
        private int camY_;

        /// <summary>
        /// One flag per floor of map 0. UpdateDrawMapChips indexes it by the floor numbers of
        /// apdat_.map_, so that map may not have more floors than this array.
        /// </summary>
        public bool[] visibleFloor_;

        private bool captured_;
        //--------------- システム ------------------------------
        private int drawWallBackup_;
        private int adBackup_;

        public bool autoSave_;

        /// <summary>
        /// Wraps to 0 rather than overflowing: at int.MaxValue - 1 the next step computes
        /// int.MaxValue % int.MaxValue = 0.
        /// </summary>
        public int loopCounter_ = 0;

        /// <summary>
        /// When false, Update forces a single _update tick per frame, overriding high-speed mode,
        /// debug keys and the frame-skip list.
        /// </summary>
        public bool skipFrame_ = true;

        /// <summary>
        /// Advanced at the end of each completed _update tick, so in high-speed mode they can rise
        /// by several per rendered frame.
        /// </summary>
        private int frame_ = 0;
        private int frame2_ = 0;
        /// <summary>
        /// While positive, Update counts it down and returns before doing any other work, skipping
        /// whole frames.
        /// </summary>
        public int wait_ = 0;

        private static readonly int[][] softLabels_ = {
            new int[]{7, 8},
            new int[]{22, 3},
            new int[]{0, 3},
            new int[]{0, 3},
            new int[]{0, 0},
            new int[]{0, 3},
            new int[]{0, 3},
            new int[]{17, 3},
            new int[]{0, 3},
            new int[]{0, 3}
        };

        /// <summary>
        /// _update recomputes VIEW_W and VIEW_H every tick from the view's game size minus these
        /// offsets; the initial VIEW_H works out to 240 - 0 = 240.
        /// </summary>
        public static int VIEW_X = 0;
        public static int VIEW_Y = 0;
        public static int VIEW_W = 240;
        public static int VIEW_H = VIEW_W - VIEW_Y;

        //--------- syatem2 --------------------
        private int errFunc_;
        private int errLine_;
        public UnityStandardAssets.ImageEffects.Blur blur_;
        /// <summary>
        /// Forms queued here are pushed at the start of the next Update that is not waiting, in
        /// queue order, and the queue is then cleared.
        /// </summary>
        private Vector<FormBase> delayForms_;

        internal Vector3D touchCameraSpeed_ = new Vector3D();
        internal Vector3D touchCameraDecimal_ = new Vector3D();
        internal Vector<int[]> touchCameraPoint_ = new Vector<int[]>();

        private int[] getScaleRange_tmp = new int[2];

        private int[] getCurCellLocation_tmp = new int[2];
        private int[] getCellLocation_tmp = new int[2];

        /// <summary>
        /// Three offsets that, added to a cell's coordinates, reach the other three cells of a 2×2
        /// block.
        /// </summary>
        internal int[][] CHECK = new int[][]{
            new int[]{0, 1},
            new int[]{1, 0},
            new int[]{1, 1}};

        private BarGraph barGraph_;

        private Vector<UpdateMethod> updateMethods_;
        private Vector<DrawMethod> drawMethods_;

        //--------------- game --------------------
        private game.MapChip selectedMapChip_;//タッチしてメニューを出したMapChip
        private game.MapChip touchedChip_;//最後にタッチしたChip
        public int lightAlpha_;
        private bool isFrontCut_;
        /// <summary>
        /// UpdateDrawMapChips refills dynamicMapChips_ and staticMapChips_; it does not touch
        /// viewMapChips_.
        /// </summary>
        FastVector<MapChip> viewMapChips_;
        FastVector<MapChip> dynamicMapChips_;
        FastVector<MapChip> staticMapChips_;

        internal bool touchDragCamera_;
        internal bool touchBuildDrag_;

        private Vector miniMenuList_;
        private int miniMenuSelect_;
        private int miniMenuFrame_;
        private int miniMenuOffsetX_;
        private const int MINI_MENU_W = 50;
        private bool hideMiniMenu_;
        private const int MINI_MENU_FRAME_LENGTH = 5;

        private long nextTime_;

        private int[] getBuildRoadLastLocation_result = new int[3];

        /// <summary>
        /// Each KEY_ mask equals 1 shifted left by the matching KEYID_, for example 1 &lt;&lt; 27 =
        /// 134217728 for the game speed button.
        /// </summary>
        private const int KEY_BUILDING_MOVE_BUTTON = 1 << 25;
        private const int KEY_BUILDING_INFO_BUTTON = 1 << 26;
        private const int KEY_GAME_SPEED_BUTTON = 1 << 27;
        private const int KEYID_BUILDING_MOVE_BUTTON = 25;
        private const int KEYID_BUILDING_INFO_BUTTON = 26;
        public const int KEYID_GAME_SPEED_BUTTON = 27;

        private int fpsCount_;
        private int skipFps_;
        private int fpsAveFocus_;
        private bool frameSkip_;
        private int[] fpsAve_ = new int[5];
        private int aveFps_;
        private int skipCount_;
        /// <summary>
        /// With only the single entry shown, Update's cycling yields one tick per frame: (0 + 1) %
        /// 1 = 0 and frameSkipList_[0] = 1.
        /// </summary>
        private int[] frameSkipList_ = { 1 };
        private int frameSkipCount_ = 0;
        public const int TIME_ZONE_COLOR_MAP = 0;
        public const int TIME_ZONE_COLOR_BG = 1;
        public const int TIME_ZONE_COLOR_END = 2;

        private const int VISIBLE_FLOOR_BUTTON_Y = 93;
        private const int VISIBLE_FLOOR_BUTTON_STEP = 14;


        //-------------- Method -------------------------------

        public override bool Init()
        {
            base.Init();

            scale_ = 100;
            pinchScaleValue_ = 120;

            InitOffscreen();

            // Restores the cursor from save slots 1 and 2; SetCursor clamps the values, writes
            // them back to the same slots and positions the camera.
            SetCursor(apdat_.save_.ints[1], apdat_.save_.ints[2]);

            ChangeState(STATE_MAIN);

            app_.SetOrientation(0);
            // Stores the current touch value for this key back into itself, with 0 used when none
            // is set yet.
            SetTouchValue(393216, GetTouchValue(393216, 0));

            isBuildTrack_ = false;
            buildDownX_ = 0;
            buildDownY_ = 0;
            buildLock_ = false;
            touchBuildDragFrame_ = 0;
            touchSkip_ = false;
            touchCursorRevision_ = false;

            focus_ = null;
            trackingFocus_ = false;
            trackingObjChipFocus_ = false;
            focusWait_ = 0;
            focusObjChipWait_ = 0;

            catchFrame_ = 0;
            catchStartCursorX_ = 0;
            catchStartCursorY_ = 0;

            // A floor starts visible only when it is at or above the ground floor and its floor
            // state is 2; every other floor stays false from the array default. With a ground
            // floor index of 2, floors 0 and 1 start hidden whatever their state.
            game.Map map = apdat_.maps_[0];
            visibleFloor_ = new bool[map.floor_.Length];
            for (int i = 0; i < visibleFloor_.Length; i++)
            {
                if (i >= map.GetGroundFloorIndex() && map.GetFloorState(i) == 2)
                {
                    visibleFloor_[i] = true;
                }
            }

            // A selection of -1 means nothing is picked; Update acts only on other values.
            miniMenuSelect_ = -1;
            miniMenuFrame_ = MINI_MENU_FRAME_LENGTH;


            // These lists must exist before the UpdateDrawMapChips call below and before any
            // Update, both of which use them without null checks.
            viewMapChips_ = new FastVector<MapChip>();
            dynamicMapChips_ = new FastVector<MapChip>();
            staticMapChips_ = new FastVector<MapChip>();
            UpdateDrawMapChips();

            // The offscreen is created on the UI thread and given this form's render and layout
            // callbacks; because the field is static, only the first GameForm to reach here
            // creates it. The blur setup below reads offscreen_ right after this block.
            if (offscreen_ == null)
            {
                IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(() =>
                {
                    offscreen_ = Offscreen.CreateOffscreen(DynamicRender, StaticRender, GetLayoutMethod, 0);
                }), true);
            }

            // Starts at the ceiling, so Update's increment has no effect until something lowers
            // the counter.
            pinchScaleFrame_ = PinchScaleHideFrame;

            // The blur is added once to the offscreen's camera and stays disabled until something
            // turns it on; its shader is looked up by name.
            if (blur_ == null)
            {
                Camera blurerCamera = offscreen_.gameObject.GetComponent<Camera>();
                blur_ = blurerCamera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Blur>();
                blur_.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
                blur_.blurSpread = 1f;
                blur_.iterations = 1;
                blur_.enabled = false;
            }

            touchQueue_ = new Vector<object[]>();
            delayForms_ = new Vector<FormBase>();

            timeZoneColors_ = new int[2];
            UpdateTimeZoneColor();

            // The graph starts with twelve fixed values and highlights index 11, the last one.
            barGraph_ = new BarGraph();
            barGraph_.ChangeValues(new int[] {
                1000, 2000, 3000, 4000,
                2000, 500, -300, 100,
                6000, 2000, -500, -3000});
            barGraph_.SetHighlightValueIndex(11);

            updateMethods_ = new Vector<UpdateMethod>();
            drawMethods_ = new Vector<DrawMethod>();
            monthlyReports_ = new int[3];

            seasonTargets_ = new Vector<data.Character>();

            // Records the current time in milliseconds in system save slot 7 when the screen
            // starts.
            apdat_.sysSave_.lngs[7] = AppData.GetTimeMillis();

            return true;
        }

        public override bool Update()
        {
            // The autosave request waits until system save slot 36 is 0; until then the flag stays
            // set and the check repeats each frame. It sits before the wait_ check, so it also
            // runs during waiting frames.
            if (autoSave_ && apdat_.sysSave_.ints[36] == 0)
            {
                autoSave_ = false;
                apdat_.OnSaveGame(true);
            }

            base.Update();

            // Shortcuts are cleared at the start of every frame, even one that ends early on
            // wait_.
            Shortcut.RemoveAllShortcuts();

            if (wait_ > 0)
            {
                wait_--;
                if (wait_ <= 0)
                {
                    wait_ = 0;
                }
                return true;
            }

            result_ = 0;

            // Pushing forms queued by earlier frames here, rather than at the point they were
            // queued, keeps them out of the middle of an _update tick.
            foreach (FormBase form in delayForms_)
            {
                base.Push(form);
            }
            delayForms_.RemoveAllElements();

            if (Config.DEBUG_CMD && canvas_.CheckKeyPulse(1))
            {
                return formMan_.Push(new DebugForm());
            }

            PlayBgm();

            // Three ticks per frame when high-speed mode is open and system save slot 23 is 1; in
            // debug builds, holding key 16 or 64 raises this to 5 or 50.
            bool isXButtonHighspeedMode = false;
            if (apdat_.IsHighspeedModeOpen() && apdat_.sysSave_.ints[23] == 1)
            {
                isXButtonHighspeedMode = true;
            }
            int loopCount = isXButtonHighspeedMode ? 3 : 1;
            if (Config.DEBUG)
            {
                if (canvas_.CheckKeyState(16) || canvas_.CheckKeyState(64))
                {
                    loopCount = Config.PTW ? 5 : 50;
                }
            }

            errFunc_ = 1;
            errLine_ = 0;
            // Soft labels 8 and 7 open sub forms 2 and 6 and end the frame before any simulation
            // runs.
            if (apdat_.IsPushSoftLabel(8))
            {
                SubForm subForm = new SubForm(2);
                return base.Push(subForm);
            }
            if (apdat_.IsPushSoftLabel(7))
            {
                return base.Push(new SubForm(6));
            }

            // Soft label 3 always returns to STATE_MAIN. Leaving build mode first pops the
            // temporary form stack and pushes the form back if its id is 4; leaving capture mode
            // first finishes the capture.
            if (apdat_.IsPushSoftLabel(3))
            {
                if (state_ == STATE_BUILD)
                {
                    FormBase preForm = formMan_.PopTmpStack();
                    if (preForm != null && preForm.GetId() == 4)
                    {
                        base.Push(preForm);
                    }
                }
                else if (state_ == STATE_CAPTURE)
                {
                    FinishCapture();
                }

                ChangeState(STATE_MAIN);
                return true;
            }

            // Mini menu entries 0–3 open sub form 2 with the selection passed in select_, and any
            // higher entry opens sub form 31; the selection is reset to -1 so it acts only once.
            UpdateMiniMenu();
            if (miniMenuSelect_ != -1)
            {
                if (miniMenuSelect_ < 4)
                {
                    SubForm subForm = new SubForm(2);
                    subForm.select_ = miniMenuSelect_;
                    base.Push(subForm);
                }
                else
                {
                    base.Push(new SubForm(31));
                }

                miniMenuSelect_ = -1;

                return true;
            }

            // The frame-skip list only applies when neither high-speed mode nor a debug key has
            // raised the tick count.
            if (loopCount == 1)
            {
                CheckFpsBoost();

                frameSkipCount_ = (frameSkipCount_ + 1) % frameSkipList_.Length;
                loopCount = frameSkipList_[frameSkipCount_];
            }
            if (!skipFrame_)
            {
                loopCount = 1;
            }

            // Extra ticks stop once this form is no longer on top, or when _update returns false,
            // as it does after pushing the add-platform dialog.
            for (int i = 0; i < loopCount; i++)
            {
                if (!apdat_.IsTopForm(this))
                {
                    break;
                }

                if (!_update(i))
                {
                    break;
                }
            }

            // The draw lists are rebuilt once per frame, after all ticks, so they reflect the
            // final state of the map.
            UpdateDrawMapChips();

            // While no pinch is active, the counter climbs by one each frame until it reaches
            // PinchScaleHideFrame.
            if (!isPinch_ && pinchScaleFrame_ < PinchScaleHideFrame)
            {
                pinchScaleFrame_++;
            }

            errFunc_ = -1;

            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
            return true;
        }

        private void UpdateDrawMapChips()
        {
            dynamicMapChips_.RemoveAllElementsKeep();
            staticMapChips_.RemoveAllElementsKeep();

            game.Map map = apdat_.map_;
            int floorNum = map.floor_.Length;
            // Computed once, outside the chip loops, since it does not depend on the chip.
            bool checkTimeZone = IsBackColorChangeTimeZone();
            for (int i = 0; i < floorNum; i++)
            {
                if (!visibleFloor_[i]) continue;

                int width = map.GetWidthNum(i);
                int height = map.GetHeightNum(i);
                game.MapChip[][] mapChips = map.GetMapChips(i);
                game.MapChip mapChip;
                for (int yi = 0; yi < height; yi++)
                {
                    for (int xi = 0; xi < width; xi++)
                    {
                        mapChip = mapChips[yi][xi];
                        if (mapChip.IsEmptyChip()) continue;

                        // Since && binds tighter than ||, every non-empty chip is dynamic when
                        // system save slot 35 is 0. Otherwise a chip is dynamic only if CheckChild
                        // is false and it either draws dynamically or carries FLAG_TIME_ZONE_COLOR
                        // while the back color changes with the time zone. Example: with slot 35
                        // set to 1, a chip with a child always goes to the static list.
                        if (apdat_.sysSave_.ints[35] == 0 ||
                            mapChip.CheckChild() == false &&
                            (mapChip.IsDynamicDraw() || mapChip.Check(ChipModel.FLAG_TIME_ZONE_COLOR) && checkTimeZone))
                        {
                            dynamicMapChips_.Add(mapChip);
                        }
                        else
                        {
                            staticMapChips_.Add(mapChip);
                        }
                    }
                }
            }
        }

        public void SetCursor(int x, int y)
        {
            // The cursor is kept 6 units inside the right and bottom edges of map 0's view: with
            // viewX_ 0 and viewW_ 200, x ends up between 0 and 194.
            game.Map map = apdat_.maps_[0];
            int right = map.viewX_ + map.viewW_;
            int bottom = map.viewY_ + map.viewH_;
            apdat_.save_.ints[1] = AppData.Clamp(x, map.viewX_, right - 6);
            apdat_.save_.ints[2] = AppData.Clamp(y, map.viewY_, bottom - 6);

            // The camera is centred on the clamped cursor. For camY_ the lower bound is applied
            // first and the upper bound last, so the bottom edge wins when the view is shorter
            // than the game height.
            camX_ = AppData.Clamp(apdat_.save_.ints[1] - GetGameWidth() / 2, map.viewX_, right - GetGameWidth());
            camY_ = AppData.ClampMin(apdat_.save_.ints[2] - GetGameHeight() / 2, map.viewY_);
            camY_ = AppData.ClampMax(camY_, bottom - GetGameHeight());

            UpdateStaticRender();
        }

        private bool _update(int frameCount)
        {
            // Refreshed every tick so a change in view size takes effect without reinitialising
            // the form.
            VIEW_W = view_.GetGameWidth() - VIEW_X;
            VIEW_H = view_.GetGameHeight() - VIEW_Y;

            //----------------- ダイアログ ------------------------
            if (dialog_ != null)
            {
                // A closed dialog is handled only on the first tick of a frame; later ticks return
                // without simulating.
                if (frameCount > 0) return true;

                // dialog_ is cleared before handling, so each result is acted on only once.
                SubForm dlg = dialog_;
                dialog_ = null;

                // On confirm (result 0), the expansion cost is paid through PayCost, and its
                // callback expands the platform toward the side that holds the clicked chip,
                // increments save slot 23 and returns to STATE_MAIN. Returning true skips the rest
                // of this tick; any other result falls through to normal processing.
                if (dlg.dialogId_ == DLGID_EXPAND_PLATFORM)
                {
                    if (dlg.result_ == 0)
                    {
                        game.MapChip mapChip = dlg.mapchip_;
                        game.Map map = mapChip.map_;
                        apdat_.PayCost(map.GetExpandCost(), 1,
                            delegate (bool paid) {
                                game.Platform platform = dlg.platform_;
                                int dir = platform.LookUpDirInExpandableRect(mapChip.xi_, mapChip.yi_);
                                mapChip.map_.ExpandArea(platform, dir);

                                apdat_.save_.ints[23]++;
                                ChangeState(STATE_MAIN);
                            });

                        return true;
                    }
                }
                else if (dlg.dialogId_ == DLGID_EXPAND_FLOOR_AREA)
                {
                    // Same flow as the platform expansion, but it expands a floor area found for
                    // the clicked chip.
                    if (dlg.result_ == 0)
                    {
                        game.MapChip mapChip = dlg.mapchip_;
                        game.Map map = mapChip.map_;
                        apdat_.PayCost(map.GetExpandCost(), 1,
                            delegate (bool paid)
                            {
                                game.ExpandableArea expandableArea = dlg.expandableArea_;
                                int dir = expandableArea.LookUpDirInExpandableRect(mapChip.xi_, mapChip.yi_);
                                mapChip.map_.ExpandArea(expandableArea, dir);

                                apdat_.save_.ints[23]++;
                                ChangeState(STATE_MAIN);
                            });

                        return true;
                    }
                }
                else if (dlg.dialogId_ == DLGID_ADD_PLATFORM)
                {
                    game.Map map = apdat_.maps_[0];

                    if (dlg.result_ == 0)
                    {
                        // The charge is the area cost, plus the floor cost when a new floor is
                        // being opened as well.
                        int cost = map.GetAddAreaCost();
                        if (platformAddFloor_)
                        {
                            cost += map.GetAddFloorCost();
                        }

                        apdat_.PayCost(cost, 1,
                            delegate (bool paid) {

                                if (platformAddFloor_)
                                {
                                    apdat_.OpenFloor(platformArea_.floor_);
                                }

                                // The platform is placed one row shorter than the area's rectangle
                                // and, for direction 2, moved up by one row. The hidden rectangle
                                // has the area's size but ends at its origin: an area at (10, 5)
                                // sized 4×3 hides (7, 3, 4, 3).
                                ext.util.Rect platformRect = platformArea_.rect_;
                                int x = platformRect.x;
                                int y = platformRect.y;
                                int w = platformRect.width;
                                int h = platformRect.height - 1;
                                if (platformDir_ == 2)
                                {
                                    y--;
                                }

                                ext.util.Rect hiddenRect = new ext.util.Rect(platformRect.x - platformRect.width + 1, platformRect.y - platformRect.height + 1, platformRect.width, platformRect.height);

                                map.ViewFlagOff(platformArea_.floor_, hiddenRect, 1);

                                game.ConstructArea area = map.AddPlatform(platformArea_.id_, platformArea_.floor_, x, y, w, h, platformDir_);

                                // The new platform's floor is made visible even if it was hidden,
                                // so the next UpdateDrawMapChips includes it.
                                visibleFloor_[platformArea_.floor_] = true;

                                apdat_.save_.ints[24]++;

                                // Opening a new floor clears mail category 0 and moves the camera
                                // to the new area's centre before event 3 runs; a plain platform
                                // only runs event 104.
                                if (platformAddFloor_)
                                {
                                    game.MailManager.RemoveMailCategoryOf(0);
                                    int[] areaCenter = map.GetAreaCenter(area.floor_, area.rect_.ToDownRightAnchor());
                                    apdat_.Push(SubForm.CreateCameraMove(areaCenter, delegate () {
                                        apdat_.ExecEvent(3, null, "");
                                        }));
                                }
                                else
                                {
                                    apdat_.ExecEvent(104, null, "");
                                }

                                ChangeState(STATE_MAIN);
                            });

                        return true;
                    }
                }
                else if (dlg.dialogId_ == DLGID_BUILD_COIN)
                {
                    if (dlg.result_ == 0)
                    {
                        Build(GetCursorChip(true), 2);
                    }
                }
                else if (dlg.dialogId_ == DLGID_EXPAND_SPEED_UP)
                {
                    // Speeding up an expansion costs 10 coins, checked before they are taken. arg_
                    // holds the expansion type followed by three coordinates. When coins are
                    // short, the not-enough event runs and the tick ends.
                    if (dlg.result_ == 0)
                    {
                        if (apdat_.CheckCoin(10))
                        {
                            apdat_.SubCoin(10);
                            int expandType = ((int[])dlg.arg_)[0];
                            int cx = ((int[])dlg.arg_)[1];
                            int cy = ((int[])dlg.arg_)[2];
                            int cz = ((int[])dlg.arg_)[3];
                            game.Map map = apdat_.maps_[0];
                            map.CompleteExpandConstruct(expandType, cx, cy, cz);
                        }
                        else
                        {
                            apdat_.ExecNotEnoughEvent(2);
                            return true;
                        }
                    }
                }
                else if (dlg.dialogId_ == DLGID_MISSION_SUSPEND)
                {
                    if (dlg.result_ == 0)
                    {
                        MissionManager.GetInstance().SuspendMission();
                    }
                }
            }
            // Stops the tick when anything above has left a new dialog pending.
            if (dialog_ != null) return true;

            // Returning false ends Update's tick loop once another form has taken the top.
            if (frameCount > 0 && formMan_.GetTopForm() != this)
            {
                return false;
            }

            // The cursor eases from the starting point toward a point above the caught human or
            // beside the caught chip, over catchFrame_ steps. After 6 ticks, catch mode returns to
            // STATE_MAIN, or build tracking simply ends.
            if (state_ == STATE_CATCH || isBuildTrack_)
            {
                int x = 0;
                int y = 0;
                if (catchHuman_ != null)
                {
                    x = (int)catchHuman_.x_;
                    y = (int)catchHuman_.y_ - catchHuman_.GetHeight() - 10;
                }
                else
                {
                    x = catchMapChip_.drawX_ + 30;
                    y = catchMapChip_.drawY_ + 15;
                }

                x = Graph.Easing(catchStartCursorX_, x, 5, catchFrame_);
                y = Graph.Easing(catchStartCursorY_, y, 5, catchFrame_);
                SetCursor(x, y);

                cursorHideWait_ = CURSOR_HIDE_WAIT;
                catchFrame_++;
                if (catchFrame_ >= 6)
                {
                    if (state_ == STATE_CATCH)
                    {
                        ChangeState(STATE_MAIN);
                    }
                    else
                    {
                        isBuildTrack_ = false;
                    }
                }
            }

            // The simulation stays paused while a build is being tracked.
            if (isBuildTrack_)
            {
                return true;
            }

            apdat_.game_.Update();

            if (state_ == STATE_MAIN)
            {
                // A true result from UpdateMain ends the tick early and skips the popup and fever
                // updates below.
                if (UpdateMain(frameCount))
                {
                    return true;
                }
            }
            else if (state_ == STATE_BUILD || state_ == STATE_REPLACE)
            {
                if (buildEffectWait_ > 0)
                {
                    buildEffectWait_--;
                }

                MoveCursor();

                // Models flagged FLAG_ROTATE_NO never turn. Two-direction models toggle between 1
                // and 2, so a current 0 or 3 becomes 1; all others step 0 → 1 → 2 → 3 → 0. The
                // static render is refreshed so the preview shows the new direction.
                if (apdat_.IsPushSoftLabel(17, 1073741824))
                {
                    data.ChipModel chipModel = apdat_.chipModels_[buildNo_];
                    if (!chipModel.Check(ChipModel.FLAG_ROTATE_NO))
                    {
                        if (chipModel.Check(ChipModel.FLAG_TWO_DIR))
                        {
                            if (buildDir_ == 1)
                            {
                                buildDir_ = 2;
                            }
                            else
                            {
                                buildDir_ = 1;
                            }
                        }
                        else
                        {
                            buildDir_ = (buildDir_ + 1) % 4;
                        }
                        UpdateStaticRender();
                    }
                }
                else if (apdat_.IsPushSoftLabel(22))
                {
                    // Leaving build mode by soft label 22 also saves when system save slot 36 is
                    // 0.
                    ChangeState(STATE_MAIN);

                    if (apdat_.sysSave_.ints[36] == 0)
                    {
                        apdat_.OnSaveGame(true);
                    }
                    return true;
                }
                if (canvas_.CheckKeyPulse(2))
                {
                    return base.Push(SubForm.CreateBuildInfo(apdat_.chipModels_[buildNo_]));
                }

                game.MapChip chip = GetCursorChip(true);

                // Because && binds tighter than ||, this reads: no chip, or a pending effect on a
                // different column, or any different row. Each of these clears the effect wait.
                if (chip == null || buildEffectWait_ > 0 && chip.xi_ != buildEffectX_ || chip.yi_ != buildEffectY_)
                {
                    buildEffectWait_ = 0;
                }

                // The chip may be null here; it is passed on to Build or Replace without a check.
                if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
                {
                    if (state_ == STATE_BUILD)
                    {
                        Build(chip, 1);
                    }
                    else if (state_ == STATE_REPLACE)
                    {
                        Replace(chip);
                    }
                }
            }
            else if (state_ == STATE_DESTRUCT)
            {
                MoveCursor();

                game.MapChip chip = GetCursorChip(true);

                if (chip == null || buildEffectWait_ > 0 && chip.xi_ != buildEffectX_ || chip.yi_ != buildEffectY_)
                {
                    buildEffectWait_ = 0;
                }

                if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
                {
                    Destruct(chip);
                }
            }
            else if (state_ == STATE_EXPAND)
            {
                MoveCursor();
                apdat_.resGame_.seb[5].Frame();
                if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
                {
                    // Only chips inside an expandable area on a floor whose state is not 0 react.
                    // Expand mode acts on chips with model id hideChip_ or 54, trying a platform
                    // first and then a floor area; add-area mode needs expandableChip_ and an area
                    // id below the floor's opened area count.
                    game.MapChip mapChip = GetCursorChip(false);
                    if (mapChip == null) return true;
                    int id = mapChip.GetModelId(false);
                    game.Map map = mapChip.map_;
                    if (map.IsExpandableArea(mapChip.expandableAreaId_, mapChip.floor_) && map.GetFloorState(mapChip.floor_) != 0)
                    {
                        if (expandMode_ == EXPAND_MODE_EXPAND && id.IsAny(apdat_.hideChip_, 54))
                        {
                            var platform = map.LookUpPlatformInExpandableRect(mapChip);
                            if (platform != null)
                            {
                                dialog_ = MakeExpandPlatformDialog(platform, mapChip);
                                return base.Push(dialog_);
                            }
                            else
                            {
                                var expandableArea = map.LookUpFloorAreaInExpandableRect(mapChip);
                                if (expandableArea != null)
                                {
                                    dialog_ = MakeExpandFloorAreaDialog(expandableArea, mapChip);
                                    return base.Push(dialog_);
                                }
                            }
                        }
                        else if (expandMode_ == EXPAND_MODE_ADD_AREA && id == apdat_.expandableChip_ && mapChip.expandableAreaId_ < map.floor_[mapChip.floor_].openedAreasNum_)
                        {
                            return base.Push(SubForm.CreateExpand(mapChip));
                        }
                    }
                }
            }
            else if (state_ == STATE_PLATFORM)
            {
                // Either repeat key flips the direction between 0 and 2, except on the last
                // platform area; the preview is then redrawn and the stair check rerun.
                if (canvas_.CheckKeyRepeat(262144) || canvas_.CheckKeyRepeat(65536))
                {
                    game.Map map = apdat_.maps_[0];
                    if (!map.IsLastPlatformArea(platformArea_))
                    {
                        platformDir_ = platformDir_ == 2 ? 0 : 2;
                        int floor = platformArea_.floor_;
                        map.PreviewExpandPlatform(platformArea_.id_, floor, platformDir_);
                        CheckPlatformDir();
                    }
                }
                else if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
                {
                    // Confirming opens the cost dialog, and returning false stops Update's loop
                    // for this frame; the result is handled through DLGID_ADD_PLATFORM on a later
                    // tick.
                    game.Map map = apdat_.maps_[0];
                    dialog_ = SubForm.MakeDialog(LT("家具追加费用\n费用 <0>万", Comma(map.GetAddAreaCost() + (platformAddFloor_ ? map.GetAddFloorCost() : 0))), "決定", 0, "确认");
                    dialog_.dialogId_ = DLGID_ADD_PLATFORM;
                    base.Push(dialog_);

                    return false;
                }
            }
            else if (state_ == STATE_CHIP_SELECT)
            {
                UpdateChipSelect();
            }
            else if (state_ == STATE_CAPTURE)
            {
                // Once a capture has been taken, capture mode is closed, system save slot 31 is
                // reset, event 127 runs and sub form 6 opens.
                if (captured_)
                {
                    FinishCapture();
                    apdat_.sysSave_.ints[31] = 0;
                    apdat_.ExecEvent(127, null, "");

                    base.Push(new SubForm(6));
                    return true;
                }
                MoveCursor();
                if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
                {
                    Capture();
                    return true;
                }
            }

            // Popups and the fever gauge advance in every mode except capture; the fever itself
            // advances only in STATE_MAIN.
            if (state_ != STATE_CAPTURE)
            {
                PopupSystem.GetInstance().Update();
                apdat_.game_.UpdateFeverGauge();
            }


            if (state_ == STATE_MAIN)
            {
                apdat_.game_.UpdateFever();
            }

            frame_ = (frame_ + 1) % int.MaxValue;
            frame2_ = (frame2_ + 1) % int.MaxValue;

            return true;
        }

        /// <summary>
        /// Only the first or last area, on a floor directly above or below the ground floor, is
        /// checked. A warning shows when the ground floor's platform with the same id faces another
        /// way, or when there is no such platform but a construct area is found there and the
        /// direction is 2. The assist popup is added and removed by its message text, so both calls
        /// must use the same string.
        /// </summary>
        private void CheckPlatformDir()
        {
            game.Map map = apdat_.map_;
            if (map.IsFirstArea(platformArea_) || map.IsLastArea(platformArea_))
            {
                bool exists = false;
                var floor = platformArea_.floor_;
                var groundFloorIndex = map.GetGroundFloorIndex();
                if (floor == groundFloorIndex + 1 || floor == groundFloorIndex - 1)
                {
                    var platform = map.GetPlatform(platformArea_.id_, groundFloorIndex);
                    if (platform != null && platform.dir_ != platformDir_)
                    {
                        exists = true;
                    }
                    else
                    {
                        var area = map.SearchConstructArea(0, groundFloorIndex, platformArea_.id_, 0);
                        if (area != null && platformDir_ == 2)
                        {
                            exists = true;
                        }
                    }
                }
                string assistMessage = "この向きは1Fと階段がつながりません…";

                var popupSystem = PopupSystem.GetInstance();
                if (exists)
                {
                    popupSystem.CreatePopup(Popup.Type.Assist, 28, assistMessage, false, "");
                }
                else
                {
                    popupSystem.RemovePopup(assistMessage);
                }
            }
        }
    }
}
