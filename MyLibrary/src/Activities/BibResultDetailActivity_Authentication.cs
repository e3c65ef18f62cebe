/*
 * Starts checkout and hold requests through the view model and handles the result each one reports
 * back. On success the availability text, the matching button and the type icon are updated, and
 * _actionPerformed is set so that leaving the screen reports the action to the results screen. On
 * failure only analytics are sent. When the user is not signed in, the sign-in screen is started
 * for a result, carrying the selected record as JSON. Checkout and hold follow the same path but
 * use separate request codes, header messages and analytics categories.
 */
using Android.App;
using Android.Content;
using MyLibrary.ViewModels;
using Newtonsoft.Json;
using System.Threading.Tasks;
using MyLibrary.Enums;

namespace MyLibrary.Activities
{
    public partial class BibResultDetailActivity
    {
        /// <summary>
        /// Called from the checkout button and again from OnResume after sign-in returns with
        /// the SignInForCheckout request code; the outcome arrives through CheckoutActionHandler, not the awaited task.
        /// </summary>
        private async Task CheckoutItem()
        {
            // Passes the selected record and CheckoutActionHandler to the view model, so every
            // outcome is handled by that callback.
            await _viewModel.CheckoutBook(_viewModel.SelectedBib, CheckoutActionHandler);
        }

        /// <summary>
        /// The SignInForCheckout request code is what OnActivityResult matches to set
        /// _shouldCheckoutOnResume, so it must stay distinct from the hold code.
        /// </summary>
        private void OnUserNotAuthenticatedForCheckout()
        {
            // Starts the sign-in activity on the UI thread, whichever thread the view model's
            // callback runs on.
            RunOnUiThread(() =>
            {
                var intent = new Intent(this, typeof(LibrarySignInActivity));
                GoToSignInActivity(intent, Resource.String.checkout_authentication_header_message, (int)RequestedCodes.SignInForCheckout);
            });
        }

        /// <summary>
        /// A missing sign-in is logged as checkout_failed as well as opening sign-in. Result values
        /// with no case here are ignored.
        /// </summary>
        private void CheckoutActionHandler(ActionResult result)
        {
            switch (result)
            {
                case ActionResult.Success:
                    OnCheckoutSuccess();
                    SendAnalytics("ML_CHECKOUTS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "checked_out"), "action");
                    break;
                case ActionResult.Faild:
                    SendAnalytics("ML_CHECKOUTS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "checkout_failed"), "action");
                    break;
                case ActionResult.UserNotAuthenticated:
                    OnUserNotAuthenticatedForCheckout();
                    SendAnalytics("ML_CHECKOUTS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "checkout_failed"), "action");
                    break;
            }
        }

        /// <summary>
        /// Greys out the checkout button and shows the on-loan text and colour. This changes only
        /// this screen's views; it does not refresh the record in the view model.
        /// </summary>
        private void OnCheckoutSuccess()
        {
            _availabilityTextView.Text = GetString(Resource.String.on_loan_message);
            _availabilityTextView.SetTextColor(Helpers.ColorHelper.GetColor(this, Resource.Color.red_color_formly));
            _checkoutButton.Enabled = false;
            _checkoutButton.SetTextColor(Helpers.ColorHelper.GetColor(this, Resource.Color.black_alpha_27));
            // ReturnToBibResultsActivity reads this value to decide whether to return a result.
            _actionPerformed = "check_out";
            // Passing true selects the loaned or held variant of the type icon.
            SetBibTypeImage(true);
        }

        private async Task PlaceHoldItem()
        {
            // Gives the view model the current screen name before the hold request is made.
            _viewModel.AnalyticsScreenName = GetAnalyticsScreenName();
            await _viewModel.PlaceHold(_viewModel.SelectedBib, PlaceHoldActionHandler, false, false, null);
        }

        /// <summary>
        /// Mirrors CheckoutActionHandler, using the ML_HOLDS category and a hold-specific sign-in
        /// path.
        /// </summary>
        private void PlaceHoldActionHandler(ActionResult result)
        {
            switch (result)
            {
                case ActionResult.Success:
                    OnPlaceOnHoldSuccess();
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "hold_placed"), "action");
                    break;
                case ActionResult.Faild:
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "place_hold_failed"), "action");
                    break;
                case ActionResult.UserNotAuthenticated:
                    OnUserNotAuthenticatedForHold();
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "place_hold_failed"), "action");
                    break;
            }
        }

        /// <summary>
        /// Does the same as OnCheckoutSuccess but for the hold button, and runs its view changes
        /// through RunOnUiThread.
        /// </summary>
        private void OnPlaceOnHoldSuccess()
        {
            RunOnUiThread(() =>
            {
                _availabilityTextView.Text = GetString(Resource.String.on_hold_message);
                _availabilityTextView.SetTextColor(Helpers.ColorHelper.GetColor(this, Resource.Color.red_color_formly));
                _placeHoldButton.Enabled = false;
                _placeHoldButton.SetTextColor(Helpers.ColorHelper.GetColor(this, Resource.Color.black_alpha_27));
                _actionPerformed = "place_hold";
                SetBibTypeImage(true);
            });
        }

        /// <summary>
        /// The SignInForPlaceOnHold request code pairs with _shouldPlaceHoldOnResume in OnActivityResult.
        /// </summary>
        private void OnUserNotAuthenticatedForHold()
        {
            RunOnUiThread(() =>
            {
                var intent = new Intent(this, typeof(LibrarySignInActivity));
                GoToSignInActivity(intent, Resource.String.holds_authentication_header_message, (int)RequestedCodes.SignInForPlaceOnHold);
            });
        }

        /// <summary>
        /// Puts the selected record into the intent as JSON under ReturnValue, along with the
        /// screen name, so sign-in can return to this screen with the same record. It also hides
        /// the skip option and shows the given header message.
        /// </summary>
        private void GoToSignInActivity(Intent intent, int warningMessageResourceId, int requestedCode)
        {
            var bibJson = JsonConvert.SerializeObject(_viewModel.SelectedBib);

            intent.PutExtra("ShowSkipButton", false);
            intent.PutExtra("WarningMessage", GetString(warningMessageResourceId));
            intent.PutExtra("ReturnToSomeScreen", true);
            intent.PutExtra("ReturnToScreen", "BibResultDetailActivity");
            intent.PutExtra("ReturnValue", bibJson);

            // The request code comes back with the sign-in result, so it tells the checkout retry
            // apart from the hold retry.
            StartActivityForResult(intent, requestedCode);
        }
    }
}
