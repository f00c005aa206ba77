using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Resx;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.Core
{
    /// <summary>
    /// Storage class for reaching data
    /// </summary>
    public class StorageClient : IStorageClient
    {
        #region Variables
        /// <summary>
        /// Database instance
        /// </summary>
        private readonly SQLiteAsyncConnection _database;

        /// <summary>
        /// Service client
        /// </summary>
        private readonly IServiceClient _serviceClient;

        /// <summary>
        /// Database exist or not on start application
        /// </summary>
        private readonly bool _isDatabaseExists;

        /// <summary>
        /// Server unavailable state
        /// </summary>
        private bool _isServerUnAvailable;
        #endregion

        #region Events
        /// <summary>
        /// Server unavailable event
        /// </summary>
        public event EventHandler OnServerUnAvailable;
        #endregion

        #region Constructor
        /// <summary>
        /// Ctor
        /// </summary>
        public StorageClient(IServiceClient serviceClient)
        {
            _serviceClient = serviceClient;

            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string databasePath = Path.Combine(folder, "infopoint.db");
            // The check runs before the connection is opened, because opening creates the file;
            // afterwards it would always report true. The value is captured once per instance and
            // is not refreshed.
            _isDatabaseExists = File.Exists(databasePath);
            _database = new SQLiteAsyncConnection(databasePath);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Database is exist or not
        /// </summary>
        /// <returns>True or false</returns>
        public bool IsDatabaseExists()
        {
            return _isDatabaseExists;
        }

        /// <summary>
        /// Reads item from backend service
        /// </summary>
        /// <param name="id">Id can be null for none parameter</param>
        /// <param name="url">Url can be null for service.json url for parsed class</param>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>Model item</returns>
        public async Task<T> GetAsync<T>(string id = null, string userId = null, string businessId = null, string url = null) where T : StorageBase, new()
        {
            var retVal = default(T);

            try
            {
                await _database.CreateTableAsync<T>();

                // In debug builds the server is called even without a reported internet
                // connection. In release builds offline, nothing is requested and the default
                // value is returned.
                if (LocalSettings.IsDebug || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // The flag is reset before the call, so one successful attempt clears a
                    // failure recorded earlier by any method.
                    _isServerUnAvailable = false;
                    // The URL is looked up by the type name in the service configuration. With no
                    // matching entry, Find returns null and the URL access throws, which ends in
                    // the general catch and returns the default. BusinessId falls back to the
                    // current user's and then to an empty string.
                    retVal = await _serviceClient.PostAsync<T, T>(MethodOperations.SelectOne, HttpPostGetMethodNames.Get.ToString(), url ?? App.AppConfiguration.ServiceConfig.AppServiceUrls.Find(c => c.Type.Equals(typeof(T).Name)).URL, new T { Id = id, BusinessId = businessId ?? LocalSettings.User?.BusinessId ?? string.Empty }, LocalSettings.DeviceInfo.Token);
                }
            }
            catch (TaskCanceledException tce)
            {
                // A token that reports cancellation means the caller cancelled, so nothing is
                // shown or tracked. A token that does not report it is treated as an HTTP timeout,
                // which marks the server as unavailable and raises the event.
                if (tce.CancellationToken.IsCancellationRequested == false)
                {
                    _isServerUnAvailable = true;
                    OnServerUnAvailable?.Invoke(this, new EventArgs());
                    Crashes.TrackError(tce);
                    await UserDialogs.Instance.AlertAsync(tce.Message);
                }
            }
            catch (HttpRequestException hre)
            {
                // A request error while the device still has internet is reported with its own
                // message. Without internet, the user sees the offline message and nothing is
                // tracked.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(hre);
                    await UserDialogs.Instance.AlertAsync(hre.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            catch (Exception exc)
            {
                // Other errors are only tracked and are not shown to the user. The caller receives
                // default(T), null for these reference types.
                Crashes.TrackError(exc);
            }

            return retVal;
        }

        /// <summary>
        /// Reads list of item from backend service
        /// </summary>
        /// <param name="queryId">Query id from service.json</param>
        /// <param name="queryParameters">Query parameters from service.json</param>
        /// <param name="saveLocal">True or false for save and update local database</param>
        /// <param name="replaceAll">True or false to clear old data and fill new data</param>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>IEnumerable model type</returns>
        public async Task<IEnumerable<T>> GetListAsync<T>(string queryId = null, List<string> queryParameters = null, bool saveLocal = true, bool replaceAll = false) where T : StorageBase, new()
        {
            IEnumerable<T> retList = null;

            try
            {
                await _database.CreateTableAsync<T>();

                if (LocalSettings.IsDebug || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    _isServerUnAvailable = false;
                    var resultList = await _serviceClient.PostAsync<T, List<T>>(MethodOperations.SelectAll, HttpPostGetMethodNames.GetAll.ToString(), App.AppConfiguration.ServiceConfig.AppServiceUrls.Find(c => c.Type.Equals(typeof(T).Name)).URL, new T(), LocalSettings.DeviceInfo.Token, queryId, queryParameters);
                    retList = resultList;

                    if (saveLocal)
                    {
                        // Clearing happens only after a successful server call, so a failed or
                        // offline request never wipes the table. Rows that are marked deleted
                        // locally but not yet synced are cleared as well.
                        if (replaceAll)
                        {
                            await _database.DeleteAllAsync<T>();
                        }

                        foreach (var item in retList)
                        {
                            // Rows that come from the server are stored as already synced under
                            // the type name.
                            item.Sync = true;
                            item.Collection = typeof(T).Name;
                            await _database.InsertOrReplaceWithChildrenAsync(item);
                        }
                    }
                }
            }
            catch (TaskCanceledException tce)
            {
                if (tce.CancellationToken.IsCancellationRequested == false)
                {
                    _isServerUnAvailable = true;
                    OnServerUnAvailable?.Invoke(this, new EventArgs());
                    Crashes.TrackError(tce);
                    await UserDialogs.Instance.AlertAsync(tce.Message);
                }
            }
            catch (HttpRequestException hre)
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(hre);
                    await UserDialogs.Instance.AlertAsync(hre.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            // An empty server result is treated like a failed call. If the server returns zero
            // rows and saveLocal is true, the old local rows are returned instead. With
            // replaceAll, those rows were already cleared, so the result is empty.
            if (retList == null || !retList.Any())
            {
                if (saveLocal)
                {
                    var pre = await _database.GetAllWithChildrenAsync<T>();
                    retList = pre.Where(i => !i.Deleted);
                }
                else
                {
                    retList = new List<T>();
                }
            }

            return retList;
        }

        /// <summary>
        /// Reads list of aggregate query item from backend service
        /// </summary>
        /// <param name="queryId">Query id from service.json</param>
        /// <param name="queryParameters">Query parameters from service.json</param>
        /// <param name="saveLocal">True or false for save and update local database</param>
        /// <param name="replaceAll">True or false to clear old data and fill new data</param>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>IEnumerable model type</returns>
        public async Task<IEnumerable<T>> GetAggregateAsync<T>(string queryId = null, List<string> queryParameters = null, bool saveLocal = true, bool replaceAll = false) where T : StorageBase, new()
        {
            IEnumerable<T> retList = null;
            try
            {
                if (LocalSettings.IsDebug || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    _isServerUnAvailable = false;
                    // Uses the NoAccessCheckList operation and never writes its results to the
                    // local database, even when saveLocal is true. saveLocal only decides whether
                    // the local table is read as a fallback.
                    var resultList = await _serviceClient.PostAsync<T, List<T>>(MethodOperations.NoAccessCheckList, HttpPostGetMethodNames.GetAggregate.ToString(), App.AppConfiguration.ServiceConfig.AppServiceUrls.Find(c => c.Type.Equals(typeof(T).Name)).URL, new T(), LocalSettings.DeviceInfo.Token, queryId, queryParameters);
                    retList = resultList;
                }
            }
            catch (TaskCanceledException tce)
            {
                if (tce.CancellationToken.IsCancellationRequested == false)
                {
                    _isServerUnAvailable = true;
                    OnServerUnAvailable?.Invoke(this, new EventArgs());
                    Crashes.TrackError(tce);
                    await UserDialogs.Instance.AlertAsync(tce.Message);
                }
            }
            catch (HttpRequestException hre)
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(hre);
                    await UserDialogs.Instance.AlertAsync(hre.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            // The table for T is created just before the local read, since the server path
            // above does not create it.
            if (retList == null || !retList.Any())
            {
                if (saveLocal)
                {
                    await _database.CreateTableAsync<T>();
                    var pre = await _database.GetAllWithChildrenAsync<T>();
                    retList = pre.Where(i => !i.Deleted);
                }
                else
                {
                    retList = new List<T>();
                }
            }

            return retList;
        }

        /// <summary>
        /// Read local database item from local sqlite database
        /// </summary>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>IEnumerable model type</returns>
        public async Task<IEnumerable<T>> GetListLocalAsync<T>() where T : StorageBase, new()
        {
            IEnumerable<T> retList = new List<T>();

            try
            {
                await _database.CreateTableAsync<T>();

                var pre = await _database.GetAllWithChildrenAsync<T>();
                retList = pre.Where(i => !i.Deleted);
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            return retList;
        }

        /// <summary>
        /// Saves model to server database
        /// </summary>
        /// <param name="item">Model entity</param>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>True or false</returns>
        public async Task<bool> SaveAsync<T>(T item, bool newRecord = false) where T : StorageBase, new()
        {
            try
            {
                await _database.CreateTableAsync<T>();

                bool saved = false;
                if (LocalSettings.IsDebug || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    _isServerUnAvailable = false;
                    // The nine-argument overload passes an empty query id, a null parameter list
                    // and an empty string before newRecord. A null device token is sent as an
                    // empty string.
                    saved = await _serviceClient.PostAsync<T, bool>(MethodOperations.Save, string.Empty, App.AppConfiguration.ServiceConfig.AppServiceUrls.Find(c => c.Type.Equals(typeof(T).Name)).URL, item, LocalSettings.DeviceInfo.Token ?? string.Empty, string.Empty, null, string.Empty, newRecord);
                }

                // False covers the offline case, in which nothing was sent and nothing was
                // stored locally. Otherwise the server's boolean answer is returned.
                return saved;
            }
            catch (TaskCanceledException tce)
            {
                if (tce.CancellationToken.IsCancellationRequested == false)
                {
                    _isServerUnAvailable = true;
                    OnServerUnAvailable?.Invoke(this, new EventArgs());
                    Crashes.TrackError(tce);
                    await UserDialogs.Instance.AlertAsync(tce.Message);
                }
            }
            catch (HttpRequestException hre)
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(hre);
                    await UserDialogs.Instance.AlertAsync(hre.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            return false;
        }
        #endregion

        #region Local Sqlite Database Usage
        /// <summary>
        /// Reads local only item from database
        /// </summary>
        /// <param name="id">Id can be null for none parameter</param>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>Local model item</returns>
        public async Task<T> GetLocalAsync<T>(string id = null) where T : StorageBase, new()
        {
            var retVal = default(T);

            try
            {
                await _database.CreateTableAsync<T>();

                // A blank id returns the first row not marked deleted, whatever its id. All rows
                // are loaded with their children and then filtered in memory.
                if (!string.IsNullOrWhiteSpace(id))
                {
                    var pre = await _database.GetAllWithChildrenAsync<T>();
                    retVal = pre.Where(i => i.Id == id && !i.Deleted).FirstOrDefault();
                }
                else
                {
                    var pre = await _database.GetAllWithChildrenAsync<T>();
                    retVal = pre.Where(i => !i.Deleted).FirstOrDefault();
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            return retVal;
        }

        /// <summary>
        /// Saves model to local database
        /// </summary>
        /// <param name="item">Model entity</param>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>True or false</returns>
        public async Task<bool> SaveLocalAsync<T>(T item) where T : StorageBase, new()
        {
            try
            {
                await _database.CreateTableAsync<T>();

                // Local saves mark the item as synced, although it has not been sent to the
                // server.
                item.Collection = typeof(T).Name;
                item.Sync = true;
                await _database.InsertOrReplaceWithChildrenAsync(item);

                return true;
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            return false;
        }

        /// <summary>
        /// Reads local only generic item from database
        /// </summary>
        /// <param name="id">Id cannot be null for onli specific item</param>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>Local model item</returns>
        public async Task<T> GetLocalGenericAsync<T>(string id) where T : class, new()
        {
            var retVal = default(T);

            try
            {
                // Generic values share one StorageBaseLocal table keyed by id, and each value is
                // stored as JSON text.
                await _database.CreateTableAsync(typeof(StorageBaseLocal));

                var item = default(StorageBaseLocal);
                if (!string.IsNullOrWhiteSpace(id))
                {
                    var pre = await _database.GetAllWithChildrenAsync<StorageBaseLocal>();
                    item = pre.Where(i => i.Id == id).FirstOrDefault();
                }
                // A missing row, a blank id or empty data returns default(T), which is null
                // because T is a class.
                if (!string.IsNullOrWhiteSpace(item?.Data))
                {
                    retVal = JsonConvert.DeserializeObject<T>(item.Data);
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            return retVal;
        }

        /// <summary>
        /// Saves model to local generic database
        /// </summary>
        /// <param name="id">Id for generic object key</param>
        /// <param name="item">Model entity</param>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>True or false</returns>
        public async Task<bool> SaveLocalGenericAsync<T>(string id, T item) where T : class, new()
        {
            try
            {
                await _database.CreateTableAsync(typeof(StorageBaseLocal));

                // Saving the same id again replaces the earlier JSON through insert-or-replace.
                var newItem = new StorageBaseLocal() { Id = id, Data = JsonConvert.SerializeObject(item) };
                await _database.InsertOrReplaceWithChildrenAsync(newItem);

                return true;
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            return false;
        }

        /// <summary>
        /// Deletes local generic item from database
        /// </summary>
        /// <param name="id">Id for generic object key</param>
        /// <returns>True or false</returns>
        public async Task<bool> DeleteLocalGenericAsync(string id)
        {
            try
            {
                // Deletes by primary key. Deleting a missing id still returns true.
                await _database.DeleteAsync<StorageBaseLocal>(id);

                return true;
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            return false;
        }

        /// <summary>
        /// Delete all local model
        /// </summary>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>Delete state</returns>
        public async Task<bool> DeleteAllAsync<T>() where T : StorageBase, new()
        {
            try
            {
                bool result = false;
                if (LocalSettings.IsDebug || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    _isServerUnAvailable = false;
                    // The request carries only the configured business id, so the hard delete
                    // covers that business.
                    result = await _serviceClient.PostAsync<T, bool>(MethodOperations.HardDeleteAll, string.Empty, App.AppConfiguration.ServiceConfig.AppServiceUrls.Find(c => c.Type.Equals(typeof(T).Name)).URL, new T { BusinessId = App.BusinessEntityConfiguration.Id }, LocalSettings.DeviceInfo.Token ?? string.Empty);
                }

                // result is true only when the server confirmed the hard delete. Otherwise every
                // row not yet deleted is marked Deleted, so local reads hide it while it stays
                // stored. Sync is set to false so each row stays a pending deletion.
                if (result)
                {
                    await _database.DeleteAllAsync<T>();
                }
                else
                {
                    var entityList = await _database.Table<T>().Where(i => i.Deleted == false).ToListAsync();
                    if (entityList != null && entityList.Any())
                    {
                        foreach (T entity in entityList)
                        {
                            entity.Sync = false;
                            entity.Deleted = true;
                            await _database.UpdateWithChildrenAsync(entity);
                        }
                    }
                }

                // Returns true both for a server delete and for the local soft delete. Only an
                // exception gives false.
                return true;
            }
            catch (TaskCanceledException tce)
            {
                if (tce.CancellationToken.IsCancellationRequested == false)
                {
                    _isServerUnAvailable = true;
                    OnServerUnAvailable?.Invoke(this, new EventArgs());
                    Crashes.TrackError(tce);
                    await UserDialogs.Instance.AlertAsync(tce.Message);
                }
            }
            catch (HttpRequestException hre)
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(hre);
                    await UserDialogs.Instance.AlertAsync(hre.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            return false;
        }

        /// <summary>
        /// Delete item from local and server database
        /// </summary>
        /// <param name="item">Parameter item</param>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>True or false</returns>
        public async Task<bool> DeleteAsync<T>(T item) where T : StorageBase
        {
            bool deleted = false;

            try
            {
                if (LocalSettings.IsDebug || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    _isServerUnAvailable = false;
                    deleted = await _serviceClient.PostAsync<T, bool>(MethodOperations.Delete, string.Empty, App.AppConfiguration.ServiceConfig.AppServiceUrls.Find(c => c.Type.Equals(typeof(T).Name)).URL, item, LocalSettings.DeviceInfo.Token ?? string.Empty);
                }

                // deleted stays false when the device is offline and not in debug, so the row is
                // soft-deleted instead of removed.
                if (deleted)
                {
                    await _database.DeleteAsync<T>(item.Id);
                }
                else
                {
                    // Sync false with Deleted true marks the row as a pending deletion. It stays
                    // in the table but is hidden from every local read that filters on Deleted.
                    item.Sync = false;
                    item.Deleted = true;
                    await _database.UpdateWithChildrenAsync(item);
                }
            }
            catch (TaskCanceledException tce)
            {
                // A timeout keeps the row as a pending deletion, like a refused server delete.
                // Only the row itself is updated here, while the other paths update it with its
                // children.
                if (tce.CancellationToken.IsCancellationRequested == false)
                {
                    item.Sync = false;
                    item.Deleted = true;
                    await _database.UpdateAsync(item);
                    _isServerUnAvailable = true;
                    OnServerUnAvailable?.Invoke(this, new EventArgs());
                    Crashes.TrackError(tce);
                    await UserDialogs.Instance.AlertAsync(tce.Message);
                }
            }
            catch (HttpRequestException hre)
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(hre);
                    await UserDialogs.Instance.AlertAsync(hre.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            catch (Exception exc)
            {
                // Any other failure, including one from the local delete after a successful server
                // call, also leaves the row marked as a pending deletion. The method then returns
                // the server result held in deleted.
                item.Sync = false;
                item.Deleted = true;
                await _database.UpdateWithChildrenAsync(item);

                Crashes.TrackError(exc);
            }

            return deleted;
        }

        /// <summary>
        /// Delete item from local and server with id
        /// </summary>
        /// <param name="id">Id for item model</param>
        /// <typeparam name="T">Model type</typeparam>
        /// <returns>True or false</returns>
        public async Task<bool> DeleteAsync<T>(string id) where T : StorageBase, new()
        {
            try
            {
                T item;
                // With a blank id, the first row that is not marked deleted is chosen, so a blank
                // id deletes an arbitrary record. A null or missing row returns false.
                if (!string.IsNullOrWhiteSpace(id))
                {
                    item = await _database.Table<T>().Where(i => i.Id == id && i.Deleted == false).FirstOrDefaultAsync();
                }
                else
                {
                    item = await _database.Table<T>().Where(i => i.Deleted == false).FirstOrDefaultAsync();
                }

                if (item != null)
                {
                    return await DeleteAsync(item);
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }

            return false;
        }
        #endregion

        #region Utils
        /// <summary>
        /// Is service reachable, cleared when connection has been established
        /// </summary>
        /// <returns>True or false</returns>
        public bool IsServerUnAvailable()
        {
            return _isServerUnAvailable;
        }
        #endregion
    }
}
