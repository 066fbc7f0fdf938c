/*
 * Runs the title screen: Init loads the title resources, sets sound volumes and starts a fade-in
 * state, and Update then moves to a menu state where the select key continues the saved game or
 * starts a new one. Soft labels and a held new-game button open confirmation dialogs, which are
 * kept in dialog_ and read back on a later Update. Draw layers the background, train, front
 * scenery, characters, light effect, fade overlay, start button and bobbing logo, then adds the
 * version text. Init must run before Update or Draw because it creates resTitle_, and Finish
 * disposes it.
 */
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;
using kairo.unity.graph;
using kairo.unity.io;

using kairo.unity.form;
using kairo.unity.m3d4.util3d;
using java.lang;
using JSystem = java.lang.JSystem;
using ext.util;

#pragma warning disable 1591

namespace form
{
    /// <summary>
    /// タイトル画面
    /// </summary>
    public class TitleForm : MyFormBase
    {
        /** コンストラクタ */
        public TitleForm() : base(FORMID_TITLE)
        {
        }

        public override string ToString()
        {
            // Includes the numeric state so that logs show whether the form is fading in (0) or in
            // the menu (1).
            return "TitleForm:" + state_;
        }

        /** フェードイン状態 */
        private const int STATE_FADE_IN = 0;

        /** メニュー状態 */
        private const int STATE_MENU = 1;

        /// <summary>
        /// Holds STATE_FADE_IN or STATE_MENU and is also used as the row index into SOFT_LABELS.
        /// </summary>
        private int state_ = 0;     // ステート

        /// <summary>
        /// Each row lists soft label ids for one state: two required entries and an optional third
        /// and fourth. SetSoftLabel fills any missing entry with -1.
        /// </summary>
        private static readonly int[][] SOFT_LABELS = {
            new int[] {MyRMS.P1_SOFT_LABEL_SITE, MyRMS.P1_SOFT_LABEL_EXIT},	// フェードイン中
        };

        private const int MENU_START = 0;   // スタート

        private static readonly string[] TITLE_NAMES = {
            "开始",
        };

        /// <summary>
        /// Read and written through GetTouchValue and SetTouchValue for the TYPE_MENU touch type.
        /// </summary>
        private int selMenu_ = 0;  // 選択メニュー

        /// <summary>
        /// Set only while in the menu state and used by _draw as the x position of the rear train
        /// sprite.
        /// </summary>
        private int trainX_ = 0;   // 汽車トレインのX座標
        public ResourceManager resTitle_;      // リソース

        /// <summary>
        /// A value of -1 means the new-game button is not held; otherwise it holds the millisecond
        /// time of the first frame it was held.
        /// </summary>
        private long logoTouchBegin_ = -1L;
        private int wait_;      // タイマー
        /// <summary>
        /// Steps through three values: 0 starts track 4, 1 waits for track 4 to stop, and 2 plays
        /// track 5.
        /// </summary>
        private int bgmModeStep_;   // BGM

        /** 開始からのフレーム */
        private int frame_ = 0;

        // 進行値
        private int loopCounter_ = 0;

        // バージョン
        private string ver_ = null;

