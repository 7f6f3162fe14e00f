/*
 * Loads typefaces from the app's Fonts asset folder and keeps them in a process-wide cache keyed
 * by the requested name. Names containing Helvetica, and the name "italic", are mapped to Roboto
 * font files before loading.
 */
using System;
using System.Collections.Concurrent;
using Android.Graphics;

namespace AppCoreUI.Droid.Extensions
{
    public static class AssetManagerExtensions
    {
        private static readonly ConcurrentDictionary<string, Typeface> _typefaces = new ConcurrentDictionary<string, Typeface>();

        private const string ItalicFontName = "italic";

        public static Typeface GetTypefaceWithCaching(this Android.Content.Res.AssetManager assetManager, string fontName)
        {
            if (_typefaces.ContainsKey(fontName))
            {
                return _typefaces[fontName];
            }

            // The cache key is the requested name, not the mapped file name, so a later request
            // for the same name is served from the cache.
            var cacheKey = fontName;

            if (fontName.Contains("Helvetica") || fontName == ItalicFontName)
            {
                var baseFontName = "Roboto";

                // Bold is checked before condensed. For example, "HelveticaNeue-Bd" loads
                // "Roboto-Bold.ttf", and "HelveticaCn" loads "RobotoCondensed-Regular.ttf".
                if (fontName.Contains("Bd") || fontName.Contains("Bold"))
                {
                    baseFontName += "-Bold";
                }
                else if (fontName.Contains("Cn") || fontName.Contains("Condensed") || fontName.Contains("Cond"))
                {
                    baseFontName += "Condensed-Regular";
                }
                else if (fontName == ItalicFontName)
                {
                    baseFontName += "-Italic";
                }
                else
                {
                    baseFontName += "-Regular";
                }

                fontName = baseFontName + ".ttf";
            }
            var result = Typeface.CreateFromAsset(assetManager, System.IO.Path.Combine("Fonts", fontName));

            // If two threads load the same name at once, both create a typeface. TryAdd keeps the
            // first one, and each caller returns its own instance.
            _typefaces.TryAdd(cacheKey, result);
            return result;
        }
    }
}
