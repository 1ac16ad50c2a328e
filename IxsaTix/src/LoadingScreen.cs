/*
 * Runs a loading callback on a background thread while showing an animated "Loading" message. Each
 * Update polls the thread without blocking, and once it has ended the screen pops itself and
 * invokes the completion callback on the game thread.
 */
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace IxsaTix
{
    public class LoadingScreen : GameMode
    {
        private Thread backgroundThread;

        private double MyAnimationTimer = 0.0;

        public GameModeEvent DoLoadingFunction, OnLoadComplete;

        public LoadingScreen(GameModeEvent loadFunc, GameModeEvent completeFunc)
        {
            // Both callbacks are stored before the thread starts because the worker reads
            // DoLoadingFunction as soon as it runs.
            DoLoadingFunction = loadFunc;
            OnLoadComplete = completeFunc;

            // The real work happens on a second thread so the UI can stay responsive
            backgroundThread = new Thread(WorkerThread);
            backgroundThread.Start();
        }

        private void WorkerThread()
        {
            if (DoLoadingFunction != null)
                DoLoadingFunction(this);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Join(0) returns at once, and it returns true only when the worker has ended.
            if (backgroundThread.Join(0))
            {   // thread is done
                GameModeManager.PopMenu();

                if (OnLoadComplete != null)
                    OnLoadComplete(this);
            }
            else
            {
                // Sleep in case the LoadData function isn't doing anything
                Thread.Sleep(10);
            }
                
            MyAnimationTimer += gameTime.ElapsedGameTime.TotalSeconds;
        }

        public override void Draw(GameTime gameTime)
        {
            UIHelper.Begin();

            // Wrapping at 0.8 seconds makes the dots cycle, with one dot per 0.016 seconds; a
            // timer of 0.05 runs the loop at 0, 0.016, 0.032 and 0.048, giving four dots.
            MyAnimationTimer = MyAnimationTimer % 0.8f;
            string Message = "Loading.";
            for (double time = 0.0; time < MyAnimationTimer; time += 0.016f)
                Message += ".";

            UIHelper.DrawStringBoxed(SharedGlobals.MenuFont, Message, 0, 0, SharedGlobals.ScreenWidth, SharedGlobals.ScreenHeight, Color.White);
            
            UIHelper.End();

            base.Draw(gameTime);
        }
    }
}
