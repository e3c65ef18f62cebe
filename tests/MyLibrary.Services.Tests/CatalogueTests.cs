/*
 * Exercises the library, keyword-search and bibliographic services against the replacement server
 * each test starts, comparing their replies with the server's store read through Held. Some tests
 * run without a patron after UpdateTokens, others after SignIn as the seeded patron. The hold and
 * e-book tests also check that the store itself changed, not just the reply.
 */
using System.Linq;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model.Services;
using Xunit;

namespace MyLibrary.Services.Tests
{
    /// <summary>Libraries, the catalogue's searches and records, and placing holds and borrowing e-books.</summary>
    public class CatalogueTests : ServiceTest
    {
        /// <summary>
        /// Keyword term shared by the paging test; its assertions show it matches 32 seeded
        /// records.
        /// </summary>
        const string AllIsbns = "9781900100";

        [Fact]
        public async Task Libraries_AreListedAndOneIsReadWithItsLinksAndFormats()
        {
            var libraries = await Get<ILibraryService>().GetLibraries();
            var library = await Get<ILibraryService>().GetLibrary(2, false);

            // Assert.Equal compares element by element, so the service must keep the server's
            // order of library names.
            Assert.Equal(Held(s => s.Libraries.Select(l => l.Name).ToList()), libraries.Data.Select(l => l.Name));
            Assert.Equal((2, "Lakeview County Library", SiteCategory.Polaris), (library.Data.Id, library.Data.Name, library.Data.SiteCategory));
            // The Events link is expected as an absolute address on the running test server's base
            // URL; exactly one link of that category must exist or Single throws.
            Assert.Equal(Server.BaseUrl + "pages/lakeview-events", library.Data.Links.Single(l => l.LinkCategory == "Events").Url);
            Assert.Equal(new[] { "a", "q", "g", "v" }, library.Data.MaterialTypeMap.Select(m => m.Code));
        }

        [Fact]
        public async Task Libraries_ReadAtTheSameTimeAllArrive()
        {
            // Two hundred reads of the same library run on thread-pool threads at once; Assert.All
            // requires every one to finish with the right name.
            var reads = await Task.WhenAll(Enumerable.Range(0, 200).Select(_ => Task.Run(() => Get<ILibraryService>().GetLibrary(1, false))));

            Assert.All(reads, read => Assert.Equal("Riverside Public Library", read.Data.Name));
        }

        [Fact]
        public async Task KeywordSearch_PagesByTheListShownAndFiltersByFormat()
        {
            var search = Get<IKeywordSearchService>();

            var first = await search.GetFindResults(AllIsbns, 0, null, null);
            var second = await search.GetFindResults(AllIsbns, 1, null, null);
            var films = await search.GetFindResults(AllIsbns, 0, null, "g");

            // Worked numbers: the first page shows 26 of 32 results, and the second page starts by
            // repeating the last record shown, so it holds 32 − 26 + 1 = 7 records.
            Assert.Equal((26, 32), (first.Data.Results.Count, first.Data.TotalCount));
            Assert.Equal(first.Data.Results[25].RecordNumber, second.Data.Results[0].RecordNumber);
            Assert.Equal(7, second.Data.Results.Count);
            // Material-type code "g" in the last argument narrows the same search to two records.
            Assert.Equal(new[] { 1024, 1025 }, films.Data.Results.Select(r => r.RecordNumber));
        }

        [Fact]
        public async Task KeywordSearch_MarksWhatThePatronHasOutOrOnHold()
        {
            // Results are marked for the signed-in patron, so the sign-in comes before the
            // searches.
            await SignIn();

            var found = await Get<IKeywordSearchService>().GetFindResults("Bronte", 0, null, null);

            Assert.Equal(new[] { (1006, false, true), (1007, false, true) }, found.Data.Results.Select(r => (r.RecordNumber, r.IsCheckedOut, r.IsOnHold)));
            found = await Get<IKeywordSearchService>().GetFindResults("Call Wild", 0, null, null);
            Assert.True(found.Data.Results.Single().IsCheckedOut);
        }

        [Fact]
        public async Task IsbnSearch_FindsEveryEditionAndKeepsTheChosenFormat()
        {
            // Only UpdateTokens runs here, not SignIn, so the record calls are made without a
            // patron.
            await Get<IAuthService>().UpdateTokens();

            var all = await Get<IBibliographicService>().GetRecordsByIsbn("978-1-900100-01-4", "all");
            // The format is padded and capitalised, yet must still select only the single e-book
            // edition, whose EBib carries a vendor id.
            var ebooks = await Get<IBibliographicService>().GetRecordsByIsbn("978-1-900100-01-4", " eBooks ");

            Assert.Equal("Pride and Prejudice", all.Data.Title);
            Assert.Equal(new[] { 1001, 1026, 1027 }, all.Data.BibiliographicRecords.Select(r => r.RecordNumber));
            Assert.Equal("OVERDRIVE", ebooks.Data.BibiliographicRecords.Single().EBib.VendorId);
        }