        // リソース
        private const int RESTITLE_SEB_BACK = 0;
        /// <summary>
        /// Indices into the seb entries of resTitle_, as passed to DrawSeb, DrawSebAnchor and
        /// resTitle_.seb.
        /// </summary>
        private const int RESTITLE_SEB_BUTTON = 1;
        private const int RESTITLE_SEB_LOG = 2;
        private const int RESTITLE_SEB_LIGHT_EFFECT = 3;
        private const int RESTITLE_SEB_FRONT = 4;
        private const int RESTITLE_SEB_TRAIN = 5;
        /** 初期化 */
        public override bool Init()
        {
            base.Init();

            // Resources are loaded before any state change because _draw reads resTitle_ on every
            // frame.
            LoadResource();
            ChangeState(STATE_FADE_IN);

            selMenu_ = 0;

            // Clears any loaded save so that ContinueGame starts from no save until LoadGame
            // succeeds.
            apdat_.save_ = null;
            SetSoftLabel();
            loopCounter_ = 0;

            // 音量
            var sound = SoundPlayer.GetInstance();
            // Maps the stored level to 0..255 by multiplying by 2550/50, which is 51; for example,
            // a level of 5 gives 255 and 2 gives 102. A level of 0 mutes the channel instead.
            sound.SetVolume(SoundPlayer.CH_BGM, apdat_.sysSave_.ints[SAVE_INTS_BGM] * (10 * 255) / 50);
            sound.SetMute(SoundPlayer.CH_BGM, apdat_.sysSave_.ints[SAVE_INTS_BGM] == 0);
            sound.SetVolume(SoundPlayer.CH_SE, apdat_.sysSave_.ints[SAVE_INTS_SE] * (10 * 255) / 50);
            sound.SetMute(SoundPlayer.CH_SE, apdat_.sysSave_.ints[SAVE_INTS_SE] == 0);
            apdat_.InitGameData();
            return true;
        }

        /** リソースを読み込む */
        private void LoadResource()
        {
            // Disposes resources from an earlier Init so that a repeated call does not keep two
            // sets of resources.
            if (resTitle_ != null)
            {
                resTitle_.Dispose();
            }
            resTitle_ = new ResourceManager();
            resTitle_.Load(RecordStore.ReadRecord(MyRMS.P1_RECORD_SEB, MyRMS.P1_SEB_TITLE), MyRMS.P1_RECORD_COUNT);
        }

