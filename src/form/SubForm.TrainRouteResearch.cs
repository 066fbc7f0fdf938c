/*
 * Builds, updates and draws several SubForm screens. Each screen is an Init/Update/Draw trio
 * sharing the form's generic fields: ary1_, value1_ to value6_, select_, select3_, scrollList_ and
 * dialog_. Init fills lists and the scroll list. Update runs every frame, reads key pulses and
 * pending dialog results, and returns true to stay open. Draw renders only from what Init and
 * Update left behind. When a child dialog is pushed it is also kept in dialog_; on the next Update
 * the form takes it back, clears dialog_ so it is handled once, and branches on its dialogId_ or
 * type_ and result_.
 */
using System;
using game;
using data;
using ext.util;
using kairo.unity.ui;
using kairo.unity.util;
using java.lang;
using java.util;
using main;
using surface;
using kairo.unity.surface;

namespace form
{
		public partial class SubForm : MyFormBase, JRunnable
		{
				/// <summary>
				/// Precomputes everything the swap confirmation draws. value1_ is the car being
				/// replaced, value2_ the candidate, value5_ the slot in ary1_ (the train's current
				/// cars) that the candidate takes. Results go into doubleArray_, tripleArray_ and
				/// textTable_ so Draw can switch views without recalculating.
				/// </summary>
				private void InitTrainSetConfirm ()
				{
						CarModel model1 = apdat_.carModels_ [value1_];
						CarModel model2 = apdat_.carModels_ [value2_];
						// Without a train set, -1 is passed as the platform, and the same -1 also
						// disables the route affinity step below.
						int platformId = trainSet_ == null ? -1 : trainSet_.platformNo_;
						int ground1 = apdat_.GetGroundUnderAffinity (value1_, platformId);
						int ground2 = apdat_.GetGroundUnderAffinity (value2_, platformId);
						// Differences are candidate minus replaced car, each taken on its own
						// ground value; for example speeds 80 and 95 give diffSpeed 15, later
						// shown as "+15".
						int diffSpeed = model2.GetSpeed (ground2) - model1.GetSpeed (ground1);
						int diffCap = model2.GetCapacity (true, ground2) - model1.GetCapacity (true, ground1);
	
						Vector<CarModel> carEntityList = new Vector<CarModel> ();
						// Builds the prospective train by copying ary1_ with the candidate
						// substituted at index value5_.
						for (int i = 0; i < ary1_.Size (); i++) {
								if (i == value5_) {
										carEntityList.Add (model2);
				
								} else {
										CarModel model = ary1_.ElementAt (i) as CarModel;
										carEntityList.Add (model);
								}
						}
						// A slot index at or past the end appends instead; with three cars and
						// value5_ 3 the prospective train has four.
						if (value5_ >= ary1_.Size ()) {
								carEntityList.Add (model2);
						}
						int newSpeed = 0;
						int newCap = 0;
						// Totals the prospective train. Cars passing Check(1) add nothing. A
						// Check(4) car in the first position adds speed but no capacity. For
						// example, [A: Check(4), speed 100, cap 50; B: speed 90, cap 120] gives
						// newSpeed 190 and newCap 120.
						for (int i = 0; i < carEntityList.Size (); i++) {
								CarModel model = carEntityList.ElementAt (i);
								if (model.Check (1)) {
										continue;
								}
								int ground = apdat_.GetGroundUnderAffinity (model.id_, platformId);
								newSpeed += model.GetSpeed (ground);
								if (model.Check (4) && i == 0) {
										continue;
								}
								newCap += model.GetCapacity (true, ground);
						}
						// A 3 by 2 zero grid. It is seeded with the route's affinities only when
						// the train is bound to a platform, then every counted car's affinities
						// are added.
						int[][] sumCustomerAffinities = Lib.CreateDoubleArray<int> (3, 2, 0);
						if (trainSet_ != null && trainSet_.platformNo_ != -1) {
								int[][] routeAffinities = apdat_.map_.GetRouteAffinities (trainSet_.platformNo_);
								// A null route grid is skipped. A non-null one must fit within 3
								// by 2, or the indexing throws.
								if (routeAffinities != null) {
										for (int i = 0; i < routeAffinities.Length; i++) {
												for (int j = 0; j < routeAffinities [i].Length; j++) {
														sumCustomerAffinities [i] [j] += routeAffinities [i] [j];
												}
										}
								}
						}
						foreach (CarModel cm in carEntityList) {
								if (cm.Check (1)) {
										continue;
								}
								int ground = apdat_.GetGroundUnderAffinity (cm.id_, platformId);
								int[][] customerAffinities = cm.GetCustomerAffinity (ground);
								// Loops over the sum grid's bounds, so every car's affinity array
								// must be at least 3 by 2.
								for (int i = 0; i < sumCustomerAffinities.Length; i++) {
										for (int j = 0; j < sumCustomerAffinities [i].Length; j++) {
												sumCustomerAffinities [i] [j] += customerAffinities [i] [j];
										}
								}
						}
						// Row 0 holds the candidate car alone and row 1 the whole prospective
						// train; select3_ picks which row Draw shows.
						doubleArray_ = new int[][] {
								new int[] {
										model2.GetSpeed (ground2),
										model2.GetCapacity (true, ground2)
								},
								new int[] {
										newSpeed,
										newCap
								}
						};
						// Same layout as doubleArray_: index 0 is the candidate's affinity grid,
						// index 1 the train total.
						tripleArray_ = new int[][][] {
								model2.GetCustomerAffinity (ground2),
								sumCustomerAffinities
						};
						// Rows are labels, value templates filled from doubleArray_ at draw time,
						// and signed differences. The "+#;-#;#" format gives "+15" or "-15", and
						// an empty string for zero, so an unchanged value shows no difference.
						textTable_ = new string[][] {
								new string[]{ "速度", "最大乘客数"},
								new string[]{ "<0>", "<0>人"},
								new string[]{ diffSpeed.ToString ("+#;-#;#"), diffCap.ToString ("+#;-#;#")}
						};
				}
		