        [Fact]
        public async Task Record_IsReadWithItsCopiesPageByPage()
        {
            await Get<IAuthService>().UpdateTokens();
            var service = Get<IBibliographicService>();

            var record = await service.GetRecord(1003);
            // GetItemCopies takes a page index and a page size: (0, 10) returns both copies, (1,
            // 1) the second copy alone, and (2, 1) lies past the end, which is no error and gives
            // an empty list.
            var copies = await service.GetItemCopies(1003, 0, 10);
            var second = await service.GetItemCopies(1003, 1, 1);
            var beyond = await service.GetItemCopies(1003, 2, 1);

            Assert.Equal(("Moby-Dick", 2, true), (record.Data.Title, record.Data.ItemCount, record.Data.Available));
            Assert.Equal(new[] { "c", "-" }, copies.Data.Select(c => c.Status.Code));
            Assert.Equal(Held(s => s.Checkouts.Single(l => l.Id == 501).DueDate), copies.Data[0].Status.DueDate);
            Assert.Equal("Riverside North Branch", second.Data.Single().LocationDesc);
            Assert.False(beyond.HasError);
            Assert.Empty(beyond.Data);
        }

        [Fact]
        public async Task AHoldWithAFee_IsPlacedOnceTheFeeIsConfirmed()
        {
            await SignIn();
            var service = Get<IBibliographicService>();
            var locations = await service.GetHoldLocations();
            var pickup = locations.Data.Single(l => l.Code == "reast");
            var record = new BibliographicRecord { RecordNumber = 1018, Title = "Middlemarch" };

            // Without an override token the hold is not placed: the reply is an error reporting
            // the fee and one prompt, and the store gains no hold for record 1018.
            var asked = await service.PlacePhysicalBookOnHold(record, pickup);
            Assert.True(asked.HasError);
            Assert.True(asked.Data.FeeCharged);
            Assert.Equal("A hold on this title costs $1.00.", asked.Data.Prompts.Single().Message);
            Assert.DoesNotContain(Held(s => s.Holds), h => h.Record == 1018);

            // Passing back the OverrideToken from the first reply confirms the fee, so the same
            // request now places the hold and leaves a 1.00 fine for this record.
            var placed = await service.PlacePhysicalBookOnHold(record, pickup, asked.Data.OverrideToken);
            var holds = await Get<IAccountService>().GetHolds(false);

            Assert.Equal(new[] { "rmain", "reast", "rnort" }, locations.Data.Select(l => l.Code));
            Assert.True(placed.Data.IsSuccess);
            Assert.Equal("reast", Held(s => s.Holds.Single(h => h.Card == Card && h.Record == 1018).PickupLocation));
            Assert.Equal(1.00m, Held(s => s.Fines.Single(f => f.Card == Card && f.Record == 1018).TotalAmount));
            // The account service reports the hold with its record number as text, and it must not
            // be ephemeral.
            Assert.Single(holds.Data, h => h.Record == "1018" && !h.IsEphemeral);
        }

        [Fact]
        public async Task Ebooks_AreBorrowedWhileFreeAndHeldWhileOut_ThenReturnedAndTheHoldCancelled()
        {
            await SignIn();
            var service = Get<IBibliographicService>();
            // Both e-books are looked up by ISBN, so the vendor and resource ids and each action's
            // method and link passed below come from the server's own records.
            var free = (await service.GetRecordsByIsbn("9781900100298", "all")).Data.BibiliographicRecords.Single().EBib;
            var lent = (await service.GetRecordsByIsbn("9781900100281", "all")).Data.BibiliographicRecords.Single().EBib;

            // The free title is borrowed through its CheckoutAction and the lent one held through
            // its HoldAction; the store must then hold records 1029 and 1028 for the card.
            var borrowed = await service.CheckouteBook(free.VendorId, free.VendorResourceId, free.CheckoutAction.Method, free.CheckoutAction.Href, null);
            var held = await service.PlaceeBookOnHold(lent.VendorId, lent.VendorResourceId, lent.HoldAction.Method, lent.HoldAction.Href, null);
            Assert.True(borrowed.Data.IsSuccess && held.Data.IsSuccess);
            Assert.Contains(Held(s => s.ETitleCheckouts), l => l.Card == Card && l.Record == 1029);
            Assert.Contains(Held(s => s.ETitleHolds), h => h.Card == Card && h.Record == 1028);

            // Returning and cancelling need only vendor and resource ids; afterwards neither entry
            // remains in the store.
            var returned = await service.CancelCheckIn(free.VendorId, free.VendorResourceId);
            var cancelled = await service.CanceleBookHold(lent.VendorId, lent.VendorResourceId);

            Assert.True(returned.Data.IsSuccess && cancelled.Data.IsSuccess);
            Assert.DoesNotContain(Held(s => s.ETitleCheckouts), l => l.Card == Card && l.Record == 1029);
            Assert.DoesNotContain(Held(s => s.ETitleHolds), h => h.Card == Card && h.Record == 1028);
        }
    }
}
