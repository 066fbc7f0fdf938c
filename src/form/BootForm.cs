/*
 * Runs the boot screen. It loads the save data, or creates it on first boot, and starts the
 * network service. It animates a scrolling train scene with a progress gauge while a background
 * thread works through boot, registration and load states. Init starts that thread on this form
 * itself. Run decides between registration and loading, fills the shared AppData with resource
 * packs, parsed data tables, sounds and text pictographs, and ends in the finish or error state.
 * Update and Draw run on the form's own loop and react to state_, loadCnt_ and frame_, which the
 * loader thread writes. In the finish state they play an exit animation, then hand over to the
 * title form; in the error state they show a dialog.
 */
namespace form {
    using System;
    using System.Threading;
    using java.lang;
    using java.util;
    using kairo.common.cfg;
    using kairo.unity.ad;
    using kairo.unity.form;
    using kairo.unity.graph;
    using kairo.unity.graphics;
    using kairo.unity.io;
    using kairo.unity.ui;
    using kairo.unity.util;
    using main;
    using system;
    using data;
    using ext.util;

    /// <summary>
    /// Form that also serves as its own loader thread body: Init passes this to a JThread, so Run
    /// executes off the form loop while Update and Draw keep animating.
    /// </summary>
    public class BootForm : MyFormBase, JRunnable {
        /// <summary>
        /// Loader states, held in state_ and switched only through ChangeState; each value also
        /// indexes a row of SOFT_LABELS.
        /// </summary>
        private const int STATE_BOOT = 0;

        private const int STATE_LOAD = 1;

        private const int STATE_REGIST = 2;

        private const int STATE_ERROR = 3;

        private const int STATE_FINISH = 4;

        /// <summary>
        /// Index into resLoad_.img for the bridge strip that Draw scrolls in two horizontal bands.
        /// </summary>
        private const int RESLOAD_IMG_BRIDGE = 1;

        /// <summary>
        /// Sprite indexes into resLoad_.seb, the pack read from load.dat in Init; RESLOAD_SEB_STR
        /// is drawn twice with different frames, once above the gauge and once at the bottom of the
        /// screen.
        /// </summary>
        private const int RESLOAD_SEB_BG = 0;

        private const int RESLOAD_SEB_BRIDGE = 1;

        private const int RESLOAD_SEB_GAUGE = 2;

        private const int RESLOAD_SEB_RUNNING_KAIRO_KUN = 3;

        private const int RESLOAD_SEB_STR = 4;

        private const int RESLOAD_SEB_TRAIN = 5;

        private const int RESLOAD_SEB_FALLING_KAIRO_KUN = 6;

        private const int RESLOAD_SEB_WAIRO_KUN = 7;

        private const int RESLOAD_SEB_KAPPA = 8;

        private const int RESLOAD_SEB_KUMAX = 9;

        /// <summary>
        /// One row per state, indexed by state value 0 to 4; each row holds the left and right
        /// indexes into AppData.softLabels_ that ChangeState applies.
        /// </summary>
        private static readonly int[][] SOFT_LABELS = {
            new int[2],
            new int[2],
            new int[2],
            new int[2],
            new int[2]
        };

        /// <summary>
        /// Written by ChangeState from both the loader thread and Init, and read by Update, _update
        /// and Draw on the form loop.
        /// </summary>
        private int state_;

        /// <summary>
        /// Ticks since the last ChangeState; only _update in the finish state advances it, capped
        /// at 100, and it drives the exit easing, fade and hand-over.
        /// </summary>
        private int frame_;

        /// <summary>
        /// Tick counter that wraps to 0 instead of overflowing: at int.MaxValue - 1 the next value
        /// is int.MaxValue % int.MaxValue = 0.
        /// </summary>
        private int loop_;

        /// <summary>
        /// Countdown of 50 ms sleeps at the end of Run before the finish state; pressing select
        /// sets it to 0.
        /// </summary>
        private int bowWait_;

        /// <summary>
        /// Gauge denominator; Draw shows loadCnt_ * 100 / loadMax_ percent and shows 0 while
        /// loadMax_ is 0.
        /// </summary>
        private int loadMax_;

        private int loadCnt_;

        /// <summary>
        /// Raw response from the registration call; Run reads its first line as a number to decide
        /// the pause length.
        /// </summary>
        private byte[] regist_;

        /// <summary>
        /// Message text shown by Update once the state becomes STATE_ERROR.
        /// </summary>
        private string error_;

        private int wait_;

        private const int WAIT = 0x4;

        /// <summary>
        /// Time up to which fixed 50 ms ticks have been consumed; Update advances it by whole ticks
        /// only.
        /// </summary>
        private long oldUpdateTime_;

        /// <summary>
        /// Total scroll distance in pixels, taken modulo the game width to wrap the bridge bands.
        /// </summary>
        private int scrollFrame_;

        /// <summary>
        /// Horizontal positions of the scene sprites, in the centered drawing origin set by
        /// SmartBeginPaint; _update moves them each tick by the current speed.
        /// </summary>
        private int trainX_;

        private int kairoX_;

        private int wairoX_;

        private int kappaX_;

        private int kumaxX_;

        /// <summary>
        /// Loader thread; Run clears it in its finally block on every exit path.
        /// </summary>
        private JThread th_;

