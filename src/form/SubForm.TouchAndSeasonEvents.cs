/*
 * Part of SubForm: touch handling (the scroll list, the main menu and build tabs, the buttons),
 * BackTo, the season-event select screen (kind 58) after its Init, the screens of kinds 59 to 64
 * (season event, Lobi, town-develop complete, pay cost, background load, entrance load), the
 * text, side-chara, get-coin and train-set dialog renderers, the shop-code thread (ThreadStart
 * and the JRunnable Run), and the get-event types MailManager names.
 */
using System;
using ext.util;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using game;
using main;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		// MakeGetEvent の種類
		public const int GET_MONEY = 0;
		public const int GET_CREDIT = 1;
		public const int GET_FP = 2;
		public const int GET_ITEM = 5;

		/** スクロールリストの領域と要素のタッチはリストに渡す。メインメニューと建築のタブ、ボタンはここで扱う */
		public override bool OnTouchEvent(TouchEvent e)
		{
			// Area touches go only to the list and return its result. Element touches reach the
			// list and then fall through, so the same event can also match the tab and button
			// checks below or reach the base handler.
			TouchComponent c = e.component;
			if (scrollList_ != null && c.id == ScrollList.TOUCH_ID_AREA)
			{
				return scrollList_.OnTouchEvent(e);
			}
			if (scrollList_ != null && c.id == ScrollList.TOUCH_ID_ELEMENT)
			{
				// 要素の上から引いてもリストが動く (触れただけなら要素を選ぶ)
				scrollList_.OnTouchEvent(e);
			}
			// The masked part of c.value marks a tab, and its low 16 bits are the tab index, so a
			// value of TYPE_MENU|2 selects tab 2.
			if ((type_ == TYPE_MAIN_MENU || type_ == TYPE_BUILD) && c.id == 3 && (c.value & TOUCH_TYPE_MASK) == TouchOption.TYPE_MENU)
			{
				// タブ: そのタブの一覧に切り替える (決定は押さない)
				if (e.type == TouchEvent.TAP)
				{
					select_ = c.value & 0xFFFF;
					// The row selection goes back to the first row of the newly shown tab.
					select2_ = 0;
					int n;
					if (type_ == TYPE_MAIN_MENU)
					{
						AddSubMenu(SUB_MENU[select_], true);
						UpdateSoftLabel();
						// On the main menu the list length is taken after AddSubMenu has rebuilt
						// subMenus_ for the new tab; in build mode it is the size of that tab's
						// aryList_ entry.
						n = subMenus_.Length;
					}
					else
					{
						n = aryList_[select_].Size();
					}
					// The element count and the maximum are both set to n, and the scroll is
					// reset, so the list does not keep the previous tab's length or scroll offset.
					scrollList_.SetElementsNum(n);
					scrollList_.SetElementsMaxNum(n);
					scrollList_.ResetScroll();
				}
				// Tab touches return false whether or not they were taps, so the base handler
				// never sees them.
				return false;
			}
			if (c.id == GameView.ID_BUTTON)
			{
				// ボタン: メインメニューの任務 (キー25)、動向調査のおまかせ (キー26)
				if (e.type == TouchEvent.TAP)
				{
					if (type_ == TYPE_MAIN_MENU)
					{
						// The button only clicks a key on the canvas, so the key handling in
						// Update does the work, just as a real key press would.
						canvas_.KeyClick(33554432);
					}
					else if (type_ == TYPE_TARGET_CUSTOMER_SELECT)
					{
						canvas_.KeyClick(67108864);
					}
				}
				// All button events return false in every form type; in types other than these two
				// a tap does nothing.
				return false;
			}
			return base.OnTouchEvent(e);
		}

		/** リストの選択: TYPE_MENU|n は select_、0xC0000|n は select2_ (決定キーも押す) */
		public override int GetTouchValue(int type, int index)
		{
			switch (type & TOUCH_TYPE_MASK)
			{
				case TouchOption.TYPE_MENU:
					return select_;
				case 0xC0000:
					return select2_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			switch (type & TOUCH_TYPE_MASK)
			{
				case TouchOption.TYPE_MENU:
					select_ = value;
					return;
				case 0xC0000:
					select2_ = value;
					// Setting a row here also clicks KEY_SELECT, so touching a row both selects it
					// and decides it.
					canvas_.KeyClick(Canvas.KEY_SELECT);
					return;
			}
			base.SetTouchValue(type, value);
		}

		/** メインメニューか */
		private bool IsMenu()
		{
			return type_ == TYPE_MAIN_MENU;
		}

		/** 指定の種類のサブフォームまで上のフォームを閉じる */
		private void BackTo(int type)
		{
			// The search runs from the top of the stack downward, so when several SubForms share
			// the type, the topmost one is kept. If none matches, nothing is closed.
			int index = -1;
			for (int i = formMan_.GetFormsNum() - 1; i >= 0; i--)
			{
				FormBase f = formMan_.GetForm(i);
				if (f.GetId() == FORMID_SUB && ((SubForm)f).type_ == type)
				{
					index = i;
					break;
				}
			}
			if (index == -1)
			{
				return;
			}
			// Forms are removed from the top until the found form is on top, and that form itself
			// stays open. With 5 forms and index 2, two forms are removed.
			while (formMan_.GetFormsNum() - 1 > index)
			{
				formMan_.RemoveForm(formMan_.GetTopForm());
			}
		}

		// 季節イベント選択の更新
		bool UpdateSeasonEventSelect() {
			// While bool1_ is set, DrawSeasonEventSelect draws only the window, because
			// scrollList_ does not exist until this first Update builds it.
			if (bool1_) {
				// 最初の更新でリストを作る
				bool1_ = false;
				int size = ary1_.Size();
				scrollList_ = new ScrollList(1, 4, size, size, 36, 1, 131072, 0, true)
						.SetElementSize(212, 34).SetScrollBarOffset(2);
				ScrollListElementRender = SeasonEventSelectListRender;
			}
			// Each array2_ entry counts the frames since its row was toggled, up to
			// CHECK_BOX_SLIDE_FRAME_LENGTH. A toggle resets it to 0.
			for (int i = 0; i < array2_.Length; i++) {
				if (array2_[i] < CHECK_BOX_SLIDE_FRAME_LENGTH) {
					array2_[i]++;
				}
			}
			// 開いた直後は操作を受け付けない
			if (value1_ > 0) {
				value1_--;
				return true;
			}
			scrollList_.Update(true);
			// Only events whose state_ is 1 can be toggled; array1_ holds 1 for each chosen row
			// and 0 otherwise.
			if (canvas_.CheckKeyPulse(1048576)) {
				if (ary1_.IsEmpty()) {
					return true;
				}
				SeasonEventData data = ary1_.ElementAt(select_) as SeasonEventData;
				if (data.state_ == 1) {
					array1_[select_] = array1_[select_] == 0 ? 1 : 0;
					array2_[select_] = 0;
				}
			} else if (canvas_.CheckKeyPulse(33554432)) {
				return DecideSeasonEvents();
			}
			return true;
		}

		// 選んだ季節イベントを支払って開催する
		bool DecideSeasonEvents() {
			SeasonEventManager manager = SeasonEventManager.GetInstance();
			// Costs are summed per currency, indexed by costType_ from 0 to 2. For example, chosen
			// events costing 100 and 50 in currency 0 give costs[0] = 150, which is checked once
			// against the amount held.
			int[] costs = new int[3];
			for (int i = 0; i < ary1_.Size(); i++) {
				SeasonEventData data = ary1_.ElementAt(i) as SeasonEventData;
				if (data.state_ == 1 && array1_[i] != 0) {
					costs[data.costType_] += manager.GetCost(data);
				}
			}
			// Every currency is checked before anything is paid. On a shortage, only the first
			// short currency's event runs, nothing is paid and the select screen stays open.
			for (int type = 0; type < costs.Length; type++) {
				if (costs[type] > 0 && !apdat_.CheckCost(costs[type], type)) {
					apdat_.ExecNotEnoughEvent(type);
					return true;
				}
			}
			// The select screen closes before the event screens are pushed, so they do not stack
			// on top of it.
			Pop();
			for (int i = 0; i < ary1_.Size(); i++) {
				SeasonEventData data = ary1_.ElementAt(i) as SeasonEventData;
				if (data.state_ != 1 || array1_[i] == 0) {
					continue;
				}
				// Each chosen event pays its own GetCost and is started separately, so one
				// season-event screen is pushed per chosen event.
				apdat_.PayCost(manager.GetCost(data), data.costType_);
				manager.StartEvent(data);
				apdat_.Push(CreateSeasonEvent(data));
			}
			return true;
		}

		private void SeasonEventSelectListRender(Graphics g, int index, int x, int y)
		{
			DrawSeasonEventSelectListBox(g, x, y, index);
		}

		// 季節イベント選択の描画
		void DrawSeasonEventSelect(Graphics g) {
			DrawWindow(g, "季节活动", 0);
			if (bool1_) {
				return;
			}
			if (ary1_.IsEmpty()) {
				g.SetColor(AppData.ColorBlack);
				g.DrawString("没有活动", 10f, 50f);
			} else {
				DrawScrollList(g, 10, 29);
				// select_ indexes ary1_ directly, so it has to stay within the list's range.
				SeasonEventData data = ary1_.ElementAt(select_) as SeasonEventData;
				if (data.state_ == 1) {
					g.PushFont(10);
					g.SetColor(AppData.ColorBlack);
					DrawString(g, data.explain_, 10, 176, 220, 30, 34);
					g.PopFont();
				}
			}
			DrawButton(g, "決定", 71, 211, 94, 5, 0x10019, TouchOption.Create().Margin(10, 10, 10, 10));
		}

		// 季節イベントの作成
		public static SubForm CreateSeasonEvent(SeasonEventData data) {
			return new SubForm(TYPE_SEASON_EVENT) {
				arg_ = data
			};
		}

		// 季節イベントの初期化
		void InitSeasonEvent() {
			// Customers are taken in the order of apdat_.characters_, and only the first five that
			// match are kept. A target of -1 accepts any generation or gender.
			SeasonEventData ev = arg_ as SeasonEventData;
			// 対象の客 (最大5人) がやって来る
			ary1_ = new java.util.Vector();
			foreach (data.Character c in apdat_.characters_) {
				if (ary1_.Size() >= 5) {
					break;
				}
				if (c.type_ != data.Character.TYPE_CUSTOMER) {
					continue;
				}
				if (ev.targetGeneration_ != -1 && c.generation_ != ev.targetGeneration_) {
					continue;
				}
				if (ev.targetGender_ != -1 && c.gender_ != ev.targetGender_) {
					continue;
				}
				ary1_.Add(c);
			}
			// A specialChara_ of -1 means there is no special guest; any other value indexes
			// apdat_.characters_.
			chara_ = ev.specialChara_ == -1 ? null : apdat_.characters_[ev.specialChara_];
			processStep_ = SEASON_EVENT_STEP_CHARAS_COME_ON;
			jingle_ = 9;
		}

		// 季節イベントの更新
		bool UpdateSeasonEvent() {
			// The first five updates only count loopCounter2_, which DrawSeasonEvent uses to fade
			// and slide the panel in.
			if (loopCounter2_++ < 5) {
				return true;
			}
			frame_++;
			if (processStep_ == SEASON_EVENT_STEP_CHARAS_COME_ON) {
				// Customer i starts walking 4 frames after the one before and takes 20 frames, so
				// the last one arrives by frame 20 + 4(n-1). With 3 customers the key is accepted
				// from frame 33 on.
				if (frame_ > 20 + ary1_.Size() * 4 && canvas_.CheckKeyPulse(1048576)) {
					// Without a special guest the first press closes the screen. Otherwise the
					// second step starts, and frame_ restarts at 0.
					if (chara_ == null) {
						return Pop();
					}
					processStep_ = SEASON_EVENT_STEP_SPECIAL_CHARA_COME_ON;
					frame_ = 0;
				}
			} else if (frame_ > 10 && canvas_.CheckKeyPulse(1048576)) {
				return Pop();
			}
			return true;
		}

		// 季節イベントの描画
		void DrawSeasonEvent(Graphics g) {
			SeasonEventData ev = arg_ as SeasonEventData;
			// Over 5 frames the alpha rises from 0 to 255 while the panel's offset shrinks from 15
			// to 0.
			int a = Graph.Easing(0, 255, 5, loopCounter2_, 80);
			int b = Graph.Easing(15, 0, 5, loopCounter2_, 80);
			g.SetRenderMode(1, a);
			AppData.SetOffsetPosCenter(g, 240, 140, b);
			Lib.FillGradationRectV(g, 0, 0, 240, 140, Color(255, 255, 245, 255), Color(255, 239, 158, 255), 2);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(ev.name_, 120, 6, AppData.ColorBlack, 2);
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			DrawString(g, ev.explain_, 10, 24, 220, 40, 34);
			g.PopFont();
			for (int i = 0; i < ary1_.Size(); i++) {
				data.Character c = ary1_.ElementAt(i) as data.Character;
				// Each customer slides from x = 270, past the 240-pixel panel's right edge, to 30
				// + 36i.
				int x = Graph.Easing(270, 30 + i * 36, 20, frame_ - i * 4, 80);
				apdat_.DrawHuman(g, x, 120, 1, loopCounter_, c, 100, -1);
			}
			if (processStep_ == SEASON_EVENT_STEP_SPECIAL_CHARA_COME_ON) {
				g.SetRenderMode();
				// The panel darkens to alpha 128 over 10 frames behind the special guest, who
				// rises from y = 160 to 125.
				Lib.FillAlpha(g, Lib.BLACK, 0, 0, 240, 140, Graph.Easing(0, 128, 10, frame_));
				int y = Graph.Easing(160, 125, 10, frame_, 80);
				apdat_.DrawHuman(g, 120, y, 2, loopCounter_, chara_, 150, -1);
				// loopCounter_ / 10 % 2 makes the speech bubble bob by one pixel every 10 frames.
				apdat_.DrawFukidashi(g, LT("<0>来了!", chara_.name_), AppData.ColorBlack, 45, 64 + loopCounter_ / 10 % 2, 150, 21, 75, 34, false, 0);
			}
			g.SetRenderMode();
			GameView.AddTouch(2);
		}

		// Lobiの作成 (mode 0: チャット, 1: ランキング)
		public static SubForm CreateLobi(int mode, int number) {
			return new SubForm(TYPE_LOBI) {
				mode_ = mode,
				value1_ = number
			};
		}

		// Lobiの初期化
		void InitLobi() {
			if (mode_ == 0) {
				lobi.MyLobi.OpenChat(value1_);
			} else {
				// The high score is sent before the ranking opens.
				lobi.MyLobi.SendScore(value1_, apdat_.GetHighScore());
				lobi.MyLobi.OpenRanking(value1_);
			}
		}

		// Lobiの更新: 開いたら閉じる
		bool UpdateLobi() {
			// Lobi was opened in InitLobi; this screen only shows the connecting message for 10
			// frames and then closes.
			frame_++;
			if (frame_ > 10) {
				return Pop();
			}
			return true;
		}

		// Lobiの描画
		void DrawLobi(Graphics g) {
			DrawLoading(g, "正在连接…");
		}

		// 周辺の開発完了の作成
		public static SubForm CreateTownDevelopComplete(int property, int population, int routePoint, int currentPopulation) {
			return new SubForm(TYPE_TOWN_DEVELOP_COMPLETE) {
				value1_ = property,
				value2_ = population,
				value3_ = routePoint,
				value4_ = currentPopulation
			};
		}

		// 周辺の開発完了の初期化
		void InitTownDevelopComplete() {
			jingle_ = 9;
			// A row is null when its gain is not positive, and the draw code skips null rows. The
			// population row passes the current and the new population as one tab-joined argument
			// for <0> and <1>.
			textAry_ = new string[] {
				value1_ > 0 ? LT("客人的财产 +<0>", value1_) : null,
				value2_ > 0 ? LT("人口 <0>人 → <1>人", Comma(value4_) + "\t" + Comma(value4_ + value2_)) : null,
				value3_ > 0 ? LT("路线点数 +<0>", value3_) : null
			};
		}

		// 周辺の開発完了の更新
		bool UpdateTownDevelopComplete() {
			if (loopCounter2_++ < 5) {
				return true;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				return Pop();
			}
			return true;
		}

		// 周辺の開発完了の描画
		void DrawTownDevelopComplete(Graphics g) {
			int a = Graph.Easing(0, 255, 5, loopCounter2_, 80);
			int b = Graph.Easing(15, 0, 5, loopCounter2_, 80);
			g.SetRenderMode(1, a);
			AppData.SetOffsetPosCenter(g, 240, 111, b);
			Lib.FillGradationRectV(g, 0, 0, 240, 111, Color(255, 255, 245, 255), Color(255, 239, 158, 255), 2);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold("周边的开发完成!", 120, 6, AppData.ColorBlack, 2);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(apdat_.map_.GetMapData().name_, 120, 24, 2);
			int y = 42;
			// Rows are packed 20 pixels apart from y = 42, so if only the first and third rows are
			// shown, they land at 42 and 62.
			for (int i = 0; i < textAry_.Length; i++) {
				if (textAry_[i] == null) {
					continue;
				}
				Lib.FillBox(g, 35, y, 170, 18, new int[] { Color(255, 255, 255, 192), Color(192, 192, 192, 224) });
				g.SetColor(AppData.ColorBlack);
				g.DrawString(textAry_[i], 120, y + 9, 34);
				y += 20;
			}
			apdat_.DrawChara(g, 22, 106, 41, loopCounter_, 34, 100);
			apdat_.DrawChara(g, 218, 106, 41, loopCounter_, 28, 100);
			g.SetRenderMode();
			GameView.AddTouch(2);
		}

		// 支払いの作成: 支払った額を見せてから onPaid を呼ぶ
		public static SubForm CreatePayCost(int cost, int currency, PaidCostMethod onPaid) {
			return new SubForm(TYPE_PAY_COST) {
				value1_ = cost,
				value2_ = currency,
				OnPaidCost = onPaid
			};
		}

		// 支払いの初期化
		void InitPayCost() {
			frame_ = 0;
		}

		// 支払いの更新
		bool UpdatePayCost() {
			frame_++;
			// The callback runs on the 16th update, once the cost animation has finished.
			if (frame_ > 15) {
				// 先に閉じてから呼ぶ (呼び先がフォームを積んだり戻したりする)
				Pop();
				if (OnPaidCost != null) {
					OnPaidCost(true);
				}
			}
			return true;
		}

		// 支払いの描画
		void DrawPayCost(Graphics g) {
			// Over the same 15 frames, the amount rises 16 pixels and fades out.
			int oy = Graph.Easing(0, -16, 15, frame_, 80);
			int alpha = Graph.Easing(255, 0, 15, frame_, -100);
			AppData.SetOffsetPosCenter(g, 120, 24);
			g.SetRenderMode(1, alpha);
			DrawCurrencyIcon(g, value2_, 50, 12 + oy, 36);
			g.SetColor(AppData.ColorRed);
			g.DrawStringBold("-" + Comma(value1_), 60, 12 + oy, AppData.ColorWhite, 32);
			g.SetRenderMode();
		}

		// 裏読み込みの初期化
		void InitBackgroundLoad() {
			frame_ = 0;
		}

		// 裏読み込みの更新: 読み込みのスレッドが終われば閉じる
		bool UpdateBackgroundLoad() {
			frame_++;
			// Success and failure both close the form. If no thread is running at the first
			// update, it closes at once.
			if (threadState_ != THSTATE_RUN) {
				return Pop();
			}
			return true;
		}

		// 裏読み込みの描画
		void DrawBackgroundLoad(Graphics g) {
			DrawLoading(g, "正在读取中…");
		}

		// 入場読み込みの初期化
		void InitEntranceLoad() {
			frame_ = 0;
		}

		// 入場読み込みの更新: 暗転から明ける
		bool UpdateEntranceLoad() {
			frame_++;
			if (frame_ > 10) {
				return Pop();
			}
			return true;
		}

		// 入場読み込みの描画
		void DrawEntranceLoad(Graphics g) {
			// Resetting the origin lets the fade cover the whole screen whatever offset was set
			// earlier. The fade goes from opaque black to clear over the 10 frames before
			// UpdateEntranceLoad pops.
			g.SetOrigin(0, 0);
			int alpha = Graph.Easing(255, 0, 10, frame_, 80);
			Lib.FillAlpha(g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), alpha);
		}

		// 読み込み中の表示
		void DrawLoading(Graphics g, string text) {
			AppData.SetOffsetPosCenter(g, 180, 80);
			apdat_.resCom_.DrawSeb(g, 0, 0, 105);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(text, 90, 90, AppData.ColorBlack, 2);
		}

		// ダイアログ: 本文
		private void DialogTextRender(Graphics g, int x, int y)
		{
			g.SetColor(AppData.ColorBlack);
			DrawString(g, LT(text_), x, y, DialogBoxWidth, DialogBoxHeight, 34);
		}

		// ダイアログ: 両脇のキャラクター
		private void DialogSideCharasRender(Graphics g, int x, int y)
		{
			DrawSideCharas(g, x + 107, y + 71, 176, 37, loopCounter_, 34);
		}

		// ダイアログ: 硬币の入手
		private void DialogGetCoinRender(Graphics g, int x, int y)
		{
			DrawCoinOnStand(g, x + 36, y + 20);
			g.SetColor(AppData.ColorBlack);
			// The text is moved 72 pixels right to make room for the coin, and its width shrinks
			// by the same amount.
			DrawString(g, LT(text_), x + 72, y, DialogBoxWidth - 72, DialogBoxHeight, 34);
		}

		// ダイアログ: 車両編成 (arg_ の TrainSet)。名前に触れると名称変更
		private void DialogTrainSetRender(Graphics g, int x, int y)
		{
			game.TrainSet trainSet = arg_ as game.TrainSet;
			DrawTrainSetBox(g, x - 3, y + 7, -1, trainSet, Color(141, 225, 122, 255));
			GameView.AddTouch(g, 5, x + 68, y + 8, 149, 18, 0x10019);
		}

		// 通信スレッドを始める
		private void ThreadStart(int type)
		{
			// Every field is reset and threadState_ is set to RUN before Start, so Run's SUCCESS
			// or FAILURE cannot be overwritten afterwards.
			threadType_ = type;
			threadBeginTime_ = JSystem.CurrentTimeMillis();
			threadFrame_ = 0;
			gift_ = null;
			error_ = null;
			threadState_ = THSTATE_RUN;
			th_ = new JThread(this);
			th_.Start();
		}

		// 通信スレッド: 店舗コードを贈り物 (適用タスク) に換える
		public void Run()
		{
			try
			{
				// Only THTYPE_GIFT does any work; every other thread type reports success straight
				// away.
				if (threadType_ == THTYPE_GIFT)
				{
					gift_ = system.KairoService.GetInstance().Gift(password_);
				}
				threadState_ = THSTATE_SUCCESS;
			}
			catch (System.Exception e)
			{
				// On failure gift_ stays null and error_ holds Http's error text for the caller to
				// show.
				error_ = kairo.unity.io.Http.GetErrorText();
				if (Config.PRINT)
				{
					Log.Info(e);
				}
				threadState_ = THSTATE_FAILURE;
			}
		}
	}
}
