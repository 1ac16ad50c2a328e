using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaTix {
	// a UIElement is the base class for any on-screen "thing" we want to draw
	// common things we might want to draw: text, glyphs, spacers (nothing)
	// UIElements can hierarchically contain other UIElements, usually horizontally or vertically stacked

	public abstract class UIElement {
		public abstract void Draw( SpriteBatch batch, Vector2 position );
		public abstract Vector2 GetSize();
		public virtual void Update( GameTime time ) { }
	}

	// used to display other UIElements horizontally, aligned to the top, center, or bottom
	// ex: have a headshot, a spacer, and then a vertical container full of text to show a dialogue bubble
	public class UIHorizontalContainer : UIElement {
		public enum Alignment {
			Top, Center, Bottom
		};
		Alignment AlignmentMode;
		public List<UIElement> Elements = new List<UIElement>();

		public UIHorizontalContainer( Alignment Mode ) {
			AlignmentMode = Mode;
		}

		public override void Update( GameTime time ) { 
			foreach( var elem in Elements ) {
				elem.Update( time );
			}
		}

		public override void Draw( SpriteBatch batch, Vector2 position ) {
			// Elements are aligned within the tallest child; size is measured again each draw.
			Vector2 maxSize = GetSize();
			float initialy = position.Y;
			foreach( var elem in Elements ) {
				Vector2 elemSize = elem.GetSize();

				switch( AlignmentMode ) {
					case Alignment.Bottom:
						position.Y = initialy + maxSize.Y - elemSize.Y;
						break;
					case Alignment.Center:
						// Example: row height 40 and child height 10 place the child at y + 15.
						position.Y = initialy + (maxSize.Y - elemSize.Y) * 0.5f;
						break;
					case Alignment.Top:
						position.Y = initialy;
						break;
				};

				elem.Draw( batch, position );
				// Children are placed edge to edge with no gap; use a UISpacer for spacing.
				position.X += elemSize.X;
			}
		}

		public override Vector2 GetSize() {
			// Width is the sum of child widths and height the largest child height; an empty
			// container is 0 by 0.
			Vector2 size = Vector2.Zero;
			foreach( var elem in Elements ) {
				Vector2 elemSize = elem.GetSize();
				size.X += elemSize.X;
				size.Y = Math.Max( size.Y, elemSize.Y );
			}
			return size;
		}
	}

	// used to draw UIElements vertically, aligned to the left, right, or center
	// see UIHorizontalContainer
	public class UIVerticalContainer : UIElement {
		public enum Alignment {
			Left, Center, Right
		};
		Alignment AlignmentMode;
		public List<UIElement> Elements = new List<UIElement>();

		public UIVerticalContainer(Alignment Mode) {
			AlignmentMode = Mode;
		}

		public override void Update( GameTime time ) {
			foreach( var elem in Elements ) {
				elem.Update( time );
			}
		}

		public override void Draw( SpriteBatch batch, Vector2 position ) {
			// Elements are aligned within the widest child.
			Vector2 maxSize = GetSize();
			float initialx = position.X;
			foreach( var elem in Elements ) {
				Vector2 elemSize = elem.GetSize();

				switch( AlignmentMode ) {
				case Alignment.Right:
					position.X = initialx + maxSize.X - elemSize.X;
					break;
				case Alignment.Center:
					// Example: column width 100 and child width 60 place the child at x + 20.
					position.X = initialx + (maxSize.X - elemSize.X) * 0.5f;
					break;
				case Alignment.Left:
					position.X = initialx;
					break;
				};

				elem.Draw( batch, position );
				position.Y += elemSize.Y;
			}
		}

		public override Vector2 GetSize() {
			// Height is the sum of child heights and width the largest child width; an empty
			// container is 0 by 0.
			Vector2 size = Vector2.Zero;
			foreach( var elem in Elements ) {
				Vector2 elemSize = elem.GetSize();
				size.X = Math.Max( size.X, elemSize.X );
				size.Y += elemSize.Y;
			}
			return size;
		}
	}

	// used to take up empty space of a fixed size, draws nothing. Common uses:
	//  - a vertical container with a single spacer provides padding on top or bottom
	//  - a horizontal container with a single spacer provides padding to either side
	public class UISpacer : UIElement {
		Vector2 MySize;

		public UISpacer(float Width, float Height) {
			MySize.X = Width;
			MySize.Y = Height;
		}

		public UISpacer( Vector2 Size ) {
			MySize = Size;
		}

		public override void Draw( SpriteBatch batch, Vector2 position ) {
		}

		public override Vector2 GetSize() {
			return MySize;
		}
	}

	// a UIGlyph displays an image, usually more important images (headshots, icons). the image can be stretched or squashed by its scale.
	public class UIGlyph : UIElement {
		Vector2 Scale; // the percentage to scale the image in each direction
		Texture2D GlyphTex; // the image associated with this element
		/// <summary>
		/// Always true here, so the image is drawn stretched to its scaled size.
		/// </summary>
		bool ReallyRescale = true;

		public UIGlyph( float Xscale, float Yscale, Texture2D Glyph ) {
			Scale.X = Xscale;
			Scale.Y = Yscale;
			GlyphTex = Glyph;
		}

		public override void Draw( SpriteBatch batch, Vector2 position ) {
			if( ReallyRescale ) {
				batch.Draw( GlyphTex, new Rectangle( (int)position.X, (int)position.Y, (int)(GlyphTex.Width * Scale.X), (int)(GlyphTex.Height * Scale.Y) ), Color.White );
			}
			else {
				// Keeps the unscaled image centred on where the scaled one would be: width 64 at
				// scale 0.5 moves left by 16.
				position.X -= GlyphTex.Width * (1.0f - Scale.X) * 0.5f;
				position.Y -= GlyphTex.Height * (1.0f - Scale.Y) * 0.5f;
				batch.Draw( GlyphTex, new Rectangle( (int)position.X, (int)position.Y, GlyphTex.Width, GlyphTex.Height ), Color.White );
			}
		}

		public override Vector2 GetSize() {
			// Scale 0.5 on a 64 by 32 texture gives 32 by 16.
			Vector2 requestedSize = Scale;
			requestedSize.X *= GlyphTex.Width;
			requestedSize.Y *= GlyphTex.Height;
			return requestedSize;
		}
	}

	// a UILabel is top left aligned text. it is always the size of its msg. UILabels have colors and optional drop shadows
	public class UILabel : UIElement {
		const float ShadowSpacing = 2.0f;

		protected Color MyFontColor;
		protected Color MyShadowColor;
		protected bool MyDrawShadow;
		protected SpriteFont MyFont;

		protected string MyText;
		public string Text {
			get {
				return MyText;
			}
			set {
				MyText = value;
			}
		}

		public UILabel( SpriteFont Font, string InitialText, Color FontColor, bool ShadowingEnabled, Color ShadowColor ) {
			MyFont = Font;
			Text = InitialText;
			MyFontColor = FontColor;
			MyShadowColor = ShadowColor;
			MyDrawShadow = ShadowingEnabled;
		}

		public override void Draw( SpriteBatch batch, Vector2 position ) {
			if( MyDrawShadow ) {
				Vector2 shadowPosition = position;
				shadowPosition.X += ShadowSpacing;
				shadowPosition.Y += ShadowSpacing;
				batch.DrawString( MyFont, Text, shadowPosition, MyShadowColor );
			}
			batch.DrawString( MyFont, Text, position, MyFontColor );
		}

		public override Vector2 GetSize() {
			Vector2 size = MyFont.MeasureString( Text );
			// The shadow offset is always counted in the size, even with shadows off, so labels
			// are laid out alike.
			size.X += ShadowSpacing;
			size.Y += ShadowSpacing;
			return size;
		}
	}

	// this label animates a smooth, sinusodial transition between the two colors at a given rate(ex: [color0..color1..color0..color1...]) 
	public class UIPulsatingLabel : UILabel {
		Vector4 MyTarget0;
		Vector4 MyTarget1;
		float MyRate;

		float MyTimer;

		public UIPulsatingLabel( SpriteFont Font, string InitialText, Color Target0, Color Target1, float Rate )
			: base( Font, InitialText, Target0, true, Color.Black ) {
				MyTarget0 = Target0.ToVector4();
				MyTarget1 = Target1.ToVector4();
				MyRate = Rate;
		}

		public override void Update( GameTime time ) {
			// Wraps the phase at 2π so the float keeps its precision over long run times.
			MyTimer = (float)((MyTimer + MyRate * time.ElapsedGameTime.TotalSeconds) % (2.0*Math.PI));
			// cos maps to 0..1; phase 0 gives Target1, phase π gives Target0.
			Vector4 result = Vector4.Lerp( MyTarget0, MyTarget1, (float)(Math.Cos( MyTimer ) * 0.5 + 0.5) );
			MyFontColor = new Color( result );
		}
	}
}
