/*
 * Shows a centered message box with a button prompt chosen by the dialog type. When the active
 * player presses select, or cancel where the type allows it, the box pops itself and invokes the
 * accept or cancel callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace IxsaTix
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    public class MessageBoxScreen : GameMode
    {
        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(DialogType type, string defaultMessage)
        {
            MyType = type;

            // Each type appends its prompt line to the message and decides whether cancel is
            // honoured. OkHiddenCancel shows only the OK prompt yet still accepts cancel. A type
            // not listed here adds no prompt and leaves CanCancel false.
            switch (MyType)
            {
                case DialogType.YesNo:
                    defaultMessage += "[DefaultColor][BREAK][A] " + CommonMessages.DialogYes + "   [B]" + CommonMessages.DialogNo;
                    CanCancel = true;
                    break;

                case DialogType.YesCancel:
                    defaultMessage += "[DefaultColor][BREAK][A] " + CommonMessages.DialogYes + "   [B]" + CommonMessages.DialogCancel;
                    CanCancel = true;
                    break;

                case DialogType.Ok:
                    defaultMessage += "[DefaultColor][BREAK][A] " + CommonMessages.DialogOK;
                    CanCancel = false;
                    break;

                case DialogType.OkHiddenCancel:
                    defaultMessage += "[DefaultColor][BREAK][A] " + CommonMessages.DialogOK;
                    CanCancel = true;
                    break;

                case DialogType.OkCancel:
                    defaultMessage += "[DefaultColor][BREAK][A] " + CommonMessages.DialogOK + "   [B]" + CommonMessages.DialogCancel;
                    CanCancel = true;
                    break;
            }

            // The prompt is part of this text, so SetMessage, which assigns only the given
            // message, does not add it back.
            MyMessage = new PrettyString(defaultMessage);
        }


        /// <summary>
        /// Override the message to display
        /// </summary>
        public void SetMessage(string message)
        {
            MyMessage.Text = message;
        }


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Only input from SharedGlobals.ActivePlayerIndex is read, so other controllers cannot
            // answer the box.
            if (SharedGlobals.IM.IsMenuSelect(SharedGlobals.ActivePlayerIndex))
            {
                // The box is popped before the callback runs, and the callback receives this
                // screen as its argument.
                GameModeManager.PopMenu();

                if (OnMessageAccepted != null)
                {
                    OnMessageAccepted.Invoke(this);
                }
            }

            // If select and cancel both register in one frame, only the accept path runs.
            else if (CanCancel && SharedGlobals.IM.IsMenuCancel(SharedGlobals.ActivePlayerIndex))
            {
                GameModeManager.PopMenu();

                if (OnMessageCancelled != null)
                {
                    OnMessageCancelled.Invoke(this);
                }
            }
        }

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            UIHelper.Begin();

            // Center the message text in the viewport.
            float margin = 20.0f;
            float x = SharedGlobals.ScreenWidth * 0.18f;
            float y = SharedGlobals.ScreenHeight * 0.18f;
            // The box is inset 18 percent on each side: at 1280x720 it is 819.2 by 460.8 at
            // (230.4, 129.6), with the text area 40 pixels narrower and shorter.
            float width = SharedGlobals.ScreenWidth - 2 * x;
            float height = SharedGlobals.ScreenHeight - 2 * y;

            UIHelper.DrawFilledBox(x, y, width, height, ColorEx.TransparentBlack80, Color.White);
            MyMessage.DrawBoxed(x + margin, y + margin, width - 2 * margin, height - 2 * margin);

            UIHelper.End();
        }


        public override bool IsExclusive()
        {
            return false;
        }


        protected PrettyString MyMessage;
        /// <summary>
        /// Set only by the constructor from the dialog type; false blocks the cancel path in
        /// Update.
        /// </summary>
        protected bool CanCancel;
        protected DialogType MyType;

        /// <summary>
        /// Either callback may be null, in which case the box simply closes.
        /// </summary>
        public GameMode.GameModeEvent OnMessageAccepted;
        public GameMode.GameModeEvent OnMessageCancelled;
    }
}
