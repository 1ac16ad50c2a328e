using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace IxsaTix {
	/// <summary>
	/// Game component that runs queued actions once their delay, counted in milliseconds of game
	/// time, has run out.
	/// </summary>
	public class Dispatcher : GameComponent {
		class ActionEntry {
			public Action<Game> Action;
			public float OriginalDelay;
			public float TimeLeft;
		}
		
		List<ActionEntry> m_events = new List<ActionEntry>();

		public Dispatcher( Game game )
			: base( game ) {
				game.Components.Add( this );
		}

		public void Invoke( Action<Game> action ) {
			Invoke( action, 0.0f );
		}

		public void Invoke( Action<Game> action, float delaySeconds ) {
			ActionEntry entry = new ActionEntry();
			entry.Action = action;
			entry.OriginalDelay = delaySeconds * 1000.0f;
			entry.TimeLeft = delaySeconds * 1000.0f;

			// Keeps the list sorted by time left; FindIndex returns -1 when no entry waits longer,
			// and such an entry goes to the end.
			int insertPoint = m_events.FindIndex( (ActionEntry a) => { return a.TimeLeft > delaySeconds * 1000.0f; } );

			m_events.Insert( insertPoint < 0 ? m_events.Count : insertPoint, entry );
		}

		public override void Update( GameTime gameTime ) {
			float elapsedMilliseconds = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

			for( int i = 0; i < m_events.Count; i++ ) {
				ActionEntry action = m_events[i];
				action.TimeLeft -= elapsedMilliseconds;

				if( action.TimeLeft <= 0.0f ) {
					// The action runs before its entry is removed; an action that calls Invoke
					// inserts into this list while the loop is walking it.
					action.Action.Invoke( this.Game );

					m_events.RemoveAt( i );
					// Steps back so the entry shifted into slot i is not skipped.
					i--;
				}
			}
		}
	}
}
