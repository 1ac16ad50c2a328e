/*
 * A player bullet: its texture, position and per-frame velocity, plus a collision circle rebuilt
 * on every read from the current Position and Radius, which defaults to 8.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PixelatedHoverboardShooter
{
    public class BulletParticle
    {
        public Texture2D Texture;
        public Vector2 Position;
        public Vector2 Velocity;
        public bool DeleteMe;
        public Circle CollisionCircle
        {
            get
            {
                return new Circle()
                {
                    Center = this.Position,
                    Radius = this.Radius
                };
            }
        }
        public float Radius = 8;
    }
}
