/*
 * Runs one round of the side-scrolling game. Update reads input, moves the board over the terrain,
 * then advances bullets, explosions, building blocks and rockets; Draw paints blocks, terrain,
 * sprites, explosions and HUD text. Object X values are relative to the board, which sits at X 0,
 * while Progress holds how far the terrain has scrolled, so terrain lookups use Progress + X. Y
 * grows upward and is flipped against Globals.Height when drawn. NewGame builds the Globals.Rng
 * and Globals.Terrain that both update and draw read, and HoverboardGame calls it before this
 * screen is first shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IxsaTix;
using SharedGlobals = IxsaTix.SharedGlobals;

namespace PixelatedHoverboardShooter
{
    public class GameplayScreen : GameMode
    {
        /// <summary>
        /// Death animation; it keeps updating even while the rest of the world is frozen by
        /// PlayerDormant.
        /// </summary>
        public Explosion PlayerExplosion = new Explosion();
        public int Lives = 3;
        /// <summary>
        /// Raised by AddScore; NewGame leaves it alone, so the best score carries over between
        /// games in one run.
        /// </summary>
        public int HighScore = 1000;

        float fireCooldown = 0;
        /// <summary>
        /// Scroll distance left before the next building spawns, with DistanceToNextRocket doing
        /// the same for rockets; each spawns once its value drops below zero.
        /// </summary>
        public float DistanceToNextBuilding = 0;
        public float DistanceToNextRocket = 0;
        public bool Paused = false;
        /// <summary>
        /// Seconds of immunity after a death; while above zero, FlashState blinks every
        /// Globals.FlashInterval and Draw hides the player whenever it is false.
        /// </summary>
        public float InvincibilityTimer = 0;
        public float FlashTimer = 0;
        public bool FlashState = false;
        public Rectangle KillRectBlock;
        public bool KillDebug;
        public TargetBlock KillBlock;

        public List<BulletParticle> FriendlyBullets = new List<BulletParticle>();
        public List<Explosion> Explosions = new List<Explosion>();
        public List<TargetBlock> Buildings = new List<TargetBlock>();
        public List<RocketEnemy> Rockets = new List<RocketEnemy>();
        public float Progress = 0;
        /// <summary>
        /// Vertical speed in units per frame, not scaled by elapsed time.
        /// </summary>
        public float PlayerVel;
        public float Score = 0;
        public bool PlayerDead = false;

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (SharedGlobals.IM.IsNewKeyPress(Keys.Escape) || SharedGlobals.IM.IsNewButtonPress(Buttons.Start))
            {
                GameModeManager.PushMenu(Globals.PauseMenu);
            }

            // The death explosion advances before the dormant check, so it keeps animating while
            // everything else holds still.
            PlayerExplosion.Update(gameTime);
            // While dormant nothing else moves until the death explosion ends; at zero lives the
            // world stays frozen under GAME OVER until NewGame restores Lives.
            if (PlayerDormant)
            {
                return;
            }
            UpdatePlayer(gameTime);
            UpdateBullets(gameTime);
            UpdateExplosions(gameTime);
            UpdateBuildings(gameTime);
            UpdateRockets(gameTime);

        }

        public bool PlayerDormant
        {
            get
            {
                return PlayerExplosion.State != ExplosionState.Dormant || Lives == 0;
            }
        }
        
        public void UpdatePlayer(GameTime gameTime)
        {
            bool thrust = false;
            // D6 is a manual death key; the dormant check after it ends this frame's player update
            // once the kill has started.
            if (SharedGlobals.IM.IsNewKeyPress(Keys.D6)) {
                KillPlayer();
            }
            if (SharedGlobals.IM.IsKeyDown(Keys.LeftShift) || SharedGlobals.IM.IsButtonDown(Buttons.LeftShoulder))
                thrust = true;
            if (PlayerDormant)
            {
                return;
            }
            // Surviving earns 0.1 points per frame.
            AddScore(0.1f);
            if (InvincibilityTimer > 0)
            {
                InvincibilityTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                FlashTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (FlashTimer < 0)
                {
                    FlashTimer = Globals.FlashInterval;
                    FlashState = !FlashState;
                }

                if (InvincibilityTimer <= 0)
                {
                    InvincibilityTimer = 0;
                    FlashState = true;
                }
            }

            Progress += Globals.ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Ground angle from heights 50 behind and 50 ahead; for heights 100 and 150,
            // Atan2(-50, 100) is about -0.46, so terrain rising ahead gives a negative angle.
            float slope = (float)Math.Atan2(Globals.Terrain.Height(Progress - 50) - Globals.Terrain.Height(Progress + 50), 100);
            float playerRotation = Globals.PlayerRotation;
            float slerp = 1;
            float h = Globals.Terrain.Height(Progress) + 50;
            // The highest roof (Y + Height) among blocks within 50 units of X 0 and below the
            // board plus 32 becomes the floor, and the slope goes flat.
            var buildingHeights = (from b in Buildings where Math.Abs(b.Position.X) < 50 
                                   where b.Position.Y + TargetBlock.Height < Globals.PlayerPosition + 32
                                   select b.Position.Y + TargetBlock.Height);
            if (buildingHeights.Any())
            {
                h = Math.Max(h, buildingHeights.Max());
                slope = 0;
            }

            if (thrust)
            {
                // Thrust fades with height above the floor: 8 at the floor, 4 at 100 above, 0 from
                // 200 up. After the gravity step below, net speed is +7 at the floor and 0 at 175
                // above, where 8 * (1 - 175 / 200) = 1, so the board settles near there.
                PlayerVel = Math.Max(0, 8 * (1 - ((Globals.PlayerPosition - h)/200)));
                if (Globals.PlayerRotation > 0)
                {
                    playerRotation = 0;
                    slerp = 0.05f;
                }
                else
                {
                    playerRotation = Globals.PlayerRotation;
                    slerp = 0;
                }
            }
            else
            {
                playerRotation = (float)Math.PI / 2;
                slerp = 0.01f;
            }
            PlayerVel--;

            Globals.PlayerPosition += PlayerVel;
            // The board can't sink below the floor; landing while moving down zeroes the speed and
            // eases the rotation halfway toward the slope each frame.
            Globals.PlayerPosition = Math.Max(Globals.PlayerPosition, h);
            if (Globals.PlayerPosition == h && PlayerVel < 0)
            {
                PlayerVel = 0;
                slerp = 0.5f;
                playerRotation = slope;
            }
            float da = playerRotation - Globals.PlayerRotation;
            // Moves a slerp fraction of the gap: from 1.57 toward 0 with slerp 0.05, the next
            // value is about 1.49.
            Globals.PlayerRotation += da * slerp;
            // Hit box at X 0, half the sprite wide and 40% of its height tall, set 40% of the
            // sprite height above the board in Y-up space.
            KillRectBlock.X = 0;
            KillRectBlock.Y = (int)(Globals.PlayerPosition + Globals.PlayerSprite.Height * 0.4f);
            KillRectBlock.Height = (int)(Globals.PlayerSprite.Height * 0.4f);
            KillRectBlock.Width = Globals.PlayerSprite.Width / 2;

            // Only a new press fires, so a held key gives one shot.
            bool firing = SharedGlobals.IM.IsNewKeyPress(Keys.RightShift);
            firing = firing || SharedGlobals.IM.IsNewButtonPress(Buttons.A);
            if (firing && fireCooldown == 0)
            {
                var bullet = new BulletParticle();
                // Rotation 0 fires right and PI / 2 straight down in Y-up space, matching the
                // clockwise on-screen rotation SpriteBatch gives the sprite.
                var fireVector = new Vector2((float)Math.Cos(Globals.PlayerRotation), -(float)Math.Sin(Globals.PlayerRotation));
                bullet.Texture = Globals.PlayerBullet;
                // The bullet starts 32 units out along that direction; Vector2 multiplication is
                // per component, so the velocity is 5 times the direction, per frame.
                bullet.Position = new Vector2(0, Globals.PlayerPosition) + 32 * fireVector;
                bullet.Velocity = new Vector2(5, 5) * fireVector;
                FriendlyBullets.Add(bullet);
            }
        }

        /// <summary>
        /// Starts and registers an explosion and returns it so a block or rocket can hold it and
        /// callers can change its speeds.
        /// </summary>
        public Explosion AddExplosion(Vector2 pos, Color color, float radius)
        {
            var ex = new Explosion();
            ex.Color = color;
            ex.DesiredRadius = radius;
            ex.Position = pos;
            ex.Velocity = new Vector2(0.5f, 0);
            ex.Start();
            Explosions.Add(ex);
            return ex;
        }

        /// <summary>
        /// Moves bullets once per frame and drops those past Y 1000 or X 900, or whose lower edge
        /// is below the terrain at Progress + X, the last with a small teal explosion.
        /// </summary>
        public void UpdateBullets(GameTime gameTime)
        {
            List<BulletParticle> remove = new List<BulletParticle>();
            foreach (var bullet in FriendlyBullets)
            {
                bullet.Position += bullet.Velocity;
                if (bullet.Position.Y > 1000)
                    remove.Add(bullet);
                else if (bullet.Position.X > 900)
                    remove.Add(bullet);
                else if (bullet.Position.Y - bullet.Radius < Globals.Terrain.Height(bullet.Position.X + Progress))
                {
                    AddExplosion(bullet.Position, Color.Teal, 16);
                    remove.Add(bullet);
                }
            }
            // Removal waits until after the loop, since changing a List<T> during foreach throws.
            foreach (var bullet in remove)
            {
                FriendlyBullets.Remove(bullet);
            }
        }

        public void UpdateExplosions(GameTime gameTime)
        {
            List<Explosion> remove = new List<Explosion>();
            foreach (var ex in Explosions)
            {
                ex.Update(gameTime);
                if (ex.State == ExplosionState.Dormant)
                    remove.Add(ex);
            }
            foreach (var ex in remove)
            {
                Explosions.Remove(ex);
            }
        }

        public void UpdateBuildings(GameTime gameTime)
        {
            float dd = Globals.ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            DistanceToNextBuilding -= dd;
            if (DistanceToNextBuilding < 0)
            {
                // A building is 1 to 4 blocks wide and 1 to 6 tall, 500 units ahead, based at
                // Terrain.MinHeight over its width plus one block; for w 3 and h 2, six blocks go
                // in at X 500, 500 + Width and 500 + 2 * Width on two rows.
                int w = Globals.Rng.Next(4) + 1;
                int h = Globals.Rng.Next(6) + 1;
                float px = Progress + 500;
                float py = Globals.Terrain.MinHeight(px, px + ((w + 1) * TargetBlock.Width));
                for (int x = 0; x < w; ++x)
                {
                    for (int y = 0; y < h; ++y)
                    {
                        var tb = new TargetBlock();
                        tb.Position = new Vector2(px - Progress + x * TargetBlock.Width, py + y * TargetBlock.Height);
                        Buildings.Add(tb);
                    }
                }
                DistanceToNextBuilding = Globals.Rng.Next(500) + 200;
            }
            List<TargetBlock> remove = new List<TargetBlock>();
            KillBlock = null;
            KillDebug = false;
            foreach (var b in Buildings)
            {
                // Block X is screen-relative, like the board's, and is moved left by the scroll
                // each frame.
                b.Position.X -= dd;
                if (b.Position.X < -500)
                {
                    remove.Add(b);
                    continue;
                }
                else if (b.Explosion != null)
                {
                    // A block already hit skips collision tests and is dropped once its
                    // explosion's state is not Dormant.
                    if (b.Explosion.State != ExplosionState.Dormant)
                        remove.Add(b);
                    continue;
                }
                
                Circle bc = new Circle();
                bc.Center = b.Position;
                bc.Radius = 32;
                foreach (var bullet in FriendlyBullets)
                {
                    // The first touching bullet scores 10 and gets a half-speed yellow explosion;
                    // the break leaves the loop right after the bullet is removed, before the
                    // enumerator sees the change.
                    if (Globals.Collision(bullet.CollisionCircle, bc))
                    {
                        b.Explosion = AddExplosion(bullet.Position, Color.Yellow, 96);
                        b.Explosion.InnerSpeed /= 2;
                        b.Explosion.OuterSpeed /= 2;
                        FriendlyBullets.Remove(bullet);
                        AddScore(10);
                        break;
                    }
                }
                // KillPlayer sets InvincibilityTimer, so while Globals.InvincibilityLength is
                // positive, later blocks in the same frame can't take another life.
                if (b.Explosion == null && InvincibilityTimer <= 0 && Globals.Collision(b.CollisionRect, KillRectBlock))
                {
                    KillPlayer();
                }
            }
            foreach (var r in remove)
            {
                Buildings.Remove(r);
            }
        }

        /// <summary>
        /// Resets a round: new random source, terrain seeded from it, board at height 400, empty
        /// lists, three lives and a visible player.
        /// </summary>
        public void NewGame()
        {
            Globals.Rng = new Random();
            Globals.Terrain = new Terrain(Globals.Rng.Next());
            Globals.PlayerPosition = 400;
            Paused = false;
            Progress = 0;
            PlayerVel = 0;
            Lives = 3;
            Score = 0;
            PlayerDead = false;
            Explosions.Clear();
            FriendlyBullets.Clear();
            Buildings.Clear();
            Rockets.Clear();
            InvincibilityTimer = 0;
            FlashState = true;
            
            // First building after 1000 to 1040 units of scroll, first rocket after 1500 to 1540.
            DistanceToNextBuilding = (float)Globals.Rng.NextDouble() * 40 + 1000;
            DistanceToNextRocket = (float)Globals.Rng.NextDouble() * 40 + 1500;
        }
        /// <summary>
        /// Draws blocks, terrain, player, rockets, bullets, explosions and HUD in that order;
        /// sprites go at CameraOffset + X and Height - Y, turning board-relative Y-up values into
        /// screen pixels.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            Globals.Game.GraphicsDevice.Clear(Color.CornflowerBlue);
            Globals.SpriteBatch.Begin();
            Vector2 targetOrigin = new Vector2(Globals.TargetBlock.Width / 2, Globals.TargetBlock.Height / 2);
            foreach (var t in Buildings)
            {
                var p = new Vector2(Globals.CameraOffset + t.Position.X, Globals.Height - t.Position.Y);
                Globals.SpriteBatch.Draw(Globals.TargetBlock, p, null, (t == KillBlock) ? Color.Black : Color.White, 0, targetOrigin, 1, SpriteEffects.None, 0);
            }
            Globals.SpriteBatch.End();
            var dev = Globals.Game.GraphicsDevice;
            // SpriteBatch turns depth testing off, so the default is set back before the terrain
            // draw.
            dev.DepthStencilState = DepthStencilState.Default;


            Vector2 origin = new Vector2();
            origin.X = Globals.Width * 0.5f;
            origin.Y = Globals.Height * 0.5f;
            // Looking along +Z with +Y up mirrors X in view space, and the reflection across x = 0
            // flips it back; the orthographic box is the back buffer's size, so one unit is one
            // pixel with Y up.
            var viewMatrix = Matrix.CreateLookAt(new Vector3(origin, 0f), new Vector3(origin, 1f), new Vector3(0, 1, 0));
            viewMatrix *= Matrix.CreateReflection(new Plane(1, 0, 0, 0));
            Matrix projection = Matrix.CreateOrthographic(origin.X * 2, origin.Y * 2, -0.5f, 2f);

            Globals.EffectLines.CurrentTechnique = Globals.EffectLines.Techniques["Lines"];
            Globals.EffectLines.Parameters["Projection"].SetValue(projection);
            Globals.EffectLines.Parameters["World"].SetValue(Matrix.Identity);
            Globals.EffectLines.Parameters["View"].SetValue(viewMatrix);
            foreach (var pass in Globals.EffectLines.CurrentTechnique.Passes)
            {
                pass.Apply();
                var vertices = Globals.Terrain.Vertices(Progress);
                dev.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, vertices.Length - 2);
            }
            Globals.SpriteBatch.Begin();
            if (!PlayerDormant && FlashState)
            {
                Globals.SpriteBatch.Draw(Globals.PlayerSprite, new Vector2(Globals.CameraOffset, Globals.Height - Globals.PlayerPosition), null, Color.White, Globals.PlayerRotation,
                    new Vector2(Globals.PlayerSprite.Width / 2f, Globals.PlayerSprite.Height / 2f), 1, SpriteEffects.None, 0);
            }
            Vector2 rocketOrigin = new Vector2(Globals.TargetRocket.Width / 2, Globals.TargetRocket.Height / 2);
            foreach (var rocket in Rockets)
            {
                if (rocket.Explosion == null || rocket.Explosion.State == ExplosionState.Dormant)
                {
                    var p = new Vector2(Globals.CameraOffset + rocket.Position.X, Globals.Height - rocket.Position.Y);
                    Globals.SpriteBatch.Draw(Globals.TargetRocket, p, null, Color.White, 0, rocketOrigin, 1, SpriteEffects.None, 0);
                }
            }

            foreach (var bullet in FriendlyBullets)
            {
                Vector2 bulletOrigin = new Vector2(bullet.Texture.Width / 2, bullet.Texture.Height / 2);
                var p = new Vector2(Globals.CameraOffset + bullet.Position.X, Globals.Height - bullet.Position.Y);
                Globals.SpriteBatch.Draw(Globals.PlayerBullet, p, null, Color.White, 0, bulletOrigin, 1, SpriteEffects.None, 0);
            }
            Globals.SpriteBatch.End();
            PlayerExplosion.Draw();
            foreach (var ex in Explosions)
            {
                ex.Draw();
            }
            // These calls only queue text, which HoverboardGame.Draw draws after the pixelate
            // pass.
            Globals.Game.DrawText4030(0.5f, 0, Color.Black, String.Format("Lives: {0}", Lives));
            Globals.Game.DrawText4030(32, 0, Color.Black, String.Format("Score: {0:D6}", (int)Score));
            Globals.Game.DrawText4030(32, 1.2f, Color.Black, String.Format("High:  {0:D6}", HighScore));
            if (Lives == 0)
            {
                Globals.Game.DrawText4030(16, 4.5f, Color.Red, "GAME OVER");
            }

        }

        /// <summary>
        /// Starts the slow death explosion at the board, grants Globals.InvincibilityLength seconds
        /// of immunity with a new flash cycle and takes a life; the running explosion makes
        /// PlayerDormant true.
        /// </summary>
        public void KillPlayer()
        {
            PlayerDead = true;
            PlayerExplosion.Position = new Vector2(0, Globals.PlayerPosition);
            PlayerExplosion.OuterSpeed = 0.05f;
            PlayerExplosion.InnerSpeed = 0.025f;
            PlayerExplosion.Start();
            InvincibilityTimer = Globals.InvincibilityLength;
            FlashState = true;
            FlashTimer = Globals.FlashInterval;
            Lives--;
        }

        public void AddScore(float delta)
        {
            Score += delta;
            HighScore = (int)Math.Max(HighScore, Score);
        }

        public void UpdateRockets(GameTime gameTime)
        {
            float dd = Globals.ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            DistanceToNextRocket -= dd;
            Circle playerCircle = new Circle();
            playerCircle.Center = new Vector2(0, Globals.PlayerPosition);
            playerCircle.Radius = Globals.PlayerSprite.Width / 2;
            if (DistanceToNextRocket < 0)
            {
                // Two rockets, the first 0 to 49 units past 500 ahead and the second 0 to 49 past
                // that, each 400 to 799 above the terrain minimum over its 64-unit span.
                int howmany = 2;
                float px = Progress + 500;
                for (int i = 0; i < howmany; ++i)
                {
                    px += Globals.Rng.Next(50);
                    float py = Globals.Terrain.MinHeight(px, px + 64);
                    py += 400 + Globals.Rng.Next(400);
                    var rocket = new RocketEnemy();
                    rocket.Position = new Vector2(px - Progress, py);
                    Rockets.Add(rocket);
                }
                DistanceToNextRocket = Globals.Rng.Next(500);
            }
            List<RocketEnemy> remove = new List<RocketEnemy>();
            foreach (var rocket in Rockets)
            {
                // A live rocket flies left at RocketSpeed; once hit it only moves with the scroll.
                if (rocket.Explosion != null)
                    rocket.Position.X -= dd;
                else
                    rocket.Position.X -= Globals.RocketSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (rocket.Position.X < -500)
                    remove.Add(rocket);
                else
                {
                    // Three 32-unit circles at X offsets -Width / 4, 0 and Width / 4; a Width of
                    // 128 gives -32, 0 and 32.
                    var rocketColliders = new List<Circle>();
                    for (int i = -1; i < 2; ++i)
                    {
                        Circle rocketCircle = new Circle();
                        rocketCircle.Center = rocket.Position;
                        rocketCircle.Center.X += i * RocketEnemy.Width / 4;
                        rocketCircle.Radius = 32;
                        rocketColliders.Add(rocketCircle);
                    }
                    if (rocket.Explosion != null)
                    {
                        if (rocket.Explosion.State != ExplosionState.Dormant)
                            remove.Add(rocket);
                        continue;
                    }
                    foreach (var bullet in FriendlyBullets)
                    {
                        // A bullet hit gives a quarter-speed yellow explosion and 20 points.
                        if (rocketColliders.Any(c => Globals.Collision(bullet.CollisionCircle, c)))
                        {
                            rocket.Explosion = AddExplosion(bullet.Position, Color.Yellow, 128);
                            rocket.Explosion.InnerSpeed /= 4;
                            rocket.Explosion.OuterSpeed /= 4;
                            FriendlyBullets.Remove(bullet);
                            AddScore(20);
                            break;
                        }
                    }
                    // A circle whose bottom is below the terrain minimum over its own width
                    // crashes the rocket in a gray explosion.
                    if (rocketColliders.Any(c => c.Center.Y - c.Radius < Globals.Terrain.MinHeight(Progress + c.Center.X - c.Radius, Progress + c.Center.X + c.Radius)))
                    {
                        rocket.Explosion = AddExplosion(rocket.Position, Color.Gray, 128);
                    }

                    // Touching the player outside invincibility costs a life and removes the
                    // rocket at once.
                    if (InvincibilityTimer <= 0 && rocketColliders.Any(c => Globals.Collision(c, playerCircle)))
                    {
                        KillPlayer();
                        remove.Add(rocket);
                    }
                }
            }
            foreach (var r in remove)
            {
                Rockets.Remove(r);
            }
        }
    }
}