        /// <summary>
        /// Exception behind the error state, handed to SpForm.Show when the pound key is held.
        /// </summary>
        private Exception e_;

        /// <summary>
        /// Loading-screen sprites and images, read from load.dat before anything is drawn; disposed
        /// in Finish.
        /// </summary>
        private ResourceManager resLoad_;

        /// <summary>
        /// Pre-rendered tiled background, so Draw copies one image per frame instead of tiling it
        /// again.
        /// </summary>
        private Image bgOffscreen_;

        /// <summary>
        /// Pairs of resource name and elapsed-time text, appended by RecordLoadTime.
        /// </summary>
        private Vector<string[]> loadElapsedTimeStrs_;

        /// <summary>
        /// Interstitial ad created before loading and shown and disposed after loading, only when
        /// the two save flags checked in Run are both zero.
        /// </summary>
        private kairo.unity.ad.InterstitialAd interstitial_;

        public BootForm()
            : base(FORMID_BOOT) {
        }

        /// <summary>
        /// Prepares save data, service and loading resources, then starts the loader thread; the
        /// steps are ordered so every field the thread and Draw read is set first.
        /// </summary>
        public override bool Init() {
            base.Init();
            // LoadSystem returning false marks a first boot, which creates the record store and
            // default save data before anything reads apdat_.sysSave_.
            bool firstBoot = false;
            if (!apdat_.LoadSystem()) {
                firstBoot = true;
                InitApp();
            }

            system.KairoService service = system.KairoService.GetInstance();
            // The service is given the first save blob, so it needs the save data loaded or
            // freshly created just above.
            service.Init(113, "game-dev.example", "game-live.example", apdat_.sysSave_.bins[0], 0, cfg.MyConfig.ROOT);
            // The server time is fetched from the development host when Config.DEBUG is set, and
            // from the live host otherwise.
            apdat_.FetchServerTime(Config.DEBUG ? "game-dev.example" : "game-live.example");
            canvas_.SetKeyRepeatInterval(10);
            canvas_.SetKeyDoubleInterval(4);
            apdat_.InitImageAtlas();
            // The loading pack has to be loaded before SetupBgOffscreen, because that renders its
            // background sprite.
            resLoad_ = new ResourceManager();
            resLoad_.Load(Storage.Read(3, false, "load.dat"), 3);
            // Zeroes all six counters in one chained assignment, so the gauge shows 0 until Load
            // sets loadMax_.
            frame_ = (loop_ = (bowWait_ = (loadMax_ = (loadCnt_ = (wait_ = 0)))));
            scrollFrame_ = 0;
            // Starting positions: the runner begins off screen left at -50 and moves right, while
            // the other characters begin to the right and move left.
            trainX_ = 26;
            kairoX_ = -50;
            wairoX_ = 276;
            kappaX_ = 412;
            kumaxX_ = 473;
            SetupBgOffscreen();
            // The state is set to STATE_BOOT before the thread starts, because Run branches on
            // state_ as soon as it begins.
            ChangeState(STATE_BOOT);
            regist_ = null;
            loadElapsedTimeStrs_ = new Vector<string[]>();
            th_ = new JThread(this);
            th_.Start();
            // The tick clock starts here, so the first Update counts only the time elapsed since
            // Init.
            oldUpdateTime_ = JSystem.CurrentTimeMillis();
            // On first boot, ads are switched off through Config.ADMOB_ENABLE.
            if (firstBoot) {
                Config.ADMOB_ENABLE = false;
            }

            return true;
        }

        /// <summary>
        /// Renders the repeating background sprite once into a 282x480 RGB565 image, disposing any
        /// earlier one so that repeated calls do not keep old images alive.
        /// </summary>
        private void SetupBgOffscreen() {
            if (bgOffscreen_ != null) {
                bgOffscreen_.Dispose();
            }

            int width = 282;
            int height = 480;
            bgOffscreen_ = Image.CreateImage(width, height, Image.Format.RGB565, unchecked ((Image.Filter)(-1)));
            // The render delegate captures width and height and draws into bgOffscreen_ through
            // Offscreen.Render.
            Offscreen.Render(bgOffscreen_, new Offscreen.RenderMethod(delegate (Graphics g, Offscreen offscreen) {
                Lib.DrawRepeatSeb(g, resLoad_.seb[RESLOAD_SEB_BG], 0, 0, width, height);
                return true;
            }));
        }

        /// <summary>
        /// Prototype instances whose order has to match both the table file list in scr.inf and the
        /// case numbers in Load's switch; CreateInstance clones each one's runtime type for every
        /// data line.
        /// </summary>
        private static readonly BaseData[] samples_ = {
            new ChipModel(),
            new MapData(),
            new EventMessage(),
            new Talk(),
            new News(),
            new Manual(),
            new ItemData(),
            new Character(),
            new CharaEventData(),
            new MailData(),
            new CarModel(),
            new EventData(),
            new RouteData(),
            new ResearchData(),
            new AffinityData(),
            new MapGroup(),
            new TraderData(),
            new SkillData(),
            new RankingData(),
            new PopEventData(),
            new MissionData(),
            new SeasonBonusData(),
            new SeasonEventData(),
            new MapTextData(),
            new TutorialData()
        };

