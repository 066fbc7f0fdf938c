/*
 * Runs one multi-purpose child window whose behaviour is chosen by the integer kind in type_. Init
 * reads that kind's row of configData_ for soft-key labels, window size and vertical offset, then
 * calls the per-kind initializer. Each frame, Update does shared work first (wait countdown,
 * tutorial, window frame counter, background blur, diagonal-key filtering, jingle playback) and
 * then the per-kind update. Draw dims the screen, places the window for screens larger than 240
 * and calls the per-kind drawer. The static factories construct kinds 0, 1 and 3 and fill fields
 * that those later Init, Update and Draw calls read.
 */
using kairo.common;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;

using java;
using java.lang;

using ext.util;
using surface;
using kairo.unity.surface;
using main;
using game;
using system;
using system.form;
using data;


namespace form
{

public partial class SubForm : MyFormBase, JRunnable
{
	public override bool Init()
	{
		base.Init();
		jingle_=-1;
		frame_=0;
		// Row layout of configData_[type_]: column 0 is the main soft label, 1 the sub label, 2 a
		// vertical offset used by Draw, and 3 an index into AppData.WINDOW_SIZES.
		int label=configData_[type_][0];
		int subLabel=configData_[type_][1];
		// In the trial build, menu kinds show soft label 11 in place of their configured main
		// label.
		if(Config.TRIAL_VERSION && IsMenu())
			label=11;
		SetSoftLabel(AppData.softLabels_[label],AppData.softLabels_[subLabel],null,null);
		winType_=configData_[type_][3];
		winW_=AppData.WINDOW_SIZES[winType_][0];
		winH_=AppData.WINDOW_SIZES[winType_][1];
		// Restarts the counter that Update raises by one per frame and caps at 20.
		apdat_.windowFrame_=0;
		// -1 means the background blur has not been started for this window; Update sets it to 0
		// when it first enables the blur.
		blurFrame_=-1;

		// Kinds with no case here (for example 9, 10, 11 and 13) get only the shared setup above.
		switch(type_)
		{
		case TYPE_TALK:	InitTalk();break;
		case TYPE_DIALOG:	InitDialog();break;
		case TYPE_EVENT:	InitEvent();break;
		case TYPE_CONFIG:	InitConfig();break;
		case TYPE_MANUAL:	InitManual();break;
		case TYPE_SAVE:	InitSave();break;
		case TYPE_NEWS:	InitNews();break;
		case TYPE_WAIT:	InitWait();break;
		case TYPE_MAIN_MENU:	InitMainMenu();break;
		case TYPE_BUILD:	InitBuild();break;
		case TYPE_EXPAND:	InitExpand();break;
		case TYPE_ADD_FLOOR:	InitAddFloor();break;
		case TYPE_ITEM_SHOP:	InitItemShop();break;
		case TYPE_COIN_SHOP:	InitCoinShop();break;
		case TYPE_BUILD_INFO:	InitBuildInfo();break;
		case TYPE_CUSTOMER_INFO:	InitCustomerInfo();break;
		case TYPE_CUSTOMER_LIST:	InitCustomerList();break;
		case TYPE_MAP_SELECT:	InitMapSelect();break;
		case TYPE_MAP_SELECT_MENU:	InitMapSelectMenu();break;
		case TYPE_TRAIN_SET_SELECT:	InitTrainSetSelect();break;
		case TYPE_TRAIN_SET:	InitTrainSet();break;
		case TYPE_TRAIN_SET_CONFIRM:	InitTrainSetConfirm();break;
		case TYPE_TRAIN_PLACE:	InitTrainPlace();break;
		case TYPE_ROUTE_SELECT:	InitRouteSelect();break;
		case TYPE_RESEARCH:	InitResearch();break;
		case TYPE_RESEARCH_MENU:	InitResearchMenu();break;
		case TYPE_BUILD_INVEST:	InitBuildInvest();break;
		case TYPE_MAIL_BOX:	InitMailBox();break;
		case TYPE_MAIL:	InitMail();break;
		case TYPE_RESEARCHER_LEVEL_UP:	InitResearcherLevelUp();break;
		case TYPE_TRAIN_DEVELOP:	InitTrainDevelop();break;
		case TYPE_TRAIN_DEVELOP_CONFIRM:	InitTrainDevelopConfirm();break;
		case TYPE_TOWN_DEVELOP:	InitTownDevelop();break;
		case TYPE_TOWN_DEVELOP_CONFIRM:	InitTownDevelopConfirm();break;
		case TYPE_TARGET_CUSTOMER_SELECT:	InitTargetCustomerSelect();break;
		case TYPE_CAMERA_MOVE:	InitCameraMove();break;
		case TYPE_CAR_PICTURE_BOOK:	InitCarPictureBook();break;
		case TYPE_BALANCE_REPORT:	InitBalanceReport();break;
		case TYPE_MAP_LEVEL_UP:	InitMapLevelUp();break;
		case TYPE_YEARLY_REPORT:	InitYearlyReport();break;
		case TYPE_NATIONAL_RANKING:	InitNationalRanking();break;
		case TYPE_RECRUIT_SELECT:	InitRecruitSelect();break;
		case TYPE_ITEM_BUY:	InitItemBuy();break;
		case TYPE_ITEM_BOX:	InitItemBox();break;
		case TYPE_ITEM_EQUIP:	InitItemEquip();break;
		case TYPE_HIGHSCORE:	InitHighscore();break;
		case TYPE_MAP_LOAD:	InitMapLoad();break;
		case TYPE_TRADER_SELECT:	InitTraderSelect();break;
		case TYPE_TRAIN_SET_APPLY:	InitTrainSetApply();break;
		case TYPE_MESSAGE_BOX:	InitMessageBox();break;
		case TYPE_SHOP_SELECT:	InitShopSelect();break;
		case TYPE_PLATFORM_SELECT:	InitPlatformSelect();break;
		case TYPE_RANKING_BONUS:	InitRankingBonus();break;
		case TYPE_STATION_PROFITS:	InitStationProfits();break;
		case TYPE_SEASON_EVENT_SELECT:	InitSeasonEventSelect();break;
		case TYPE_SEASON_EVENT:	InitSeasonEvent();break;
		case TYPE_LOBI:	InitLobi();break;
		case TYPE_TOWN_DEVELOP_COMPLETE:	InitTownDevelopComplete();break;
		case TYPE_PAY_COST:	InitPayCost();break;
		case TYPE_BACKGROUND_LOAD:	InitBackgroundLoad();break;
		case TYPE_ENTRANCE_LOAD:	InitEntranceLoad();break;
		}
		return true;
	}

