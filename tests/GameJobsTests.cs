/*
 * Plays the game through whole jobs (start-up, the title screen, flight, firing, spawning, pausing
 * and the pixelated draw) on one shared game instance. xUnit builds one HoverboardFixture for the
 * "Hoverboard" collection and runs that collection's tests one after another, so every test here
 * shares the same game, Globals and menu stack. Each test runs its body inside g.Run and starts
 * play through Play, which puts back what earlier tests may have changed. Checks read game fields
 * directly or read the drawn frame back through the Screen helpers.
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
    /// <summary>
    /// One instance serves every class marked [Collection("Hoverboard")]; its state carries from
    /// test to test.
    /// </summary>
    public class HoverboardFixture : GameThread<HoverboardGame>
    {
        public GameMode Title;

        public HoverboardFixture() : base(() => new HoverboardGame())
        {
            // Title holds whatever the top menu is when the fixture is built, and tests pop back
            // to it to start again from there.
            Run(() => Title = GameModeManager.TopMenu());
        }

        /// <summary>Back to the title screen, Enter, and a fresh game (game thread only).</summary>
        public GameplayScreen Play()
        {
            // Popping to Title drops any pause menu or gameplay screen that an earlier test left
            // on the stack.
            GameModeManager.PopToMenu(Title);
            Press(Keys.Enter);
            // NewGame resets lives, score and terrain; the pause-menu test sees 3 lives, a score
            // below 1 and a new Terrain afterwards.
            Globals.GameplayScreen.NewGame();
            // A death explosion left by an earlier test would hold play still.
            Globals.GameplayScreen.PlayerExplosion = new Explosion();
            return Globals.GameplayScreen;
        }
    }

    [CollectionDefinition("Hoverboard")]
    public class HoverboardCollection : ICollectionFixture<HoverboardFixture> { }

    /// <summary>
    /// Frames come back as one flat Color array, row by row, 1280 pixels wide, matching the
    /// back-buffer width asserted at start-up.
    /// </summary>
    static class Screen
    {
        /// <summary>
        /// Row-major index: (1200, 700) reads pixels[700 * 1280 + 1200] = pixels[897200].
        /// </summary>
        public static Color At(this Color[] pixels, int x, int y) { return pixels[y * 1280 + x]; }

        /// <summary>
        /// Scans the half-open area, Left to Right−1 and Top to Bottom−1, and stops at the first
        /// match; an empty rectangle gives false.
        /// </summary>
        public static bool Any(this Color[] pixels, Rectangle area, Func<Color, bool> test)
        {
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (test(pixels.At(x, y)))
                        return true;
            return false;
        }
    }

    /// <summary>One test a game job, played through the real game a frame at a time.</summary>
    [Collection("Hoverboard")]
    public class GameJobsTests
    {
        /// <summary>
        /// One 60 fps update: 1/60 s, about 16.67 ms elapsed. Both test classes step the game with
        /// it.
        /// </summary>
        public static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
        readonly HoverboardFixture g;
        public GameJobsTests(HoverboardFixture fixture) { g = fixture; }

        [Fact]
        public void StartLoadsBehindTheLoadingScreenThenDrawsTheTitle()
        {
            g.Run(() =>
            {
                // Before any test pops the stack, the first screen the game pushed is the loading
                // screen.
                Assert.IsType<LoadingScreen>(g.FirstScreen);
                Assert.Equal(1280, g.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(720, g.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                GameModeManager.PopToMenu(g.Title);
                g.Frames(1);
                Assert.IsType<TitleScreen>(GameModeManager.TopMenu());
                var pixels = g.Pixels();
                Assert.Equal(new Color(0x20, 0x30, 0x60), pixels.At(1200, 700));
                Assert.Equal("Press Start to continue...", CommonMessages.PressStartToContinue);
                // Near-white pixels in this band are taken as the title text.
                Assert.True(pixels.Any(new Rectangle(320, 200, 300, 40), c => c.R > 200 && c.G > 200 && c.B > 200));
            });
        }

        [Fact]
        public void EnterOnTheTitlePushesPlay()
        {
            g.Run(() =>
            {
                GameModeManager.PopToMenu(g.Title);
                g.Press(Keys.Enter);
                // Assert.Same checks identity: Enter pushes the single Globals.GameplayScreen, not
                // another instance.
                Assert.Same(Globals.GameplayScreen, GameModeManager.TopMenu());
                Assert.Equal(PlayerIndex.One, SharedGlobals.ActivePlayerIndex);
            });
        }

        [Fact]
        public void ThrustLiftsTheBoardGravityLandsItOnTheSlopeAndTheScoreGrows()
        {
            g.Run(() =>
            {
                var play = g.Play();
                // Fixed terrain: a steep climb at the start would hold the board on the ground.
                Globals.Terrain = new Terrain(42);
                // Twenty frames holding LeftShift (thrust) must lift the board more than 100 above
                // the terrain under Progress.
                g.Frames(20, Keys.LeftShift);
                Assert.True(Globals.PlayerPosition > Globals.Terrain.Height(play.Progress) + 100);
                // One frame with no keys held before the score is read, so thrust has stopped.
                g.Frames(1);
                float score = play.Score;
                // Gravity brings the board down; on the update it lands it eases halfway to the slope.
                bool landed = false;
                // The cap of 300 updates (5 s) stops the loop if the board never lands.
                for (int i = 0; i < 300 && !landed; i++)
                {
                    float rotation = Globals.PlayerRotation;
                    play.UpdatePlayer(Frame);
                    // The board rests 50 above the terrain; landing sets the position exactly to
                    // this floor, so the exact equality below marks the landing update.
                    float floor = Globals.Terrain.Height(play.Progress) + 50;
                    Assert.True(Globals.PlayerPosition >= floor);
                    landed = Globals.PlayerPosition == floor;
                    // Slope from heights 50 either side: heights 120 behind and 100 ahead give
                    // atan2(20, 100) ≈ 0.197 rad.
                    float slope = (float)Math.Atan2(Globals.Terrain.Height(play.Progress - 50) - Globals.Terrain.Height(play.Progress + 50), 100);
                    // Example: rotation 0 and slope 0.2 must give 0.1, to 4 decimals.
                    if (landed)
                        Assert.Equal(rotation + (slope - rotation) * 0.5f, Globals.PlayerRotation, 4);
                }
                Assert.True(landed);
                Assert.True(play.Score > score);
                g.Frames(1);
                // Dark pixels in the top-left strip are read as the Lives text of the HUD.
                Assert.True(g.Pixels().Any(new Rectangle(0, 0, 200, 30), c => c.R < 40 && c.G < 40 && c.B < 40), "the HUD's Lives");
            });
        }

        [Fact]
        public void RightShiftFiresABulletAlongTheBoardsFacing()
        {
            g.Run(() =>
            {
                var play = g.Play();
                g.Frames(20, Keys.LeftShift);
                // After 20 frames of thrust the board is in the air; the next frame holds both
                // Shifts, and RightShift fires.
                g.Frames(1, Keys.LeftShift, Keys.RightShift);
                float rotation = Globals.PlayerRotation;
                var bullet = Assert.Single(play.FriendlyBullets);
                // Velocity is 5 along (cos, −sin) of the rotation; rotation 0 gives (5, 0),
                // checked to 3 decimals.
                Assert.Equal(5 * (float)Math.Cos(rotation), bullet.Velocity.X, 3);
                Assert.Equal(-5 * (float)Math.Sin(rotation), bullet.Velocity.Y, 3);
            });
        }

        [Fact]
        public void BuildingsAndRocketWavesSpawnAheadAndD6KillsTheBoard()
        {
            g.Run(() =>
            {
                var play = g.Play();
                // Zero distances make the next update spawn a building and a rocket wave at
                // Progress 5000.
                play.Progress = 5000;
                play.DistanceToNextBuilding = 0;
                play.DistanceToNextRocket = 0;
                g.Frames(1);
                // Spawned 500 units ahead of the board, then moved once: blocks by the scroll,
                // rockets at 2 units per ms.
                float dd = 0.5f * (float)Frame.ElapsedGameTime.TotalMilliseconds;
                float first = play.Buildings.Min(b => b.Position.X);
                // dd is 0.5 × 16.67 ≈ 8.33, so the nearest block sits at 500 − 8.33 ≈ 491.67.
                Assert.Equal(500 - dd, first, 2);
                // Block count from the spread of X positions in 64-unit steps: a spread of 128
                // gives 3 blocks.
                int w = (int)Math.Round((play.Buildings.Max(b => b.Position.X) - first) / 64) + 1;
                float px = play.Progress + 500;
                // The lowest block stands on the lowest terrain under the building plus one more
                // block width, px to px + (w + 1) × 64.
                Assert.Equal(Globals.Terrain.MinHeight(px, px + (w + 1) * 64), play.Buildings.Min(b => b.Position.Y), 1);
                Assert.Equal(2, play.Rockets.Count);
                Assert.All(play.Rockets, r =>
                {
                    // Adding back 4 × dd (≈ 33.3, one frame at 2 units per ms) gives the spawn
                    // offset; 499.99 allows for float rounding.
                    float ahead = r.Position.X + 4 * dd;
                    Assert.InRange(ahead, 499.99, 600);
                    // Each rocket starts 400 to 800 above the lowest ground under its 64-unit
                    // span.
                    Assert.InRange(r.Position.Y - Globals.Terrain.MinHeight(play.Progress + ahead, play.Progress + ahead + 64), 399.99, 799.01);
                });
                // D6 kills the board: from 3 lives to 2, dormant and invincible.
                g.Press(Keys.D6);
                Assert.Equal(2, play.Lives);
                Assert.True(play.PlayerDormant);
                Assert.True(play.InvincibilityTimer > 0);
            });
        }

        [Fact]
        public void EscapeOpensThePauseMenuOverTheFrozenGameAndClosesIt()
        {
            g.Run(() =>
            {
                var play = g.Play();
                g.Press(Keys.Escape);
                Assert.Same(Globals.PauseMenu, GameModeManager.TopMenu());
                float progress = play.Progress;
                // Five frames under the pause menu must leave Progress unchanged, while the frozen
                // game is still drawn with PAUSED over it.
                g.Frames(5);
                Assert.Equal(progress, play.Progress);
                Assert.True(g.Pixels().Any(new Rectangle(500, 150, 280, 50), c => c.R > 200 && c.G > 200 && c.B > 200), "PAUSED");
                g.Press(Keys.Escape);
                // A second Escape pops the pause menu and leaves play on top.
                Assert.Same(play, GameModeManager.TopMenu());
            });
        }

        [Fact]
        public void GameplayReachesTheScreenPixelatedWithTheTerrainDrawn()
        {
            g.Run(() =>
            {
                g.Play();
                g.Frames(5);
                // Rows start at y = 64, below the HUD; offset i gives (i % 4, i / 4) inside a
                // block, so i = 6 checks (x + 2, y + 1).
                var pixels = g.Pixels();
                // Below the HUD, every 4x4 block of the frame is one colour.
                for (int y = 64; y < 720; y += 4)
                    for (int x = 0; x < 1280; x += 4)
                        for (int i = 0; i < 16; i++)
                            Assert.Equal(pixels.At(x, y), pixels.At(x + i % 4, y + i / 4));
                Assert.Contains(Color.CornflowerBlue, pixels);
                // Green ground and dark outline pixels must both appear below the HUD band.
                Assert.True(pixels.Any(new Rectangle(0, 64, 1280, 656), c => c.G > 120 && c.R < 110 && c.B < 80), "ground");
                Assert.True(pixels.Any(new Rectangle(0, 64, 1280, 656), c => c.R < 40 && c.G < 40 && c.B < 40), "outline");
            });
        }
    }
}
