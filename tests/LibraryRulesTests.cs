/*
 * Tests the library's rules in detail. InputAndLayoutRulesTests works on plain objects with no
 * game: input states built by hand, containers measured with Spot elements, and animation stepped
 * with fixed GameTime values. LibraryRulesTests joins the Library collection and runs on the
 * shared fixture's thread through g.Run, covering the screen stack, menu items, dialogs, text
 * measuring and drawing, the dispatcher, window sizing and the storage and keyboard screens. Tests
 * that change a shared global, such as the guide's trial flag, the console's input or the back
 * buffer size, restore it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IxsaTix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Tests
{
    public class PulseProbe : UIPulsatingLabel
    {
        /// <summary>
        /// Pulses between black and white at the rate π given to the base constructor; font and
        /// text are empty because only the colour is read.
        /// </summary>
        public PulseProbe() : base(null, "", Color.Black, Color.White, (float)Math.PI) { }
        /// <summary>
        /// Exposes the base class's current colour so the pulse test can read it.
        /// </summary>
        public Color Now { get { return MyFontColor; } }
    }

    /// <summary>An element of a fixed size that remembers where it was drawn.</summary>
    public class Spot : UIElement
    {
        readonly Vector2 size;
        public Vector2 DrawnAt;
        public Spot(float w, float h) { size = new Vector2(w, h); }
        /// <summary>
        /// Drawing only records the position, so container tests can check placement without a
        /// sprite batch, which is why they pass null.
        /// </summary>
        public override void Draw(SpriteBatch batch, Vector2 position) { DrawnAt = position; }
        public override Vector2 GetSize() { return size; }
    }

    public class InputAndLayoutRulesTests
    {
        /// <summary>
        /// A pad state with no stick or trigger input and only the given buttons pressed.
        /// </summary>
        static GamePadState Pad(params Buttons[] buttons) { return new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons); }

        [Fact]
        public void PadPressesCountForTheirPlayerAndForAnyPlayerOnlyOnTheFirstFrame()
        {
            var input = new InputState();
            // Slot 1 is player two; every other slot and all last states keep their defaults, so
            // the A press counts as new.
            input.CurrentGamePadStates[1] = Pad(Buttons.A, Buttons.DPadDown);
            PlayerIndex who;
            Assert.True(input.IsNewButtonPress(Buttons.A, PlayerIndex.Two));
            Assert.False(input.IsNewButtonPress(Buttons.A, PlayerIndex.One));
            // A null player means any player, and the out parameter reports which one pressed,
            // here Two.
            Assert.True(input.IsNewButtonPress(Buttons.A, null, out who));
            Assert.Equal(PlayerIndex.Two, who);
            Assert.True(input.IsMenuSelect(null, out who));
            Assert.Equal(PlayerIndex.Two, who);
            Assert.True(input.IsMenuDown());
            Assert.False(input.IsMenuDown(PlayerIndex.Three));
            // Copying the current state into the last one makes A held rather than new.
            input.LastGamePadStates[1] = input.CurrentGamePadStates[1];
            Assert.False(input.IsNewButtonPress(Buttons.A));
            Assert.True(input.IsButtonDown(Buttons.A));
            Assert.False(input.IsButtonDown(Buttons.A, PlayerIndex.Four));
        }

        [Fact]
        public void MenuActionsMapTheirKeysAndButtons()
        {
            var input = new InputState();
            // Keyboard slot 0 is player one, holding Escape and Left; pad slot 2 is player three,
            // with Back pressed, the d-pad's right direction pressed and the left stick at (0.5,
            // -1).
            input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Escape, Keys.Left);
            input.CurrentGamePadStates[2] = new GamePadState(new GamePadThumbSticks(new Vector2(0.5f, -1), Vector2.Zero), new GamePadTriggers(), new GamePadButtons(Buttons.Back), new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed));
            Assert.True(input.IsMenuCancel(PlayerIndex.One));
            Assert.True(input.IsPauseGame(PlayerIndex.One));
            Assert.True(input.IsMenuLeft(PlayerIndex.One));
            Assert.False(input.IsMenuSelect(PlayerIndex.One));
            // Back counts as cancel and pause on the pad, as Escape does on the keyboard.
            Assert.True(input.IsMenuCancel(PlayerIndex.Three));
            Assert.True(input.IsPauseGame(PlayerIndex.Three));
            Assert.True(input.IsMenuRight(PlayerIndex.Three));
            // Nothing holds up: the stick points down and neither the keyboard nor the d-pad
            // presses up.
            Assert.False(input.IsMenuUp());
            Assert.Equal(new Vector2(0.5f, -1), input.GetLeftThumbsticks(PlayerIndex.Three));
        }

        [Fact]
        public void ContainersAddUpAndAlignTheirElements()
        {
            Spot wide = new Spot(100, 10), narrow = new Spot(60, 30);
            var column = new UIVerticalContainer(UIVerticalContainer.Alignment.Center);
            column.Elements.Add(wide);
            column.Elements.Add(narrow);
            // A column is as wide as its widest element and as tall as the heights added: 100 by
            // 10 + 30 = 40. Centred at (5, 5), narrow goes below wide at y 15 and in by (100 - 60)
            // / 2 = 20, at x 25.
            Assert.Equal(new Vector2(100, 40), column.GetSize());
            column.Draw(null, new Vector2(5, 5));
            Assert.Equal(new Vector2(5, 5), wide.DrawnAt);
            Assert.Equal(new Vector2(25, 15), narrow.DrawnAt);

            var right = new UIVerticalContainer(UIVerticalContainer.Alignment.Right);
            right.Elements.AddRange(new[] { wide, narrow });
            right.Draw(null, Vector2.Zero);
            // Right alignment pushes narrow over by 100 - 60 = 40.
            Assert.Equal(new Vector2(40, 10), narrow.DrawnAt);

            var row = new UIHorizontalContainer(UIHorizontalContainer.Alignment.Center);
            row.Elements.AddRange(new UIElement[] { wide, new UISpacer(7, 0), narrow });
            // Widths add to 100 + 7 + 60 = 167 and the height is the tallest, 30. Centring puts
            // wide at y (30 - 10) / 2 = 10, and narrow follows wide and the spacer at x 107. An
            // empty container measures zero.
            Assert.Equal(new Vector2(167, 30), row.GetSize());
            row.Draw(null, Vector2.Zero);
            Assert.Equal(new Vector2(0, 10), wide.DrawnAt);
            Assert.Equal(new Vector2(107, 0), narrow.DrawnAt);
            Assert.Equal(Vector2.Zero, new UIHorizontalContainer(UIHorizontalContainer.Alignment.Top).GetSize());
        }

        [Fact]
        public void APulsatingLabelSwingsBetweenItsColours()
        {
            var label = new PulseProbe();
            // In fixed steps the colour is white at 0 s, black after 1 s, and at the third step of
            // 0.5 s midway grey, 127 per channel.
            label.Update(Library.Seconds(0));
            Assert.Equal(Color.White, label.Now);
            label.Update(Library.Seconds(1));
            Assert.Equal(Color.Black, label.Now);
            label.Update(Library.Seconds(0.5));
            Assert.Equal(new Color(127, 127, 127), label.Now);
        }

        [Fact]
        public void SpriteSheetsStepFramesByTheirRateAndWrapPages()
        {
            var sheet = new SpriteSheet();
            // The figures in this test fit a first page of 3x2 cells at ten a second and a second
            // of 2x2 cells at eight: 6/10 + 4/8 = 0.6 + 0.5 = 1.1 s.
            sheet.AddPage(null, 3, 2, 10);
            sheet.AddPage(null, 2, 2, 8);
            Assert.Equal(1.1f, sheet.Duration, 4);
            var state = new SpriteSheet.AnimationState();
            // Worked through: 0.25 s at ten a second reaches cell 2; 0.4 s at half speed adds two
            // cells, to 4; 0.2 s adds two more, past the page's last cell 5, so it moves to page
            // 1, cell 0; 0.5 s at eight a second passes that page's four cells and wraps to page
            // 0.
            sheet.Update(state, Library.Seconds(0.25), 1);
            Assert.Equal(2, state.m_cellIndex);
            sheet.Update(state, Library.Seconds(0.4), 0.5f);
            Assert.Equal(4, state.m_cellIndex);
            sheet.Update(state, Library.Seconds(0.2), 1);
            Assert.Equal(1, state.m_pageIndex);
            Assert.Equal(0, state.m_cellIndex);
            sheet.Update(state, Library.Seconds(0.5), 1);
            Assert.Equal(0, state.m_pageIndex);
        }

        [Fact]
        public void ALoopingSpriteNeverEndsAndANewDefaultRestarts()
        {
            // With Loop set, ten steps of 0.3 s run three seconds through a one-second sheet
            // without raising PlayEnd, and the sprite stays busy.
            var sheet = new SpriteSheet { Loop = true };
            sheet.AddPage(null, 4, 1, 4);
            var sprite = new AnimatedSprite("idle");
            sprite.AddSheet("spin", sheet);
            sprite.AddSheet("idle", new SpriteSheet());
            int ended = 0;
            sprite.PlayEnd += (s, e) => ended++;
            sprite.Play("spin");
            for (int i = 0; i < 10; i++)
                sprite.Update(Library.Seconds(0.3), 1);
            Assert.Equal(0, ended);
            Assert.True(sprite.IsBusy);
            // Setting DefaultSprite to the name it already has keeps the cell; a different name
            // resets the cell to 0, even though "other" has no sheet.
            sprite.CellIndex = 3;
            sprite.DefaultSprite = "idle";
            Assert.Equal(3, sprite.CellIndex);
            sprite.DefaultSprite = "other";
            Assert.Equal(0, sprite.CellIndex);
        }

        [Fact]
        public void ReplaceAlphaKeepsTheColourAndTruncatesTheAlpha()
        {
            // Half of 255 is 127.5 and the result is 127, so the alpha is truncated rather than
            // rounded; only the alpha changes, never the colour channels.
            Assert.Equal(new Color(255, 0, 0, 127), ColorEx.ReplaceAlpha(Color.Red, 0.5f));
            Assert.Equal(new Color(0, 0, 255, 255), ColorEx.ReplaceAlpha(new Color(0, 0, 255, 10), 1));
        }
    }

    [Collection("Library")]
    public class LibraryRulesTests
    {
        readonly LibraryFixture g;
        public LibraryRulesTests(LibraryFixture fixture) { g = fixture; }

        [Fact]
        public void OnlyTheTopScreenUpdatesAndDrawingStartsAtTheTopmostExclusiveScreen()
        {
            g.Run(() =>
            {
                g.Home();
                // a and b are exclusive and c is not. After one frame only the top screen, c, has
                // updated, while drawing starts at the topmost exclusive screen, b, and goes up,
                // so a is neither updated nor drawn.
                Probe a = new Probe(), b = new Probe(), c = new Probe { Exclusive = false };
                GameModeManager.PushMenu(a);
                GameModeManager.PushMenu(b);
                GameModeManager.PushMenu(c);
                g.Frames(1);
                Assert.Equal(new[] { 0, 0, 1 }, new[] { a.Updates, b.Updates, c.Updates });
                Assert.Equal(new[] { 0, 1, 1 }, new[] { a.Draws, b.Draws, c.Draws });
                var lone = new Probe();
                // lone was never pushed, yet PopToMenu leaves it as the only screen, as the single
                // PopMenu that then empties the stack shows. The next test's Home relies on the
                // same behaviour to bring the main menu back.
                GameModeManager.PopToMenu(lone);
                Assert.Same(lone, GameModeManager.TopMenu());
                GameModeManager.PopMenu();
                Assert.Null(GameModeManager.TopMenu());
            });
        }

        [Fact]
        public void MenusSkipHiddenItemsAndValueItemsClampAndWrap()
        {
            g.Run(() =>
            {
                g.Home();
                var changes = new List<int>();
                var menu = new MenuScreen("VALUES");
                // Starts at 5 within 0 to 10 in steps of 3; the callback logs each new value.
                var number = new UpdateIntegerMenuItem(5, 0, 10, 3, mi => changes.Add(((UpdateIntegerMenuItem)mi).Value));
                var hidden = menu.Menu.Add("Hidden", null);
                hidden.OnIsItemVisible = mi => false;
                var choice = new UpdateEnumerationMenuItem(new List<string> { "a", "b", "c" }, 0, null);
                bool? enabled = null;
                // The boolean item's callback runs when the item is built, so enabled is already
                // true before any key is pressed.
                var toggle = new UpdateBooleanMenuItem("Sound", true, mi => enabled = ((UpdateBooleanMenuItem)mi).Value == 1);
                Assert.True(enabled);
                Assert.Equal("a", choice.Text);
                Assert.Equal("Sound: Enabled", toggle.Text);
                // The menu's order becomes number, hidden, choice, toggle, with number at index 0
                // and selected.
                menu.Menu.MenuItems.Insert(0, number);
                menu.Menu.Add(choice);
                menu.Menu.Add(toggle);
                GameModeManager.PushMenu(menu);

                // 5 + 3 = 8, then 11 clamps to 10, then 7, 4, 1, and -2 clamps to 0.
                foreach (var key in new[] { Keys.Right, Keys.Right, Keys.Left, Keys.Left, Keys.Left, Keys.Left })
                    g.Press(key);
                Assert.Equal(new[] { 8, 10, 7, 4, 1, 0 }, changes);
                // Up at the first item keeps the selection at 0; Down then skips the hidden item
                // and lands on choice.
                g.Press(Keys.Up);
                Assert.Equal(0, menu.Menu.MenuItemIndex);
                g.Press(Keys.Down);
                Assert.Same(choice, menu.Menu.MenuItems[menu.Menu.MenuItemIndex]);
                // The enumeration wraps: Left from "a" goes to "c", Right from "c" goes back to
                // "a", and Enter steps forward to "b".
                g.Press(Keys.Left);
                Assert.Equal(2, choice.Value);
                Assert.Equal("c", choice.Text);
                g.Press(Keys.Right);
                Assert.Equal(0, choice.Value);
                Assert.Equal("a", choice.Text);
                g.Press(Keys.Enter);
                Assert.Equal(1, choice.Value);
                Assert.Equal("b", choice.Text);
                g.Press(Keys.Down);
                // Enter flips the toggle off; Down from the last item stays there; the two Ups
                // skip the hidden item on the way back to number.
                g.Press(Keys.Enter);
                Assert.False(enabled);
                Assert.Equal("Sound: Disabled", toggle.Text);
                g.Press(Keys.Down);
                Assert.Same(toggle, menu.Menu.MenuItems[menu.Menu.MenuItemIndex]);
                g.Press(Keys.Up);
                g.Press(Keys.Up);
                Assert.Same(number, menu.Menu.MenuItems[menu.Menu.MenuItemIndex]);
            });
        }

        /// <summary>
        /// Ok has no cancel, while OkHiddenCancel shows the same prompt as Ok but still cancels on
        /// Escape.
        /// </summary>
        [Theory]
        [InlineData(DialogType.YesNo, "[A] Yes   [B]No", true)]
        [InlineData(DialogType.YesCancel, "[A] Yes   [B]Cancel", true)]
        [InlineData(DialogType.Ok, "[A] OK", false)]
        [InlineData(DialogType.OkHiddenCancel, "[A] OK", true)]
        [InlineData(DialogType.OkCancel, "[A] OK   [B]Cancel", true)]
        public void EachDialogTypeHasItsPromptAndBCancelsWhereItMay(DialogType type, string prompt, bool cancels)
        {
            g.Run(() =>
            {
                g.Home();
                bool cancelled = false;
                var box = new MessageBoxScreen(type, "Sure?") { OnMessageCancelled = m => cancelled = true };
                Assert.Equal("Sure?[DefaultColor][BREAK]" + prompt, Library.MessageOf(box));
                GameModeManager.PushMenu(box);
                // Escape acts as B here; where the type cancels, the handler runs and the box
                // leaves the top of the stack.
                g.Press(Keys.Escape);
                Assert.Equal(cancels, cancelled);
                Assert.Equal(cancels, GameModeManager.TopMenu() != box);
                // SetMessage replaces the whole text, prompt included.
                box.SetMessage("Replaced");
                Assert.Equal("Replaced", Library.MessageOf(box));
            });
        }

        static string NetworkError(Exception e)
        {
            // Builds the error screen by name through reflection, passing the exception; every
            // error box must end with the OK prompt, and the message before it is returned.
            var type = typeof(MessageBoxScreen).Assembly.GetType("IxsaTix.NetworkErrorScreen");
            string text = Library.MessageOf((MessageBoxScreen)Activator.CreateInstance(type, e));
            Assert.EndsWith("[DefaultColor][BREAK][A] OK", text);
            return text.Substring(0, text.IndexOf("[DefaultColor]"));
        }

        [Fact]
        public void NetworkErrorsGetTheMessageOfTheirException()
        {
            g.Run(() =>
            {
                // In trial mode a privilege error reads as the trial message, outside it as the
                // privilege message; finally turns trial mode back on, as the first assertion
                // expects.
                Assert.Equal(CommonMessages.ErrorTrialMode, NetworkError(new GamerPrivilegeException()));
                Guide.IsTrialMode = false;
                try
                {
                    Assert.Equal(CommonMessages.ErrorGamerPrivilege, NetworkError(new GamerPrivilegeException()));
                }
                finally
                {
                    Guide.IsTrialMode = true;
                }
                Assert.Equal(CommonMessages.ErrorSessionFull, NetworkError(new NetworkSessionJoinException(NetworkSessionJoinError.SessionFull)));
                Assert.Equal(CommonMessages.ErrorSessionNotFound, NetworkError(new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound)));
                Assert.Equal(CommonMessages.ErrorSessionNotJoinable, NetworkError(new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotJoinable)));
                Assert.Equal(CommonMessages.ErrorNetworkNotAvailable, NetworkError(new NetworkNotAvailableException()));
                Assert.Equal(CommonMessages.ErrorNetwork, NetworkError(new NetworkException()));
                // An exception of no network kind gets the unknown-error message.
                Assert.Equal(CommonMessages.ErrorUnknown, NetworkError(new InvalidOperationException()));
            });
        }

        [Fact]
        public void PrettyStringTagsChangeFontsAddGlyphsAndBreakLines()
        {
            g.Run(() =>
            {
                SpriteFont font = SharedGlobals.MenuFont;
                float w, h, w2, h2;
                // A limit of 10000 keeps anything from wrapping. Plain text measures as the font
                // does, [BREAK] doubles the height at the same width, [LargeFont] takes the large
                // font's height, [A] is one button-font glyph as wide as "I", and an unknown tag
                // measures as its literal text.
                new PrettyString("word").Measure(out w, out h, 10000);
                Assert.Equal(font.MeasureString("word"), new Vector2(w, h));
                new PrettyString("word[BREAK]word").Measure(out w2, out h2, 10000);
                Assert.Equal(new Vector2(w, 2 * h), new Vector2(w2, h2));
                new PrettyString("[LargeFont]word").Measure(out w2, out h2, 10000);
                Assert.Equal(SharedGlobals.LargeMenuFont.MeasureString("word").Y, h2);
                new PrettyString("[A]").Measure(out w2, out h2, 10000);
                Assert.Equal(SharedGlobals.ButtonFont.MeasureString("I").X, w2);
                new PrettyString("[Nope]").Measure(out w2, out h2, 10000);
                Assert.Equal(font.MeasureString("[Nope]").X, w2);
            });
        }

        [Fact]
        public void PrettyStringWrapsAtWordsToTheBoxWidth()
        {
            g.Run(() =>
            {
                SpriteFont font = SharedGlobals.MenuFont;
                // One pixel more than "alpha beta" fits those two words, so "gamma" wraps onto a
                // second line: the height is two lines and the width stays within the limit.
                float limit = font.MeasureString("alpha beta").X + 1, w, h;
                new PrettyString("alpha beta gamma").Measure(out w, out h, limit);
                Assert.Equal(2 * font.MeasureString("alpha").Y, h);
                Assert.True(w <= limit);
            });
        }

        [Fact]
        public void DrawBoxedAlignsTheTextInsideTheBox()
        {
            g.Run(() =>
            {
                var text = new PrettyString("Aligned");
                // The box spans (100, 100) to (700, 400), centre (400, 250); the ranges allow for
                // the space around glyphs, since Drawn measures ink rather than the text's
                // measured size.
                Rectangle right = Library.Render(() => text.DrawBoxed(100, 100, 600, 300, HAlign.Right, VAlign.Bottom)).Drawn();
                Assert.InRange(right.Right, 690, 700);
                Assert.InRange(right.Bottom, 385, 400);
                Rectangle left = Library.Render(() => text.DrawBoxed(100, 100, 600, 300, HAlign.Left, VAlign.Top)).Drawn();
                Assert.InRange(left.Left, 100, 105);
                Assert.InRange(left.Top, 100, 115);
                Rectangle centre = Library.Render(() => text.DrawBoxed(100, 100, 600, 300)).Drawn();
                Assert.InRange(centre.Center.X, 395, 405);
                Assert.InRange(centre.Center.Y, 240, 260);
            });
        }

        [Fact]
        public void UIHelperDrawsOutlinesFilledBoxesAndLabelsSizes()
        {
            g.Run(() =>
            {
                // The drawn box is exactly the given rectangle, with the outline colour at the
                // corners (10, 20) and (39, 59) and the fill colour inside.
                var pixels = Library.Render(() => UIHelper.DrawFilledBox(10, 20, 30, 40, Color.Red, Color.White));
                Assert.Equal(new Rectangle(10, 20, 30, 40), pixels.Drawn());
                Assert.Equal(Color.White, pixels.At(10, 20));
                Assert.Equal(Color.White, pixels.At(39, 59));
                Assert.Equal(Color.Red, pixels.At(25, 40));
                var label = new UILabel(SharedGlobals.MenuFont, "Hi", Color.White, false, Color.Black);
                // The expected label size is the text's measured size plus two in each direction.
                Assert.Equal(SharedGlobals.MenuFont.MeasureString("Hi") + new Vector2(2, 2), label.GetSize());
                Assert.Equal(new Vector2(16, 8), new UIGlyph(0.5f, 0.25f, SharedGlobals.GuideIcons[0]).GetSize());
            });
        }

        [Fact]
        public void TheDispatcherRunsDueActionsInDelayOrderAndCountsWholeLongFrames()
        {
            g.Run(() =>
            {
                var dispatcher = new Dispatcher(g.Game);
                // Removing the new dispatcher from the game's components leaves the explicit
                // Update below as the only thing that advances it.
                g.Game.Components.Remove(dispatcher);
                var order = new List<string>();
                dispatcher.Invoke(game => order.Add("early"), 0.5f);
                dispatcher.Invoke(game => order.Add("late"), 1.1f);
                dispatcher.Invoke(game => order.Add("now"));
                // One update of 1.25 s passes every delay, and the due actions run in delay order:
                // no delay first, then 0.5 s, then 1.1 s.
                dispatcher.Update(Library.Seconds(1.25));
                Assert.Equal(new[] { "now", "early", "late" }, order);
            });
        }

        [Fact]
        public void UpdateWindowSizeLetterboxesToSixteenByNineWithANinetyPercentSafeZone()
        {
            g.Run(() =>
            {
                try
                {
                    // The window is letterboxed to 16:9. At 1280x1024 the width fits, the height
                    // becomes 720 and it is centred at (1024 - 720) / 2 = 152. At 1920x800 the
                    // height fits, 800 × 16 / 9 ≈ 1422, centred at (1920 - 1422) / 2 = 249. The
                    // safe zone is 90% of that, 1279x720, inset by 5%: 249 + 71 = 320 across and
                    // 40 down.
                    Resize(1280, 1024);
                    Assert.Equal(new Rectangle(0, 152, 1280, 720), SharedGlobals.FixedAspectWindow);
                    Resize(1920, 800);
                    Assert.Equal(new Rectangle(249, 0, 1422, 800), SharedGlobals.FixedAspectWindow);
                    Assert.Equal(new Rectangle(320, 40, 1279, 720), SharedGlobals.ScreenSafeZone);
                }
                finally
                {
                    // Put back in finally so later tests get 1280x720, where the safe zone is
                    // 1152x648 at (64, 36).
                    Resize(1280, 720);
                }
                Assert.Equal(new Rectangle(0, 0, 1280, 720), SharedGlobals.FixedAspectWindow);
                Assert.Equal(new Rectangle(64, 36, 1152, 648), SharedGlobals.ScreenSafeZone);
            });
        }

        void Resize(int width, int height)
        {
            // Sets the preferred back buffer, applies it, then has the library recompute its
            // windows from the new size.
            g.Game.graphics.PreferredBackBufferWidth = width;
            g.Game.graphics.PreferredBackBufferHeight = height;
            g.Game.graphics.ApplyChanges();
            SharedGlobals.UpdateWindowSize();
        }

        [Fact]
        public void TheStorageScreenWaitsWhileTheGuideIsOpenAndAnEmptyKeyboardEntryCancels()
        {
            g.Run(() =>
            {
                g.Home();
                TextReader stdin = Console.In;
                // ReadLine on this reader blocks until EndOfInput is set, so the keyboard entry
                // can't finish before then.
                var typed = new AnonymousPipeReader();
                Console.SetIn(typed);
                try
                {
                    GameMode entered = null;
                    var entry = new KeyboardEntryScreen(PlayerIndex.One, "Map", "Name", "") { OnOperationCompleted = m => entered = m };
                    GameModeManager.PushMenu(entry);
                    // The storage screen, with no player, is pushed above the entry; three frames
                    // leave it on top without a device while the guide is open.
                    var choose = new ChooseStorageDeviceScreen(null, m => { });
                    GameModeManager.PushMenu(choose);
                    g.Frames(3);
                    Assert.Same(choose, GameModeManager.TopMenu());
                    Assert.Null(choose.FoundStorageDevice);
                    // Ending the input lets the entry go on; the loop waits up to a second for the
                    // guide to close before the next frame.
                    typed.EndOfInput.Set();
                    for (int i = 0; i < 100 && Guide.IsVisible; i++)
                        Thread.Sleep(10);
                    g.Frames(1);
                    Assert.NotNull(choose.FoundStorageDevice);
                    for (int i = 0; i < 100 && entered == null; i++)
                        g.Frames(1);
                    Assert.Same(entry, entered);
                    // Input that ends without a line completes the entry with no map name.
                    Assert.Null(entry.MyMapName);
                }
                finally
                {
                    Console.SetIn(stdin);
                }
            });
        }

        /// <summary>Standard input that gives nothing until it is closed.</summary>
        class AnonymousPipeReader : TextReader
        {
            public readonly ManualResetEventSlim EndOfInput = new ManualResetEventSlim();
            /// <summary>
            /// Once EndOfInput is set, returns null, which is ReadLine's end-of-stream value.
            /// </summary>
            public override string ReadLine() { EndOfInput.Wait(); return null; }
        }
    }
}