	public static SubForm MakeDialog(string text,string buttons="了解",int defaultSelect=0,string title="メッセージ")
	{
		// Dialog type 0 renders only the text and the buttons.
		return MakeDialog(0, text, buttons, defaultSelect, title);
	}

	public static SubForm MakeDialog(int type,string text,string buttons="了解",int defaultSelect=0,string title="メッセージ",object arg=null)
	{
		// Kind 1 is the dialog; InitDialog, UpdateDialog and DrawDialog later read the fields set
		// here.
		SubForm f=new SubForm(TYPE_DIALOG);
		f.dialogType_=type;
		f.text_=text;
		// Button captions are tab-separated, so "A\tB" gives two buttons with select_ indexing
		// into them.
		f.selectButtons_=StringUtil.Split(buttons,"\t");
		f.title_=title;
		f.select_=defaultSelect;
		f.arg_ = arg;
		return f;
	}

	public void InitDialog()
	{
		x_=0;
		y_=0;
		// A font size of 0 means none was set, so 12 is used.
		if(fontSize_==0) fontSize_=12;
		// A lone button whose caption matches LT("了解") sets touchAnywhere_.
		if(selectButtons_.Length==1 && selectButtons_[0].Equals(LT("了解")))
			touchAnywhere_=true;
		// Each row is indexed by dialogType_ and lists the renderers that run in order, with the
		// buttons always last; a dialogType_ outside 0..7 throws.
		DialogRenderMethod[][] methods={
			new DialogRenderMethod[]{ DialogTextRender, DialogButtonsRender },
			new DialogRenderMethod[]{ DialogTextRender, DialogSideCharasRender, DialogButtonsRender },
			new DialogRenderMethod[]{ DialogGetCoinRender, DialogButtonsRender },
			new DialogRenderMethod[]{ DialogTrainSetRender, DialogButtonsRender },
			new DialogRenderMethod[]{ DialogTextRender, DialogBuildInvestRender, DialogButtonsRender},
			new DialogRenderMethod[]{ DialogTextRender, DialogSpeedUpRender, DialogButtonsRender},
			new DialogRenderMethod[]{ DialogRankingBonusRender, DialogButtonsRender},
			new DialogRenderMethod[]{ DialogHighSpeedModeRender, DialogButtonsRender}
		};

		// The += appends to DialogRender, so running InitDialog a second time on the same form
		// would invoke every renderer twice.
		foreach(DialogRenderMethod drm in methods[dialogType_])
			DialogRender+=drm;

		if(dialogType_==7){
			// Dialog type 7 also pushes a billing form over this dialog.
			Push(new BillingForm(6));
		}
	}

