/*
 * Contract for a store of T items exposed through an observable range collection, with an
 * initialization step and IsInitialized flag. Add, replace, update and delete take a key and
 * report success as a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalroLin.Helpers;

namespace RalroLin.Services
{
    public interface IDataStore<T>
    {
        ObservableRangeCollection<T> Entities { get; }

        bool IsInitialized { get; }

        void Initialize(string key, bool checkOnline);

        Task<bool> AddItemAsync(string key, T item);

        Task<bool> ReplaceItemsAsync(string key, IEnumerable<T> item);

        Task<bool> UpdateItemAsync(string key, T item);

        Task<bool> DeleteItemAsync(string key, string id);

        Task<T> GetItemAsync(string id);

        /// <summary>
        /// Passing no argument uses forceRefresh false.
        /// </summary>
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
