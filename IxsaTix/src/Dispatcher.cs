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

			// Walks a copy, so an entry that an action adds by calling Invoke waits for the next
			// update instead of running again in this one.
			foreach( ActionEntry action in m_events.ToArray() ) {
				action.TimeLeft -= elapsedMilliseconds;

				if( action.TimeLeft <= 0.0f ) {
					action.Action.Invoke( this.Game );

					m_events.Remove( action );
				}
			}
		}
	}
}