	/// <summary>
	/// Closing stores the outcome in result_: the chosen button index on confirm, or -1 when soft
	/// label 3 is pressed.
	/// </summary>
	public bool UpdateDialog()
	{
		frame_=(frame_+1)%int.MaxValue;
		if(canvas_.CheckKeyRepeat(262144))
		{
			// Wraps forward: with 3 buttons, select_ 2 becomes (2+1)%3 = 0.
			select_=(select_+1)%selectButtons_.Length;
		}
		else if(canvas_.CheckKeyRepeat(65536))
		{
			// Adding Length keeps the operand non-negative: with 3 buttons, select_ 0 becomes
			// (0-1+3)%3 = 2.
			select_=(select_-1+selectButtons_.Length)%selectButtons_.Length;
		}
		else if(canvas_.CheckKeyPulse(1048576))
		{
			result_=select_;
			return Pop();
		}
		else if(canvas_.CheckKeyPulse(33554432))
		{
			// Only dialog type 3 reacts to this key, passing arg_ as a TrainSet; if arg_ is not a
			// TrainSet, the `as` cast yields null.
			if(dialogType_==3)
				apdat_.ShowTrainSetNameInputPanel(arg_ as game.TrainSet);
		}
		else if(apdat_.IsPushSoftLabel(3))
		{
			result_=-1;
			return Pop();
		}
		return true;
	}

	public void DrawDialog(Graphics g)
	{
		DrawWindow(g,title_,1);
		int x=8;
		int y=33;
		// The box starts at (8,33) under the title bar, and the renderers receive the same origin.
		ext.util.Lib.FillBox(g,x,y,DialogBoxWidth,DialogBoxHeight,new int[]{ ext.util.Lib.GetColorOfRGB(197,205,219), ext.util.Lib.GetColorOfRGB(245,251,247) });
		g.PushFont(fontSize_);
		// Invokes every renderer that InitDialog chained, in chain order, each with the same box
		// origin.
		DialogRender(g,x,y);
		g.PopFont();
	}

