/*
 * Stores library logins locally, looked up by site id, removable singly by library id or
 * invalidated together.
 */
using Innovative.MyLibrary.Domain.Model.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Local
{
    public interface IAuthStorage
    {
        Task<List<LibraryLogin>> GetLibraryLogins();

        Task<LibraryLogin> GetLibraryLogin(int siteId);

        Task AddLogin(LibraryLogin login);

        Task RemoveLogin(int libraryId);

        Task InvalidateAll();
    }
}