        /// <summary>
        /// Runs once per form frame: handles the error dialog, the hand-over to the title form, and
        /// the fixed-step animation.
        /// </summary>
        public override bool Update() {
            base.Update();
            // Error state: the first pass builds and shows a dialog; later passes wait on that
            // dialog, then either open SpForm with the exception when the pound key is held or
            // remove every form.
            if (state_ == STATE_ERROR) {
                if (dialog_ != null) {
                    if ((canvas_.GetKeypadState() & Canvas.KEY_POUND) != 0) {
                        main.AppData.GetInstance().AddErrorLog("e:" + e_ + "\n");
                        return SpForm.Show(e_);
                    }

                    return formMan_.RemoveAllForms();
                }

                // When the common resources are already loaded, the in-game dialog is pushed;
                // otherwise a platform Dialog is used, since the in-game one draws with those
                // resources.
                if (apdat_.resCom_ != null) {
                    dialog_ = SubForm.MakeDialog(error_, "了解", 0, "信息");
                    dialog_.SetSoftLabel(dialog_.GetLeftSoftLabel(), AppData.softLabels_[0], null, null);
                    return formMan_.Push(dialog_);
                }

                // An HTTP error code of -1 gets a yes/no dialog, and yes opens the site URL in the
                // browser.
                if (Http.GetErrorCode() == -1) {
                    Dialog dialog = new Dialog(Dialog.DIALOG_YESNO, "错误");
                    dialog.SetText(error_);
                    if (dialog.Show() == Dialog.BUTTON_YES) {
                        Canvas.OpenBrowser(Config.URL_SITE);
                    }
                }
                else {
                    Dialog dialog = new Dialog(Dialog.DIALOG_OK, "错误");
                    dialog.SetText(error_);
                    dialog.Show();
                    if ((canvas_.GetKeypadState() & Canvas.KEY_POUND) != 0) {
                        main.AppData.GetInstance().AddErrorLog("e:" + e_ + "\n");
                        return SpForm.Show(e_);
                    }
                }

                return formMan_.RemoveAllForms();
            }

            // Leaves for the title form after 40 finish-state ticks, or sooner when select is
            // pressed.
            if ((state_ == STATE_FINISH) && (canvas_.CheckKeyPulse(Canvas.KEY_SELECT) || (frame_ >= 40))) {
                formMan_.ChangeCurrentForm(apdat_.frmTitle_);
            }

            formMan_.SetTargetFps(120);
            // Converts elapsed time into whole 50 ms ticks and carries the remainder: after 130
            // ms, steps is 2 and oldUpdateTime_ moves on 100 ms, leaving 30 ms for the next frame.
            int steps = (int)(JSystem.CurrentTimeMillis() - oldUpdateTime_) / 50;
            oldUpdateTime_ += steps * 50;
            // At most 20 ticks run per frame; oldUpdateTime_ has already moved past the skipped
            // ones, so a long stall is not replayed later.
            if (steps > 20) {
                steps = 20;
            }

            for (int i = 0; i < steps; i++) {
                this._update();
            }

            return true;
        }

        /// <summary>
        /// Advances the scene by one 50 ms tick: it moves the runner and the scroll, and in the
        /// finish state eases the runner back while frame_ counts toward the hand-over.
        /// </summary>
        public bool _update() {
            loop_ = (loop_ + 1) % int.MaxValue;
            // The base scroll speed is 6 pixels per tick; in the registration and error states the
            // scene still scrolls at this speed, but the runner neither animates nor moves.
            int speed = 6;
            if ((state_ == STATE_BOOT) || (state_ == STATE_LOAD)) {
                resLoad_.seb[RESLOAD_SEB_RUNNING_KAIRO_KUN].Frame();
                kairoX_ += speed;
            }
            else if (state_ == STATE_FINISH) {
                frame_++;
                if (frame_ > 100) {
                    frame_ = 100;
                }

                speed = Graph.Easing(6, 1, 80, frame_, 100);
                kairoX_ -= speed;
            }

            // Every sprite is shifted by the same speed, so the scenery moves together; the train
            // moves by 7 - speed, which at speed 6 is 1 pixel per tick.
            scrollFrame_ += speed;
            trainX_ += 7 - speed;
            wairoX_ -= speed;
            kappaX_ -= speed;
            kumaxX_ -= speed;
            return true;
        }

        /// <summary>
        /// Centers a 240x240 logical area in the game view; with a 480x320 view the origin becomes
        /// (120, 40).
        /// </summary>
        public void SmartBeginPaint(Graphics g) {
            g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2);
        }

