using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Infrastructure.Http.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Infrastructure.Http.Repositories
{
    /// <summary>
    /// Bibliographic repository for anonymous requests
    /// </summary>
    public class BibliographicHttpRepository : HttpRepositoryBase, IBibliographicRepository
    {
        /// <summary>
        /// Used as the message of every RepositoryException this class throws, after
        /// ParseBothErrorTypes found neither error shape in an unexpected response.
        /// </summary>
        internal override string RepositoryExceptionMessage => $"{nameof(BibliographicHttpRepository)}: Unable to parse JSON from the server, the HTTP status code did not recognized.";

        public BibliographicHttpRepository(IHttpClient httpClient) : base(httpClient) { }

        /// <summary>
        /// Returns a list of bibliographic item copies with the requested range.
        /// </summary>
        /// <param name="recordNumber">The record number of the given bib</param>
        /// <param name="start">The one-based start index (first item) of the requested range of copies</param>
        /// <param name="count">The number of copies can be requested</param>
        /// <returns>List of copy models with the given range.</returns>
        public async Task<List<ItemCopyApiModel>> GetItemCopies(int recordNumber, int start, int count)
        {
            // The uri template takes the record number, the one-based start and the count in that
            // order; reordering the arguments changes which copies are requested.
            var uri = string.Format(MyLibraryUris.BibItemCopies, recordNumber, start, count);

            var response = await HttpClient.GetAsync(uri).ConfigureAwait(false);
            // The body is read before the status switch because both the success path and every
            // error path parse it.
            string responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // A successful body is deserialized as-is, so a literal "null" body returns
                    // null rather than an empty list.
                    var deserializedItemCopies = DeserializeWebResponse<List<ItemCopyApiModel>>(responseContent);
                    return deserializedItemCopies;
                case HttpStatusCode.Unauthorized:
                    // A 401 body must hold a single error object; if it cannot be parsed,
                    // ParseSingleApiException throws a JsonSerializationException instead of the
                    // authentication exception.
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(GetItemCopies)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.BadRequest:
                    // A bad request is treated as "no copies in this range" and yields an empty
                    // list, so callers paging past the end get an empty page, not an exception.
                    return new List<ItemCopyApiModel>();
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    // Throws ApiArrayException or ApiSingleException when the body matches one of
                    // the known error shapes; the RepositoryException below is reached only when
                    // neither matches.
                    ParseBothErrorTypes(responseContent, nameof(GetItemCopies));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Returns a list of location models in which a book can be placed on hold.
        /// </summary>
        /// <returns>List of location models in which a book can be placed on hold.</returns>
        public async Task<List<LocationApiModel>> GetHoldLocations()
        {
            // The template takes no arguments, so string.Format only returns it unchanged, and
            // would throw a FormatException if the template ever held an unmatched brace.
            var uri = string.Format(MyLibraryUris.HoldLocations);

            var response = await HttpClient.GetAsync(uri).ConfigureAwait(false);
            string responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    var deserializedLocations = DeserializeWebResponse<List<LocationApiModel>>(responseContent);
                    return deserializedLocations;
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(GetHoldLocations)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetHoldLocations));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Checkout an eResource
        /// </summary>
        /// <param name="vendor">The vendor of the eCopy</param>
        /// <param name="vendorItemId">The vendor's unique identifier of the eBook</param>
        /// <param name="checkoutMethod">Method used by FLS to checkout the item</param>
        /// <param name="checkoutHref">HREF used to checkout the item</param>
        /// <param name="email">Email the user wants to get the eBook sent to</param>
        /// <returns>Server response</returns>
        public async Task<PlaceeBookOnHoldResponseApiModel> CheckouteBook(string vendor, string vendorItemId, string checkoutMethod, string checkoutHref, string email)
        {
            // The vendor and item ids travel in the JSON body here, not in the uri.
            var uri = string.Format(MyLibraryUris.CheckouteBook);

            var jsonContent = JsonConvert.SerializeObject(new Model.PlaceCheckoutModel
            {
                Vendor = vendor,
                VendorItemId = vendorItemId,
                CheckoutHref = checkoutHref,
                CheckoutMethod = checkoutMethod,
                Email = email
            });
            var requestContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            var response = await HttpClient.PostAsync(uri, requestContent).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    var checkoutResult = DeserializeWebResponse<PlaceeBookOnHoldResponseApiModel>(responseContent);
                    return checkoutResult;
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(CheckouteBook)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(CheckouteBook));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Cancele an eCopy hold
        /// </summary>
        /// <param name="vendor">The vendor of the eCopy</param>
        /// <param name="vendorItemId">The vendor's unique identifier of the eBook</param>
        /// <returns>Server response</returns>
        public async Task<EmptyApiModel> CanceleBookHold(string vendor, string vendorItemId)
        {
            var uri = string.Format(MyLibraryUris.CanceleBookHold, vendor, vendorItemId);

            // Cancelling a hold is a DELETE whose uri carries vendor and item id; no request body
            // is sent.
            var response = await HttpClient.DeleteAsync(uri).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                // Both 204 and 200 count as success, and the body is never inspected, even when
                // present.
                case HttpStatusCode.NoContent:
                case HttpStatusCode.OK:
                    return new EmptyApiModel
                    {
                        ActionSuccessful = true
                    };
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(CanceleBookHold)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(CanceleBookHold));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Cancels the checked out book
        /// </summary>
        /// <param name="vendor">The vendor of the eCopy</param>
        /// <param name="vendorItemId">The vendor's unique identifier of the eBook</param>
        /// <returns>Server response</returns>
        public async Task<bool> CancelCheckIn(string vendor, string vendorItemId)
        {
            var uri = string.Format(MyLibraryUris.CancelCheckin, vendor, vendorItemId);

            var response = await HttpClient.DeleteAsync(uri).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                // Any 2xx other than 200 and 204 falls to the default branch and ends in an
                // exception.
                case HttpStatusCode.NoContent:
                case HttpStatusCode.OK:
                    return true;
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(CancelCheckIn)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.BadRequest:
                    // These string keys identify the failure to the caller; the server's error
                    // body is ignored for these four statuses.
                    throw new CancelCheckInException("checkin_badrequest");
                case HttpStatusCode.NotFound:
                    throw new CancelCheckInException("checkin_notfound");
                case HttpStatusCode.MethodNotAllowed:
                    throw new CancelCheckInException("checkin_methodnotallowed");
                case HttpStatusCode.InternalServerError:
                    throw new CancelCheckInException("checkin_internalservererror");
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(CancelCheckIn));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Place a hold on physical book
        /// </summary>
        /// <param name="bibNumber">The unique identifier of the bib record</param>
        /// <param name="pickupLocationCode">The pickup location</param>
        /// <param name="overrideToken">A token that marks the hold as override. If a hold is marked as override, then it ignores your hold limits on the account.</param>
        /// <returns>Server response</returns>
        public async Task<PlaceBookOnHoldResponseApiModel> PlacePhysicalBookOnHold(string bibNumber, string pickupLocationCode, string overrideToken = null)
        {
            // Assigned on the OK path only; every other path returns or throws before it is read.
            PlaceBookOnHoldResponseApiModel result;

            var uri = string.Format(MyLibraryUris.PlaceHoldPhysicalBook);

            var jsonContent =
                JsonConvert.SerializeObject(new Model.PlacePhysicalItemHoldModel
                {
                    BibNumber = bibNumber,
                    PickupLocationCode = pickupLocationCode,
                    Override = overrideToken != null,
                    OverrideToken = overrideToken
                });

            var requestContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            var response = await HttpClient.PostAsync(uri, requestContent).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // A 200 whose body cannot be deserialized is still reported as a successful
                    // hold, so an empty or non-JSON success body does not surface as an error.
                    try
                    {
                        result = DeserializeWebResponse<PlaceBookOnHoldResponseApiModel>(responseContent);
                    }
                    catch (Exception)
                    {
                        result = new PlaceBookOnHoldResponseApiModel
                        {
                            Success = true
                        };
                    }

                    return result;
                // 206 is read as "hold not placed because a fee applies"; the flags are forced
                // after parsing regardless of what the body says. A null body would make the
                // assignments throw.
                case HttpStatusCode.PartialContent:
                    var result2 = DeserializeWebResponse<PlaceBookOnHoldResponseApiModel>(responseContent);
                    result2.Success = false;
                    result2.FeeCharged = true;

                    return result2;
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(PlacePhysicalBookOnHold)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(PlacePhysicalBookOnHold));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// return a list of bib records matching the isbn
        /// </summary>
        /// <param name="isbn">The isbn of our bibliographic search</param>
        /// <returns>BibliographicApiModel containing a list of Bib-record models corresponding to the provided isbn.</returns>
        public async Task<BibliographicApiModel> GetRecordsByIsbn(string isbn)
        {
            var uri = string.Format(MyLibraryUris.BibRecordSearch, isbn);

            // Unlike the other calls this await has no ConfigureAwait(false), so its continuation
            // resumes on the captured context.
            var response = await HttpClient.GetAsync(uri);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    var deserializedRecords = DeserializeWebResponse<BibliographicApiModel>(responseContent);
                    return deserializedRecords;
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(GetRecordsByIsbn)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                // A bad ISBN search returns an empty BibList rather than throwing, so callers can
                // always iterate the list.
                case HttpStatusCode.BadRequest:
                        var emptyRecord = new BibliographicApiModel
                        {
                            BibList = new List<BibliographicRecordApiModel>()
                        };
                        return emptyRecord;
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetRecordsByIsbn));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Return the bib record corresponding to the provided recordNumber
        /// </summary>
        /// <param name="recordNumber">The record number of the book</param>
        /// <returns>BibliographicDetailApiModel corresponding to the provided recordNumber.</returns>
        public async Task<BibliographicDetailApiModel> GetRecord(int recordNumber)
        {
            var uri = string.Format(MyLibraryUris.BibRecord, recordNumber);

            var response = await HttpClient.GetAsync(uri).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    var deserializedRecord = DeserializeWebResponse<BibliographicDetailApiModel>(responseContent);
                    return deserializedRecord;
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(GetRecord)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetRecord));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Place a hold on an eBook item
        /// </summary>
        /// <param name="vendor">The vendor of the eCopy</param>
        /// <param name="vendorItemId">The vendor's unique identifier of the eBook</param>
        /// <param name="holdMethod">Method used to place the hold by FLS</param>
        /// <param name="holdHref">Unique identifier of the hold method</param>
        /// <param name="email">Email to send the ebook to once it's available</param>
        /// <returns>response object depending on the vendor</returns>
        public async Task<PlaceeBookOnHoldResponseApiModel> PlaceeBookOnHold(string vendor, string vendorItemId, string holdMethod, string holdHref, string email)
        {
            var uri = string.Format(MyLibraryUris.PlaceHoldeBook);

            var jsonContent = JsonConvert.SerializeObject(new Model.PlaceHoldModel
            {
                Vendor = vendor,
                VendorItemId = vendorItemId,
                HoldMethod = holdMethod,
                HoldHref = holdHref,
                Email = email
            });

            var requestContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            var response = await HttpClient.PostAsync(uri, requestContent).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    var holdResult = DeserializeWebResponse<PlaceeBookOnHoldResponseApiModel>(responseContent);
                    return holdResult;
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(PlaceeBookOnHold)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(PlaceeBookOnHold));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }
    }
}