				/// <summary>
				/// Each frame advances animation 107, which Draw shows only in season 2. Pulse
				/// 1048576 accepts the swap, the two other pulses switch between single-car and
				/// whole-train figures, and soft label 3 pops with 1.
				/// </summary>
				private bool UpdateTrainSetConfirm ()
				{
						apdat_.resCom_.seb [107].Frame ();
						if (canvas_.CheckKeyPulse (1048576)) {
								CarModel model2 = apdat_.carModels_ [value2_];

								// With no stock the car is bought first. This method returns true
								// at once, and the form pops with 0 only inside the payment
								// callback.
								if (model2.GetStock () <= 0) {
										apdat_.PayCost (model2.GetPrice (), 1, 
				delegate(bool paid) {
				model2.AddStock (1);
				if (paid) {
				value4_ = model2.GetPrice ();
				value6_ = 1;
				} else {
				value4_ = apdat_.GetMoneyProxyCoin (model2.GetPrice ());
				value6_ = 2;
				}
				Pop (0);
				});
										return true;
								}
				
								return Pop (0);
						} else if (canvas_.CheckKeyPulse (67108864)) {
							this.select3_ = 0;
				
						} else if (canvas_.CheckKeyPulse (134217728)) {
							this.select3_ = 1;
				
						} else if (apdat_.IsPushSoftLabel (3)) {
								return Pop (1);
						}
						return true;
				}
		
