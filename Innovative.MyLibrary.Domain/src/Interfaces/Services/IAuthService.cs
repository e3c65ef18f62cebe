/*
 * Service-level authentication: patron sign-in, auth methods, version check, logout, token update
 * and platform change, with most calls returning ServiceModel wrappers.
 */
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Services
{
    public interface IAuthService
    {
        bool FirstLaunchVersionChecked { get; set; }

        Task<ServiceModel<Token>> GetAccessTokenForPatron(string username, string password, int siteId, bool ldap);

        Task<ServiceModel<AuthMethodsApiModel>> GetAuthMethods();

        Task<ServiceModel<VersionsApiModel>> GetActualVersion(string version);

        Task Logout();

        /// <summary>
        /// By default, requireLoggedIn is false and forceUpdate is true.
        /// </summary>
        Task<ServiceModel<Token>> UpdateTokens(bool requireLoggedIn = false, bool forceUpdate = true);

        Task ChangePlatform(PlatformSettingsObject platform);

        Task<bool> CheckForLogin(int libraryId);
    }
}
