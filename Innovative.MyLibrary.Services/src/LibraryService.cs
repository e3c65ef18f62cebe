/*
 * Fetches library data from ILibraryRepository, maps it with AutoMapper into the app's model types
 * and returns it inside a ServiceModel. Each public method calls a private overload with
 * retryOnAuthFailure set to true. That overload checks connectivity, calls the repository, and on
 * AuthenticationFailedException refreshes tokens through IAuthService and calls itself once more
 * with the flag false, so a request runs at most twice. The listed repository and JSON exceptions
 * become error ServiceModels through HandleErrorAndReturnStatus. Only GetLibrary touches
 * ILibraryStorage: it reads a cached Library before the network call and writes each freshly
 * fetched one back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using AutoMapper;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Services
{
    /// <summary>
    /// Library list, library details with a local cache, material types and features, each wrapped
    /// in a ServiceModel with the same offline and error handling.
    /// </summary>
    public class LibraryService : BaseService, ILibraryService
    {
        /// <summary>
        /// Each method makes one call to this repository per attempt, so a request that is retried
        /// reaches the server twice.
        /// </summary>
        private readonly ILibraryRepository _libraryRepository;
        private readonly IMapper _mapper;
        /// <summary>
        /// Used only inside the authentication catch blocks, to refresh tokens before the single
        /// retry.
        /// </summary>
        private readonly IAuthService _authService;
        /// <summary>
        /// Local cache used by GetLibrary alone. It is read when useCache is true and written after
        /// every server fetch.
        /// </summary>
        private readonly ILibraryStorage _libraryStorage;

        /// <summary>
        /// The logger, message retriever and connectivity go to the base class, whose IsConnected,
        /// NoInternetMessage and HandleErrorAndReturnStatus every method here relies on.
        /// </summary>
        public LibraryService(ILoggerDispatch loggerDispatch, ILibraryRepository libraryRepository, ILibraryStorage libraryStorage,
            IMessageRetriever messageRetriever, IConnectivity connectivity, IMapper mapper,
            IAuthService authService)
            : base(loggerDispatch, messageRetriever, connectivity)
        {
            _libraryRepository = libraryRepository;
            _libraryStorage = libraryStorage;
            _mapper = mapper;
            _authService = authService;
        }

        /// <summary>
        /// HasError is true only when mapping yields null; an empty list counts as success.
        /// </summary>
        public Task<ServiceModel<List<LibraryInfo>>> GetLibraries()
        {
            // Passing true allows one token refresh and retry; the recursive call passes false, so
            // it cannot loop.
            return GetLibraries(true);
        }

        private async Task<ServiceModel<List<LibraryInfo>>> GetLibraries(bool retryOnAuthFailure)
        {
            var result = new ServiceModel<List<LibraryInfo>>();

            try
            {
                // Checked on every attempt, including the retry after a token refresh.
                if (!IsConnected()) return NoInternetMessage<ServiceModel<List<LibraryInfo>>>();

                var apiResult = await _libraryRepository.GetLibraries();

                result.Data = _mapper.Map<List<LibraryInfo>>(apiResult);
                result.HasError = (result.Data == null);

                return result;
            }
            catch (AuthenticationFailedException ex)
            {
                // On the second attempt the failure is logged and returned instead of retried; no
                // extra data is attached here, unlike in GetLibrary.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<List<LibraryInfo>>>(ex);
                // If UpdateTokens itself throws, the sibling catch clauses do not catch it, so the
                // exception reaches the caller; GetLibrary wraps this call in its own try instead.
                await _authService.UpdateTokens(false, true);

                // The retry runs inside its own try, so that call handles its own errors,
                // including a second authentication failure.
                return await GetLibraries(false);
            }
            catch (JsonSerializationException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<LibraryInfo>>>(e);
            }
            catch (ApiArrayException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<LibraryInfo>>>(e);
            }
            catch (ApiSingleException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<LibraryInfo>>>(e);
            }
            catch (GatewayTimeoutException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<LibraryInfo>>>(e);
            }
            catch (RepositoryException e)
            {
                // This is the last handled type, so any other exception type escapes GetLibraries
                // to the caller.
                return HandleErrorAndReturnStatus<ServiceModel<List<LibraryInfo>>>(e);
            }
        }

        /// <summary>
        /// With useCache true, a stored library is returned without any network call. The
        /// connectivity check still runs first, so a cached library is not returned while offline.
        /// </summary>
        public Task<ServiceModel<Library>> GetLibrary(int libraryId, bool useCache = true)
        {
            return GetLibrary(libraryId, useCache, true);
        }

        private async Task<ServiceModel<Library>> GetLibrary(int libraryId, bool useCache, bool retryOnAuthFailure)
        {
            // Example: libraryId 12 with useCache true logs libraryId "12" and useCache "True",
            // since bool.ToString capitalises.
            var extraData = new Dictionary<string, string>
            {
                {"libraryId", libraryId.ToString()},
                {"useCache", useCache.ToString()},
            };

            var result = new ServiceModel<Library>();
            LibraryApiModel apiResult = null;
            Library library;

            try
            {
                if (!IsConnected()) return NoInternetMessage<ServiceModel<Library>>();

                if (useCache)
                {
                    var cachedLibrary = await _libraryStorage.GetLibrary(libraryId);

                    // A cache hit returns at once with HasError left unset, and the stored copy is
                    // not refreshed.
                    if (cachedLibrary != null) return new ServiceModel<Library> { Data = cachedLibrary };
                }

                // Reached on a cache miss, when useCache is false, or on the retry, which always
                // passes false.
                apiResult = await _libraryRepository.GetLibrary(libraryId);

                library = _mapper.Map<Library>(apiResult);

                result = new ServiceModel<Library> { Data = library };

                // Every fresh fetch overwrites the stored copy, so the next cached read sees the
                // latest data.
                await _libraryStorage.SetLibrary(result.Data);

                result.HasError = (result.Data == null);

                return result;
            }
            catch (AuthenticationFailedException ex)
            {
                // The second attempt reports the values it was called with, so after a retry the
                // logged useCache is "False" whatever the caller first passed.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<Library>>(ex, extraData);
                try
                {
                    await _authService.UpdateTokens(false, true);

                    // After a token refresh the cache is skipped so the library is fetched again
                    // from the server, once; a second authentication failure is returned as an
                    // error.
                    return await GetLibrary(libraryId, false, false);
                }
                catch (Exception e)
                {
                    // A refresh that fails is returned as an error.
                    return HandleErrorAndReturnStatus<ServiceModel<Library>>(e, extraData);
                }
            }
            catch (JsonSerializationException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Library>>(e, extraData);
            }
            catch (ApiArrayException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Library>>(e, extraData);
            }
            catch (ApiSingleException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Library>>(e, extraData);
            }
            catch (GatewayTimeoutException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Library>>(e, extraData);
            }
            catch (RepositoryException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<Library>>(e, extraData);
            }
            catch (Exception e)
            {
                // Catches anything not matched above, such as failures in cache reads, mapping or
                // SetLibrary, so GetLibrary returns a ServiceModel for any exception raised in its
                // try block. This clause must stay last: C# rejects a general catch placed before
                // a more specific one.
                return HandleErrorAndReturnStatus<ServiceModel<Library>>(e, extraData);
            }
        }

        /// <summary>
        /// Mapped back into the API model type, so callers receive MaterialTypeMapApiModel
        /// instances in both the search and this list.
        /// </summary>
        public Task<ServiceModel<List<MaterialTypeMapApiModel>>> GetMaterialTypes()
        {
            // Same single-retry entry point as GetLibraries.
            return GetMaterialTypes(true);
        }

        private async Task<ServiceModel<List<MaterialTypeMapApiModel>>> GetMaterialTypes(bool retryOnAuthFailure)
        {
            try
            {
                if (!IsConnected()) return NoInternetMessage<ServiceModel<List<MaterialTypeMapApiModel>>>();

                var apiResult = await _libraryRepository.GetMaterialTypes();

                // Unlike GetLibraries, HasError is not derived here, so a null mapping result is
                // returned with HasError left unset.
                return new ServiceModel<List<MaterialTypeMapApiModel>>
                {
                    Data = _mapper.Map<List<MaterialTypeMapApiModel>>(apiResult)
                };
            }
            catch (AuthenticationFailedException ex)
            {
                // Same refresh-and-retry-once pattern as the other calls.
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<List<MaterialTypeMapApiModel>>>(ex);
                // As in GetLibraries, an exception thrown by this refresh is not caught by the
                // clauses below and reaches the caller.
                await _authService.UpdateTokens(false, true);

                return await GetMaterialTypes(false);
            }
            catch (JsonSerializationException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<MaterialTypeMapApiModel>>>(e);
            }
            catch (ApiArrayException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<MaterialTypeMapApiModel>>>(e);
            }
            catch (ApiSingleException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<MaterialTypeMapApiModel>>>(e);
            }
            catch (GatewayTimeoutException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<MaterialTypeMapApiModel>>>(e);
            }
            catch (RepositoryException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<MaterialTypeMapApiModel>>>(e);
            }
        }

        public Task<ServiceModel<List<Feature>>> GetAvailableFeatures()
        {
            return GetAvailableFeatures(true);
        }

        private async Task<ServiceModel<List<Feature>>> GetAvailableFeatures(bool retryOnAuthFailure)
        {
            try
            {
                if (!IsConnected()) return NoInternetMessage<ServiceModel<List<Feature>>>();

                var apiResult = await _libraryRepository.GetAvailableFeatures();

                // Like GetMaterialTypes, the result carries only Data; HasError is not derived
                // from the mapping.
                return new ServiceModel<List<Feature>>
                {
                    Data = _mapper.Map<List<Feature>>(apiResult)
                };

            }
            catch (AuthenticationFailedException ex)
            {
                if (!retryOnAuthFailure) return HandleErrorAndReturnStatus<ServiceModel<List<Feature>>>(ex);
                // Refresh once, then retry with retries disabled; every token refresh in this
                // class passes the same arguments, false and true.
                await _authService.UpdateTokens(false, true);

                return await GetAvailableFeatures(false);
            }
            catch (JsonSerializationException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Feature>>>(e);
            }
            catch (ApiArrayException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Feature>>>(e);
            }
            catch (ApiSingleException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Feature>>>(e);
            }
            catch (GatewayTimeoutException e)
            {
                return HandleErrorAndReturnStatus<ServiceModel<List<Feature>>>(e);
            }
            catch (RepositoryException e)
            {
                // Other exception types, unlike in GetLibrary, are not caught and propagate to the
                // caller.
                return HandleErrorAndReturnStatus<ServiceModel<List<Feature>>>(e);
            }
        }
    }
}