	public override bool Update()
	{
		base.Update();
		FormManager fm=FormManager.GetInstance();

		// Cleared every frame so that _draw is not suppressed once this form updates.
		untilActiveHide_=false;
		// While wait_ is counting down, every form is redrawn and the rest of the frame is
		// skipped; with wait_ = 2, the first frame returns at 1 and the second reaches 0 and
		// continues.
		if(wait_>0)
		{
			formMan_.DrawAllForms();
			wait_--;
			if(wait_>0)
				return true;
		}

		//チュートリアルの更新
		TutorialManager.GetInstance().Update();

		// The counter is capped at 20 and is not raised further.
		apdat_.windowFrame_++;
		if(apdat_.windowFrame_>20) apdat_.windowFrame_=20;

		// Priority 0 starts the blur only once per window, because blurFrame_ leaves -1 the first
		// time; any other priority turns the blur off.
		if(apdat_.GetPriority()==0)
		{
			if(apdat_.frmGame_.blur_!=null && blurFrame_==-1)
			{
				blurFrame_=0;
				apdat_.frmGame_.blur_.enabled=true;
			}
		}
		else if(apdat_.frmGame_.blur_!=null)
		{
			apdat_.frmGame_.blur_.enabled=false;
		}

		//方向キーが同時に押されていたら無視
		int p=0;
		// If more than one of the four direction keys is held, the key buffer is cleared so that
		// none of them acts this frame.
		if(canvas_.CheckKeyState(131072))p++;
		if(canvas_.CheckKeyState(524288))p++;
		if(canvas_.CheckKeyState(65536))p++;
		if(canvas_.CheckKeyState(262144))p++;
		if(p>1) canvas_.ClearKeyBuffer();

		// The modulo wraps the counter to 0 at int.MaxValue instead of overflowing negative; Draw
		// uses it to ease the dim layer and the talk drawer uses it to animate characters.
		loopCounter_=(loopCounter_+1)%int.MaxValue;

		//BGMの制御
		if(jingle_!=-1){
			// A jingle requested by the per-kind update on one frame plays at the start of the
			// next Update and is then cleared, so it sounds once.
			apdat_.PlayJingle(jingle_);
		}

		jingle_=-1;

		apdat_.resCom_.seb[3].Frame();
		apdat_.resCom_.seb[4].Frame();

		// blurFrame_ becomes 1 on the frame the blur starts and the blur is disabled when it
		// reaches 4, i.e. three frames later.
		if(blurFrame_>=0)
		{
			blurFrame_++;
			//3フレーム後にブラーを解除する
			if(blurFrame_>3 && apdat_.frmGame_.blur_!=null)
			{
				apdat_.frmGame_.blur_.enabled=false;
			}
		}

		// The per-kind results are discarded; Update always returns true, and closing happens
		// through Pop inside the handlers.
		switch(type_)
		{
		case TYPE_TALK:	UpdateTalk();break;
		case TYPE_DIALOG:	UpdateDialog();break;
		case TYPE_EVENT:	UpdateEvent();break;
		case TYPE_CONFIG:	UpdateConfig();break;
		case TYPE_MANUAL:	UpdateManual();break;
		case TYPE_SAVE:	UpdateSave();break;
		case TYPE_NEWS:	UpdateNews();break;
		case TYPE_WAIT:	UpdateWait();break;
		case TYPE_MAIN_MENU:	UpdateMainMenu();break;
		case TYPE_BUILD:	UpdateBuild();break;
		case TYPE_EXPAND:	UpdateExpand();break;
		case TYPE_ADD_FLOOR:	UpdateAddFloor();break;
		case TYPE_ITEM_SHOP:	UpdateItemShop();break;
		case TYPE_COIN_SHOP:	UpdateCoinShop();break;
		case TYPE_BUILD_INFO:	UpdateBuildInfo();break;
		case TYPE_CUSTOMER_INFO:	UpdateCustomerInfo();break;
		case TYPE_CUSTOMER_LIST:	UpdateCustomerList();break;
		case TYPE_MAP_SELECT:	UpdateMapSelect();break;
		case TYPE_MAP_SELECT_MENU:	UpdateMapSelectMenu();break;
		case TYPE_TRAIN_SET_SELECT:	UpdateTrainSetSelect();break;
		case TYPE_TRAIN_SET:	UpdateTrainSet();break;
		case TYPE_TRAIN_SET_CONFIRM:	UpdateTrainSetConfirm();break;
		case TYPE_TRAIN_PLACE:	UpdateTrainPlace();break;
		case TYPE_ROUTE_SELECT:	UpdateRouteSelect();break;
		case TYPE_RESEARCH:	UpdateResearch();break;
		case TYPE_RESEARCH_MENU:	UpdateResearchMenu();break;
		case TYPE_BUILD_INVEST:	UpdateBuildInvest();break;
		case TYPE_MAIL_BOX:	UpdateMailBox();break;
		case TYPE_MAIL:	UpdateMail();break;
		case TYPE_RESEARCHER_LEVEL_UP:	UpdateResearcherLevelUp();break;
		case TYPE_TRAIN_DEVELOP:	UpdateTrainDevelop();break;
		case TYPE_TRAIN_DEVELOP_CONFIRM:	UpdateTrainDevelopConfirm();break;
		case TYPE_TOWN_DEVELOP:	UpdateTownDevelop();break;
		case TYPE_TOWN_DEVELOP_CONFIRM:	UpdateTownDevelopConfirm();break;
		case TYPE_TARGET_CUSTOMER_SELECT:	UpdateTargetCustomerSelect();break;
		case TYPE_CAMERA_MOVE:	UpdateCameraMove();break;
		case TYPE_CAR_PICTURE_BOOK:	UpdateCarPictureBook();break;
		case TYPE_BALANCE_REPORT:	UpdateBalanceReport();break;
		case TYPE_MAP_LEVEL_UP:	UpdateMapLevelUp();break;
		case TYPE_YEARLY_REPORT:	UpdateYearlyReport();break;
		case TYPE_NATIONAL_RANKING:	UpdateNationalRanking();break;
		case TYPE_RECRUIT_SELECT:	UpdateRecruitSelect();break;
		case TYPE_ITEM_BUY:	UpdateItemBuy();break;
		case TYPE_ITEM_BOX:	UpdateItemBox();break;
		case TYPE_ITEM_EQUIP:	UpdateItemEquip();break;
		case TYPE_HIGHSCORE:	UpdateHighscore();break;
		case TYPE_MAP_LOAD:	UpdateMapLoad();break;
		case TYPE_TRADER_SELECT:	UpdateTraderSelect();break;
		case TYPE_TRAIN_SET_APPLY:	UpdateTrainSetApply();break;
		case TYPE_MESSAGE_BOX:	UpdateMessageBox();break;
		case TYPE_SHOP_SELECT:	UpdateShopSelect();break;
		case TYPE_PLATFORM_SELECT:	UpdatePlatformSelect();break;
		case TYPE_RANKING_BONUS:	UpdateRankingBonus();break;
		case TYPE_STATION_PROFITS:	UpdateStationProfits();break;
		case TYPE_SEASON_EVENT_SELECT:	UpdateSeasonEventSelect();break;
		case TYPE_SEASON_EVENT:	UpdateSeasonEvent();break;
		case TYPE_LOBI:	UpdateLobi();break;
		case TYPE_TOWN_DEVELOP_COMPLETE:	UpdateTownDevelopComplete();break;
		case TYPE_PAY_COST:	UpdatePayCost();break;
		case TYPE_BACKGROUND_LOAD:	UpdateBackgroundLoad();break;
		case TYPE_ENTRANCE_LOAD:	UpdateEntranceLoad();break;
		}

		return true;
	}

