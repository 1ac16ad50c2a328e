/*
 * Plays named sprite sheets on top of a default one. The default sheet animates continuously. Play
 * switches to another sheet for that sheet's Duration in seconds, or indefinitely when the sheet
 * loops, and Update counts that time down and raises PlayEnd when it runs out. Update and Draw
 * pick the active sheet from the same flags. A single AnimationState holds frame progress for
 * whichever sheet is active, so it is replaced whenever the active sheet changes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace IxsaTix
{
    [System.Diagnostics.DebuggerDisplay("AnimatedSprite( Default={DefaultSprite} Play={PlaySprite}")]
    public class AnimatedSprite
    {
        /// <summary>
        /// Raised from Update once a non-looping played sheet's time runs out, after the play flag
        /// is cleared and the animation state reset.
        /// </summary>
        public event EventHandler PlayEnd;
        private Dictionary<string, SpriteSheet> m_sheets = new Dictionary<string, SpriteSheet>();
        private string m_defaultSprite;
        private bool m_playSprite;
        private string m_playingSprite;
        private TimeSpan m_playingSpriteRemainingTime;
        private bool m_loop;
        private SpriteSheet.AnimationState m_animstate;

        public AnimatedSprite(string defaultSprite)
        {
            m_defaultSprite = defaultSprite;
            m_animstate = new SpriteSheet.AnimationState();
        }

        /// <summary>
        /// Names must be unique, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        public void AddSheet(string name, SpriteSheet sheet)
        {
            m_sheets.Add(name, sheet);
        }

        public string DefaultSprite
        {
            get { return m_defaultSprite; }
            set
            {
                // Resetting the state only on a real change keeps the current frame when the same
                // name is assigned again.
                if (m_defaultSprite != value)
                {
                    m_defaultSprite = value;
                    m_animstate = new SpriteSheet.AnimationState();
                }
            }
        }

        public bool IsBusy
        {
            get { return m_playSprite; }
        }

        public string PlaySprite
        {
            get { return m_playingSprite; }
        }

        /// <summary>
        /// The name must already have been added with AddSheet, since the dictionary indexer throws
        /// for unknown keys. Calling Play again restarts the clip from a fresh state and its full
        /// duration.
        /// </summary>
        public void Play(string name)
        {
            m_playingSprite = name;
            m_playingSpriteRemainingTime = TimeSpan.FromSeconds(m_sheets[name].Duration);
            m_loop = m_sheets[name].Loop;
            m_playSprite = true;
            m_animstate = new SpriteSheet.AnimationState();
        }

        public void Update(GameTime time, float timeScale)
        {
            if (m_playSprite)
            {
                // Elapsed time is scaled before it is subtracted: a 16 ms frame at timeScale 0.5
                // removes 8 ms.
                m_playingSpriteRemainingTime =
                    m_playingSpriteRemainingTime.Subtract(TimeSpan.FromMilliseconds(time.ElapsedGameTime.TotalMilliseconds * timeScale));

                // Looping clips ignore the remaining time, so they keep playing until another Play
                // call replaces them.
                if (m_loop || m_playingSpriteRemainingTime.TotalMilliseconds > 0)
                {
                    if (m_sheets.ContainsKey(m_playingSprite))
                    {
                        m_sheets[m_playingSprite].Update(m_animstate, time, timeScale);
                    }
                    return;
                }
                else
                {
                    m_playSprite = false;
                    m_animstate = new SpriteSheet.AnimationState();
                    if (PlayEnd != null)
                    {
                        PlayEnd(this, EventArgs.Empty);
                    }
                }
            }

            if (m_sheets.ContainsKey(m_defaultSprite))
            {
                m_sheets[m_defaultSprite].Update(m_animstate, time, timeScale);
            }
        }

        public int CellIndex
        {
            get { return m_animstate.m_cellIndex; }
            set { m_animstate.m_cellIndex = value; }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 pos, float angle, float radius, Color color, bool additive, float scale, Matrix transformation, bool Swap)
        {
            if (m_playSprite)
            {
                if (m_loop || m_playingSpriteRemainingTime.TotalMilliseconds > 0)
                {
                    if (m_sheets.ContainsKey(m_playingSprite))
                    {
                        m_sheets[m_playingSprite].Draw(spriteBatch, pos, angle, radius, m_animstate, color, additive, scale, transformation, Swap);
                    }
                }
            }
            else if (m_sheets.ContainsKey(m_defaultSprite))
            {
                m_sheets[m_defaultSprite].Draw(spriteBatch, pos, angle, radius, m_animstate, color, additive, scale, transformation, Swap);
            }
        }
    }
}
