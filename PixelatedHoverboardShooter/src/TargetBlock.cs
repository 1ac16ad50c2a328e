using Microsoft.Xna.Framework;

namespace PixelatedHoverboardShooter
{
    public class TargetBlock
    {
        public const float Width = 64;
        public const float Height = 64;

        public Vector2 Position;
        public Explosion Explosion;

        /// <summary>
        /// The corner is Position, truncated to int, and the rectangle is 64 by 64.
        /// </summary>
        public Rectangle CollisionRect
        {
            get
            {
                Rectangle ret = new Rectangle();
                ret.X = (int)(Position.X);
                ret.Y = (int)(Position.Y);
                ret.Width = (int)Width;
                ret.Height = (int)Height;
                return ret;
            }
        }
    }
}
