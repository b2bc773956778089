/*
 * Keeps one in-memory list of entities for a cache key and mirrors it in Akavache's UserAccount
 * cache. Initialize fills Entities from the cache alone, or, when checkOnline is set, from the
 * cached copy followed by a copy fetched through IApiManager.GetAll. Each mutating method changes
 * the list and then writes the whole list back under the key it is given. Callers must therefore
 * pass the same key they initialized with. Reads only search the in-memory list and touch neither
 * the cache nor the network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;
using RalroLin.Helpers;
using RalroLin.Models;
using RalroLin.Protocols;

namespace RalroLin.Services
{
    public class DataStore<T> : IDataStore<T>
        where T : BaseEntity, new()
    {
        private readonly IApiManager _apiManager;

        /// <summary>
        /// Initialize and ReplaceItemsAsync replace this collection instead of modifying it, so
        /// anyone holding the old reference does not see the new items.
        /// </summary>
        [Reactive]
        public ObservableRangeCollection<T> Entities { get; private set; }
        /// <summary>
        /// Becomes true when Initialize first delivers a collection; a load that only errors leaves
        /// it false.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public DataStore(IApiManager apiManager)
        {
            Entities = new ObservableRangeCollection<T>();
            _apiManager = apiManager;
        }

        public void Initialize(string key, bool checkOnline)
        {
            if (checkOnline)
            {
                // GetAndFetchLatest can deliver twice, first the cached list and then the fetched
                // list, which it also stores under key, so Entities ends as the latest one.
                BlobCache.UserAccount.GetAndFetchLatest(key,
                async () => await GetRemoteEntitiesAsync(key),
                offset => {
                    var elapsed = DateTimeOffset.Now - offset;
                    // This branch runs only when checkOnline is true, so the predicate asks for a
                    // fetch whatever the age of the cached copy.
                    return checkOnline || elapsed > TimeSpan.FromDays(30);
                })
                .Subscribe((ObservableRangeCollection<T> x) => { Entities = x; IsInitialized = true; }, (Exception ex) => { });
                return;
            }

            // A missing key makes GetObject signal an error, which the empty handler ignores, so
            // Entities stays as built in the constructor.
            BlobCache.UserAccount.GetObject<ObservableRangeCollection<T>>(key)
            .Subscribe(x => { Entities = x; IsInitialized = true; }, ex => { });
        }

        public async Task<bool> AddItemAsync(string key, T entity)
        {
            Entities.Add(entity);

            // The whole list is rewritten each time, not just the new item.
            await BlobCache.UserAccount.InsertObject(key, Entities);
            return await Task.FromResult(true);
        }

        public async Task<bool> ReplaceItemsAsync(string key, IEnumerable<T> entities)
        {
            Entities = new ObservableRangeCollection<T>(entities);

            await BlobCache.UserAccount.InsertObject(key, Entities);
            return await Task.FromResult(true);
        }

        public async Task<bool> UpdateItemAsync(string key, T entity)
        {
            // With no match, existing is null, nothing is removed and the entity is simply added;
            // a matching entity moves to the end of the list.
            var existing = Entities.FirstOrDefault(arg => arg.Id == entity.Id);
            Entities.Remove(existing);
            Entities.Add(entity);

            await BlobCache.UserAccount.InsertObject(key, Entities);
            return await Task.FromResult(true);
        }

        public async Task<bool> DeleteItemAsync(string key, string id)
        {
            var existing = Entities.FirstOrDefault(arg => arg.Id == id);
            Entities.Remove(existing);

            await BlobCache.UserAccount.InsertObject(key, Entities);
            return await Task.FromResult(true);
        }

        public async Task<T> GetItemAsync(string id)
        {
            // Yields null when no entity has the given id.
            return await Task.FromResult(Entities.FirstOrDefault(s => s.Id == id));
        }

        public async Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false)
        {
            return await Task.FromResult(Entities);
        }

        /// <summary>
        /// A non-success response, including the offline 400, yields a copy of the current
        /// entities, so GetAndFetchLatest stores back what is already there.
        /// </summary>
        private async Task<ObservableRangeCollection<T>> GetRemoteEntitiesAsync(string key)
        {
            using (var response = await _apiManager.GetAll(key))
            {
                if (response.IsSuccessStatusCode)
                {
                    string stringResponse = await response.Content.ReadAsStringAsync();
                    // Deserialization runs on a pool thread, and the result becomes the fetched
                    // value that GetAndFetchLatest caches and delivers.
                    return await Task.Run(() => JsonConvert.DeserializeObject<ObservableRangeCollection<T>>(stringResponse));
                }
                return new ObservableRangeCollection<T>(Entities);
            }
        }
    }
}
