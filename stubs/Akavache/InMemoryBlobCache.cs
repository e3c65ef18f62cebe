// Stand-in for Akavache's in-memory cache (Akavache is not served): keys map to JSON text and an optional expiry
// time. A key past its expiry counts as missing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Akavache
{
    public class InMemoryBlobCache : IBlobCache
    {
        /// <summary>
        /// One stored value: its JSON text and when it expires, if ever.
        /// </summary>
        protected class Entry
        {
            public string Json { get; set; }

            public DateTimeOffset? Expires { get; set; }
        }

        protected readonly object Gate = new object();

        protected Dictionary<string, Entry> Entries { get; set; } = new Dictionary<string, Entry>();

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            var json = JsonConvert.SerializeObject(value);
            return Change(() => Entries[key] = new Entry { Json = json, Expires = absoluteExpiration });
        }

        public IObservable<T> GetObject<T>(string key)
        {
            string json;
            lock (Gate)
            {
                if (!Entries.TryGetValue(key, out var entry) || IsExpired(entry))
                {
                    return Observable.Throw<T>(new KeyNotFoundException("The key " + key + " is not in the cache."));
                }

                json = entry.Json;
            }

            return Observable.Return(JsonConvert.DeserializeObject<T>(json));
        }

        public IObservable<IEnumerable<string>> GetAllKeys()
        {
            lock (Gate)
            {
                return Observable.Return<IEnumerable<string>>(Entries.Where(e => !IsExpired(e.Value)).Select(e => e.Key).ToList());
            }
        }

        public IObservable<Unit> Invalidate(string key)
        {
            return Change(() => Entries.Remove(key));
        }

        public IObservable<Unit> InvalidateAll()
        {
            return Change(() => Entries.Clear());
        }

        /// <summary>
        /// Called after every change, under the lock; a cache that keeps its entries elsewhere
        /// writes them there.
        /// </summary>
        protected virtual void Save()
        {
        }

        private IObservable<Unit> Change(Action change)
        {
            try
            {
                lock (Gate)
                {
                    change();
                    Save();
                }
            }
            catch (Exception ex)
            {
                return Observable.Throw<Unit>(ex);
            }

            return Observable.Return(Unit.Default);
        }

        private static bool IsExpired(Entry entry)
        {
            return entry.Expires.HasValue && entry.Expires.Value <= DateTimeOffset.Now;
        }
    }
}
