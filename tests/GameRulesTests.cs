/*
 * Checks the game's rules at two levels. TerrainAndCollisionTests builds terrain, collision
 * shapes, explosions and a bare GameplayScreen on their own, without the game running.
 * GameRulesTests uses the shared fixture: it starts play with g.Play, then calls Update,
 * UpdatePlayer, UpdateBuildings, UpdateRockets or UpdateBullets one Frame at a time, so each
 * step's effect is seen by itself and only a few checks need a drawn frame. It shares Globals and
 * the menu stack with GameJobsTests, so each test sets the terrain or screens it depends on.
 */
using System;
using System.Linq;
using IxsaTix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PixelatedHoverboardShooter;
using Xunit;

namespace Tests
{
    public class TerrainAndCollisionTests
    {
        [Fact]
        public void TerrainIsSeededNeverNegativeAndMinHeightCoversTheSpanAndTenStepsBefore()
        {
            // Same seed, same heights, sampled every 37 units from −100 to 20000, and none below
            // zero.
            var terrain = new Terrain(42);
            var again = new Terrain(42);
            for (float x = -100; x < 20000; x += 37)
            {
                Assert.Equal(terrain.Height(x), again.Height(x));
                Assert.True(terrain.Height(x) >= 0);
            }
            Assert.NotEqual(terrain.Height(1234), new Terrain(43).Height(1234));
            // To the left of 0 the height is Globals.TerrainBase.
            Assert.Equal(Globals.TerrainBase, terrain.Height(-1));
            // Range(990, 61) covers 990 to 1050, so MinHeight(1000, 1050) also includes the ten
            // units before the span.
            Assert.Equal(Enumerable.Range(990, 61).Min(t => terrain.Height(t)), terrain.MinHeight(1000, 1050));
        }

        [Fact]
        public void CirclesCollideWhenTheyTouch()
        {
            var a = new Circle { Center = new Vector2(0, 0), Radius = 3 };
            // Radii 3 + 2 = 5 equal the centre distance of 5, so touching counts as a hit; at 5.01
            // there is none.
            Assert.True(Globals.Collision(a, new Circle { Center = new Vector2(5, 0), Radius = 2 }));
            Assert.False(Globals.Collision(a, new Circle { Center = new Vector2(5.01f, 0), Radius = 2 }));
        }

        [Fact]
        public void ACircleCollidesWithARectangleAtItsEdgesAndCornersWhenTouching()
        {
            var rect = new Rectangle(0, 0, 10, 10);
            Assert.True(Globals.Collision(new Circle { Center = new Vector2(5, 5), Radius = 1 }, rect));
            // The right edge is at x = 10, 2 from the centre, equal to the radius. The next case
            // touches the top edge the same way.
            Assert.True(Globals.Collision(new Circle { Center = new Vector2(12, 5), Radius = 2 }, rect));
            Assert.False(Globals.Collision(new Circle { Center = new Vector2(12.01f, 5), Radius = 2 }, rect));
            Assert.True(Globals.Collision(new Circle { Center = new Vector2(5, -2), Radius = 2 }, rect));
            // The corner (10, 10) is 5 from (13, 14), a 3-4-5 triangle, so radius 5 touches and
            // 4.99 misses.
            Assert.True(Globals.Collision(new Circle { Center = new Vector2(13, 14), Radius = 5 }, rect));
            Assert.False(Globals.Collision(new Circle { Center = new Vector2(13, 14), Radius = 4.99f }, rect));
        }

        [Fact]
        public void RectanglesCollideOnlyWhenTheyOverlap()
        {
            var rect = new Rectangle(0, 0, 10, 10);
            // Overlap of one unit collides; the case below only shares the edge x = 10 and does
            // not, unlike touching circles.
            Assert.True(Globals.Collision(rect, new Rectangle(9, 9, 10, 10)));
            Assert.False(Globals.Collision(rect, new Rectangle(10, 0, 10, 10)));
        }

        [Fact]
        public void AnExplosionExpandsThenCollapsesThenStaysDormantWhileDrifting()
        {
            var ex = new Explosion { DesiredRadius = 16, Velocity = new Vector2(0.5f, 0), Position = new Vector2(100, 0) };
            Assert.Equal(ExplosionState.Dormant, ex.State);
            ex.Start();
            Assert.Equal(ExplosionState.Expanding, ex.State);
            int frames = 0;
            while (ex.State == ExplosionState.Expanding)
            {
                ex.Update(GameJobsTests.Frame);
                frames++;
            }
            // Four Frame updates finish the expanding phase; the outer radius is then 0.5 and the
            // inner 0.
            Assert.Equal(4, frames);
            Assert.Equal(0.5f, ex.OuterRadius);
            Assert.Equal(0, ex.InnerRadius);
            while (ex.State == ExplosionState.Collapsing)
                ex.Update(GameJobsTests.Frame);
            // Collapsing ends when the inner radius reaches the outer, 0.5.
            Assert.Equal(0.5f, ex.InnerRadius);
            ex.Update(GameJobsTests.Frame);
            Assert.Equal(ExplosionState.Dormant, ex.State);
            // After drifting, X ends below its start of 100.
            Assert.True(ex.Position.X < 100);
        }