				/// <summary>
				/// Draws both cars, the candidate's stock, the stat table from textTable_ and the
				/// affinity grid for the current select3_. The bottom button is a buy button when
				/// the candidate is out of stock and a decide button otherwise.
				/// </summary>
				private void DrawTrainSetConfirm (Graphics g)
				{
						int x = 0;
						int y = 0;
						int carsNum = this.ary1_.Size ();
						bool show_diff = carsNum >= value3_;
						int tmp_num = value3_ - (carsNum - 1);
						if (show_diff) {
								CarModel model = ary1_.ElementAt (carsNum - 1) as CarModel;
								if (model.id_ != CarModel.IdDummy) {
										tmp_num--;
								}
						}
						
						this.DrawWindow (g, "车辆的更换", 1);
						if (apdat_.IsSeason (2)) {
								apdat_.resCom_.DrawSeb (g, 5, 6, 107);
						}
						g.PushFont (10);
						
						CarModel modelBefore = apdat_.carModels_ [value1_];
						CarModel modelAfter = apdat_.carModels_ [value2_];

						apdat_.DrawCar (g, x + 70, y + 82, modelBefore.seb_, 2, modelBefore, 50);
						g.SetColor (AppData.ColorWhite);
						g.DrawStringBold (LT ("Lv<0>", modelBefore.level_), x + 54, y + 79, AppData.ColorBlack, 2);
		
						apdat_.DrawCar (g, x + 193, y + 82, modelAfter.seb_, 2, modelAfter, 50);
						g.SetColor (AppData.ColorWhite);
						g.DrawStringBold (LT ("Lv<0>", modelAfter.level_), x + 182, y + 79, AppData.ColorBlack, 2);

						// The stock count changes colour when the candidate has no stock.
						int color = modelAfter.GetStock () > 0 ? 78 : 111;
						apdat_.DrawNumImage (g, "×" + modelAfter.GetStock (), color, x + 199, y + 34, 1, false, 100);
						
						for (int i = 0; i < 3; i++) {
								apdat_.resCom_.DrawSeb (g, x + 100 + i * 12, y + 49, 68);
						}
						this.DrawCarParamSwitchBox (g, 87, 84);
						Lib.FillBox (g, 13, 97, 210, 110, new int[] {
								Color (185, 185, 185, 255),
								AppData.ColorWhite
						});
						
						
						int[] color2 = new int[] {
								AppData.ColorBlue,
								AppData.ColorBlack,
								AppData.ColorBlue
						};
						
						int[][] status_values = new int[][] {
								new int[] {
										67,
										2
								},
								new int[] {
										113,
										1
								},
								new int[] {
										154,
										2
								}
						};
						// Each textTable_ row is drawn as a column at the x offset from
						// status_values, with speed at y 103 and capacity at y 119. Row 1 is
						// filled from doubleArray_[select3_]. Any text beginning with "-"
						// overrides the row colour with red.
						for (int i = 0; i < textTable_.Length; i++) {
								string[] status_texts = textTable_ [i];
								int[] values = status_values [i];
								for (int j = 0; j < status_texts.Length; j++) {
										g.SetColor (color2 [i]);
										if (status_texts [j].StartsWith ("-")) {
												g.SetColor (AppData.ColorRed);
										}

										string status_text = status_texts [j];
										if (i == 1) {
												status_text = LT (status_text, doubleArray_ [select3_] [j]);
										}
				
										g.DrawString (status_text, 13 + values [0], 103 + j * 16, values [1]);
								}
						}
						g.SetColor (AppData.ColorBlue);
						g.DrawString ("相性", 19, 136);
						int platformId = trainSet_ == null ? -1 : trainSet_.platformNo_;
						int ground1 = apdat_.GetGroundUnderAffinity (value1_, platformId);
						int ground2 = apdat_.GetGroundUnderAffinity (value2_, platformId);
						// Reads the grid chosen by select3_, which Init filled, so Init must have
						// run before the first draw.
						int[][] sumCustomerAffinity = tripleArray_ [select3_];
						for (int i = 0; i < 3; i++) {
								int x2 = 41;
								int y2 = 134 + i * 23;
								int[] customerSituation = sumCustomerAffinity [i];
								// Each box shows the selected total and a delta: the candidate's
								// affinity minus the replaced car's. A Check(1) replaced car
								// subtracts nothing; a candidate crowd value 3 against an old 1
								// shows 2.
								int crowdValue = modelAfter.GetCustomerAffinity (ground2) [i] [0];
								int benefitValue = modelAfter.GetCustomerAffinity (ground2) [i] [1];
								if (!modelBefore.Check (1)) {
										crowdValue -= modelBefore.GetCustomerAffinity (ground1) [i] [0];
										benefitValue -= modelBefore.GetCustomerAffinity (ground1) [i] [1];
								}
				
								DrawAffinityListBox (g, x2 + 1, y2 + 1, i, 0, customerSituation [0], crowdValue);
								DrawAffinityListBox (g, x2 + 1 + 84, y2 + 1, i, 1, customerSituation [1], benefitValue);
								g.SetColor (156, 183, 219);
								g.DrawRect2 (x2, y2, 170, 24);
						}
						g.PopFont ();
						// Both buttons register touch 3, so buying and deciding reach Update
						// through the same input.
						if (modelAfter.GetStock () <= 0) {
								x = 41;
								y = 210;
								DrawButtonBase (g, x, y, 156);
								apdat_.resCom_.DrawSeb (g, x + 9, y + 5, 34);
								apdat_.DrawNumImage (g, LT ("<0>万", Comma (modelAfter.GetPrice ())), 26, x + 25, y + 7, 1, false, 100);
								g.SetColor (50, 50, 50);
								g.DrawStringBold ("购入", x + 122, y + 12, Lib.GetColorOfRGB (215, 215, 215), 32);
								kairo.unity.surface.GameView.AddTouch (g, 3, x, y, 156, 24);
						} else {
								x = 71;
								y = 210;
								DrawButton (g, "決定", x, y, 94, 0, 0, null);
								kairo.unity.surface.GameView.AddTouch (g, 3, x, y, 94, 24);
						}
						apdat_.DrawChara (g, 24, 235, 38, loopCounter_, 34, 100);
						apdat_.DrawChara (g, 213, 235, 39, loopCounter_, 34, 100);
						if (apdat_.IsSeason (2)) {
								this.DrawSaleBox (g, 7, 241);
						}
				}
		
				/// <summary>
				/// The train being placed travels in trainSet_, which Init, Update and Draw all
				/// read.
				/// </summary>
				public static SubForm CreateTrainPlace (TrainSet trainSet)
				{
						return new SubForm (TYPE_TRAIN_PLACE) {
								trainSet_ = trainSet
						};
				}
		
