/*
 * Runs SubForm screens for choosing a map, choosing its start option, listing train sets and
 * editing one set's cars. In the editor, ary1_ holds the formation, ending with a dummy car as the
 * empty slot while fewer than value2_ cars are set. ary2_ holds candidate models, and ary4_ logs
 * every stock change with two model ids, a price and a currency so the back dialog can replay it.
 * Results of dialogs and billing forms come back through dialog_ and billingForm_ and are cleared
 * when read on the next frame.
 */
namespace form{
	using data;
	using ext.util;
	using game;
	using java.lang;
	using java.util;
	using kairo.unity.form;
	using kairo.unity.surface;
	using kairo.unity.ui;
	using kairo.unity.util;
	using surface;
	using system.billing;
	using system.form;
	using system;
	using main;
    /****************************************
    地图选择関係
    ****************************************/
    
	public partial class SubForm:MyFormBase
	{
		/// <summary>
		/// Shows page select_ of pagesNum_. The three map boxes start at scrollValue_, and the
		/// resident-voice panel reads ary1_[select_] as MapTextData with its text pre-laid in
		/// textLay_.
		/// </summary>
		private void DrawMapSelect(Graphics g){
			this.DrawWindow(g,MyFormBase.LT("地域的地图")+" "+(select_+1)+"/"+pagesNum_,0);
			int x = 5;
			int y = 28;
			int w = 226;
			int h = 48;
			Lib.FillBox(g,x,y,w,h,new int[]{
				MyFormBase.Color(191,235,255,255),
				MyFormBase.Color(78,147,181,255)
			});
			x += 3;
			y += 3;
			Lib.FillBox(g,x,y,w-6,20,new int[]{
				MyFormBase.Color(53,74,87,255),
				MyFormBase.Color(235,249,255,255)
			});
			MapData mapData=apdat_.mapList_[select_];
			// 駅名
			g.SetColor(AppData.ColorBlack);
			g.DrawString("站名",x+19,y+4);
			g.DrawString(apdat_.GetStationName(select_),x+110,y+4,2);
			
			apdat_.resCom_.DrawSeb(g,x+174,y+2,61);
			GameView.AddTouch(g,5,x+174,y+2,28,16,65561,TouchOption.Create().Margin(20,20,10,20));
			
			g.SetColor(AppData.ColorWhite);
			// マップ名
			g.DrawString(mapData.name_,x+67,y+26,2);
			// 人口
			g.DrawString("人口",x+124,y+26);
			g.DrawString(MyFormBase.LT("<0>人",MyFormBase.Comma(apdat_.GetSysGame(mapData.id_).ints[11])),x+154,y+26);
			// キャラ
			g.PushClip(x+204,y+22,14,22);
			apdat_.DrawChara(g,x+210,y+49,39,loopCounter_,28,100);
			g.PopClip();
			
			g.PushFont(10);
			
			x = 2;
			y = 78;
			g.SetColor(57,108,135);
			g.DrawLine(x,y+1,x+232,y+1,1);
			Lib.FillGradationRectV(g,x,y+1,232,56,MyFormBase.Color(117,162,185,255),MyFormBase.Color(80,149,185,255),3);
			Lib.FillBox(g,x,y+57,232,3,MyFormBase.Color(45,169,106,255));
			Lib.FillBox(g,x,y+60,232,24,MyFormBase.Color(129,90,38,255));
			g.SetColor(57,108,135);
			g.DrawLine(x,y+86-1,x+232,y+86-1,1);
			for(int i=0;i<3;i++){
				int xx=x+25+i*61;
				int yy=y;
				int index=scrollValue_+i;
				this.DrawMapSelectBox(g,xx,yy,index);
			}
			this.DrawArrowLR(g,y+43,200,86,32,16,18,0);
			
			x = 5;
			y = 165;
			MapTextData mapTextData=ary1_.ElementAt(select_) as MapTextData;
			Lib.FillBox(g,x,y,226,48,new int[]{
				MyFormBase.Color(191,235,255,255),
				MyFormBase.Color(78,147,181,255)
			});
			
			int xxs=x+3;
			int yys=y-1;
			this.apdat_.DrawFukidashi(g,xxs,yys,220,34,201,34,false,0);
			textLay_.Draw(g,xxs,yys+2);
			
			apdat_.DrawHumanImg(g,x+212,y+50,2,loopCounter_,mapTextData.charaImg_,100,-1);
			g.SetColor(AppData.ColorWhite);
			g.DrawString("住民之声",x+110,y+35,4);
			g.DrawString(mapTextData.name_,x+116,y+35);
			
			g.PopFont();
			
			// 「決定」
			DrawButton(g,"決定",x+66,y+49,94,0,0,null);
			GameView.AddTouch(g,3,x+66,y+49,94,24,65556);
			
			/************************************
			地図奖励条件
			*************************************/
			Lib.DrawTextBox(g,"地图奖励条件:年间得分第1位",AppData.ColorWhite,1,241,234,21,new int[]{AppData.ColorWhite,MyFormBase.Color(207,138,57,255)});
			DrawCarIcon(g,2,237,mapData.rankingBonusCar_);
		}
		