        /// <summary>
        /// Draws the scene back to front, with the progress gauge while loading and a white fade
        /// during the finish state.
        /// </summary>
        public override void Draw(Graphics g) {
            base.Draw(g);
            if (!Active()) {
                return;
            }

            int width = view_.GetGameWidth();
            int height = view_.GetGameHeight();
            // The background is drawn with a source x offset of loop_ % 42, which shifts the
            // pre-rendered tiles by up to 41 pixels.
            g.DrawImage(bgOffscreen_, 0.0f, 0.0f, loop_ % 42, 0, width, height);
            SmartBeginPaint(g);
            // During the finish state the whole scene slides down by frame_ pixels, up to 100.
            if (state_ == STATE_FINISH) {
                g.SetOrigin(g.GetOriginX(), g.GetOriginY() + frame_);
            }

            g.SetSharpnessEnable(true, 1, 48, 48);
            int percent = (loadMax_ != 0) ? (loadCnt_ * 100 / loadMax_) : 0;
            resLoad_.DrawSeb(g, wairoX_, 131.0f, RESLOAD_SEB_WAIRO_KUN);
            // The bridge strip wraps around. The part from scrollX to the width is drawn at x 0
            // and the first scrollX pixels are drawn after it: with width 480 and scrollX 100,
            // source 100..480 lands at 0 and source 0..100 lands at 380.
            int scrollX = scrollFrame_ % width;
            Image img = resLoad_.img[RESLOAD_IMG_BRIDGE];
            g.DrawImage(img, 0.0f, 0.0f, scrollX, 16, width - scrollX, 204);
            g.DrawImage(img, width - scrollX, 0.0f, 0, 16, scrollX, 204);
            // Three train cars are drawn 120 pixels apart, at trainX_ - 240, trainX_ - 120 and
            // trainX_, each anchored at its bottom-right corner.
            for (int i = 2; i >= 0; i--) {
                resLoad_.DrawSebAnchor(g, trainX_ - (i * 120), 99.0f, RESLOAD_SEB_TRAIN, Graphics.BOTTOM | Graphics.RIGHT);
            }

            if (state_ == STATE_FINISH) {
                // The falling sprite takes its frame from frame_ through AppData.ClampMax, and the
                // running sprite is used in every other state.
                resLoad_.DrawSeb(g, kairoX_, 100.0f, RESLOAD_SEB_FALLING_KAIRO_KUN, AppData.ClampMax(frame_, 5));
            }
            else {
                resLoad_.DrawSeb(g, kairoX_, 100.0f, RESLOAD_SEB_RUNNING_KAIRO_KUN);
            }

            // The top 13 source rows of the bridge are drawn again at y 86, after the runner, so
            // they appear in front of it.
            g.DrawImage(img, 0.0f, 86.0f, scrollX, 0, width - scrollX, 13);
            g.DrawImage(img, width - scrollX, 86.0f, 0, 0, scrollX, 13);
            resLoad_.DrawSeb(g, kappaX_, 192.0f, RESLOAD_SEB_KAPPA);
            resLoad_.DrawSeb(g, kumaxX_, 147.0f, RESLOAD_SEB_KUMAX);
            // The title text and gauge are hidden once loading is finished.
            if (state_ != STATE_FINISH) {
                resLoad_.DrawSebAnchor(g, width / 2, 0.0f, RESLOAD_SEB_STR, 0, Graphics.HCENTER);
                apdat_.DrawHorizontalMeter(g, resLoad_, RESLOAD_SEB_GAUGE, 73, 171, percent);
            }

            // The origin is reset so the bottom caption sits 23 pixels above the real screen
            // bottom, not the centered area.
            g.SetOrigin(0, 0);
            resLoad_.DrawSebAnchor(g, width / 2, height - 23, RESLOAD_SEB_STR, 1, Graphics.HCENTER);
            g.SetSharpnessEnable(false);
            if (state_ == STATE_FINISH) {
                // Graph.Easing maps frame_ to a white overlay alpha in the range 0 to 255.
                int alpha = Graph.Easing(0, 0xff, 40, frame_, -100);
                Lib.FillAlpha(g, Lib.WHITE, 0, 0, width, height, alpha);
            }

            DrawLoadTime(g);
            kairo.unity.surface.GameView.AddTouch(2);
        }

