/*
 * Holds game-wide state, shared assets and tuning constants as statics that other classes read and
 * write, plus overlap tests between circles and rectangles. The static reference fields stay null
 * and the numbers stay zero until they are assigned.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PixelatedHoverboardShooter
{
    public class Circle
    {
        public Vector2 Center; 

        public float Radius;
    }

    public static class Globals
    {
        public const float TerrainHeight = 200;
        public const float TerrainBase = 200;

        /// <summary>
        /// 800 / 2 is integer division and gives 400. Explosion adds this value and Terrain
        /// subtracts it to shift between world X and screen X.
        /// </summary>
        public const float CameraOffset = 800 / 2;

        public static HoverboardGame Game;

        public static GameplayScreen GameplayScreen;

        public static Terrain Terrain;

        public static SpriteBatch SpriteBatch;

        public static IxsaTix.PopUpMenuScreen PauseMenu;

        public static Texture2D PlayerSprite;
        public static Texture2D PlayerBullet;
        public static Texture2D WhitePixel;
        public static Texture2D TargetBlock;
        public static Texture2D TargetRocket;
        public static Texture2D TitleTexture;

        public static Effect EffectLines;
        public static Effect EffectPixelate;
        public static Effect EffectExplosion;

        public const float ScrollSpeed = .5f;
        public const float RocketSpeed = 2.0f;

        public const float InvincibilityLength = 3.0f;
        public const float FlashInterval = 0.125f;

        public static float PlayerPosition;
        public static float PlayerRotation;

        public static float Height;
        public static float Width;

        public static Random Rng;

        public static bool Collision(Circle a, Circle b)
        {
            Vector2 offset = a.Center - b.Center;
            float dist = offset.Length();

            // Circles that only touch count as colliding, because the test uses <=.
            return dist <= a.Radius + b.Radius;
        }

        /// <summary>
        /// Math.Abs folds the circle centre into one quadrant of the rectangle. The test rejects
        /// the circle when it lies beyond half size plus radius on either axis, accepts it when it
        /// lies within half size on either axis, and otherwise compares the squared distance to the
        /// nearest corner.
        /// </summary>
        public static bool Collision(Circle a, Rectangle b)
        {
            Vector2 circleDistance;
            // b.Center is an integer Point, so for odd widths or heights it sits half a unit off
            // the true centre.
            circleDistance.X = Math.Abs(a.Center.X - b.Center.X);
            circleDistance.Y = Math.Abs(a.Center.Y - b.Center.Y);

            if (circleDistance.X > ((float)b.Width / 2) + a.Radius)
            {
                return false;
            }
            if (circleDistance.Y > ((float)b.Height / 2) + a.Radius)
            {
                return false;
            }

            if (circleDistance.X <= ((float)b.Width / 2))
            {
                return true;
            }
            if (circleDistance.Y <= ((float)b.Height / 2))
            {
                return true;
            }

            // For a 64 by 64 rectangle, radius 10 and offsets (40, 40), the corner offsets are (8,
            // 8). That gives 128 > 100, so there is no collision.
            float cornerDistance_sq = ((circleDistance.X - ((float)b.Width / 2)) * (circleDistance.X - ((float)b.Width / 2))) +
                                 ((circleDistance.Y - ((float)b.Height / 2)) * (circleDistance.Y - ((float)b.Height / 2)));

            return (cornerDistance_sq <= (a.Radius * a.Radius));
        }

        public static bool Collision(Rectangle a, Rectangle b)
        {
            return a.Intersects(b);
        }
    }
}
