/*
 * Contract for storage of StorageBase items, with paired remote-style and Local calls for reading,
 * saving and deleting. It also reports server availability both by a query and by an event, so
 * callers can either check the state or react when it changes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using System;

namespace SydaRel.Infopoint.Mobile.Core
{
    public interface IStorageClient
    {
        bool IsDatabaseExists();

        bool IsServerUnAvailable();

        event EventHandler OnServerUnAvailable;

        Task<bool> DeleteAllAsync<T>() where T : StorageBase, new();

        Task<bool> DeleteAsync<T>(T item) where T : StorageBase;
        Task<bool> DeleteAsync<T>(string id) where T : StorageBase, new();

        Task<T> GetAsync<T>(string id = null, string userId = null, string businessId = null, string url = null) where T : StorageBase, new();
        Task<IEnumerable<T>> GetListLocalAsync<T>() where T : StorageBase, new();
        Task<T> GetLocalAsync<T>(string id = null) where T : StorageBase, new();
        Task<T> GetLocalGenericAsync<T>(string id = null) where T : class, new();

        /// <summary>
        /// Defaults are saveLocal true and replaceAll false. GetAggregateAsync below takes the same
        /// parameters with the same defaults.
        /// </summary>
        Task<IEnumerable<T>> GetListAsync<T>(string queryId = null, List<string> queryParameters = null,
            bool saveLocal = true,
            bool replaceAll = false)
            where T : StorageBase, new();

        Task<IEnumerable<T>> GetAggregateAsync<T>(string queryId = null, List<string> queryParameters = null,
            bool saveLocal = true,
            bool replaceAll = false)
            where T : StorageBase, new();

        Task<bool> SaveAsync<T>(T item, bool newRecord = false) where T : StorageBase, new();
        Task<bool> SaveLocalAsync<T>(T item) where T : StorageBase, new();

        /// <summary>
        /// The Generic local calls key each item by an explicit id. They accept any class with a
        /// parameterless constructor, not only StorageBase types.
        /// </summary>
        Task<bool> SaveLocalGenericAsync<T>(string id, T item) where T : class, new();

        Task<bool> DeleteLocalGenericAsync(string id);
    }
}
