/*
 * GameForm's callback delegates, the checks for a tappable facility and a present, the photo mode
 * (enter, take, finish) and the frame-rate boost.
 */
using kairo.common.cfg;
using kairo.unity.ui;
using game;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		/** 毎フレームの更新コールバック: 終わったら true */
		public delegate bool UpdateMethod();

		/** 描画コールバック */
		public delegate void DrawMethod(Graphics g);

		/** true の間は静的レイヤーも毎回描き直す (カメラ移動中) */
		public bool shouldDraw_;

		/** タッチで選べる施設のチップか */
		public bool IsSelectable(MapChip chip)
		{
			return chip != null && (chip.Check(data.ChipModel.FLAG_SELECT) || chip.GetModelType() == data.ChipModel.TYPE_CARPET);
		}

		/** 施設に置かれたプレゼント (アイテム) を受け取る */
		public void PickUpPresent(Building building)
		{
			int item = building.present_;
			building.present_ = -1;
			base.Push(SubForm.MakeGetEvent(5, item, 1, false));
		}

		/** 撮影モードに入る */
		public void CaptureMode()
		{
			// 撮影中は壁も描く
			drawWallBackup_ = apdat_.save_.ints[ApipIdManager.AP_MANAGER_INT_CONFIG_WALL_TILE];
			apdat_.save_.ints[ApipIdManager.AP_MANAGER_INT_CONFIG_WALL_TILE] = 0;
			captured_ = false;
			ChangeState(STATE_CAPTURE);
		}

		/** 撮影して共有する */
		public void Capture()
		{
			ext.util.SNSShareUtil.ShareScreenshot(LT("我的车站"), Config.URL_SITE);
			captured_ = true;
		}

		/** 撮影モードを終える */
		public void FinishCapture()
		{
			captured_ = false;
			apdat_.save_.ints[ApipIdManager.AP_MANAGER_INT_CONFIG_WALL_TILE] = drawWallBackup_;
			ChangeState(STATE_MAIN);
		}

		/** 描画「高」でカメラを動かしている間はフレームレートを上げる */
		private void CheckFpsBoost()
		{
			if (apdat_.sysSave_.ints[SAVE_INTS_DRAW] == 0 && (touchDragCamera_ || isPinch_))
			{
				formMan_.SetTargetFps(30);
			}
		}
	}
}
