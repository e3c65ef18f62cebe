/*
 * Fetches library reference data over HTTP GET: account features, one library by id, all
 * libraries, and material types for the current locale. Every method reads the body as a string,
 * then switches on status. A 200 is deserialized through the base DeserializeWebResponse. A 401
 * parses one error object and throws AuthenticationFailedException, and a 504 throws
 * GatewayTimeoutException. Any other status goes to ParseBothErrorTypes, which throws an API error
 * exception when the body matches a known shape, and a RepositoryException follows. The
 * localization service only supplies the locale for material types, and the logger is used only on
 * GetLibrary's fallback error path.
 */
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Infrastructure.Http.Interfaces;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Infrastructure.Http.Repositories
{
    public class LibraryHttpRepository : HttpRepositoryBase, ILibraryRepository
    {
        /// <summary>
        /// Not null-checked; a null localization shows up only when GetMaterialTypes runs, as a
        /// NullReferenceException.
        /// </summary>
        private readonly ILocalization _localization;

        /// <summary>
        /// Assigned only in the constructor; if it is null, GetLibrary's fallback path throws a
        /// NullReferenceException before reaching the RepositoryException.
        /// </summary>
        private ILoggerDispatch _loggerDispatch;

        /// <summary>
        /// Message of each RepositoryException thrown here after ParseBothErrorTypes returns
        /// without finding a known error shape.
        /// </summary>
        internal override string RepositoryExceptionMessage => $"{nameof(LibraryHttpRepository)}: Unable to parse JSON from the server, the HTTP status code did not recognized.";

        /// <summary>
        /// A null httpClient is accepted here; the base HttpClient property throws
        /// ArgumentException at the first request instead.
        /// </summary>
        public LibraryHttpRepository(IHttpClient httpClient, ILocalization localization, ILoggerDispatch loggerDispatch) : base(httpClient)
        {
            _localization = localization;
            _loggerDispatch = loggerDispatch;
        }

        /// <summary>
        /// Gets all available library account features
        /// </summary>
        /// <returns>Available library account features</returns>
        public async Task<List<FeatureApiModel>> GetAvailableFeatures()
        {
            // This is the only call in this class whose uri is used directly, with no formatting
            // applied.
            var response = await HttpClient.GetAsync(MyLibraryUris.Features).ConfigureAwait(false);
            // The body is read before the switch because the success, 401 and default branches all
            // parse the same string.
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // The deserializer's result is returned unchanged, so a literal "null" body
                    // yields null rather than an empty list.
                    var deserializedFeatures = DeserializeWebResponse<List<FeatureApiModel>>(responseContent);
                    return deserializedFeatures;
                case HttpStatusCode.Unauthorized:
                    // If the 401 body is not a parseable error object, ParseSingleApiException
                    // throws JsonSerializationException and the authentication exception is never
                    // raised.
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(GetAvailableFeatures)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetAvailableFeatures));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Gets library information by id
        /// </summary>
        /// <param name="id">Library id</param>
        /// <returns>Library information</returns>
        public async Task<LibraryApiModel> GetLibrary(int id)
        {
            // string.Format ignores unused arguments, so a template without a placeholder would
            // drop the id silently and request the same uri for every library.
            var uri = string.Format(MyLibraryUris.Library, id);

            var response = await HttpClient.GetAsync(uri).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    var deserializedLibrary = DeserializeWebResponse<LibraryApiModel>(responseContent);
                    return deserializedLibrary;
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(GetLibrary)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    // An empty or non-JSON body, such as an HTML error page, parses as neither
                    // error shape and so is what reaches the log below.
                    ParseBothErrorTypes(responseContent, nameof(GetLibrary));
                    // The log runs only if ParseBothErrorTypes found no known error shape; when it
                    // throws, this line is skipped.
                    _loggerDispatch.LogMessage("Can't get library model. Response from service: " + responseContent);
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Gets all libraries
        /// </summary>
        /// <returns></returns>
        public async Task<List<LibraryInfoApiModel>> GetLibraries()
        {
            var response = await HttpClient.GetAsync(MyLibraryUris.GetLibraries).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // A 200 body that is not a JSON array makes the Newtonsoft exception propagate
                    // directly, not a RepositoryException.
                    var deserializedLibraries = DeserializeWebResponse<List<LibraryInfoApiModel>>(responseContent);
                    return deserializedLibraries;
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(GetLibraries)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetLibraries));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Gets material types
        /// </summary>
        /// <returns>returns material types</returns>
        public async Task<List<MaterialTypeApiModel>> GetMaterialTypes()
        {
            // The current locale fills the material-types uri, so the names returned follow the
            // app's language at call time.
            var response = await HttpClient.GetAsync(string.Format(MyLibraryUris.GetMaterialTypes, _localization.GetCurrentLocale())).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // The material type names come back in the locale that was sent in the uri.
                    var deserializedMaterialTypes = DeserializeWebResponse<List<MaterialTypeApiModel>>(responseContent);
                    return deserializedMaterialTypes;
                case HttpStatusCode.Unauthorized:
                    var unauthorizedMessage = ParseSingleApiException(responseContent, "authentication failed", callerMethod: nameof(GetMaterialTypes)).ErrorDescription;
                    throw new AuthenticationFailedException(unauthorizedMessage);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetMaterialTypes));
                    // Unlike GetLibrary, the unparsed body is not logged here; only the generic
                    // message is thrown.
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }
    }
}
