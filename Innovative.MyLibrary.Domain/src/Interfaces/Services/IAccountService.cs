/*
 * Service-level account operations that return ServiceModel wrappers around domain models. The
 * read methods take useCache flags that default to true.
 */
using Innovative.MyLibrary.Domain.Model.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Services
{
    public interface IAccountService
    {
        Task<ServiceModel<List<Checkout>>> GetPreCachedCheckouts();

        /// <summary>
        /// Checkouts and holds take a second flag, useCacheInEtitles, which also defaults to true.
        /// </summary>
        Task<ServiceModel<List<Checkout>>> GetCheckouts(bool useCache = true, bool useCacheInEtitles = true);

        Task<ServiceModel<List<Fine>>> GetFines(bool useCache = true);

        Task<ServiceModel<List<Hold>>> GetPreCachedHolds();

        Task<ServiceModel<List<Hold>>> GetHolds(bool useCache = true, bool useCacheInEtitles = true);

        Task<ServiceModel<Profile>> GetProfile(bool useCache = true);

        Task<ServiceModel<ActionResponse>> UpdateAccountEmail(string email);

        Task<ServiceModel<ActionResponse>> UpdatePin(string oldPin, string newPin);

        /// <summary>
        /// These two return a plain Task with no ServiceModel result.
        /// </summary>
        Task FetchEtitles();
        Task DeleteLibraryProfileFromMemory();

        Task<ServiceModel<List<Notification>>> GetNotifications();
        Task<ServiceModel<Model.Services.EmptyModel>> RemoveEphemeralHolds();
    }
}
