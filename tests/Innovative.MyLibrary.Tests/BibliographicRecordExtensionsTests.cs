/*
 * Checks the format, vendor and request rules of the BibliographicRecord extension methods. Each
 * test builds records that set only the material type code, sub-category and e-bib vendor it
 * needs. The asserts pin the edges: which comparisons ignore case, which need an exact match, and
 * how a missing e-bib, a blank link or a null record answers.
 */
using Innovative.MyLibrary.Domain.Extensions;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;
using Xunit;

namespace Innovative.MyLibrary.Tests
{
    public class BibliographicRecordExtensionsTests
    {
        /// <summary>
        /// A null vendor leaves EBib null, so the record has no e-bib at all, not one with an empty
        /// vendor id.
        /// </summary>
        static BibliographicRecord Record(string code, string subCategory = null, string vendor = null) => new BibliographicRecord
        {
            MaterialTypeCode = code,
            MaterialSubCategory = subCategory,
            EBib = vendor == null ? null : new EBibApiModel { VendorId = vendor }
        };

        [Fact]
        public void Formats_MatchByCodeOrElseBySubCategoryIgnoringCase()
        {
            Assert.True(Record("a").IsBook());
            Assert.True(Record("x", "BOOK").IsBook());
            // The sub-category must equal the format name as a whole, so a longer text fails even
            // though case is ignored.
            Assert.False(Record("x", "Books").IsBook());
            Assert.True(Record("lpt").IsLargePrint());
            Assert.True(Record("q").IsPhysicalBook());
            Assert.True(Record("x", "music cd").IsCDAudio());
            Assert.True(Record("stm").IsEAudio());
            Assert.True(Record("emg").IsEBook());
            // DVD codes are matched as written; the sub-category still ignores case.
            Assert.False(Record("Dvd").IsDVD());
            Assert.True(Record("Dvd", "dvd").IsDVD());
            // The extension is called on a null record and answers false instead of throwing.
            Assert.False(((BibliographicRecord)null).IsBook());
        }

        [Fact]
        public void PhysicalItems_AreBooksCdAudioAndDvdsNotFromAVendor()
        {
            Assert.True(Record("j").IsPhysicalItem());
            Assert.False(Record("u").IsPhysicalItem());
            Assert.True(Record("dvd").IsPhysicalItem());
            // The same DVD code stops counting as physical once the e-bib carries a vendor id.
            Assert.False(Record("dvd", vendor: "OVERDRIVE").IsPhysicalItem());
            Assert.True(Record("x", vendor: "_3M").IsElectronicItem());
            Assert.True(Record("x").IsNotElectronicItem());
        }

        [Fact]
        public void Vendors_MatchExactlyAndActNeedsALink()
        {
            Assert.True(Record("v", vendor: "_3M").IsOverDriveOr3M());
            Assert.False(Record("v", vendor: "_3m").IsOverDriveOr3M());
            Assert.False(Record("v", vendor: "3M").Is3MVendor());

            var record = Record("v", vendor: "OVERDRIVE");
            Assert.False(record.CanBeOnHoldOverDriveOr3M());
            // A hold link whose Href is only whitespace counts as no link, so the answer stays
            // false until a real path is set.
            record.EBib.HoldAction = new ActionLinkApiModel { Href = " " };
            Assert.False(record.CanBeOnHoldOverDriveOr3M());
            record.EBib.HoldAction.Href = "holds/1";
            record.EBib.CheckoutAction = new ActionLinkApiModel { Href = "checkouts/1" };
            Assert.True(record.CanBeOnHoldOverDriveOr3M());
            Assert.True(record.CanBeCheckedOut());

            var physical = Record("a");
            // A checkout link alone is not enough: with an unrecognised vendor id on a book code,
            // the record cannot be checked out.
            physical.EBib = new EBibApiModel { VendorId = "OTHER", CheckoutAction = new ActionLinkApiModel { Href = "checkouts/1" } };
            Assert.False(physical.CanBeCheckedOut());
        }

        [Fact]
        public void Requests_NeedAKnownRequestableFlagOrBothVendorIds()
        {
            Assert.False(Record("a").CanPlaceHoldOnPhysicalItem());
            // These records have no code or vendor, so only the Requestable flag decides; the
            // helper's record leaves the flag unset and cannot take a hold.
            Assert.True(new BibliographicRecord { Requestable = true }.CanPlaceHoldOnPhysicalItem());
            Assert.False(new BibliographicRecord { Requestable = false }.CanPlaceHoldOnPhysicalItem());

            var record = Record("v", vendor: "OVERDRIVE");
            // A vendor id without a vendor resource id is not supported; setting both makes it
            // supported.
            Assert.False(record.IsSupportedIntegratedEMaterial());
            record.EBib.VendorResourceId = "abc";
            Assert.True(record.IsSupportedIntegratedEMaterial());
            Assert.True(Record("u").CanHaveExternalLinks());
            Assert.False(Record("a").CanHaveExternalLinks());
        }
    }
}
