/*
 * Each test builds a storage object over the cache that CacheTest sets up, writes through one
 * method and reads back through another. Every test ends by asserting that nothing was logged. One
 * test crosses storages: a hold written through AccountStorage is expected to be gone after
 * AuthStorage.InvalidateAll. Timing matters only for the ephemeral holds, whose ages are set
 * relative to DateTime.Now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Infrastructure.LocalStorage;
using Xunit;

namespace Innovative.MyLibrary.Tests
{
    /// <summary>
    /// AccountStorage, AuthStorage and LibraryStorage over the BlobCache replacement. The storages
    /// log and swallow their errors, so each test also checks that none was logged.
    /// </summary>
    public class StorageTests : CacheTest
    {
        /// <summary>
        /// Collects whatever the storages log. Because the storages swallow their errors, asserting
        /// that Sent is empty is the only way a failed read or write fails the test.
        /// </summary>
        readonly FakeLoggerDispatch _logger = new FakeLoggerDispatch();

        /// <summary>
        /// The title is "T" plus the record number, so each hold is unique. The location is filled
        /// in so the read-back also checks that a nested object survives storage.
        /// </summary>
        static EphemeralHold Pending(string record, DateTime created) =>
            new EphemeralHold { RecordNumber = record, Title = "T" + record, CreatedDate = created, Location = new Location { Code = "m", Name = "Main" } };

        [Fact]
        public async Task EphemeralHolds_AreKeptFiveMinutes()
        {
            var storage = new AccountStorage(_logger);
            // Record 1 is six minutes old and record 2 four minutes old, so with the five-minute
            // window the read drops 1 and keeps only 2.
            await storage.SetEphemeralHolds(new List<EphemeralHold> { Pending("1", DateTime.Now.AddMinutes(-6)), Pending("2", DateTime.Now.AddMinutes(-4)) });
            Assert.Equal(new[] { "2" }, (await storage.GetEphemeralHolds()).Select(h => h.RecordNumber));

            // Adding appends after what was kept, so the expected order is 2, then 3.
            await storage.AddToEphemeralHolds(Pending("3", DateTime.Now));
            var kept = await storage.GetEphemeralHolds();
            Assert.Equal(new[] { "2", "3" }, kept.Select(h => h.RecordNumber));
            // kept[1] is hold 3; its nested Location must come back with its name.
            Assert.Equal("Main", kept[1].Location.Name);

            await storage.RemoveAllEphemeralHolds();
            Assert.Empty(await storage.GetEphemeralHolds());
            Assert.Empty(_logger.Sent);
        }

        [Fact]
        public async Task Logins_AreKeptPerLibrary_UntilInvalidateAll()
        {
            var storage = new AuthStorage(_logger);
            Assert.Empty(await storage.GetLibraryLogins());
            await storage.AddLogin(new LibraryLogin { LibraryId = 1, Token = new Token { AccessToken = "a1", RefreshToken = "r1" } });
            // This is a second login for library 1, yet GetLibraryLogin(1) below still returns
            // token a1. Adding a login for a library that is already stored therefore leaves the
            // first one in place.
            await storage.AddLogin(new LibraryLogin { LibraryId = 1, Token = new Token { AccessToken = "a1b" } });
            // ExpiresIn and TokenExpireDate are set only here, so the tuple assertion checks that
            // both fields round-trip.
            await storage.AddLogin(new LibraryLogin { LibraryId = 2, Token = new Token { AccessToken = "a2", ExpiresIn = 60 }, TokenExpireDate = new DateTime(2030, 1, 2) });

            Assert.Equal("a1", (await storage.GetLibraryLogin(1)).Token.AccessToken);
            var second = await storage.GetLibraryLogin(2);
            Assert.Equal(("a2", 60, new DateTime(2030, 1, 2)), (second.Token.AccessToken, second.Token.ExpiresIn, second.TokenExpireDate));
            // Library 3 was never added, so the lookup yields null instead of throwing.
            Assert.Null(await storage.GetLibraryLogin(3));

            await storage.RemoveLogin(1);
            Assert.Equal(new[] { 2 }, (await storage.GetLibraryLogins()).Select(l => l.LibraryId));

            // A hold for library 2 is written so the test can show that InvalidateAll clears
            // account data as well as logins.
            await new AccountStorage(_logger).AddToHolds("r9", 2);
            await storage.InvalidateAll();
            Assert.Empty(await storage.GetLibraryLogins());
            Assert.Empty(await new AccountStorage(_logger).GetHolds(2));
            Assert.Empty(_logger.Sent);
        }

        [Fact]
        public async Task Libraries_AreKeptById()
        {
            var storage = new LibraryStorage(_logger);
            await storage.SetLibrary(new Library
            {
                Id = 7, Name = "Oak Park", SiteCategory = SiteCategory.Polaris,
                Links = new List<Link> { new Link { LinkCategory = "Website", Url = "http://127.0.0.1/oak" } }
            });

            var library = await storage.GetLibrary(7);
            Assert.Equal(("Oak Park", SiteCategory.Polaris, "Website"), (library.Name, library.SiteCategory, library.Links.Single().LinkCategory));
            // An id that was never stored reads back as null.
            Assert.Null(await storage.GetLibrary(8));
            Assert.Empty(_logger.Sent);
        }

        [Fact]
        public async Task HeldAndBorrowedIds_AreKeptLowerCasePerLibrary()
        {
            var storage = new AccountStorage(_logger);
            // Ids come back lower-cased and in the order they were added. Library 2's holds and
            // library 1's checkouts stay out of library 1's hold list.
            await storage.AddToHolds("ABC-1", 1);
            await storage.AddToHolds("1001", 1);
            await storage.AddToHolds("2002", 2);
            await storage.AddToCheckouts("3003", 1);
            Assert.Equal(new[] { "abc-1", "1001" }, await storage.GetHolds(1));

            // Removal ignores case: Abc-1 removes the stored abc-1.
            await storage.RemoveFromHolds("Abc-1", 1);
            Assert.Equal(new[] { "1001" }, await storage.GetHolds(1));

            // RemoveAllHolds empties holds for every library but leaves checkouts as they were.
            await storage.RemoveAllHolds();
            Assert.Empty(await storage.GetHolds(1));
            Assert.Empty(await storage.GetHolds(2));
            Assert.Equal(new[] { "3003" }, await storage.GetCheckouts(1));
            Assert.Empty(_logger.Sent);
        }

        [Fact]
        public async Task AccountData_InMemory_IsPerLibraryOrReplacedWhole()
        {
            var storage = new AccountStorage(_logger);
            // Before anything is set, the in-memory holds read as null, not as an empty list.
            Assert.Null(await storage.GetAccountHoldsFromMemory());
            await storage.AddProfileToMemory(new Profile { Name = "Ann", ExpirationDate = new DateTime(2027, 1, 1) }, 1);
            await storage.SetHoldsToMemory(new List<Hold> { new Hold { Id = 1 } });
            // The second call replaces the whole list instead of appending, so only hold 2
            // remains.
            await storage.SetHoldsToMemory(new List<Hold> { new Hold { Id = 2 } });

            Assert.Equal(new DateTime(2027, 1, 1), (await storage.GetLibraryProfileFromMemory(1)).ExpirationDate);
            // Profiles are kept per library; library 2 has none.
            Assert.Null(await storage.GetLibraryProfileFromMemory(2));
            Assert.Equal(new[] { 2 }, (await storage.GetAccountHoldsFromMemory()).Select(h => h.Id));

            await storage.DeleteLibraryProfileFromMemory(1);
            Assert.Null(await storage.GetLibraryProfileFromMemory(1));
            Assert.Empty(_logger.Sent);
        }
    }
}