        /// <summary>
        /// Runs on the loader thread. It loads resource packs, season chips, the compressed data
        /// tables, the sounds and the text pictographs into apdat_, and advances loadCnt_ through
        /// 34 steps: 7 packs, 25 tables, 1 in the sound delegate and 1 after it.
        /// </summary>
        private void Load() {
            long startTimeMs;
            loadMax_ = 34;
            loadCnt_ = 0;
            // Each entry pairs a record number in record store 1 with the AppData field it
            // replaces.
            object[][] packs = {
                new object[] {
                    3,
                    apdat_.resCom_
                },
                new object[] {
                    5,
                    apdat_.resBody_
                },
                new object[] {
                    6,
                    apdat_.resHead_
                },
                new object[] {
                    7,
                    apdat_.resTrain_
                },
                new object[] {
                    8,
                    apdat_.resFukidashi_
                },
                new object[] {
                    9,
                    apdat_.resGame_
                },
                new object[] {
                    14,
                    apdat_.resGadget_
                }
            };
            for (int i = 0; i < packs.Length; i++) {
                loadCnt_++;
                object[] pack = packs[i];
                // The array holds only the old reference, so the new manager is written back to
                // its field by record number in the chain below.
                int record = (int)pack[0];
                ResourceManager manager = pack[1] as ResourceManager;
                // Any previously loaded manager for this slot is disposed before it is replaced.
                if (manager != null) {
                    manager.Dispose();
                }

                startTimeMs = JSystem.CurrentTimeMillis();
                manager = new ResourceManager();
                // Each pack is read from record store 1 and timed, with its name taken from
                // AppData.RSFILENAMESS[1][record].
                manager.Load(RecordStore.ReadRecord(1, record), 3);
                RecordLoadTime(record, startTimeMs);
                if (record == 3) {
                    apdat_.resCom_ = manager;
                }
                else if (record == 5) {
                    apdat_.resBody_ = manager;
                }
                else if (record == 6) {
                    apdat_.resHead_ = manager;
                }
                else if (record == 7) {
                    apdat_.resTrain_ = manager;
                }
                else if (record == 8) {
                    apdat_.resFukidashi_ = manager;
                }
                else if (record == 9) {
                    apdat_.resGame_ = manager;
                }
                else if (record == 14) {
                    apdat_.resGadget_ = manager;
                }
            }

            // One manager per season chip record; these do not advance the gauge, and resChip_
            // starts on the first one.
            apdat_.resSeasonChips_ = new ResourceManager[AppData.SEASON_CHIPS.Length];
            for (int j = 0; j < apdat_.resSeasonChips_.Length; j++) {
                apdat_.resSeasonChips_[j] = new ResourceManager();
                apdat_.resSeasonChips_[j].Load(RecordStore.ReadRecord(1, AppData.SEASON_CHIPS[j]), 3);
            }

            apdat_.resChip_ = apdat_.resSeasonChips_[0];
            Lib.AddLifeImage(apdat_.resCom_);
            startTimeMs = JSystem.CurrentTimeMillis();
            // Record 0 holds the compressed data tables; the store is closed in finally even when
            // the read throws.
            RecordStore store = RecordStore.OpenRecordStore(1);
            byte[] src;
            try {
                src = store.ReadRecord(0);
            }
            finally {
                store.CloseRecordStore();
            }
            JarInflater inflater = null;
            // index and line track the table and row being parsed, so a failure can be logged with
            // its position.
            int index = -1;
            int line = -1;
            try {
                // The inflater now owns the data, and the local byte array is dropped so it can be
                // freed while parsing.
                inflater = new JarInflater(src);
                src = null;
                // scr.inf lists one table file name per entry of samples_, in the same order.
                string[] tableFiles = StringUtil.LoadStringArray(inflater, "scr.inf", true);
                for (int k = 0; k < samples_.Length; k++) {
                    index = k;
                    loadCnt_++;
                    string[] dataList = StringUtil.LoadStringArray(inflater, tableFiles[k], true);
                    BaseData[] records = null;
                    // Each case creates the AppData array for table k, sized to its line count,
                    // and keeps a BaseData view of it in records for the generic parsing loop.
                    switch (k) {
                        case 0:
                            records = apdat_.chipModels_ = new ChipModel[dataList.Length];
                            break;

                        case 1:
                            records = apdat_.mapList_ = new MapData[dataList.Length];
                            break;

                        case 2:
                            records = apdat_.eventMsgs_ = new EventMessage[dataList.Length];
                            break;

                        case 3:
                            records = apdat_.talks_ = new Talk[dataList.Length];
                            break;

                        case 4:
                            records = apdat_.news_ = new News[dataList.Length];
                            break;

                        case 5:
                            records = apdat_.manuals_ = new Manual[dataList.Length];
                            break;

                        case 6:
                            records = apdat_.itemData_ = new ItemData[dataList.Length];
                            break;

                        case 7:
                            records = apdat_.characters_ = new Character[dataList.Length];
                            break;

                        case 8:
                            records = apdat_.charaEventData_ = new CharaEventData[dataList.Length];
                            break;

                        case 9:
                            records = apdat_.mailData_ = new MailData[dataList.Length];
                            break;

                        case 10:
                            records = apdat_.carModels_ = new CarModel[dataList.Length];
                            break;

                        case 11:
                            records = apdat_.eventData_ = new EventData[dataList.Length];
                            break;

                        case 12:
                            records = apdat_.routeData_ = new RouteData[dataList.Length];
                            break;

                        case 13:
                            records = apdat_.researchData_ = new ResearchData[dataList.Length];
                            break;

                        case 14:
                            records = apdat_.affinityData_ = new AffinityData[dataList.Length];
                            break;

                        case 15:
                            records = apdat_.mapGroup_ = new MapGroup[dataList.Length];
                            break;

                        case 16:
                            records = apdat_.traders_ = new TraderData[dataList.Length];
                            break;

                        case 17:
                            records = apdat_.skillData_ = new SkillData[dataList.Length];
                            break;

                        case 18:
                            records = apdat_.rankingData_ = new RankingData[dataList.Length];
                            break;

                        case 19:
                            records = apdat_.popEventData_ = new PopEventData[dataList.Length];
                            break;

                        case 20:
                            records = apdat_.missionData_ = new MissionData[dataList.Length];
                            break;

                        case 21:
                            records = apdat_.seasonBonusData_ = new SeasonBonusData[dataList.Length];
                            break;

                        case 22:
                            records = apdat_.seasonEventData_ = new SeasonEventData[dataList.Length];
                            break;

                        case 23:
                            records = apdat_.mapTextData_ = new MapTextData[dataList.Length];
                            break;

                        case 24:
                            records = apdat_.tutorialData_ = new TutorialData[dataList.Length];
                            break;
                    }

                    // Each line becomes a fresh instance of the prototype's type and is parsed
                    // from a StringArrayStream; the source string is cleared right away to release
                    // memory.
                    for (int m = 0; m < dataList.Length; m++) {
                        line = m;
                        records[m] = CreateInstance(samples_[k]);
                        records[m].Load(new StringArrayStream(dataList[m]));
                        dataList[m] = null;
                    }

                    // Chip models and event data are passed through AppData.AdjustDataList with
                    // modes 0 and 1, and the result replaces the array just filled.
                    if (samples_[k] is ChipModel) {
                        apdat_.chipModels_ = apdat_.AdjustDataList(apdat_.chipModels_, 0) as ChipModel[];
                    }
                    else if (samples_[k] is EventData) {
                        apdat_.eventData_ = apdat_.AdjustDataList(apdat_.eventData_, 1) as EventData[];
                    }

                    // Looks up the special chip ids. The if-else chain gives each model at most
                    // one role, and a later model with the same role overwrites an earlier one.
                    if (samples_[k] is ChipModel) {
                        apdat_.hideChip_ = -1;
                        apdat_.wildChip_ = -1;
                        apdat_.expandableChip_ = -1;
                        apdat_.floorChip_ = -1;
                        apdat_.atriumChip_ = -1;
                        apdat_.destructChip_ = -1;
                        foreach (ChipModel model in apdat_.chipModels_) {
                            if (model != null) {
                                if (model.type_ == 11) {
                                    apdat_.hideChip_ = model.id_;
                                }
                                else if (model.Check(0x40)) {
                                    apdat_.wildChip_ = model.id_;
                                }
                                else if (model.Check(0x80)) {
                                    apdat_.expandableChip_ = model.id_;
                                }
                                else if (model.type_ == 7) {
                                    apdat_.floorChip_ = model.id_;
                                }
                                else if (model.Check(0x4000)) {
                                    apdat_.atriumChip_ = model.id_;
                                }
                                else if (model.Check(0x8000)) {
                                    apdat_.destructChip_ = model.id_;
                                }
                            }
                        }

                        // A role with no matching chip falls back to id 0 and is logged.
                        if (apdat_.hideChip_ == -1) {
                            apdat_.hideChip_ = 0;
                            Log.Println("[BootForm.Load] 未開拓床チップが見つかりません。");
                        }
                        if (apdat_.wildChip_ == -1) {
                            apdat_.wildChip_ = 0;
                            Log.Println("[BootForm.Load] 未開拓チップが見つかりません。");
                        }
                        if (apdat_.expandableChip_ == -1) {
                            apdat_.expandableChip_ = 0;
                            Log.Println("[BootForm.Load] 拡張可能チップが見つかりません。");
                        }
                        if (apdat_.floorChip_ == -1) {
                            apdat_.floorChip_ = 0;
                            Log.Println("[BootForm.Load] 床チップが見つかりません。");
                        }
                        if (apdat_.atriumChip_ == -1) {
                            apdat_.atriumChip_ = 0;
                            Log.Println("[BootForm.Load] 吹き抜けチップが見つかりません。");
                        }
                        if (apdat_.destructChip_ == -1) {
                            apdat_.destructChip_ = 0;
                            Log.Println("[BootForm.Load] 撤去チップが見つかりません。");
                        }
                    }

                    dataList = null;
                }

                // Builds affinityTable_, which matches chipModels_ by index: each slot lists the
                // ids of affinity records whose chipModel1_ equals that chip's id, and an empty
                // array where the chip is null.
                Vector<int> affinityIds = new Vector<int>();
                apdat_.affinityTable_ = new int[apdat_.chipModels_.Length][];
                for (int n = 0; n < apdat_.affinityTable_.Length; n++) {
                    ChipModel chipModel = apdat_.chipModels_[n];
                    if (chipModel == null) {
                        apdat_.affinityTable_[n] = new int[0];
                    }
                    else {
                        // The one Vector is cleared and reused for every chip, and ToArray copies
                        // its contents out before the next chip.
                        affinityIds.RemoveAllElements();
                        foreach (AffinityData affinity in apdat_.affinityData_) {
                            if (affinity.chipModel1_ == chipModel.id_) {
                                affinityIds.Add(affinity.id_);
                            }
                        }

                        apdat_.affinityTable_[n] = affinityIds.ToArray();
                    }
                }
            }
            catch (Exception exception) {
                // The failing table index and row are logged, and the exception is rethrown so Run
                // enters its load-failure path.
                if (Config.PRINT) {
                    Lib.Log("xls load err : " + index + " line = " + line);
                }

                throw exception;
            }
            finally {
                // The inflater is closed on both success and failure.
                if (inflater != null) {
                    inflater.Close();
                    inflater = null;
                }
            }

            RecordLoadTime(0, startTimeMs);
            if (apdat_.resSound_ != null) {
                apdat_.resSound_.Dispose();
            }

            // Sound loading is passed to the UI thread through RunOnUiThread; the delegate assigns
            // the captured startTimeMs and records its own load time under resource 2.
            IApplication.GetCurrentApp().RunOnUiThread(delegate () {
                startTimeMs = JSystem.CurrentTimeMillis();
                apdat_.resSound_ = new ResourceManager();
                apdat_.resSound_.Load(AppData.RSFILENAMESS[1][2], 3);
                loadCnt_++;
                // BGM entries get sound type 0 and loop -1, except BGM id 4, which gets loop 0;
                // every SE entry gets sound type 1.
                for (int item = 0; item < AppData.BGM.Length; item++) {
                    apdat_.resSound_.sound[AppData.BGM[item]].SetSoundType(0);
                    if (AppData.BGM[item] == 4) {
                        apdat_.resSound_.sound[AppData.BGM[item]].SetLoop(0);
                    }
                    else {
                        apdat_.resSound_.sound[AppData.BGM[item]].SetLoop(-1);
                    }
                }

                for (int seIndex = 0; seIndex < AppData.SE.Length; seIndex++) {
                    apdat_.resSound_.sound[AppData.SE[seIndex]].SetSoundType(1);
                }

                RecordLoadTime(2, startTimeMs);
                return;
            }, false);
            loadCnt_++;
            // Registers inline pictograph keys for text layout, each mapped to a sprite and frame
            // in the common pack, so resCom_ must be loaded by now.
            Graphics.SetAutoTextLayout(true);
            TextLayout.AddPictograph("lamp", apdat_.resCom_.seb[50], 0, 1, 0, 0, 0);
            TextLayout.AddPictograph("money", apdat_.resCom_.seb[34], 0, 0, 0, -1, 2);
            TextLayout.AddPictograph("coin", apdat_.resCom_.seb[55], 0, 0, 0, -2, 0);
            TextLayout.AddPictograph("man", apdat_.resCom_.seb[26], 12, 0, -1, 1, 0);
            TextLayout.AddPictograph("help_00", apdat_.resCom_.seb[142], 0, 0, 0, 0, 0);
            TextLayout.AddPictograph("help_01", apdat_.resCom_.seb[142], 1, 0, 0, 0, 0);
            // Attribute keys 1 to 6 map to frames 0 to 5 of sprite 56.
            for (int i = 1; i < 7; i++) {
                TextLayout.AddPictograph(AppData.ATTRIBUTE_PIC_KEYS[i], apdat_.resCom_.seb[56], i - 1, 1, 0, 0, 2);
            }
        }

