using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Domain.Interfaces.Services
{
    public interface ITitleService
    {
        /// <summary>
        /// Set frozen flag status on a patron’s hold to either on or off.
        /// </summary>
        Task<ServiceModel<EmptyModel>> FreezePhysicalHold(int holdId, bool freeze);
        /// <summary>
        /// The activationDate is nullable, so a freeze can be set with no set end.
        /// </summary>
        Task<ServiceModel<EmptyModel>> FreezePhysicalHold(int holdId, bool freeze,System.DateTime? activationDate);
        /// <summary>
        /// Delete a hold with the supplied hold_id for the supplied library card number.
        /// </summary>
        Task<ServiceModel<EmptyModel>> CancelHold(int holdId, string selectedRecordId);


        /// <summary>
        /// Both renew calls return a fee response; RenewConfirmCheckout is the second step, with
        /// the override token from the first.
        /// </summary>
        Task<ServiceModel<BaseFeeResponse>> RenewCheckout(int checkoutId);
        Task<ServiceModel<BaseFeeResponse>> RenewConfirmCheckout(int checkoutId, string overrideToken);
        /// <summary>
        /// Change the pickup location of an unconverted, active hold for an appropriately-authenticated patron.
        /// </summary>
        Task<ServiceModel<EmptyModel>> ChangePickupLocationOfHold(int holdId, Location location);

        /// <summary>
        /// Takes no arguments and clears local copies only, for the current patron's context.
        /// </summary>
        Task<ServiceModel<EmptyModel>> RemoveLocalHoldsAndCheckouts();
    }
}