	public override void Draw(Graphics g)
	{
		base.Draw(g);
		view_.BeginWindow(g);

		// The main-menu kind draws nothing while another form is above it.
		if( (type_==TYPE_MAIN_MENU && !apdat_.IsTopForm(this)) ) {
			view_.EndWindow();
			return;
		}

		//子画面以上が一つでも表示されていたら全面に黒い半透明レイヤを挿入する
		int cz_num=apdat_.CountSubFormNum();
		if(cz_num>1 && type_!=TYPE_CAMERA_MOVE){
			int alpha=Graph.Easing(0,0x40,5,loopCounter_,80);
			ext.util.Lib.FillAlpha(g,ext.util.Lib.BLACK,0,0,view_.GetGameWidth(),view_.GetGameHeight(),alpha);
		}

		int cx=x_;
		int cy=y_;

		// Over the game form, the kind's configured vertical offset from configData_ column 2 is
		// added.
		if(formMan_.GetForm(0)==apdat_.frmGame_)
			cy+=configData_[type_][2];

		// Window layouts assume a 240x240 area; larger screens shift the origin, e.g. width 480
		// centers by adding (480-240)/2 = 120 to cx.
		if(view_.GetGameWidth()>240 || view_.GetGameHeight()>240){
			FormBase f=formMan_.GetForm(0);
			int id=f.GetId();
			if(id==FORMID_GAME && IsMenu()){
				//何もしない
			}
			else if(id==FORMID_TITLE && type_==TYPE_SAVE_MENU){
				cx+=((view_.GetGameWidth()-240)/2);
				if(view_.GetGameHeight()>240){
					// The vertical shift shrinks on short screens: height 300 gives
					// 40-clamp(10,0,40) = 30, height 270 or less gives 0, and 310 or more gives
					// the full 40.
					cy+=40-main.AppData.Clamp(310-view_.GetGameHeight(),0,40);
				}
			}
			else if(id==FORMID_TITLE && view_.GetGameHeight()>240) {
				cy+=40;
			}
			else if(type_==TYPE_CONFIG) {
				cx+=(view_.GetGameWidth()-240)/2;
				cy+=(view_.GetGameHeight()-240)/2;
				// If the centered config window would reach the bottom edge (cy+235 >= height), it
				// is re-centered using 238 as its height.
				if(cy+235>=view_.GetGameHeight())
					cy=(view_.GetGameHeight()-238)/2;
			}
			else {
				cx+=(view_.GetGameWidth()-240)/2;
				cy+=(view_.GetGameHeight()-240)/2;
			}
		}
		FormBase topForm=formMan_.GetTopForm();

		g.PushOrigin(cx,cy,false);

		// The finally block resets the origin and ends the window even if a drawer throws, keeping
		// BeginWindow and EndWindow paired.
		try{
			_draw(g);
		} finally {
			g.SetOrigin(0,0);
			// Touch components registered during the 500 ms after touchInvalidTime_ are cleared
			// again, so they cannot be tapped yet.
			if(touchInvalidTime_ != 0 && JSystem.CurrentTimeMillis() - touchInvalidTime_ < 500) {
				GameView.GetInstance().ClearTouchComponent();
			}
			view_.EndWindow();
		}
	}

