// Stand-in for Xamarin.Essentials' storage (its netstandard build throws on this machine):
// Preferences and SecureStorage kept as key=value files in the device folder, so they
// survive a restart. The device folder is SYMENIX_DEVICE_DIR, else a folder under the user's
// local application data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    internal sealed class KeyValueFile
    {
        private readonly string _name;

        public KeyValueFile(string name)
        {
            _name = name;
        }

        private string Path
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("SYMENIX_DEVICE_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SymeNix.Device");
                Directory.CreateDirectory(folder);
                return System.IO.Path.Combine(folder, _name);
            }
        }

        public Dictionary<string, string> Read()
        {
            lock (this)
            {
                var path = Path;
                if (!File.Exists(path))
                    return new Dictionary<string, string>();
                return File.ReadAllLines(path).Where(l => l.Contains("="))
                    .Select(l => l.Split(new[] { '=' }, 2))
                    .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
            }
        }

        public void Write(Action<Dictionary<string, string>> change)
        {
            lock (this)
            {
                var values = Read();
                change(values);
                File.WriteAllLines(Path, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            }
        }
    }

    public static class Preferences
    {
        private static readonly KeyValueFile File = new KeyValueFile("preferences.txt");

        public static string Get(string key, string defaultValue) => File.Read().TryGetValue(key, out var value) ? value : defaultValue;

        public static void Set(string key, string value) => File.Write(values =>
        {
            if (value == null)
                values.Remove(key);
            else
                values[key] = value;
        });

        public static bool ContainsKey(string key) => File.Read().ContainsKey(key);

        public static void Remove(string key) => File.Write(values => values.Remove(key));
    }

    public static class SecureStorage
    {
        /// <summary>
        /// SecureStorage values go to this file as escaped plain text next to the preferences,
        /// whereas Xamarin.Essentials on Android encrypts each value with a key kept in the Android
        /// Keystore before storing it.
        /// </summary>
        private static readonly KeyValueFile File = new KeyValueFile("securestorage.txt");

        public static Task<string> GetAsync(string key) => Task.FromResult(File.Read().TryGetValue(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            File.Write(values => values[key] = value);
            return Task.CompletedTask;
        }

        public static void RemoveAll() => File.Write(values => values.Clear());
    }
}
