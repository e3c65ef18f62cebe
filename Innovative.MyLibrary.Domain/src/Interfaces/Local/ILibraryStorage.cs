/*
 * Stores a Library locally, read back by its integer library id.
 */
using Innovative.MyLibrary.Domain.Model.Services;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Local
{
    public interface ILibraryStorage
    {
        Task<Library> GetLibrary(int libraryId);

        Task SetLibrary(Library library);
    }
}