		// 地図選択メニュー
		public static SubForm CreateMapSelectMenu(int mapDataId,int[] menus,bool save,bool firstGame){
			// value1_ is the map id, bool1_ the save flag and bool2_ the first-game flag; all
			// three are passed on to CreateMapLoad.
			return new SubForm(TYPE_MAP_SELECT_MENU){
				value1_=mapDataId,
				selectMenuList_=menus,
				bool1_=save,
				bool2_=firstGame
			};
		}
		/// <summary>
		/// With three or more entries the cursor starts on the second. If any entry is 3, a
		/// BillingForm(6) is pushed straight away.
		/// </summary>
		private void InitMapSelectMenu(){
			if(selectMenuList_.Length>=3){
				select_=1;
			}
			// 「シナリオ再開」があれば購入フォーム
			foreach(int menu in selectMenuList_){
				if(menu==3){
					this.Push(new BillingForm(6));
					break;
				}
			}
		}
		/// <summary>
		/// Handles one frame and returns true when nothing is pushed or popped. A finished billing
		/// form is read first; a purchase of type 3 resets game slot 1 to -1, saves the system data
		/// and loads the map fresh.
		/// </summary>
		private bool UpdateMapSelectMenu(){
			if(billingForm_!=null){
				BillingForm billingForm=billingForm_;
				this.billingForm_=null;
				// シナリオ再開
				if(billingForm.type_==3){
					if(billingForm.purchased_){
						apdat_.GetSysGame(value1_).ints[1]=-1;
						apdat_.SaveSystem();
						apdat_.PopAllSubForms();
						return this.Push(CreateMapLoad(value1_,bool1_,true,bool2_));
					}
				}
			}
			if(dialog_!=null){
				SubForm dialog=dialog_;
				this.dialog_=null;
				if(dialog.dialogId_==DLGID_RENEW){
					if(dialog.result_==1){
						apdat_.PopAllSubForms();
						return this.Push(CreateMapLoad(value1_,bool1_,true,bool2_));
					}
				}
				else if(dialog.dialogId_==DLGID_RENEW_PAY){
					if(dialog.result_==1){
						MyBilling myBilling=MyBilling.GetInstance();
						// The form is kept in billingForm_ so its purchase result is picked up at
						// the top of this method on a later frame.
						this.billingForm_=new BillingForm(3);
						billingForm_.item_=myBilling.GetItem(apdat_.GetMapRestartBillingItemId(value1_));
						return this.formMan_.Push(billingForm_);
					}
				}
			}
			if(canvas_.CheckKeyRepeat(262144)){
				select_=(select_+1)%selectMenuList_.Length;
			}
			else if(canvas_.CheckKeyRepeat(65536)){
				select_=(select_-1+selectMenuList_.Length)%selectMenuList_.Length;
			}
			// This check is not chained to the cursor moves above, so a selection acts on the
			// index those moves have already changed.
			if(canvas_.CheckKeyPulse(1048576)){
				int sc=selectMenuList_[select_];
				if(sc==MapSelectMenuNewGame){
					apdat_.PopAllSubForms();
					return this.Push(CreateMapLoad(value1_,bool1_,true,bool2_));
				}
				else if(sc==MapSelectMenuContinue){
					apdat_.PopAllSubForms();
					return this.Push(CreateMapLoad(value1_,bool1_,false,bool2_));
				}
				else if(sc==MapSelectMenuRenew){
					dialog_=MakeDialog(MyFormBase.LT("<0>从最初开始\n重新创建",apdat_.GetStationName(value1_)),"否\t是",0,"信息");
					dialog_.dialogId_=DLGID_RENEW;
					return this.Push(dialog_);
				}
				else if(sc==3){
					dialog_=MakeDialog(MyFormBase.LT("<0>从最初开始\n重新创建",apdat_.GetStationName(value1_)),"否\t是",0,"信息");
					dialog_.dialogId_=DLGID_RENEW_PAY;
					return this.Push(dialog_);
				}
				else if(sc==MapSelectMenuNameEdit){
					apdat_.ShowStationNameInputPanel(value1_);
				}
				else if(sc==MapSelectMenuNewMap){
					apdat_.PopAllSubForms();
					return this.Push(CreateMapLoad(value1_,bool1_,true,bool2_));
				}
			}
			else if(apdat_.IsPushSoftLabel(3)){
				return this.Pop();
			}
			return true;
		}
		private void DrawMapSelectMenu(Graphics g){
			AppData.SetOffsetPosCenter(g,winW_,80);
			g.PushFont(10);
			int x,y;
			int n=selectMenuList_.Length;
			// Fewer than three entries get a 14-pixel gap. With n=2, w=94 and the row is 2*94-14 =
			// 174 wide, centred on winW_.
			int margin=(n<3)?14:0;
			int w=80+margin;
			int ww=n*w-margin;
			x=(winW_-ww)/2;
			y=0;
			for(int i=0;i<n;i++){
				int xx=x+i*w;
				int yy=y;
				int sc=selectMenuList_[i];
				apdat_.resCom_.DrawSeb(g,xx,yy,63);
				string str=MapSelectMenuStrs[sc];
				if(sc==MapSelectMenuNameEdit||sc==MapSelectMenuNewMap){
					str=MyFormBase.LT(str,apdat_.GetStationName(value1_));
				}
				else if(sc==3){
					str=MyFormBase.LT(str,apdat_.GetMapRestartBillingPrice(value1_));
				}
				string[] lines=StringUtil.Split(str,"\n");
				int hx=32;
				// Two-line labels start 8 pixels higher so both lines fit, at 18-pixel spacing.
				if(lines.Length>1){
					hx=24;
				}
				g.SetColor(AppData.ColorWhite);
				for(int j=0;j<lines.Length;j++){
					g.DrawStringBold(lines[j],xx+40,yy+hx+j*18,MyFormBase.Color(124,116,65,255),2);
				}
				int[] charas=MapSelectMenuCharas[sc];
				// A value of -1 in charas[0] means no character. Only the selected entry animates;
				// unselected entries are darkened.
				if(charas[0]!=-1){
					apdat_.DrawChara(g,xx+charas[1],yy+charas[2],37+charas[3],(i==select_)?loopCounter_:0,charas[0],100);
				}
				
				if(i==select_){
					apdat_.resCom_.DrawSeb(g,xx+40,yy+9+loopCounter_/10%2,0);
				}
				else{
					Lib.FillAlpha(g,Lib.BLACK,xx,yy,80,80);
				}
				GameView.AddTouch(g,3,xx,yy,80,80,131072|i);
			}
			g.PopFont();
		}
		
