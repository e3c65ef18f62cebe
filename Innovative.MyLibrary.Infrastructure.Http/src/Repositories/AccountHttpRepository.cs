/*
 * Wraps the library API's account calls behind IAccountRepository: PIN and email changes on the
 * profile resource, and reads of holds, fines, checkouts, e-title checkouts, the profile and
 * notifications. Each method sends one request through the HttpClient inherited from
 * HttpRepositoryBase, reads the whole body as a string, then switches on the status code. Success
 * codes are deserialized or turned into an EmptyApiModel, 401 becomes
 * AuthenticationFailedException and 504 becomes GatewayTimeoutException. Any other code goes to
 * ParseBothErrorTypes and then to a RepositoryException. No state is kept between calls beyond the
 * client passed to the base constructor.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Infrastructure.Http.Interfaces;
using Innovative.MyLibrary.Infrastructure.Http.Model;
using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.Http.Repositories
{
    public class AccountHttpRepository : HttpRepositoryBase, IAccountRepository
    {
        /// <summary>
        /// Status 207 is cast to the enum so it can serve as a constant case label in a switch;
        /// only GeteTitlesCheckouts accepts it, as a success next to 200.
        /// </summary>
        private const HttpStatusCode MultiStatus = (HttpStatusCode)207;

        /// <summary>
        /// Text of the RepositoryException thrown at the end of every default branch in this class,
        /// after the body has gone through ParseBothErrorTypes; the override lets the message name
        /// this repository.
        /// </summary>
        internal override string RepositoryExceptionMessage => "AccountHttpRepository: Unable to parse JSON from the server, the HTTP status code did not recognized.";
        /// <summary>
        /// The client is handed to HttpRepositoryBase, which exposes it as HttpClient for every
        /// request in this class.
        /// </summary>
        public AccountHttpRepository(IHttpClient httpClient) : base(httpClient)
        {
        }

        /// <summary>
        /// Sends the old and new PIN as a JSON PinUpdateModel in a PUT to the profile URI, the same
        /// resource UpdateAccountEmail writes to. Both 200 and 204 count as success, and the body
        /// is not turned into a model. Unlike the other methods here, 404 has its own case: the
        /// body is parsed by ParseErrorArray and thrown as ApiArrayException.
        /// </summary>
        public async Task<EmptyApiModel> UpdatePin(string oldPin, string newPin)
        {
            var uri = string.Format(MyLibraryUris.Profile);
            var requestContent = new StringContent(JsonConvert.SerializeObject(new PinUpdateModel { OldPin = oldPin, NewPin = newPin }), Encoding.UTF8, "application/json");
            var response = await HttpClient.PutAsync(uri, requestContent).ConfigureAwait(false);
            // The body is read before the switch so every branch, including the error parsers,
            // works from the same string.
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.NoContent:
                    return new EmptyApiModel { ActionSuccessful = true };
                case HttpStatusCode.NotFound:
                    throw new ApiArrayException(ParseErrorArray(responseContent, true, nameof(UpdatePin)));
                case HttpStatusCode.Unauthorized:
                    // The ErrorDescription that ParseSingleApiException extracts becomes the
                    // exception message; each method's 401 branch follows this pattern.
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(UpdatePin)).ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    // If ParseBothErrorTypes returns without throwing, the next line still fails
                    // the call with the generic RepositoryException, so an unexpected status never
                    // reaches the caller as success.
                    ParseBothErrorTypes(responseContent, nameof(UpdatePin));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// PUTs only the email, wrapped in an EmailUpdateModel, to the profile URI. Status handling
        /// matches UpdatePin except that 404 has no case of its own and falls to the default
        /// branch.
        /// </summary>
        public async Task<EmptyApiModel> UpdateAccountEmail(string email)
        {
            var uri = string.Format(MyLibraryUris.Profile);
            var requestContent = new StringContent(JsonConvert.SerializeObject(new EmailUpdateModel { Email = email }), Encoding.UTF8, "application/json");
            var response = await HttpClient.PutAsync(uri, requestContent).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.NoContent:
                    return new EmptyApiModel { ActionSuccessful = true };
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(UpdateAccountEmail)).ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(UpdateAccountEmail));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Only 200 yields data, deserialized as a list of holds. A 204 or any other unlisted code
        /// goes to the default branch and throws.
        /// </summary>
        public async Task<IEnumerable<HoldApiModel>> GetHolds(ISettings settings)
        {
            var response = await HttpClient.GetAsync(MyLibraryUris.Holds).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return DeserializeWebResponse<List<HoldApiModel>>(responseContent);
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(GetHolds)).ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetHolds));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Same flow as GetHolds, for fines: a 200 body becomes a list of FineApiModel and anything
        /// but 200, 401 or 504 ends in the default branch.
        /// </summary>
        public async Task<IEnumerable<FineApiModel>> GetFines()
        {
            var response = await HttpClient.GetAsync(MyLibraryUris.Fines).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return DeserializeWebResponse<List<FineApiModel>>(responseContent);
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(GetFines)).ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetFines));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Same flow for current checkouts; only a 200 body is deserialized.
        /// </summary>
        public async Task<IEnumerable<CheckoutApiModel>> GetCheckouts()
        {
            var response = await HttpClient.GetAsync(MyLibraryUris.Checkouts).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return DeserializeWebResponse<List<CheckoutApiModel>>(responseContent);
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(GetCheckouts)).ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetCheckouts));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Returns a single EtitleCheckoutApiModel rather than a list, and accepts 207 as well as
        /// 200. Both bodies go through the same deserialization, so a 207 body has to fit the same
        /// model.
        /// </summary>
        public async Task<EtitleCheckoutApiModel> GeteTitlesCheckouts()
        {
            var response = await HttpClient.GetAsync(MyLibraryUris.EtitleCheckouts).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                case MultiStatus:
                    return DeserializeWebResponse<EtitleCheckoutApiModel>(responseContent);
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(GeteTitlesCheckouts)).ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GeteTitlesCheckouts));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Deserializes into ProfileModelApiJSONModel, whose Id, Secured and ExpirationDate arrive
        /// as strings, then copies the fields into a typed ProfileModelApiModel.
        /// </summary>
        public async Task<ProfileModelApiModel> GetProfile()
        {
            var response = await HttpClient.GetAsync(MyLibraryUris.Profile).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    var temp = DeserializeWebResponse<ProfileModelApiJSONModel>(responseContent);
                    var profile = new ProfileModelApiModel();
                    // A failed parse skips the assignment instead of throwing: an Id of "42" gives
                    // 42, while "" or "abc" leaves profile.Id unset.
                    if (int.TryParse(temp.Id, out int id))
                    {
                        profile.Id = id;
                    }
                    profile.PatronId = temp.PatronId;
                    profile.Name = temp.Name;
                    profile.Email = temp.Email;
                    // bool.TryParse ignores case, so "True" and "false" both parse; "1" or "yes"
                    // do not and leave Secured unset.
                    if (bool.TryParse(temp.Secured, out bool secure))
                    {
                        profile.Secured = secure;
                    }
                    // DateTime.TryParse reads the text with the current culture's rules, so the
                    // same string can give a different date, or fail, under different culture
                    // settings.
                    if (System.DateTime.TryParse(temp.ExpirationDate, out System.DateTime expiration))
                    {
                        profile.ExpirationDate = expiration;
                    }
                    profile.BlockInfo = temp.BlockInfo;

                    return profile;
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(GetProfile)).ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetProfile));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Returns the concrete List type rather than IEnumerable; as with the other reads, only
        /// 200 gives data.
        /// </summary>
        public async Task<List<NotificationApiModel>> GetNotifications()
        {
            var response = await HttpClient.GetAsync(MyLibraryUris.Notifications).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return DeserializeWebResponse<List<NotificationApiModel>>(responseContent);
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(GetNotifications)).ErrorDescription);
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();
                default:
                    ParseBothErrorTypes(responseContent, nameof(GetNotifications));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

    }

}
