// Stand-in for Akavache (BlobCache.UserAccount): one JSON file per key, with the time saved,
// under cache/ in the device's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Akavache
{
    public interface IBlobCache
    {
        IObservable<T> GetObject<T>(string key);
        IObservable<Unit> InsertObject<T>(string key, T value);
        IObservable<T> GetAndFetchLatest<T>(string key, Func<Task<T>> fetchFunc, Func<DateTimeOffset, bool> fetchPredicate);
    }

    public static class BlobCache
    {
        public static IBlobCache UserAccount { get; } = new JsonFileCache();
    }

    sealed class JsonFileCache : IBlobCache
    {
        /// <summary>
        /// Each entry holds only its save time and value, so entries never expire here, unlike
        /// Akavache, where InsertObject takes an optional absolute expiration.
        /// </summary>
        sealed class Entry { public DateTimeOffset Saved { get; set; } public JToken Value { get; set; } }
        static readonly object Gate = new object();

        static string PathOf(string key)
        {
            var data = Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") is { Length: > 0 } d ? d
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalroLinDevice");
            var dir = Path.Combine(data, "cache");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, Uri.EscapeDataString(key) + ".json");
        }

        static Entry Read(string key)
        {
            lock (Gate)
            {
                var path = PathOf(key);
                return File.Exists(path) ? JsonConvert.DeserializeObject<Entry>(File.ReadAllText(path),
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : null;
            }
        }

        static void Write<T>(string key, T value)
        {
            var text = JsonConvert.SerializeObject(new { Saved = DateTimeOffset.Now, Value = (object)value });
            lock (Gate) File.WriteAllText(PathOf(key), text);
        }

        public IObservable<T> GetObject<T>(string key) => Observable.Defer(() =>
            Observable.Return((Read(key) ?? throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.")).Value.ToObject<T>()));

        // Writes at once (callers may not subscribe), then reports completion.
        public IObservable<Unit> InsertObject<T>(string key, T value)
        {
            try { Write(key, value); return Observable.Return(Unit.Default); }
            catch (Exception ex) { return Observable.Throw<Unit>(ex); }
        }

        public IObservable<T> GetAndFetchLatest<T>(string key, Func<Task<T>> fetchFunc, Func<DateTimeOffset, bool> fetchPredicate) =>
            Observable.Create<T>(async o =>
            {
                var cached = Read(key);
                if (cached != null) o.OnNext(cached.Value.ToObject<T>());
                // A null fetchPredicate throws here as soon as a cached entry exists, whereas
                // Akavache treats a null predicate as always fetch.
                if (cached == null || fetchPredicate(cached.Saved))
                {
                    var fresh = await fetchFunc();
                    Write(key, fresh);
                    o.OnNext(fresh);
                }
                o.OnCompleted();
            });
    }
}
