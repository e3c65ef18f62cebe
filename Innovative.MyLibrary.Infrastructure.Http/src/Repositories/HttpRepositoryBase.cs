using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Infrastructure.Http.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace Innovative.MyLibrary.Infrastructure.Http.Repositories
{
    /// <summary>
    ///     Abstract class for all repository classes using HttpClient.
    /// </summary>
    public abstract class HttpRepositoryBase
    {
        /// <summary>
        /// May be null; the client properties below throw on access rather than at construction.
        /// </summary>
        private readonly IHttpClient _httpClient;

        internal abstract string RepositoryExceptionMessage { get; }

        /// <summary>
        /// Each access asks the wrapper again, so callers should not assume two reads return the
        /// same instance.
        /// </summary>
        internal HttpClient HttpClient
        {
            get
            {
                if (_httpClient != null)
                {
                    return _httpClient.GetHttpClient();
                }

                // Thrown at first use when the repository was built without an IHttpClient.
                throw new ArgumentException("Could not instantiate http client");
            }
        }

        internal HttpClient AuthHttpClient
        {
            get
            {
                if (_httpClient != null)
                {
                    return _httpClient.GetAuthHttpClient();
                }

                throw new ArgumentException("Could not instantiate http client");
            }
        }

        internal void ResetClient()
        {
            // Does nothing when no IHttpClient was injected.
            _httpClient?.ResetBaseAdress();
        }

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="httpClient">HttpClient instance injection</param>
        protected HttpRepositoryBase(IHttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Virtual so a subclass can swap in other deserialization settings; every typed response
        /// in these repositories goes through here.
        /// </summary>
        protected virtual T DeserializeWebResponse<T>(string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }

        /// <summary>
        ///     Returns a single error from JSON API error response.
        /// </summary>
        /// <param name="jsonString">Unparsed, string JSON response object</param>
        /// <param name="typeOfException"></param>
        /// <param name="throwException"></param>
        /// <param name="callerMethod">Calling method name (added by the language)</param>
        /// <returns>Instance of class SingleErrorApiModel</returns>
        protected SingleErrorApiModel ParseSingleApiException(string jsonString, string typeOfException = "single",
            bool throwException = true, [CallerMemberName] string callerMethod = "")
        {
            SingleErrorApiModel deserializedException;

            try
            {
                // A literal "null" body deserializes to null, and the next line then throws a
                // NullReferenceException, which the catch handles like any parse failure.
                deserializedException = JsonConvert.DeserializeObject<SingleErrorApiModel>(jsonString);
                deserializedException.CallerMethodName = callerMethod;
            }
            catch (Exception ex)
            {
                if (throwException)
                {
                    // The raw body is included in the message, so whatever the server sent ends up
                    // in the exception text.
                    throw new JsonSerializationException("Cannot deserialize " + typeOfException + " API error json: " + jsonString, ex);
                }

                return null;
            }

            return deserializedException;
        }

        /// <summary>
        ///     Returns possible multiple error information in Array from JSON API error response
        /// </summary>
        /// <param name="jsonString">Unparsed, string JSON response object</param>
        /// <param name="throwException"></param>
        /// <param name="callerMethod">Calling method name (added by the language)</param>
        /// <returns>
        ///     List of ApiExceptionModel consisted of (possible multiple) error code and message pairs
        /// </returns>
        protected virtual List<ApiExceptionModel> ParseErrorArray(string jsonString, bool throwException = true,
            [CallerMemberName] string callerMethod = "")
        {
            ArrayErrorApiModel myErrors = new ArrayErrorApiModel();

            try
            {
                myErrors = JsonConvert.DeserializeObject<ArrayErrorApiModel>(jsonString);
                // Same null handling as the single-error parser: a "null" body is caught and
                // treated as unparseable.
                myErrors.CallerMethodName = callerMethod;            }
            catch (Exception ex)
            {
                if (throwException)
                {
                    throw new JsonSerializationException("Cannot deserialize array of errors from API json: " + jsonString, ex);
                }

                return null;
            }

            var parsedErrors = new List<ApiExceptionModel>();
            // A body that parses with a null errors field leaves Errors null, and this loop then
            // throws outside the try block.
            foreach (var myError in myErrors.Errors)
            {
                parsedErrors.Add(new ApiExceptionModel()
                {
                    Code = myError.Code,
                    Message = myError.Message
                });
            }

            return parsedErrors;
        }

        /// <summary>
        /// Never returns normally when the body matches a known error shape; it returns only when
        /// neither parse succeeds, so callers must throw after it.
        /// </summary>
        protected void ParseBothErrorTypes(string json, [CallerMemberName] string callerMethod = "")
        {
            // The array shape is tried first; a body parsing as an array with zero errors falls
            // through to the single-error attempt.
            var errors = ParseErrorArray(json, false, callerMethod);
            if (errors != null && errors.Count > 0)
            {
                throw new ApiArrayException(errors);
            }

            var error = ParseSingleApiException(json, throwException: false, callerMethod: callerMethod);
            // Any JSON object parses as a single error, even with unrelated fields, so this may
            // throw ApiSingleException with null Error and ErrorDescription.
            if (error != null)
            {
                throw new ApiSingleException(error.Error, error.ErrorDescription);
            }
        }
    }
}
