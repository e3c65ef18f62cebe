/*
 * Resolves the parsers and helpers from the container the App fixture built and feeds them
 * hand-made records. Each test therefore checks the implementation the screens receive. The
 * renew-message and fee helpers are static and called directly. A nested subclass of
 * BaseDrawerActivity lets a test call the barcode rule on an activity constructed without being
 * started.
 */
using System;
using Autofac;
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces.Utilities;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using MyLibrary.Helpers;
using Xunit;

namespace MyLibrary.App.Tests
{
    /// <summary>
    /// The rules the catalogue and account screens rest on, through the classes the container hands the screens.
    /// </summary>
    [Collection("App")]
    public class RulesTests
    {
        /// <summary>
        /// Every call goes to the container that the App collection fixture built.
        /// </summary>
        static T Resolve<T>() => DependencyContainer.Container.Resolve<T>();

        /// <summary>
        /// When Available is true the result is Available. When it is false, Requestable separates
        /// NotAvailable from SeeStaff. A null Available gives None even though the record is
        /// requestable.
        /// </summary>
        [Theory]
        [InlineData(true, true, BibAvailability.Available)]
        [InlineData(false, true, BibAvailability.NotAvailable)]
        [InlineData(false, false, BibAvailability.SeeStaff)]
        [InlineData(null, true, BibAvailability.None)]
        public void AvailabilityParser_ReadsAvailableAndRequestable(bool? available, bool requestable, BibAvailability expected)
        {
            var record = new BibliographicRecord { Available = available, Requestable = requestable };

            Assert.Equal(expected, Resolve<IBibAvailabilityParser>().GetStatus(record));
        }

        [Fact]
        public void CopyStatusParser_ShowsTextOrCodeAndDueDate()
        {
            var parser = Resolve<ICopyStatusParser>();
            var due = new DateTime(2030, 5, 17);

            // When a Display text is present it is shown; otherwise the bare code is shown.
            Assert.Equal("Available", parser.GetStatus(new ItemCopyStatus { Code = "-", Display = "Available" }));
            Assert.Equal("m", parser.GetStatus(new ItemCopyStatus { Code = "m" }));
            // The due date follows a comma in the device's short date format. The expectation is
            // built with the same helper, so it holds on any locale.
            Assert.Equal("Checked out, Due " + DateTimeHelper.ConvertToDeviceShortDateFormat(due),
                parser.GetStatus(new ItemCopyStatus { Code = "c", Display = "Checked out", DueDate = due }));
            // Null gives an empty string.
            Assert.Equal(string.Empty, parser.GetStatus(null));
        }

        [Fact]
        public void BibActions_FollowRequestabilityVendorLinksAndPatronState()
        {
            var helper = Resolve<IBibActionsHelper>();
            // A requestable print record can be held but cannot be checked out or sampled. The
            // e-book with a checkout action and a sample link can be checked out and sampled but
            // not held. The e-book with only a hold action can be held and shows no sample link.
            var book = new BibliographicRecord { MaterialTypeCode = "a", Requestable = true };
            var link = new ActionLinkApiModel { Href = "etitles/holds" };
            var eBook = new BibliographicRecord { MaterialTypeCode = "v", EBib = new EBibApiModel { VendorId = "OVERDRIVE", CheckoutAction = link, SampleLink = "http://sample" } };
            var heldEBook = new BibliographicRecord { MaterialTypeCode = "v", EBib = new EBibApiModel { VendorId = "_3M", HoldAction = link } };

            Assert.True(helper.CanPlaceHoldOnThisItem(book));
            Assert.False(helper.CanCheckoutThisItem(book));
            Assert.False(helper.ShowSampleLink(book));
            Assert.False(helper.CanPlaceHoldOnThisItem(new BibliographicRecord { MaterialTypeCode = "a", Requestable = false }));
            // A record already on hold cannot be held again, even when it is requestable.
            Assert.False(helper.CanPlaceHoldOnThisItem(new BibliographicRecord { MaterialTypeCode = "a", Requestable = true, IsOnHold = true }));

            Assert.True(helper.CanCheckoutThisItem(eBook));
            Assert.False(helper.CanPlaceHoldOnThisItem(eBook));
            Assert.True(helper.ShowSampleLink(eBook));
            // A checkout action does not help a record that is already checked out.
            Assert.False(helper.CanCheckoutThisItem(new BibliographicRecord { EBib = eBook.EBib, IsCheckedOut = true }));
            Assert.True(helper.CanPlaceHoldOnThisItem(heldEBook));
            Assert.False(helper.ShowSampleLink(heldEBook));
        }

        /// <summary>
        /// Override tokens 50, 51 and 52 each map to their own question; any other token gives an
        /// empty string.
        /// </summary>
        [Theory]
        [InlineData("50", "Another patron is waiting for this item. Do you want to renew it anyway?")]
        [InlineData("51", "You have reached your loan limit. Do you want to renew this item anyway?")]
        [InlineData("52", "Your account has a block on it, so renewing this item adds a charge to your account. Do you want to renew it?")]
        [InlineData("53", "")]
        public void RenewMessage_FollowsTheOverrideToken(string token, string message)
        {
            Assert.Equal(message, RenewCheckoutMessageRecognizer.GetMessage(token));
        }

        /// <summary>
        /// Only a sentence saying the library charges an amount for hold requests yields that
        /// amount, and text before that sentence is ignored. The same wording about renewals yields
        /// an empty string.
        /// </summary>
        [Theory]
        [InlineData("The library charges $1.50 for hold requests on this title.", "$1.50")]
        [InlineData("Hold fee. The library charges €2 for hold requests.", "€2")]
        [InlineData("The library charges $1.50 for renewals", "")]
        public void FeeAmount_IsReadFromTheHoldFeeSentence(string cause, string amount)
        {
            Assert.Equal(amount, TextHelper.ParseFeeAmount(cause));
        }
            /// <summary>
            /// A 14-digit card and a 12-character mix of lower-case letters, digits, spaces and - .
            /// $ / + % pass. Seventeen digits fail, and so does any string containing #.
            /// </summary>
            [Theory]
        [InlineData("21234000000001", true)]
        [InlineData("ab-12.$/+% 9", true)]
        [InlineData("12345678901234567", false)]
        [InlineData("2123#4", false)]
        public void CardNumber_IsShownAsBarcodeOnlyInTheCode128SetUpTo16Characters(string cardNumber, bool shown)
        {
            Assert.Equal(shown, new CardScreen().Matches(cardNumber));
        }

        /// <summary>
        /// Subclasses the activity only so the test can reach IsBarcodeMatchToRules; the activity
        /// is never started.
        /// </summary>
        private class CardScreen : Activities.BaseDrawerActivity
        {
            public bool Matches(string barcode) => IsBarcodeMatchToRules(barcode);
        }
    }
}
