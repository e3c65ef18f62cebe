/*
 * Stores and loads Library objects as JSON strings through the base class's in-memory value
 * helpers, one entry per library id. SetLibrary serializes under a key built from the id, and
 * GetLibrary builds the same key to read and deserialize it. Both log exceptions through
 * LoggerDispatch instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Infrastructure.LocalStorage.Model;
using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.LocalStorage
{
    public class LibraryStorage : BaseStorage, ILibraryStorage
    {
        public LibraryStorage(ILoggerDispatch loggerDispatch) : base(loggerDispatch)
        {
        }

        public async Task<Library> GetLibrary(int libraryId)
        {
            try
            {
                // The key is the prefix plus the id, so id 42 gives "library_42", which matches
                // the key SetLibrary writes.
                var value = await GetValueFromMemory(StorageConstants.LibraryKey + libraryId);

                if (value == null)
                    return null;

                return JsonConvert.DeserializeObject<Library>(value.Data);
            }
            catch (Exception ex)
            {
                // Bad JSON or a failed read also returns null, so callers cannot tell a failure
                // from a missing entry.
                LoggerDispatch.SendException(ex);
                return null;
            }
        }

        public async Task SetLibrary(Library library)
        {
            try
            {
                await SetValueInMemory(LocalObjectType.Library, JsonConvert.SerializeObject(library),
                    StorageConstants.LibraryKey + library.Id);
            }
            catch (Exception ex)
            {
                LoggerDispatch.SendException(ex);
            }
        }
    }
}
