/*
 * Drives the services against answers from FakeHttpClient, going through the real HTTP
 * repositories, the mapper and the cache-backed storages. Each test gets fresh caches from
 * CacheTest and a container that holds only the fake settings, then builds its services by hand,
 * passing null for some constructor arguments. The cases cover merging pending holds with the
 * server's list, partial e-title failures, token refresh and its single retry, how error bodies
 * become messages, renewals answered with no content, and where sign-in tokens are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Autofac;
using AutoMapper;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Infrastructure.Http.Repositories;
using Innovative.MyLibrary.Infrastructure.LocalStorage;
using Innovative.MyLibrary.Services;
using Innovative.MyLibrary.Services.Mapper;
using Xunit;

namespace Innovative.MyLibrary.Tests
{
    /// <summary>
    /// The rules and error paths under the service jobs, through the services, the HTTP
    /// repositories and the storages, with web API answers the test gives.
    /// </summary>
    public class ServiceTests : CacheTest
    {
        /// <summary>
        /// Built from the same registration as the app, so the services map server JSON the way the
        /// app does.
        /// </summary>
        readonly IMapper _mapper = new MapperConfiguration(MapperConfig.RegisterMaps).CreateMapper();
        readonly FakeLoggerDispatch _logger = new FakeLoggerDispatch();
        /// <summary>
        /// Library 4 is the current one, and the non-empty refresh token makes the settings read as
        /// signed in; cached holds are read back under that library id.
        /// </summary>
        readonly FakeSettings _settings = new FakeSettings { CurrentLibraryId = 4, RefreshToken = "r" };

        public ServiceTests()
        {
            // DependencyContainer.Container is static, so each test replaces it with a container
            // that resolves ISettings to this instance's fake. The tests share one collection, so
            // they never run at the same time.
            var builder = new ContainerBuilder();
            builder.RegisterInstance(_settings).As<ISettings>();
            DependencyContainer.Container = builder.Build();
        }

        [Fact]
        public async Task PendingHolds_StayUntilTheServerListsTheirRecord()
        {
            // Holds requests get two server holds, one on item i500 whose ParentRecord is 1001 and
            // one on record 3003. Every other request gets an empty vendor list.
            var http = new FakeHttpClient(request => request.RequestUri.AbsolutePath.EndsWith("patron/holds")
                ? (HttpStatusCode.OK, "[{\"Id\":1,\"Record\":\"i500\",\"ParentRecord\":\"1001\",\"PlacedDate\":\"2025-01-02\",\"Status\":{\"Code\":\"0\"}}," +
                                      "{\"Id\":2,\"Record\":\"3003\",\"PlacedDate\":\"2025-01-05\",\"Status\":{\"Code\":\"b\"}}]")
                : (HttpStatusCode.OK, "{\"Evendors\":[]}"));
            var storage = new AccountStorage(_logger);
            // Two pending holds are stored first: 1001 matches the first server hold's
            // ParentRecord, and 2002 matches nothing.
            await storage.SetEphemeralHolds(new List<EphemeralHold>
            {
                new EphemeralHold { RecordNumber = "1001", CreatedDate = DateTime.Now, Location = new Location { Code = "m" } },
                new EphemeralHold { RecordNumber = "2002", CreatedDate = DateTime.Now, Location = new Location { Code = "m" } }
            });
            var service = new AccountService(_logger, new AccountHttpRepository(http), storage, _settings, new FakeMessageRetriever(), new Online(), _mapper, null);

            // Both cache flags are off, so the data comes from the fake server before the pending
            // list is merged in.
            var holds = await service.GetHolds(useCache: false, useCacheInEtitles: false);

            Assert.False(holds.HasError);
            // 1001 is dropped because a server hold names it as its parent, while the unmatched
            // 2002 is kept as a pending hold at the end of the list.
            Assert.Equal(new[] { "3003", "i500", "2002" }, holds.Data.Select(h => h.Record));
            Assert.True(holds.Data[2].IsEphemeral);
            // The merge also rewrites storage: only the unmatched pending hold remains, and the
            // holds cached for library 4 list the record of every hold shown.
            Assert.Equal(new[] { "2002" }, (await storage.GetEphemeralHolds()).Select(h => h.RecordNumber));
            Assert.Equal(new[] { "3003", "i500", "2002" }, await storage.GetHolds(4));
        }

        [Fact]
        public async Task AFailedEtitleFetch_LeavesThePhysicalCheckoutsAndHolds()
        {
            // Only the e-title endpoint fails, with a 500; every other call returns one physical
            // item on record 1003, which serves as both the checkout list and the hold list.
            var http = new FakeHttpClient(request => request.RequestUri.AbsolutePath.EndsWith("patron/etitles")
                ? (HttpStatusCode.InternalServerError, "{\"error\":\"server_error\",\"error_description\":\"down\"}")
                : (HttpStatusCode.OK, "[{\"Id\":1,\"Record\":\"1003\",\"PlacedDate\":\"2025-01-02\",\"Status\":{\"Code\":\"0\"}}]"));
            var service = new AccountService(_logger, new AccountHttpRepository(http), new AccountStorage(_logger), _settings, new FakeMessageRetriever(), new Online(), _mapper, null);

            var checkouts = await service.GetCheckouts(false, false);
            var holds = await service.GetHolds(false, false);

            // The e-title failure marks neither result as an error, and the physical list comes
            // back on its own.
            Assert.False(checkouts.HasError);
            Assert.Equal("1003", checkouts.Data.Single().Record);
            Assert.False(holds.HasError);
            Assert.Equal("1003", holds.Data.Single().Record);
        }

        [Theory]
        [InlineData(HttpStatusCode.OK, "<html>down</html>")]
        [InlineData(HttpStatusCode.Unauthorized, "{\"error\":\"invalid_token\",\"error_description\":\"expired\"}")]
        public async Task ALibraryThatCannotBeRead_OrWhoseTokenCannotBeRefreshed_IsAnError(HttpStatusCode status, string body)
        {
            // Token requests are refused with a 400, so a 401 from the library call cannot be
            // cured by refreshing. The other case answers 200 with HTML, which cannot be read as a
            // library.
            var http = new FakeHttpClient(request => request.RequestUri.AbsolutePath.EndsWith("/token")
                ? (HttpStatusCode.BadRequest, "{\"error\":\"invalid_grant\",\"error_description\":\"expired\"}")
                : (status, body));
            var auth = new AuthService(_logger, new AuthHttpRepository(http, null), new AuthStorage(_logger), new FakeMessageRetriever(), new Online(), _mapper, _settings);
            var service = new LibraryService(_logger, new LibraryHttpRepository(http, null, _logger), new LibraryStorage(_logger),
                new FakeMessageRetriever(), new Online(), _mapper, auth);

            var result = await service.GetLibrary(4, false);

            Assert.True(result.HasError);
            // A failed read gives null Data, not an empty library.
            Assert.Null(result.Data);
        }

        [Fact]
        public async Task AFailedEbookReturn_IsAnErrorWithItsCode()
        {
            // Every request is answered with a 404 and an empty body.
            var http = new FakeHttpClient(request => (HttpStatusCode.NotFound, ""));
            var service = new BibliographicService(_logger, new BibliographicHttpRepository(http), new FakeMessageRetriever(), new Online(),
                new AccountStorage(_logger), _settings, _mapper, null);

            var result = await service.CancelCheckIn("OVERDRIVE", "x1");

            // The return sends one DELETE on the e-title checkout path, vendor then item id, and
            // is not retried after the 404.
            Assert.Equal(new[] { "DELETE /api/v1/etitles/checkouts/OVERDRIVE/x1" }, http.Requests);
            Assert.True(result.HasError);
            Assert.False(result.Data.IsSuccess);
            // The 404 becomes the checkin_notfound code with empty text, so the message fake shows
            // only the code, a colon and a space.
            Assert.Equal("checkin_notfound: ", result.ErrorList.Single().Message);
        }

        [Theory]
        [InlineData("{\"Errors\":[{\"Code\":\"library_client_error\",\"Message\":\"down\"},{\"Code\":\"0\",\"Message\":\"again\"}]}", "library_client_error: down|0: again")]
        [InlineData("{\"error\":\"server_error\",\"error_description\":\"down\"}", "server_error: down")]
        [InlineData("{\"Errors\":[]}", ": ")]
        [InlineData("<html>down</html>", ": LibraryHttpRepository: Unable to parse JSON from the server, the HTTP status code did not recognized.")]
        public async Task UnlistedStatuses_BecomeErrorsFromTheBodysShape(string body, string messages)
        {
            // The status is answered from the body's shape. An Errors list gives one error per
            // entry, an error and error_description pair gives one error, and an empty list gives
            // one blank error. Text that is not JSON gives the repository's fixed parse message
            // with an empty code.
            var http = new FakeHttpClient(request => (HttpStatusCode.InternalServerError, body));
            var service = new LibraryService(_logger, new LibraryHttpRepository(http, null, _logger), new LibraryStorage(_logger),
                new FakeMessageRetriever(), new Online(), _mapper, null);

            var result = await service.GetLibraries();

            Assert.True(result.HasError);
            Assert.Equal(messages, string.Join("|", result.ErrorList.Select(e => e.Message)));
            // Every exception reported along the way carries GetLibraries as its caller name, and
            // at least one exception is reported.
            Assert.All(_logger.Sent, sent => Assert.Equal("GetLibraries", sent.ExtraData["CallerMethodName"]));
            Assert.NotEmpty(_logger.Sent);
        }

        [Fact]
        public async Task ARenewalAnsweredWithNoContent_HasReachedItsLimitAndIsAnError()
        {
            // A 204 with an empty body answers both the renewal and the confirmed renewal.
            var http = new FakeHttpClient(request => (HttpStatusCode.NoContent, ""));
            var service = new TitleService(_logger, new TitleHttpRepository(http), new FakeMessageRetriever(), new Online(), null, new AccountStorage(_logger), _settings);

            // Both calls treat 204 No Content as a failed renewal, not as a success.
            Assert.True((await service.RenewCheckout(502)).HasError);
            Assert.True((await service.RenewConfirmCheckout(502, "52")).HasError);
        }

        [Fact]
        public async Task AServiceThatKeepsRefusingTheToken_IsAskedOnceMoreAndGivesAnError()
        {
            // With no refresh token, the settings read as signed out.
            _settings.RefreshToken = null;
            // Every request, including any token request, gets a 401.
            var http = new FakeHttpClient(request => (HttpStatusCode.Unauthorized, "{\"error\":\"invalid_token\",\"error_description\":\"refused\"}"));
            var service = new AuthService(_logger, new AuthHttpRepository(http, null), new AuthStorage(_logger), new FakeMessageRetriever(), new Online(), _mapper, _settings);

            var result = await service.GetActualVersion("1.0");

            Assert.True(result.HasError);
            // A refused call is repeated once, not looped, so the versions endpoint sees exactly
            // two requests before the error.
            Assert.Equal(2, http.Requests.Count(r => r.EndsWith("/versions")));

            var libraries = new LibraryService(_logger, new LibraryHttpRepository(http, null, _logger), new LibraryStorage(_logger),
                new FakeMessageRetriever(), new Online(), _mapper, service);
            // LibraryService, built on this AuthService, follows the same one-retry pattern for
            // library 4.
            Assert.True((await libraries.GetLibrary(4, false)).HasError);
            Assert.Equal(2, http.Requests.Count(r => r.EndsWith("/libraries/4")));
        }

        [Fact]
        public async Task PatronSignIn_KeepsTheTokensInSettingsAndPerLibrary()
        {
            string form = null;
            var http = new FakeHttpClient(request =>
            {
                // Captures the form body of the request; every call gets the same token response.
                form = request.Content.ReadAsStringAsync().Result;
                return (HttpStatusCode.OK, "{\"access_token\":\"a1\",\"token_type\":\"bearer\",\"expires_in\":600,\"refresh_token\":\"r1\"}");
            });
            var authStorage = new AuthStorage(_logger);
            var service = new AuthService(_logger, new AuthHttpRepository(http, null), authStorage, new FakeMessageRetriever(), new Online(), _mapper, _settings);

            var result = await service.GetAccessTokenForPatron("21234", "1234", 3, false);

            Assert.False(result.HasError);
            // The password grant goes out as a URL-encoded form with the patron scope and the
            // library id as site.
            Assert.Equal("grant_type=password&username=21234&password=1234&scope=patron&site=3", form);
            Assert.Equal(("a1", "r1", "21234"), (_settings.AccessToken, _settings.RefreshToken, _settings.Username));
            // The expiry is stored as a clock time, the sign-in time plus the 600 seconds of
            // expires_in; the range allows for the time the call took.
            Assert.InRange(_settings.TokenExpiresIn, DateTime.Now.AddSeconds(590), DateTime.Now.AddSeconds(600));
            // The tokens are also stored per library, here under library id 3, so each library
            // keeps its own sign-in.
            Assert.Equal("r1", (await authStorage.GetLibraryLogin(3)).Token.RefreshToken);
        }
    }
}
