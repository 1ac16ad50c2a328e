/*
 * Sets up and draws the game. The constructor registers itself in Globals.Game and Initialize
 * records the back-buffer size. Background loading creates the off-screen target, loads effects
 * and textures and builds the pause menu. Once loading is done, the gameplay screen is built and
 * reset under a title screen whose callback pushes it. Each frame Draw lets the base class draw
 * the active screens, pixelating all but the title and loading screens, then draws the text
 * DrawText4030 queued during that frame and empties the queue.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using IxsaTix;

namespace PixelatedHoverboardShooter
{
    public class HoverboardGame : SharedGameBase
    {
        public HoverboardGame()
            : base()
        {
            this.bWantGamerServices = false;
            Globals.Game = this;
        }

        protected override void Initialize()
        {
            base.Initialize();
            Globals.Height = base.GraphicsDevice.PresentationParameters.BackBufferHeight;
            Globals.Width = base.GraphicsDevice.PresentationParameters.BackBufferWidth;
        }

        private RenderTarget2D renderTarget;
        private Rectangle renderRect;

        /// <summary>
        /// Gameplay is drawn into an off-screen target and then copied to the back buffer through
        /// the pixelate effect; the loading and title screens skip this and draw straight to the screen.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // The negation covers the whole pattern, so only TitleScreen and LoadingScreen skip
            // the off-screen pass.
            if (!(GameModeManager.TopMenu() is TitleScreen or LoadingScreen))
            {
                GraphicsDevice.SetRenderTarget(renderTarget);
                base.Draw(gameTime);
                GraphicsDevice.SetRenderTarget(null);
                Globals.EffectPixelate.CurrentTechnique = Globals.EffectPixelate.Techniques["Pixelate"];
                GraphicsDevice.Clear(Color.Black);
                // Opaque blending and point sampling copy the target through the Pixelate effect
                // without smoothing; the pass is applied before the full-screen rectangle is
                // drawn.
                Globals.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, null, null, Globals.EffectPixelate);
                Globals.EffectPixelate.CurrentTechnique.Passes[0].Apply();
                Globals.SpriteBatch.Draw(renderTarget, renderRect, Color.White);
                Globals.SpriteBatch.End();
            }
            else
            {
                base.Draw(gameTime);
            }
            // Queued text goes straight to the back buffer after the pixelate pass, so it stays
            // sharp; clearing keeps each line to one frame.
            foreach (var text in PendingTexts)
            {
                UIHelper.DrawText4030(text.X, text.Y, text.Color, text.Text);
            }
            PendingTexts.Clear();
        }

        protected override void LoadContentInBackground(GameMode mode)
        {
            base.LoadContentInBackground(mode);
            // Same size and format as the back buffer, with a 24-bit depth buffer for the terrain
            // draw, which sets the default depth state.
            renderTarget = new RenderTarget2D(GraphicsDevice, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight, false, GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
            renderRect = new Rectangle(0, 0, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);
            Globals.SpriteBatch = new SpriteBatch(GraphicsDevice);
            Globals.EffectLines = Content.Load<Effect>("Lines");
            Globals.EffectPixelate = Content.Load<Effect>("Pixelate");
            Globals.EffectExplosion = Content.Load<Effect>("Explosion");
            Globals.PlayerSprite = Content.Load<Texture2D>("PlayerSprite");
            Globals.PlayerBullet = Content.Load<Texture2D>("PlayerBullet");
            Globals.WhitePixel = Content.Load<Texture2D>("WhitePixel");
            Globals.TargetBlock = Content.Load<Texture2D>("TargetBlock");
            Globals.TargetRocket = Content.Load<Texture2D>("Rocket");
            Globals.TitleTexture = Content.Load<Texture2D>("TitleScreen");
            Globals.PauseMenu = new PopUpMenuScreen("PAUSED");
            Globals.PauseMenu.Menu.Add("Continue", (item) => GameModeManager.PopMenu());
            Globals.PauseMenu.Menu.Add("New Game", (item) =>
            {
                GameModeManager.PopMenu();
                Globals.GameplayScreen.NewGame();
                Globals.PauseMenu.Menu.ChangeSelectedItem(-1);
            });
            Globals.PauseMenu.Menu.Add("Quit", (item) => Globals.Game.Exit());
        }

        protected override void DoneWithInitialLoading(GameMode mode)
        {
            base.DoneWithInitialLoading(mode);
            // Building and resetting the screen here makes its terrain and random source exist
            // before the title's callback first pushes it.
            Globals.GameplayScreen = new GameplayScreen();
            Globals.GameplayScreen.NewGame();
            GameModeManager.PushMenu(new TitleScreen(Globals.TitleTexture, (gamemode) =>
            {
            GameModeManager.PushMenu(Globals.GameplayScreen);
            }
            ));
        }

        /// <summary>
        /// Only queues the text; it is drawn at the end of Draw.
        /// </summary>
        public void DrawText4030(float x, float y, Color color, string text)
        {
            PendingText pendingText;
            pendingText.X = x;
            pendingText.Y = y;
            pendingText.Color = color;
            pendingText.Text = text;
            PendingTexts.Add(pendingText);
        }

        private struct PendingText
        {
            public float X;
            public float Y;
            public Color Color;
            public String Text;
        };

        List<PendingText> PendingTexts = new List<PendingText>();
    }
}
