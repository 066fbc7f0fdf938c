/*
 * Runs several screens of the same sub-form: a mail list, a single opened mail, a researcher
 * level-up that consumes items, a research list, and a research start confirmation. Each screen
 * has a static factory that stores its payload through an object initializer, an Init step, an
 * Update that returns true or the result of Push/Pop, and a Draw step. Shared fields such as
 * value1_, select_, array1_, array2_, frame_, frame2_ and processStep_ take a different meaning on
 * each screen. Update changes that state and Draw reads it, so each pair must agree on what the
 * fields mean. Dialogs are kept in dialog_ when pushed, and their result_ is read back on a later
 * Update.
 */
using System;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.graph;
using game;
using data;
using ext.util;
using main;
using java.util;

namespace form {
	
///********** SubForm **********///

public partial class SubForm : MyFormBase, java.lang.JRunnable {

///****************************///
///		MAIL BOX				///
///****************************///
	private bool UpdateMailBox()
	{
		// Advances this shared animation on every update, whether or not there is input.
		apdat_.resCom_.seb[2].Frame();
		int newMailsNum = MailManager.GetAllMailsNum();
		// value1_ caches the last seen mail count, so the list is resized only when it changes.
		// For example, with 5 mails falling to 3 and select_ at 4, the list shrinks to 3 and
		// select_ is clamped to 2.
		if( value1_ != newMailsNum )
		{
			value1_ = newMailsNum;
			scrollList_.SetElementsNum( newMailsNum );
			scrollList_.SetElementsMaxNum( newMailsNum );
			if(select_ > newMailsNum - 1)
				select_ = newMailsNum - 1;
		}
		
		scrollList_.Update( true);
		
		if(canvas_.CheckKeyPulse( 1048576)) // touch
		{
			Mail mail = MailManager.GetMail( select_);
			if(mail == null)
				return true;
			
			// Marks the mail read before branching, so warning mails and opened mails both count
			// as read.
			mail.read_ = true;
			MailData mailData = mail.mailData_;
			// Type 2 mails run their script here and no detail view is pushed, so the box stays on
			// screen.
			if( mailData.type_ == 2 ) // 警告
			{
				MailManager.ExecScript( mail, true);
			}
			else
			{
				// The result of pushing the detail view becomes this update's return value.
				return Push( CreateMail( mail));
			}
		}
		
		if(apdat_.IsPushSoftLabel( 3))
		{
			return Pop();
			
		}
		
		// frame2_ counts down toward zero while the box is shown and never goes below zero.
		if( frame2_ > 0 ) frame2_ --;
		
		return true;
	}
		
	private void DrawMailBox(Graphics g)
	{
		int drawX = 0;
		int drawY = 0;
		
		// ウィンドウ
		DrawWindow( g, LT("邮件") + " " + LT("<0>通",MailManager.GetAllMailsNum()), 0);
		
		// メールタイプごとの件数
		drawX = 16;
		drawY = 29;
		DrawMailsNumBoxList( g, drawX, drawY);
		
		// スクロールリスト
		drawX = 4;
		drawY = 54;
		DrawScrollList( g, drawX, drawY);
		
	}

///****************************///
///		MAIL					///
///****************************///
	public static SubForm CreateMail( Mail mail)
	{
		// The initializer sets mail_ only after the constructor has run, so anything reading
		// mail_, such as InitMail, must run after construction.
		return new SubForm( TYPE_MAIL){ mail_ = mail};
	}
	
	private void InitMail()
	{
		array1_ = GetMailsNumEachType();
		MailData mailData = mail_.mailData_;
		String text = LT(mailData.text_, mail_.args_);
		
		textLay_ = new TextLayout();
		textLay_.SetAnchor( 34);
		// The 202x116 area matches the speech bubble that DrawMail draws at the same text origin.
		textLay_.SetSize( 202, 116);
		textLay_.SetFontSize( 10);
		textLay_.SetLineSpace( 4);
		textLay_.SetSpeed( 400);
		textLay_.SetColor( AppData.ColorBlack);
		textLay_.SetText( text);
		
		chara_ = mail_.charaData_;
		
		// This checks type_, while UpdateMail checks category_ before charging value1_ coins for
		// the second button.
		if( mailData.type_ == 1 ) // 確認研究
		{
			value1_ = mail_.researchData_.GetNumAdditionalCoin();
		}
	}
	
