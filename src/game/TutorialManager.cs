/*
 * チュートリアル: runs the steps of TutorialData in id order. A step shows its hint in a frame at
 * the bottom of the game screen (Draw) and a finger at its target (GetTargetType,
 * GetTargetMenu, which the forms test), and ends when its term holds (see IsCleared). A new game
 * starts at the first step; a script (Script.Type.Tutorial) goes on from a given step.
 */
using java.io;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;
using data;
using ext.util;
using main;

namespace game
{
	public class TutorialManager
	{
		public const int TERM_TAP = 0;

		/// <summary> The event termValue_ has run (each screen runs its guide event when it opens). </summary>
		public const int TERM_EVENT = 1;

		/// <summary> The player has built a facility whose model type is termValue_ (the map's own ones don't count). </summary>
		public const int TERM_BUILD = 2;

		/// <summary> A train set is placed on a platform (it runs once the platform has a route: TERM_ROUTE). </summary>
		public const int TERM_TRAIN_SET = 3;

		public const int TERM_ROUTE = 4;

		/// <summary> Key bit the hint frame's touch presses (a key button, touch id 5). </summary>
		private const int KEY_BIT_NEXT = 23;

		public const int WIDTH = 220;

		public const int HEIGHT = 40;

		/// <summary> The assistant's face (AppData.DrawChara image and animation). </summary>
		private const int CHARA_IMG = 28;

		private const int CHARA_ANIM = 41;

		private static TutorialManager instance_ = new TutorialManager();

		private static AppData apdat_ = AppData.GetInstance();

		/// <summary> Index of the current step in tutorialData_; -1 when no tutorial runs. </summary>
		private int step_;

		private int frame_;

		private TutorialManager()
		{
			step_ = -1;
		}

		public static TutorialManager GetInstance()
		{
			return instance_;
		}

		private TutorialData GetStep()
		{
			if (apdat_.save_ == null || !Lib.CheckLength(apdat_.tutorialData_, step_)) {
				return null;
			}
			return apdat_.tutorialData_[step_];
		}

		/// <summary> A new game: the tutorial starts at its first step. </summary>
		public void Init()
		{
			step_ = 0;
			frame_ = 0;
		}

		/// <summary> Goes on from the step with this id. </summary>
		public void Start(int tutorialId)
		{
			step_ = tutorialId;
			frame_ = 0;
		}

		public bool IsTutoring()
		{
			return GetStep() != null;
		}

		/// <summary> Where the finger points: 0 none, 2 the fever gauge, 3 the floor buttons. </summary>
		public int GetTargetType()
		{
			TutorialData step = GetStep();
			return step == null ? 0 : step.targetType_;
		}

		/// <summary> The menu (SubForm.MENU_STR id) the finger points at, -1 none. </summary>
		public int GetTargetMenu()
		{
			TutorialData step = GetStep();
			return step == null ? -1 : step.targetMenu_;
		}

		private bool IsCleared(TutorialData step)
		{
			int v = step.termValue_;
			switch (step.termType_) {
			case TERM_TAP:
				return Canvas.GetInstance().CheckKeyPulse(1 << KEY_BIT_NEXT);
			case TERM_EVENT:
				return Lib.CheckLength(apdat_.eventData_, v) && apdat_.eventData_[v] != null && apdat_.eventData_[v].state_ == EventData.STATE_DONE;
			case TERM_BUILD:
				foreach (ChipModel model in apdat_.chipModels_) {
					if (model != null && model.type_ == v && model.GetBuildNum() > 0) {
						return true;
					}
				}
				return false;
			case TERM_TRAIN_SET:
				foreach (TrainSet trainSet in TrainSetManager.GetInstance().trainSetSlots_) {
					if (trainSet != null && trainSet.IsPlaced()) {
						return true;
					}
				}
				return false;
			case TERM_ROUTE:
				foreach (RouteData route in apdat_.routeData_) {
					if (apdat_.map_.GetPlatformByRoute(route.id_) != null) {
						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary> Ends the step when its term holds; after the last step the tutorial is over. </summary>
		public void Update()
		{
			TutorialData step = GetStep();
			if (step == null || apdat_.map_ == null) {
				return;
			}
			frame_++;
			if (IsCleared(step)) {
				step_++;
				frame_ = 0;
			}
		}

		/// <summary> The hint frame with its top-left corner at (x, y). </summary>
		public void Draw(Graphics g, int x, int y)
		{
			TutorialData step = GetStep();
			if (step == null) {
				return;
			}
			Lib.FillBox(g, x, y, WIDTH, HEIGHT, AppData.ColorBlack, AppData.ColorWhite);
			g.ClipRect(x + 1, y + 1, HEIGHT - 2, HEIGHT - 2, true);
			apdat_.DrawChara(g, x + HEIGHT / 2, y + HEIGHT + 8, CHARA_ANIM, frame_, CHARA_IMG, 100);
			g.PopClip();
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			Lib.DrawString2(g, step.text_, x + HEIGHT, y + 2, WIDTH - HEIGHT - 4, HEIGHT - 4, Graphics.VCENTER);
			g.PopFont();
			if (step.termType_ == TERM_TAP) {
				if (frame_ / 10 % 2 == 0) {
					g.DrawString("▼", x + WIDTH - 4, y + HEIGHT - 3, Graphics.RIGHT);
				}
				GameView.AddTouch(g, 5, x, y, WIDTH, HEIGHT, 65536 | KEY_BIT_NEXT);
			}
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, step_);
		}

		public void Deserialize(InputStream stream)
		{
			step_ = StreamUtil.ReadInt(stream);
			frame_ = 0;
		}
	}
}
