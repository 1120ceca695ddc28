/*
 * Holds a theme name read from the JSON key "theme" and maps it onto the AppTheme enum, falling
 * back to Auto for names it does not know.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class AppThemeArguments
    {
        public enum AppTheme
        {
            Auto,
            Light,
            Dark
        }

        [JsonProperty("theme")]
        public String JsonTheme { get; set; }

        public AppTheme Theme
        {
            get
            {
                // Matching ignores case, so "DARK" gives Dark; a null JsonTheme makes ToLower
                // throw NullReferenceException.
                switch (JsonTheme.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    case "auto":
                        return AppTheme.Auto;

                    case "light":
                        return AppTheme.Light;

                    case "dark":
                        return AppTheme.Dark;

                    // Any other value, such as "system" or "", falls back to Auto.
                    default:
                        return AppTheme.Auto;
                }
            }
        }
    }
}