	private bool UpdateMail()
	{
		// テキスト
		textLay_.Frame();
		
		if(canvas_.CheckKeyPulse( 1048576)) // touch
		{
			// select_ 0 takes the first button's branch and select_ 1 the second; other values
			// fall through and return true.
			if(select_ == 0)
			{
				OnMailButtonClicked( mail_);
				return Pop();
			}
			else if(select_ == 1)
			{
				MailData mailData = mail_.mailData_;
				if(mailData.category_ == MailData.CategoryAddFloor)
				{
					// 楼層増設
					apdat_.PopAllSubForms();
					// Every sub-form is removed before the floor screen is pushed, so closing it
					// does not return to this mail.
					return Push( CreateAddFloor( 0));
				}
				else if(mailData.category_ == MailData.CategoryResearchReport)
				{
					// 確認研究
					if(apdat_.CheckCoin( value1_))
					{
						// Coins are deducted only after CheckCoin passes. A delay is recovered
						// only when a researcher matches the mail's character id, but the mail is
						// removed either way.
						apdat_.SubCoin( value1_);
						ResearchManager rm = ResearchManager.GetInstance();
						
						// 研究開始、メール削除、Msg
						Researcher researcher = rm.SearchResearcher( mail_.charaDataId_);
						if( researcher != null)
							rm.RecoverDelay( researcher);
						
						MailManager.RemoveMail( mail_);
						// The notice dialog is pushed first, and then this form is popped.
						Push( MakeDialog( "延迟已经解除", "了解", 0, "信息"));
						
						return Pop();
					}
					else
					{
						// Without enough coins the mail stays open and nothing is charged.
						apdat_.ExecNotEnoughEvent( 2);
						return true;
					}
				}
				else if(mailData.category_ == MailData.CategoryResearchComplete)
				{
					// 研究開発、
					OnMailButtonClicked( mail_);
					// Pushes the research screen directly and removes the mail box and main menu
					// forms before popping this one, so backing out of research skips them.
					apdat_.Push( new SubForm( TYPE_RESEARCH));
					apdat_.RemoveSubForm( TYPE_MAIL_BOX );
					apdat_.RemoveSubForm( TYPE_MAIN_MENU );
					return Pop();
				}
				else if(mailData.category_ == MailData.CategoryGeneral)
				{
					OnMailButtonClicked( mail_);
					return Pop();
				}
			}
		}
		else if(canvas_.CheckKeyPulse( 33554432)) // touch
		{
			// DrawMail registers this key only while the text is still running, so this shows the
			// rest of the text at once.
			textLay_.Flush();
		}
		else if(apdat_.IsPushSoftLabel( 3))
		{
			return Pop();
		}
		
		return true;
	}
	
	private void DrawMail(Graphics g)
	{
		int drawX = 0;
		int drawY = 0;
		MailData mailData = mail_.mailData_;
		
		// ウィンドウ
		DrawWindow( g, LT("邮件") + " " + LT("<0>通",MailManager.GetAllMailsNum()), 0);
		
		// メールタイプごとの件数
		drawX = 16;
		drawY = 29;
		DrawMailsNumBoxList( g, drawX, drawY);
		
		// テキストボックス
		drawX = 8;
		drawY = 54;
		Lib.FillBox( g, drawX, drawY, 218, 147,
					new int[]{ Color(196, 196, 196, 255), AppData.ColorWhite}
					);
		
		int textX = drawX + 8;
		int textY = drawY + 4;
		// The bubble is drawn with empty text as a frame, and textLay_ draws the real text on top
		// of it.
		apdat_.DrawFukidashi( g, "", AppData.ColorBlack,
							textX, textY, 202, 116, 27,
							34, true, 0);
		
		// テキスト
		textLay_.Draw( g, textX, textY);
		if(!textLay_.IsEnd())
		{
			kairo.unity.surface.GameView.AddTouch( 2, TouchOption.Create().Keys( 33554432));
		}
		
		// キャラクター
		if( chara_.id_ == 0)
		{
			apdat_.DrawChara( g, drawX + 25, drawY + 143,
							38, loopCounter_, 28, 100);
		}
		else if( chara_.imgId_ != -1)
		{
			apdat_.DrawEventChara( g, drawX + 25, drawY + 143,
								chara_, false);
		}
		else
		{
			apdat_.DrawHuman( g, drawX + 25, drawY + 143,
								1, loopCounter_, chara_,
								100, -1);
		}
		
		// Categories other than general and add-floor get a role label, and the name then moves
		// from the x+109 anchored position to x+95 beside it.
		bool isNameOnly = true;
		if( mailData.category_ != MailData.CategoryGeneral &&
			mailData.category_ != MailData.CategoryAddFloor) // 警告、フロア増設以外
		{
			string[] typeTexts = new string[]{"秘书", "研究员"};
			g.SetColor( AppData.ColorWhite);
			g.DrawStringBold( typeTexts[mailData.type_],
							drawX + 51, drawY + 124,
							AppData.ColorBlack);
			isNameOnly = false;
		}
		
		g.SetColor( AppData.ColorWhite);
		if( isNameOnly)
		{
			g.DrawStringBold( chara_.name_, drawX + 109, drawY + 124,
							AppData.ColorBlack, 2);
		}
		else
		{
			g.DrawStringBold( chara_.name_, drawX + 95, drawY + 124,
							AppData.ColorBlack);
		}
		
		drawX = 22;
		drawY = 207;
		string[][] selectTexts = new string[][]{new string[]{"之后", "楼层增加"},
												new string[]{"之后", "追加预算"},
												new string[]{"确定", "研究开发"},
												new string[]{"确定"}};
		// Button labels are picked by category. A category with only one label moves its single
		// button to x 71.
		string[] selectTextAry = selectTexts[mailData.category_];
		if( selectTextAry.Length == 1)
			drawX = 71;
		DrawButton( g, selectTextAry[0],
					drawX, drawY, 94, 3, 131072, null);
		if( selectTextAry.Length >= 2)
		{
			if(mailData.category_ == MailData.CategoryResearchReport)
			{
				DrawCoinButton( g, selectTextAry[1], value1_,
								drawX + 99, drawY, 3, 131073);
			}
			else
			{
				DrawButton( g, selectTextAry[1],
							drawX + 99, drawY, 94, 3, 131073, null);
			}
		}
		
		// General mails show the deletion note only when FLAG_READ_DELETE is set; every other
		// category always shows it.
		if( mailData.category_ == MailData.CategoryGeneral )
		{
			if( !mailData.Check(MailData.FLAG_READ_DELETE) )
				return;		// 社内メール以外
		}
		drawX = 2;
		drawY = 241;
		string[] deletionNotes = new string[]{"这个邮件在增设楼层后会被删除。",
											"这个邮件在研究完成时会被删除。",
											"这个邮件在读取之后会被删除。",
											"这个邮件在读取之后会被删除。"};
		apdat_.resGame_.DrawSeb( g, drawX, drawY, 4);
		g.PushFont( 10);
		g.SetColor( AppData.ColorDarkGray);
		g.DrawString( deletionNotes[mailData.category_],
						drawX + 116, drawY + 12 + 1,
						34);
		g.PopFont();
	}

///****************************///
///		RESEARCHER LEVEL UP		///
///****************************///
	public static SubForm CreateResearcherLevelUp( Researcher researcher)
	{
		return new SubForm( TYPE_RESEARCHER_LEVEL_UP){ researcher_ = researcher};
	}
	
