/*
 * Holds shared UI colour constants, plus a helper that keeps a colour's RGB and replaces its
 * alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaTix
{
    public static class ColorEx
    {
        /// <summary>
        /// A is a 0 to 1 fraction scaled to a byte, and the cast truncates: 0.5 gives 127 and 1
        /// gives 255.
        /// </summary>
        public static Color ReplaceAlpha(Color RGB, float A)
        {
            // Color is a value type, so the caller's colour is left unchanged.
            Color oldColor = RGB;
            oldColor.A = (byte)(A * 255);
            return oldColor;
        }

        /// <summary>
        /// Alphas 51, 128 and 204 are 20%, about 50% and 80% of 255, which matches the numbers in
        /// the names.
        /// </summary>
        public static Color TransparentBlack20 = new Color(0,0,0,51);
        public static Color TransparentBlack50 = new Color(0,0,0,128);
        public static Color TransparentBlack80 = new Color(0,0,0,204);

        public static Color TransparentWhite20 = new Color(255,255,255,51);
        public static Color TransparentWhite50 = new Color(255,255,255,128);
        public static Color TransparentWhite80 = new Color(255,255,255,204);

        public static Color SelectedRowBackground = new Color(192, 192, 00, 204);

        public static Color MenuBg = new Color(64, 64, 64, 192);
        public static Color MenuFgSelected = new Color(0xff, 0xff, 0xe0, 255);
        public static Color MenuFgNotSelected = new Color(0xbe, 0xbe, 0xbe, 255);
        public static Color MenuBandColor = new Color(96, 64, 64, 255);

        public static Color ClearScreenColor = new Color(24, 24, 24, 255);

        public static Color TextShadow = new Color(60, 60, 60, 204);
    }
}
