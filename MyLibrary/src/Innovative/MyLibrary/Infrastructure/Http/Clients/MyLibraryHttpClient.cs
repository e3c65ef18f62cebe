using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Infrastructure.Http.Interfaces;
using ModernHttpClient;

namespace Innovative.MyLibrary.Infrastructure.Http.Clients
{
	public class MyLibraryHttpClient : IHttpClient
    {
        readonly ISettings _settings;

        /// <summary>
        /// Seconds. Both the native handler and the HttpClient get this value, so both limits agree
        /// at 80 s.
        /// </summary>
        const int Timeout = 80;

        HttpMessageHandler _baseHandler;

        private HttpMessageHandler _authHandler;

        public MyLibraryHttpClient(ISettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Drops both cached handlers so the next Get call builds new ones; every client takes the
        /// current base URIs in settings.
        /// </summary>
        public void ResetBaseAdress()
        {
            _baseHandler = null;
            _authHandler = null;
        }

        public HttpClient GetHttpClient()
        {
            if (_baseHandler == null)
            {
                var nativeHandler = new NativeMessageHandler();
                nativeHandler.Timeout = TimeSpan.FromSeconds(Timeout);
                _baseHandler = nativeHandler;
            }

            // Each call gets its own client over the cached handler, with headers from the current
            // settings, so requests running at the same time don't share one header collection.
            var httpClient = new HttpClient(_baseHandler, false)
            {
                BaseAddress = new Uri(_settings.Platform.ApiBaseUri),
                Timeout = TimeSpan.FromSeconds(Timeout)
            };
            httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {_settings.AccessToken}");
            httpClient.DefaultRequestHeaders.Add("Site-ID", $"{_settings.CurrentLibraryId}");

            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }

        public HttpClient GetAuthHttpClient()
        {
            if (_authHandler == null)
            {
                var nativeHandler = new NativeMessageHandler();
                nativeHandler.Timeout = TimeSpan.FromSeconds(Timeout);
                _authHandler = nativeHandler;
            }

            var authHttpClient = new HttpClient(_authHandler, false)
            {
                BaseAddress = new Uri(_settings.Platform.AuthBaseUri),
                Timeout = TimeSpan.FromSeconds(Timeout)
            };
            // The auth API takes the JWT under its own scheme name rather than Bearer.
            authHttpClient.DefaultRequestHeaders.Add("Authorization", $"IIIJWT {_settings.JwtToken}");

            authHttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return authHttpClient;
        }
    }
}
