/*
 * Posts a keyword search and turns the reply into a KeywordSearchDictionary. GetFindResults builds
 * the request from the current locale, the page and an optional material type. On a 200 it tries
 * the dictionary format first, then a bare list of records. Other statuses, and a 200 body neither
 * format can read, go through the base class's error parsing, which throws a typed API exception
 * when the body matches an error shape and otherwise falls through to a RepositoryException.
 */
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Infrastructure.Http.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using StringContent = System.Net.Http.StringContent;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Infrastructure.Http.Repositories
{
    public class KeywordSearchRepository : HttpRepositoryBase, IKeywordSearchRepository
    {
        /// <summary>
        /// Public, static and writable, so changing it affects every instance and both Limit and
        /// Offset below.
        /// </summary>
        public static int ItemsPerPage = 26; //number of books to send in one request

        private readonly ILocalization _localization;

        internal override string RepositoryExceptionMessage => $"{nameof(KeywordSearchRepository)}: Unable to parse JSON from the server, the HTTP status code did not recognized.";

        public KeywordSearchRepository(IHttpClient httpClient, ILocalization localization) : base(httpClient)
        {
            _localization = localization;
        }

        /// <summary>
        /// Gets results of fls search
        /// </summary>
        /// <param name="keyword">keyword to search</param>
        /// <param name="page">page to load</param>
        /// <param name="matTypeCode"> filter search results based on a provided material type</param>
        /// <returns>returns results of fls search</returns>
        public async Task<KeywordSearchDictionary> GetFindResults(string keyword, int page, string matTypeCode)
        {
            // Offset steps by ItemsPerPage - 1 while Limit stays ItemsPerPage: with 26, page 1
            // starts at 25 and page 2 at 50, each asking for 26 records, so neighbouring pages
            // share one record.
            var jsonContent = JsonConvert.SerializeObject(new Model.KeywordSearchModel
            {
                Language = _localization.GetCurrentLocale(),
                Limit = ItemsPerPage,
                Offset = (ItemsPerPage - 1) * page,
                Text = keyword,
                MaterialType = matTypeCode
            });
            var requestContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            var response = await HttpClient.PostAsync(MyLibraryUris.KeywordSearch, requestContent).ConfigureAwait(false);
            string responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // A null here means the dictionary format gave no result, either because
                    // parsing threw or because the deserializer returned nothing.
                    var deserializedResult = TryToDeserializeModernKeywordSearchFormatData(responseContent);
                    if (deserializedResult == null)
                    {
                        var deserializedOldFormatResult = TryToDeserializeOldKeywordSearchFormatData(responseContent);
                        if (deserializedOldFormatResult == null)
                        {
                            // Leaving the switch sends the unreadable 200 body to
                            // ParseBothErrorTypes below, so it ends in an API exception or a
                            // RepositoryException.
                            break;  // if this fails either, let's move 2 the generic deserializer below
                        }
                        // The list format carries no total; TotalCount is 0 only when the body is
                        // exactly that literal empty-array text, and -1 otherwise.
                        deserializedResult = new KeywordSearchDictionary()
                        {
                            Results = deserializedOldFormatResult,
                            TotalCount = responseContent == "\n[\n]" ? 0 : -1
                        };
                    }
                    return deserializedResult;
                case HttpStatusCode.BadRequest:
                    // throwException stays true here, so a body that is not an error array raises
                    // JsonSerializationException instead of falling back to the single-error form.
                    var badrequestErrors = ParseErrorArray(responseContent, callerMethod: nameof(GetFindResults));
                    throw new ApiArrayException(badrequestErrors);
                case HttpStatusCode.Unauthorized:
                    // If the body cannot be read as a single error, ParseSingleApiException throws
                    // JsonSerializationException, so AuthenticationFailedException is not raised.
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(GetFindResults)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
            }

             //if we are here, some kind of error  type has occurred
            ParseBothErrorTypes(responseContent, nameof(GetFindResults));
            // Reached when the body matched neither error shape, or parsed to an empty error list.
            throw new RepositoryException(RepositoryExceptionMessage);
        }

        /// <summary>
        /// Swallows any deserialization exception and returns null, so the caller can try the list
        /// format next.
        /// </summary>
        private Domain.Model.Services.KeywordSearchDictionary TryToDeserializeModernKeywordSearchFormatData(string json)
        {
            try
            {
                return DeserializeWebResponse<Domain.Model.Services.KeywordSearchDictionary>(json);
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Also maps a failed parse to null, which sends GetFindResults to its generic error path.
        /// </summary>
        private List<KeywordSearchRecord> TryToDeserializeOldKeywordSearchFormatData(string json)
        {
            try
            {
                return DeserializeWebResponse<List<KeywordSearchRecord>>(json);
            }
            catch (Exception) { return null; }
        }
    }
}
