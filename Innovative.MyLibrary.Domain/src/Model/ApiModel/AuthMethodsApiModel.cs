using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// The sign-in methods a library offers.
    /// </summary>
    public class AuthMethodsApiModel
    {
        public List<AuthMethodApiModel> AuthMethods { get; set; }
    }
}
