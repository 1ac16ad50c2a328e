/*
 * Plays a frame animation across one or more texture pages, each cut into a grid of equal cells
 * with its own frame rate. The sheet holds only the pages. Each caller keeps its own
 * AnimationState, so one sheet can drive several independent animations. Update advances a state
 * by scaled elapsed time, stepping through cells and then pages. Draw renders the state's current
 * cell.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaTix
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance" )]
	public class SpriteSheet
	{
		#region -- Sprite Page --

		protected class SpritePage
		{
			#region Properties

			public Rectangle CellSize
			{
				// integer division drops leftover pixels; a 100-pixel-wide image with 3 columns
				// gives 33-pixel cells.
				get { return new Rectangle( 0, 0, m_image.Width / m_horizontalCellCount, m_image.Height / m_verticalCellCount ); }
			}

			public int TotalCellCount
			{
				get{ return m_horizontalCellCount * m_verticalCellCount; }
			}

			/// <summary>
			/// cells are numbered row by row; index 5 with 4 columns is column 1, row 1.
			/// </summary>
			public Rectangle GetRect( int index )
			{
				Rectangle rect = CellSize;
				int x = ( index % m_horizontalCellCount );
				int y = ( index / m_horizontalCellCount );

				rect.X += x * rect.Width;
				rect.Y += y * rect.Height;

				return rect;
			}
			#endregion

			public Texture2D m_image;
			public int m_horizontalCellCount;
			public int m_verticalCellCount;
			public float m_fps;
		}

		#endregion

		#region -- State --

		public class AnimationState
		{
			public int m_pageIndex;
			public int m_cellIndex;
			public float m_timeAccumulator;
		};

		#endregion

		protected float m_totalAnimationLength;
		protected bool m_loop;

		protected List<SpritePage> m_pages = new List<SpritePage>();

		public float Duration {
			get {
				float time = 0.0f;
				foreach( SpritePage page in m_pages ) {
					// seconds per page are cells over fps; 16 cells at 8 fps adds 2 seconds.
					time += page.TotalCellCount / page.m_fps;
				}
				return time;
			}
		}

		public bool Loop {
			get { return m_loop; }
			set { m_loop = value; }
		}

		public SpriteSheet()
		{
		}

		public void AddPage( Texture2D page, int width, int height, float fps )
		{
			SpritePage newPage = new SpritePage();

			newPage.m_fps = fps;
			newPage.m_image = page;
			newPage.m_horizontalCellCount = width;
			newPage.m_verticalCellCount = height;

			m_pages.Add( newPage );
		}

		public void Update( AnimationState state, GameTime time, float timeScale )
		{
			state.m_timeAccumulator += (float)time.ElapsedGameTime.TotalSeconds * timeScale;
			// consumes whole frame periods, so a long frame can advance several cells in one call;
			// the fps is reread from the current page on each step, so it changes when the page
			// changes. After the last cell of the last page, the index returns to page 0.
			while( state.m_timeAccumulator > 1.0f / m_pages[state.m_pageIndex].m_fps ) {
				state.m_timeAccumulator -= 1.0f / m_pages[state.m_pageIndex].m_fps;
				state.m_cellIndex++;

				if( state.m_cellIndex >= m_pages[state.m_pageIndex].TotalCellCount ) {
					state.m_pageIndex = ( state.m_pageIndex + 1 ) % m_pages.Count;
					state.m_cellIndex = 0;
				}
			}
		}

		public void Draw( SpriteBatch spriteBatch, Vector2 pos, float angle, float radius, AnimationState state, Color color, bool additive, float scale, Matrix transformation, bool Swap )
		{
			Rectangle boundingRect = m_pages[state.m_pageIndex].GetRect( state.m_cellIndex );
			Rectangle cellSize = m_pages[state.m_pageIndex].CellSize;
			// the origin is the cell centre, so pos marks the centre and angle rotates around it;
			// radius is passed as the draw scale.
			Vector2 origin = new Vector2( cellSize.Width / 2.0f, cellSize.Height / 2.0f );
			spriteBatch.Draw( m_pages[state.m_pageIndex].m_image, pos, boundingRect, color, angle, origin, radius, (Swap)? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.0f );
		}
	}
}
