/*
 * Serves a patron's checkouts, fines, holds, profile, e-title loans and maintenance notifications.
 * Each read uses the in-memory store when asked to and when an entry exists; otherwise it fetches
 * through the account repository, maps the data with AutoMapper and writes it back to the store.
 * Checkouts and holds merge the physical list from the repository with per-vendor e-title entries
 * from GetEtitleCheckout, then rebuild the stored id lists keyed by the current library. Reads of
 * checkouts, fines, holds, profile and e-titles each run behind their own static one-slot
 * semaphore, so concurrent callers queue per kind across all instances. Every method that calls
 * the repository refreshes tokens and retries once on an authentication failure, and turns the
 * listed API, JSON, timeout and repository exceptions into error models via
 * HandleErrorAndReturnStatus.
 */
using Autofac;
using AutoMapper;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Profile = Innovative.MyLibrary.Domain.Model.Services.Profile;

namespace Innovative.MyLibrary.Services
{
    /// <summary>
    /// All instances share the static gates and refresh timestamps below, so that state lives for
    /// the process rather than for one service object.
    /// </summary>
    public class AccountService : BaseService, IAccountService
    {
        /// <summary>
        /// Each gate admits one holder at a time, since both its initial and maximum counts are 1.
        /// GetCheckouts and GetHolds take their own gate and then EtitleSemaphore inside
        /// GetEtitleCheckout. No path takes these two gates in the opposite order.
        /// </summary>
        static readonly SemaphoreSlim EtitleSemaphore = new SemaphoreSlim(1, 1);
        static readonly SemaphoreSlim FinesSemaphore = new SemaphoreSlim(1, 1);
        static readonly SemaphoreSlim HoldsSemaphore = new SemaphoreSlim(1, 1);
        static readonly SemaphoreSlim CheckoutsSemaphore = new SemaphoreSlim(1, 1);
        static readonly SemaphoreSlim ProfileSemaphore = new SemaphoreSlim(1, 1);
        private readonly IAccountRepository _accountRepository;
        private readonly IAccountStorage _accountStorage;
        private readonly ISettings _settings;
        private readonly IMapper _mapper;
        private readonly IAuthService _authService;

        /// <summary>
        /// Only GetPreCachedCheckouts and GetPreCachedHolds set these. A direct GetCheckouts(false)
        /// or GetHolds(false) leaves them unchanged, so the 15-minute window still counts from the
        /// last pre-cached refresh.
        /// </summary>
        static DateTime? lastUpdateCheckoutsTime;
        static DateTime? lastUpdateHoldsTime;

        /// <summary>
        /// The logger, message retriever and connectivity go to BaseService, and the rest are kept
        /// for the calls below. _settings supplies the library id for the profile and e-title
        /// caches. Checkouts and holds resolve ISettings from the container instead.
        /// </summary>
        public AccountService(ILoggerDispatch loggerDispatch,
            IAccountRepository accountRepository,
            IAccountStorage accountStorage, ISettings settings,
            IMessageRetriever messageRetriever, IConnectivity connectivity, IMapper mapper, IAuthService authService) : base(loggerDispatch, messageRetriever, connectivity)
        {
            _accountRepository = accountRepository;
            _accountStorage = accountStorage;
            _mapper = mapper;
            _settings = settings;
            _authService = authService;
        }
        /// <summary>
        /// Returns true when no refresh has been recorded, or when more than 15 minutes of local
        /// clock time have passed. Example: stamped at 10:00 and asked at 10:16 gives 16 &gt; 15,
        /// so true. Asked at exactly 10:15 it gives 15, so false and the cache is used.
        /// </summary>
        bool updateNeeded(DateTime? lastUpdateTime)
        {
            if (!lastUpdateTime.HasValue)
                return true;

            return (DateTime.Now - lastUpdateTime.Value).TotalMinutes > 15;
        }
        public async Task<ServiceModel<List<Checkout>>> GetPreCachedCheckouts()
        {
            bool useCache = true;

            // The timestamp is taken before the fetch runs, so a failed fetch still counts as a
            // refresh and the next 15 minutes read from memory.
            if (updateNeeded(lastUpdateCheckoutsTime))
            {
                useCache = false;
                lastUpdateCheckoutsTime = DateTime.Now;
            }

            // The same flag goes to both arguments. A stale window therefore refetches e-titles
            // too, while a fresh one reads both from memory.
            return await GetCheckouts(useCache, useCache);
        }
        public Task<ServiceModel<List<Checkout>>> GetCheckouts(bool useCache = true, bool useCacheInEtitles = true)
        {
            return GetCheckouts(useCache, useCacheInEtitles, true);
        }