        /// <summary>
        /// Returns a new object of the prototype's exact runtime type through its parameterless
        /// constructor.
        /// </summary>
        private static BaseData CreateInstance(BaseData type) {
            return (BaseData)Activator.CreateInstance(type.GetType());
        }

        public override bool Resume() {
            base.Resume();
            return true;
        }

        /// <summary>
        /// Releases the loading-screen pack and the background image and nulls both, so a second
        /// call does nothing.
        /// </summary>
        public override bool Finish() {
            base.Finish();
            if (resLoad_ != null) {
                resLoad_.Dispose();
                resLoad_ = null;
            }

            if (bgOffscreen_ != null) {
                bgOffscreen_.Dispose();
                bgOffscreen_ = null;
            }

            return true;
        }

        /// <summary>
        /// Switches state, applies that state's soft labels, and restarts frame_ at 0, which the
        /// finish-state timing depends on.
        /// </summary>
        private void ChangeState(int state) {
            int[] numArray = SOFT_LABELS[state];
            SetSoftLabel(AppData.softLabels_[numArray[0]], AppData.softLabels_[numArray[1]], null, null);
            state_ = state;
            frame_ = 0;
        }

        /// <summary>
        /// First-boot setup: creates the record store, reserves a 0x1000-byte record and ten
        /// 0x80000-byte records in store 0, then writes default system save data.
        /// </summary>
        private void InitApp() {
            RecordStore.CreateRecordStore();
            RecordStore store = null;
            try {
                store = RecordStore.OpenRecordStore(0);
                store.AddRecord(0x1000);
                // The log shows the space left in kilobytes with two digits after the point: 5000
                // bytes gives 4 and (904 * 100 / 1024) = 88, so "4.88kb".
                int available = store.GetSizeAvailable() - RecordStore.GetRecordInfoSize();
                if (Config.PRINT) {
                    Log.Info(string.Concat(new object[] {
                        "セーブデータ領域:",
                        available,
                        "byte (",
                        available / 0x400,
                        ".",
                        (available % 0x400) * 100 / 0x400,
                        "kb)"
                    }));
                }

                for (int i = 0; i < 10; i++) {
                    store.AddRecord(0x80000);
                }
            }
            finally {
                // The store is closed whether or not adding records failed.
                if (store != null) {
                    store.CloseRecordStore();
                    store = null;
                }
            }

            apdat_.InitSystemSaveData();
            apdat_.SaveSystem();
        }

