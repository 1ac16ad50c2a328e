/*
 * Defines the screens that GameModeManager stacks. The base GameMode has empty virtual hooks and
 * reports itself exclusive. MenuScreen owns a MenuItemContainer and updates it each frame. It
 * draws a background hook, two bands, the menu and then the title on top. PopUpMenuScreen draws a
 * bordered box, re-places the menu inside it on every draw, and reports itself non-exclusive so
 * the screens under it stay visible.
 */
using Microsoft.Xna.Framework;

namespace IxsaTix {
	public class GameMode {
		public delegate void GameModeEvent( GameMode sender );

		/// <summary>
		/// returning true stops GameModeManager.Draw from drawing any mode lower in the stack than
		/// this one.
		/// </summary>
		public virtual bool IsExclusive() {
			return true;
		}

		public virtual void Update( GameTime gameTime ) {
		}

		public virtual void UpdateInput( GameTime gameTime ) {
		}

		public virtual void Draw( GameTime gameTime ) {
		}

		/// <summary>
		/// the manager calls this when the mode becomes top of the stack, on push or when the mode
		/// above it pops; ExitState when it stops being top.
		/// </summary>
		public virtual void EnterState() {
		}

		public virtual void ExitState() {
		}
	}

	public class MenuScreen : GameMode {
		protected MenuItemContainer MyMenu;
		protected PrettyString MyHelpText;
		protected string MyMenuTitle;

		public string Title {
			get {
				return MyMenuTitle;
			}
			set {
				MyMenuTitle = value;
			}
		}

		public MenuScreen( string MenuTitle )
		{
			MyHelpText = new PrettyString( "[B] Back" );

			MyMenuTitle = MenuTitle;
			MyMenu = new MenuItemContainer();
			// cancelling pops whatever is on top of the manager's stack, which is this screen
			// while it is the active one.
			MyMenu.OnMenuCancelled  = (MenuItemContainer c)=>{ GameModeManager.PopMenu(); };
		}

		public MenuItemContainer Menu {
			get {
				return MyMenu;
			}
		}

		public override void Update( GameTime gameTime ) {
			MyMenu.Update( gameTime );
		}

		public override void UpdateInput( GameTime gameTime ) {
		}

		protected virtual void DrawBackground( float nx, float ny, float nw, float nh, float time ) { }

		public override void Draw( GameTime gameTime ) {
			// bands sit at 1/8 and 7/8 of screen height, centred on those lines; with a 720 height
			// ny is 90 and nh 540, so the 16-pixel bands start at 82 and 622.
			float nx = 0.0f;
			float nw = SharedGlobals.ScreenWidth;
			float ny = SharedGlobals.ScreenHeight * 0.125f;
			float nh = SharedGlobals.ScreenHeight * 0.75f;
			float bandHeight = 16.0f;
			Color bandColor = ColorEx.MenuBandColor;

			// draw background
			DrawBackground( nx, ny, nw, nh, (float)gameTime.ElapsedGameTime.TotalSeconds );

			// bands and text
			UIHelper.Begin();
			UIHelper.DrawBox( nx, ny - bandHeight * 0.5f, nw, bandHeight, bandColor );
			UIHelper.DrawBox( nx, ny + nh - bandHeight * 0.5f, nw, bandHeight, bandColor );
			UIHelper.End();

			// menu items
			MyMenu.Draw( gameTime );

			// text
			nx = SharedGlobals.ScreenWidth * 0.1f;
			nw = SharedGlobals.ScreenWidth;
			ny = SharedGlobals.ScreenHeight * 0.125f;
			nh = SharedGlobals.ScreenHeight * 0.75f;
			UIHelper.Begin();
			UIHelper.Batch.DrawString( SharedGlobals.LargeMenuFont, MyMenuTitle, new Vector2( nx, ny ), Color.White );
			UIHelper.End();
		}
	}

	public class PopUpMenuScreen : MenuScreen {
		protected float MyX;
		protected float MyY;
		protected float MyW;
		protected float MyH;
		protected float MyPadding;

		public PopUpMenuScreen( string title ) : base( title ) {
			MyX = SharedGlobals.ScreenWidth * 0.2f;
			MyY = SharedGlobals.ScreenHeight * 0.2f;
			MyW = SharedGlobals.ScreenWidth * 0.6f;
			MyH = SharedGlobals.ScreenHeight * 0.6f;
			MyPadding = 15;

			// padding is taken off both sides; with a 1280 width MyW is 768 and the menu gets 738.
			MyMenu.DisplayWidth	= MyW - 2.0f*MyPadding;
		}

		public override void Draw( GameTime gameTime ) {
			UIHelper.Begin();
			UIHelper.DrawFilledBox( MyX, MyY, MyW, MyH, ColorEx.TransparentBlack80, Color.White );
			float ty = MyY + MyPadding;
			Vector2 size = SharedGlobals.LargeMenuFont.MeasureString( MyMenuTitle );
			UIHelper.DrawStringBoxed( SharedGlobals.LargeMenuFont, MyMenuTitle, MyX, ty, MyW, size.Y, Color.White );
			UIHelper.End();
			// moves below the title and one padding, so the menu starts under the heading.
			ty += size.Y + MyPadding;

			// the menu position is set on every draw, just before the menu is drawn.
			MyMenu.DisplayX = MyX + MyPadding;
			MyMenu.DisplayY = ty;
			MyMenu.Draw( gameTime );
		}

		public override bool IsExclusive() {
			return false;
		}
	}
}