        /// <summary>
        /// Builds the combined list from physical loans fetched from the repository, then appends
        /// each vendor's e-title loans in vendor order.
        /// </summary>
        private async Task<ServiceModel<List<Checkout>>> GetCheckouts(bool useCache, bool useCacheInEtitles, bool retryOnAuthFailure)
        {
            // The gate holds one caller and is not re-entrant, so any path that calls this method
            // again must release the gate first.
            await CheckoutsSemaphore.WaitAsync();
            try
            {
                List<Checkout> coCheckouts;
                if (useCache)
                {
                    coCheckouts = await _accountStorage.GetAccountCheckoutsFromMemory();
                    // A null from memory means nothing is cached, so the method falls through to
                    // the repository. HasError is false on this path because the branch is only
                    // entered for a non-null list.
                    if (coCheckouts != null)
                    {
                        return new ServiceModel<List<Checkout>>
                        {
                            Data = coCheckouts,
                            HasError = coCheckouts == null
                        };
                    }
                }

                var data = await _accountRepository.GetCheckouts();

                coCheckouts = _mapper.Map<List<Checkout>>(data);

                // A failed e-title fetch has no Data, and then only the physical loans are listed.
                var etitlesCheckouts = await GetEtitleCheckout(useCacheInEtitles);

                foreach (var vendor in etitlesCheckouts.Data?.Evendors ?? new List<EvendorApiModel>())
                {
                    // The Items entry makes vendor.Vendor available to the mapping for every
                    // checkout of that vendor.
                    var vendorEtitleCheckouts = _mapper.Map<List<EtitleCheckoutDetailApiModel>, List<Checkout>>(vendor.EtitleCheckouts, opt => opt.Items["Vendor"] = vendor.Vendor);
                    coCheckouts = coCheckouts.Concat(vendorEtitleCheckouts).ToList();
                }

                // The merged list, e-titles included, is what the next cached read returns.
                await _accountStorage.SetCheckoutsToMemory(coCheckouts);

                // HasError reflects only the physical fetch, so an e-title failure still yields a
                // result without an error.
                var result = new ServiceModel<List<Checkout>> { Data = coCheckouts, HasError = data == null };

                // The stored id list is cleared and rebuilt from the merged list, so ids no longer
                // returned disappear. E-books are keyed by VendorItemId and other items by Record.
                // Each id is tagged with the current library id, which is read once before the
                // loop.
                await _accountStorage.RemoveAllCheckouts();
                var settings = DependencyContainer.Container.Resolve<ISettings>();
                int CurrentLibraryId = settings.CurrentLibraryId;
                foreach (var checkout in coCheckouts)
                {
                    if (checkout.IsEBook)
                        await _accountStorage.AddToCheckouts(checkout.VendorItemId, CurrentLibraryId);
                    else
                        await _accountStorage.AddToCheckouts(checkout.Record, CurrentLibraryId);
                }
                return result;
            }
            catch (AuthenticationFailedException ex)
            {
                // The gate is released by hand before the retry so the recursive call can take it.
                // The finally block then releases only when the count is still 0, which keeps the
                // gate from being released twice. The retry forces a fresh fetch but keeps the
                // default cached e-titles. A second authentication failure is returned as an error.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<List<Checkout>>>(ex, methodName: "GetCheckouts");
                await _authService.UpdateTokens(true, true);
                CheckoutsSemaphore.Release();
                return await GetCheckouts(false, true, false);
            }
            catch (JsonSerializationException ex)
            {
                // Each listed exception type is logged and turned into an error model carrying the
                // method name. Any other exception type propagates to the caller after the finally
                // block releases the gate.
                return HandleErrorAndReturnStatus<ServiceModel<List<Checkout>>>(ex, methodName: "GetCheckouts");
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Checkout>>>(ex, methodName: "GetCheckouts");
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Checkout>>>(ex, methodName: "GetCheckouts");
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Checkout>>>(ex, methodName: "GetCheckouts");
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Checkout>>>(ex, methodName: "GetCheckouts");
            }
            finally
            {
                if (CheckoutsSemaphore.CurrentCount < 1)
                    CheckoutsSemaphore.Release();
            }
        }

