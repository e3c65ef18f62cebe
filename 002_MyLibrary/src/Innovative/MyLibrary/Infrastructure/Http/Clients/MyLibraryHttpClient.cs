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

        HttpClient _baseHttpClient;

        private HttpClient _authHttpClient;

        public MyLibraryHttpClient(ISettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Drops both cached clients so the next Get call builds new ones from the current base
        /// URIs in settings.
        /// </summary>
        public void ResetBaseAdress()
        {
            _baseHttpClient = null;
            _authHttpClient = null;
        }

        public HttpClient GetHttpClient()
        {
            if (_baseHttpClient == null)
            {
                var nativeHandler = new NativeMessageHandler();
                nativeHandler.Timeout = TimeSpan.FromSeconds(Timeout);
                _baseHttpClient = new HttpClient(nativeHandler)
                {
                    BaseAddress = new Uri(_settings.Platform.ApiBaseUri),
                    Timeout = TimeSpan.FromSeconds(Timeout)
                };
            }

            // Headers are rebuilt on every call, so a token or library change in settings reaches
            // the cached client without recreating it.
            _baseHttpClient.DefaultRequestHeaders.Clear();
            _baseHttpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {_settings.AccessToken}");
            _baseHttpClient.DefaultRequestHeaders.Add("Site-ID", $"{_settings.CurrentLibraryId}");

            _baseHttpClient.DefaultRequestHeaders.Accept.Clear();
            _baseHttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return _baseHttpClient;
        }

        public HttpClient GetAuthHttpClient()
        {
            if (_authHttpClient == null)
            {
                var nativeHandler = new NativeMessageHandler();
                nativeHandler.Timeout = TimeSpan.FromSeconds(Timeout);
                _authHttpClient = new HttpClient(nativeHandler)
                {
                    BaseAddress = new Uri(_settings.Platform.AuthBaseUri),
                    Timeout = TimeSpan.FromSeconds(Timeout)
                };
            }

            _authHttpClient.DefaultRequestHeaders.Clear();
            // The auth API takes the JWT under its own scheme name rather than Bearer.
            _authHttpClient.DefaultRequestHeaders.Add("Authorization", $"IIIJWT {_settings.JwtToken}");

            _authHttpClient.DefaultRequestHeaders.Accept.Clear();
            _authHttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return _authHttpClient;
        }
    }
}
