/*
 * Sends renewal, hold-cancel, hold-freeze and pickup-location requests for the logged-in user to
 * the library web service, using the HttpClient property inherited from HttpRepositoryBase, which
 * is built from the injected IHttpClient. Every method follows the same path: format a
 * MyLibraryUris template with an id, send the request, read the body as a string, then switch on
 * the status code. Success codes become a result model. 401 becomes AuthenticationFailedException
 * and 504 becomes GatewayTimeoutException. Any other code is handed to ParseBothErrorTypes before
 * a RepositoryException is thrown. The methods share no state beyond the base client, and a caller
 * that gets a FeeCharged renewal result can retry with RenewConfirmCheckout.
 */
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using System;
using Innovative.MyLibrary.Infrastructure.Http.Model;
using Innovative.MyLibrary.Domain;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Innovative.MyLibrary.Infrastructure.Http.Interfaces;

namespace Innovative.MyLibrary.Infrastructure.Http.Repositories
{
    /// <summary>
    /// Acts as the interface between the business app and the Title HTTP service calls.
    /// </summary>
    ///<remarks>The purpose of this class is to connect to the library web service to renew checkouts
    /// and to cancel, freeze or relocate holds.</remarks>
    public class TitleHttpRepository : HttpRepositoryBase, ITitleRepository
    {
        #region Constructors

        /// <summary>
        /// The client is handed unchanged to HttpRepositoryBase, which owns it and supplies the
        /// HttpClient used by every method here.
        /// </summary>
        public TitleHttpRepository(IHttpClient httpClient) : base(httpClient)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Every default branch throws with this message after the error body has been parsed.
        /// </summary>
        internal override string RepositoryExceptionMessage => "TitleHttpRepository: Unable to parse JSON from the server, the HTTP status code did not recognized.";
        #endregion

        #region Public Methods

        /// <summary>
        /// Confirms a renewal that needs an override, such as one with a fee, by posting Override
        /// set to true along with whatever token the caller holds.
        /// </summary>
        public async Task<RenewCheckoutResponseApiModel> RenewConfirmCheckout(int checkoutId, string overrideToken)
        {
            RenewCheckoutResponseApiModel apiResponseModel;
            // string.Format fills the template's placeholder with the id, so checkoutId 42 yields
            // the renew address for checkout 42; RenewCheckout uses the same template.
            var uri = string.Format(MyLibraryUris.RenewCheckout, checkoutId);
            // Newtonsoft writes the properties in declaration order. A token of "abc" sends
            // {"overrideToken":"abc","override":true}, and a null token is written as
            // "overrideToken":null because this model does not ignore nulls.
            var content = new StringContent(JsonConvert.SerializeObject(new RenewCheckoutModel { Override = true, OverrideToken = overrideToken }), Encoding.UTF8, "application/json");
            var response = await HttpClient.PostAsync(uri, content).ConfigureAwait(false);
            // The body is read before the switch so that success, fee and error branches can all
            // parse it.
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                //Renewal occurred
                case HttpStatusCode.OK:
                    // A 200 counts as a completed renewal even when its body cannot be read as a
                    // RenewCheckoutResponseApiModel.
                    try
                    {
                        apiResponseModel = DeserializeWebResponse<RenewCheckoutResponseApiModel>(responseContent);

                    }
                    catch (Exception)
                    {
                        // If deserialization throws, for example on an empty body, a bare success
                        // result is built so the caller still sees the renewal as done.
                        apiResponseModel = new RenewCheckoutResponseApiModel { Success = true };
                    }

                    break;

                //Fee required
                case HttpStatusCode.PartialContent:
                    // Unlike the OK branch, this deserialization is not wrapped, so a 206 body
                    // that cannot be parsed propagates its exception to the caller.
                    var fee = DeserializeWebResponse<RenewCheckoutResponseApiModel>(responseContent);
                    // Success and FeeCharged are forced here, whatever the body contained, so
                    // callers can tell a fee prompt apart from a completed renewal.
                    fee.Success = false;
                    fee.FeeCharged = true;

                    return fee;

                //Checkout already has max renewals
                case HttpStatusCode.NoContent:
                    // 204 means no renewal happened, and no body is parsed.
                    return new RenewCheckoutResponseApiModel { Success = false };

                //Authentication failed
                case HttpStatusCode.Unauthorized:
                    // ParseSingleApiException receives the body, a fallback text, a flag and the
                    // method name for context, and only its ErrorDescription is carried into the
                    // exception.
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(RenewConfirmCheckout)).ErrorDescription);

                //Gateway timeout
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();