	private void InitResearcherLevelUp()
	{
		// frame2_ at -1 means the level-up effect is idle; 0 and above counts that effect's
		// frames.
		frame2_ = -1;
		chara_ = researcher_.GetCharacter();
		// array1_ holds five slots of item ids, with -1 meaning empty. array2_ holds each slot's
		// vertical offset for the animations.
		array1_ = Lib.CreateIntArray( 5, -1);
		array2_ = new int[array1_.Length];
		
		ary1_ = apdat_.MakeItemList(false);
		// The parameter strings are built only when the item list is non-empty, from its first
		// element.
		if(!ary1_.IsEmpty()) textAry2_ = MakeItemParamStrs( ary1_.FirstElement() as ItemData);
		int elementsNum = ary1_.Size();
		scrollList_ = new ScrollList( 6, 4, elementsNum, elementsNum, 32, 2, 786432, 4, true)
							.SetElementSize( 32, 32)
							.SetScrollBarOffset( 4);
		ScrollListElementRender = new ScrollListElementRenderMethod(ResearcherLevelUpItemListBoxRender);
		processStep_ = ResearcherLevelUpStepMain;
		UpdateResearcherLevelUpTexts();
		
		apdat_.ExecEvent( 60, null, "", -1);
	}
	
	/// <summary>
	/// A step machine with two routes: Main to SelectItem and back, or Main through DownEmptySlots,
	/// LaunchItem, ThrowItem and AddExp, optionally LevelUp, then ResetItemSlots and back to Main.
	/// </summary>
	private bool UpdateResearcherLevelUp()
	{
		apdat_.resCom_.seb[65].Frame();
		
		if( processStep_ == ResearcherLevelUpStepMain ) // アイテムボックス選択
		{
			if( canvas_.CheckKeyPulse( 1048576)) // touch
			{
				select2_ = 0;
				scrollList_.ResetScroll();
				processStep_ = ResearcherLevelUpStepSelectItem;
			}
			else if( canvas_.CheckKeyPulse( 33554432)) // touch
			{
				int itemNum = 0;
				for( int i = 0; i < array1_.Length; ++ i )
					if( array1_[i] != -1)
						itemNum ++;
				
				// Starting with no placed items only fires an event and stays in Main.
				if( itemNum == 0 )
				{
					apdat_.ExecEvent( 22, null, "", -1);
					return true;
				}
				
				// value1_ is the total exp gained, value2_ the number of items already counted,
				// value3_ the exp still to feed, value4_ the level before feeding, and value5_ the
				// number of placed items.
				value1_ = 0;
				value2_ = 0;
				value3_ = 0;
				value4_ = researcher_.GetLevel();
				value5_ = itemNum;
				frame_ = 0;
				frame2_ = -1;
				processStep_ = ResearcherLevelUpStepDownEmptySlots;
				SetSoftLabel( 0, 0, -1, -1);
			}
			else
			if(apdat_.IsPushSoftLabel( 3))
			{
				// Placing an item took one from its stock, so backing out returns one stock for
				// each filled slot.
				for( int i = 0; i < array1_.Length; ++ i )
				{
					if( array1_[i] != -1)
					{
						int index = array1_[i];
						ItemData data = apdat_.itemData_[index];
						data.AddStock( 1);
					}
				}
				return Pop();
			}
		}
		else if( processStep_ == ResearcherLevelUpStepSelectItem ) // 未使用アイテム、リスト選択
		{
			scrollList_.Update(true);
			
			if(canvas_.CheckKeyPulse( 1048576)) // touch
			{
				ItemData data = ary1_.ElementAt( select2_) as ItemData;
				// Items with no stock left cannot be placed.
				if( data.GetStock() <= 0 )
					return true;
				
				bool isFull = true;
				for(int i = 0; i < array1_.Length; ++ i )
				{
					if( array1_[i] == -1)
					{
						// Fills the first empty slot with the item id. Later steps use this id as
						// an index into apdat_.itemData_.
						array1_[i] = data.id_;
						data.SubStock( 1);
						isFull = false;
						break;
					}
				}
				// When all five slots are taken, the item is not placed and its stock is
				// untouched.
				if( isFull )
				{
					apdat_.ExecEvent( 23, null, "", -1);
					return true;
				}
			}
			else if(apdat_.IsPushSoftLabel( 3, 33554432))
			{
				processStep_ = ResearcherLevelUpStepMain;
				// Leaving the list clears the new marks on the item data.
				apdat_.DeleteNew( apdat_.itemData_);
			}
			else if(canvas_.CheckKeyPulse( 67108864)) // Allひかえる
			{
				// Clears every slot and returns one stock for each item that was placed.
				for( int i = 0; i < array1_.Length; ++ i )
				{
					int index = array1_[i];
					if( index != -1)
					{
						ItemData data = apdat_.itemData_[index];
						data.AddStock( 1);
						array1_[i] = -1;
					}
				}
			}
		}
		else if( processStep_ == ResearcherLevelUpStepDownEmptySlots ) // ひかえているアイテムを置くアニメーション
		{
			// Empty slots ease down from 0 to 43 over 5 frames, each slot starting 1 frame after
			// the previous one. With value5_ 3, delay is 4, so the step ends once frame_ exceeds
			// 9.
			frame_ ++;
			for( int i = 0; i < array2_.Length; ++ i )
			{
				int subFrame = frame_ - (i * 1);
				if( array1_[i] == -1)
				{
					array2_[i] = Graph.Easing( 0, 43, 5, subFrame, 100);
				}
			}
			int delay = (5 - value5_) + 2;
			if(frame_ > delay * 1 + 5 )
			{
				frame_ = 0;
				processStep_ = ResearcherLevelUpStepLaunchItem;
			}
		}
		else if( processStep_ == ResearcherLevelUpStepLaunchItem ) // ボックスにアイテムを積むアニメーション
		{
			// Filled slots rise to -157, staggered by 2 frames. With 3 items this ends when frame_
			// passes 11.
			frame_ ++;
			for( int i = 0; i < array2_.Length; ++ i )
			{
				int subFrame = frame_ - (i * 2);
				if( array1_[i] != -1)
				{
					array2_[i] = Graph.Easing( 0, -157, 5, subFrame, -50);
				}
			}
			if(frame_ > value5_ * 2 + 5 )
			{
				frame_ = 0;
				processStep_ = ResearcherLevelUpStepThrowItem;
			}
		}
		else if( processStep_ == ResearcherLevelUpStepThrowItem ) // ボックスからアイテムを出し、
		{
			frame_ ++;
			for( int i = 0; i < value5_; ++ i )
			{
				// Items are staggered by 3 frames. Once an item's subFrame passes 5, its exp is
				// added once, doubled when the attributes match; for example, 10 exp becomes 20.
				int subFrame = frame_ - (i * 3);
				int index = array1_[i];
				if( index == -1)
					continue;
				array2_[i] = Graph.Easing( -157, -96, 5, subFrame, -50);
				// value2_ <= i lets each slot add its exp once, counting slots in order from slot
				// 0 up to value5_.
				if( subFrame > 5 && value2_ <= i)
				{
					ItemData data = apdat_.itemData_[index];
					int exp = data.exp_;
					if( chara_.attribute_ == data.attribute_)
						exp *= 2;
					value1_ += exp;
					value2_ ++;
				}
			}
			if(frame_ > value5_ * 3 + 5 + 20 )
			{
				frame_ = 0;
				// value3_ starts at the full gained exp, and AddExp drains it toward zero.
				value3_ = value1_;
				processStep_ = ResearcherLevelUpStepAddExp;
			}
		}
		else if( processStep_ == ResearcherLevelUpStepAddExp ) // ゲージカウントアップ
		{
			if( frame2_ >= 0 )
			{
				Seb seb = apdat_.resCom_.seb[125];
				int maxFrame = seb.GetMaxFrame();
				
				// The level-up effect runs to its sprite's last frame and then goes back to idle.
				frame2_ ++;
				if( frame2_ >= maxFrame )
				{
					frame2_ = -1;
				}
			}
			
			frame_ ++;
			int oldValue = value3_;
			// value3_ eases from value1_ to 0 over 30 frames, and each frame's drop is passed to
			// AddExp. In total AddExp receives value1_ minus the final value3_; for example, 60
			// then 55 adds 5.
			value3_ = Graph.Easing( value1_, 0, 30, frame_, 0);
			int diff = oldValue - value3_;
			if(researcher_.AddExp( diff))
			{
				// A true result from AddExp restarts the level-up effect from frame 0.
				frame2_ = 0;
			}
			
			// The step waits until both the 30 frames and any running effect are done before
			// comparing the level with value4_.
			if(frame_ > 30 && frame2_ == -1 )
			{
				frame_ = 0;
				if( researcher_.GetLevel() > value4_ )
				{
					processStep_ = ResearcherLevelUpStepLevelUp;
				}
				else
				{
					// Slots are emptied, and their offsets are set to 43 so that ResetItemSlots
					// can ease them back up to 0.
					Lib.InitArray<int>( array1_, -1);
					Lib.InitArray<int>( array2_, 43);
					processStep_ = ResearcherLevelUpStepResetItemSlots;
				}
			}
		}
		else if( processStep_ == ResearcherLevelUpStepLevelUp ) // レベルアップ結果表示
		{
			frame_ ++;
			// frame_ is held at 10, and a tap is accepted only from then on, the same frame when
			// Draw shows the button.
			if(frame_ >= 10)
			{
				frame_ = 10;
				if( canvas_.CheckKeyPulse( 33554432)) // touch
				{
					frame_ = 0;
					Lib.InitArray<int>( array1_, -1);
					Lib.InitArray<int>( array2_, 43);
					processStep_ = ResearcherLevelUpStepResetItemSlots;
				}
			}
		}
		else if( processStep_ == ResearcherLevelUpStepResetItemSlots ) // ボックスからアイテムを片付けるアニメーション
		{
			frame_ ++;
			for( int i = 0; i < array2_.Length; ++ i )
			{
				int subFrame = frame_ - (i * 1);
				array2_[i] = Graph.Easing( 43, 0, 5, subFrame, 100);
			}
			// With 5 slots this ends once frame_ exceeds 10, then restores the soft label and
			// texts for Main.
			if(frame_ > array2_.Length * 1 + 5)
			{
				processStep_ = ResearcherLevelUpStepMain;
				SetSoftLabel( 0, 3, -1, -1);
				UpdateResearcherLevelUpTexts();
			}
			
		}
		
		return true;
	}
	
