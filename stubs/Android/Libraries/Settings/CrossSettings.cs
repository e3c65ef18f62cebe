// Stands in for Plugin.Settings (Xam.Plugins.Settings): string settings kept in a JSON file, at the path of the
// environment setting MYLIBRARY_SETTINGS_FILE (default settings.json in the current directory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static SettingsFile Current { get; } = new SettingsFile(Environment.GetEnvironmentVariable("MYLIBRARY_SETTINGS_FILE") is string path && path.Length > 0 ? path : "settings.json");
    }

    /// <summary>Settings read from the file on each access and written back on each change.</summary>
    public class SettingsFile
    {
        private readonly object gate = new object();

        internal SettingsFile(string path) { Path = path; }

        internal string Path { get; }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (gate)
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
                return true;
            }
        }

        public void Remove(string key)
        {
            lock (gate)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }

        private Dictionary<string, string> Load() =>
            File.Exists(Path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path)) ?? new Dictionary<string, string>() : new Dictionary<string, string>();

        private void Save(Dictionary<string, string> values) =>
            File.WriteAllText(Path, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
    }
}

namespace Plugin.Settings.Abstractions
{
    // Imported by the app, no member used.
    internal static class Namespace { }
}
