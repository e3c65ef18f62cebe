// Stand-in for Akavache.Sqlite3 (not served): SQLitePersistentBlobCache is the cache behind BlobCache.LocalMachine.
// Here it keeps its entries in one JSON file instead of an SQLite database, rewritten on every change. The table
// attributes that models of the real cache carry do nothing here.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache : InMemoryBlobCache
    {
        private readonly string _path;

        /// <summary>
        /// Opens the cache kept in the file at path; the file and its folder are made on the first
        /// change.
        /// </summary>
        public SQLitePersistentBlobCache(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                Entries = JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(path)) ?? Entries;
            }
        }

        protected override void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            var temporary = _path + ".tmp";
            File.WriteAllText(temporary, JsonConvert.SerializeObject(Entries));
            if (File.Exists(_path))
            {
                File.Replace(temporary, _path, null);
            }
            else
            {
                File.Move(temporary, _path);
            }
        }
    }
}

namespace Akavache.Sqlite3.Internal
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute
    {
    }
}