	private void DrawResearcherLevelUp(Graphics g)
	{
		int drawX = 0;
		int drawY = 0;
		
		// ウィンドウ
		DrawWindow( g, "研究员的LV提升", 0);
		
		if(processStep_ == ResearcherLevelUpStepSelectItem) // アイテムボックス選択
		{
			drawX = 4;
			drawY = 29;
			Lib.FillBox( g, drawX, drawY, 228, 38, AppData.ColorGray);
			
			drawX += 26;
			drawY += 3;
			int px = 36;
			for(int i = 0; i < array1_.Length; ++ i )
			{
				int x = drawX + i * px;
				int y = drawY;
				DrawResearcherLevelUpItemIcon( g, x, y, array1_[i], false);
			}
			
			drawX = 11;
			drawY = 72;
			DrawScrollList( g, drawX, drawY);
			
			// The list draws the entry at select2_, while textAry2_ keeps the strings built in
			// Init.
			ItemData data = ary1_.ElementAt( select2_) as ItemData;
			DrawItemParamBox( g, 11, 241, data, textAry2_);
			
		}
		else
		{
		
		drawX = 8;
		drawY = 37;
		Lib.FillBox( g, drawX, drawY, 220, 170, new int[]
					{	Color( 207, 207, 207, 255),
						AppData.ColorWhite});
		int innerX = drawX + 3;
		int innerY = drawY + 2;
		Lib.FillGradationRect2( g, innerX, innerY, 214, 80,
							Color( 149, 177, 219, 255),
							Color( 165, 199, 248, 255),
							Color( 229, 239, 255, 255));
		apdat_.DrawHuman( g, innerX + 107, innerY + 71,
							1, loopCounter_, chara_,
							200, -1);
		
		if(processStep_ == ResearcherLevelUpStepMain ||
			processStep_ == ResearcherLevelUpStepLevelUp ) // アイテムボックス選択とレベルアップ結果表示
		{
			string fukiText = textAry_[RESEARCHER_LEVEL_UP_TEXT_MAIN];
			if(processStep_ == ResearcherLevelUpStepLevelUp)
				fukiText = textAry_[RESEARCHER_LEVEL_UP_TEXT_LEVEL_UP];
			g.PushFont( 10);
			apdat_.DrawFukidashi( g, fukiText, AppData.ColorBlack,
									innerX - 1, innerY - 9, 216, 34,
									124, 34, true, 0);
			g.PopFont();
		}
		
		if( processStep_ == ResearcherLevelUpStepLevelUp)
		{
			// The scale goes from 0 to 100 over 10 frames, and the sprite shifts left by
			// 75*sc/100; for example, sc 40 shifts it 30 pixels.
			int sc = Graph.Easing( 0, 100, 10, frame_, -100);
			int x = 75 * sc / 100;
			
			IntExtensions.DrawSebScale( apdat_.resCom_,
							g, innerX + 107 - x, innerY + 34,
							87, 0, sc);
		}
		
		g.SetColor( 38, 88, 196);
		g.DrawString( chara_.name_, drawX + 95, drawY + 89, 2);
		
		bool isLevelMax = researcher_.IsLevelMax();
		g.DrawString( "Lv", drawX + 150, drawY + 89);
		g.SetColor( isLevelMax ?
						AppData.ColorRed:
						Color( 38, 88, 196, 255));
		g.DrawString( isLevelMax ?
						"MAX":
						""+researcher_.GetLevel(),
						drawX + 163, drawY + 89);
		
		apdat_.DrawHorizontalMeter( g, 88, drawX + 57, drawY + 107, researcher_.GetExpRate());
		
		// The effect is drawn only while frame2_ is below its last frame.
		if( frame2_ >= 0 )
		{
			Seb seb = apdat_.resCom_.seb[125];
			int maxFrame = seb.GetMaxFrame();
			if(frame2_ < maxFrame - 1)
			apdat_.resCom_.DrawSeb( g,
										drawX + 160,
										drawY + 93,
										125, frame2_);
		}
		
		if( processStep_ == ResearcherLevelUpStepLevelUp )
		{
			g.SetColor( AppData.ColorBlack);
			
			SkillData skill = researcher_.GetSkill();
			int level = researcher_.GetLevel();
			int oldLevel = value4_;
			int oldValue = skill.GetValue( oldLevel);
			int newValue = skill.GetValue( level);
			if( skill.type_ == 13 ) // 解説
			{
				oldValue = oldLevel;
				newValue = level;
			}
			
			string effectName = SkillData.GetEffectText( skill);
			string oldNewStr = LT( "", oldLevel) + "→" + LT( "", level);
			string bonusStr = SkillData.GetEffectChangeText( skill, oldValue, newValue);
			int w1 = Lib.StringWidth( g, skill.name_ + " " + oldNewStr);
			int w2 = Lib.StringWidth( g, effectName + " " + bonusStr);
			
			g.DrawString( skill.name_,
						winW_ / 2 - w1 / 2, drawY + 128);
			g.DrawString( oldNewStr,
						winW_ / 2 + w1 / 2, drawY + 128, 4);
			g.DrawString( effectName,
						winW_ / 2 - w2 / 2, drawY + 128 + 16);
			g.DrawString( bonusStr,
						winW_ / 2 + w2 / 2, drawY + 128 + 16, 4);
		}
		else
		{
			int tx = drawX + 19;
			int ty = drawY + 126;
			// Icons are hidden during AddExp. The font and clip pushed here are popped below under
			// the same condition, so the push and pop stay paired.
			if( processStep_ != ResearcherLevelUpStepAddExp)
			{
				bool isRest = processStep_ == ResearcherLevelUpStepMain;
				g.PushFont( 10);
				g.ClipRect( drawX + 4, drawY + 1, 218, 168, true);
				for( int i = 0; i < array1_.Length; ++ i )
				{
					int x = tx + i * 37;
					int y = ty;
					int boxY = array2_[i];
					
					// During ThrowItem each icon is drawn at one central x, and it disappears once
					// its subFrame passes 5, the frame when Update counts its exp.
					if( processStep_ == ResearcherLevelUpStepThrowItem) // ひかえているアイテムを置くアニメーションでは描かない
					{
						if( array1_[i] == -1 )
								continue;
						
						int subFrame = frame_ - (i * 3);
						x = drawX + 93;
						if( subFrame > 5 )
							continue;
					}
					
					DrawResearcherLevelUpItemIcon( g, x, y + boxY, array1_[i], isRest);
					// In Main, each slot gets its own touch, with the slot index combined into the
					// key.
					if( isRest )
					{
						kairo.unity.surface.GameView.AddTouch( g, 11, x, y, 32, 32,
							131072 | i,
							kairo.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0));
					}
				}
			}
			
			if( processStep_ == ResearcherLevelUpStepThrowItem) // ひかえているアイテムを置くアニメーション
			{
				// アイコンの表示
				for( int i = 0; i < value5_; ++ i )
				{
					int x = drawX + 93;
					int y = ty;
					int boxY = array2_[i];
					
					int subFrame = frame_ - (i * 3);
					// After an item lands, an effect plays from frame subFrame-5 until the
					// sprite's last frame.
					if( subFrame > 5 )
					{
						Seb seb = apdat_.resCom_.seb[125];
						int maxFrame = seb.GetMaxFrame();
						if(subFrame - 5 < maxFrame - 1)
							apdat_.resCom_.DrawSeb( g, x + 16, y + boxY + 16, 125, subFrame - 5);
					}
				}
			}
			
			if( processStep_ != ResearcherLevelUpStepAddExp)
			{
				g.PopClip();
				g.PopFont();
			}
			
			if( processStep_ == ResearcherLevelUpStepThrowItem )
			{
				// Once at least one item has been counted, the offsets of all slots are recomputed
				// and the running exp total value1_ is shown.
				if( value2_ > 0)
				{
					for( int i = 0; i < array2_.Length; ++ i )
					{
						int subFrame = frame_ - (i * 3);
						array2_[i] = Graph.Easing( -157, -96, 5, subFrame, -50);
					}
					
					apdat_.resCom_.DrawSeb( g, innerX + 67, innerY + 7, 86);
					apdat_.DrawNumImage( g, value1_, 52,
						innerX + 95, innerY - 2,
						1, false, 200);
				}
			}
		}
		} // アイテムタブ以外
		