        [Fact]
        public void TheHighScoreIsTheBestWholeScoreAndNeverFalls()
        {
            // A bare GameplayScreen starts with score 0 and a high score of 1000.
            var play = new GameplayScreen();
            play.AddScore(10);
            Assert.Equal(10, play.Score);
            Assert.Equal(1000, play.HighScore);
            // 10 + 1000.5 = 1010.5, and the high score keeps the whole part, 1010.
            play.AddScore(1000.5f);
            Assert.Equal(1010, play.HighScore);
            // Dropping the score to 0 and adding 1 leaves the high score at 1010.
            play.Score = 0;
            play.AddScore(1);
            Assert.Equal(1010, play.HighScore);
        }
    }

    [Collection("Hoverboard")]
    public class GameRulesTests
    {
        static readonly GameTime Frame = GameJobsTests.Frame;
        readonly HoverboardFixture g;
        public GameRulesTests(HoverboardFixture fixture) { g = fixture; }

        /// <summary>
        /// Full updates until the death explosion is dormant; the cap of 600 (10 s at 60 fps) stops
        /// a stuck explosion from hanging the test.
        /// </summary>
        static void UntilPlayResumes(GameplayScreen play)
        {
            for (int i = 0; i < 600 && play.PlayerExplosion.State != ExplosionState.Dormant; i++)
                play.Update(Frame);
        }

        [Fact]
        public void SurvivingScoresATenthAnUpdate()
        {
            g.Run(() =>
            {
                var play = g.Play();
                play.UpdatePlayer(Frame);
                // One update of a fresh game adds 0.1 to a score of 0.
                Assert.Equal(0.1f, play.Score, 5);
            });
        }

        [Fact]
        public void AKillCostsALifeFlashesTheBoardForThreeSecondsAndNoLivesFreezesPlay()
        {
            g.Run(() =>
            {
                var play = g.Play();
                play.KillPlayer();
                Assert.Equal(2, play.Lives);
                Assert.True(play.PlayerDormant);
                float progress = play.Progress;
                // While the board is dormant, an update does not advance Progress.
                play.Update(Frame);
                Assert.Equal(progress, play.Progress);
                UntilPlayResumes(play);
                Assert.False(play.PlayerDormant);

                // Counts updates until invincibility runs out, and how often FlashState changes
                // along the way.
                int toggles = 0, updates = 0;
                bool shown = play.FlashState;
                while (play.InvincibilityTimer > 0)
                {
                    play.UpdatePlayer(Frame);
                    updates++;
                    toggles += play.FlashState != shown ? 1 : 0;
                    shown = play.FlashState;
                }
                // About 180 updates, 3 s at 60 per second, give or take one for rounding.
                Assert.InRange(updates, 179, 181);
                Assert.InRange(toggles, 21, 23);
                // The board is left shown once the flashing ends.
                Assert.True(play.FlashState);

                // Two more kills take lives from 2 to 0.
                play.KillPlayer();
                UntilPlayResumes(play);
                play.KillPlayer();
                Assert.Equal(0, play.Lives);
                UntilPlayResumes(play);
                progress = play.Progress;
                // With no lives left the board stays dormant and Progress stays frozen after the
                // explosion.
                play.Update(Frame);
                Assert.True(play.PlayerDormant);
                Assert.Equal(progress, play.Progress);
                g.Frames(1);
                // Red pixels in this band are read as GAME OVER.
                Assert.True(g.Pixels().Any(new Rectangle(380, 100, 400, 40), c => c.R > 200 && c.G < 60 && c.B < 60), "GAME OVER");
            });
        }

