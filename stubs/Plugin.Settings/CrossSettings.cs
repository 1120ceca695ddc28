// Stands in for the Xam.Plugins.Settings package (Plugin.Settings.CrossSettings), which the package feed does not serve.
// Values are kept in a JSON file under the local application data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> current = new Lazy<ISettings>(() => new FileSettings(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "Plugin.Settings", "settings.json")));

        public static ISettings Current => current.Value;
    }

    internal class FileSettings : ISettings
    {
        readonly string filePath;
        readonly object gate = new object();
        Dictionary<string, string> values;

        public FileSettings(string filePath)
        {
            this.filePath = filePath;
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (gate)
            {
                return Load().TryGetValue(key, out var value) && value != null ? value : defaultValue;
            }
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (gate)
            {
                var all = Load();
                if (all.TryGetValue(key, out var old) && old == value)
                    return false;
                all[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                var tmp = filePath + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(all));
                File.Move(tmp, filePath, true);
                return true;
            }
        }

        Dictionary<string, string> Load()
        {
            if (values == null)
            {
                try
                {
                    values = File.Exists(filePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath)) : null;
                }
                catch (Exception)
                {
                    // A missing, unreadable or malformed file counts as empty, and the next write
                    // replaces it; the plugin itself keeps values in Android shared preferences
                    // and has no such file.
                    values = null;
                }
                values ??= new Dictionary<string, string>();
            }
            return values;
        }
    }
}