				/// <summary>
				/// Lists every platform of the first map in ary1_. In a parallel array, index i
				/// holds the train set found on platform i. array1_ gets the affinities derived
				/// from those trains, by the same index.
				/// </summary>
				private void InitTrainPlace ()
				{
						Map map = apdat_.maps_ [0];
						TrainManager tm = TrainManager.GetInstance ();
						ary1_ = new Vector ();
			
						foreach (Platform platform in map.platforms_) {
								ary1_.Add (platform);
						}
						TrainSet[] trains = new TrainSet[ary1_.Size ()];
						for (int i = 0; i < trains.Length; i++) {
								Platform platform = ary1_.ElementAt (i) as Platform;
								trains [i] = TrainManager.GetInstance ().SearchTrainSet (platform.platformNo_);
						}
						array1_ = MakeTrainSetUpperUnderAffinities (trains);
			
						int itemsNum = ary1_.Size ();
			
						scrollList_ = new ScrollList (1, 3, itemsNum, itemsNum, 60, 1, 131072, 0, true)
								.SetElementSize (220, 60)
								.SetScrollBarOffset (2)
								.SetListAreaHeightMax (131);
						
						ScrollListElementRender = DrawTrainPlaceListBoxRender;
				}
		
				/// <summary>
				/// Pressing 1048576 places trainSet_ on the selected platform; soft label 3 pops.
				/// </summary>
				private bool UpdateTrainPlace ()
				{
						scrollList_.Update (true);
						if (canvas_.CheckKeyPulse (1048576)) {
								Platform platform = ary1_.ElementAt (select_) as Platform;
								// Platforms with no route (Route -1) are ignored.
								if (platform.Route == -1) {
										return true;
								}
								TrainManager tm = TrainManager.GetInstance ();
								TrainSet targetTrainSet = tm.SearchTrainSet (platform.platformNo_);
								// Keeps one train per platform. A free platform is bound directly.
								// Choosing the train's own platform does nothing. Otherwise the
								// occupying train is unbound before ours is bound.
								if (targetTrainSet == null) {
										trainSet_.BindPlatform (platform);
								} else if ((object)targetTrainSet == (object)trainSet_) {
										return true;
								} else {
										targetTrainSet.UnbindPlatform ();
										trainSet_.BindPlatform (platform);
								}
								// Fares are recomputed and this form is popped before the message
								// is pushed. The name and the 1-based platform number (platformNo_
								// 0 shows as 1) are joined by a tab to fill <0> and <1>.
								apdat_.UpdateFareRange ();
								Pop ();
								return base.Push (CreateMessageBox (LT ("<0>的<1>番线配置完成。\n下一次发车时会显示。", trainSet_.name_ + "\t" + (platform.platformNo_ + 1))));
						} else if (apdat_.IsPushSoftLabel (3)) {
								return Pop ();
						}
						return true;
				}
		
				private void DrawTrainPlace (Graphics g)
				{
						int x = 0;
						int y = 0;
						DrawWindow (g, "车辆的配置", 0);
						g.PushFont (10);
						x = 5;
						y = 29;
						DrawTrainSetBox (g, x, y, -1, this.trainSet_, Color (98, 213, 209, 255), false);
			
						g.SetColor (53, 49, 247);
						g.DrawString ("更换地点", winW_ / 2, 90, 2);
						g.DrawLine (5, 95, 95, 95, 1);
						g.DrawLine (140, 95, 225, 95, 1);
			
						x = 5;
						y = 101;
						DrawScrollList (g, x, y);
			
						g.PopFont ();
						x = 18;
						y = 242;
						apdat_.DrawFukidashi (g, "要配置哪条班线", Color (117, 116, 116, 255), x, y, 202, 19, 158, 34, false, 0);
						apdat_.DrawChara (g, x + 166, y + 41, 39, loopCounter_, 28, 100);
				}
		
				/// <summary>
				/// platform_ may be null. In that case Update first asks for a platform with a
				/// platform-select dialog before confirming a route.
				/// </summary>
				public static SubForm CreateRouteSelect (Platform platform)
				{
						return new SubForm (TYPE_ROUTE_SELECT) {
								platform_ = platform
						};
				}
		
				/// <summary>
				/// Lists routes whose state_ is not 0, plus state-0 routes with found points on the
				/// current map's id. bool1_ remembers whether the form opened with a platform, and
				/// the event fired differs on the same condition.
				/// </summary>
				private void InitRouteSelect ()
				{
						int mapId = apdat_.map_.GetMapData ().id_;
						ary1_ = new Vector ();
						foreach (RouteData routeData in apdat_.routeData_) {
								if (routeData.state_ == 0 && routeData.foundRoutePoints_ [mapId] == 0) {
										continue;
								}
								ary1_.Add (routeData);
						}
						bool1_ = (platform_ != null);
						int itemsNum = ary1_.Size ();
						scrollList_ = new ScrollList (1, 5, itemsNum, itemsNum, 40, 1, 131072, 0, true)
	 							.SetElementSize (218, 40);
						ScrollListElementRender = DrawRouteSelectListBoxRender;
						if (platform_ == null) {
								apdat_.ExecEvent (52, null, string.Empty, -1);
						} else {
								apdat_.ExecEvent (117, null, string.Empty, -1);
						}
				}
		
