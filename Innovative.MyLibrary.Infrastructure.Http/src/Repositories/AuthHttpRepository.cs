/*
 * Obtains and refreshes OAuth access tokens and reads instance-level data (version support and
 * sign-in methods) for the library API behind IAuthRepository. The three token methods post
 * form-encoded grants to the same token URI through AuthHttpClient. GetActualVersion and
 * GetAuthMethods use the regular HttpClient, and both clients come from HttpRepositoryBase. Each
 * method reads the body as a string and switches on the status code, mapping known failures to
 * domain exceptions. The only state added here is the localization service, used to put the
 * current locale into the auth-methods URI.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Infrastructure.Http.Interfaces;

namespace Innovative.MyLibrary.Infrastructure.Http.Repositories
{
    public class AuthHttpRepository : HttpRepositoryBase, IAuthRepository
    {
        private readonly ILocalization _localization;

        /// <summary>
        /// Used by each default branch in this class except GetActualVersion's, which returns a
        /// model instead of throwing.
        /// </summary>
        internal override string RepositoryExceptionMessage => "AuthHttpRepository: Unable to parse JSON from the server, the HTTP status code did not recognized.";
        public AuthHttpRepository(IHttpClient httpClient, ILocalization localization) : base(httpClient)
        {
            // Stored for GetAuthMethods only, which formats the current locale into its URI.
            _localization = localization;
        }

        /// <summary>
        /// Client-credentials grant with patron scope; no user, password or site is sent. A 400
        /// body is parsed as a single error and rethrown as ApiSingleException carrying its Error
        /// and ErrorDescription.
        /// </summary>
        public async Task<AccessTokenApiModel> GetTokenForGuest()
        {
            var uri = string.Format(MyLibraryUris.GetOAuthToken);
            var formContent = new System.Net.Http.FormUrlEncodedContent(new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("grant_type", "client_credentials"),
                new System.Collections.Generic.KeyValuePair<string, string>("scope", "patron")
            });

            var response = await AuthHttpClient.PostAsync(uri, formContent).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return DeserializeWebResponse<AccessTokenApiModel>(responseContent);
                case HttpStatusCode.BadRequest:
                    var singleErrorModelBadRequest = ParseSingleApiException(responseContent, "single", true, nameof(GetTokenForGuest));
                    throw new ApiSingleException(singleErrorModelBadRequest.Error, singleErrorModelBadRequest.ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetTokenForGuest));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Password grant for a patron at a given site. The form array is sized by ldap: 5 entries
        /// normally, 6 when ldap is true, so that index 5 can hold authmethod=ldap. The if below
        /// writes index 5 only in the 6-entry case.
        /// </summary>
        public async Task<AccessTokenApiModel> GetTokenForPatron(string username, string password, int siteId, bool ldap)
        {
            var uri = string.Format(MyLibraryUris.GetOAuthToken);
            var pairs = new KeyValuePair<string, string>[ldap ? 6 : 5];
            pairs[0] = new KeyValuePair<string, string>("grant_type", "password");
            pairs[1] = new KeyValuePair<string, string>("username", username);
            pairs[2] = new KeyValuePair<string, string>("password", password);
            pairs[3] = new KeyValuePair<string, string>("scope", "patron");
            pairs[4] = new KeyValuePair<string, string>("site", siteId.ToString());
            if (ldap)
            {
                pairs[5] = new KeyValuePair<string, string>("authmethod", "ldap");
            }
            // FormUrlEncodedContent URL-encodes each key and value, so special characters in the
            // username or password are escaped in the body.
            var formContent = new System.Net.Http.FormUrlEncodedContent(pairs);

            var response = await AuthHttpClient.PostAsync(uri, formContent).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return DeserializeWebResponse<AccessTokenApiModel>(responseContent);
                case HttpStatusCode.BadRequest:
                    var singleErrorModelBadRequest = ParseSingleApiException(responseContent, "single", true, nameof(GetTokenForPatron));
                    throw new ApiSingleException(singleErrorModelBadRequest.Error, singleErrorModelBadRequest.ErrorDescription);
                // Unlike the guest and refresh calls, a 500 here is also parsed as a single API
                // error. A server-side sign-in failure then reaches the caller with its Error and
                // ErrorDescription rather than as a RepositoryException.
                case HttpStatusCode.InternalServerError:
                    var singleErrorModelServerError = ParseSingleApiException(responseContent, "single", true, nameof(GetTokenForPatron));
                    throw new ApiSingleException(singleErrorModelServerError.Error, singleErrorModelServerError.ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetTokenForPatron));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Exchanges a refresh token for a new access token for the given site. A 400 is reported
        /// as TokenExpiredException, so callers can tell a rejected refresh token from other
        /// failures.
        /// </summary>
        public async Task<AccessTokenApiModel> GetAuthTokenFromRefreshToken(string refreshToken, int siteId)
        {
            var uri = string.Format(MyLibraryUris.GetOAuthToken);
            var formContent = new System.Net.Http.FormUrlEncodedContent(new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("grant_type", "refresh_token"),
                new System.Collections.Generic.KeyValuePair<string, string>("refresh_token", refreshToken),
                new System.Collections.Generic.KeyValuePair<string, string>("scope", "patron"),
                new System.Collections.Generic.KeyValuePair<string, string>("site", siteId.ToString()),
            });

            var response = await AuthHttpClient.PostAsync(uri, formContent).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                // A 204 is passed to DeserializeWebResponse like a 200, so what comes back for an
                // empty body depends on that method.
                case HttpStatusCode.NoContent:
                    return DeserializeWebResponse<AccessTokenApiModel>(responseContent);
                case HttpStatusCode.BadRequest:
                    var singleErrorModel = ParseSingleApiException(responseContent, nameof(TokenExpiredException), true, nameof(GetAuthTokenFromRefreshToken));
                    throw new TokenExpiredException(singleErrorModel.Error, singleErrorModel.ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetAuthTokenFromRefreshToken));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Asks the versions endpoint whether the client version sent in the header is still
        /// supported.
        /// </summary>
        public async Task<VersionsApiModel> GetActualVersion(string currentVersion)
        {
            // Pass X-iii-clientversion header with
            // For example: X-iii-clientversion: MyLibrary iOS:1.5.0.0:1 (iPhone10,2, Apple iPhone OS 11.0.3)
            // If current application version is outdated it returns 426 Upgrade Required.

            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
            headers.Add(new KeyValuePair<string, string>("X-iii-clientversion", currentVersion));

            var client = HttpClient;
            // The request is built by hand so the version header is attached to this one request
            // rather than to the shared client; its URI is marked relative.
            var requestMessage = new HttpRequestMessage
            {
                RequestUri = new System.Uri(MyLibraryUris.Versions, System.UriKind.Relative),
                Method = HttpMethod.Get
            };

            foreach (var header in headers)
            {
                requestMessage.Headers.Add(header.Key, header.Value);
            }

            var response = await client.SendAsync(requestMessage).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The body is deserialized before the status is checked, so the 426 branch can read
            // its Errors list and the default branch can return it.
            var model = DeserializeWebResponse<VersionsApiModel>(responseContent);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // Received details about current application version
                    return model;
                case HttpStatusCode.NoContent:
                    // Instance doesn't have minimum client version or recommended client version
                    return new VersionsApiModel();
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(GetActualVersion)).ErrorDescription);
                case HttpStatusCode.UpgradeRequired:
                    // The null-conditional chain covers a null model, a null Errors list and an
                    // empty one; any of these leads to the parameterless UpdateRequiredException.
                    var errorModel = model?.Errors?.FirstOrDefault();
                    if (errorModel != null)
                    {
                        throw new UpdateRequiredException(errorModel.Message, errorModel.Code);
                    }
                    else
                    {
                        throw new UpdateRequiredException();
                    }
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    // An unlisted status does not throw here: the parsed model is returned, or a
                    // new empty VersionsApiModel when parsing gave null.
                    return model ?? new VersionsApiModel();
            }
        }

        /// <summary>
        /// The current locale is formatted into the AuthMethods URI, so the sign-in methods are
        /// requested for that locale. The response is handled like the account reads: 200 is
        /// deserialized, 401 and 504 map to their exceptions, and anything else throws.
        /// </summary>
        public async Task<AuthMethodsApiModel> GetAuthMethods()
        {
            var uri = string.Format(MyLibraryUris.AuthMethods, _localization.GetCurrentLocale());
            var response = await HttpClient.GetAsync(uri).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return DeserializeWebResponse<AuthMethodsApiModel>(responseContent);
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(GetAuthMethods)).ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetAuthMethods));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the base ResetClient, making it
        /// callable through IAuthRepository.
        /// </summary>
        void IAuthRepository.ResetClient()
        {
            ResetClient();
        }
    }
    
}
