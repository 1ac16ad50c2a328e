/*
 * Base game class that sizes the back buffer, creates a second content manager for shared assets,
 * and drives each frame through SharedGlobals and GameModeManager. Initialize sets up
 * SharedGlobals before base.Initialize, which in XNA calls LoadContent. LoadContent preloads the
 * essentials and pushes a LoadingScreen, which runs LoadContentInBackground on a worker thread and
 * calls DoneWithInitialLoading when it finishes. Update reads input before updating the game modes
 * so they see the current frame's presses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace IxsaTix
{
    public class SharedGameBase : Game
    {
        public SharedGameBase()
        {
            graphics = new GraphicsDeviceManager(this);

            graphics.PreferredBackBufferWidth = (int)SharedGlobals.ScreenWidth;
            graphics.PreferredBackBufferHeight = (int)SharedGlobals.ScreenHeight;

            Content.RootDirectory = "Content";

            // This is separate from Content and rooted at SharedXNAContent; it is the manager
            // handed to SharedGlobals for preloading, background loading and unloading.
            SharedXNAContent = new ContentManager(Services, "SharedXNAContent");
        }

        protected override void LoadContent()
        {
            FirstLoad_StartTime = System.DateTime.Now;

            SharedGlobals.PreloadContent(SharedXNAContent, GraphicsDevice);

            // Push a screen that will eventually call LoadContentInBackground and 
            // a screen will pop when DoneWithInitialLoading is called
            GameModeManager.PushMenu(new LoadingScreen(new GameMode.GameModeEvent(LoadContentInBackground), new GameMode.GameModeEvent(DoneWithInitialLoading)));
        }

        /// <summary>
        /// Runs on the loading screen's worker thread, at the same time as Update and Draw run on
        /// the game thread.
        /// </summary>
        protected virtual void LoadContentInBackground(GameMode mode)
        {
            SharedGlobals.LoadContentThatCouldWait(SharedXNAContent);
        }

        protected virtual void DoneWithInitialLoading(GameMode mode)
        {
            FirstLoad_EndTime = System.DateTime.Now;
            System.Console.WriteLine("Total loading time was " + (FirstLoad_EndTime - FirstLoad_StartTime).ToString());
        }

        protected override void Initialize()
        {
            SharedGlobals.Initialize(this);

            base.Initialize();

            // It is very important to initialize the gamer services component in 
            // Initialize() rather than BeginRun(), or various session-related
            // events will fire before it is ready to send them.
            if (bWantGamerServices)
            {
                GamerServicesComponent gamerServices = new GamerServicesComponent(this);
                Components.Add(gamerServices);
                // The component is added after base.Initialize has already initialized the
                // existing components, so it has to be initialized here by hand.
                gamerServices.Initialize();
            }
        }

        protected override void UnloadContent()
        {
            SharedGlobals.UnloadContent(SharedXNAContent);
        }

        protected override void Update(GameTime gameTime)
        {
            // Exit does not return from this method, so the rest of this frame's update still
            // runs.
            if (SharedGlobals.GameQuitRequested)
                this.Exit();

            SharedGlobals.IM.Update();

            GameModeManager.Update(gameTime);

            if (SharedGlobals.AudioEngineReady)
            {
                SharedGlobals.AudioEngine.Update();
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            if (!SharedGlobals.GameQuitRequested)
            {
                graphics.GraphicsDevice.Clear(ColorEx.ClearScreenColor);

                GameModeManager.Draw(gameTime);
                base.Draw(gameTime);
            }
            else
            {
                // Once quit is requested, only a black clear is drawn, and the game modes and
                // components are skipped.
                GraphicsDevice.Clear(Color.Black);
            }
        }

        public GraphicsDeviceManager graphics;

        private DateTime FirstLoad_StartTime;
        private DateTime FirstLoad_EndTime;

        private ContentManager SharedXNAContent;

        protected bool bWantGamerServices = true;

        
    }
}
