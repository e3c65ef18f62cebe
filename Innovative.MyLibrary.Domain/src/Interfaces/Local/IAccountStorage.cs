/*
 * Local store for account data. It keeps profiles and e-title checkouts per library id, plus lists
 * of holds, checkouts, fines, ephemeral holds and notifications. Whole lists are written with Set
 * methods and read back with Get methods, while vendor item ids are added or removed one at a time
 * per library.
 */
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Local
{
    public interface IAccountStorage
    {
        Task<Profile> GetLibraryProfileFromMemory(int libraryId);

        Task<EtitleCheckoutApiModel> GetEtitleCheckoutFromMemory(int libraryId);

        Task AddProfileToMemory(Profile profile, int libraryId);

        Task AddEtitleCheckoutToMemory(EtitleCheckoutApiModel eTitle, int libraryId);

        Task SetHoldsToMemory(List<Hold> holds);

        Task SetCheckoutsToMemory(List<Checkout> checkouts);

        Task SetFinesToMemory(List<Fine> fines);

        Task<List<Hold>> GetAccountHoldsFromMemory();

        Task<List<Checkout>> GetAccountCheckoutsFromMemory();

        Task<List<Fine>> GetAccountFinesFromMemory();

        /// <summary>
        /// Keyed by a vendor item id string together with a library id, unlike the whole-list
        /// setters above, which take no library id.
        /// </summary>
        Task AddToHolds(string vendorItemId, int libraryId);

        Task AddToCheckouts(string vendorItemId, int libraryId);

        Task RemoveFromHolds(string vendorItemId, int libraryId);

        Task RemoveFromCheckouts(string vendorItemId, int libraryId);

        Task RemoveAllHolds();

        Task RemoveAllCheckouts();

        Task DeleteLibraryProfileFromMemory(int libraryId);

        /// <summary>
        /// Returns string lists per library id, whereas the FromMemory getters return typed lists
        /// with no library id.
        /// </summary>
        Task<List<string>> GetHolds(int libraryId);

        Task<List<string>> GetCheckouts(int libraryId);

        Task AddToEphemeralHolds(EphemeralHold hold);
        Task<List<EphemeralHold>> GetEphemeralHolds();
        Task SetEphemeralHolds(List<EphemeralHold> holds);
        Task RemoveAllEphemeralHolds();

        /// <summary>
        /// Notifications are kept as NotificationApiModel objects, not service models.
        /// </summary>
        Task SetNotificationsToStorage(List<NotificationApiModel> notifications);
        Task<List<NotificationApiModel>> GetNotifications();
        Task RemoveNotifications();
    }
}