	private void _draw(Graphics g)
	{
		// Nothing is drawn while hidden or while the wait countdown from Update is running.
		if(untilActiveHide_ || wait_>0)
			return;

		try{
		if(wait_>0)
		{
			int i=formMan_.GetFormIndex(this);
			if(i>0)
			{
				FormBase f=formMan_.GetForm(i-1);
				SubForm s=null;
				if(f.GetId()==FORMID_SUB)
					s=(SubForm)f;
				s.untilActiveHide_=false;
			}
		}
		}catch(System.Exception e) {
			if(Config.PRINT)
			Log.Info(e);
		}

			// Independent ifs rather than else-if; only the drawer matching type_ runs.
			if(type_==TYPE_TALK)	DrawTalk(g);
			if(type_==TYPE_DIALOG)	DrawDialog(g);
			if(type_==TYPE_EVENT)	DrawEvent(g);
			if(type_==TYPE_CONFIG)	DrawConfig(g);
			if(type_==TYPE_MANUAL)	DrawManual(g);
			if(type_==TYPE_SAVE)	DrawSave(g);
			if(type_==TYPE_NEWS)	DrawNews(g);
			if(type_==TYPE_WAIT)	DrawWait(g);
			if(type_==TYPE_MAIN_MENU)	DrawMainMenu(g);
			if(type_==TYPE_BUILD)	DrawBuild(g);
			if(type_==TYPE_EXPAND)	DrawExpand(g);
			if(type_==TYPE_ADD_FLOOR)	DrawAddFloor(g);
			if(type_==TYPE_ITEM_SHOP)	DrawItemShop(g);
			if(type_==TYPE_COIN_SHOP)	DrawCoinShop(g);
			if(type_==TYPE_BUILD_INFO)	DrawBuildInfo(g);
			if(type_==TYPE_CUSTOMER_INFO)	DrawCustomerInfo(g);
			if(type_==TYPE_CUSTOMER_LIST)	DrawCustomerList(g);
			if(type_==TYPE_MAP_SELECT)	DrawMapSelect(g);
			if(type_==TYPE_MAP_SELECT_MENU)	DrawMapSelectMenu(g);
			if(type_==TYPE_TRAIN_SET_SELECT)	DrawTrainSetSelect(g);
			if(type_==TYPE_TRAIN_SET)	DrawTrainSet(g);
			if(type_==TYPE_TRAIN_SET_CONFIRM)	DrawTrainSetConfirm(g);
			if(type_==TYPE_TRAIN_PLACE)	DrawTrainPlace(g);
			if(type_==TYPE_ROUTE_SELECT)	DrawRouteSelect(g);
			if(type_==TYPE_RESEARCH)	DrawResearch(g);
			if(type_==TYPE_RESEARCH_MENU)	DrawResearchMenu(g);
			if(type_==TYPE_BUILD_INVEST)	DrawBuildInvest(g);
			if(type_==TYPE_MAIL_BOX)	DrawMailBox(g);
			if(type_==TYPE_MAIL)	DrawMail(g);
			if(type_==TYPE_RESEARCHER_LEVEL_UP)	DrawResearcherLevelUp(g);
			if(type_==TYPE_TRAIN_DEVELOP)	DrawTrainDevelop(g);
			if(type_==TYPE_TRAIN_DEVELOP_CONFIRM)	DrawTrainDevelopConfirm(g);
			if(type_==TYPE_TOWN_DEVELOP)	DrawTownDevelop(g);
			if(type_==TYPE_TOWN_DEVELOP_CONFIRM)	DrawTownDevelopConfirm(g);
			if(type_==TYPE_TARGET_CUSTOMER_SELECT)	DrawTargetCustomerSelect(g);
			if(type_==TYPE_CAMERA_MOVE)	DrawCameraMove(g);
			if(type_==TYPE_CAR_PICTURE_BOOK)	DrawCarPictureBook(g);
			if(type_==TYPE_BALANCE_REPORT)	DrawBalanceReport(g);
			if(type_==TYPE_MAP_LEVEL_UP)	DrawMapLevelUp(g);
			if(type_==TYPE_YEARLY_REPORT)	DrawYearlyReport(g);
			if(type_==TYPE_NATIONAL_RANKING)	DrawNationalRanking(g);
			if(type_==TYPE_RECRUIT_SELECT)	DrawRecruitSelect(g);
			if(type_==TYPE_ITEM_BUY)	DrawItemBuy(g);
			if(type_==TYPE_ITEM_BOX)	DrawItemBox(g);
			if(type_==TYPE_ITEM_EQUIP)	DrawItemEquip(g);
			if(type_==TYPE_HIGHSCORE)	DrawHighscore(g);
			if(type_==TYPE_MAP_LOAD)	DrawMapLoad(g);
			if(type_==TYPE_TRADER_SELECT)	DrawTraderSelect(g);
			if(type_==TYPE_TRAIN_SET_APPLY)	DrawTrainSetApply(g);
			if(type_==TYPE_MESSAGE_BOX)	DrawMessageBox(g);
			if(type_==TYPE_SHOP_SELECT)	DrawShopSelect(g);
			if(type_==TYPE_PLATFORM_SELECT)	DrawPlatformSelect(g);
			if(type_==TYPE_RANKING_BONUS)	DrawRankingBonus(g);
			if(type_==TYPE_STATION_PROFITS)	DrawStationProfits(g);
			if(type_==TYPE_SEASON_EVENT_SELECT)	DrawSeasonEventSelect(g);
			if(type_==TYPE_SEASON_EVENT)	DrawSeasonEvent(g);
			if(type_==TYPE_LOBI)	DrawLobi(g);
			if(type_==TYPE_TOWN_DEVELOP_COMPLETE)	DrawTownDevelopComplete(g);
			if(type_==TYPE_PAY_COST)	DrawPayCost(g);
			if(type_==TYPE_BACKGROUND_LOAD)	DrawBackgroundLoad(g);
			if(type_==TYPE_ENTRANCE_LOAD)	DrawEntranceLoad(g);
	}

//--------------------------------
//
//--------------------------------

