using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace IxsaTix
{
    public class ContentHelper
    {
        /// <summary>
        /// Checks if a variant of the specified asset exists with the current culture name
        /// or its 2 letter ISO language code appended to the asset name.
        /// </summary>
        /// <param name="assetName">A relative asset name without language suffix</param>
        /// <returns>String that contains the localized asset name if that file exists, otherwise assetName</returns>
        string GetLocalizedAssetName(ContentManager Content, string assetName)
        {
            // The full culture name, for example "fr-CA", is tried before the two-letter code
            // "fr".
            string[] languageCodes = { CultureInfo.CurrentCulture.Name, CultureInfo.CurrentCulture.TwoLetterISOLanguageName };

            foreach (string lang in languageCodes)
            {
                String localPath = assetName + "." + lang;
                // Checks for the compiled .xnb file on disk but returns the name without the
                // extension, as ContentManager.Load expects.
                String newAsset = Path.Combine(Content.RootDirectory, localPath + ".xnb");
                if (File.Exists(newAsset))
                {
                    return localPath;
                }
            }
            // Falls back to the unsuffixed name if no localized file exists.
            return assetName;
        }
    }
}
