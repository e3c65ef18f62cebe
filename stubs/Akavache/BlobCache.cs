// Stand-in for Akavache (not served): the BlobCache entry point with its two caches, LocalMachine (kept in a file,
// see SQLitePersistentBlobCache.cs) and InMemory, and the cache operations Innovative.MyLibrary.Infrastructure.LocalStorage
// calls. Values are stored as JSON; a missing key is signalled as KeyNotFoundException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reflection;
using Akavache.Sqlite3;

namespace Akavache
{
    /// <summary>
    /// A key-value cache. Every operation is done when it is called; the observable it returns gives
    /// the result, or the error, to whoever awaits it.
    /// </summary>
    public interface IBlobCache
    {
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);

        IObservable<T> GetObject<T>(string key);

        IObservable<IEnumerable<string>> GetAllKeys();

        IObservable<Unit> Invalidate(string key);

        IObservable<Unit> InvalidateAll();
    }

    public static class BlobCache
    {
        private static IBlobCache _localMachine;
        private static IBlobCache _inMemory;
        private static readonly object Gate = new object();

        /// <summary>
        /// The cache that outlives the process: a file under the user's local application data,
        /// in a folder named after the program.
        /// </summary>
        public static IBlobCache LocalMachine
        {
            get
            {
                lock (Gate)
                {
                    if (_localMachine == null)
                    {
                        var program = Assembly.GetEntryAssembly()?.GetName().Name ?? "Akavache";
                        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), program);
                        _localMachine = new SQLitePersistentBlobCache(Path.Combine(folder, "blobs.json"));
                    }

                    return _localMachine;
                }
            }
            set
            {
                lock (Gate)
                {
                    _localMachine = value;
                }
            }
        }

        /// <summary>
        /// The cache that lives as long as the process.
        /// </summary>
        public static IBlobCache InMemory
        {
            get
            {
                lock (Gate)
                {
                    return _inMemory ?? (_inMemory = new InMemoryBlobCache());
                }
            }
            set
            {
                lock (Gate)
                {
                    _inMemory = value;
                }
            }
        }
    }
}
