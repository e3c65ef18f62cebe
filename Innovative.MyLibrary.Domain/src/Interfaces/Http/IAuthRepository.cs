/*
 * Contract for getting guest or patron access tokens, refreshing them, and querying auth methods
 * and required versions.
 */
using Innovative.MyLibrary.Domain.Model.ApiModel;
using System.Threading.Tasks;

namespace Innovative.MyLibrary.Domain.Interfaces.Http
{
    public interface IAuthRepository
    {
        Task<AccessTokenApiModel> GetTokenForGuest();

        Task<AccessTokenApiModel> GetTokenForPatron(string username, string password, int siteId, bool ldap);

        Task<AccessTokenApiModel> GetAuthTokenFromRefreshToken(string refreshToken, int siteId);

        Task<AuthMethodsApiModel> GetAuthMethods();

        Task<VersionsApiModel> GetActualVersion(string currentVersion);

        /// <summary>
        /// Synchronous, unlike every other member.
        /// </summary>
        void ResetClient();
    }
}
