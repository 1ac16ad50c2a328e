/*
 * Animates a ring-shaped blast. Start zeroes both radii and sets Expanding; each Update drifts
 * Position and grows OuterRadius to .5, then InnerRadius follows to .5 and the state turns
 * Dormant. Draw skips dormant explosions. Otherwise it passes both radii, Color for the outside
 * and transparent for the inside to Globals.EffectExplosion, and stretches Globals.WhitePixel over
 * a square around Position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PixelatedHoverboardShooter
{
    public enum ExplosionState
    {
        Expanding,
        Collapsing,
        Dormant
    }
    
    public class Explosion
    {
        /// <summary>
        /// Update caps both radii at .5, and the drawn size comes only from DesiredRadius through
        /// the square.
        /// </summary>
        public float OuterRadius;
        public float InnerRadius;
        public Vector2 Position;
        public Vector2 Velocity;

        public float OuterSpeed = 0.5f;
        public float InnerSpeed = 0.25f;

        public ExplosionState State = ExplosionState.Dormant;

        public float DesiredRadius = 64;

        public Color Color = Color.Red;

        public void Start()
        {
            OuterRadius = 0;
            InnerRadius = 0;
            State = ExplosionState.Expanding;
        }

        public void Draw()
        {
            if(State == ExplosionState.Dormant)
            {
                return;
            }

            // This call makes its own Begin and End pair, so Draw must run while
            // Globals.SpriteBatch has no batch open, or Begin throws.
            Globals.SpriteBatch.Begin(SpriteSortMode.Immediate, 
                BlendState.AlphaBlend, null, DepthStencilState.Default, null, Globals.EffectExplosion);

            Globals.EffectExplosion.Parameters["OuterRadius"].SetValue(OuterRadius);
            Globals.EffectExplosion.Parameters["InnerRadius"].SetValue(InnerRadius);

            Globals.EffectExplosion.Parameters["OuterColor"].SetValue(Color.ToVector4());
            Globals.EffectExplosion.Parameters["InnerColor"].SetValue(Color.Transparent.ToVector4());

            Rectangle rect = new Rectangle();
            rect.X = (int)(Position.X + Globals.CameraOffset - DesiredRadius);
            // World Y points up and screen Y points down. With Height 480, Position.Y 100 and
            // DesiredRadius 64, the top is 316, so the square spans 316 to 444 and is centred on
            // 380 = 480 - 100.
            rect.Y = (int)(Globals.Height - (Position.Y + DesiredRadius));
            rect.Width = (int)(DesiredRadius * 2);
            rect.Height = (int)(DesiredRadius * 2);

            Globals.SpriteBatch.Draw(Globals.WhitePixel, rect, Color.White);

            Globals.SpriteBatch.End();
        }

        public void Update(GameTime gameTime)
        {
            // Velocity is subtracted and scaled by milliseconds rather than seconds, and the drift
            // happens in every state, Dormant included.
            Position -= Velocity * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            switch (State)
            {
                case ExplosionState.Expanding:
                    // With the default values this adds 32 per second. At 60 frames per second the
                    // first frame adds about 0.53, which already reaches the .5 cap.
                    OuterRadius += OuterSpeed * DesiredRadius * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (OuterRadius >= .5f)
                    {
                        OuterRadius = .5f;
                        State = ExplosionState.Collapsing;
                    }
                    break;
                case ExplosionState.Collapsing:
                    // The inner radius grows at 16 per second, so at 60 frames per second it takes
                    // two frames (0.27, then 0.53) to close the ring.
                    InnerRadius += InnerSpeed * DesiredRadius * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (InnerRadius >= .5f)
                    {
                        InnerRadius = .5f;
                        State = ExplosionState.Dormant;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
