// Stand-in for Xamarin.Essentials Preferences and SecureStorage: typed values kept as JSON in
// preferences.json / securestorage.json in the device's data folder.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    sealed class JsonStore
    {
        readonly string _file;
        public JsonStore(string file) => _file = file;

        string FilePath()
        {
            var dir = Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") is { Length: > 0 } d ? d
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalroLinDevice");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, _file);
        }

        JObject Load()
        {
            var path = FilePath();
            if (!File.Exists(path)) return new JObject();
            using var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None };
            return JObject.Load(reader);
        }

        public T Get<T>(string key, T defaultValue)
        {
            lock (this) return Load().TryGetValue(key, out var v) ? v.ToObject<T>() : defaultValue;
        }

        // A null value removes the key.
        public void Set(string key, object value) => Change(o => { if (value == null) o.Remove(key); else o[key] = JToken.FromObject(value); });

        public void Change(Action<JObject> change)
        {
            lock (this)
            {
                var o = Load();
                change(o);
                File.WriteAllText(FilePath(), o.ToString());
            }
        }
    }

    public static class Preferences
    {
        static readonly JsonStore Store = new JsonStore("preferences.json");

        public static string Get(string key, string defaultValue) => Store.Get(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Store.Get(key, defaultValue);
        public static int Get(string key, int defaultValue) => Store.Get(key, defaultValue);
        // DateTime is kept in the round-trip ("o") form, so ticks and Kind come back exactly.
        public static DateTime Get(string key, DateTime defaultValue) =>
            Store.Get<string>(key, null) is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : defaultValue;

        public static void Set(string key, string value) => Store.Set(key, value);
        public static void Set(string key, bool value) => Store.Set(key, value);
        public static void Set(string key, int value) => Store.Set(key, value);
        public static void Set(string key, DateTime value) => Store.Set(key, value.ToString("o", CultureInfo.InvariantCulture));

        public static void Clear() => Store.Change(o => o.RemoveAll());
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Values are written as plain JSON text, unlike Xamarin.Essentials, which encrypts them
        /// with the platform's keystore.
        /// </summary>
        static readonly JsonStore Store = new JsonStore("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get<string>(key, null));

        public static Task SetAsync(string key, string value)
        {
            Store.Set(key, value ?? throw new ArgumentNullException(nameof(value)));
            return Task.CompletedTask;
        }

        public static void RemoveAll() => Store.Change(o => o.RemoveAll());
    }
}
