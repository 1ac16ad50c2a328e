/*
 * Exposes Guide.IsVisible statically and always reports trial mode as off.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace IxsaTix
{
    public class SafeGuide
    {
        public static Boolean IsVisible { get { return Guide.IsVisible; } }
        public static Boolean IsTrialMode { get { return false; } }
    }
}
