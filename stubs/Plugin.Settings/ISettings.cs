// Stands in for the Xam.Plugins.Settings package (Plugin.Settings.Abstractions.ISettings), which the package feed does not serve.
namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// String key/value store kept across runs.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
    }
}
