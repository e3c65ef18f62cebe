/*
 * Drives the auth and account services through access without a patron, patron sign-in, a refused
 * PIN and token refresh, checking both the app's Settings and the server's token store after each
 * step. Two tests change the store under its lock to force expiry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Xunit;

namespace MyLibrary.Services.Tests
{
    /// <summary>Guest and patron sign-in, a wrong PIN and the refresh of an expired token.</summary>
    public class SignInTests : ServiceTest
    {
        [Fact]
        public async Task Guest_GetsATokenWithoutRefreshThatPatronCallsRefuse()
        {
            // No SignIn runs here, so the current library is set by hand.
            Settings.CurrentLibraryId = 1;

            var token = await Get<IAuthService>().UpdateTokens();
            var profile = await Get<IAccountService>().GetProfile(false);

            Assert.False(token.HasError);
            Assert.Null(token.Data.RefreshToken);
            Assert.Equal(token.Data.AccessToken, Settings.AccessToken);
            // The server records this token with no card, and the profile call is refused with the
            // not_authorized code.
            Assert.Null(Held(s => s.AccessTokens[token.Data.AccessToken].Card));
            Assert.True(profile.HasError);
            Assert.Equal("not_authorized", profile.ErrorList.Single().Code);
        }

        [Fact]
        public async Task Patron_SignsInAndReadsTheProfile()
        {
            await SignIn();

            var profile = await Get<IAccountService>().GetProfile(false);

            Assert.Equal(Card, Settings.Username);
            Assert.Equal(Card, Held(s => s.AccessTokens[Settings.AccessToken].Card));
            Assert.Equal(Card, Held(s => s.RefreshTokens[Settings.RefreshToken]));
            Assert.Equal(("Ada Reader", Card, 101), (profile.Data.Name, profile.Data.PatronId, profile.Data.Id));
        }

        [Fact]
        public async Task AWrongPin_IsRefusedAndKeepsNoToken()
        {
            Settings.CurrentLibraryId = 1;

            var token = await Get<IAuthService>().GetAccessTokenForPatron(Card, "9999", 1, false);

            Assert.True(token.HasError);
            // The message is the app's own localised string for an invalid grant, read from
            // Android resources.
            Assert.Equal(Android.App.Application.Context.GetString(Resource.String.message_retriever_invalid_grant), token.ErrorList.Single().Message);
            // RefreshToken may be null; coalescing to "" lets Assert.Empty accept null or empty.
            Assert.Empty(Settings.RefreshToken ?? "");
            Assert.Empty(Held(s => s.RefreshTokens));
        }

        [Fact]
        public async Task AnExpiredToken_IsRefreshedAndTheCallRepeated()
        {
            lock (Server.Store)
            {
                // The lifetime is shortened under the store's lock before SignIn, so the token it
                // issues lasts one second.
                Server.Store.TokenLifetimeSeconds = 1;
            }
            await SignIn();
            var (expired, refresh) = (Settings.AccessToken, Settings.RefreshToken);
            // Waiting 1100 ms, just past that second, makes the profile call meet an expired
            // token, which it refreshes: a new access token, the same refresh token.
            await Task.Delay(1100);

            var profile = await Get<IAccountService>().GetProfile(false);

            Assert.False(profile.HasError);
            Assert.Equal("Ada Reader", profile.Data.Name);
            Assert.NotEqual(expired, Settings.AccessToken);
            Assert.Equal(refresh, Settings.RefreshToken);
            Assert.Equal(Card, Held(s => s.AccessTokens[Settings.AccessToken].Card));
        }

        [Fact]
        public async Task ARefusedRefresh_SignsOutToAGuestAndAsksForASignIn()
        {
            await SignIn();
            lock (Server.Store)
            {
                // Expiring the access token and clearing every refresh token makes the refresh
                // fail, so the call throws RequiresLoginException.
                Server.Store.AccessTokens[Settings.AccessToken].Expires = DateTime.UtcNow.AddMinutes(-1);
                Server.Store.RefreshTokens.Clear();
            }

            await Assert.ThrowsAsync<RequiresLoginException>(() => Get<IAccountService>().GetProfile(false));

            Assert.Empty(Settings.RefreshToken ?? "");
            // The refresh token is gone and the stored access token again has no card.
            Assert.Null(Held(s => s.AccessTokens[Settings.AccessToken].Card));
        }
    }
}
