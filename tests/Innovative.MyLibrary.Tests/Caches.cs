using System;
using System.IO;
using Akavache;
using Akavache.Sqlite3;
using Xunit;

namespace Innovative.MyLibrary.Tests
{
    [CollectionDefinition(Name)]
    public class Caches
    {
        public const string Name = "BlobCache";
    }

    /// <summary>
    /// Base of the tests that use BlobCache: they run one after another (one collection), each with
    /// empty caches, the persistent one in a file of its own that is removed afterwards.
    /// </summary>
    [Collection(Caches.Name)]
    public abstract class CacheTest : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), "mylibrary-tests-" + Guid.NewGuid().ToString("N") + ".json");

        protected CacheTest()
        {
            BlobCache.LocalMachine = new SQLitePersistentBlobCache(_file);
            BlobCache.InMemory = new InMemoryBlobCache();
        }

        public void Dispose()
        {
            File.Delete(_file);
        }
    }
}