				private bool UpdateRouteSelect ()
				{
						apdat_.resCom_.seb [65].Frame ();
						// A platform-select result other than -1 stores the platform and simulates
						// pulse 1048576. The next Update then runs the selection path again, now
						// with platform_ set, and so opens the confirm dialog.
						if (dialog_ != null) {
								SubForm dialog = dialog_;
								dialog_ = null;
								if (dialog.type_ == TYPE_PLATFORM_SELECT) {
										if (dialog.result_ != -1) {
												platform_ = apdat_.map_.GetPlatform (dialog.result_);
												canvas_.KeyClick (1048576);
										}
								} else {
										// Confirm result 0 assigns the route to platform_. If no
										// train serves that platform, a train of one car,
										// carModels_[0], is created in the first empty slot. With
										// no slot, event 18 fires and the method returns before
										// the fare update and screen reset.
										if (dialog.result_ == 0) {
												RouteData routeData = ary1_.ElementAt (select_) as RouteData;
												routeData.new_ = false;
												routeData.ResetPeriodMonth ();
												platform_.Route = routeData.id_;
												TrainManager tm = TrainManager.GetInstance ();
												if (tm.SearchTrainSet (platform_.platformNo_) == null) {
														Map map = apdat_.maps_ [0];

														int slot = tm.SearchEmptyTrainSetSlot ();
														if (slot == -1) {
																apdat_.ExecEvent (18, null, string.Empty, -1);
																return true;
														}
														TrainSet trainSet = tm.CreateTrainSet (slot, new CarModel[] {
																apdat_.carModels_ [0]
														});
														trainSet.BindPlatform (platform_);
												}
												apdat_.UpdateFareRange ();
												// After assignment every sub form is closed and the
												// static render refreshed before the route event
												// form is pushed.
												apdat_.PopAllSubForms ();
												apdat_.frmGame_.UpdateStaticRender ();
												base.Push (MakeEvent (5, routeData.name_, null, false));
												apdat_.ExecEvent (53, null, string.Empty, -1);
												return true;
										}
										// When the form opened without a platform, a declined
										// confirmation clears the picked platform, so the next
										// selection asks again.
										if (!bool1_) {
												platform_ = null;
										}
								}
						}
						scrollList_.Update (true);
						if (canvas_.CheckKeyPulse (1048576)) {
								RouteData routeData = ary1_.ElementAt (select_) as RouteData;
								// State-0 routes and routes already served by a platform ignore
								// the press.
								if (routeData.state_ == 0) {
										return true;
								}
								int platformNo = TrainManager.GetInstance ().SearchPlatformNoOfRoute (routeData.id_);
								if (platformNo != -1) {
										return true;
								}
								if (platform_ != null) {
										dialog_ = MakeDialog (LT ("<0>确认这样设定吗？", routeData.name_), "是\t否", 1, "确认");
										return base.Push (dialog_);
								}
								dialog_ = new SubForm (TYPE_PLATFORM_SELECT);
								return base.Push (dialog_);
						} else if (apdat_.IsPushSoftLabel (3)) {
								return Pop ();
						}
						return true;
				}
		
				private void DrawRouteSelect (Graphics g)
				{
						int x = 0;
						int y = 0;
						// The title appends the value of save_.ints at index 29
						// after the route points label.
						DrawWindow (g, LT ("连接的路线") + "    " + LT ("路线点数") + " " + apdat_.save_.ints [29], 0);
						x = 6;
						y = 30;
						DrawScrollList (g, x, y);
						x = 44;
						y = 241;
						g.PushFont (10);
						for (int i = 0; i < 3; i++) {
								DrawGenerationBox (g, x + i * 48, y, i);
						}
						g.PopFont ();
				}
		
				/// <summary>
				/// Refreshes the research list, then builds a scroll list of a fixed 10 rows. Rows
				/// past the open slots therefore exist and are handled in Update.
				/// </summary>
				private void InitResearch ()
				{
						ResearchManager.GetInstance ().UpdateResearchList (false);
						int rowsNum = 10;
						scrollList_ = new ScrollList (1, 4, rowsNum, rowsNum, 50, 1, 131072, 0, true)
	 							.SetElementSize (222, 50)
	 							.SetScrollBarOffset (1)
	 							.SetListAreaHeightMax (179);
						ScrollListElementRender = ResearchListBoxRender;
						apdat_.ExecEvent (54, null, string.Empty, -1);
				}
		
