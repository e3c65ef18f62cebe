/*
 * Contract for bibliographic lookups, item copies, hold locations, and hold, checkout and cancel
 * actions on physical and vendor titles.
 */
using Innovative.MyLibrary.Domain.Model.ApiModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Http
{
    public interface IBibliographicRepository
    {
        Task<BibliographicDetailApiModel> GetRecord(int recordNumber);

        Task<BibliographicApiModel> GetRecordsByIsbn(string isbn);

        Task<List<LocationApiModel>> GetHoldLocations();

        Task<PlaceeBookOnHoldResponseApiModel> PlaceeBookOnHold(string vendor, string vendorItemId, string holdMethod, string holdHref, string email);

        /// <summary>
        /// Takes the same parameters and returns the same response type as PlaceeBookOnHold.
        /// </summary>
        Task<PlaceeBookOnHoldResponseApiModel> CheckouteBook(string vendor, string vendorItemId, string holdMethod, string holdHref, string email);

        Task<List<ItemCopyApiModel>> GetItemCopies(int recordNumber, int start, int count);

        /// <summary>
        /// overrideToken is optional and defaults to null; the response type has its own
        /// OverrideToken field.
        /// </summary>
        Task<PlaceBookOnHoldResponseApiModel> PlacePhysicalBookOnHold(string bibNumber, string pickupLocationCode, string overrideToken = null);

        Task<EmptyApiModel> CanceleBookHold(string vendor, string vendorItemId);

        /// <summary>
        /// Returns a plain bool rather than an API model.
        /// </summary>
        Task<bool> CancelCheckIn(string vendor, string vendorItemId);
    }
}
