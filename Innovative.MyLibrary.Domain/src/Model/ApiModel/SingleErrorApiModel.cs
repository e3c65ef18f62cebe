/*
 * Error payload whose JSON key Error_description fills ErrorDescription, plus a CallerMethodName
 * string.
 */
using Newtonsoft.Json;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class SingleErrorApiModel
    {
        public string Error { get; set; }

        [JsonProperty(PropertyName = "Error_description")]
        public string ErrorDescription { get; set; }

        public string CallerMethodName { get; set; }
    }
}
