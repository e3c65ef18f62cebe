/*
 * Contract for showing a Library in the UI and asynchronously reporting whether it changed.
 */
using Innovative.MyLibrary.Domain.Model.Services;
using System.Threading.Tasks;

namespace MyLibrary.Helpers.LibraryInfo
{
    public interface IRefreshLibraryInfo
    {
        void RefreshLibraryUI(Library library);
        Task<bool> CheckLibraryChanged();
    }
}
