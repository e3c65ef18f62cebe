/*
 * Wraps the repository's catalogue lookups and its hold, checkout and cancel actions into
 * ServiceModel results for callers. Each public method forwards to a private overload with
 * retryOnAuthFailure set to true. When that overload catches AuthenticationFailedException, it
 * refreshes tokens through IAuthService and calls itself once more with false. Most other caught
 * exception types are passed to the base class's HandleErrorAndReturnStatus, together with the
 * call's parameters; CancelCheckIn handles CancelCheckInException itself. Repository payloads are
 * converted with AutoMapper, and successful hold, checkout and cancel actions are mirrored into
 * IAccountStorage, keyed by the current library id from ISettings. The ISBN search also marks each
 * record as checked out or on hold by comparing it with the account lists that IAccountService
 * pre-caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using AutoMapper;
using Innovative.MyLibrary.Domain.Extensions;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Newtonsoft.Json;

namespace Innovative.MyLibrary.Services
{
    /// <summary>
    /// Holds no mutable fields of its own, only the readonly dependencies below. All account state
    /// that outlives a call lives in IAccountStorage, so concurrent calls can affect each other
    /// only through that storage.
    /// </summary>
    public class BibliographicService : BaseService, IBibliographicService
    {
        /// <summary>
        /// Makes the remote calls. Each method here issues exactly one repository call per attempt,
        /// so a call that is retried after a token refresh reaches the server twice.
        /// </summary>
        private readonly IBibliographicRepository _repository;
        /// <summary>
        /// Keeps the stored hold and checkout id lists per library and the in-memory account lists.
        /// GetRecordsByIsbn reads it, and the action methods write to it after the server reports
        /// success.
        /// </summary>
        private readonly IAccountStorage _accountStorage;
        /// <summary>
        /// Supplies CurrentLibraryId, which keys every storage call that takes a library. It also
        /// supplies IsAuthenticated, which gates the local writes in the place-hold and checkout
        /// methods.
        /// </summary>
        private readonly ISettings _settings;   
        /// <summary>
        /// Converts repository payloads into the domain types. In the lookup methods, a null
        /// mapping result is the only thing that sets HasError on the success path.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Used only inside the AuthenticationFailedException handlers, to refresh tokens before
        /// the single retry.
        /// </summary>
        private readonly IAuthService _authService;

        /// <summary>
        /// Three arguments go to the base constructor. The remaining five are stored unchanged,
        /// without null checks.
        /// </summary>
        public BibliographicService(ILoggerDispatch loggerDispatch, IBibliographicRepository repository, IMessageRetriever messageRetriever, IConnectivity connectivity, IAccountStorage accountStorage, ISettings settings, IMapper mapper, IAuthService authService) : base(loggerDispatch, messageRetriever, connectivity)
        {
            _repository = repository;
            _accountStorage = accountStorage;
            _settings = settings;
            _mapper = mapper;
            _authService = authService;
        }

        /// <summary>
        /// Starts with retryOnAuthFailure set to true, so one token refresh and one repeat are
        /// allowed before an authentication error is returned.
        /// </summary>
        public Task<ServiceModel<BibliographicDetail>> GetRecord(int recordNumber)
        {
            return GetRecord(recordNumber, true);
        }

        /// <summary>
        /// Fetches one record by number and maps it to BibliographicDetail. HasError is set only
        /// when the mapped value is null. Exceptions of types not listed in the catch clauses
        /// propagate to the caller unchanged.
        /// </summary>
        private async Task<ServiceModel<BibliographicDetail>> GetRecord(int recordNumber, bool retryOnAuthFailure)
        {
            // extraData is attached to the error report so the failing record number shows up in
            // the logs.
            var extraData = new Dictionary<string, string> { { nameof(recordNumber), recordNumber.ToString() } };
            try
            {
                var record = await _repository.GetRecord(recordNumber);
                var bibliographicDetail = _mapper.Map<BibliographicDetail>(record);
                return new ServiceModel<BibliographicDetail>
                {
                    Data = bibliographicDetail,
                    HasError = bibliographicDetail == null
                };
            }
            catch (AuthenticationFailedException ex)
            {
                // After refreshing tokens the same call is repeated once; a second failure is
                // returned as an error.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<BibliographicDetail>>(ex, extraData);
                // UpdateTokens is awaited before the retry so the second request uses the
                // refreshed tokens. If UpdateTokens itself throws, the exception leaves this
                // method, because the sibling catch clauses do not cover exceptions raised inside
                // a catch block.
                await _authService.UpdateTokens();
                // Passing false limits the recursion to two levels: an
                // AuthenticationFailedException in the inner call takes the error path instead of
                // refreshing again.
                return await GetRecord(recordNumber, false);
            }
            catch (JsonSerializationException ex)
            {
                // A response that cannot be deserialized is not retried. It is returned as an
                // error result with the record number attached.
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicDetail>>(ex, extraData);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicDetail>>(ex, extraData);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicDetail>>(ex, extraData);
            }
            catch (GatewayTimeoutException ex)
            {
                // A gateway timeout is also returned as an error without a second attempt; only
                // authentication failures lead to a repeat.
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicDetail>>(ex, extraData);
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicDetail>>(ex, extraData);
            }
        }

        /// <summary>
        /// Public entry point; it allows one token refresh and retry, like the other public
        /// methods.
        /// </summary>
        public Task<ServiceModel<BibliographicInfo>> GetRecordsByIsbn(string isbn, string filter)
        {
            return GetRecordsByIsbn(isbn, filter, true);
        }

        /// <summary>
        /// Searches by ISBN and maps BibList to BibliographicRecord. It then narrows the list by
        /// the filter and flags each record against the account's checkouts and holds. Finally it
        /// packs the records, together with the response's title, author and requested ISBN, into
        /// BibliographicInfo.
        /// </summary>
        private async Task<ServiceModel<BibliographicInfo>> GetRecordsByIsbn(string isbn, string filter, bool retryOnAuthFailure)
        {
            // Both inputs are logged exactly as passed in. A null isbn or filter is kept as a null
            // dictionary value, which Dictionary permits.
            var extraData = new Dictionary<string, string> { { nameof(isbn), isbn }, { nameof(filter), filter } };
            try
            {
                // The result's members are read below without a null check. The repository is
                // therefore expected to return an object even when nothing matches.
                var data = await _repository.GetRecordsByIsbn(isbn);
                // Mapping to IEnumerable lets the filter below chain a Where clause onto the
                // mapped sequence.
                var recordsList = _mapper.Map<IEnumerable<BibliographicRecord>>(data.BibList);

                // Filter the Record
                filter = filter.Trim().ToLower();
                // An unrecognised filter value leaves the list unfiltered, so any other string
                // behaves like "all". Trim().ToLower() means " Books " matches "books"; a null
                // filter throws NullReferenceException, which none of the catch blocks handle.
                switch (filter)
                {
                    case "books":
                        // The category strings are compared case-sensitively against the mapped
                        // MaterialCategory, so "book" or "EBOOK" from the server would drop every
                        // record.
                        recordsList = recordsList.Where(r => r.MaterialCategory == "Book");
                        break;
                    // Example: a filter of "EBooks" becomes "ebooks" and keeps only records whose
                    // MaterialCategory is exactly "eBook".
                    case "ebooks":
                        recordsList = recordsList.Where(r => r.MaterialCategory == "eBook");
                        break;
                    // This is the last recognised value. Records of any other category can survive
                    // only when the filter is unrecognised and the list stays unfiltered.
                    case "audio":
                        recordsList = recordsList.Where(r => r.MaterialCategory == "Audio");
                        break;
                }

                // Materializes the deferred Where query once, so the foreach below sets flags on
                // the same objects that end up in BibiliographicRecords; re-enumerating a lazy
                // query through the mapper could yield fresh objects without the flags.
                IList<BibliographicRecord> recordsList2 = recordsList as IList<BibliographicRecord> ?? recordsList.ToList();
                // The account lookups are skipped when the filtered list is empty, so an ISBN with
                // no matching material type costs no extra requests.
                if (recordsList2.Any())
                {
                    // Resolved from the container at call time rather than injected through the
                    // constructor; the pre-cache calls fill local account storage so the checkouts
                    // and holds read just after reflect the server.
                    var accountService = DependencyContainer.Container.Resolve<IAccountService>();
                    // Both pre-cache calls must finish before reading _accountStorage, otherwise
                    // the checked-out and on-hold flags are computed against stale or empty lists.
                    await accountService.GetPreCachedCheckouts();
                    await accountService.GetPreCachedHolds();
                    // The stored lists are plain id strings for the current library. An entry may
                    // be a record number, written by PlacePhysicalBookOnHold, or a vendor item id,
                    // written by the e-book methods, which is why both forms are compared below.
                    var checkouts = await _accountStorage.GetCheckouts(_settings.CurrentLibraryId);
                    var holds = await _accountStorage.GetHolds(_settings.CurrentLibraryId);

                    // Each record is checked against both lists independently, so a single record
                    // can be flagged as checked out and on hold at the same time.
                    foreach (var item in recordsList2)
                    {
                        // A fresh GUID stands in for records without an e-book part, so the
                        // vendor-id comparison in IsRecordCheckedOut/IsRecordOnHold cannot match a
                        // stored entry by accident; only the record number can match for print
                        // items.
                        var vendorResourceId = Guid.NewGuid().ToString();
                        // Stored entries are strings, so the number is compared in its default
                        // string form. For example, record 1234567 matches a stored "1234567" but
                        // not "b1234567".
                        var recordNumber = item.RecordNumber.ToString();
                        if (item.EBib != null)
                        {
                            // With an e-book part, either this vendor id or the record number can
                            // mark the record.
                            vendorResourceId = item.EBib.VendorResourceId;
                        }
                        item.IsCheckedOut = IsRecordCheckedOut(recordNumber, vendorResourceId, checkouts);
                        item.IsOnHold = IsRecordOnHold(recordNumber, vendorResourceId, holds);
                    }
                }

                // The records are copied into a new list. Author and Title pass through
                // CorrectValueFromServer only when the response supplied them; otherwise they stay
                // null.
                var bibliographicInfo = new BibliographicInfo
                {
                    BibiliographicRecords = recordsList2.ToList(),
                    Author = data.Author?.CorrectValueFromServer(),
                    Title = data.Title?.CorrectValueFromServer(),
                    Isbn = data.RequestIsbn
                };

                // bibliographicInfo has just been constructed, so HasError is false on this path.
                // Failures reach the caller only through the catch blocks below.
                return new ServiceModel<BibliographicInfo>
                {
                    Data = bibliographicInfo,
                    HasError = bibliographicInfo == null
                };
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<BibliographicInfo>>(ex, extraData);
                await _authService.UpdateTokens();
                // The retry passes the already trimmed and lowered filter, which the switch
                // handles the same way.
                return await GetRecordsByIsbn(isbn, filter, false);
            }
            catch (JsonSerializationException ex)
            {
                // The pre-cache and storage calls run inside the same try as the ISBN request, so
                // exceptions of these types from either source end up here and carry the isbn and
                // filter.
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicInfo>>(ex, extraData);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicInfo>>(ex, extraData);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicInfo>>(ex, extraData);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicInfo>>(ex, extraData);
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicInfo>>(ex, extraData);
            }
        }

        /// <summary>
        /// Public entry point for the list of pickup locations; it allows one token refresh and
        /// retry.
        /// </summary>
        public Task<ServiceModel<List<Location>>> GetHoldLocations()
        {
            return GetHoldLocations(true);
        }

        /// <summary>
        /// Loads the hold pickup locations and maps them to Location. PlacePhysicalBookOnHold takes
        /// a Location of this type, sends its Code and logs its Name.
        /// </summary>
        private async Task<ServiceModel<List<Location>>> GetHoldLocations(bool retryOnAuthFailure)
        {
            try
            {
                var locationsList = await _repository.GetHoldLocations();
                var locations = _mapper.Map<List<Location>>(locationsList);
                // HasError is true only if the mapper returns null for the repository's result.
                return new ServiceModel<List<Location>> { Data = locations, HasError = locations == null };
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<List<Location>>>(ex);
                await _authService.UpdateTokens();
                // The retry has no arguments to carry over, so it repeats the same request with
                // retries switched off.
                return await GetHoldLocations(false);
            }
            catch (JsonSerializationException ex)
            {
                // Has no parameters, so errors are reported without extra data.
                return HandleErrorAndReturnStatus<ServiceModel<List<Location>>>(ex);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Location>>>(ex);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Location>>>(ex);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Location>>>(ex);
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Location>>>(ex);
            }
        }

        /// <summary>
        /// Public entry point for paging through a record's copies; it allows one token refresh and
        /// retry.
        /// </summary>
        public Task<ServiceModel<List<ItemCopy>>> GetItemCopies(int recordNumber, int start, int count)
        {
            return GetItemCopies(recordNumber, start, count, true);
        }

        /// <summary>
        /// start and count are not validated here. Zero or negative values go to the repository as
        /// they are, and the retry reuses the same values, so it asks for the same page.
        /// </summary>
        private async Task<ServiceModel<List<ItemCopy>>> GetItemCopies(int recordNumber, int start, int count, bool retryOnAuthFailure)
        {
            // start and count page through the copies; they are passed unchanged to the repository
            // and logged on error.
            var extraData = new Dictionary<string, string> { { nameof(recordNumber), recordNumber.ToString() }, { nameof(start), start.ToString() }, { nameof(count), count.ToString() } };
            try
            {
                var record = await _repository.GetItemCopies(recordNumber, start, count);
                var itemCopyList = _mapper.Map<List<ItemCopy>>(record);
                // As in the other lookups, HasError depends only on whether the mapping produced
                // null.
                return new ServiceModel<List<ItemCopy>> { Data = itemCopyList, HasError = itemCopyList == null };
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<List<ItemCopy>>>(ex, extraData);
                await _authService.UpdateTokens();
                return await GetItemCopies(recordNumber, start, count, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<ItemCopy>>>(ex, extraData);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<ItemCopy>>>(ex, extraData);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<ItemCopy>>>(ex, extraData);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<ItemCopy>>>(ex, extraData);
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<ItemCopy>>>(ex, extraData);
            }
        }

        /// <summary>
        /// overrideToken defaults to null for a plain request. A non-null value is forwarded
        /// unchanged to the repository.
        /// </summary>
        public Task<ServiceModel<BaseFeeResponse>> PlacePhysicalBookOnHold(BibliographicRecord record, Location location, string overrideToken = null)
        {
            return PlacePhysicalBookOnHold(record, location, overrideToken, true);
        }

        /// <summary>
        /// record and location must be non-null: their members are read while building extraData,
        /// before the try, so a null here raises an exception that none of the catch clauses cover.
        /// </summary>
        private async Task<ServiceModel<BaseFeeResponse>> PlacePhysicalBookOnHold(BibliographicRecord record, Location location, string overrideToken, bool retryOnAuthFailure)
        {
            var extraData = new Dictionary<string, string>
            {
                { nameof(record.RecordNumber), record.RecordNumber.ToString() },
                { nameof(record.Title), record.Title },
                { nameof(record.Author), record.Author },
                { nameof(record.Isbn), record.Isbn },
                { nameof(location.Name), location.Name }
            };

            try
            {
                // The record number is sent as a string, and the pickup location is sent by its
                // Code rather than its Name.
                var placeHoldResponseData = await _repository.PlacePhysicalBookOnHold(record.RecordNumber.ToString(), location.Code, overrideToken);
                // Every field of the server response is copied, so the caller receives the
                // prompts, the fee and any override token the server returned.
                var response = new BaseFeeResponse
                {
                    IsSuccess = placeHoldResponseData.Success,
                    FeeCharged = placeHoldResponseData.FeeCharged,
                    OverrideToken = placeHoldResponseData.OverrideToken,
                    Prompts = placeHoldResponseData.Prompts
                };

                // Local state is updated only for authenticated sessions and only when the server
                // reports success; a failed or fee-prompting response leaves the stored holds
                // untouched.
                if (placeHoldResponseData.Success && _settings.IsAuthenticated)
                {
                    // The hold is stored under the record number, which is the form IsRecordOnHold
                    // matches exactly for print items in a later ISBN search.
                    await _accountStorage.AddToHolds(record.RecordNumber.ToString(), _settings.CurrentLibraryId);

                    // The ephemeral hold carries the chosen pickup location and creation time,
                    // which the stored holds list entry does not.
                    var hold = new EphemeralHold
                    {
                        Title = record.Title,
                        Author = record.Author,
                        Isbn = record.Isbn,
                        Location = location,
                        CreatedDate = DateTime.Now,
                        RecordNumber = record.RecordNumber.ToString()
                    };

                    // Runs after AddToHolds, so both the id list and the ephemeral entry are
                    // written for each successful authenticated hold.
                    await _accountStorage.AddToEphemeralHolds(hold);
                }

                // Unlike the lookups, HasError here follows the server's success flag, so a fee
                // prompt that needs an override is reported as an error with the prompts in Data.
                return new ServiceModel<BaseFeeResponse>
                {
                    Data = response,
                    HasError = !response.IsSuccess
                };
            }
            catch (AuthenticationFailedException ex)
            {
                // Write operations refresh with the true flag, unlike the read lookups, which call
                // UpdateTokens without it.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(ex, extraData);
                await _authService.UpdateTokens(true);
                // The retry drops overrideToken, so a refresh during a fee-override attempt
                // re-places the hold without the override and may return the fee prompt again.
                return await PlacePhysicalBookOnHold(record, location, null, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(ex, extraData);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(ex, extraData);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(ex, extraData);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(ex, extraData);
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(ex, extraData);
            }
        }

        /// <summary>
        /// Public entry point for an e-book hold; it allows one token refresh and retry.
        /// </summary>
        public Task<ServiceModel<PlaceeBookOnHoldResponse>> PlaceeBookOnHold(string vendor, string vendorItemId, string holdMethod, string holdHref, string email)
        {
            return PlaceeBookOnHold(vendor, vendorItemId, holdMethod, holdHref, email, true);
        }

        /// <summary>
        /// Places a hold on a vendor e-book. holdHref and email are forwarded to the repository but
        /// are not included in extraData, so they do not appear in error reports.
        /// </summary>
        private async Task<ServiceModel<PlaceeBookOnHoldResponse>> PlaceeBookOnHold(string vendor, string vendorItemId, string holdMethod, string holdHref, string email, bool retryOnAuthFailure)
        {
            var extraData = new Dictionary<string, string>
            {
                { nameof(vendor), vendor },
                { nameof(vendorItemId), vendorItemId },
                { nameof(holdMethod), holdMethod }
            };

            // The connectivity check happens before the request only for e-book holds; the other
            // methods rely on the repository raising an exception when offline.
            if (!IsConnected())
            {
                // Returns before any request is made, so when offline there is no retry, no token
                // refresh and no change to storage.
                return NoInternetMessage<ServiceModel<PlaceeBookOnHoldResponse>>();
            }

            // Created outside the try, but only the success path returns it; the catch clauses
            // return the results built by HandleErrorAndReturnStatus instead.
            var serviceModel = new ServiceModel<PlaceeBookOnHoldResponse>();
            try
            {
                var placeHoldOnBookResponseData = await _repository.PlaceeBookOnHold(vendor, vendorItemId, holdMethod, holdHref, email);
                serviceModel.Data = new PlaceeBookOnHoldResponse { IsSuccess = placeHoldOnBookResponseData.Success };

                if (placeHoldOnBookResponseData.Success && _settings.IsAuthenticated)
                {
                    // E-book holds are stored under vendorItemId, which IsRecordOnHold later
                    // matches case-insensitively against an EBib's VendorResourceId.
                    await _accountStorage.AddToHolds(vendorItemId, _settings.CurrentLibraryId);
                }

                // Data was just assigned, so HasError is false here even when IsSuccess is false;
                // callers must read Data.IsSuccess for the outcome.
                serviceModel.HasError = serviceModel.Data == null;

                return serviceModel;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
                await _authService.UpdateTokens(true);
                // All five arguments are passed again unchanged, including email and holdHref.
                return await PlaceeBookOnHold(vendor, vendorItemId, holdMethod, holdHref, email, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
        }

        /// <summary>
        /// Public entry point for an e-book checkout; it allows one token refresh and retry.
        /// </summary>
        public Task<ServiceModel<PlaceeBookOnHoldResponse>> CheckouteBook(string vendor, string vendorItemId, string holdMethod, string holdHref, string email)
        {
            return CheckouteBook(vendor, vendorItemId, holdMethod, holdHref, email, true);
        }

        /// <summary>
        /// Takes the same arguments and returns the same response type as PlaceeBookOnHold. It has
        /// no connectivity check before the request, and on success it writes to the checkouts list
        /// instead of the holds list.
        /// </summary>
        private async Task<ServiceModel<PlaceeBookOnHoldResponse>> CheckouteBook(string vendor, string vendorItemId, string holdMethod, string holdHref, string email, bool retryOnAuthFailure)
        {
            var extraData = new Dictionary<string, string>
            {
                { nameof(vendor), vendor },
                { nameof(vendorItemId), vendorItemId },
                { nameof(holdMethod), holdMethod }
            };

            try
            {
                // Built inside the try here, unlike the other e-book methods; no catch clause uses
                // it.
                var serviceModel = new ServiceModel<PlaceeBookOnHoldResponse>();
                var placeHoldOnBookResponseData = await _repository.CheckouteBook(vendor, vendorItemId, holdMethod, holdHref, email);
                serviceModel.Data = new PlaceeBookOnHoldResponse { IsSuccess = placeHoldOnBookResponseData.Success };

                if (placeHoldOnBookResponseData.Success && _settings.IsAuthenticated)
                {
                    // Stored under vendorItemId, so a later ISBN search can mark the matching
                    // e-book as checked out through its vendor id.
                    await _accountStorage.AddToCheckouts(vendorItemId, _settings.CurrentLibraryId);
                }

                serviceModel.HasError = serviceModel.Data == null;

                return serviceModel;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
                await _authService.UpdateTokens(true);
                // The retry uses the same arguments; if the server already completed the first
                // checkout before the authentication error, this sends it a second time.
                return await CheckouteBook(vendor, vendorItemId, holdMethod, holdHref, email, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
        }

        /// <summary>
        /// Public entry point for cancelling an e-book hold; it allows one token refresh and retry.
        /// </summary>
        public Task<ServiceModel<PlaceeBookOnHoldResponse>> CanceleBookHold(string vendor, string vendorItemId)
        {
            return CanceleBookHold(vendor, vendorItemId, true);
        }

        /// <summary>
        /// Cancels a vendor e-book hold. When the server reports ActionSuccessful, the hold is
        /// removed from both the in-memory account holds and the stored list. Unlike placing a
        /// hold, this step does not check IsAuthenticated.
        /// </summary>
        private async Task<ServiceModel<PlaceeBookOnHoldResponse>> CanceleBookHold(string vendor, string vendorItemId, bool retryOnAuthFailure)
        {
            var extraData = new Dictionary<string, string>
            {
                { nameof(vendor), vendor },
                { nameof(vendorItemId), vendorItemId }
            };

            var serviceModel = new ServiceModel<PlaceeBookOnHoldResponse>();
            try
            {
                var response = await _repository.CanceleBookHold(vendor, vendorItemId);
                // The outcome is read from ActionSuccessful, not from a Success field as in the
                // place and checkout responses.
                serviceModel.Data = new PlaceeBookOnHoldResponse { IsSuccess = response.ActionSuccessful };

                if (response.ActionSuccessful)
                {
                    // The in-memory list is edited and written back first, then the per-library
                    // stored hold is removed, so both views drop the cancelled hold. A null list
                    // is written back as null.
                    var holds = await _accountStorage.GetAccountHoldsFromMemory();
                    // Only the first hold with a matching VendorItemId is removed. The comparison
                    // is exact here, unlike the case-insensitive match in IsRecordOnHold.
                    var hold =  holds?.FirstOrDefault(c => c.VendorItemId == vendorItemId);
                    if (hold != null)
                    {
                        holds.Remove(hold);
                    }

                    await _accountStorage.SetHoldsToMemory(holds);

                    // Removes by vendorItemId, the same key that PlaceeBookOnHold stored through
                    // AddToHolds.
                    await _accountStorage.RemoveFromHolds(vendorItemId, _settings.CurrentLibraryId);
                }

                // A refusal from the server therefore shows up as Data.IsSuccess false with
                // HasError false.
                serviceModel.HasError = serviceModel.Data == null;

                return serviceModel;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
                await _authService.UpdateTokens(true);
                return await CanceleBookHold(vendor, vendorItemId, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<PlaceeBookOnHoldResponse>>(ex, extraData);
            }
        }

        /// <summary>
        /// Public entry point for returning an e-book checkout early; it allows one token refresh
        /// and retry.
        /// </summary>
        public Task<ServiceModel<CancelCheckinResponse>> CancelCheckIn(string vendor, string vendorItemId)
        {
            return CancelCheckIn(vendor, vendorItemId, true);
        }

        /// <summary>
        /// Asks the repository to end an e-book checkout and wraps its boolean result in
        /// CancelCheckinResponse. When the result is true, the checkout is dropped from the
        /// in-memory list and from the stored list of the current library.
        /// </summary>
        private async Task<ServiceModel<CancelCheckinResponse>> CancelCheckIn(string vendor, string vendorItemId, bool retryOnAuthFailure)
        {
            var extraData = new Dictionary<string, string>
            {
                { nameof(vendor), vendor },
                { nameof(vendorItemId), vendorItemId }
            };

            var serviceModel = new ServiceModel<CancelCheckinResponse>();
            try
            {
                var response = await _repository.CancelCheckIn(vendor, vendorItemId);
                // The repository returns a plain bool here, not a response object.
                serviceModel.Data = new CancelCheckinResponse(response);

                if (response)
                {
                    var checkouts = await _accountStorage.GetAccountCheckoutsFromMemory();
                    // Matches VendorItemId exactly. When the in-memory list or the entry is
                    // missing, the stored entry is still removed below.
                    var checkout = checkouts?.FirstOrDefault(c => c.VendorItemId == vendorItemId);
                    if (checkout != null)
                    {
                        checkouts.Remove(checkout);
                    }

                    // The order is the reverse of CanceleBookHold: the stored checkout is removed
                    // before the in-memory list is written back.
                    await _accountStorage.RemoveFromCheckouts(vendorItemId, _settings.CurrentLibraryId);
                    // When no in-memory list existed, checkouts is null and is written back as
                    // null.
                    await _accountStorage.SetCheckoutsToMemory(checkouts);
                }

                serviceModel.HasError = serviceModel.Data == null;

                return serviceModel;
            }
            catch (CancelCheckInException ex)
            {
                // A CancelCheckInException thrown by the repository leaves Data unset, so a failed
                // response is created here before the error message is added.
                if (serviceModel.Data == null)
                {
                    serviceModel.Data = new CancelCheckinResponse(false);
                }
                // Set to false in both cases, including when Data had already been built before
                // the exception was raised.
                serviceModel.Data.IsSuccess = false;
                // The message is looked up by the exception's Code, with null as the second
                // argument.
                var message = MessageRetriever.GetMessage(ex.Code, null);
                // The message's ErrorDescription is used as a format string with the vendor name
                // as argument 0, so it must contain no placeholder beyond {0}.
                serviceModel.ErrorList.Add(new ServiceErrorModel { Message = string.Format(message.ErrorDescription, vendor) });
                // HasError is not assigned on this path; the failure is carried by Data.IsSuccess
                // and the added ErrorList entry.
                return serviceModel;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<CancelCheckinResponse>>(ex, extraData);
                await _authService.UpdateTokens(true);
                return await CancelCheckIn(vendor, vendorItemId, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<CancelCheckinResponse>>(ex, extraData);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<CancelCheckinResponse>>(ex, extraData);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<CancelCheckinResponse>>(ex, extraData);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<CancelCheckinResponse>>(ex, extraData);
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<CancelCheckinResponse>>(ex, extraData);
            }
        }

        /// <summary>
        /// Stops at the first matching stored id, and an empty list returns false. Example: a
        /// stored "ABC-1" matches vendor id "abc-1", and a stored "12345" matches record number
        /// "12345".
        /// </summary>
        private bool IsRecordCheckedOut(string recordNumber, string vendorResourceId, IEnumerable<string> checkouts)
        {
            // Vendor ids are compared case-insensitively, but the record number must match
            // exactly; vendorResourceId may be null, in which case only the record-number test can
            // succeed.
            return checkouts.Any(checkOut => checkOut.ToLower() == vendorResourceId?.ToLower() || checkOut == recordNumber);
        }

        /// <summary>
        /// Applies the same matching rule as IsRecordCheckedOut to the stored hold ids. When the
        /// caller passes its placeholder GUID as the vendor id, a match can come only from the
        /// record number.
        /// </summary>
        private bool IsRecordOnHold(string recordNumber, string vendorResourceId, IEnumerable<string> holds)
        {
            return holds.Any(hold => hold.ToLower() == vendorResourceId?.ToLower() || hold == recordNumber);
        }
    }
}