		if( processStep_ == ResearcherLevelUpStepSelectItem) // アイテムボックス選択
		{
			// Centers a 94-wide button in each half of the window. For a width of 240 this gives
			// resetX 18 and decideX 128.
			int subMargin = winW_ / 2;
			int resetX = (subMargin - 94) / 2 + 5;
			int decideX = subMargin + (subMargin - 94) / 2 - 5;
			drawY = 212;
			DrawButton( g, "重置",
						resetX, drawY, 94, 5,
						65562,
						kairo.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
			DrawButton( g, "決定",
						decideX, drawY, 94, 5,
						65561,
						kairo.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
		}
		else if( processStep_ == ResearcherLevelUpStepThrowItem ) // ポイントカウントアップ中
		{
			drawX = winW_ / 2;
			drawY = 217;
			g.SetColor( AppData.ColorBlack);			
			g.DrawString( textAry_[RESEARCHER_LEVEL_UP_TEXT_THROWING], drawX, drawY, 2);
			
			kairo.unity.surface.GameView.AddTouch( 5, 65561);
		}
		else if( processStep_ != ResearcherLevelUpStepLevelUp || frame_ >= 10 )
		{
			drawX = 71;
			drawY = 212;
			// In Main at maximum level, an inert button replaces the decide button.
			if( researcher_.IsLevelMax() &&
				processStep_ == ResearcherLevelUpStepMain ) // LVが最大の時やそれ以外
			{
				DrawButton( g, "LV最大",
							drawX, drawY, 94, 0, 0, null);
			}
			else
			{
				DrawButton( g, "決定",
							drawX, drawY, 94, 5,
							65561,
							kairo.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
			}
		}
	}
	
///****************************///
///		TRAIN DEVELOP			///
///****************************///
	public static SubForm CreateTrainDevelop( int researcherIndex)
	{
		// value1_ carries the researcher index, which is passed on to the confirm screen.
		return new SubForm( TYPE_TRAIN_DEVELOP){ value1_ = researcherIndex};
	}
	
	private void InitTrainDevelop()
	{
		ResearchManager rm = ResearchManager.GetInstance();
		// ary1_ backs page 0 and ary2_ backs page 1, and the scroll list is resized whenever the
		// page changes.
		ary1_ = rm.GetUnlockedResearchList( 0); // 同時ゲット可能な研究
		ary2_ = rm.GetLockedResearchList( 0); // この先研究アンロック前
		textTables_ = rm.MakeTermTexts( 0);
		int elementsNum = ary1_.Size();
		scrollList_ = new ScrollList( 1, 5, elementsNum, elementsNum, 36, 1,
										131072, 0, true)
							.SetElementSize( 216, 36);
		ScrollListElementRender = new ScrollListElementRenderMethod(TrainDevelopListBoxRender);
		
		apdat_.ExecEvent( 57, null, "", -1); // 案内音
	}
	
	private bool UpdateTrainDevelop()
	{
		// 解禁確認ダイアログの後始末
		if(dialog_ != null)
		{
			// dialog_ is cleared before its result is used, so one dialog is handled only once;
			// only result 0 of the unlock dialog triggers an unlock.
			SubForm dialog = dialog_;
			dialog_ = null;
			if( dialog.dialogId_ == DLGID_INVEST_UNLOCK)
			{
				if( dialog.result_ == 0)
				{
					UnlockResearch();
				}
			}
		}
		
		apdat_.resCom_.seb[65].Frame();
		
		scrollList_.Update(true);
		
		if(canvas_.CheckKeyPulse( 1048576)) // touch
		{
			if( page_ == 0 )
			{
				ResearchData data = ary1_.ElementAt( select_) as ResearchData;
				return Push( CreateTrainDevelopConfirm( value1_, data));
			}
			else
			{
				// ダイアログ表示、ダイアログ処理
				if(!ary2_.IsEmpty())
				{
					// Keeps select_ within the locked list before indexing it.
					if( select_ >= ary2_.Size() )
					{
						select_ = ary2_.Size() - 1;
					}
					ResearchData data = ary2_.ElementAt( select_) as ResearchData;
					dialog_ = MakeInvestUnlockDialog( data);
					dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
					Push( dialog_);
				}
			}
		}
		else if(canvas_.CheckKeyPulse( 33554432)) // touch
		{
			// Switching pages resets the selection, the list size and the scroll.
			page_ = 0;
			select_ = 0;
			scrollList_.SetElementsNum( ary1_.Size());
			scrollList_.SetElementsMaxNum( ary1_.Size());
			scrollList_.ResetScroll();
		}
		else if(canvas_.CheckKeyPulse( 67108864))
		{
			page_ = 1;
			select_ = 0;
			scrollList_.SetElementsNum( ary2_.Size());
			scrollList_.SetElementsMaxNum( ary2_.Size());
			scrollList_.ResetScroll();
		}
		else if(apdat_.IsPushSoftLabel( 3))
		{
			return Pop();
		}
		
		return true;
	}
	
	private void DrawTrainDevelop(Graphics g)
	{
		int drawX = 0;
		int drawY = 0;
		
		// ウィンドウ
		DrawWindow( g, "车辆的开发", 0);
		
		if( page_ == 0 && ary1_.IsEmpty() )
		{
			DrawNoInvestFukidashi(g, 8, 106);
		}
		else
		{
			// スクロールリスト描画
			drawX = 8;
			drawY = 39;
			DrawScrollList( g, drawX, drawY);
		}
		
		// タブ実施可能、条件
		drawX = 15;
		drawY = 241;
		DrawInvestButton( g, "实施可能", drawX, drawY, page_ == 0, 7, 65561);
		// The count badge always shows the number of page 0 entries, whichever page is open.
		apdat_.DrawNumberCircle( g, drawX - 4, drawY - 4, ary1_.Size());
		
		DrawInvestButton( g, "查看条件", drawX + 109, drawY, page_ == 1, 7, 65562);
		if( page_ == 1 )
		{
			// Resets the origin so the hint bubble is placed, 202 wide and centered, relative to
			// the whole game view rather than the window.
			g.PushOrigin( 0, 0, false);
			g.PushFont( 10);
			DrawAssistFukidashi( g, "毎月15:00条件会被检查。",
								(view_.GetGameWidth() - 202) / 2,
								view_.GetGameHeight() - 19,
								202, 17, 34, -4);
			g.PopFont();
			g.PopOrigin();
		}
	}
	
///****************************///
///		TRAIN DEVELOP CONFIRM	///
///	TYPE_TRAIN_DEVELOP_CONFIRM	///
///****************************///
	public static SubForm CreateTrainDevelopConfirm(int researcherIndex, ResearchData research)
	{
		// value1_ is the researcher index and research_ is the entry to start.
		return new SubForm( TYPE_TRAIN_DEVELOP_CONFIRM){ value1_ = researcherIndex, research_ = research};
	}
	
	private void InitTrainDevelopConfirm()
	{
	}
	
	private bool UpdateTrainDevelopConfirm()
	{
		if(dialog_ != null)
		{
			SubForm dialog = dialog_;
			dialog_ = null;
			if( dialog.result_ == 0)
			{
				// Result 0 pays the cost, and the callback returns to the research screen, starts
				// the research and shows a message.
				apdat_.PayCost( research_.cost_, research_.currency_, delegate(bool paid) {
					BackTo(TYPE_RESEARCH);
					ResearchManager.GetInstance().StartResearch( value1_, research_.id_);
					apdat_.ExecEvent( 120, null, "", -1);
					Push(CreateMessageBox("新的车辆开发" + "\n" + "可以开始了。"));
				});
				return true;
			}
			else if( dialog.result_ == 1)
			{
				// Result 1 needs 5 coins. The callback deducts them, starts the research and
				// completes it at once.
				if(apdat_.CheckCoin( 5))
				{
					apdat_.PayCost( research_.cost_, research_.currency_, delegate(bool paid) {
						BackTo(TYPE_RESEARCH);
						apdat_.SubCoin( 5);
						ResearchManager.GetInstance().StartResearch( value1_, research_.id_);
						ResearchManager.GetInstance().CompleteResearch( value1_);
						apdat_.ExecEvent( 21, null, "", -1); // 早送りSE
						apdat_.ExecEvent( 120, null, "", -1);
						Push(CreateMessageBox("新的车辆开发" + "\n" + "可以开始了。"));
					});
				}
				else
				{
					apdat_.ExecNotEnoughEvent( 2);
				}
				return true;
			}
		}
		
		if(canvas_.CheckKeyPulse( 1048576)) // touch
		{
			// dialog_ keeps the dialog so its result_ can be read above. Its text shows the cost,
			// and its second button shows the 5 coin price.
			dialog_ = MakeDialog( 4, "新的车辆" +"\n"+ research_.name_ +"\n"+ LT("費用 <pic=lamp><0>", Comma(research_.cost_)), "決定\t[c" + 5 + "]完成", 0, "确认", null);
			return Push( dialog_);
		}
		else if(apdat_.IsPushSoftLabel( 3))
		{
			return Pop();
		}
		
		return true;
	}
}

}
