/*
 * Lists the button sets a message box can offer; NetworkErrorScreen uses Ok.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace IxsaTix
{
    public enum DialogType
    {
        YesNo,
        YesCancel,
        Ok,
        OkCancel,
        OkHiddenCancel,
    }
}