				private bool UpdateResearch ()
				{
						// The speed-up dialog charges 5 coins and completes the researcher stored
						// on the dialog. Dialog 94 charges the current slot cost and adds a slot.
						// If coins fall short, the not-enough event fires and nothing changes.
						if (dialog_ != null) {
								SubForm dialog = dialog_;
								dialog_ = null;
								if (dialog.dialogId_ == DLGID_SPEED_UP) {
										if (dialog.result_ == 0) {
												if (apdat_.CheckCoin (5)) {
														apdat_.SubCoin (5);
														apdat_.ExecEvent (19, null, string.Empty, -1);
														ResearchManager.GetInstance ().CompleteResearch (dialog.researcher_);
														return true;
												}
												apdat_.ExecNotEnoughEvent (2);
												return true;
										}
								} else if (dialog.dialogId_ == DLGID_OPEN_RESEARCHER_SLOT && dialog.result_ == 0) {
										ResearchManager manager = ResearchManager.GetInstance ();
										int addSlotCost = manager.GetOpenSlotCoinCost ();
										if (apdat_.CheckCoin (addSlotCost)) {
												apdat_.SubCoin (addSlotCost);
												manager.AddSlot ();
										} else {
												apdat_.ExecNotEnoughEvent (2);
												return true;
										}
								}
						}
						scrollList_.Update (true);
						if (canvas_.CheckKeyPulse (1048576)) {
								// A recruit box opened by OpenResearcherRecruitBox takes
								// precedence over any row action.
								if (OpenResearcherRecruitBox ()) {
										return true;
								}
								ResearchManager research = ResearchManager.GetInstance ();
								int openSlotsNum = research.GetOpenSlotsNum ();
								Researcher researcher = research.GetResearcher (select_);
								// The row just after the open slots is the add-slot row, and rows
								// beyond it do nothing. With 3 open slots, rows 0 to 2 are
								// researchers, row 3 offers a new slot and rows 4 to 9 are
								// ignored.
								if (select_ == openSlotsNum) {
										dialog_ = MakeDialog ("研究员要增加吗？", "[c" + research.GetOpenSlotCoinCost () + "]追加", 0, "确认");
										dialog_.dialogId_ = DLGID_OPEN_RESEARCHER_SLOT;
										return base.Push (dialog_);
								}
								if (select_ > openSlotsNum) {
										return true;
								}
								if (researcher == null) {
										return base.Push (CreateRecruitSelect (select_));
								}
								// The first press on a newly employed researcher only clears the
								// flag.
								if (researcher.GetCharacter ().newEmploy_) {
										researcher.GetCharacter ().newEmploy_ = false;
										return true;
								}
								if (researcher.IsRunning ()) {
										ResearchData researchData = researcher.GetResearch ();
										// The 5 in this text must match CheckCoin(5) and
										// SubCoin(5) in the result handling above.
										dialog_ = MakeDialog (DIALOG_SPEED_UP, LT ("研究中的「<0>」\n想要立即完成吗？", researchData.name_), "[c" + 5 + "]完成", 0, "确认", null);
										dialog_.dialogId_ = DLGID_SPEED_UP;
										dialog_.researcher_ = researcher;
										return base.Push (dialog_);
								}
								return base.Push (CreateResearchMenu (select_));
						} else {
								// Soft label 3 closes the screen only when
								// OpenResearcherRecruitBox returns false.
								if (apdat_.IsPushSoftLabel (3) && !OpenResearcherRecruitBox ()) {
										return Pop ();
								}
								return true;
						}
				}
		
				private void DrawResearch (Graphics g)
				{
						int x = 0;
						int y = 0;
						DrawWindow (g, "研究投资", 0);
						x = 7;
						y = 28;
						for (int i = 0; i < 3; i++) {
								int x2 = x + i * 74;
								int y2 = y;
								DrawResearchTypeNumBox (g, x2, y2, i);
						}
						x = 4;
						y = 57;
						DrawScrollList (g, x, y);
						DrawTotalSalary (g, 6, 241);
				}
		
				/// <summary>
				/// value1_ is the researcher slot index, used as given by every submenu this screen
				/// opens.
				/// </summary>
				public static SubForm CreateResearchMenu (int slotIndex)
				{
						return new SubForm (TYPE_RESEARCH_MENU) {
								value1_ = slotIndex
						};
				}
		
				private void InitResearchMenu ()
				{
						// GetCharacter is called at once, so the slot must hold a researcher;
						// UpdateResearch opens this menu only for a non-null one.
						researcher_ = ResearchManager.GetInstance ().GetResearcher (value1_);
						apdat_.ExecEvent (56, null, string.Empty, researcher_.GetCharacter ().id_);
				}
		
