/*
 * Tests each job the library does for a game built on it, using the shared example game that the
 * Library collection's fixture runs on its single UI thread. Most tests wrap their body in g.Run
 * so it executes on that thread, then drive the game with Home, Press and Frames, which feed keys
 * through the platform keyboard state so screens read them as a player's input. The fixture, the
 * screen stack and static handlers persist from one test to the next, so each test starts from
 * Home and puts back any global it changes. Probe and SoundProbe record what the library calls on
 * them, and Library holds helpers for fixed timing, reflection and offscreen rendering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using IxsaTix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>A screen that counts what the stack does with it.</summary>
    public class Probe : GameMode
    {
        /// <summary>
        /// When true the probe reports itself exclusive, which decides where drawing starts in the
        /// draw-order test; set it false to let the screens below it draw too.
        /// </summary>
        public bool Exclusive = true;
        /// <summary>
        /// Counters bumped by the overrides below; tests compare them after pushes, pops and
        /// frames, so a screen pushed, then covered and uncovered, shows Enters 2 and Exits 1.
        /// </summary>
        public int Updates, Draws, Enters, Exits;
        public override bool IsExclusive() { return Exclusive; }
        public override void Update(GameTime gameTime) { Updates++; }
        public override void Draw(GameTime gameTime) { Draws++; }
        public override void EnterState() { Enters++; }
        public override void ExitState() { Exits++; }
    }

    public class SoundProbe : MenuSoundEvents
    {
        /// <summary>
        /// Sound names in call order; moves are written with the old index, then the new one, as
        /// "up 1&gt;0", so a test can compare the whole sequence in one assertion.
        /// </summary>
        public List<string> Heard = new List<string>();
        public override void TriggerMenuSelect() { Heard.Add("select"); }
        public override void TriggerMenuCancel() { Heard.Add("cancel"); }
        public override void TriggerMenuUp(int OldIndex, int NewIndex, int NumIndices) { Heard.Add("up " + OldIndex + ">" + NewIndex); }
        public override void TriggerMenuDown(int OldIndex, int NewIndex, int NumIndices) { Heard.Add("down " + OldIndex + ">" + NewIndex); }
    }

    static class Library
    {
        /// <summary>
        /// Total time is zero and elapsed time is exactly s, so a call such as Update(Seconds(0.3))
        /// advances the receiver by 0.3 seconds whatever the game's real clock says.
        /// </summary>
        public static GameTime Seconds(double s) { return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(s)); }

        public static string MessageOf(MessageBoxScreen box)
        {
            // Reads the private MyMessage field by reflection, so tests see a box's whole text,
            // including the prompt appended after [DefaultColor][BREAK].
            return ((PrettyString)typeof(MessageBoxScreen).GetField("MyMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box)).Text;
        }

        /// <summary>Draws into a 1280x720 target and returns its pixels (game thread only).</summary>
        public static Color[] Render(Action draw)
        {
            // The target is disposed when the method returns, so the pixels are copied out before
            // that.
            using (var target = new RenderTarget2D(SharedGlobals.GraphicsDevice, 1280, 720))
            {
                SharedGlobals.GraphicsDevice.SetRenderTarget(target);
                // Clearing to transparent means any pixel with alpha above zero was put there by
                // the callback, which is what Drawn relies on.
                SharedGlobals.GraphicsDevice.Clear(Color.Transparent);
                UIHelper.Begin();
                draw();
                UIHelper.End();
                // Unsetting the target sends later frames back to the back buffer.
                SharedGlobals.GraphicsDevice.SetRenderTarget(null);
                var pixels = new Color[1280 * 720];
                target.GetData(pixels);
                return pixels;
            }
        }

        /// <summary>The smallest rectangle holding every drawn pixel.</summary>
        public static Rectangle Drawn(this Color[] pixels)
        {
            // Starts from an inverted box so the first drawn pixel sets all four edges. If no
            // pixel has alpha, these values stay and the result is (1280, 720, -1280, -720).
            int left = 1280, top = 720, right = -1, bottom = -1;
            for (int i = 0; i < pixels.Length; i++)
                if (pixels[i].A > 0)
                {
                    // In a row-major buffer 1280 wide, index i is column i % 1280 and row i /
                    // 1280; index 129410 is column 130, row 101.
                    left = Math.Min(left, i % 1280); right = Math.Max(right, i % 1280);
                    top = Math.Min(top, i / 1280); bottom = Math.Max(bottom, i / 1280);
                }
            // The edges are inclusive, hence the +1: a single drawn pixel at (5, 7) gives a 1x1
            // rectangle at (5, 7).
            return new Rectangle(left, top, right - left + 1, bottom - top + 1);
        }
    }

    /// <summary>One test a library job, called from a game of one's own (the README's example).</summary>
    [Collection("Library")]
    public class LibraryJobsTests
    {
        /// <summary>
        /// The fixture is shared by every test in the Library collection, so its game and the
        /// static screen stack carry over between tests.
        /// </summary>
        readonly LibraryFixture g;
        public LibraryJobsTests(LibraryFixture fixture) { g = fixture; }

        [Fact]
        public void GameBaseLoadsSharedContentPushesTheCallersScreenAndQuitsOnRequest()
        {
            g.Run(() =>
            {
                // The first screen after the game's first frame must be the loading screen; the
                // fixture then ran frames until it gave way.
                Assert.IsType<LoadingScreen>(g.FirstScreen);
                g.Home();
                Assert.Same(g.Game.MainMenu, GameModeManager.TopMenu());
                Assert.Equal(1280, g.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.NotNull(SharedGlobals.Silence);
                Assert.Equal(1, SharedGlobals.WhitePixel.Width);
                Assert.True(SharedGlobals.LargeMenuFont.LineSpacing > SharedGlobals.MenuFont.LineSpacing);
                Assert.True(SharedGlobals.MenuFont.LineSpacing > SharedGlobals.SmallMenuFont.LineSpacing);
                Assert.NotNull(SharedGlobals.ButtonFont);
                Assert.NotNull(SharedGlobals.ButtonFontOld);
                Assert.All(SharedGlobals.GuideIcons, Assert.NotNull);
                Assert.Contains(g.Game.Components, c => c is Microsoft.Xna.Framework.GamerServices.GamerServicesComponent);
                // Raising the flag and running one frame makes the game ask the platform to quit.
                // The flag is cleared before the check so later frames don't ask again, and
                // Exiting clears the platform's own flag so the shared game keeps running.
                SharedGlobals.GameQuitRequested = true;
                g.Frames(1);
                SharedGlobals.GameQuitRequested = false;
                Assert.True(g.Exiting());
            });
        }

        [Fact]
        public void TheScreenStackPushesPopsAndPopsToAScreen()
        {
            g.Run(() =>
            {
                g.Home();
                Probe a = new Probe(), b = new Probe();
                // Pushing b over a gives a one exit; popping b gives a its second entry, the first
                // having come with its own push.
                GameModeManager.PushMenu(a);
                GameModeManager.PushMenu(b);
                Assert.Same(b, GameModeManager.TopMenu());
                Assert.Equal(1, a.Exits);
                GameModeManager.PopMenu();
                Assert.Same(a, GameModeManager.TopMenu());
                Assert.Equal(2, a.Enters);
                GameModeManager.PushMenu(b);
                // PopToMenu removes b and a down to the main menu, which is b's second exit.
                GameModeManager.PopToMenu(g.Game.MainMenu);
                Assert.Same(g.Game.MainMenu, GameModeManager.TopMenu());
                Assert.Equal(2, b.Exits);
            });
        }

        [Fact]
        public void TheMenuMovesSelectsWithSoundsAndCancels()
        {
            g.Run(() =>
            {
                g.Home();
                var sounds = new SoundProbe();
                // MenuEventManager.Handler is static, so the finally below puts a plain handler
                // back for the tests that follow.
                MenuEventManager.Handler = sounds;
                try
                {
                    // The main menu holds Play, then Quit: one Down moves from index 0 to 1, and
                    // Enter on Quit pushes the quit box.
                    g.Press(Keys.Down);
                    Assert.Equal(1, g.Game.MainMenu.Menu.MenuItemIndex);
                    g.Press(Keys.Enter);
                    Assert.Same(g.Game.QuitBox, GameModeManager.TopMenu());
                    // Escape cancels a YesNo box; the expected sound list shows this cancel adds
                    // nothing, while the plain menu's Escape below adds "cancel".
                    g.Press(Keys.Escape);
                    Assert.Same(g.Game.MainMenu, GameModeManager.TopMenu());
                    g.Press(Keys.Up);
                    Assert.Equal(new[] { "down 0>1", "select", "up 1>0" }, sounds.Heard);
                    // Looks for near-white pixels in the region where the main menu's items are
                    // drawn.
                    Assert.True(g.Pixels().Any(new Rectangle(0, 260, 760, 110), c => c.R > 200 && c.G > 200 && c.B > 180), "the items");
                    // A menu screen with no items still pops itself on Escape and plays the cancel
                    // sound.
                    var top = new MenuScreen("TOP");
                    GameModeManager.PushMenu(top);
                    g.Press(Keys.Escape);
                    Assert.Same(g.Game.MainMenu, GameModeManager.TopMenu());
                    Assert.Equal("cancel", sounds.Heard.Last());
                }
                finally
                {
                    MenuEventManager.Handler = new MenuSoundEvents();
                }
            });
        }

        [Fact]
        public void AMessageBoxShowsItsPromptAndAcceptingRunsTheHandler()
        {
            g.Run(() =>
            {
                g.Home();
                g.Press(Keys.Down);
                g.Press(Keys.Enter);
                var box = g.Game.QuitBox;
                // The box's text is the message, then [DefaultColor][BREAK], then the YesNo
                // prompt.
                Assert.Equal(CommonMessages.ConfirmExitGame + "[DefaultColor][BREAK][A] Yes   [B]No", Library.MessageOf(box));
                Assert.True(g.Pixels().Any(new Rectangle(230, 130, 820, 460), c => c.R > 200 && c.G > 200 && c.B > 200));
                // Enter accepts, so the OnMessageAccepted handler set by the example raises the
                // quit flag; the release frame that Press runs afterwards also asks the platform
                // to quit, which Exiting clears below.
                g.Press(Keys.Enter);
                Assert.True(SharedGlobals.GameQuitRequested);
                SharedGlobals.GameQuitRequested = false;
                g.Exiting();
                Assert.Same(g.Game.MainMenu, GameModeManager.TopMenu());
                // Puts the main menu's selection back on Play, since the menu test expects a
                // single Down to reach index 1.
                g.Press(Keys.Up);
            });
        }

        [Fact]
        public void ATimedNotifyShowsForItsGameTimeThenCallsBack()
        {
            g.Run(() =>
            {
                g.Home();
                bool done = false;
                // The [Red] tag colours "ready"; the pixel check below looks for strongly red
                // pixels in the region where the notice draws its text.
                var notify = new FullScreenTimedNotify("Get [Red]ready[/Red]!", 0.5f, m => done = true);
                GameModeManager.PushMenu(notify);
                g.Frames(1);
                Assert.True(g.Pixels().Any(new Rectangle(192, 252, 896, 216), c => c.R > 200 && c.G < 60 && c.B < 60), "red text");
                // Update is driven by hand in fixed steps: 0.3 s is under the 0.5 s duration,
                // while 0.3 + 0.3 = 0.6 s is past it, so the callback runs and the notice pops
                // itself.
                notify.Update(Library.Seconds(0.3));
                Assert.False(done);
                notify.Update(Library.Seconds(0.3));
                Assert.True(done);
                Assert.Same(g.Game.MainMenu, GameModeManager.TopMenu());
            });
        }

        [Fact]
        public void AWaitDialogStaysUntilTheOperationCompletesThenPopsAndCallsBack()
        {
            g.Run(() =>
            {
                g.Home();
                var operation = new TaskCompletionSource<int>();
                GameMode completed = null;
                // The dialog watches a task that hasn't finished; two frames leave it on top with
                // no callback.
                var wait = new AnimatedWaitDialog(operation.Task, "Working...") { OnOperationCompleted = m => completed = m };
                GameModeManager.PushMenu(wait);
                g.Frames(2);
                Assert.Same(wait, GameModeManager.TopMenu());
                Assert.Null(completed);
                // Once the task has a result, a single frame pops the dialog and hands it to
                // OnOperationCompleted.
                operation.SetResult(1);
                g.Frames(1);
                Assert.Same(wait, completed);
                Assert.Same(g.Game.MainMenu, GameModeManager.TopMenu());
            });
        }

        [Fact]
        public void TheStorageScreenHandsBackTheChosenDevice()
        {
            g.Run(() =>
            {
                g.Home();
                GameMode completed = null;
                // One frame is enough here: the screen finds a connected device, calls back with
                // itself and pops.
                var choose = new ChooseStorageDeviceScreen(PlayerIndex.One, m => completed = m);
                GameModeManager.PushMenu(choose);
                g.Frames(1);
                Assert.Same(choose, completed);
                Assert.True(choose.FoundStorageDevice.IsConnected);
                Assert.Same(g.Game.MainMenu, GameModeManager.TopMenu());
            });
        }

        [Fact]
        public void TheKeyboardScreenHandsBackTheTypedText()
        {
            g.Run(() =>
            {
                g.Home();
                // Console.In is process-wide, so the original reader is kept and put back in
                // finally; the entry screen's text comes from this reader.
                TextReader stdin = Console.In;
                Console.SetIn(new StringReader("Canyon Run\n"));
                try
                {
                    GameMode completed = null;
                    var entry = new KeyboardEntryScreen(PlayerIndex.One, "Map", "Name your map", "Untitled") { OnOperationCompleted = m => completed = m };
                    GameModeManager.PushMenu(entry);
                    // Runs up to 100 frames because the entry may take more than one frame to
                    // finish; if it still hasn't completed, the assertion below fails.
                    for (int i = 0; i < 100 && completed == null; i++)
                        g.Frames(1);
                    Assert.Same(entry, completed);
                    Assert.Equal("Canyon Run", entry.MyMapName);
                    Assert.Same(g.Game.MainMenu, GameModeManager.TopMenu());
                }
                finally
                {
                    Console.SetIn(stdin);
                }
            });
        }

        [Fact]
        public void TheTitleDrawsItsBackdropAndPromptAndStartsOnAPress()
        {
            g.Run(() =>
            {
                g.Home();
                GameMode started = null;
                // Any texture serves as the title's image here; the test checks a backdrop pixel
                // and a white prompt region, then the start callback.
                var title = new TitleScreenThingy(SharedGlobals.GuideIcons[0], m => started = m);
                GameModeManager.PushMenu(title);
                g.Frames(1);
                var pixels = g.Pixels();
                // The backdrop must be mid grey at (1000, 600).
                Assert.Equal(new Color(127, 127, 127), pixels.At(1000, 600));
                Assert.True(pixels.Any(new Rectangle(320, 200, 300, 40), c => c.R > 230 && c.G > 230 && c.B > 230));
                // Space starts the title from the keyboard, which the test expects to make player
                // one the active player.
                g.Press(Keys.Space);
                Assert.Same(title, started);
                Assert.Equal(PlayerIndex.One, SharedGlobals.ActivePlayerIndex);
            });
        }

        [Fact]
        public void InputStateTellsNewPressesFromHeldKeys()
        {
            g.Run(() =>
            {
                g.Home();
                // Holding A for one frame is a new press; holding it into a second frame makes it
                // held but no longer new; a frame with no keys releases it.
                g.Frames(1, Keys.A);
                Assert.True(SharedGlobals.IM.IsNewKeyPress(Keys.A));
                Assert.True(SharedGlobals.IM.IsKeyDown(Keys.A, PlayerIndex.One));
                g.Frames(1, Keys.A);
                Assert.False(SharedGlobals.IM.IsNewKeyPress(Keys.A));
                Assert.True(SharedGlobals.IM.IsKeyDown(Keys.A));
                g.Frames(1);
                Assert.False(SharedGlobals.IM.IsKeyDown(Keys.A));
            });
        }

        [Fact]
        public void PrettyStringDrawsItsTaggedColours()
        {
            g.Run(() =>
            {
                // Plain text draws white and the [Lime] run draws lime, so both colours must
                // appear in the rendered pixels.
                var text = new PrettyString("plain [Lime]green[/Lime] plain");
                Predicate<Color> lime = c => c.G > 200 && c.R < 60 && c.B < 60;
                var pixels = Library.Render(() => text.DrawBoxed(0, 0, 1280, 720));
                Assert.Contains(pixels, lime);
                Assert.Contains(pixels, c => c.R > 200 && c.G > 200 && c.B > 200);
                // An unknown tag stays as text, and the tags after it still apply.
                var unknown = new PrettyString("[Nope] [Lime]green");
                Assert.Contains(Library.Render(() => unknown.DrawBoxed(0, 0, 1280, 720)), lime);
            });
        }

        [Fact]
        public void LayoutContainersPlaceTheirElements()
        {
            g.Run(() =>
            {
                // Bottom alignment lines elements up on their lower edges. The size is the widths
                // added, 10 + 20 = 30, by the tallest height, 40. Drawn at (100, 100), the glyph
                // follows the 10-wide spacer at x 110 and sits at y 100 + 40 - 10 = 130. The
                // spacer draws nothing, so the drawn box is just the glyph.
                var row = new UIHorizontalContainer(UIHorizontalContainer.Alignment.Bottom);
                row.Elements.Add(new UISpacer(10, 40));
                row.Elements.Add(new UIGlyph(20, 10, SharedGlobals.WhitePixel));
                Assert.Equal(new Vector2(30, 40), row.GetSize());
                var pixels = Library.Render(() => row.Draw(UIHelper.Batch, new Vector2(100, 100)));
                Assert.Equal(new Rectangle(110, 130, 20, 10), pixels.Drawn());
            });
        }

        [Fact]
        public void AnimatedSpriteDrawsTheCurrentCellAndEndsItsOneShot()
        {
            g.Run(() =>
            {
                // Two cells of 2x2 texels, so sampling in a cell's middle takes its colour alone.
                var cells = new Texture2D(SharedGlobals.GraphicsDevice, 4, 2);
                // Row-major, each row is red, red, blue, blue, so the left 2x2 block is red and
                // the right one blue.
                cells.SetData(new[] { Color.Red, Color.Red, Color.Blue, Color.Blue, Color.Red, Color.Red, Color.Blue, Color.Blue });
                var sheet = new SpriteSheet();
                // Makes a 2x1 grid of those cells. The timings below fit four cells a second: 0.3
                // s moves to the blue cell, and the two-cell boom run ends between 0.4 s and 0.6
                // s.
                sheet.AddPage(cells, 2, 1, 4);
                var sprite = new AnimatedSprite("idle");
                sprite.AddSheet("idle", sheet);
                sprite.AddSheet("boom", sheet);
                int ended = 0;
                sprite.PlayEnd += (s, e) => ended++;
                Func<Color> drawn = () => Library.Render(() => sprite.Draw(UIHelper.Batch, new Vector2(50, 50), 0, 10, Color.White, false, 1, Matrix.Identity, false)).At(50, 50);
                Assert.Equal(Color.Red, drawn());
                sprite.Update(Library.Seconds(0.3), 1);
                Assert.Equal(Color.Blue, drawn());
                // Playing a sheet other than the default makes the sprite busy until its one-shot
                // run ends, which raises PlayEnd once.
                sprite.Play("boom");
                Assert.True(sprite.IsBusy);
                sprite.Update(Library.Seconds(0.4), 1);
                Assert.Equal(0, ended);
                sprite.Update(Library.Seconds(0.2), 1);
                Assert.Equal(1, ended);
                Assert.False(sprite.IsBusy);
            });
        }

        [Fact]
        public void SoundEffectsPlayAtTheGlobalVolume()
        {
            g.Run(() =>
            {
                // The test passes if none of these calls throws, across each overload and a null
                // sound; the volume goes back to 100 for later tests.
                SFX.GlobalEffectVolume = 50;
                SFX.Play(SharedGlobals.Silence);
                SFX.Play(SharedGlobals.Silence, 0.8f);
                SFX.Play(SharedGlobals.Silence, 0.8f, 0.5f);
                SFX.Play(SharedGlobals.Silence, 0.8f, 2f, -3f);
                SFX.Play(null);
                SFX.GlobalEffectVolume = 100;
            });
        }

        [Fact]
        public void TheDispatcherRunsAnActionAfterItsDelayOfGameTime()
        {
            g.Run(() =>
            {
                int ran = 0;
                // Delay of 0.1 s: 0.05 s is not enough, while 0.05 + 0.06 = 0.11 s is, so the
                // action runs once.
                SharedGlobals.Dispatcher.Invoke(game => ran++, 0.1f);
                SharedGlobals.Dispatcher.Update(Library.Seconds(0.05));
                Assert.Equal(0, ran);
                SharedGlobals.Dispatcher.Update(Library.Seconds(0.06));
                Assert.Equal(1, ran);
                // An action that invokes itself again runs once per update.
                Action<Game> again = null;
                // A self-scheduling action runs once per update: the first update takes ran from 1
                // to 2 and schedules it again, and the second takes it to 3, where it stops
                // rescheduling.
                again = game => { if (++ran < 3) SharedGlobals.Dispatcher.Invoke(again); };
                SharedGlobals.Dispatcher.Invoke(again);
                SharedGlobals.Dispatcher.Update(Library.Seconds(0.016));
                Assert.Equal(2, ran);
                SharedGlobals.Dispatcher.Update(Library.Seconds(0.016));
                Assert.Equal(3, ran);
            });
        }

        [Fact]
        public void ProfilesFollowTheGamerThatGamerServicesSignIn()
        {
            g.Run(() =>
            {
                // Only player one is expected to have a signed-in profile in this process.
                Assert.NotNull(g.Game.Profiles.GetProfileForPlayerIndex(PlayerIndex.One));
                Assert.Null(g.Game.Profiles.GetProfileForPlayerIndex(PlayerIndex.Two));
            });
        }

        [Fact]
        public void CommonMessagesComeFromTheEmbeddedResource()
        {
            // Needs no game, so it runs outside g.Run. It expects 44 public static string
            // properties, each with a non-empty value.
            var strings = typeof(CommonMessages).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)).ToList();
            Assert.Equal(44, strings.Count);
            Assert.All(strings, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name));
            Assert.Equal("OK", CommonMessages.DialogOK);
            Assert.Equal("It belongs to a profile with gamertag '{0}'.", CommonMessages.NoProfileGamertag2);
        }
    }
}