	public static SubForm MakeTalkForm(int talkId,string arg)
	{
		// Uses the character stored with the talk entry.
		data.Talk talk=AppData.GetInstance().talks_[talkId];
		return MakeTalkForm(talk.charaIndex_,talk.text_,arg);
	}

	public static SubForm MakeTalkForm(int talkId,int charaIndex,string arg="")
	{
		// Uses the talk text but speaks it through the given character.
		data.Talk talk=AppData.GetInstance().talks_[talkId];
		return MakeTalkForm(charaIndex,talk.text_,arg);
	}

	public static SubForm MakeTalkForm(int charaIndex,string text,string arg)
	{
		AppData dat=AppData.GetInstance();
		// The argument is substituted into the text before the text is split on tabs into pages;
		// each confirm press moves to the next page.
		text=dat.Replace(text,arg);
		string[] texts=StringUtil.Split(text,"\t");
		SubForm f=new SubForm(TYPE_TALK);
		f.textAry_=texts;
		f.textIdx_=0;
		f.humanCharaIndex_=charaIndex;
		// The text box is 192x68 with line spacing 6, and the first page is loaded immediately so
		// UpdateTalk can start revealing it.
		f.textLay_=new TextLayout();
		f.textLay_.SetSize(192,68);
		f.textLay_.SetSpeed(2000);
		f.textLay_.SetColor(ext.util.Lib.GetColorOfRGB(40,40,40));
		f.textLay_.SetLineSpace(6);
		f.textLay_.SetText(f.textAry_[f.textIdx_]);
		return f;
	}

	private void InitTalk()
	{
	}