				private bool UpdateResearchMenu ()
				{
						if (dialog_ != null) {
								SubForm dialog = dialog_;
								dialog_ = null;
								// The buttons are "否\t是", so result 1 is the second choice. The
								// researcher is removed and the menu popped, then the farewell
								// event and talk still use researcher_, which keeps the removed
								// researcher's character.
								if (dialog.dialogId_ == DLGID_LAYOFF && dialog.result_ == 1) {
										ResearchManager.GetInstance ().RemoveResearcher (value1_);
										Pop ();
										Character character = researcher_.GetCharacter ();
										apdat_.ExecEvent (20, null, character.name_, -1);
										return base.Push (MakeTalkForm (character.talks_ [2], character.id_, string.Empty));
								}
						}
						// select_ values 0 to 5 choose the submenus. The touch tags drawn in
						// DrawResearchMenu carry the same indices 0 to 5 in their low bits.
						if (canvas_.CheckKeyPulse (1048576)) {
								if (select_ == 0) {
										return base.Push (CreateTrainDevelop (value1_));
								}
								if (select_ == 1) {
										return base.Push (CreateBuildInvest (value1_));
								}
								if (select_ == 2) {
										return base.Push (CreateTownDevelop (value1_));
								}
								if (select_ == 3) {
										return base.Push (CreateResearcherLevelUp (researcher_));
								}
								if (select_ == 4) {
										return base.Push (CreateRecruitSelect (value1_));
								}
								if (select_ == 5) {
										apdat_.ExecEvent (97, null, string.Empty, -1);
										dialog_ = MakeDialog (LT ("<0>\n要解雇吗?", researcher_.GetCharacter ().name_), "否\t是", 0, "确认");
										dialog_.dialogId_ = DLGID_LAYOFF;
										return base.Push (dialog_);
								}
						} else if (apdat_.IsPushSoftLabel (3)) {
								return Pop ();
						}
						return true;
				}
		
				private void DrawResearchMenu (Graphics g)
				{
						int x = 0;
						int y = 0;
						DrawWindow (g, "研究投资", 1);
						x = 28;
						y = 35;
						string[] labels = new string[] {
								AppData.ResearchStrs [0],
								AppData.ResearchStrs [1],
								AppData.ResearchStrs [2],
								"LV提升"
						};
						// A 2 by 2 grid where cell = i + j * 2 gives 0 to 3. Cells 0 to 2 show the
						// unlocked research count of that type, and cell 3 shows the researcher
						// for the level-up.
						for (int j = 0; j < 2; j++) {
								for (int i = 0; i < 2; i++) {
										int x2 = x + i * 95;
										int y2 = y + j * 87;
										int cell = i + j * 2;
										apdat_.resCom_.DrawSeb (g, x2, y2, 63);
										if (cell != 3) {
												ResearchManager research = ResearchManager.GetInstance ();
												apdat_.DrawNumberCircle (g, x2 - 6, y2 - 6, research.GetNumUnlockedResearchOf (cell));
										}
										g.SetColor (AppData.ColorBlack);
										g.DrawString (labels [cell], x2 + 40, y2 + 11, 2);
										apdat_.resCom_.DrawSebAnchor (g, x2 + 40, y2 + 46, 115, cell, 34);
										if (cell == 3) {
												apdat_.DrawHuman (g, x2 + 40, y2 + 62, 2, this.loopCounter_, this.researcher_.GetCharacter (), 100, -1);
										}
										GameView.AddTouch (g, 3, x2, y2, 80, 80, 0x20000 | cell);
								}
						}
						DrawButton (g, "更换", 28, 208, 80, 3, 0x20004, null);
						DrawButton (g, "解雇", 123, 208, 80, 3, 0x20005, null);
						DrawSkillBox (g, 6, 241, researcher_);
				}
		
				/// <summary>
				/// value1_ is the researcher slot index that StartResearch later uses.
				/// </summary>
				public static SubForm CreateBuildInvest (int researcherIndex)
				{
						return new SubForm (TYPE_BUILD_INVEST) {
								value1_ = researcherIndex
						};
				}
		
				/// <summary>
				/// Type 1 research is split into ary1_ (unlocked, page 0) and ary2_ (locked, page
				/// 1). The scroll list starts sized for page 0.
				/// </summary>
				private void InitBuildInvest ()
				{
						ResearchManager manager = ResearchManager.GetInstance ();
						ary1_ = manager.GetUnlockedResearchList (1);
						ary2_ = manager.GetLockedResearchList (1);
						textTables_ = manager.MakeTermTexts (1);
			
						int itemsNum = ary1_.Size ();
						scrollList_ = new ScrollList (1, 5, itemsNum, itemsNum, 36, 1, 131072, 0, true).SetElementSize (216, 36);
						ScrollListElementRender = BuildInvestListBoxRender;
						apdat_.ExecEvent (58, null, string.Empty, -1);
				}
		