        [Fact]
        public void BulletsDestroyBlocksForTenAndRocketsForTwentyAndExplodeOnTheGround()
        {
            g.Run(() =>
            {
                var play = g.Play();
                // Bullet and block share a point, so one UpdateBuildings starts the block's
                // explosion, removes the bullet and adds 10.
                var block = new TargetBlock { Position = new Vector2(300, 1500) };
                play.Buildings.Add(block);
                play.FriendlyBullets.Add(new BulletParticle { Texture = Globals.PlayerBullet, Position = new Vector2(300, 1500) });
                play.UpdateBuildings(Frame);
                Assert.NotNull(block.Explosion);
                Assert.Empty(play.FriendlyBullets);
                Assert.Equal(10, play.Score);
                // The next UpdateBuildings removes the block whose explosion has started.
                play.UpdateBuildings(Frame);
                Assert.DoesNotContain(block, play.Buildings);

                var rocket = new RocketEnemy { Position = new Vector2(300, 1500) };
                play.Rockets.Add(rocket);
                // A bullet 20 units from the rocket still hits it.
                play.FriendlyBullets.Add(new BulletParticle { Texture = Globals.PlayerBullet, Position = new Vector2(280, 1500) });
                play.UpdateRockets(Frame);
                Assert.NotNull(rocket.Explosion);
                Assert.Equal(Color.Yellow, rocket.Explosion.Color);
                Assert.Empty(play.FriendlyBullets);
                // 10 for the block + 20 for the rocket = 30.
                Assert.Equal(30, play.Score);

                // y = −10 is below any terrain, since heights are never negative, so the bullet
                // bursts there in teal.
                var grounded = new BulletParticle { Texture = Globals.PlayerBullet, Position = new Vector2(0, -10) };
                play.FriendlyBullets.Add(grounded);
                int explosions = play.Explosions.Count;
                play.UpdateBullets(Frame);
                Assert.Empty(play.FriendlyBullets);
                Assert.Equal(explosions + 1, play.Explosions.Count);
                Assert.Equal(Color.Teal, play.Explosions.Last().Color);
            });
        }

        [Fact]
        public void BlocksAndRocketsKillTheBoardUnlessItIsInvincibleAndRocketsExplodeOnTheTerrain()
        {
            g.Run(() =>
            {
                var play = g.Play();
                play.UpdatePlayer(Frame);
                float dd = 0.5f * (float)Frame.ElapsedGameTime.TotalMilliseconds;
                // Placed dd ahead at the kill rectangle's height, the block scrolls by dd onto x =
                // 0 in one update and costs a life, 3 to 2.
                play.Buildings.Add(new TargetBlock { Position = new Vector2(dd, play.KillRectBlock.Y) });
                play.UpdateBuildings(Frame);
                Assert.Equal(2, play.Lives);
                // A second update within the invincibility time does not cost another life.
                play.UpdateBuildings(Frame);
                Assert.Equal(2, play.Lives);

                play.InvincibilityTimer = 0;
                // A rocket 4 × dd ahead reaches x = 0 at board height after one update.
                var rocket = new RocketEnemy { Position = new Vector2(4 * dd, Globals.PlayerPosition) };
                play.Rockets.Add(rocket);
                play.UpdateRockets(Frame);
                Assert.Equal(1, play.Lives);
                Assert.DoesNotContain(rocket, play.Rockets);

                // Well into a run, the terrain under a rocket is the terrain at its X plus Progress;
                // with this seed it lies far below the terrain near the start.
                Globals.Terrain = new Terrain(42);
                play.Progress = 6000;
                // x = 6000 + 300 − 33.3 ≈ 6266.7, where the rockets will be after moving; ground
                // is the lowest terrain within 64 either side.
                float x = play.Progress + 300 - 4 * dd;
                float ground = Globals.Terrain.MinHeight(x - 64, x + 64);
                // 16 above the ground the rocket hits it and bursts gray; 150 above it flies on.
                var low = new RocketEnemy { Position = new Vector2(300, ground + 16) };
                var high = new RocketEnemy { Position = new Vector2(300, ground + 150) };
                play.Rockets.Add(low);
                play.Rockets.Add(high);
                play.UpdateRockets(Frame);
                Assert.Equal(Color.Gray, low.Explosion.Color);
                Assert.Null(high.Explosion);
                // Rockets at x = 300 are away from the board, so no life is lost.
                Assert.Equal(1, play.Lives);
            });
        }

        [Fact]
        public void ThePauseMenuContinuesStartsANewGameAndQuits()
        {
            g.Run(() =>
            {
                var play = g.Play();
                play.Lives = 1;
                play.AddScore(50);
                g.Press(Keys.Escape);
                // Escape, then Enter on the first item, resumes the same game with lives
                // untouched.
                g.Press(Keys.Enter);
                Assert.Same(play, GameModeManager.TopMenu());
                Assert.Equal(1, play.Lives);

                var terrain = Globals.Terrain;
                g.Press(Keys.Escape);
                // The second item starts a new game: 3 lives, a score under 1, new terrain, and
                // the menu selection back at 0.
                g.Press(Keys.Down);
                g.Press(Keys.Enter);
                Assert.Same(play, GameModeManager.TopMenu());
                Assert.Equal(3, play.Lives);
                Assert.True(play.Score < 1);
                Assert.NotSame(terrain, Globals.Terrain);
                Assert.Equal(0, Globals.PauseMenu.Menu.MenuItemIndex);

                g.Press(Keys.Escape);
                g.Press(Keys.Down);
                // The third item quits; Exiting is checked false first, so the change comes from
                // Enter.
                g.Press(Keys.Down);
                Assert.False(g.Exiting());
                g.Press(Keys.Enter);
                Assert.True(g.Exiting());
                // The pause menu is popped so it does not stay on the stack after this test.
                GameModeManager.PopMenu();
            });
        }
    }
}
