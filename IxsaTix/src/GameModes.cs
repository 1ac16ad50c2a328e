/*
 * GameModeManager keeps one static stack of modes; only the top mode gets Update, and UpdateInput
 * only while the game window is active. Draw walks down from the top to the nearest exclusive mode
 * and then draws upward, so overlays render over the screen beneath them. Push and pop keep
 * EnterState and ExitState paired, so one mode at a time is entered. UIHelper wraps the shared
 * sprite batch with box, outline, text and icon helpers built from the stretched WhitePixel
 * texture. Most helpers expect the caller to have called Begin; DrawTextFR and DrawText4030 begin
 * and end the batch themselves.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaTix {
	public class GameModeManager {
		static List<GameMode> Menus = new List<GameMode>();

		/// <summary>
		/// the old top exits before the new mode is added and entered; pushing a mode already on
		/// the stack adds it a second time.
		/// </summary>
		public static void PushMenu( GameMode mode ) {
			GameMode cur = TopMenu();
			if( cur != null ) {
				cur.ExitState();
			}
			Menus.Add( mode );
			mode.EnterState();
		}

		/// <summary>
		/// an empty stack is left as is; after removal the newly exposed mode is entered again.
		/// </summary>
		public static void PopMenu() {
			if( Menus.Count > 0 ) {
				TopMenu().ExitState();
				Menus.RemoveAt( Menus.Count - 1 );

				GameMode cur = TopMenu();
				if( cur != null ) {
					cur.EnterState();
				}
			}
		}

		public static GameMode TopMenu() {
			if( Menus.Count > 0 ) {
				return Menus[Menus.Count - 1];
			}
			else {
				return null;
			}
		}

		/// <summary>
		/// pops until mode is on top; if mode is not on the stack everything is popped and mode is
		/// pushed onto the empty stack. For [A,B,C] and A, C then B are popped and A is entered
		/// once, after B pops.
		/// </summary>
		public static void PopToMenu( GameMode mode ) {
			while( Menus.Count > 0 && TopMenu() != mode ) {
				PopMenu();
			}
			if( Menus.Count == 0 ) {
				PushMenu( mode );
			}
		}

		/// <summary>
		/// modes below the top get no update at all.
		/// </summary>
		public static void Update( GameTime gameTime ) {
			GameMode top = TopMenu();
			if( top != null ) {
				if( SharedGlobals.Game.IsActive ) {
					top.UpdateInput( gameTime );
				}
				top.Update( gameTime );
			}
		}

		public static void Draw( GameTime gameTime ) {
			// draw screens starting with the endmost exclusive screen
			int start = Menus.Count - 1;
			for( int index = ( Menus.Count - 1 ) ; index >= 0 ; index-- ) {
				start = index;
				if( Menus[index].IsExclusive() ) {
					break;
				}
			}
			if( start >= 0 ) {
				for( int index = start ; index < Menus.Count ; index++ ) {
					Menus[index].Draw( gameTime );
				}
			}
		}

	}

	public class UIHelper {
		public static void Begin() {
			Batch.Begin();
		}
		public static void End() {
			Batch.End();
		}
		public static SpriteBatch Batch {
			get {
				return SharedGlobals.CommonBatch;
			}
		}

		/// <summary>
		/// four one-pixel lines; left and right span the full height, top and bottom start one
		/// pixel in with width w-1.
		/// </summary>
		public static void DrawRectangle( float x, float y, float w, float h, Color color ) {
			DrawBox( x, y, 1, h, color );
			DrawBox( x + w - 1, y, 1, h, color );
			DrawBox( x + 1, y, w - 1, 1, color );
			DrawBox( x + 1, y + h - 1, w - 1, 1, color );
		}

		public static void DrawFilledBox( float x, float y, float w, float h, Color innerColor, Color outerColor ) {
			DrawRectangle( x, y, w, h, outerColor );
			// fill is inset one pixel on each side so it does not cover the outline.
			DrawBox( x + 1, y + 1, w - 2, h - 2, innerColor );
		}

		public static void DrawBox( float x, float y, float w, float h, Color color ) {
			Vector2 size = new Vector2( w, h );
			Vector2 pos = new Vector2( x, y );
			// coordinates and size are truncated to whole pixels.
			Batch.Draw( SharedGlobals.WhitePixel, new Rectangle( (int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y ), color );
		}

		public static void DrawTextBox( string text, float x, float y, float w, float h ) {
			DrawTextBox( text, x, y, w, h, Color.Gray, Color.White, true );
		}

		public static void DrawTextBox( string text, float x, float y, float w, float h, Color color ) {
			DrawTextBox( text, x, y, w, h, color, Color.White, true );
		}

		/// <summary>
		/// x and y are fractions of the screen; this opens its own batch, so it must not be called
		/// between Begin and End.
		/// </summary>
		public static void DrawTextFR( float x, float y, Color color, string text ) {
			Batch.Begin();
			Batch.DrawString( SharedGlobals.MenuFont, text, new Vector2( x * SharedGlobals.ScreenWidth, y * SharedGlobals.ScreenHeight ), color );
			Batch.End();
		}

		public static void DrawText4030( float x, float y, Color color, string text ) {
			Batch.Begin();
			// positions on a 40 by 30 grid; on 1280x720, x=10 and y=15 lands at (320, 360).
			Batch.DrawString( SharedGlobals.MenuFont, text, new Vector2( x * SharedGlobals.ScreenWidth / 40.0f, y * SharedGlobals.ScreenHeight / 30.0f ), color ); 
			Batch.End();
		}

		public static void DrawStringBoxed( SpriteFont font, string text, float x, float y, float w, float h, Color color ) {
			Vector2 dims = font.MeasureString( text );
			// centres the text in the box; text larger than the box gets a negative offset and
			// spills past both edges.
			Vector2 pos = new Vector2( x + 0.5f * ( w - dims.X ), y + 0.5f * ( h - dims.Y ) );
			Batch.DrawString( font, text, pos, color );
		}

		public static void DrawOutlinedStringCentered( SpriteFont font, string text, float x, float y, Color color, Color shadowColor ) {
			Vector2 dims = font.MeasureString( text );
			DrawOutlinedStringBoxed( font, text, x - dims.X * 0.5f, y - dims.Y * 0.5f, dims.X, dims.Y, color, shadowColor );
		}

		public static void DrawOutlinedStringBoxed( SpriteFont font, string text, float x, float y, float w, float h, Color color, Color shadowColor ) {
			Vector2 dims = font.MeasureString( text );
			// the +2 terms shift the text one pixel right and down against the 2-pixel outline,
			// which is four copies of the text offset by 2 pixels each way, drawn before the main
			// text.
			Vector2 pos = new Vector2( x + 0.5f * ( w - dims.X + 2.0f ), y + 0.5f * ( h - dims.Y + 2.0f ) );
			Batch.DrawString( font, text, pos + new Vector2( 2, 0 ), shadowColor );
			Batch.DrawString( font, text, pos + new Vector2( 0, 2 ), shadowColor );
			Batch.DrawString( font, text, pos + new Vector2( -2, 0 ), shadowColor );
			Batch.DrawString( font, text, pos + new Vector2( 0, -2 ), shadowColor );
			Batch.DrawString( font, text, pos, color );
		}

		public static void DrawOutlinedString( SpriteFont font, string text, float x, float y, float w, float h, Color color, Color shadowColor ) {
			Vector2 dims = font.MeasureString( text );
			Vector2 pos = new Vector2( x, y );
			Batch.DrawString( font, text, pos + new Vector2( 2, 0 ), shadowColor );
			Batch.DrawString( font, text, pos + new Vector2( 0, 2 ), shadowColor );
			Batch.DrawString( font, text, pos + new Vector2( -2, 0 ), shadowColor );
			Batch.DrawString( font, text, pos + new Vector2( 0, -2 ), shadowColor );
			Batch.DrawString( font, text, pos, color );
		}

		public static void DrawShadowedStringCentered( SpriteFont font, string text, float x, float y, Color color, Color shadowColor ) {
			Vector2 dims = font.MeasureString( text );
			DrawShadowedStringBoxed( font, text, x - dims.X * 0.5f, y - dims.Y * 0.5f, dims.X, dims.Y, color, shadowColor );
		}

		public static void DrawShadowedStringBoxed( SpriteFont font, string text, float x, float y, float w, float h, Color color, Color shadowColor ) {
			Vector2 dims = font.MeasureString( text );
			// the shadow sits at the centred position and the main text is drawn 2 pixels up and
			// left of it.
			Vector2 pos = new Vector2( x + 0.5f * ( w - dims.X + 2.0f ), y + 0.5f * ( h - dims.Y + 2.0f ) );
			Batch.DrawString( font, text, pos, shadowColor );
			pos.X -= 2.0f;
			pos.Y -= 2.0f;
			Batch.DrawString( font, text, pos, color );
		}

		#region Convenience methods

		public static void DrawTextBox( string text, Color boxColor, Color textColor ) {
			Vector2 padding = new Vector2( 20, 20 );
			Vector2 textSize = SharedGlobals.MenuFont.MeasureString( text );
			Vector2 screenSize = new Vector2( SharedGlobals.ScreenWidth * 0.5f, SharedGlobals.ScreenHeight * 0.5f );
			// the box is centred on the screen: its corner is the centre minus half the text size
			// minus padding, and its size is the text plus padding on both sides.
			Vector2 boxElements = screenSize - textSize * 0.5f - padding;
			Vector2 boxSize = textSize + 2f * padding;
			Batch.Draw( SharedGlobals.WhitePixel, new Rectangle( (int)boxElements.X, (int)boxElements.Y, (int)boxSize.X, (int)boxSize.Y ), boxColor );
			Vector2 textElements = boxElements + padding;
			Batch.DrawString( SharedGlobals.MenuFont, text, textElements, textColor );
		}

		public static void DrawTextBox( string text, float x, float y, float w, float h, Color color, Color textColor, bool center ) {
			Vector2 boxSize = new Vector2( w, h );
			Vector2 boxPos = new Vector2( x, y );
			Batch.Draw( SharedGlobals.WhitePixel, new Rectangle( (int)boxPos.X, (int)boxPos.Y, (int)boxSize.X, (int)boxSize.Y ), color );
			Vector2 textSize = SharedGlobals.MenuFont.MeasureString( text );
			Vector2 textPos;
			if( center ) {
				textPos = boxPos + ( boxSize - textSize ) * 0.5f;
			}
			else {
				textPos = boxPos;
			}
			Batch.DrawString( SharedGlobals.MenuFont, text, textPos, textColor );
		}

		public static void DrawIcon( Texture2D icon, float x, float y, float w, float h, float pad, HAlign hset, VAlign vset, Color color ) {
			Vector2 pos = Vector2.Zero;
			// pad only applies to left, right, top and bottom alignment; centred placement ignores
			// it.
			if( hset == HAlign.Left ) pos.X = x + pad;
			else if( hset == HAlign.Right ) pos.X = x + w - ( pad + icon.Width );
			else pos.X = x + ( w - icon.Width ) * 0.5f;
			if( vset == VAlign.Top ) pos.Y = y + pad;
			else if( vset == VAlign.Bottom ) pos.Y = y + h - ( pad + icon.Height );
			else pos.Y = y + ( h - icon.Height ) * 0.5f;
			Batch.Draw( icon, pos, color );
		}

		public static void DrawIcon( Texture2D icon, float x, float y, float w, float h ) {
			DrawIcon( icon, x, y, w, h, 0, HAlign.Center, VAlign.Center, Color.White );
		}

		#endregion
	}
}