		// 編成選択
		private void InitTrainSetSelect(){
			// 車両上下関係価値
			array1_=MakeTrainSetUpperUnderAffinities(TrainSetManager.GetInstance().trainSetSlots_);
			// スクロールリスト
			int itemsNum=30;

			// The list has a fixed 30 slots, matching the /30 in the window title.
			scrollList_=new ScrollList(
				1,4,itemsNum,
				itemsNum,60,1
				,131072,
				0,true
			).SetElementSize(220,60)
			.SetScrollBarOffset(2)
			.SetListAreaHeightMax(199);
			this.ScrollListElementRender=DrawTrainSetListBoxRender;
			apdat_.ExecEvent(105);
		}
		private bool UpdateTrainSetSelect(){
			if(dialog_!=null){
				SubForm dialog=dialog_;
				this.dialog_=null;
				// 空きホーム選択ボタン
				if(dialog.dialogType_==3){
					if(dialog.result_==0){
						dialog_=CreateTrainSet(select_);
						return this.Push(this.dialog_);
					}
					if(dialog.result_==1){
						return this.Push(
							CreateTrainPlace(TrainManager.GetInstance().GetTrainSet(select_))
						);
					}
				}
				// 編成を決定してきた
				else if(dialog.type_==TYPE_TRAIN_SET){
					// 順番を更新
					array1_=MakeTrainSetUpperUnderAffinities(TrainSetManager.GetInstance().trainSetSlots_);
				}
			}
			// スクロールリスト更新
			scrollList_.Update(true);
			
			if(canvas_.CheckKeyPulse(1048576)){
				TrainManager trainManager=TrainManager.GetInstance();
				TrainSet trainSet=trainManager.GetTrainSet(select_);
				// An empty slot can be filled only if it is slot 0 or the slot before it holds a
				// set, so sets stay contiguous.
				if(trainSet==null){
					if(select_==0 || trainManager.GetTrainSet(select_-1)!=null){
						dialog_=CreateTrainSet(select_);
						return this.Push(this.dialog_);
					}
					// それ以外はなにもしない
					return true;
				}
				else{
					this.dialog_=MakeDialog(3,"","改变编成\t配置",0,"确认",trainSet);
					return this.Push(this.dialog_);
				}
			}
			else if(apdat_.IsPushSoftLabel(3)){
				// Leaving is blocked with a notice while fewer sets are running than there are
				// platforms with a route.
				Map map=apdat_.maps_[0];
				int lineNum=0;
				foreach(Platform pfm in map.platforms_){
					if(pfm.Route!=-1){
						lineNum++;
					}
				}
				int trainNum=TrainManager.GetInstance().CountRunningTrainSets();
				if(trainNum<lineNum){
					return this.Push(MakeDialog(1,"有一列电车没有站点。\n请重新配置车辆。","了解",0,"确认",null));
				}
				else{
					return this.Pop();
				}
			}
			return true;
		}
		private void DrawTrainSetSelect(Graphics g){
			this.DrawWindow(g,MyFormBase.LT("车辆编成")+" "+TrainManager.GetInstance().CountTrainStock()+"/"+30+" "+MyFormBase.LT("车辆"),0);
			// リストボックスの枠
			int x = 6;
			int y = 29;
			this.DrawScrollList(g,x,y);
			DrawPlatformSetNumBox(g,6,241);
		}
		
