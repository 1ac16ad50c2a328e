/*
 * Shows a message in a centered box for a fixed number of seconds, then pops itself from the game
 * mode stack and invokes an optional callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace IxsaTix
{
    /// <summary>
    /// Allows a message to be displayed for a specified amount of time
    /// </summary>
    public class FullScreenTimedNotify : GameMode
    {
        public FullScreenTimedNotify(string message, float durationInSec, GameMode.GameModeEvent doAfter)
        {
            MyTimeLeft = durationInSec;
            MyMessage = new PrettyString(message);
            OnTimeout = doAfter;
        }

        public override void Update(GameTime gameTime)
        {
            // Counts down using unscaled elapsed game time, so a duration of zero or less expires
            // on the first Update.
            MyTimeLeft -= gameTime.ElapsedGameTime.TotalSeconds;

            if (MyTimeLeft <= 0.0)
            {
                GameModeManager.PopMenu();

                // OnTimeout is public and may be set or replaced after construction; when it is
                // null, nothing follows the timeout.
                if (OnTimeout != null)
                {
                    OnTimeout.Invoke(this);
                }
            }
        }

        public override bool IsExclusive()
        {
            return false;
        }

        public override void Draw(GameTime gameTime)
        {
            UIHelper.Begin();

            // Center the message text in the viewport.
            float width = SharedGlobals.ScreenWidth * 0.7f;
            float height = SharedGlobals.ScreenHeight * 0.3f;
            // At 1280x720 the box is 896 by 216 at (192, 252), and the text area inside the 20
            // pixel margin is 856 by 176.
            float x = (SharedGlobals.ScreenWidth - width) * 0.5f;
            float y = (SharedGlobals.ScreenHeight - height) * 0.5f;
            float margin = 20.0f;

            UIHelper.DrawFilledBox(x, y, width, height, ColorEx.TransparentBlack80, Color.White);
            MyMessage.DrawBoxed(x + margin, y + margin, width - 2 * margin, height - 2 * margin);

            UIHelper.End();
        }

        protected PrettyString MyMessage;
        private double MyTimeLeft;
        public GameMode.GameModeEvent OnTimeout;
    }
}
