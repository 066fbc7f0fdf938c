/*
 * Drawing helpers for the pop-up form, most of which read or draw through the shared AppData
 * instance in apdat_. Several of them animate from loopCounter_, so bobbing, blinking and easing
 * advance with the form's frame count. Some methods also register touch regions with GameView or
 * clear hiring flags on researchers. The rest are overloads that set font and colour, then pass
 * the call on to Graphics, Lib or a resource manager.
 */
using ext.util;
using game;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity;
using kairo.unity.surface;
using main;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		private delegate void EventRenderMethod( Graphics g, int x, int y );

		private delegate void EventInitMethod();

		private delegate bool EventUpdateMethod();

		public delegate void PaidCostMethod( bool paid );

		public delegate void CameraMovedMethod();

		private delegate void DialogRenderMethod( Graphics g, int x, int y );

		private delegate void ScrollListElementRenderMethod( Graphics g, int index, int x, int y );


		/// <summary>
		/// Draws two arrow sprites, one w/2 left and one w/2 right of the game view's centre. Each
		/// touch region sends its key code OR'd with 65536. Bit 16 of touchAnchor adds two 120x27
		/// regions side by side at the top and returns, so bit 32 is ignored when both are set. Bit
		/// 32 alone adds 24-wide strips at both window edges, centred vertically on y.
		/// </summary>
		private void DrawArrowLR( Graphics g, int y, int w, int h, int touchAnchor, int leftKey = 16, int rightKey = 18, int touchFlag = 0 )
		{
			int gameViewWidth = AppData.WINDOW_SIZES[this.winType_][0];
			this.apdat_.resCom_.DrawSeb( g, gameViewWidth / 2 - w / 2, y, 40, this.loopCounter_, 0 );
			this.apdat_.resCom_.DrawSeb( g, gameViewWidth / 2 + w / 2, y, 40, this.loopCounter_, 1 );
			if ( BitUtil.Check( touchAnchor, 16 ) )
			{
				kairo.unity.surface.GameView.AddTouch( g, 6, 0, 0, 120, 27, 65536 | leftKey, TouchOption.Create( touchFlag ).Margin( 120, 120, 120, 20 ) );
				kairo.unity.surface.GameView.AddTouch( g, 6, 120, 0, 120, 27, 65536 | rightKey, TouchOption.Create( touchFlag ).Margin( 120, 120, 120, 20 ) );
				return;
			}
			if ( BitUtil.Check( touchAnchor, 32 ) )
			{
				kairo.unity.surface.GameView.AddTouch( g, 6, 0, y - h / 2, 24, h, 65536 | leftKey, TouchOption.Create( touchFlag ).Margin( 120, 20, 0, 0 ) );
				kairo.unity.surface.GameView.AddTouch( g, 6, this.winW_ - 24, y - h / 2, 24, h, 65536 | rightKey, TouchOption.Create( touchFlag ).Margin( 20, 120, 0, 0 ) );
			}
		}

		private void DrawAffinityBox( Graphics g, int x, int y, int generation, int gender, int affinity )
		{
			// Sprite 74's frame is generation * 2 + gender, so generation 1 with gender 1 picks
			// frame 3.
			this.apdat_.resCom_.DrawSeb( g, x, y, 71 );
			this.apdat_.resCom_.DrawSeb( g, x, y + 8, 74, generation * 2 + gender );
			int w = this.apdat_.DrawNumImage( g, (long)affinity, 99, x + 20, y + 1, 4, true, 100 );
			// The icon's x comes from the width the number drawing returned, so the icon sits 2 px
			// left of the number whatever its digit count.
			this.apdat_.resCom_.DrawSebAnchor( g, x + 20 - w - 2, y + 1, 69, 4 );
		}

		private string MakeFloorStr( Map map, int floor, string prefix, string suffix )
		{
			return this.apdat_.MakeFloorStr( map, floor, prefix, suffix );
		}

		/// <summary>
		/// Null or empty entries are skipped but still use up their row, since row i is always
		/// drawn at y + i * step. The font is pushed and popped, so the caller's font is restored
		/// afterwards.
		/// </summary>
		private void DrawStringArray( Graphics g, string[] strs, int x, int y, int step, int color, int anchor, int fontSize = 12 )
		{
			g.PushFont( fontSize );
			g.SetColor( color );
			for ( int i = 0; i < strs.Length; i++ )
			{
				string str = strs[ i ];
				if ( str != null && str.Length != 0 )
				{
					g.DrawString( str, x, y + i * step, anchor );
				}
			}
			g.PopFont();
		}

		/// <summary>
		/// colors is indexed with the same index as strs, so it must have at least as many entries.
		/// </summary>
		private void DrawStringArray( Graphics g, string[] strs, int x, int y, int step, int[] colors, int anchor, int fontSize = 12 )
		{
			g.PushFont( fontSize );
			for ( int i = 0; i < strs.Length; i++ )
			{
				string str = strs[ i ];
				if ( str != null && str.Length != 0 )
				{
					g.SetColor( colors[ i ] );
					g.DrawString( str, x, y + i * step, anchor );
				}
			}
			g.PopFont();
		}

		private void DrawValueStrArray( Graphics g, long[] values, string str, int x, int y, int step, int plusColor, int minusColor, int anchor )
		{
			for ( int i = 0; i < values.Length; i++ )
			{
				int color;
				// Zero counts as positive and gets plusColor.
				if ( values[ i ] >= 0L )
				{
					color = plusColor;
				}
				else
				{
					color = minusColor;
				}
				g.SetColor( color );
				g.DrawString( MyFormBase.LT( str, MyFormBase.Comma( values[ i ] ) ), x, y + i * step, anchor );
			}
		}

		/// <summary>
		/// formats is indexed alongside values and must be at least as long; every row shares one
		/// colour.
		/// </summary>
		private void DrawValueStrArray( Graphics g, int[] values, string[] formats, int x, int y, int step, int color, int anchor )
		{
			g.SetColor( color );
			for ( int i = 0; i < values.Length; i++ )
			{
				g.DrawString( MyFormBase.LT( formats[ i ], MyFormBase.Comma( values[ i ] ) ), x, y + i * step, anchor );
			}
		}

		private void DrawLines( Graphics g, int numLines, int x, int y, int width, int step, int color )
		{
			g.SetColor( color );
			for ( int i = 0; i < numLines; i++ )
			{
				int px = x;
				int py = y + i * step;
				g.DrawLine( px, py, px + width, py, 1f );
			}
		}

		private void DrawString( Graphics g, string str, int x, int y, int anchor = 0 )
		{
			g.DrawString( str, x, y, anchor );
		}

		private void DrawString( Graphics g, string str, int x, int y, int anchor, int color )
		{
			g.SetColor( color );
			g.DrawString( str, x, y, anchor );
		}

		private void DrawString( Graphics g, string str, int x, int y, int w, int h, int anchor )
		{
			Lib.DrawString2( g, str, x, y, w, h, anchor );
		}

		private void DrawString( Graphics g, string str, int x, int y, int w, int h, int anchor, int color )
		{
			g.SetColor( color );
			Lib.DrawString2( g, str, x, y, w, h, anchor );
		}

		private void DrawStringBold( Graphics g, string str, int x, int y, int outlineColor, int anchor = 0 )
		{
			g.DrawStringBold( str, x, y, outlineColor, anchor );
		}

		private void DrawStringBold( Graphics g, string str, int x, int y, int outlineColor, int anchor, int color )
		{
			g.SetColor( color );
			g.DrawStringBold( str, x, y, outlineColor, anchor );
		}

		/// <summary>
		/// Treats anchor bits as a position inside a w by h box and moves the origin to match. Bit
		/// 2 is tested before bit 4, so it wins when both are set. For example, x = 100, w = 40 and
		/// bit 2 gives x = 80; bit 4 alone gives 60.
		/// </summary>
		private void DrawStringBold( Graphics g, string str, int x, int y, int w, int h, int outlineColor, int anchor = 0 )
		{
			if ( BitUtil.Check( anchor, 2 ) )
			{
				x -= w / 2;
			}
			else
			{
				if ( BitUtil.Check( anchor, 4 ) )
				{
					x -= w;
				}
			}
			if ( BitUtil.Check( anchor, 32 ) )
			{
				y -= h / 2;
			}
			else
			{
				if ( BitUtil.Check( anchor, 64 ) )
				{
					y -= h;
				}
			}
			g.DrawStringBold( str, x, y, outlineColor, anchor );
		}

		/// <summary>
		/// Moves from the box's top-left toward the anchored point, the opposite of the overload
		/// above. With bit 4, x moves to the box's right edge minus the string's measured width.
		/// </summary>
		private void DrawStringBold( Graphics g, string str, int x, int y, int w, int h, int outlineColor, int anchor, int color )
		{
			if ( BitUtil.Check( anchor, 2 ) )
			{
				x += w / 2;
			}
			else
			{
				if ( BitUtil.Check( anchor, 4 ) )
				{
					x += w - g.GetFont().StringWidth( str );
				}
			}
			if ( BitUtil.Check( anchor, 32 ) )
			{
				y += h / 2;
			}
			else
			{
				if ( BitUtil.Check( anchor, 64 ) )
				{
					y += h - g.GetFont().GetHeight();
				}
			}
			g.SetColor( color );
			g.DrawStringBold( str, x, y, outlineColor, anchor );
		}

		private void FillBox( Graphics g, int x, int y, int w, int h, params int[] colors )
		{
			Lib.FillBox( g, x, y, w, h, colors );
		}

		private void DrawWindow( Graphics g, string title, int flag = 0 )
		{
			int ofy = 0;
			int alpha = 255;
			// Only window types 0, 1 and 2 fade in, with the offset easing from 15 to 0 and alpha
			// from 0 to 255 as loopCounter_ advances. Other types draw at once with no offset and
			// full alpha.
			if ( this.winType_ == 0 || this.winType_ == 1 || this.winType_ == 2 )
			{
				ofy = Graph.Easing( 15, 0, 5, this.loopCounter_, 80 );
				alpha = Graph.Easing( 0, 255, 5, this.loopCounter_, 80 );
			}
			this.apdat_.DrawWindow( g, this.winType_, title, ofy, alpha, flag );
		}

		private void DrawSeb( Graphics g, int x, int y, int res, int seb )
		{
			this.apdat_.GetResourceManager( res ).DrawSeb( g, x, y, seb );
		}

		private void DrawSeb( Graphics g, int x, int y, int res, int seb, int frame )
		{
			this.apdat_.GetResourceManager( res ).DrawSeb( g, x, y, seb, frame );
		}

		private void DrawSebAnchor( Graphics g, int x, int y, int res, int seb, int anchor )
		{
			this.apdat_.GetResourceManager( res ).DrawSebAnchor( g, x, y, seb, anchor );
		}

		private void DrawSebAnchor( Graphics g, int x, int y, int res, int seb, int frame, int anchor )
		{
			this.apdat_.GetResourceManager( res ).DrawSebAnchor( g, x, y, seb, frame, anchor );
		}

		private void DrawSaleBox( Graphics g, int x, int y )
		{
			// save_.ints[9] is used as an index into SEASON_STRS, so it must be a valid season
			// index.
			int season = this.apdat_.save_.ints[ 9 ];
			this.DrawSaleBox( g, MyFormBase.LT( "<0>的 50%OFF 出售中!", AppData.SEASON_STRS[ season ] ), x, y );
		}

		/// <summary>
		/// Even with a caller-supplied string, the icon frame still comes from save_.ints[9].
		/// </summary>
		private void DrawSaleBox( Graphics g, string str, int x, int y )
		{
			Lib.FillBox( g, x, y, 222, 24, new int[]
			{
				AppData.ColorWhite,
				MyFormBase.Color( 235, 134, 51, 255 )
			} );
			g.SetColor( AppData.ColorWhite );
			// The text starts 48 px in, past the icon, and is drawn at half the 24 px box height.
			g.DrawString( str, x + 48, y + 12, 32 );
			this.apdat_.resCom_.DrawSeb( g, x, y, 106, this.apdat_.save_.ints[ 9 ] );
		}

		/// <summary>
		/// Static so it can be called without a form, which is why it reads the AppData singleton.
		/// The text is drawn 12 px above y with a 10 px font, which is popped afterwards.
		/// </summary>
		public static void DrawFukidashi( Graphics g, string str, int x, int y, int color )
		{
			AppData.GetInstance().resCom_.DrawSeb( g, x, y, 113 );
			g.PushFont( 10 );
			g.SetColor( color );
			g.DrawString( str, x, y - 12, 34 );
			g.PopFont();
		}

		/// <summary>
		/// Returns sprite 112 when the player can't afford price in the given currency and 26
		/// otherwise. Currency 1 is checked with CheckMoney, 0 with CheckPoint and 2 with
		/// CheckCoin, after casting price to int. Any other currency always returns 26.
		/// </summary>
		private int GetPriceSeb( long price, int currency )
		{
			if ( currency == 1 )
			{
				return ( !this.apdat_.CheckMoney( price ) ) ? 112 : 26;
			}
			if ( currency == 0 )
			{
				return ( !this.apdat_.CheckPoint( price ) ) ? 112 : 26;
			}
			if ( currency == 2 )
			{
				return ( !this.apdat_.CheckCoin( (int)price ) ) ? 112 : 26;
			}
			return 26;
		}

		private void DrawCursorRect( Graphics g, int x, int y, int w, int h )
		{
			// In blocks of 10 frames, frames 0 to 9 grow the rectangle by 1 px on every side and
			// frames 10 to 19 don't, so the cursor pulses.
			if ( loopCounter_ / 10 % 2 == 0 )
			{
				x--;
				y--;
				w += 2;
				h += 2;
			}
			g.SetColor( 70, 255, 15 );
			g.DrawRect2( x, y, w, h );
			// A second rectangle 1 px inside the first gives a 2 px border.
			g.DrawRect2( x + 1, y + 1, w - 2, h - 2 );
		}

		private void DrawCurrencyIcon( Graphics g, int currency, int x, int y, int anchor = 0 )
		{
			this.apdat_.resCom_.DrawSebAnchor( g, x, y, AppData.CURRENCY_ICONS[ currency ], anchor );
		}

		private void DrawAssistFukidashi( Graphics g, string text, int x, int y, int w, int h, int anchor, int assistOfy = 0 )
		{
			// The bubble moves down 1 px on alternate 10-frame blocks, and the character is placed
			// at its bottom-right corner, moved down by assistOfy.
			this.apdat_.DrawFukidashi( g, text, AppData.ColorBlack, x, y + loopCounter_ / 10 % 2, w, h, w - 18, anchor, false, 0 );
			this.apdat_.DrawChara( g, x + w - 11, y + h + 19 + assistOfy, 39, this.loopCounter_, 28, 100 );
		}

		private void DrawNoInvestFukidashi( Graphics g, int x, int y )
		{
			this.DrawAssistFukidashi( g, "要投资就趁现在。\n先来看看条件。", x, y, 217, 41, 32, 0 );
		}

		private void DrawCarIcon( Graphics g, int x, int y, int carId )
		{
			data.CarModel carModel = this.apdat_.carModels_[ carId ];
			// Icons are 40x24 cells in image 96, so iconU_ 2 and iconV_ 1 read the cell at (80,
			// 24).
			g.DrawImage( this.apdat_.resCom_.img[ 96 ], x, y, carModel.iconU_ * 40, carModel.iconV_ * 24, 40, 24 );
		}

		private int DrawCostNumImage( Graphics g, int currency, int cost, int seb, int x, int y, int anchor = 17 )
		{
			// The cost is drawn as a comma-grouped string. The currency icon is right-anchored 2
			// px left of the returned width and 3 px higher. The width is returned so callers can
			// place more content.
			int w = this.apdat_.DrawNumImage( g, MyFormBase.Comma( cost ), seb, x, y, anchor, false, 100 );
			this.apdat_.resCom_.DrawSebAnchor( g, x - w - 2, y - 3, AppData.CURRENCY_ICONS[ currency ], 4 );
			return w;
		}

		private void DrawItemParamBox( Graphics g, int x, int y, data.ItemData item, string[] paramStrs )
		{
			Lib.FillBox( g, x, y, 213, 34, new int[]
			{
				MyFormBase.Color( 130, 190, 185, 255 ),
				MyFormBase.Color( 195, 247, 243, 255 )
			} );
			this.DrawItemIcon( g, item, x + 1, y + 1, false, false, false, false );
			g.PushFont( 10 );
			g.SetColor( AppData.ColorBlack );
			g.DrawString( item.name_, x + 36, y + 5 );
			// Parameter strings run left to right after the name, and each x moves by the previous
			// string's measured width plus a 10 px gap.
			int sx = x + 36 + Lib.StringWidth( g, item.name_ ) + 10;
			int sy = y + 5;
			for ( int i = 0; i < paramStrs.Length; i++ )
			{
				string str = paramStrs[ i ];
				g.DrawString( str, sx, sy );
				sx += Lib.StringWidth( g, str ) + 10;
			}
			g.SetColor( 130, 195, 186 );
			g.DrawString( item.explain_, x + 35 + 89, y + 18, 2 );
			g.PopFont();
		}

		/// <summary>
		/// Scans every open researcher slot and clears each newEmploy_ flag it finds set. It
		/// returns true if any was set. There is no early exit, so one call clears all pending
		/// flags, and a second call returns false until someone else is hired.
		/// </summary>
		private bool OpenResearcherRecruitBox()
		{
			ResearchManager rm = ResearchManager.GetInstance();
			int numSlots = rm.GetOpenSlotsNum();
			bool newEmploy = false;
			for ( int i = 0; i < numSlots; i++ )
			{
				Researcher researcher = rm.GetResearcher( i );
				if ( researcher != null )
				{
					if ( researcher.GetCharacter().newEmploy_ )
					{
						researcher.GetCharacter().newEmploy_ = false;
						newEmploy = true;
					}
				}
			}
			return newEmploy;
		}
	}
}