                //Something else happened
                default:
                    // The result of this call is not used, and the RepositoryException below is
                    // thrown once it returns.
                    ParseBothErrorTypes(responseContent, nameof(RenewConfirmCheckout));
                    throw new RepositoryException(RepositoryExceptionMessage);

            }

            // Only the OK branch reaches this line, because every other case returns or throws.
            return apiResponseModel;
        }

        /// <summary>
        /// This is the first renewal attempt, which sends no override; a fee reply comes back as
        /// Success false with FeeCharged true.
        /// </summary>
        public async Task<RenewCheckoutResponseApiModel> RenewCheckout(int checkoutId)
        {
            RenewCheckoutResponseApiModel apiResponseModel;
            var uri = string.Format(MyLibraryUris.RenewCheckout, checkoutId);
            // The empty body means no override flag or token is sent, leaving the server to decide
            // whether a fee blocks the renewal.
            var content = new StringContent(string.Empty);
            var response = await HttpClient.PostAsync(uri, content).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                //Renewal occurred
                case HttpStatusCode.OK:
                    try
                    {
                        // As in RenewConfirmCheckout, a 200 with an unreadable body still maps to
                        // Success true.
                        apiResponseModel = DeserializeWebResponse<RenewCheckoutResponseApiModel>(responseContent);

                    }
                    catch (Exception)
                    {
                        apiResponseModel = new RenewCheckoutResponseApiModel { Success = true };
                    }

                    return apiResponseModel;

                //Fee required
                case HttpStatusCode.PartialContent:
                    var fee = DeserializeWebResponse<RenewCheckoutResponseApiModel>(responseContent);
                    fee.Success = false;
                    fee.FeeCharged = true;

                    return fee;

                //Checkout already has max renewals
                case HttpStatusCode.NoContent:
                    // A 204 is reported as a failed renewal with no fee flag set.
                    return new RenewCheckoutResponseApiModel { Success = false };

                //Authentication failed
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(RenewCheckout)).ErrorDescription);

                //Gateway timeout
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();

                //Something else happened
                default:
                    ParseBothErrorTypes(responseContent, nameof(RenewCheckout));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Cancels the specified hold for the user currently logged in.
        /// </summary>
        /// <param name="holdId">Integer holdId</param>
        ///<example>
        /// await titleRepository.CancelHold(1234123);
        ///</example>
        ///<remarks>Will throw exceptions if the UserToken isn't set.</remarks>
        public async Task<EmptyApiModel> CancelHold(int holdId)
        {
            var uri = string.Format(MyLibraryUris.FreezePhysicalHold, holdId);
            // The DELETE sends no body, and the response body is read only for the error branches.
            var response = await HttpClient.DeleteAsync(uri).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                //Successfully cancelled
                case HttpStatusCode.OK:
                // Both 200 and 204 count as success, because the result carries only the
                // ActionSuccessful flag and needs no body.
                case HttpStatusCode.NoContent:

                    return new EmptyApiModel { ActionSuccessful = true };

                //Authentication failed
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(CancelHold)).ErrorDescription);

                //Gateway timeout
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();

                //Something else happened
                default:
                    ParseBothErrorTypes(responseContent, nameof(CancelHold));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Freezes the specified hold for the user currently logged in.
        /// </summary>
        /// <param name="holdId">Integer holdId</param>
        /// <param name="freezeModel">The freeze settings to send</param>
        ///<example>
        /// await titleRepository.FreezePhysicalHold(1234123, freezeModel);
        ///</example>
        ///<remarks>Will throw exceptions if the UserToken isn't set.</remarks>
        public async Task<EmptyApiModel> FreezePhysicalHold(int holdId, FreezeModel freezeModel)
        {
            var uri = string.Format(MyLibraryUris.FreezePhysicalHold, holdId);
            // freezeModel is serialized as given, so the wire field names come from FreezeModel's
            // own attributes.
            var content = new StringContent(JsonConvert.SerializeObject(freezeModel), Encoding.UTF8, "application/json");
            var response = await HttpClient.PutAsync(uri, content).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                //Successfully frozen
                case HttpStatusCode.OK:
                case HttpStatusCode.NoContent:

                    // A success result is built without reading the response body.
                    return new EmptyApiModel { ActionSuccessful = true };

                //Authentication failed
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(FreezePhysicalHold)).ErrorDescription);

                //Gateway timeout
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();

                //Something else happened
                default:
                    ParseBothErrorTypes(responseContent, nameof(FreezePhysicalHold));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }

        /// <summary>
        /// Changes the pickup location of the specified hold for the user currently logged in.
        /// </summary>
        /// <param name="holdId">Integer holdId</param>
        /// <param name="locationCode">String locationCode</param>
        ///<example>
        /// await titleRepository.ChangePickupLocationOfHold(1234123, "efnfl1");
        ///</example>
        ///<remarks>Will throw exceptions if the UserToken isn't set.</remarks>
        public async Task<EmptyApiModel> ChangePickupLocationOfHold(int holdId, string locationCode)
        {
            var uri = string.Format(MyLibraryUris.FreezePhysicalHold, holdId);
            // For locationCode "efnfl1" the PUT body is {"pickupLocation":"efnfl1"}, and a null
            // code is sent as "pickupLocation":null.
            var content = new StringContent(JsonConvert.SerializeObject(new ChangeLocationModel { PickupLocation = locationCode }), Encoding.UTF8, "application/json");
            var response = await HttpClient.PutAsync(uri, content).ConfigureAwait(false);
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            switch (response.StatusCode)
            {
                //Successfully changed
                case HttpStatusCode.OK:
                case HttpStatusCode.NoContent:

                    return new EmptyApiModel { ActionSuccessful = true };

                //Authentication failed
                case HttpStatusCode.Unauthorized:
                    throw new AuthenticationFailedException(ParseSingleApiException(responseContent, "authentication failed", true, nameof(ChangePickupLocationOfHold)).ErrorDescription);

                //Gateway timeout
                case HttpStatusCode.GatewayTimeout:
                    throw new GatewayTimeoutException();

                //Something else happened
                default:
                    // Like the other methods, any status code not handled above ends in a
                    // RepositoryException after the error body has been parsed.
                    ParseBothErrorTypes(responseContent, nameof(ChangePickupLocationOfHold));
                    throw new RepositoryException(RepositoryExceptionMessage);
            }
        }


        #endregion
    }
}