		// 編成画面
		public static SubForm CreateTrainSet(int depotIndex){
			return new SubForm(TYPE_TRAIN_SET){
				value1_=depotIndex
			};
		}
		private void InitTrainSet(){
			Map map=apdat_.maps_[0];
			// value2_ is the car limit and value3_ the first visible slot. A dummy car is appended
			// as the empty slot while the set has fewer cars than the limit.
			value2_=map.GetMapData().carNumMax_;
			value3_=0;
			TrainManager trainManager=TrainManager.GetInstance();
			ary1_=new Vector();
			trainSet_=trainManager.GetTrainSet(value1_);
			if(trainSet_!=null){
				CarModel[] carModels=trainSet_.ToArray();
				foreach(CarModel carModel in carModels){
					ary1_.Add(carModel);
				}
			}
			if(ary1_.Size()<value2_){
				ary1_.Add(apdat_.carModels_[CarModel.IdDummy]);
			}
			
			map_=apdat_.maps_[0];
			// 車両情報を取得
			ary2_=new Vector();
			// Candidates are models without flag 1 and with a non-zero state.
			foreach(CarModel carModel in apdat_.carModels_){
				if(carModel.Check(1)){
					continue;
				}
				if(carModel.state_==0){
					continue;
				}
				ary2_.Add(carModel);
			}
			ary4_=new Vector();
			// A platform number of -1 is used when there is no set yet. Affinities are indexed by
			// model id.
			int currentPlatformNo=(trainSet_==null)?-1:trainSet_.platformNo_;
			int[] array=new int[apdat_.carModels_.Length];
			for(int i=0;i<array.Length;i++){
				array[i]=apdat_.carModels_[i].id_;
			}
			array1_=apdat_.GetGroundUnderAffinities(array,currentPlatformNo,false,true);
			
			// The cursor starts on the last slot, and the view shows up to 4 cars ending there.
			// With 6 slots, select_ is 5 and value3_ is max(5-3, 0) = 2.
			select_=ary1_.Size()-1;
			this.value3_=AppData.ClampMin(select_-4+1,0);
			
			// スクロールリスト
			int itemsNum=ary2_.Size();
			scrollList_=new ScrollList(
				4,1,itemsNum,
				itemsNum,51,0
				,786432,
				1,true
			).SetOrientation(1).SetElementSize(50,51)
			.SetScrollBarOffset(1)
			.SetListAreaWidthMax(175)
			.SetListAreaOffsetY(-14)
			.SetListAreaHeightMax(65);
			this.ScrollListElementRender=CarBoxListRender;
			apdat_.ExecEvent(49);
		}
		private bool UpdateTrainSet(){
			apdat_.resCom_.seb[65].Frame();
			
			int n=ary1_.Size();
			// max1 is the number of scroll positions; with n=6, the view can start at 0, 1 or 2.
			int max1=n-4+1;
			bool scrollFlag=(n>4);
			if(dialog_!=null){
				SubForm dialog=dialog_;
				this.dialog_=null;
				if(dialog.dialogId_==DLGID_TRAIN_SET_CONFIRM){
					if(dialog.result_==0){
						CarModel from=ary1_.ElementAt(select_) as CarModel;
						CarModel to=ary2_.ElementAt(select2_) as CarModel;
						// 車両を交換(列車編成リストにいれる)
						ary1_.SetElementAt(to,select_);
						if(to.id_!=from.id_){
							from.AddStock(1);
							to.SubStock(1);
							ary4_.Add(new int[]{to.id_,from.id_,dialog.value4_,dialog.value6_});
						}
						
						// ダミー車両を表示するか判定する
						if(select_==ary1_.Size()-1 && ary1_.Size()<value2_){
							ary1_.Add(apdat_.carModels_[CarModel.IdDummy]);
							// 選択位置がダミーの位置にあるので、選択位置を移動させる
							select_=ary1_.Size()-1;
							n=ary1_.Size();
							max1=n-4+1;
							scrollFlag=(n>4);
							if(scrollFlag){
								value3_++;
								if(value3_>=max1){
									value3_=max1-1;
								}
							}
						}
					}
				}
				else if(dialog.dialogId_==DLGID_BACK_NO_CHANGE_TRAIN_SET){
					if(dialog.result_==1){
						// Replays the history log in order, returning or taking stock. Paid
						// entries refund money (currency 1) or coins (currency 2) and take one
						// more unit from the from model. The log is then cleared and the form
						// pops.
						for(int i=0;i<ary4_.Size();i++){
							int[] history=ary4_.ElementAt(i) as int[];
							int srcModelId=history[HISTORY_SRC_MODEL];
							int dstModelId=history[HISTORY_DST_MODEL];
							int price=history[HISTORY_PRICE];
							int currency=history[HISTORY_CURRENCY];
							CarModel from=(srcModelId!=-1)?apdat_.carModels_[srcModelId]:null;
							CarModel to=(dstModelId!=-1)?apdat_.carModels_[dstModelId]:null;
							if(from!=null){
								from.AddStock(1);
							}
							if(to!=null){
								to.SubStock(1);
							}
							if(price>0){
								if(currency==1){
									apdat_.AddMoney(price,false);
								}else if(currency==2){
									apdat_.AddCoin(price);
								}
								if(from!=null){
									from.SubStock(1);
								}
							}
						}
						ary4_.RemoveAllElements();
						return this.Pop();
					}
				}
			}
			
			apdat_.resCom_.seb[107].Frame();
			// スクロールリスト更新
			scrollList_.Update(true);
			if(scrollFlag){
				// 次へ
				if(canvas_.CheckKeyRepeat(262144)){
					value3_++;
					select_++;
					if(value3_>=max1){
						if(select_>=n){
							value3_=0;
							select_=0;
						}else{
							value3_=max1-1;
						}
					}
				}
				// 前へ
				else if(canvas_.CheckKeyRepeat(65536)){
					value3_--;
					select_--;
					if(value3_<0){
						if(select_<0){
							value3_=max1-1;
							select_=n-1;
						}else{
							value3_=0;
						}
					}
				}
			}
			if(canvas_.CheckKeyPulse(1048576)){// アイテム
				// 車の置き換えの確認
				CarModel from=ary1_.ElementAt(select_) as CarModel;
				CarModel to=ary2_.ElementAt(select2_) as CarModel;
				// Choosing the same model does nothing. Otherwise the candidate loses its new mark
				// and a confirmation carrying both ids, the limit, the list, the slot and the set
				// is pushed.
				if(to.id_==from.id_){
					return true;
				}
				to.new_=false;
				this.dialog_=CreateTrainSetConfirm(from.id_,to.id_,value2_,ary1_,select_,trainSet_);
				dialog_.dialogId_=DLGID_TRAIN_SET_CONFIRM;
				return this.Push(dialog_);
			}
			else if(canvas_.CheckKeyPulse(33554432)){// 決定
				TrainManager trainManager=TrainManager.GetInstance();
				apdat_.ExecEvent(51);
				// A formation with only the dummy deletes any existing set and closes the editor.
				if(ary1_.Size()==1 && (ary1_.FirstElement() as CarModel).id_==CarModel.IdDummy){
					if(trainSet_==null){
						return this.Pop();
					}
					trainManager.RemoveTrainSet(trainSet_);
					return this.Pop();
				}
				// The dummy is stripped before the cars are copied. A set is then created on depot
				// value1_ or updated, fares are recomputed, and the apply form is pushed before
				// this form pops.
				foreach(CarModel carModel in ary1_){
					if(carModel.id_==CarModel.IdDummy){
						ary1_.Remove(carModel);
						break;
					}
				}
				
				CarModel[] carModels=new CarModel[ary1_.Size()];
				for(int i=0;i<carModels.Length;i++){
					carModels[i]=ary1_.ElementAt(i) as CarModel;
				}
				if(trainSet_==null){
					trainSet_=trainManager.CreateTrainSet(value1_,carModels);
				}
				else{
					trainSet_.ChangeCarModelIds(carModels);
				}
				
				apdat_.UpdateFareRange();
				this.Push(CreateTrainSetApply(trainSet_));
				return this.Pop();
			}
			else if(canvas_.CheckKeyPulse(67108864)){// 人車表示切替
				select3_=0;
			}
			else if(canvas_.CheckKeyPulse(134217728)){// 数車表示切替
				select3_=1;
			}
			else if(canvas_.CheckKeyPulse(268435456)){// 車除去
				CarModel from=ary1_.ElementAt(select_) as CarModel;
				// The dummy (flag 1) cannot be removed.
				if(from.Check(1)){
					return true;
				}
				// When the list is full and its last car is real, removing a car frees a slot, so
				// the first flag-1 model is appended as the new dummy. Otherwise the cursor is
				// kept inside the list and the view steps back one.
				bool dummyCheck=(ary1_.Size()==value2_ && !(ary1_.ElementAt(value2_-1) as CarModel).Check(1));
				ary1_.RemoveElementAt(select_);
				if(dummyCheck){
					// ダミー車両を挿入
					foreach(CarModel carModel in apdat_.carModels_){
						if(carModel.Check(1)){
							ary1_.Add(carModel);
							break;
						}
					}
				}else{
					if(select_>=ary1_.Size()){
						select_--;
					}
					if(value3_>0){
						value3_--;
					}
				}
				// The removed car returns to stock and is logged with -1 as its other model, so
				// undo can take it back.
				from.AddStock(1);
				ary4_.Add(new int[]{-1,from.id_,0,-1});
			}
			else if(apdat_.IsPushSoftLabel(20)){
				this.dialog_=MakeDialog("要返回变更以前吗？","否\t是",0,"信息");
				this.dialog_.dialogId_=DLGID_BACK_NO_CHANGE_TRAIN_SET;
				return this.Push(dialog_);
			}
			return true;
		}
		private void DrawTrainSet(kairo.unity.ui.Graphics g){
			int n=ary1_.Size();
			bool maxCarsFlag=(n>=value2_);// 「以上が選択されました」フラグ
			// mn is the count of free slots. With a limit of 8, a full list of real cars gives
			// 8-7-1 = 0, while 5 entries ending in a dummy give 4.
			int mn=value2_-(n-1);
			if(maxCarsFlag){
				// ダミー車両の場合は定員超過にする
				CarModel lastCar=ary1_.LastElement() as CarModel;
				if(lastCar.id_==CarModel.IdDummy){
					maxCarsFlag=false;
				}else{
					mn--;
				}
			}
			this.DrawWindow(g,MyFormBase.LT("车辆编成")+" "+MyFormBase.LT("",mn),1);

			if(apdat_.IsCostSale(2)){
				DrawSeb(g,4,5,3,107);
			}
			
			// ホームの列車表示欄
			int x=5;
			int y=29;
			Lib.FillBox(g,x+1,y+1,224,148,MyFormBase.Color(198,209,138,255));
			g.PushClip(x+1,y+1,224,148);
			// 背景
			for(int i=0;i<2;i++){
				for(int j=-1;j<10;j++){
					int xx=x+j*24;
					int yy=y+32+j*12-i*24;
					apdat_.resCom_.DrawSeb(g,xx,yy,73);
				}
			}
			// 列車リスト
			for(int i=0;i<n;i++){
				// Each slot is drawn 43 pixels right and 22 down from the previous one, starting
				// at value3_, so slots before the view fall left of the clip.
				int xx=x+56+(i-value3_)*43;
				int yy=y+56+(i-value3_)*22;
				
				int carState=1;
				CarModel car=ary1_.ElementAt(i) as CarModel;
				bool isMushi=car.Check(4);
				
				// When the list is not full of real cars, its length minus one is passed, so the
				// trailing dummy is left out of the count.
				if(maxCarsFlag){// 「以上が選択されました」フラグ
					carState=Car.GetPlaceInTrainSet(i,n,3 ,isMushi);
				}else{
					carState=Car.GetPlaceInTrainSet(i,n-1,3 ,isMushi);
				}
				apdat_.DrawCar(g,xx,yy,car.seb_,carState,car,50);
				apdat_.DrawNumImage(g,i+1,77,xx-42,yy-20,1,false,100);
				if(i==select_){
					apdat_.resGame_.DrawSeb(g,xx-10,yy-34+loopCounter_/10%2,5,0);
				}
				if(i==0){
					apdat_.resCom_.DrawSeb(g,xx-37,yy-13,108);
				}
				apdat_.resCom_.DrawSeb(g,xx-19,yy-21+loopCounter_/10%2,128,array1_[car.id_]);
				GameView.AddTouch(g,24,xx-43,yy-49,40,52,131072|i,TouchOption.Create().Margin(0,0,0,0));
			}
			g.PopClip();
			
			// 前へ・次へ
			if(n>4){
				apdat_.resCom_.DrawSeb(g,x+30-loopCounter_/10%2*2,y+72-loopCounter_/10%2,72,0);
				apdat_.resCom_.DrawSeb(g,x+162+loopCounter_/10%2*2,y+40+loopCounter_/10%2,72,1);
				GameView.AddTouch(g,6,x+30,y+72,32,19,65552,TouchOption.Create().Margin(120,20,20,30));
				GameView.AddTouch(g,6,x+162,y+40,32,19,65554,TouchOption.Create().Margin(20,120,30,20));
			}
			
			/* 編成情報 */
			int ix=x+76;
			int iy=y;
			Lib.FillBox(g,ix,iy,150,21,new int[]{
				MyFormBase.Color(207,192,163,255),
				MyFormBase.Color(231,237,231,255)
			});
			g.SetColor(AppData.ColorBlack);
			// Floor and line are shown only for a set that is already placed.
			if(trainSet_!=null && trainSet_.platformNo_!=-1 && trainSet_.floor_!=-1){
				g.DrawString(MakeFloorStr(apdat_.map_,trainSet_.floor_,"B","F"),ix+4,iy+5);
				g.DrawString(MyFormBase.LT("<0>班线",(trainSet_.platformNo_+1)),ix+21,iy+5);
			}else{
				g.DrawString("未配置",ix+4,iy+5);
			}
			string trainSetName;
			if(trainSet_!=null){
				trainSetName=trainSet_.name_;
			}else{
				trainSetName=TrainManager.GetInstance().MakeTrainSetName();
			}
			g.DrawString(trainSetName,ix+71,iy+5);
			// 車両情報
			CarModel carModel=ary1_.ElementAt(select_) as CarModel;
			// The info box is skipped for the dummy. select3_ picks car stats (0) or whole-train
			// stats (1).
			if(carModel.id_!=CarModel.IdDummy){
				int xx=x;
				int yy=y+111;
				Lib.FillBox(g,xx,yy,150,39,new int[]{
					MyFormBase.Color(207,192,163,255),
					MyFormBase.Color(231,237,231,255)
				});
				if(select3_==0){
					DrawCarParams(
						g,xx+4,yy+3,
						carModel,array1_[carModel.id_]
					);
				}else{
					DrawTrainParams(
						g,xx+4,yy+3,
						ary1_,
						true,trainSet_
					);
				}
				
				DrawCarParamSwitchBox(g,xx+1,yy-14);
			}
			g.SetColor(184,184,184);
			g.DrawRect2(x,y,226,150);
			// スクロールリスト
			// 編成候補表示
			
			x=5;
			y=0+180;
			int selectFrame=GetSelectCarFrame(carModel);
			DrawCarBox(g,x,y,carModel,true,selectFrame);
			
			x=56;
			y=0+180;
			DrawScrollList(g,x,y);
			
			x = 22;
			y = 242;
			// クリア
			DrawButton(g,"清除",x,y,94,5,65564,null);
			// 編成決定
			x=126;
			DrawButton(g,"编成完了",x,y,94,5,65561,null);
		}
		
		// 車両編成変更ダイアログ
		public static SubForm CreateTrainSetConfirm(int beforeCarModelId,int afterCarModelId,int maxCarsNum,Vector cars,int changeIndex,TrainSet trainSet){
			// Packs the swap into fields: value1_ is the old model id, value2_ the new one,
			// value3_ the car limit, ary1_ the live list and value5_ the slot.
			return new SubForm(TYPE_TRAIN_SET_CONFIRM){
				value1_=beforeCarModelId,
				value2_=afterCarModelId,
				value3_=maxCarsNum,
				ary1_=cars,
				value5_=changeIndex,
				trainSet_=trainSet
			};
		}
	}
}
