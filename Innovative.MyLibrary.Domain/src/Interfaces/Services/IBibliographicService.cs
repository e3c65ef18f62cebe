/*
 * Declares the asynchronous operations on bibliographic records: lookup by record number or ISBN,
 * listing copies and hold locations, and placing, checking out or cancelling holds. Each result
 * comes wrapped in a ServiceModel. Electronic titles are addressed by vendor and vendor item id.
 * Physical holds take a BibliographicRecord and a Location, the element type that GetHoldLocations
 * returns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Domain.Interfaces.Services
{
    public interface IBibliographicService
    {
        Task<ServiceModel<BibliographicDetail>> GetRecord(int recordNumber);
        Task<ServiceModel<BibliographicInfo>> GetRecordsByIsbn(string isbn, string filter);

        Task<ServiceModel<List<Location>>> GetHoldLocations();
        Task<ServiceModel<PlaceeBookOnHoldResponse>> PlaceeBookOnHold(string vendor, string vendorItemId, string holdMethod,
            string holdHref, string email);

        Task<ServiceModel<PlaceeBookOnHoldResponse>> CheckouteBook(string vendor, string vendorItemId, string holdMethod,
            string holdHref, string email);

        Task<ServiceModel<List<ItemCopy>>> GetItemCopies(int recordNumber, int start, int count);

        Task<ServiceModel<BaseFeeResponse>> PlacePhysicalBookOnHold(BibliographicRecord record, Location location, string overrideToken = null);

        Task<ServiceModel<PlaceeBookOnHoldResponse>> CanceleBookHold(string vendor, string vendorItemId);
        Task<ServiceModel<CancelCheckinResponse>> CancelCheckIn(string vendor, string vendorItemId);
    }
}
