using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaTix
{
    public class TitleScreenThingy : GameMode
    {
        public TitleScreenThingy(Texture2D Backdrop, GameModeEvent PressStartEvent)
        {
            MyBackdrop = Backdrop;
            OnPressStart = PressStartEvent;
        }

        public override void Update(GameTime gameTime)
        {
            // Any player may press start; the player who did becomes
            // SharedGlobals.ActivePlayerIndex before the event fires. The index is only valid on a
            // press, so idle frames leave ActivePlayerIndex alone.
            PlayerIndex pressingPlayer;
            if (SharedGlobals.IM.IsMenuSelect(null, out pressingPlayer))
            {
                SharedGlobals.ActivePlayerIndex = pressingPlayer;
                OnPressStart(this);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            UIHelper.Begin();

            UIHelper.Batch.Draw(MyBackdrop, SharedGlobals.FixedAspectWindow, Color.White);

            // Prompt is drawn at a fixed position on top of the backdrop; subclasses can clear
            // this flag to hide it.
            if (bDrawGhettoStartPrompt)
                UIHelper.Batch.DrawString(SharedGlobals.MenuFont, CommonMessages.PressStartToContinue, new Vector2(320.0f, 200.0f), Color.White);

            UIHelper.End();
        }

        protected GameModeEvent OnPressStart;

        protected Texture2D MyBackdrop;

        protected bool bDrawGhettoStartPrompt = true;
    }
}