        public Task<ServiceModel<List<Fine>>> GetFines(bool useCache = true)
        {
            return GetFines(useCache, true);
        }

        /// <summary>
        /// Fines have no e-title part and no stored id list. The mapped list is cached and returned
        /// as it is.
        /// </summary>
        private async Task<ServiceModel<List<Fine>>> GetFines(bool useCache, bool retryOnAuthFailure)
        {
            await FinesSemaphore.WaitAsync();
            try
            {
                if (useCache)
                {
                    var accountfinesFromCache = await _accountStorage.GetAccountFinesFromMemory();
                    if (accountfinesFromCache != null)
                    {
                        return new ServiceModel<List<Fine>> { Data = accountfinesFromCache, HasError = accountfinesFromCache == null };
                    }
                }
                var accountfines = await _accountRepository.GetFines();
                var accountFinesMapped = _mapper.Map<List<Fine>>(accountfines);
                await _accountStorage.SetFinesToMemory(accountFinesMapped);

                // HasError is set only when the mapped list is null.
                return new ServiceModel<List<Fine>> { Data = accountFinesMapped, HasError = accountFinesMapped == null };
            }
            catch (AuthenticationFailedException ex)
            {
                // The first authentication failure refreshes tokens, releases the gate so the
                // recursive call can take it, and retries without the cache. A second failure is
                // returned as an error.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<List<Fine>>>(ex, methodName: "GetFines");
                await _authService.UpdateTokens(true, true);
                FinesSemaphore.Release();
                return await GetFines(false, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Fine>>>(ex, methodName: "GetFines");
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Fine>>>(ex, methodName: "GetFines");
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Fine>>>(ex, methodName: "GetFines");
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Fine>>>(ex, methodName: "GetFines");
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Fine>>>(ex, methodName: "GetFines");
            }
            finally
            {
                if (FinesSemaphore.CurrentCount < 1)
                    FinesSemaphore.Release();
            }
        }

        /// <summary>
        /// Follows the same 15-minute rule as GetPreCachedCheckouts but keeps its own timestamp, so
        /// checkouts and holds refresh independently.
        /// </summary>
        public async Task<ServiceModel<List<Hold>>> GetPreCachedHolds()
        {
            bool useCache = true;

            if (updateNeeded(lastUpdateHoldsTime))
            {
                useCache = false;
                lastUpdateHoldsTime = DateTime.Now;
            }

            return await GetHolds(useCache, useCache);
        }

        public Task<ServiceModel<List<Hold>>> GetHolds(bool useCache = true, bool useCacheInEtitles = true)
        {
            return GetHolds(useCache, useCacheInEtitles, true);
        }

        /// <summary>
        /// Holds combine three sources in this order. First come physical holds sorted newest
        /// HoldDate first. Then come e-title holds per vendor, and last the locally recorded
        /// ephemeral holds not yet confirmed by the server.
        /// </summary>
        private async Task<ServiceModel<List<Hold>>> GetHolds(bool useCache, bool useCacheInEtitles, bool retryOnAuthFailure)
        {
            await HoldsSemaphore.WaitAsync();
            try
            {
                var ephemeralHolds = await _accountStorage.GetEphemeralHolds();
                bool hasEphemeralHolds = ephemeralHolds != null && ephemeralHolds.Count > 0;

                List<Hold> accountholds;
                // Pending ephemeral holds force a server fetch even when caching is requested.
                // This lets them be checked against the real list and dropped once confirmed.
                if (useCache && !hasEphemeralHolds)
                {
                    accountholds = await _accountStorage.GetAccountHoldsFromMemory();
                    if (accountholds != null)
                    {
                        return new ServiceModel<List<Hold>>
                        {
                            Data = accountholds,
                            HasError = accountholds == null
                        };
                    }
                }

                // These settings are passed to the repository and later supply the library id for
                // the stored hold ids.
                var settings = DependencyContainer.Container.Resolve<ISettings>();

                var accountholdsData = await _accountRepository.GetHolds(settings);
                // A null repository result ends the call with an error and no Data. No e-titles
                // are fetched and no store is touched. GetCheckouts, by contrast, keeps going with
                // a null physical result.
                if (accountholdsData == null)
                {
                             return new ServiceModel<List<Hold>>()
                {
                    HasError = true
                };
                }

                accountholds = _mapper.Map<List<Hold>>(accountholdsData);
                // Sorting happens before e-title holds are appended, so only the physical part is
                // ordered by date.
                accountholds = accountholds.OrderByDescending(hold => hold.HoldDate).ToList();
                
               

                var etitlesCheckouts = await GetEtitleCheckout(useCacheInEtitles);

                foreach (var vendor in etitlesCheckouts.Data?.Evendors ?? new List<EvendorApiModel>())
                {
                    var vendorHolds = _mapper.Map<List<EtitleHoldDetailApiModel>, List<Hold>>(vendor.EtitleHolds, opt => opt.Items["Vendor"] = vendor.Vendor);
                    accountholds = accountholds.Concat(vendorHolds).ToList();
                }

                if (accountholds == null)
                    accountholds = new List<Hold>();

                var result = new ServiceModel<List<Hold>> { Data = accountholds, HasError = accountholds == null };

                // Storage is read again here rather than reusing the list from the top, and an
                // absent list is treated as empty.
                var ephemeralHoldsResult = await _accountStorage.GetEphemeralHolds() ?? new List<EphemeralHold>();
                var newEphemeralList = new List<EphemeralHold>(ephemeralHoldsResult);
                // The loop walks backwards so that RemoveAt(i) on the copy only shifts entries
                // already visited. The copy starts in the same order as the source, so i still
                // points to the matching entry. An ephemeral hold whose Record equals a server
                // hold's Record or ParentRecord counts as confirmed and is dropped from storage.
                // Otherwise it is added to the result and kept. Example: with three pending holds
                // where the middle one is confirmed, i=2 is added, i=1 is removed and i=0 is
                // added.
                for (var i = ephemeralHoldsResult.Count - 1; i > -1; i--)
                {
                    var hold = _mapper.Map<Hold>(ephemeralHoldsResult[i]);
                    if (!result.Data.Any(h => h.Record == hold.Record || h.ParentRecord == hold.Record))
                    {
                        result.Data.Add(hold);
                    }
                    else
                    {
                        newEphemeralList.RemoveAt(i);
                    }
                }

                // Only the ephemeral holds that are still unconfirmed are written back.
                await _accountStorage.SetEphemeralHolds(newEphemeralList);
                await _accountStorage.SetHoldsToMemory(accountholds);

                // As with checkouts, the stored id list is rebuilt from accountholds, with e-books
                // keyed by VendorItemId and other items by Record.
                await _accountStorage.RemoveAllHolds();
                int CurrentLibraryId = settings.CurrentLibraryId;
                foreach (var hold in accountholds)
                {
                    if (hold.IsEBook)
                        await _accountStorage.AddToHolds(hold.VendorItemId, CurrentLibraryId);
                    else
                        await _accountStorage.AddToHolds(hold.Record, CurrentLibraryId);
                }

                return result;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<List<Hold>>>(ex, methodName: "GetHolds");
                await _authService.UpdateTokens(true, true);
                HoldsSemaphore.Release();
                // Uses the same release-then-retry sequence as GetCheckouts: a fresh physical
                // fetch, cached e-titles allowed, and no further retry.
                return await GetHolds(false, true, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Hold>>>(ex, methodName: "GetHolds");
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Hold>>>(ex, methodName: "GetHolds");
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Hold>>>(ex, methodName: "GetHolds");
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Hold>>>(ex, methodName: "GetHolds");
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Hold>>>(ex, methodName: "GetHolds");
            }
            finally
            {
                if (HoldsSemaphore.CurrentCount < 1)
                    HoldsSemaphore.Release();
            }
        }

        public Task<ServiceModel<Profile>> GetProfile(bool useCache = true)
        {
            return GetProfile(useCache, true);
        }

        private async Task<ServiceModel<Profile>> GetProfile(bool useCache, bool retryOnAuthFailure)
        {
            await ProfileSemaphore.WaitAsync();
            var result = new ServiceModel<Profile>();
            try
            {
                if (useCache)
                {
                    // Profiles are cached per library id, so changing the current library in
                    // settings reads a different entry.
                    var accountFromcache = await _accountStorage.GetLibraryProfileFromMemory(_settings.CurrentLibraryId);
                    if (accountFromcache != null)
                    {
                        return new ServiceModel<Profile>
                        {
                            Data = accountFromcache,
                            HasError = accountFromcache == null
                        };
                    }
                }

                var account = await _accountRepository.GetProfile();

                // A null repository result maps to null and is still handed to AddProfileToMemory.
                // HasError is not set on this path, so it keeps whatever value a new ServiceModel
                // starts with.
                var accountMapped = account != null ? _mapper.Map<Profile>(account) : null;
                result.Data = accountMapped;
                await _accountStorage.AddProfileToMemory(accountMapped, _settings.CurrentLibraryId);
                return result;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<Profile>>(ex, methodName: "GetProfile");
                await _authService.UpdateTokens(true, true);
                ProfileSemaphore.Release();
                // The retry after a token refresh skips the cache and does not retry again.
                return await GetProfile(false, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Profile>>(ex, methodName: "GetProfile");
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Profile>>(ex, methodName: "GetProfile");
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Profile>>(ex, methodName: "GetProfile");
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Profile>>(ex, methodName: "GetProfile");
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Profile>>(ex, methodName: "GetProfile");
            }
            finally
            {
                if (ProfileSemaphore.CurrentCount < 1)
                    ProfileSemaphore.Release();
            }
        }

        /// <summary>
        /// Forces a network fetch of e-title data and refreshes the per-library cache that later
        /// cached reads use. The result model is discarded, so errors handled inside are not
        /// reported to the caller.
        /// </summary>
        public async Task FetchEtitles()
        {
            await GetEtitleCheckout(false);
        }

        /// <summary>
        /// useCache defaults to false, so a bare call always goes to the repository.
        /// </summary>
        private Task<ServiceModel<EtitleCheckoutApiModel>> GetEtitleCheckout(bool useCache = false)
        {
            return GetEtitleCheckout(useCache, true);
        }

        private async Task<ServiceModel<EtitleCheckoutApiModel>> GetEtitleCheckout(bool useCache, bool retryOnAuthFailure)
        {
            await EtitleSemaphore.WaitAsync();
            var result = new ServiceModel<EtitleCheckoutApiModel>();
            try
            {
                EtitleCheckoutApiModel etitleCheckouts;
                if (useCache)
                {
                    etitleCheckouts = await _accountStorage.GetEtitleCheckoutFromMemory(_settings.CurrentLibraryId);
                    if (etitleCheckouts != null)
                    {
                        result.Data = etitleCheckouts;
                        return result;
                    }
                }

                etitleCheckouts = await _accountRepository.GeteTitlesCheckouts();
                // A null fetch leaves the existing cache entry untouched and reports HasError. A
                // non-null fetch replaces the entry for the current library.
                if (etitleCheckouts != null)
                {
                    result.Data = etitleCheckouts;
                    await _accountStorage.AddEtitleCheckoutToMemory(etitleCheckouts, _settings.CurrentLibraryId);
                }
                result.HasError = result.Data == null;
                return result;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<EtitleCheckoutApiModel>>(ex, methodName: "GetEtitleCheckout");
                await _authService.UpdateTokens(true, true);
                EtitleSemaphore.Release();
                // Mirrors the release-then-retry sequence of GetCheckouts, and the retry skips the
                // cache.
                return await GetEtitleCheckout(false, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EtitleCheckoutApiModel>>(ex, methodName: "GetEtitleCheckout");
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EtitleCheckoutApiModel>>(ex, methodName: "GetEtitleCheckout");
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EtitleCheckoutApiModel>>(ex, methodName: "GetEtitleCheckout");
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EtitleCheckoutApiModel>>(ex, methodName: "GetEtitleCheckout");
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<EtitleCheckoutApiModel>>(ex, methodName: "GetEtitleCheckout");
            }
            finally
            {
                if (EtitleSemaphore.CurrentCount < 1)
                    EtitleSemaphore.Release();
            }
        }

        public Task<ServiceModel<ActionResponse>> UpdateAccountEmail(string email)
        {
            return UpdateAccountEmail(email, true);
        }

        private async Task<ServiceModel<ActionResponse>> UpdateAccountEmail(string email, bool retryOnAuthFailure)
        {

            // extraData carries the requested address to the error handler as context.
            var extraData = new Dictionary<string, string> { { "email", email } };
            var result = new ServiceModel<ActionResponse>();
            try
            {
                var emailResult = await _accountRepository.UpdateAccountEmail(email);
                result.Data = new ActionResponse
                {
                    ActionSuccessful = emailResult.ActionSuccessful
                };

                if (result.HasError)
                    return result;

                // Unless HasError is already set, the cached profile for the current library gets
                // the new address, so a cached GetProfile shows it without a refetch. No profile
                // is created when none is cached.
                var accountFromcache = await _accountStorage.GetLibraryProfileFromMemory(_settings.CurrentLibraryId);
                if (accountFromcache != null)
                {
                    accountFromcache.Email = email;
                    await _accountStorage.AddProfileToMemory(accountFromcache, _settings.CurrentLibraryId);
                }

                result.HasError = result.Data == null;
                return result;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, extraData, methodName: "UpdateAccountEmail");
                await _authService.UpdateTokens(true, true);
                // No gate is held here, so the retry simply recurses, once.
                return await UpdateAccountEmail(email, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, extraData, methodName: "UpdateAccountEmail");
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, extraData, methodName: "UpdateAccountEmail");
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, extraData, methodName: "UpdateAccountEmail");
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, methodName: "UpdateAccountEmail");
            }            
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, extraData, methodName: "UpdateAccountEmail");
            }
        }

        public Task<ServiceModel<ActionResponse>> UpdatePin(string oldPin, string newPin)
        {
            return UpdatePin(oldPin, newPin, true);
        }

        /// <summary>
        /// Changes the PIN remotely and reports the server's ActionSuccessful flag. No cache is
        /// read or written.
        /// </summary>
        private async Task<ServiceModel<ActionResponse>> UpdatePin(string oldPin, string newPin, bool retryOnAuthFailure)
        {
            var result = new ServiceModel<ActionResponse>();
            try
            {
                var pinResult = await _accountRepository.UpdatePin(oldPin, newPin);
                result.Data = new ActionResponse
                {
                    ActionSuccessful = pinResult.ActionSuccessful
                };
                return result;
            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, methodName: "UpdatePin");
                await _authService.UpdateTokens(true, true);
                return await UpdatePin(oldPin, newPin, false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, methodName: "UpdatePin");
            }
            catch (ApiArrayException ex)
            {
                // Entries without a code get a fixed fallback code before the exception is handed
                // on, so every entry reaches the error handler with some code.
                foreach (var apiExecption in ex.Exceptions)
                {
                    if (string.IsNullOrWhiteSpace(apiExecption.Code))
                    {
                        apiExecption.Code = "pin_unable_to_change";
                    }
                }

                return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, methodName: "UpdatePin");
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, methodName: "UpdatePin");
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, methodName: "UpdatePin");
            }
            catch (RepositoryException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<ActionResponse>>(ex, methodName: "UpdatePin");
            }
        }

        public Task<ServiceModel<List<Notification>>> GetNotifications()
        {
            return GetNotifications(true);
        }

        private async Task<ServiceModel<List<Notification>>> GetNotifications(bool retryOnAuthFailure)
        {
            try
            {
                // When offline, cached notifications are served if any exist, and otherwise a
                // no-connection model is returned. The repository is not called in either case.
                if (!IsConnected())
                    return await TryCacheInCaseOfException() ?? NoInternetMessage<ServiceModel<List<Notification>>>();

                var result = new ServiceModel<List<Notification>>();
                // The cache is read before the fetch so that the previous list can be compared
                // with the new one after filtering.
                var notificationsCache = await _accountStorage.GetNotifications();
                var notifications = await _accountRepository.GetNotifications();

                // Notifications whose local stop time has passed are dropped, and the rest are
                // sorted by UTC start, so the last entry has the latest start.
                notifications =
                    notifications.Where(n => n.MaintStopDateLocal > DateTime.Now)
                        .OrderBy(s => s.MaintStartDateUtc)
                        .ToList();
                result.Data = _mapper.Map<List<Notification>>(notifications);
                // Type is set to 1 on every mapped entry, here and in TryCacheInCaseOfException,
                // so live and cached results carry the same value.
                result.Data.ForEach(n => n.Type = 1);
                if (notificationsCache != null)
                {
                    notificationsCache =
                        notificationsCache.Where(n => n.MaintStopDateLocal > DateTime.Now)
                            .OrderBy(s => s.MaintStartDateUtc)
                            .ToList();

                    // The newest fresh entry is flagged when it starts later than the newest
                    // cached one. Example: if the cached last entry starts at 09:00 and the fresh
                    // last at 11:00, the last item of result.Data gets IsNewOne. Both lists must
                    // be non-empty, and the index into result.Data relies on the mapping keeping
                    // the count and order of notifications.
                    if (notifications.Count > 0 && notificationsCache.Count > 0 && notifications[notifications.Count - 1].MaintStartDateLocal > notificationsCache[notificationsCache.Count -1].MaintStartDateLocal)
                        result.Data[notifications.Count -1].IsNewOne = true;
                }

                // Storage is replaced with the filtered fresh list, so notifications that have
                // already ended are not kept.
                await _accountStorage.RemoveNotifications();
                await _accountStorage.SetNotificationsToStorage(notifications);

                result.HasError = result.Data == null;

                return result;
            }
            catch (AuthenticationFailedException ex)
            {
                // The token refresh flags here differ from the other methods. The call is retried
                // once; a second failure is handled like the other errors.
                if (!retryOnAuthFailure) return await TryCacheInCaseOfException() ?? HandleErrorAndReturnStatus<ServiceModel<List<Notification>>>(ex, methodName: "GetNotifications");
                await _authService.UpdateTokens(false, true);

                return await GetNotifications(false);
            }
            catch (JsonSerializationException ex)
            {
                return await TryCacheInCaseOfException() ?? HandleErrorAndReturnStatus<ServiceModel<List<Notification>>>(ex, methodName: "GetNotifications");
            }
            catch (ApiArrayException ex)
            {
                return await TryCacheInCaseOfException() ?? HandleErrorAndReturnStatus<ServiceModel<List<Notification>>>(ex, methodName: "GetNotifications");
            }
            catch (ApiSingleException ex)
            {
                return await TryCacheInCaseOfException() ?? HandleErrorAndReturnStatus<ServiceModel<List<Notification>>>(ex, methodName: "GetNotifications");
            }
            catch (GatewayTimeoutException ex)
            {
                return await TryCacheInCaseOfException() ?? HandleErrorAndReturnStatus<ServiceModel<List<Notification>>>(ex, methodName: "GetNotifications");
            }
            catch (RepositoryException ex)
            {
                return await TryCacheInCaseOfException() ?? HandleErrorAndReturnStatus<ServiceModel<List<Notification>>>(ex, methodName: "GetNotifications");
            }
            catch (OperationCanceledException ex)
            {
                return await TryCacheInCaseOfException() ?? HandleErrorAndReturnStatus<ServiceModel<List<Notification>>>(ex, methodName: "GetNotifications");
            }
        }

        /// <summary>
        /// Returns null when nothing is cached, so callers can chain ?? to an error or
        /// no-connection model. Otherwise it applies the same expiry filter, ordering and Type as
        /// the live path, but without the IsNewOne comparison.
        /// </summary>
        private async Task<ServiceModel<List<Notification>>> TryCacheInCaseOfException()
        {
            var notificationsCache = await _accountStorage.GetNotifications();

            if (notificationsCache != null)
            {
                notificationsCache =
                    notificationsCache.Where(n => n.MaintStopDateLocal > DateTime.Now)
                        .OrderBy(s => s.MaintStartDateUtc)
                        .ToList();

                var notificationCacheMapped = _mapper.Map<List<Notification>>(notificationsCache);
                notificationCacheMapped.ForEach(n => n.Type = 1);
                return new ServiceModel<List<Notification>>
                {
                    Data = notificationCacheMapped,
                    HasError = notificationCacheMapped == null
                };
            }

            return null;
        }

        /// <summary>
        /// Clears only the current library's cached profile, so the next GetProfile(true) for that
        /// library goes to the repository.
        /// </summary>
        public async Task DeleteLibraryProfileFromMemory()
        {
            int currentLibraryId = _settings.CurrentLibraryId;
            await _accountStorage.DeleteLibraryProfileFromMemory(currentLibraryId);
        }

	    /// <summary>
	    /// Any exception from storage is swallowed and a model with Data not set is returned.
	    /// Success is signalled by ActionSucessful on Data.
	    /// </summary>
	    public async Task<ServiceModel<EmptyModel>> RemoveEphemeralHolds()
	    {
		    try
		    {
			    await _accountStorage.RemoveAllEphemeralHolds();
						return new ServiceModel<EmptyModel>(){Data = new EmptyModel(){ActionSucessful = true}};
		    }
		    catch
		    {
			    return new ServiceModel<EmptyModel>();
		    }
	    }
    }
}