        /** 更新処理 */
        public override bool Update()
        {
            base.Update();
            PlayBgm();

            if (dialog_ != null)
            {
                // dialog_ is cleared before acting so that each dialog result is handled only
                // once; a result of 0 is treated as the confirming choice.
                var dialog = dialog_;
                dialog_ = null;
                if (dialog.dialogId_ == DLGID_EXIT && dialog.result_ == 0)
                {
                    // Returns the result of removing every form, so the rest of this Update is
                    // skipped.
                    return formMan_.RemoveAllForms();
                }
                else if (dialog.dialogId_ == DLGID_SITE && dialog.result_ == 0)
                {
                    Canvas.OpenBrowser(Config.URL_SITE);
                }
                else if (dialog.dialogId_ == DLGID_START_NEW_GAME && dialog.result_ == 0)
                {
                    NewGame();
                }
            }

            // ステート別の処理
            if (state_ == STATE_FADE_IN)
            {
                // Leaves the fade-in after 40 frames, or earlier on the select key; ChangeState
                // resets frame_ so that the menu easing starts at 0.
                if (frame_ > 40 || canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
                {
                    ChangeState(STATE_MENU);
                }
            }
            else if (state_ == STATE_MENU)
            {
                // 列車の位置
                trainX_ = Graph.Easing(-50, 180, 100, frame_, 100);

                // With no save in the current slot the game starts new; a failed continue also
                // falls back to NewGame.
                if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
                {
                    int slot = apdat_.sysSave_.ints[SAVE_INTS_SLOT];
                    Log.Print("slot = " + slot);
                    if (!apdat_.SaveDataExists(slot))
                    {
                        NewGame();
                    }
                    else
                    {
                        if (!ContinueGame())
                        {
                            NewGame();
                        }
                    }
                }
            }
            // The soft labels are checked in both states; each push returns at once, so only one
            // dialog opens per frame.
            if (apdat_.IsPushSoftLabel(MyRMS.P1_SOFT_LABEL_EXIT))
            {
                dialog_ = SubForm.MakeDialog("结束游戏", "是\t否", 1, "信息");
                dialog_.dialogId_ = DLGID_EXIT;
                return formMan_.Push(dialog_);
            }
            if (apdat_.IsPushSoftLabel(MyRMS.P1_SOFT_LABEL_SITE))
            {

                // On the iPhone app type, an extra leading line is added to the message.
                dialog_ = SubForm.MakeDialog((Config.APPLI_TYPE == Config.APPLI_TYPE_IPHONE ? "结束\n" : string.Empty) + "连接到星海乐园", "是\t否", 0, "信息");
                dialog_.dialogId_ = DLGID_SITE;
                return formMan_.Push(dialog_);
            }
            // The first held frame records the time; on the next held frame the difference is
            // normally at least 0, so the restart dialog opens after two consecutive held frames.
            if (canvas_.CheckKeyState(Device.BUTTON_NEW_GAME))
            {
                if (logoTouchBegin_ == -1L)
                {
                    logoTouchBegin_ = JSystem.CurrentTimeMillis();
                }
                else
                {
                    if (JSystem.CurrentTimeMillis() - logoTouchBegin_ >= 0L)
                    {
                        dialog_ = SubForm.MakeDialog("确认要重新开始吗？\n存档会被删除", "是\t否", 1, "信息");
                        dialog_.dialogId_ = DLGID_START_NEW_GAME;
                        return Push(dialog_);
                    }
                }
            }
            else
            {
                // Releasing the button resets the hold, so a later press starts timing again.
                logoTouchBegin_ = -1L;
            }

            // The modulo wraps the counter to 0 when it reaches int.MaxValue, keeping it
            // non-negative: int.MaxValue-1 plus 1 gives 0.
            this.frame_ = (this.frame_ + 1) % int.MaxValue;
            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
            return true;
        }

        /** 状態を変更する */
        private void ChangeState(int state)
        {
            // Resetting frame_ makes the easing in Update and _draw, and the 40-frame fade limit,
            // count from the start of the new state.
            state_ = state;
            frame_ = 0;
        }

        /** ソフトラベル */
        public void SetSoftLabel()
        {
            // With the single two-entry row for fade-in, a and b come from that row and both c and
            // d become -1.
            int a = SOFT_LABELS[state_][0];
            int b = SOFT_LABELS[state_][1];
            int c = 2 < SOFT_LABELS[state_].Length ? SOFT_LABELS[state_][2] : -1;
            int d = 3 < SOFT_LABELS[state_].Length ? SOFT_LABELS[state_][3] : -1;
            SetSoftLabel(a, b, c, d);
        }

        /// <summary>
        /// These ids tag dialog_ so that Update can tell which confirmation produced the result.
        /// </summary>
        private const int DLGID_START_NEW_GAME = 99;
        private const int DLGID_EXIT = 98;
        private const int DLGID_SITE = 97;

        /** 新規開始 */
        private void NewGame()
        {
            // Pushes the map-select subform over the title instead of replacing the title.
            Push(SubForm.CreateMapSelect(false, true));
        }

        /** 継続 */
        private bool ContinueGame()
        {
            // スロット
            int slot = apdat_.sysSave_.ints[SAVE_INTS_SLOT];
            // The slot is stored in the static currentSaveSlot_ even when the check below then
            // fails.
            main.AppData.currentSaveSlot_ = slot;

            // セーブデータが無ければ
            if (!apdat_.SaveDataExists(slot))
            {
                Log.Println("[TitleForm.ContinueGame] セーブデータが無い");
                return false;
            }

            // ゲームの読み込み
            try
            {
                // Blanks the soft labels before loading so that the title labels do not stay
                // visible.
                canvas_.SetSoftLabel(string.Empty, string.Empty, null, null);
                canvas_.UpdateSoftLabel();
                if (apdat_.reservedAllInit_)
                {
                    apdat_.AllInit();
                }
                // The order matters: the optional full reset and InitGameData come first, then the
                // load and its post-load step, and only then the switch to the game form.
                apdat_.InitGameData();
                apdat_.LoadGame(slot);
                apdat_.OnGameLoaded();
                formMan_.ChangeCurrentForm(apdat_.frmGame_);
            }
            catch (System.Exception e)
            {
                // On any exception the save is dropped and an error dialog is pushed; Update then
                // also calls NewGame because false is returned.
                apdat_.save_ = null;
                Log.Info(e);
                formMan_.Push(SubForm.MakeDialog("加载失败", "了解", 0, "信息"));
                return false;
            }
            return true;
        }

        /** BGMを再生する */
        public void PlayBgm()
        {
            if (bgmModeStep_ == 0)
            {
                apdat_.PlayBgm(4);
                bgmModeStep_ = 1;
            }
            else
            {
                if (bgmModeStep_ == 1)
                {
                    // Moves to step 2 only once the sound in slot 4 reports STOP.
                    if (apdat_.resSound_.sound[4].GetState() == SoundBase.STOP)
                    {
                        bgmModeStep_ = 2;
                    }
                }
                else
                {
                    if (bgmModeStep_ == 2)
                    {
                        // Step 2 is never left, so PlayBgm(5) is called on every Update from then
                        // on.
                        apdat_.PlayBgm(5);
                    }
                }
            }
        }

        /** 描画 */
        public override void Draw(Graphics g)
        {
            base.Draw(g);
            try
            {
                // Drawing errors are logged, so the version text and debug overlay are still
                // drawn.
                _draw(g);
            }
            catch (System.Exception e)
            {
                Log.Info(e);
            }

            // バージョン表記
            if (ver_ == null)
            {
                // Built once and cached: a major number of 1 and MyRMS.VERSION padded to two
                // characters with '0'.
                ver_ = "ver [" + 1 + "." + StringUtil.FormatString(MyRMS.VERSION.ToString(), 2, '0') + "]";
            }
            g.PushFont(Graphics.SIZE_SMALL);
            g.SetColor(main.AppData.ColorWhite);
            g.DrawStringBold(ver_, 2f, 2f, main.AppData.ColorBlack);
            g.PopFont();

            // デバッグ表記
            if (
                 Config.DEBUG
                 && Config.SHOW_DEBUG
                 && !Config.PTW
                 && !formMan_.IsPause()
            )
            {
                // Shown only when all the debug flags allow it and the form manager is not paused.
                g.SetColor(main.AppData.ColorRed);
                g.DrawString("DEBUG MODE", view_.GetGameWidth() - 2, 2.0f, Graphics.RIGHT);
                g.DrawStringBold("2016/02/12 22:52:12", view_.GetGameWidth() - 2, 19.0f,
                      Graphics.GetColorOfRGB(255, 255, 255), Graphics.RIGHT);
            }
        }

        private void _draw(Graphics g)
        {
            int oy = 0;
            if (state_ == STATE_FADE_IN)
            {
                // During the fade-in, the scene is shifted down by an offset that Graph.Easing
                // moves from 100 toward 0 as frame_ grows.
                oy = Graph.Easing(100, 0, 35, frame_, 100);
            }
            // The origin shift covers the background, train, front and characters; PopOrigin below
            // ends it, so the light effect and menu items are drawn unshifted.
            g.PushOrigin(g.GetOriginX(), oy, false);
            int w = view_.GetGameWidth();
            int h = view_.GetGameHeight();

            resTitle_.DrawSeb(g, 0, h, RESTITLE_SEB_BACK);
            // Runs for j = 1 and then 0, drawing two train sprites 120 px apart at trainX_-120 and
            // trainX_, both at h-70.
            for (int j = 1; -1 < j; j--)
            {
                resTitle_.DrawSeb(g, trainX_ - j * 120, h - 80 + 10, RESTITLE_SEB_TRAIN);
            }
            int frontY = 0;
            if (state_ == STATE_FADE_IN)
            {
                frontY = Graph.Easing(40, 0, 35, frame_, 80);
            }

            int OFFSET_LEFT_SEB = 0;

            // The front layer and the characters below also slide by frontY during the fade-in.
            resTitle_.DrawSeb(g, OFFSET_LEFT_SEB, h + frontY, RESTITLE_SEB_FRONT);

            // 能手、明宏、ビビ、和都
            apdat_.DrawChara(g, 16, h - 59 + frontY, 38, frame_, 38, 100);
            // Each character is drawn at a fixed x position on a shared baseline of h-59 plus
            // frontY.
            apdat_.DrawChara(g, 32, h - 59 + frontY, 38, frame_, 37, 100);
            apdat_.DrawChara(g, 208, h - 59 + frontY, 39, frame_, 34, 100);
            apdat_.DrawChara(g, 224, h - 59 + frontY, 39, frame_, 28, 100);

            g.PopOrigin();

            // The light effect is drawn in render mode 1, and the mode is reset right after so
            // that later drawing is not affected.
            g.SetRenderMode(1, 255, 255);

            resTitle_.DrawSeb(g, OFFSET_LEFT_SEB, 0, RESTITLE_SEB_LIGHT_EFFECT);
            g.SetRenderMode();

            if (state_ == STATE_FADE_IN)
            {
                // A full-screen white overlay whose alpha Graph.Easing moves from 255 toward 0, so
                // the scene appears out of white.
                int alpha = Graph.Easing(255, 0, 20, frame_, -100);
                Lib.FillAlpha(g, main.AppData.ColorWhite, 0, 0, w, h, alpha);
            }
            if (state_ == STATE_MENU)
            {
                // The start button is centred at x 120 and 125 px above the bottom, with its label
                // drawn 23 px lower.
                int buttonY = h - 125;
                resTitle_.DrawSebAnchor(g, 120.0f, buttonY, RESTITLE_SEB_BUTTON, Graphics.HCENTER);
                g.SetColor(99, 76, 55);
                g.PushFont(MyGraphics.FONT_LARGE);
                g.DrawStringBold("开始", 120.0f, buttonY + 23.0f, Lib.GetColorOfRGB(255, 236, 206), Graphics.HCENTER | Graphics.VCENTER);
                g.PopFont();
            }
            if (state_ == STATE_MENU)
            {
                // The logo bobs by up to 2 px: the sine of loopCounter_*10 is scaled by 2 and
                // truncated to an int.
                int logoY = (int)
                    (FastMath.Sin(loopCounter_ * 10) * 2);
                apdat_.DrawSebScale(g, OFFSET_LEFT_SEB, logoY, resTitle_.seb[RESTITLE_SEB_LOG], 0, 240, 155);
            }

            // Registers the touch area again on every frame.
            kairo.unity.surface.GameView.AddTouch(2, TouchOption.Create(2));
        }

        /** 再開処理 */
        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        /** 終了処理 */
        public override bool Finish()
        {
            base.Finish();
            if (resTitle_ != null)
            {
                // The field is set to null after Dispose so that a later LoadResource does not
                // dispose it a second time.
                resTitle_.Dispose();
                resTitle_ = null;
            }
            return true;
        }

        /** 選択状態を取得する */
        public override int GetTouchValue(int type, int index)
        {
            // Only the upper 16 bits are kept before matching, so low index bits do not affect the
            // type, and the base class also receives the masked type.
            type = (int)(type & 0xffff0000);
            switch (type)
            {
                case TouchOption.TYPE_MENU:
                    return selMenu_;
            }
            return base.GetTouchValue(type, index);
        }

        /** 選択状態を設定する */
        public override void SetTouchValue(int type, int value)
        {
            // Uses the same masking as GetTouchValue so that set and get match the same types.
            type = (int)(type & 0xffff0000);
            switch (type)
            {
                case TouchOption.TYPE_MENU:
                    selMenu_ = value;
                    break;
                default:
                    base.SetTouchValue(type, value);
                    break;
            }
        }

        /** タッチパネル操作イベント */
        public override bool OnTouchEvent(kairo.unity.surface.TouchEvent e)
        {
            // Reports every touch event as handled without acting on it; input is taken from key
            // checks and touch values instead.
            return true;
        }


    }
}
