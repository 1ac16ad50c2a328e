/*
 * Plays sound effects scaled by a global volume percentage, clamping volume to 0..1 and pitch and
 * pan to -1..1; a null effect is ignored.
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
    public class SFX
    {
        /// <summary>
        /// A percentage: 100 plays at the requested volume, and values above 100 cannot push the
        /// result past full volume because of the clamp.
        /// </summary>
        public static int GlobalEffectVolume = 100;

        public static void Play(SoundEffect fx)
        {
            if (fx != null)
            {
                fx.Play(MathHelper.Clamp(GlobalEffectVolume * 0.01f, 0.0f, 1.0f),0.0f,0.0f);
            }
        }

        public static void Play(SoundEffect fx, float volume, float pitch, float pan)
        {
            if (fx != null)
            {
                // The requested volume is multiplied by the global percentage: 0.5 at
                // GlobalEffectVolume 80 plays at 0.4.
                volume = MathHelper.Clamp(volume * GlobalEffectVolume * 0.01f, 0.0f, 1.0f);
                fx.Play(volume, MathHelper.Clamp(pitch, -1f, 1f), MathHelper.Clamp(pan, -1f, 1f));
            }
        }

        public static void Play(SoundEffect fx, float volume, float pitch)
        {
            if (fx != null)
            {
                volume = MathHelper.Clamp(volume * GlobalEffectVolume * 0.01f, 0.0f, 1.0f);
                fx.Play(volume, MathHelper.Clamp(pitch, -1f, 1f), 0.0f);
            }
        }

        public static void Play(SoundEffect fx, float volume)
        {
            if (fx != null)
            {
                volume = MathHelper.Clamp(volume * GlobalEffectVolume * 0.01f, 0.0f, 1.0f);
                fx.Play(volume, 0.0f, 0.0f);
            }
        }
    }
}
