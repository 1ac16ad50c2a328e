/*
 * Opens the system keyboard input dialog and waits for it to finish, storing the typed text before
 * the completion callback fires.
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
    public class KeyboardEntryScreen : AnimatedWaitForAsyncOperationScreen
    {
        public KeyboardEntryScreen(PlayerIndex ForPlayer, string Title, string Description, string DefaultValue) :
            base(null)
        {
            MyAsyncResult = Guide.BeginShowKeyboardInput(ForPlayer, Title, Description, DefaultValue, null, null);
        }

        /// <summary>
        /// Draws nothing while the system dialog is shown.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
        }

        protected override void DoOperationCompleted()
        {
            // The text is stored before the base call raises OnOperationCompleted, so the handler
            // can read MyMapName.
            MyMapName = Guide.EndShowKeyboardInput(MyAsyncResult);
            base.DoOperationCompleted();
        }

        public string MyMapName = "";
    }


}