				private bool UpdateBuildInvest ()
				{
						apdat_.resCom_.seb [65].Frame ();
						if (dialog_ != null) {
								SubForm dialog = dialog_;
								dialog_ = null;
								// The unlock dialog runs UnlockResearch on result 0. Any other
								// dialog is an investment whose ResearchData rides on research_.
								if (dialog.dialogId_ == DLGID_INVEST_UNLOCK) {
										if (dialog.result_ == 0) {
												UnlockResearch ();
										}
								} else {
										ResearchData researchData = dialog.research_;
										if (dialog.result_ == 0) {
												// Result 0 pays the cost. In the callback, paid is
												// not checked: the screen returns to the research
												// list first, then research starts on slot value1_.
												apdat_.PayCost (researchData.cost_, researchData.currency_, 
											delegate(bool paid) {
											BackTo (TYPE_RESEARCH);
											ResearchManager.GetInstance ().StartResearch (value1_, researchData.id_);
											apdat_.ExecEvent (120, null, string.Empty, -1);
											base.Push (CreateMessageBox ("新的设施开发\n可以开始了。"));
											});
												return true;

										} else if (dialog.result_ == 1) {
												// Result 1 finishes at once. The 5 coins are checked
												// before payment but subtracted inside the callback.
												// Research is started and then completed at once on
												// the same slot.
												if (apdat_.CheckCoin (5)) {
														apdat_.PayCost (researchData.cost_, researchData.currency_, 
										delegate(bool paid) {
										BackTo (TYPE_RESEARCH);
										apdat_.SubCoin (5);
										ResearchManager.GetInstance ().StartResearch (value1_, researchData.id_);
										ResearchManager.GetInstance ().CompleteResearch (value1_);
										apdat_.ExecEvent (21, null, string.Empty, -1);
										apdat_.ExecEvent (120, null, string.Empty, -1);
										base.Push (CreateMessageBox ("新的设施开发\n可以开始了。"));
										});
												} else {
														apdat_.ExecNotEnoughEvent (2);
												}
												return true; 
										}
								}
						}
						scrollList_.Update (true);
						if (canvas_.CheckKeyPulse (1048576)) {
								// Page 0 offers the selected unlocked item for investment at its
								// cost, or with an instant finish for 5 coins.
								if (page_ == 0) {
										if (ary1_.IsEmpty ()) {
												return true;
										}
										ResearchData unlocked = ary1_.ElementAt (select_) as ResearchData;
										dialog_ = MakeDialog (DIALOG_RESEARCH, "设备的投资\n" + unlocked.name_ + "\n" + LT ("費用 <pic=lamp><0>", Comma (unlocked.cost_)), "決定\t[c" + 5 + "]完成", 0, "确认", null);
										dialog_.research_ = unlocked;
										return base.Push (dialog_);
								}
								// select_ is clamped to the locked list; 4 items with select_ 6
								// becomes 3. An empty list ignores the press.
								if (!ary2_.IsEmpty ()) {
										if (select_ >= ary2_.Size ()) {
												select_ = ary2_.Size () - 1;
										}
										ResearchData locked = ary2_.ElementAt (select_) as ResearchData;
										dialog_ = MakeInvestUnlockDialog (locked);
										dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
										base.Push (dialog_);
								}
						} else if (canvas_.CheckKeyPulse (33554432)) {
								page_ = 0;
								select_ = 0;
								scrollList_.SetElementsNum (ary1_.Size ());
								scrollList_.SetElementsMaxNum (ary1_.Size ());
								scrollList_.ResetScroll ();
						} else if (canvas_.CheckKeyPulse (67108864)) {
								page_ = 1;
								select_ = 0;
								scrollList_.SetElementsNum (ary2_.Size ());
								scrollList_.SetElementsMaxNum (ary2_.Size ());
								scrollList_.ResetScroll ();
						} else if (apdat_.IsPushSoftLabel (3)) {
								return Pop ();
						}
						return true;
				}
		
				private void DrawBuildInvest (Graphics g)
				{
						int x = 0;
						int y = 0;
						DrawWindow (g, "设备的投资", 0);
						// An empty page 0 shows a placeholder bubble instead of the list.
						if (page_ == 0 && ary1_.IsEmpty ()) {
								DrawNoInvestFukidashi (g, 8, 106);
						} else {
								x = 8;
								y = 39;
								DrawScrollList (g, x, y);
						}
						x = 15;
						y = 241;
						DrawInvestButton (g, "实施可能", x, y, page_ == 0, 7, 0x10019);
						ResearchManager research = ResearchManager.GetInstance ();
						// The number circle always shows the unlocked count, whichever page is
						// shown.
						apdat_.DrawNumberCircle (g, x - 4, y - 4, ary1_.Size ());
						DrawInvestButton (g, "查看条件", x + 105 + 4, y, page_ == 1, 7, 0x1001a);
						if (page_ == 1) {
								g.PushOrigin (0, 0, false);
								g.PushFont (10);
								DrawAssistFukidashi (g, "毎月15:00条件会被检查。", (view_.GetGameWidth () - 202) / 2, view_.GetGameHeight () - 15 - 4, 202, 17, 34, -4);
								g.PopFont ();
								g.PopOrigin ();
						}
				}
		
				/// <summary>
				/// array1_ holds the mail counts per type and value1_ the total. The total sizes
				/// the scroll list, so it must be read before the list is built.
				/// </summary>
				private void InitMailBox ()
				{
						array1_ = GetMailsNumEachType ();
						frame2_ = 50;
						value1_ = MailManager.GetAllMailsNum ();
						scrollList_ = new ScrollList (1, 8, value1_, value1_, 22, 1, 131072, 0, true).SetElementSize (218, 22);
						ScrollListElementRender = MailBoxListBoxRender;
						apdat_.ExecEvent (63, null, string.Empty, -1);
				}
		}
}
