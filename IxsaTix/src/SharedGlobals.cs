/*
 * Holds process-wide game state in static fields and loads it in stages. Initialize sets the game,
 * input state and dispatcher. PreloadContent creates the sprite batch and the first textures and
 * font. LoadContentThatCouldWait loads the remaining fonts and guide icons, then initializes
 * PrettyString. UpdateWindowSize fits a 16:9 logical area into the back buffer and derives the
 * safe zone from it.
 */
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace IxsaTix
{
    public class SharedGlobals
    {
        public static bool AudioEngineReady = false;
        /// <summary>
        /// The safe zone keeps 90 percent of the fixed-aspect area in each dimension, centered.
        /// </summary>
        public const float SafeZoneRatio = 0.9f;

        public static SharedGameBase Game;
        public static GraphicsDevice GraphicsDevice;
        public static SpriteBatch CommonBatch;
        public static AudioEngine AudioEngine;
        public static Rectangle ScreenSafeZone;
        public static PlayerIndex ActivePlayerIndex;
        public static InputState IM;
        public static StorageDevice CurrentStorageDevice;

        public static SpriteFont SmallMenuFont;
        public static SpriteFont MenuFont;
        public static SpriteFont LargeMenuFont;

        public static SpriteFont ButtonFont;
        public static SpriteFont ButtonFontOld;

        public static Texture2D WhitePixel;
        public static Texture2D[] GuideIcons;

        public static SoundEffect Silence;

        public static Dispatcher Dispatcher;

        public static int BaseScore = 50;
        public static int ComboMultiplier = 1;

        // Set this to true when ready to quit.
        public static bool GameQuitRequested = false;

        /// <summary>
        /// Must run before anything reads IM or Dispatcher, which are null until then.
        /// </summary>
        public static void Initialize(SharedGameBase InGame)
        {
            Game = InGame;

            IM = new InputState();
            CommonMessages.Culture = CultureInfo.CurrentCulture;

            Dispatcher = new Dispatcher(InGame);
        }

        public static void PreloadContent(ContentManager Content, GraphicsDevice Device)
        {
            GraphicsDevice = Device;
            // The sprite batch needs the device, which is why GraphicsDevice is assigned first.
            CommonBatch = new SpriteBatch(GraphicsDevice);
            Silence = Content.Load<SoundEffect>("SFX\\silence");

            WhitePixel = Content.Load<Texture2D>("UI\\WhitePixel");

            // Fonts that need to be preloaded.
            MenuFont = Content.Load<SpriteFont>("UI\\MenuFont");
        }

        public static void LoadContentThatCouldWait(ContentManager Content)
        {
            // Fonts
            LargeMenuFont = Content.Load<SpriteFont>("UI\\LargeMenuFont");
            SmallMenuFont = Content.Load<SpriteFont>("UI\\SmallMenuFont");

            ButtonFontOld = Content.Load<SpriteFont>("UI\\xboxControllerSpriteFont2");
            ButtonFont = Content.Load<SpriteFont>("UI\\reduced_controls");

            // Indexed 0 to 3, one texture per player slot.
            GuideIcons = new Texture2D[4];
            GuideIcons[0] = Content.Load<Texture2D>("UI\\guide_p1");
            GuideIcons[1] = Content.Load<Texture2D>("UI\\guide_p2");
            GuideIcons[2] = Content.Load<Texture2D>("UI\\guide_p3");
            GuideIcons[3] = Content.Load<Texture2D>("UI\\guide_p4");

            PrettyString.Initialize();
        }

        public static void UnloadContent(ContentManager Content)
        {
        }

        public static Rectangle FixedAspectWindow = new Rectangle(0, 0, 1280, 720);
        public static Vector2 gameplayLogicalWindowSize = new Vector2(1280,720);
        /// <summary>
        /// Logical layout size used by the UI code; UpdateWindowSize does not change it.
        /// </summary>
        public static float ScreenWidth = 1280;
        public static float ScreenHeight = 720;

        /// <summary>
        /// Letterboxes or pillarboxes the 1280x720 logical area. A 1280x1024 back buffer has the
        /// narrower ratio 1.25, so the height becomes 720 with bars of 152, giving (0, 152, 1280,
        /// 720). A 2560x1080 back buffer gets a width of 1920 with bars of 320, giving (320, 0,
        /// 1920, 1080).
        /// </summary>
        public static void UpdateWindowSize()
        {
            PresentationParameters pp = Game.graphics.GraphicsDevice.PresentationParameters;
            float actualAspectRatio = (float)pp.BackBufferWidth / (float)pp.BackBufferHeight;
            float logicalAspectRatio = gameplayLogicalWindowSize.X / gameplayLogicalWindowSize.Y;
            // An exactly matching ratio takes this branch and gets zero-height bars.
            if (actualAspectRatio <= logicalAspectRatio)
            {
                // Adding 0.5 before the int cast rounds to the nearest pixel.
                int PresentHeight = (int)(pp.BackBufferWidth / logicalAspectRatio + 0.5f);
                int barHeight = (pp.BackBufferHeight - PresentHeight) / 2;
                
                FixedAspectWindow = new Rectangle(0, barHeight, pp.BackBufferWidth, PresentHeight);
            }
            else
            {
                int PresentWidth = (int)(pp.BackBufferHeight * logicalAspectRatio + 0.5f);
                int barWidth = (pp.BackBufferWidth - PresentWidth) / 2;
            
                FixedAspectWindow = new Rectangle(barWidth, 0, PresentWidth, pp.BackBufferHeight);     
            }

            // The safe zone is offset by the window's left and top so it is in back buffer pixels;
            // in the 1280x1024 case it is 1152 by 648 at (64, 188).
            ScreenSafeZone.Width = (int) (FixedAspectWindow.Width * SafeZoneRatio);
            ScreenSafeZone.X = FixedAspectWindow.Left + (FixedAspectWindow.Width - ScreenSafeZone.Width) / 2;
            ScreenSafeZone.Height = (int)(FixedAspectWindow.Height * SafeZoneRatio);
            ScreenSafeZone.Y = FixedAspectWindow.Top + (FixedAspectWindow.Height-ScreenSafeZone.Height) / 2;
        }
    }
}