	private bool UpdateTalk()
	{
		textLay_.Frame();
		apdat_.resCom_.seb[47].Frame();

		// Confirm, or holding the debug key when DEBUG_CMD is on, either flushes the page being
		// revealed or, if it is complete, moves on; with 3 pages, confirming on finished page
		// index 2 makes textIdx_ 3 and closes the form.
		if(canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
		{
			if(textLay_.IsEnd())
			{
				textIdx_++;
				if(textIdx_<textAry_.Length)
					textLay_.SetText(textAry_[textIdx_]);
				else
					return Pop();
			}
			else
			{
				textLay_.Flush();
			}
		}

		return true;
	}

	private void DrawTalk(Graphics g)
	{
		int x=0;
		int y=0;

		DrawWindow(g,"",0);
		textLay_.Draw(g,x+17,y+20);


		data.Character c=apdat_.characters_[humanCharaIndex_];
		// Character 0 is drawn by DrawChara, characters with an event image by DrawEventChara, and
		// the rest by DrawHuman, all at the same anchor.
		if(humanCharaIndex_==0)
		{
			apdat_.DrawChara(g,x+38,y+127,38,loopCounter_,28,100);
		}
		else if(c.imgId_!=-1){
			apdat_.DrawEventChara(g,x+38,y+127,c,false);
		}else
		{
			apdat_.DrawHuman(g,x+38,y+127,1,loopCounter_,c,100,-1);
		}

		g.SetColor(255,255,255);
		// The speaker's name is placed at half the width of window size entry 2.
		g.DrawStringBold(c.name_,x+AppData.WINDOW_SIZES[2][0]/2,y+110,ext.util.Lib.GetColorOfRGB(135,135,135),2);


		// The page-end indicator appears only after the current page is fully revealed.
		if(textLay_.IsEnd())
			apdat_.resCom_.DrawSeb(g,x+204,y+114,47);

		GameView.AddTouch(2);
	}




	public static SubForm MakeEvent(int id,string arg="",int[] scr=null,bool save=false)
	{
		data.EventMessage em=AppData.GetInstance().eventMsgs_[id];
		// Packs the stored message as type&title&text&flag for the string overload; the flag text
		// must parse as a byte, with 0 meaning full screen.
		return MakeEvent(em.type_+"&"+em.title_+"&"+em.text_+"&"+em.isFullScreen_,arg,scr,save);
	}

	public static SubForm MakeEvent(int id,string title,string text,bool isFullScreen=false,string arg="",int[] scr=null,bool save=false)
	{
		// The flag is inverted when encoded: isFullScreen true writes 0, which the string overload
		// parses back to true.
		return MakeEvent(id+"&"+title+"&"+text+"&"+(isFullScreen?0:1),arg,scr,save);
	}

	public static SubForm MakeEvent(string eventData,string arg,int[] scr=null,bool save=false)
	{
		SubForm evf=new SubForm(TYPE_EVENT);
		// Fields are split on '&', so a title or text containing '&' shifts the later fields and
		// breaks parsing.
		string[] s=StringUtil.Split(eventData,"&");
		evf.eventType_=int.Parse(s[0]);
		// The title and the text are substituted by different Replace methods.
		evf.eventTitle_=StringUtil.Replace(s[1],arg);
		evf.eventText_=AppData.GetInstance().Replace(s[2],arg);
		evf.eventIsFullScreen_=byte.Parse(s[3])==0;
		// The optional int array is kept in array1_ for the event screen.
		evf.array1_=scr;
		evf.save_=save;
		return evf;
	}

	/// <summary>
	/// type selects how num or id becomes the object text: 0 passes num through Comma, 1 and 2 use
	/// num as plain digits, 3 to 5 look up a car, chip or item name by id, and any other type
	/// leaves it empty.
	/// </summary>
	public static SubForm MakeGetEvent(int type,int id,int num,bool save=false)
	{
		AppData dat=AppData.GetInstance();

		string obj="";

		if(type==0)
		{
			obj=Comma(num);
		}
		else if(type==1)
		{
			obj=""+num;
		}
		else if(type==2)
		{
			obj=""+num;
		}
		else if(type==3)
		{
			data.CarModel car=dat.carModels_[id];
			obj=car.name_;
		}
		else if(type==4)
		{
			data.ChipModel chip=dat.chipModels_[id];
			obj=chip.name_;
		}
		else if(type==5)
		{
			data.ItemData item=dat.itemData_[id];
			obj=item.name_;
		}

		// The event receives {type, id, num} as its array, and type also selects the message
		// template in GET_EVENT_MESSAGES.
		int[] scr={ type,id,num };
		return MakeEvent(EventData.GET_EVENT_MESSAGES[type],obj,scr,save);
	}
}
}
