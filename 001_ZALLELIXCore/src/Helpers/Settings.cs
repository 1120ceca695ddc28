using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace ZALLELIX.Core.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Every setting is read from and written to the platform store on each access; nothing is
        /// held in memory.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants

        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = String.Empty;

        private const string ServiceUrlKey = "service_url_key";
        /// <summary>
        /// Defaults to the first entry of WebApp.serviceUrls, read once when the class is first
        /// used.
        /// </summary>
        private static readonly string ServiceUrlDefault = WebApp.serviceUrls[0];

        private const string CustomUrlKey = "custom_url_key";
        /// <summary>
        /// Empty means no custom URL has been set.
        /// </summary>
        private static readonly string CustomUrlDefault = String.Empty;

        #endregion


        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value);
            }
        }

        public static string ServiceUrl
        {
            get
            {
                return AppSettings.GetValueOrDefault(ServiceUrlKey, ServiceUrlDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ServiceUrlKey, value);
            }
        }

        public static string CustomUrl
        {
            get
            {
                return AppSettings.GetValueOrDefault(CustomUrlKey, CustomUrlDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(CustomUrlKey, value);
            }
        }
    }
}
