/*
 * References Akavache's SQLite blob cache type; running the static constructor throws.
 */
using System;
using Akavache.Sqlite3;

namespace Innovative.MyLibrary.Infrastructure.LocalStorage
{
	[Preserve]
	public static class LinkerPreserve
    {
		static LinkerPreserve()
        {
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
        }
    }
}
