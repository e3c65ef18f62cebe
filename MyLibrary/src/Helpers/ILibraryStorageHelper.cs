/*
 * Contract that raises LibraryChanged with a Library and offers an awaitable RefreshLibrary.
 */
using Innovative.MyLibrary.Domain.Model.Services;
using System;
using System.Threading.Tasks;

namespace MyLibrary.Helpers
{
    public interface ILibraryStorageHelper
    {
        event EventHandler<Library> LibraryChanged;
        Task RefreshLibrary();
    }
}
