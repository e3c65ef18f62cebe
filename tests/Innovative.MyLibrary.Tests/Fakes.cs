/*
 * Lets the services run inside the test process with no device, network or crash reporter. The
 * settings, logger, message and connectivity fakes keep their state in plain members that the
 * tests read back after a call. The HTTP fake sends each request to a function the test passes in,
 * and that function chooses the status code and body. Because the message fake writes the error
 * code before the text, each asserted error message shows which code the service picked.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Logger;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Infrastructure.Http.Interfaces;

namespace Innovative.MyLibrary.Tests
{
    /// <summary>
    /// The host's parts the libraries call: settings kept in memory, a logger that remembers what it
    /// was sent, messages that show their code, and HTTP clients whose answers the test gives.
    /// </summary>
    class FakeSettings : ISettings
    {
        public string Username { get; set; }
        public string CurrentVersion { get; set; }
        public int CurrentLibraryId { get; set; }
        public string CurrentLibraryBookJacketUrl { get; set; }
        public string CurrentLibrarySiteUrl { get; set; }
        public string EventsLibraryUrl { get; set; }
        public string HoursAndLocationsLibraryUrl { get; set; }
        public string CurrentLibraryPatronSearchUrl { get; set; }
        public bool ShowScannableBarcode { get; set; }
        public string CurrentLibraryBannerUrl { get; set; }
        public List<SocialMediaLink> LibrarySocialLinks { get; set; }
        public SiteCategory SiteCategory { get; set; }
        public bool CanChangePasswordInCurrentLibrary { get; set; }
        public bool CanChangeEmailInCurrentLibrary { get; set; }
        /// <summary>
        /// The token is a fixed string, and IsAuthenticated depends only on RefreshToken, so a test
        /// signs the patron out by setting RefreshToken to null or empty.
        /// </summary>
        public string JwtToken => "test";
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public bool IsAuthenticated => !string.IsNullOrEmpty(RefreshToken);
        public string CurrentLibraryName { get; set; }
        public bool FirstLaunch { get; set; }
        public bool IsLicenseAccepted { get; set; }
        public DateTime TokenExpiresIn { get; set; }
        public AuthMethod CurrentMethod { get; set; }
        public PlatformSettingsObject Platform { get; set; }
    }

    class FakeLoggerDispatch : ILoggerDispatch
    {
        /// <summary>
        /// Every Send overload appends here together with its extra data, so a test can check both
        /// that something was reported and which caller name it carried; LogMessage calls are
        /// dropped.
        /// </summary>
        public List<(Exception Exception, Dictionary<string, string> ExtraData)> Sent { get; } = new List<(Exception, Dictionary<string, string>)>();

        public Dictionary<IDiagnosticSystem, bool> CrashDiagnosticSystems { get; set; }

        public void LogMessage(string message) { }

        public void LogMessage(LogLevels priority, LogMessageTags tag, string message) { }

        public void SendException(Exception ex, Dictionary<string, string> extraData = null) => Sent.Add((ex, extraData));

        public void SendExceptionAsMessage(Exception ex, Dictionary<string, string> extraData = null) => Sent.Add((ex, extraData));

        public void SendExceptionAsWarning(Exception ex, Dictionary<string, string> extraData = null) => Sent.Add((ex, extraData));

        public void SendExceptionAsError(Exception ex, Dictionary<string, string> extraData = null) => Sent.Add((ex, extraData));

        public void UpdateUserData() { }

        /// <summary>
        /// Reuses the dictionary it is given, or makes one when that is null, and writes the caller
        /// under the CallerMethodName key, overwriting any earlier value.
        /// </summary>
        public Dictionary<string, string> SetCallerMethodNameToExtraData(Dictionary<string, string> extraData, string callerMethodName)
        {
            var data = extraData ?? new Dictionary<string, string>();
            data["CallerMethodName"] = callerMethodName;
            return data;
        }
    }

    class FakeMessageRetriever : IMessageRetriever
    {
        /// <summary>
        /// The text is the code, a colon and a space, then the message, so an empty code and an
        /// empty message give just the colon and the space.
        /// </summary>
        public LocalizedErrorMessage GetMessage(string code, string message) =>
            new LocalizedErrorMessage { ErrorDescription = code + ": " + message };
    }

    class Online : IConnectivity
    {
        public bool IsConnected() => true;
    }

    /// <summary>
    /// Clients on the platform's two base addresses whose requests never leave the process: Answer
    /// gives the status and body for each request, and Requests keeps "VERB path".
    /// </summary>
    class FakeHttpClient : IHttpClient
    {
        /// <summary>
        /// Called once per request with the outgoing message; the status and body in the returned
        /// tuple become the response.
        /// </summary>
        private readonly Func<HttpRequestMessage, (HttpStatusCode, string)> _answer;

        public FakeHttpClient(Func<HttpRequestMessage, (HttpStatusCode, string)> answer)
        {
            _answer = answer;
        }

        public List<string> Requests { get; } = new List<string>();

        /// <summary>
        /// Each call makes a fresh HttpClient whose handler points back at this fake, so every
        /// client's requests land in the same Requests list; the two clients differ only in base
        /// path, one for the API and one for auth.
        /// </summary>
        public HttpClient GetHttpClient() => new HttpClient(new Handler(this)) { BaseAddress = new Uri("http://127.0.0.1:9/api/v1/") };

        public HttpClient GetAuthHttpClient() => new HttpClient(new Handler(this)) { BaseAddress = new Uri("http://127.0.0.1:9/auth/") };

        public void ResetBaseAdress() { }

        class Handler : HttpMessageHandler
        {
            private readonly FakeHttpClient _owner;

            public Handler(FakeHttpClient owner)
            {
                _owner = owner;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The request is logged before it is answered, as the method and the path with its
                // query, so a test can count calls to one endpoint even when the answer is a
                // failure.
                _owner.Requests.Add(request.Method + " " + request.RequestUri.PathAndQuery);
                var (status, body) = _owner._answer(request);
                // A null body becomes empty content, and every response is labelled as UTF-8 JSON
                // whatever it holds, so a test can send HTML to see how a non-JSON answer is
                // parsed.
                return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body ?? string.Empty, Encoding.UTF8, "application/json") });
            }
        }
    }
}
