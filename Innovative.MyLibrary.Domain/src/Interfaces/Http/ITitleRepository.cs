/*
 * Contract for acting on an existing hold or checkout by its integer id: freezing, cancelling,
 * moving the pickup location, or renewing.
 */
using Innovative.MyLibrary.Domain.Model.ApiModel;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Http
{
    public interface ITitleRepository
    {
        Task<EmptyApiModel> FreezePhysicalHold(int holdId, FreezeModel freeze);

        Task<EmptyApiModel> CancelHold(int holdId);

        Task<RenewCheckoutResponseApiModel> RenewCheckout(int checkoutId);


        Task<EmptyApiModel> ChangePickupLocationOfHold(int holdId, string pickupLocationCode);

        /// <summary>
        /// Takes an override token, the same kind of field that RenewCheckoutResponseApiModel
        /// returns.
        /// </summary>
        Task<RenewCheckoutResponseApiModel> RenewConfirmCheckout(int checkoutId, string overrideToken);
    }
}
