/*
 * Carries out account actions on holds and checkouts: freezing or cancelling a hold, moving its
 * pickup location, renewing a checkout, and clearing locally stored holds and checkouts. Each
 * remote action checks connectivity through the base class, calls the title repository and turns
 * the API result into a ServiceModel. The hold actions then update the hold list that account
 * storage keeps in memory. Every remote action pairs a public entry point with a private worker
 * carrying a retry flag, so an authentication failure renews tokens and reruns the worker once.
 * Listed exceptions become error results carrying a dictionary of the call's arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Services
{
    public class TitleService : BaseService, ITitleService
    {
        private readonly ITitleRepository _titleRepository;
        private readonly IAuthService _authService;
        private readonly IAccountStorage _accountStorage;
        private readonly ISettings _settings;

        /// <summary>
        /// The logger, message retriever and connectivity dependencies go to the base class, which
        /// provides the IsConnected, NoInternetMessage and HandleErrorAndReturnStatus calls used
        /// below. The remaining dependencies are kept for the hold and checkout workers.
        /// </summary>
        public TitleService(ILoggerDispatch loggerDispatch, ITitleRepository titleRepository, IMessageRetriever messageRetriever, 
            IConnectivity connectivity, IAuthService authService, IAccountStorage accountStorage, ISettings settings) : base(loggerDispatch, messageRetriever, connectivity)
        {
            _titleRepository = titleRepository;
            _authService = authService;
            _accountStorage = accountStorage;
            _settings = settings;
        }

        /// <summary>
        /// Entry point for the first attempt: retryOnAuthFailure is true, so one token renewal and
        /// one retry are allowed.
        /// </summary>
        public Task<ServiceModel<EmptyModel>> FreezePhysicalHold(int holdId, bool freeze, DateTime? activationDate)
        {
            return FreezePhysicalHold(holdId, freeze, activationDate, true);
        }

        private async Task<ServiceModel<EmptyModel>> FreezePhysicalHold(int holdId, bool freeze, DateTime? activationDate, bool retryOnAuthFailure)
        {
            // Built before the try so every catch can hand the call's arguments to
            // HandleErrorAndReturnStatus; bool.ToString yields "True" or "False".
            var extraData = new Dictionary<string, string>() { { nameof(holdId), holdId.ToString() }, { nameof(freeze), freeze.ToString() } };
            if (activationDate.HasValue)
            {
                // The activation date is added only when present, formatted as a four-digit year,
                // a two-digit month and a two-digit day.
                extraData.Add(nameof(activationDate), activationDate.Value.ToString("yyyy-MM-dd"));
            }
            try
            {
                // When offline, the repository is never called and the cached holds stay
                // untouched.
                if (!IsConnected())
                    return NoInternetMessage<ServiceModel<EmptyModel>>();
                // The freeze flag and the optional activation date travel to the repository
                // together in one FreezeModel.
                var freezeModel = new FreezeModel() { Freeze = freeze, ActivationDate = activationDate };
                var apiModel = await _titleRepository.FreezePhysicalHold(holdId, freezeModel);
                // Only ActionSuccessful is copied from the API result; when the model reports an
                // error, the method returns before the cached holds are touched.
                var model = new ServiceModel<EmptyModel> {Data = new EmptyModel() {ActionSucessful = apiModel.ActionSuccessful}};
                if (model.HasError)
                    return model;

                // The cached hold list is updated in place: the matching hold's Frozen flag is set
                // and the same list is written back. If the hold is not cached, the list is still
                // stored unchanged; if nothing was cached, holds is null and null is what
                // SetHoldsToMemory receives.
                var holds = await _accountStorage.GetAccountHoldsFromMemory();
                var selectHold = holds?.Find(c => c.Id == holdId);
                if (selectHold != null)
                {
                    selectHold.Frozen = freeze;
                }
                await _accountStorage.SetHoldsToMemory(holds);
                return model;
            }
            catch (AuthenticationFailedException ex)
            {
                // After an authentication failure the tokens are renewed and the whole call runs
                // again, once; if the server rejects the renewed tokens too, that is returned as an
                // error.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(ex, extraData);
                // Exceptions thrown by UpdateTokens are raised inside this catch block, so the
                // sibling catches do not handle them and they reach the caller.
                await _authService.UpdateTokens(true, true);
                // The retry passes the requested activation date on.
                return await FreezePhysicalHold(holdId, freeze, activationDate, false);
            }
            catch (Newtonsoft.Json.JsonSerializationException e)
            {
                // Exceptions of types not listed in these catches, including any from account
                // storage, reach the caller unchanged.
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (ApiArrayException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (ApiSingleException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (GatewayTimeoutException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (RepositoryException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
        }
        /// <summary>
        /// Overload without an activation date: it forwards null, so the FreezeModel has no
        /// ActivationDate and extraData leaves that key out.
        /// </summary>
        public Task<ServiceModel<EmptyModel>> FreezePhysicalHold(int holdId, bool freeze)
        {
            return FreezePhysicalHold(holdId, freeze, null);
        }

        /// <summary>
        /// Entry point with retry enabled; the server call takes holdId alone, while
        /// selectedRecordId is used only for local storage and the logged data.
        /// </summary>
        public Task<ServiceModel<EmptyModel>> CancelHold(int holdId, string selectedRecordId)
        {
            return CancelHold(holdId, selectedRecordId, true);
        }

        private async Task<ServiceModel<EmptyModel>> CancelHold(int holdId, string selectedRecordId, bool retryOnAuthFailure)
        {
            // selectedRecordId may be null here; Dictionary accepts null values, so building
            // extraData does not throw.
            var extraData = new Dictionary<string, string>() { { nameof(holdId), holdId.ToString() }, { nameof(selectedRecordId), selectedRecordId } };
            try
            {
                if (!IsConnected())
                    return NoInternetMessage<ServiceModel<EmptyModel>>();
                var apiModel = await _titleRepository.CancelHold(holdId);
                var model = new ServiceModel<EmptyModel> { Data = new EmptyModel() { ActionSucessful = apiModel.ActionSuccessful } };
                if (model.HasError)
                    return model;
                var holds = await _accountStorage.GetAccountHoldsFromMemory();
                // A cancelled hold is removed from the cached list rather than flagged; a hold
                // that is not cached leaves the list as it was.
                var selectHold = holds?.Find(c => c.Id == holdId);
                if (selectHold != null)
                {
                    holds.Remove(selectHold);
                }
                await _accountStorage.SetHoldsToMemory(holds);
                // Runs after the list is written back, whether or not the hold was found, keyed by
                // selectedRecordId and the current library id from settings.
                await _accountStorage.RemoveFromHolds(selectedRecordId, _settings.CurrentLibraryId);
                return model;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(ex, extraData);
                await _authService.UpdateTokens(true, true);
                // Second and final attempt: with retryOnAuthFailure false, another authentication
                // failure becomes an error result instead of another renewal.
                return await CancelHold(holdId, selectedRecordId, false);
            }
            catch (Newtonsoft.Json.JsonSerializationException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (ApiArrayException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (ApiSingleException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (GatewayTimeoutException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (RepositoryException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
        }

        /// <summary>
        /// overrideToken is handed straight to the repository; this path does not touch any cached
        /// checkouts.
        /// </summary>
        public Task<ServiceModel<BaseFeeResponse>> RenewConfirmCheckout(int checkoutId, string overrideToken)
        {
            return RenewConfirmCheckout(checkoutId, overrideToken, true);
        }

        private async Task<ServiceModel<BaseFeeResponse>> RenewConfirmCheckout(int checkoutId, string overrideToken, bool retryOnAuthFailure)
        {
            var extraData = new Dictionary<string, string>() { { nameof(checkoutId), checkoutId.ToString() } };
            try
            {
                if (!IsConnected())
                    return NoInternetMessage<ServiceModel<BaseFeeResponse>>();
                var apiModel = await _titleRepository.RenewConfirmCheckout(checkoutId, overrideToken);
                // Fee, override token and prompts are copied whether or not the renewal succeeded,
                // so an unsuccessful result still carries them.
                var res = new BaseFeeResponse() { IsSuccess = apiModel.Success, FeeCharged = apiModel.FeeCharged, OverrideToken = apiModel.OverrideToken, Prompts = apiModel.Prompts };
                // HasError mirrors the server's Success flag: Success false yields HasError true
                // with Data still set. The hold actions differ, setting only ActionSuccessful and
                // never HasError.
                return new ServiceModel<BaseFeeResponse> { Data = res, HasError = !res.IsSuccess };
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(ex, extraData);
                await _authService.UpdateTokens(true, true);
                return await RenewConfirmCheckout(checkoutId, overrideToken, false);
            }
            catch (Newtonsoft.Json.JsonSerializationException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(e, extraData);
            }
            catch (ApiArrayException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(e, extraData);
            }
            catch (ApiSingleException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(e, extraData);
            }
            catch (GatewayTimeoutException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(e, extraData);
            }
            catch (RepositoryException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(e, extraData);
            }
        }

        /// <summary>
        /// Plain renewal without an override token; like RenewConfirmCheckout, it leaves cached
        /// checkouts unchanged.
        /// </summary>
        public Task<ServiceModel<BaseFeeResponse>> RenewCheckout(int checkoutId)
        {
            return RenewCheckout(checkoutId, true);
        }

        private async Task<ServiceModel<BaseFeeResponse>> RenewCheckout(int checkoutId, bool retryOnAuthFailure)
        {
            var extraData = new Dictionary<string, string>() { { nameof(checkoutId), checkoutId.ToString() } };
            try
            {
                if (!IsConnected())
                    return NoInternetMessage<ServiceModel<BaseFeeResponse>>();
                var apiModel = await _titleRepository.RenewCheckout(checkoutId);
                // Same mapping as RenewConfirmCheckout: every field of the fee response is copied,
                // and success drives HasError.
                var res = new BaseFeeResponse() { IsSuccess = apiModel.Success, FeeCharged = apiModel.FeeCharged, OverrideToken = apiModel.OverrideToken, Prompts = apiModel.Prompts };
                return new ServiceModel<BaseFeeResponse> { Data = res, HasError = !res.IsSuccess };
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(ex, extraData);
                await _authService.UpdateTokens(true, true);
                return await RenewCheckout(checkoutId, false);
            }
            catch (Newtonsoft.Json.JsonSerializationException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(e, extraData);
            }
            catch (ApiArrayException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(e, extraData);
            }
            catch (ApiSingleException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(e, extraData);
            }
            catch (GatewayTimeoutException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(e, extraData);
            }
            catch (RepositoryException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<BaseFeeResponse>>(e, extraData);
            }
        }

        /// <summary>
        /// Entry point with retry enabled. Its Code and Name are read when extraData is built,
        /// before the try, so a null location throws straight to the caller.
        /// </summary>
        public Task<ServiceModel<EmptyModel>> ChangePickupLocationOfHold(int holdId, Location location)
        {
            return ChangePickupLocationOfHold(holdId, location, true);
        }

        private async Task<ServiceModel<EmptyModel>> ChangePickupLocationOfHold(int holdId, Location location, bool retryOnAuthFailure)
        {
            var extraData = new Dictionary<string, string>() { { nameof(holdId), holdId.ToString() }, { "Code", location.Code }, { "Name", location.Name } };
            try
            {
                if (!IsConnected())
                    return NoInternetMessage<ServiceModel<EmptyModel>>();
                // Only the location code goes to the server; the name is used only for the cached
                // copy and the logged data.
                var apiModel = await _titleRepository.ChangePickupLocationOfHold(holdId, location.Code);
                var model = new ServiceModel<EmptyModel> { Data = new EmptyModel() { ActionSucessful = apiModel.ActionSuccessful } };
                if (model.HasError)
                    return model;

                var holds = await _accountStorage.GetAccountHoldsFromMemory();
                var selectHold = holds?.Find(c => c.Id == holdId);
                if (selectHold != null)
                {
                    // Code and name are written onto the cached hold's existing PickupLocation
                    // object, so a found hold needs a non-null PickupLocation.
                    selectHold.PickupLocation.Code = location.Code;
                    selectHold.PickupLocation.Name = location.Name;
                }
                await _accountStorage.SetHoldsToMemory(holds);
                return model;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(ex, extraData);
                await _authService.UpdateTokens(true, true);
                // The retry reuses the same Location instance and rebuilds extraData from it.
                return await ChangePickupLocationOfHold(holdId, location, false);
            }
            catch (Newtonsoft.Json.JsonSerializationException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (ApiArrayException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (ApiSingleException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (GatewayTimeoutException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
            catch (RepositoryException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e, extraData);
            }
        }

        /// <summary>
        /// Clears both local stores with no connectivity check and no server call. Holds are
        /// removed first; if that throws, the checkouts are left in place. Any exception becomes an
        /// error result without extra data.
        /// </summary>
        public async Task<ServiceModel<EmptyModel>> RemoveLocalHoldsAndCheckouts()
        {
            try
            {
                await _accountStorage.RemoveAllHolds();
                await _accountStorage.RemoveAllCheckouts();
                return new ServiceModel<EmptyModel>{Data = new EmptyModel(){ActionSucessful = true}};
            }
            catch (Exception e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EmptyModel>>(e);
            }
        }
    }
}