        /// <summary>
        /// Loader thread body. It moves through the boot, registration and load steps in order by
        /// checking state_ after each one; any step can stop early in STATE_ERROR.
        /// </summary>
        public void Run() {
            // The gauge reads 0 until Load sets its own maximum.
            loadMax_ = 0;
            loadCnt_ = 0;
            try {
                if (state_ == 0) {
                    try {
                        // The first save int is raised to at least 0x71, the same value passed to
                        // the service in Init.
                        if (apdat_.sysSave_.ints[0] < 0x71) {
                            apdat_.sysSave_.ints[0] = 0x71;
                            apdat_.SaveSystem();
                        }

                        // The countdown in save int 5 drops by one each boot; once it reaches 0 or
                        // below and registration is enabled, the registration step runs. For
                        // example, 1 becomes 0 and triggers it.
                        apdat_.sysSave_.ints[5]--;
                        apdat_.SaveSystem();
                        // Trial builds always go straight to loading.
                        if (Config.TRIAL_VERSION) {
                            ChangeState(1);
                        }
                        else {
                            bool flag = (apdat_.sysSave_.ints[5] <= 0) && Config.REGIST_ENABLE;
                            if (flag) {
                                ChangeState(2);
                            }
                            else {
                                ChangeState(1);
                            }
                        }
                    }
                    catch (Exception exception) {
                        if (Config.PRINT) {
                            Log.Info(exception);
                        }

                        e_ = exception;
                        error_ = "读取失败。";
                        ChangeState(3);
                        return;
                    }
                }

                // Registration calls CgiRegist unless DEBUG_CMD is set, then resets the countdown
                // to 30 boots; a failure shows the HTTP error text.
                if (state_ == 2) {
                    try {
                        if (!Config.DEBUG_CMD) {
                            try {
                                regist_ = apdat_.CgiRegist("-1", "0");
                                apdat_.sysSave_.ints[5] = 30;
                                apdat_.SaveSystem();
                            }
                            catch (Exception exception2) {
                                Log.Info(exception2);
                                e_ = exception2;
                                error_ = apdat_.GetHttpErrorText();
                                ChangeState(3);
                                return;
                            }
                        }

                        ChangeState(1);
                    }
                    catch (Exception exception3) {
                        if (Config.PRINT) {
                            Log.Info(exception3);
                        }
                    }
                }

                // The ad starts loading before Load, so it can be ready by the time loading ends.
                if (state_ == STATE_LOAD) {
                    try {
                        if ((apdat_.sysSave_.ints[20] == 0) && (apdat_.sysSave_.ints[34] == 0)) {
                            interstitial_ = new kairo.unity.ad.InterstitialAd();
                            interstitial_.SetAdUnitId("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
                            interstitial_.Load();
                        }

                        Load();
                        apdat_.SaveSystem();
                    }
                    catch (Exception exception4) {
                        if (Config.PRINT) {
                            Log.Info(exception4);
                        }

                        // After a load failure, a resource re-download is tried before entering
                        // the error state; errors from that attempt are only logged.
                        e_ = exception4;
                        error_ = "读取失败。";
                        try {
                            apdat_.ResourceReDownload();
                        }
                        catch (Exception exception5) {
                            if (Config.PRINT) {
                                Log.Info(exception5);
                            }
                        }

                        ChangeState(STATE_ERROR);
                        return;
                    }
                }

                try {
                    // Polls every 10 ms until the ad leaves NotReady, shows it, and always
                    // disposes it; ad errors are ignored so booting goes on.
                    if ((interstitial_ != null) && ((apdat_.sysSave_.ints[20] == 0) && (apdat_.sysSave_.ints[34] == 0))) {
                        try {
                            while (interstitial_.GetState() == kairo.unity.ad.InterstitialAd.State.NotReady) {
                                JThread.Sleep(10L);
                            }

                            interstitial_.Show();
                        }
                        catch (Exception) {
                        }
                        finally {
                            if (interstitial_ != null) {
                                interstitial_.Dispose();
                                interstitial_ = null;
                            }
                        }
                    }

                    // The closing pause is 5 ticks of 50 ms, and is skipped when the registration
                    // response's first line is a number above 0x71 or when parsing fails.
                    bowWait_ = 5;
                    if (regist_ != null) {
                        string[] strArray = StringUtil.Split(JString.New(regist_), "\n");
                        if (JInteger.ParseInt(strArray[0]) > 0x71) {
                            bowWait_ = 0;
                        }
                    }
                }
                catch (Exception) {
                    bowWait_ = 0;
                }

                try {
                    system.KairoService service = system.KairoService.GetInstance();
                    // Starts the service; if no forms remain afterwards, Run returns without
                    // reaching the finish state.
                    service.Start();
                    if (formMan_.GetFormsNum() == 0) {
                        return;
                    }
                }
                catch (Exception exception6) {
                    if (Config.PRINT) {
                        Log.Info(exception6);
                    }

                    e_ = exception6;
                    // Service failures show the HTTP error text.
                    error_ = Http.GetErrorText();
                    ChangeState(STATE_ERROR);
                    return;
                }

                // A rented high-speed mode still active at boot is returned here.
                if (apdat_.IsRentalHighspeedMode()) {
                    apdat_.ReturnHighspeedMode();
                }

                // Each tick sleeps 50 ms, so 5 ticks is about 250 ms, and a select key press ends
                // the wait early.
                while (bowWait_ > 0) {
                    try {
                        JThread.Sleep(50L);
                    }
                    catch (ThreadAbortException) {
                    }

                    bowWait_--;
                    if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
                        bowWait_ = 0;
                    }
                }

                // Entering the finish state resets frame_, which starts the exit animation and the
                // 40-tick timer in Update.
                ChangeState(STATE_FINISH);
            }
            finally {
                // The thread reference is cleared on every exit path, including early returns and
                // exceptions.
                th_ = null;
            }
        }

        /// <summary>
        /// Appends the resource name and the milliseconds since startTimeMs; res indexes
        /// AppData.RSFILENAMESS[1].
        /// </summary>
        private void RecordLoadTime(int res, long startTimeMs) {
            string name = AppData.RSFILENAMESS[1][res];
            long elapsed = JSystem.CurrentTimeMillis() - startTimeMs;
            loadElapsedTimeStrs_.Add(new string[] {
                name,
                elapsed + "ms"
            });
        }

        private void DrawLoadTime(Graphics g) {
        }
    }
}
