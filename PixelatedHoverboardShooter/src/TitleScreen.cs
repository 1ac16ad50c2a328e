/*
 * Title screen that hands its texture and event to IxsaTix.TitleScreenThingy; Draw only calls the
 * base, so all drawing happens there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using static IxsaTix.GameMode;

namespace PixelatedHoverboardShooter
{
    public class TitleScreen : IxsaTix.TitleScreenThingy
    {
        public TitleScreen(Texture2D tex, GameModeEvent evt) : base(tex, evt)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
