/*
 * Keeps per-library lists of lowercased item ids for checkouts and holds in Akavache's persistent
 * LocalMachine cache, plus single JSON packages in either the persistent or the in-memory cache.
 * Each list is stored as a JSON string array inside a LocalObject, under the key CheckoutKey or
 * HoldsKey followed by the library id. GetDataByObjectType is the shared read path: the read, add
 * and remove helpers all fetch the current list through it, then change it and write the whole
 * list back. Invalidate and InvalidateAll log failures through the injected dispatcher instead of
 * throwing.
 */
using Akavache;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Infrastructure.LocalStorage.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Infrastructure.LocalStorage
{
    public class BaseStorage
    {
        /// <summary>
        /// Used only by the instance methods that invalidate cache entries, to report caught
        /// exceptions.
        /// </summary>
        protected readonly ILoggerDispatch LoggerDispatch;

        public BaseStorage(ILoggerDispatch loggerDispatch)
        {
            LoggerDispatch = loggerDispatch; 
        }

        /// <summary>
        /// Returns an empty list, not null, when nothing is stored for this type and library or the
        /// stored Data is blank.
        /// </summary>
        protected async Task<List<String>> GetDataInternal(LocalObjectType objectType, string libraryId)
        {
            var data = new List<String>();

            var localObj = await GetDataByObjectType(objectType, libraryId);

            if (!string.IsNullOrWhiteSpace(localObj?.Data))
            {
                data = (List<String>)JsonConvert.DeserializeObject(localObj.Data, typeof(List<String>));
            }

            return data;
        }

        /// <summary>
        /// Appends without checking for an existing entry, so adding the same id twice stores it
        /// twice.
        /// </summary>
        protected static async Task AddValueToStorage(LocalObjectType objectType, string itemId, string libraryId)
        {
            var existing = new List<String>();
            try
            {
                // Ids are lowercased here and in removal so that "AB1" and "ab1" refer to the same
                // entry.
                itemId = itemId.ToLower();
                var localObj = await GetDataByObjectType(objectType, libraryId);

                if (!string.IsNullOrWhiteSpace(localObj?.Data))
                {
                    existing = (List<String>)JsonConvert.DeserializeObject(localObj.Data, typeof(List<String>));
                }
            }
            catch (KeyNotFoundException)
            {
            }

            // A missing or blank list starts empty, so the first add for a library stores a
            // one-item array.
            existing.Add(itemId);
            var localSearchObject = new LocalObject()
            {
                Data = JsonConvert.SerializeObject(existing),
                LastModified = DateTime.Now,
                ObjectType = objectType
            };
            // Any object type other than Checkouts is filed under the holds key.
            var localKey = objectType == LocalObjectType.Checkouts ? StorageConstants.CheckoutKey : StorageConstants.HoldsKey;

            await BlobCache.LocalMachine.InsertObject(localKey + libraryId, localSearchObject);
        }

        /// <summary>
        /// A null or whitespace id returns before the cache is read or written.
        /// </summary>
        protected static async Task RemoveValueFromStorage(LocalObjectType objectType, string itemId, string libraryId)
        {
            if (string.IsNullOrWhiteSpace(itemId))
                return;

            itemId = itemId.ToLower();
            var dataCollection = new List<string>();

            try
            {
                var listObject = await GetDataByObjectType(objectType, libraryId);
                if (!string.IsNullOrWhiteSpace(listObject?.Data))
                {
                    dataCollection = (List<String>) JsonConvert.DeserializeObject(listObject.Data, typeof(List<String>));
                }
            }
            catch (KeyNotFoundException)
            {
            }

            // List.Remove drops only the first match, and the list is written back even when the
            // id was absent, which refreshes LastModified.
            dataCollection.Remove(itemId);
            var localSearchObject = new LocalObject()
            {
                Data = JsonConvert.SerializeObject(dataCollection),
                LastModified = DateTime.Now,
                ObjectType = objectType
            };
            var localKey = objectType == LocalObjectType.Checkouts ? StorageConstants.CheckoutKey : StorageConstants.HoldsKey;

            await BlobCache.LocalMachine.InsertObject(localKey + libraryId, localSearchObject);
        }

        protected static async Task RemoveAllValuesFromStorage(LocalObjectType objectType)
        {
            var localKey = objectType == LocalObjectType.Checkouts ? StorageConstants.CheckoutKey : StorageConstants.HoldsKey;
            // Matches the bare key or the key followed by digits only, so lists for library ids
            // containing letters or other characters are not removed here.
            var holdsRegex = new Regex(@"^" + localKey + @"[0-9]*$");
            var keys = (await BlobCache.LocalMachine.GetAllKeys()).Where(k => holdsRegex.IsMatch(k));

            foreach (var key in keys)
            {
                await BlobCache.LocalMachine.Invalidate(key);
            }
        }

        /// <summary>
        /// Returns null when no entry exists for the computed key; callers treat null and blank
        /// Data as an empty list.
        /// </summary>
        protected static async Task<LocalObject> GetDataByObjectType(LocalObjectType objectType, string libraryId)
        {
            IObservable<LocalObject> searchPackage;

            try
            {
                var localKey = objectType == LocalObjectType.Checkouts ? StorageConstants.CheckoutKey : StorageConstants.HoldsKey;
                // For example, library id "42" on checkouts reads the key CheckoutKey + "42".
                localKey += libraryId;
                searchPackage = BlobCache.LocalMachine.GetObject<LocalObject>(localKey);
                return await searchPackage;
            }
            catch (KeyNotFoundException)
            {
            }
            return null;
        }
        
        /// <summary>
        /// In-memory entries live only for the life of the process and are not removed by
        /// InvalidateAll.
        /// </summary>
        protected static async Task SetValueInMemory(LocalObjectType objectType, string json, string key)
        {
            // Serialize with JSON.NET and save it into the cache
            var package = new LocalObject {Data = json, LastModified = DateTime.Now, ObjectType = objectType};
            await BlobCache.InMemory.InsertObject(key, package);
        }

        protected static async Task DeleteValueFromMemory(string key)
        {
            await BlobCache.InMemory.Invalidate(key);
        }

        /// <summary>
        /// A missing key yields null rather than an exception.
        /// </summary>
        protected static async Task<LocalObject> GetValueFromMemory(string key)
        {
            try
            {
                return await BlobCache.InMemory.GetObject<LocalObject>(key);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// With a null expiration the entry is stored without an expiry time.
        /// </summary>
        protected static async Task SetValueInStorage(LocalObjectType objectType, string json, string key, DateTimeOffset? expiration = null)
        {
            // Serialize with JSON.NET and save it into the cache
            var package = new LocalObject {Data = json, LastModified = DateTime.Now, ObjectType = objectType};
            await BlobCache.LocalMachine.InsertObject(key, package, expiration);
        }

        /// <summary>
        /// Reads the LocalMachine cache rather than the in-memory one; a missing key yields null.
        /// </summary>
        protected static async Task<LocalObject> GetValueFromStorage(string key)
        {
            try
            {
                return await BlobCache.LocalMachine.GetObject<LocalObject>(key);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the whole persistent cache, including lists for every library, but leaves
        /// BlobCache.InMemory untouched.
        /// </summary>
        public async Task InvalidateAll()
        {
            try
            {
                await BlobCache.LocalMachine.InvalidateAll();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers cannot tell that clearing
                // failed.
                LoggerDispatch.SendException(ex);
            }
        }

        /// <summary>
        /// Invalidate errors are also logged and not rethrown.
        /// </summary>
        protected async Task Invalidate(string key)
        {
            try
            {
                await BlobCache.LocalMachine.Invalidate(key);
            }
            catch (Exception ex)
            {
                LoggerDispatch.SendException(ex);
            }
        }
    }
}
