/*
 * Runs a keyword catalog search and marks each result as checked out or on hold for the current
 * library. The public overload calls a private worker with retry enabled. The worker checks
 * connectivity, fetches one page from the repository and maps the raw results to bibliographic
 * records. It then refreshes the account's pre-cached checkouts and holds and reads them from
 * local storage for matching. Known API, serialization, timeout and repository exceptions become
 * error models through the base class, with the query attached as extra data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using AutoMapper;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Autofac;

namespace Innovative.MyLibrary.Services
{
    public class KeywordSearchService : BaseService, IKeywordSearchService
    {
        private readonly IKeywordSearchRepository _repository;
        private readonly IAccountStorage _accountStorage;
        private readonly IMapper _mapper;
        private readonly IAuthService _authService;
        private readonly ISettings _settings;

        /// <summary>
        /// The base class receives the logger, message retriever and connectivity used by the
        /// connectivity check and error handling.
        /// </summary>
        public KeywordSearchService(ILoggerDispatch loggerDispatch, IKeywordSearchRepository repository, IMessageRetriever messageRetriever,
            IConnectivity connectivity, IAccountStorage accountStorage, IMapper mapper,
            IAuthService authService, ISettings settings)
            : base(loggerDispatch, messageRetriever, connectivity)
        {
            _repository = repository;
            _accountStorage = accountStorage;
            _mapper = mapper;
            _authService = authService;
            _settings = settings;
        }

        /// <summary>
        /// Public entry point that always allows one retry after an authentication failure.
        /// </summary>
        public Task<ServiceModel<BibliographicRecordDictionary>> GetFindResults(string keyword, int page, IEnumerable<MaterialTypeMapApiModel> materialTypes, string matTypeCode)
        {
            return GetFindResults(keyword, page, materialTypes, matTypeCode, true);
        }

        private async Task<ServiceModel<BibliographicRecordDictionary>> GetFindResults(string keyword, int page, IEnumerable<MaterialTypeMapApiModel> materialTypes, string matTypeCode, bool retryOnAuthFailure)
        {
            // Describes the query for any logged error; the page number is stored as text, so 3
            // becomes "3".
            var extraData = new Dictionary<string, string>
            {
                {"keyword", keyword},
                {"page", page.ToString()},
                {"matTypeCode", matTypeCode},
            };

            try
            {
                // When offline, the base class's no-internet model is returned before the
                // repository or storage is touched.
                if (!IsConnected()) return NoInternetMessage<ServiceModel<BibliographicRecordDictionary>>();

                var keywordSearchResult = await _repository.GetFindResults(keyword, page, matTypeCode);

                // convert to bibliographic record
                var bibRecordDictionary = new BibliographicRecordDictionary();
                var bibRecords = _mapper.Map<List<BibliographicRecord>>(keywordSearchResult.Results);

                // Resolved from the static container on every call, so
                // DependencyContainer.Container must be assigned before a search runs.
                var accountService = DependencyContainer.Container.Resolve<IAccountService>();

                // Both pre-cache calls finish before local storage is read for checkouts and
                // holds.
                await accountService.GetPreCachedCheckouts();
                await accountService.GetPreCachedHolds();

                // Checkouts and holds are looked up by the library id currently set in settings.
                var checkouts = await _accountStorage.GetCheckouts(_settings.CurrentLibraryId);
                var holds = await _accountStorage.GetHolds(_settings.CurrentLibraryId);

                foreach (var record in bibRecords)
                {
                    // The record number is compared as a string, so record 1234 matches a stored
                    // "1234".
                    var recordNumber = record.RecordNumber.ToString();
                    var vendorResourceId = record.EBib?.VendorResourceId;
                    record.IsCheckedOut = IsRecordCheckedOut(recordNumber, vendorResourceId, checkouts);
                    record.IsOnHold = IsRecordOnHold(recordNumber, vendorResourceId, holds);
                }

                bibRecordDictionary.Results = bibRecords;
                // Reports the repository's total count rather than the number of records on this
                // page.
                bibRecordDictionary.TotalCount = keywordSearchResult.TotalCount;

                return new ServiceModel<BibliographicRecordDictionary>
                {
                    Data = bibRecordDictionary,
                    HasError = bibRecordDictionary == null
                };
            }
            catch (AuthenticationFailedException ex)
            {
                // Refreshes tokens and repeats the whole search once, including the network call
                // and pre-caching. A second failure is returned as an error.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<BibliographicRecordDictionary>>(ex, extraData);
                // The repeat search starts only after the token update has completed.
                await _authService.UpdateTokens(false, true);

                // Passing false for retryOnAuthFailure limits the recursion to a single extra
                // call.
                return await GetFindResults(keyword, page, materialTypes, matTypeCode, false);
            }
            catch (JsonSerializationException e)
            {
                // Each listed exception type is logged with extraData and returned as an error
                // model; other exception types propagate to the caller.
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicRecordDictionary>>(e, extraData);
            }
            catch (ApiArrayException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicRecordDictionary>>(e, extraData);
            }
            catch (ApiSingleException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicRecordDictionary>>(e, extraData);
            }
            catch (GatewayTimeoutException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicRecordDictionary>>(e, extraData);
            }
            catch (RepositoryException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BibliographicRecordDictionary>>(e, extraData);
            }
        }

        private bool IsRecordCheckedOut(string recordNumber, string vendorResourceId, IEnumerable<string> checkouts)
        {
            // Vendor ids compare case-insensitively, so stored "ABC12" matches vendor id "abc12",
            // while record numbers must match exactly. A null vendor id leaves only the
            // record-number test able to match.
            return checkouts.Any(checkOut => checkOut.ToLower() == vendorResourceId?.ToLower() || checkOut == recordNumber);
        }

        private bool IsRecordOnHold(string recordNumber, string vendorResourceId, IEnumerable<string> holds)
        {
            // Applies the same matching rule as IsRecordCheckedOut to hold identifiers.
            return holds.Any(hold => hold.ToLower() == vendorResourceId?.ToLower() || hold == recordNumber);
        }
    }
}
