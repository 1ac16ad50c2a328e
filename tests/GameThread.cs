using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using IxsaTix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Tests.LibraryFirst", "Tests")]

namespace Tests
{
    /// <summary>
    /// Sound plays only in the first game of a process (MonoGame does not bring OpenAL back after a
    /// game is disposed), so the library's game, which plays sounds, runs first.
    /// </summary>
    public class LibraryFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName.Contains("Library") ? 0 : 1);
        }
    }

    static class UiThread
    {
        // MonoGame takes the first thread that touches it as its UI thread, so every game in this
        // process runs on this one.
        public static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static UiThread()
        {
            new Thread(() => { foreach (var action in Work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// Runs one game on a thread of its own, a frame at a time, as its window's GL context needs.
    /// Keys reach it through MonoGame's own keyboard state, so InputState reads them as a player's.
    /// </summary>
    public class GameThread<TGame> : IDisposable where TGame : Game
    {
        // MonoGame internals the harness reaches: its keyboard state, the run loop's hand-over of
        // other threads' graphics work, and the platform that says whether the game is active.
        static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly MethodInfo runQueued = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly FieldInfo platformField = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance);

        public TGame Game;
        public GameMode FirstScreen;

        public GameThread(Func<TGame> create)
        {
            Run(() =>
            {
                Game = create();
                Game.RunOneFrame();
                FirstScreen = GameModeManager.TopMenu();
                // Under Xvfb no window manager gives the window focus; menus read input only while
                // the game is active.
                object platform = platformField.GetValue(Game);
                platform.GetType().GetProperty("IsActive").SetValue(platform, true);
                Frames(1);
                for (int i = 0; i < 500 && GameModeManager.TopMenu() is LoadingScreen; i++)
                    Frames(1);
            });
        }

        public void Run(Action action)
        {
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                UiThread.Work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            failure?.Throw();
        }

        /// <summary>Runs n frames with these keys held (game thread only).</summary>
        public void Frames(int n, params Keys[] held)
        {
            setKeys.Invoke(null, new object[] { new List<Keys>(held) });
            for (int i = 0; i < n; i++)
            {
                // The platform's run loop hands the loading thread's graphics work to this thread.
                runQueued.Invoke(null, null);
                // A slow frame (a cold JIT, a busy machine) would make the fixed step catch up with
                // several updates; starting the clock afresh keeps it at one update a frame.
                Game.ResetElapsedTime();
                Game.RunOneFrame();
            }
        }

        /// <summary>What the last frame put on the screen, row by row (game thread only).</summary>
        public Color[] Pixels()
        {
            var pp = Game.GraphicsDevice.PresentationParameters;
            var pixels = new Color[pp.BackBufferWidth * pp.BackBufferHeight];
            Game.GraphicsDevice.GetBackBufferData(pixels);
            return pixels;
        }

        /// <summary>A key pressed for one frame and released on the next (game thread only).</summary>
        public void Press(Keys key)
        {
            Frames(1, key);
            Frames(1);
        }

        /// <summary>Whether the game has asked its platform to quit since the last call.</summary>
        public bool Exiting()
        {
            object platform = platformField.GetValue(Game);
            var field = platform.GetType().GetField("_isExiting", BindingFlags.NonPublic | BindingFlags.Instance);
            bool exiting = (int)field.GetValue(platform) > 0;
            field.SetValue(platform, 0);
            return exiting;
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
        }
    }
}
