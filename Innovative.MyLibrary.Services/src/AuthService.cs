/*
 * Manages access tokens for a guest or a signed-in patron. It keeps the current token in ISettings
 * and a per-library copy in IAuthStorage. The three token fetchers call the repository, map the
 * reply to Token and write it to settings through SaveToken; the patron and refresh paths also
 * replace the cached login for the library. UpdateTokens, guarded by one semaphore, picks a guest
 * token, a refresh or nothing, and falls back to a guest token when a refresh fails.
 * GetAuthMethods and GetActualVersion refresh and retry once when the API reports an
 * authentication failure, and errors become ServiceModel results through BaseService, with
 * timeouts given a message of their own.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Newtonsoft.Json;

namespace Innovative.MyLibrary.Services
{
    public class AuthService : BaseService, IAuthService
    {
        private readonly ILoggerDispatch _loggerDispatch;
        private readonly IAuthRepository _authRepository;
        private readonly IAuthStorage _authStorage;
        private readonly IMapper _mapper;
        private readonly ISettings _settings;
        /// <summary>
        /// Set to true by GetActualVersion after a normal reply or an update-required reply; this
        /// class only ever sets it to true.
        /// </summary>
        public bool FirstLaunchVersionChecked { get; set; }
        /// <summary>
        /// Initial and maximum count of one, so only one UpdateTokens call runs at a time and the
        /// rest queue at WaitAsync.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        
        /// <summary>
        /// The logger goes both to the base class and to a field here, since the base keeps its
        /// copy private.
        /// </summary>
        public AuthService(ILoggerDispatch loggerDispatch,
            IAuthRepository authRepository,
            IAuthStorage authStorage,
            IMessageRetriever messageRetriever,
            IConnectivity connectivity,
            IMapper mapper,
            ISettings settings) : base(loggerDispatch, messageRetriever, connectivity)
        {
            _loggerDispatch = loggerDispatch;
            _authRepository = authRepository;
            _authStorage = authStorage;
            _mapper = mapper;
            _settings = settings;
        }

        /// <summary>
        /// This a singleton method use the same all over the app.
        /// </summary>
        public async Task<ServiceModel<Token>> UpdateTokens(bool requireLoggedIn = false, bool forceUpdate = true)
        {
             //make people wait while the token updates in other tasks
            await _semaphore.WaitAsync();
            // WaitAsync sits before the try, and the finally releases the semaphore even when
            // RequiresLoginException is thrown, so a failed call does not leave later callers
            // blocked.
            try
            {
                // Without a refresh token there is nothing to refresh, so the caller gets either
                // RequiresLoginException or a fresh guest token.
                if (string.IsNullOrWhiteSpace(_settings.RefreshToken))
                {
                    if (requireLoggedIn)
                    {
                        // Only TokenExpiredException is caught below, so this propagates to the
                        // caller after the finally runs.
                        throw new RequiresLoginException();
                    }

                    return await GetAccessTokenForGuest();
                }

                //Can have 2 force updates for some reason, add a date check to make sure we don't get an invalid refresh token for new expired token and logout
                if (forceUpdate || DateTime.Now > _settings.TokenExpiresIn)
                {
                    // Reached when forceUpdate is true or the stored expiry has passed. For
                    // example, with an expiry of 10:00 and forceUpdate false, a call at 10:05
                    // refreshes, while a call at 09:55 goes straight to the success result.
                    var authTokenResponse = await GetAccessTokenFromRefreshToken(_settings.RefreshToken, _settings.CurrentLibraryId);
                    if (authTokenResponse.HasError)
                    {
                        // Any error result signs the patron out and switches to a guest token.
                        // This includes the no-internet result when offline, in which case the
                        // guest call also returns no-internet.
                        await Logout();
                        return await GetAccessTokenForGuest();
                    }
                }

                // This success result carries no Data. The usable token is in settings, either
                // written by SaveToken during the refresh or left as it was when no refresh was
                // needed.
                return new ServiceModel<Token> { HasError = false };
            }
            catch (TokenExpiredException ex)
            {
                // A TokenExpiredException rethrown by GetAccessTokenFromRefreshToken lands here:
                // it is logged, the session is cleared and a guest token is fetched, yet the
                // caller still gets RequiresLoginException.
                _loggerDispatch.SendException(ex);
                await Logout();
                await GetAccessTokenForGuest();
                throw new RequiresLoginException();
            }
            finally
            {
                _semaphore.Release(1);
            }
        } 

        /// <summary>
        /// Fetches an anonymous token and stores it in settings, overwriting any patron access and
        /// refresh token; unlike the patron path, it adds no cached login for a library.
        /// </summary>
        public async Task<ServiceModel<Token>> GetAccessTokenForGuest()
        {
            try
            {
                //Can only get a token if you are online
                if (!IsConnected()) return NoInternetMessage<ServiceModel<Token>>();

                var data = await _authRepository.GetTokenForGuest();
                var accessToken = _mapper.Map<Token>(data);

                // Settings are written before the result is built; HasError only reflects whether
                // the repository returned null.
                SaveToken(accessToken);

                return new ServiceModel<Token>
                {
                    Data = accessToken,
                    HasError = data == null
                };
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (ApiArrayException ex)
            {
                // Each catch ends in HandleErrorAndReturnStatus, and the static type of ex picks
                // the overload, so an ApiArrayException here is logged once per inner error.
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (Exception ex)
            {
                // The general catch turns any other failure into an error result instead of
                // letting it reach the caller.
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
        }
        
        /// <summary>
        /// Signs a patron in to one library with credentials; ldap is passed to the repository
        /// unchanged.
        /// </summary>
        public async Task<ServiceModel<Token>> GetAccessTokenForPatron(string userName, string password, int siteId, bool ldap)
        {
            try
            {
                //Can only get a token if you are online
                if (!IsConnected()) return NoInternetMessage<ServiceModel<Token>>();

                var data = await _authRepository.GetTokenForPatron(userName, password, siteId, ldap);
                var accessToken = _mapper.Map<Token>(data);

                SaveToken(accessToken);
                // The username is saved only on this path, and the logger is told to update its
                // user data right after.
                SaveUsername(userName);

                //Note: We need the library ID so that background Auth background token retrieval can properly store tokens
                await _authStorage.RemoveLogin(siteId);
                // Removing before adding keeps one cached login per siteId. TokenExpireDate takes
                // its own DateTime.Now, so it can differ slightly from the expiry that SaveToken
                // wrote to settings.
                await _authStorage.AddLogin(new LibraryLogin
                {
                    Token = accessToken,
                    LibraryId = siteId,
                    TokenExpireDate = DateTime.Now.AddSeconds(accessToken.ExpiresIn)
                });

                return new ServiceModel<Token>
                {
                    Data = accessToken,
                    HasError = data == null
                };
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (OperationCanceledException ex)
            {
                // Like the general catch below, this goes through the Exception overload, and
                // GetErrorModel then gives it the timeout message.
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (Exception ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
        }
        
        /// <summary>
        /// Exchanges a refresh token for a new token pair for siteId, updating settings and the
        /// cached login the same way the patron path does.
        /// </summary>
        public async Task<ServiceModel<Token>> GetAccessTokenFromRefreshToken(string refreshToken, int siteId)
        {
            try
            {
                //Can only get a token if you are online
                if (!IsConnected()) return NoInternetMessage<ServiceModel<Token>>();

                var data = await _authRepository.GetAuthTokenFromRefreshToken(refreshToken, siteId);
                var accessToken = _mapper.Map<Token>(data);

                SaveToken(accessToken);

                //Note: We need the library ID so that background Auth background token retrieval can properly store tokens
                await _authStorage.RemoveLogin(siteId);
                await _authStorage.AddLogin(new LibraryLogin
                {
                    Token = accessToken,
                    LibraryId = siteId,
                    TokenExpireDate = DateTime.Now.AddSeconds(accessToken.ExpiresIn)
                });

                return new ServiceModel<Token>
                {
                    Data = accessToken,
                    HasError = data == null
                };
            }
            catch (TokenExpiredException)
            {
                //The refresh token has expired.  We must catch this exception and throw it again so that Logout isn't called here; the caller handles the logout.
                throw;
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
            catch (Exception ex)
            {
                // With no ApiArrayException catch here, such an error reaches this catch and is
                // logged once through the Exception overload, though GetErrorModel still lists
                // each inner error.
                return HandleErrorAndReturnStatus<ServiceModel<Token>>(ex);
            }
        }

        /// <summary>
        /// Expiry is stored as an absolute local time: an ExpiresIn of 3600 saved at 14:00 gives
        /// 15:00, which UpdateTokens compares with DateTime.Now. The refresh token is overwritten
        /// as well, even by a guest token.
        /// </summary>
        private void SaveToken(Token accessToken)
        {
            _settings.AccessToken = accessToken.AccessToken;
            _settings.TokenExpiresIn = DateTime.Now.AddSeconds(accessToken.ExpiresIn);
            _settings.RefreshToken = accessToken.RefreshToken;
        }

        private void SaveUsername(string username)
        {
            _settings.Username = username;
            _loggerDispatch.UpdateUserData();
        }

        /// <summary>
        /// Deletes only the cached login for siteId; settings are left untouched.
        /// </summary>
        public async Task RemoveAccessTokenFromCache(int siteId)
        {
            await _authStorage.RemoveLogin(siteId);
        }

        public Task<ServiceModel<AuthMethodsApiModel>> GetAuthMethods()
        {
            // The public entry point allows one refresh-and-retry after an authentication failure.
            return GetAuthMethods(true);
        }

        private async Task<ServiceModel<AuthMethodsApiModel>> GetAuthMethods(bool retryOnAuthFailure)
        {
            try
            {
                if (!IsConnected()) return NoInternetMessage<ServiceModel<AuthMethodsApiModel>>();

                var authmethodsData = await _authRepository.GetAuthMethods();
                // HasError is true only when the repository returned null.
                return new ServiceModel<AuthMethodsApiModel>
                {
                    Data = authmethodsData,
                    HasError = authmethodsData == null
                };

            }
            catch (AuthenticationFailedException ex)
            {
                // On an authentication failure, force a token refresh and retry once. A second
                // failure is returned as an error.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<AuthMethodsApiModel>>(ex);
                // The result of UpdateTokens is ignored and the retry runs anyway. If UpdateTokens
                // throws RequiresLoginException after an expired refresh token, that exception
                // escapes this method.
                await UpdateTokens(false, true);
                return await GetAuthMethods(false);
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<AuthMethodsApiModel>>(ex);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<AuthMethodsApiModel>>(ex);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<AuthMethodsApiModel>>(ex);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<AuthMethodsApiModel>>(ex);
            }
            catch (RepositoryException ex)
            {
                // Exceptions of any other type are not caught and propagate to the caller.
                return HandleErrorAndReturnStatus<ServiceModel<AuthMethodsApiModel>>(ex);
            }
        }

        /// <summary>
        /// Loads the cached login of libraryId into settings and returns true when one existed;
        /// otherwise it falls back as below and returns false.
        /// </summary>
        public async Task<bool> CheckForLogin(int libraryId)
        {
            var cachedLogin = await _authStorage.GetLibraryLogin(libraryId);
            if (cachedLogin != null)
            {
                // The stored expiry is copied as it is, so an expired cached token is restored and
                // left for a later UpdateTokens to refresh.
                _settings.AccessToken = cachedLogin.Token.AccessToken;
                _settings.RefreshToken = cachedLogin.Token.RefreshToken;
                _settings.TokenExpiresIn = cachedLogin.TokenExpireDate;

                //You cannot call update access token here because that will clear the cached login and try to retrieve a new token from the API not taking into consideration the last selected library
            }
            else if (!_settings.FirstLaunch)
            {
                //This will also catch the case where a user was previously logged into a library, but is not currently logged into one
                //The app will clear the last user login data
                _settings.Username = null;
                await GetAccessTokenForGuest();
            }

            // Returns false both when a guest token was fetched and on first launch, where
            // settings are left unchanged.
            return cachedLogin != null;
        }

        /// <summary>
        /// Switches platform and returns the app to a first-launch state: tokens, username and
        /// selected library are cleared, license acceptance is revoked and every cached login is
        /// dropped.
        /// </summary>
        public async Task ChangePlatform(PlatformSettingsObject platform)
        {
            _settings.Platform = platform;
            _authRepository.ResetClient();

            RemoveTokensDataFromSettings();
            _settings.CurrentLibraryName = null;
            _settings.CurrentLibraryId = 0;
            _settings.FirstLaunch = true;
            _settings.IsLicenseAccepted = false;

            await _authStorage.InvalidateAll();
        }

        /// <summary>
        /// Expiry becomes default(DateTime), which is DateTime.MinValue, so any later comparison
        /// with DateTime.Now treats the token as expired.
        /// </summary>
        private void RemoveTokensDataFromSettings()
        {
            _settings.AccessToken = null;
            _settings.RefreshToken = null;
            _settings.TokenExpiresIn = default(DateTime);
            _settings.Username = null;
        }

        /// <summary>
        /// Clears the cached login of the current library and the token fields in settings;
        /// CurrentLibraryId itself is kept.
        /// </summary>
        public async Task Logout()
        {
            await RemoveAccessTokenFromCache(_settings.CurrentLibraryId);
            RemoveTokensDataFromSettings();
        }

        public Task<ServiceModel<VersionsApiModel>> GetActualVersion(string version)
        {
            // The public entry point allows one refresh-and-retry after an authentication failure.
            return GetActualVersion(version, true);
        }

        private async Task<ServiceModel<VersionsApiModel>> GetActualVersion(string version, bool retryOnAuthFailure)
        {
            try
            {
                if (!IsConnected()) return NoInternetMessage<ServiceModel<VersionsApiModel>>();
                
                var versionsApiModel = await _authRepository.GetActualVersion(version);
                // Set only after the repository call returns; the errors handled below, except
                // UpdateRequiredException, leave it as it was.
                FirstLaunchVersionChecked = true;
                return new ServiceModel<VersionsApiModel>
                {
                    Data = versionsApiModel,
                    HasError = versionsApiModel == null
                };
            }
            catch (AuthenticationFailedException ex)
            {
                // Same refresh-and-retry as GetAuthMethods, also retried only once.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<VersionsApiModel>>(ex);
                await UpdateTokens(false, true);
                return await GetActualVersion(version, false);
            }
            catch (UpdateRequiredException ex)
            {
                // An update-required reply is treated as data, not as a failure. It is logged as
                // an error, but the result carries UpdateRequired true and one Error with the
                // exception's description, and HasError is not set here.
                _loggerDispatch.SendExceptionAsError(ex);
                FirstLaunchVersionChecked = true;
                return new ServiceModel<VersionsApiModel>
                {
                    Data = new VersionsApiModel
                    {
                        UpdateRequired = true,
                        Errors = new List<Error>
                        {
                            new Error
                            {
                                Message = ex.ErrorDescription
                            }
                        }
                    }
                };
            }
            catch (JsonSerializationException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<VersionsApiModel>>(ex);
            }
            catch (ApiArrayException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<VersionsApiModel>>(ex);
            }
            catch (ApiSingleException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<VersionsApiModel>>(ex);
            }
            catch (GatewayTimeoutException ex)
            {
                return HandleErrorAndReturnStatus<ServiceModel<VersionsApiModel>>(ex);
            }
            catch (RepositoryException ex)
            {
                // Exceptions not listed here propagate to the caller.
                return HandleErrorAndReturnStatus<ServiceModel<VersionsApiModel>>(ex);
            }
        }
        /// <summary>
        /// Overrides the base mapping so that cancellations and gateway timeouts both get the
        /// message for key "0", with title and alert flag; every other exception is left to
        /// BaseService.
        /// </summary>
        protected override T GetErrorModel<T>(Exception ex)
        {
            if (ex is OperationCanceledException || ex is GatewayTimeoutException)
            {
                // ErrorList is added to, not assigned, so T's parameterless constructor must
                // supply the list.
                var timeoutModel = Activator.CreateInstance<T>();
                timeoutModel.HasError = true;
                var timeoutError = MessageRetriever.GetMessage("0", null);
                timeoutModel.ErrorList.Add(new ServiceErrorModel
                {
                    Message = timeoutError.ErrorDescription,
                    Title = timeoutError.ErrorTitle,
                    IsAlert = timeoutError.IsAlert
                });
                return timeoutModel;
            }

            return base.GetErrorModel<T>(ex);
        }
    }
}
