/*
 * Draws a wait box for an asynchronous operation whose IAsyncResult goes to the base screen. Each
 * Draw fills a translucent black box over the middle of the screen with a white border. The
 * message, which may contain PrettyString tags, is centred inside it, and IsExclusive returns
 * false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace IxsaTix
{
    public class AnimatedWaitDialog : AnimatedWaitForAsyncOperationScreen
    {
        protected PrettyString MyCentralMessage;

        public AnimatedWaitDialog(IAsyncResult asyncResult, string CentralMessage)
            : base(asyncResult)
        {
            MyCentralMessage = new PrettyString(CentralMessage);
        }

        public override void Draw(GameTime gameTime)
        {
            UIHelper.Begin();
            // Inset, in pixels, between the box edge and the area the message may use.
            float bw = 20;

            // Darken down any other screens that were drawn.
            float boxX = SharedGlobals.ScreenWidth * 0.18f;
            // The box keeps an 18% margin on every side. On a 1280x720 screen it starts at (230.4,
            // 129.6) and measures 819.2 by 460.8.
            float boxY = SharedGlobals.ScreenHeight * 0.18f;
            float boxW = SharedGlobals.ScreenWidth - 2 * boxX;
            float boxH = SharedGlobals.ScreenHeight - 2 * boxY;

            UIHelper.DrawFilledBox(boxX, boxY, boxW, boxH, 
                ColorEx.TransparentBlack80, Color.White);

            // DrawBoxed wraps the message to the inset width and centres it both ways. It draws
            // through UIHelper's batch, so it has to stay between Begin and End.
            MyCentralMessage.DrawBoxed(boxX + bw, boxY + bw, boxW - 2 * bw, boxH - 2 * bw);

            UIHelper.End();
        }

        public override bool IsExclusive() 
        {
            return false;
        }
    }
}
