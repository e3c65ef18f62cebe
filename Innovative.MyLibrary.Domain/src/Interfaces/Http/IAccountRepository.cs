/*
 * Contract for reading and updating a patron's account data as API models. Every call is
 * asynchronous, and the updates return an EmptyApiModel rather than data.
 */
using Innovative.MyLibrary.Domain.Model.ApiModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Http
{
    public interface IAccountRepository
    {
        Task<IEnumerable<CheckoutApiModel>> GetCheckouts();

        Task<EtitleCheckoutApiModel> GeteTitlesCheckouts();

        Task<IEnumerable<FineApiModel>> GetFines();

        /// <summary>
        /// Only the holds call takes settings; the other reads take no arguments.
        /// </summary>
        Task<IEnumerable<HoldApiModel>> GetHolds(ISettings settings);

        Task<ProfileModelApiModel> GetProfile();

        Task<EmptyApiModel> UpdateAccountEmail(string email);

        Task<EmptyApiModel> UpdatePin(string oldPin, string newPin);

        Task<List<NotificationApiModel>> GetNotifications();
    }
}
