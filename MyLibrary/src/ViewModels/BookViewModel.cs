/*
 * Places holds and checkouts on library records and reports each outcome to the user and to a
 * caller-supplied callback. PlaceHold is the entry point. Items the helper allows to be held,
 * whose e-book vendor is neither OVERDRIVE nor _3M, take the physical path: the saved default
 * pickup location is checked against the server's hold locations before a confirmation dialog. All
 * other items take the e-book path, where OverDrive first asks for an email in a dialog whose text
 * field is kept in _alertEditText for the handler to read. A physical hold that the server reports
 * as fee-charged re-enters PlaceHold with an override token once the user accepts. Each service
 * call maps network and login exceptions to shared base-class handlers, and the hold and checkout
 * calls wrap the request in a loading indicator.
 */
namespace MyLibrary.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Acr.UserDialogs;

    using Android.App;
    using Android.Content;
    using Android.Views;
    using Android.Widget;

    using Autofac;

    using Innovative.MyLibrary.Domain.Extensions;
    using Innovative.MyLibrary.Domain.Interfaces;
    using Innovative.MyLibrary.Domain.Model.ApiModel;
    using Innovative.MyLibrary.Domain.Model.Exceptions;
    using Innovative.MyLibrary.Domain.Model.Services;
    using Innovative.MyLibrary.Services;
    using Innovative.MyLibrary.Validators;

    using MyLibrary.Activities;
    using MyLibrary.Helpers;

    using Plugin.CurrentActivity;

    using ConfirmConfig = Acr.UserDialogs.ConfirmConfig;
    using TimeSpan = System.TimeSpan;
    using LinearLayout = Android.Widget.LinearLayout;

    public class BookViewModel : MobileServicesBaseViewModel, ISendAnalytics, IAnalyticsScreen
    {
        /// <summary>
        /// Resolved from the container once, when the view model is constructed; PlaceHold uses it
        /// to decide whether an item goes down the physical-hold path.
        /// </summary>
        private readonly IBibActionsHelper _bibActionsHelper = DependencyContainer.Container.Resolve<IBibActionsHelper>();

        /// <summary>
        /// Email field of the most recently built OverDrive dialog. PlaceHoldOnEBib sets it and
        /// PlaceHoldElectronicBookHandler reads it, and it stays set after the dialog closes, so
        /// its text is also sent as the email for later holds from other vendors.
        /// </summary>
        private EditText _alertEditText;

        private Profile _profile;
        /// <summary>
        /// Filled by FetchAccountProfile and read for the email that OverDrive holds and checkouts
        /// start from; it keeps its previous value when a fetch fails.
        /// </summary>
        public Profile Profile
        {
            get { return _profile; }
            set
            {
                _profile = value;
                OnPropertyChanged("Profile");
            }
        }

        public string AnalyticsScreenName { get; set; }

        /// <summary>
        /// Virtual so a subclass can supply its own screen name; the dialog button handlers embed
        /// it in analytics event values.
        /// </summary>
        public virtual string GetAnalyticsScreenName()
        {
            return AnalyticsScreenName;
        }

        /// <summary>
        /// Resolves the analytics server on each call rather than caching it.
        /// </summary>
        public void SendAnalytics(string eventName, string parameterValue, string parameterName = "ML_ACTION")
        {
            DependencyContainer.Container.Resolve<IAnalyticsServer>().LogEvent(eventName, parameterValue, parameterName);
        }

        /// <summary>
        /// Places a hold on an e-book with the vendor and reports the outcome to the user; returns
        /// true only when the service answered without error and the vendor took the hold, and every
        /// failure path returns false.
        /// </summary>
        private async Task<bool> PlaceHoldElectronicBook(EBibApiModel eBib, string email)
        {
            // Logging context, used only by the generic exception branch; the null-conditional
            // reads with an empty fallback keep a missing checkout action from throwing while the
            // dictionary is built.
            var extraData = new Dictionary<string, string>
            {
               ["VendorId"] = eBib.VendorId,
               ["VendorResourceId"] = eBib.VendorResourceId,
               ["Method"] = eBib.CheckoutAction?.Method ?? string.Empty,
               ["Href"] = eBib.CheckoutAction?.Href ?? string.Empty,
               ["email"] = email,
            };

            try
            {
                // Shown inside the try so the finally block hides it on every exit: success,
                // service error or exception.
                MsgHelper.ShowLoading();
                // HoldAction is read without a null check, so a record without one throws here and
                // ends in the final catch, which logs it.
                var response = await BibliographicService.PlaceeBookOnHold(
                    eBib.VendorId,
                    eBib.VendorResourceId,
                    eBib.HoldAction.Method,
                    eBib.HoldAction.Href,
                    email);

                // Short-circuit order matters: Data is only read when HasError is false. A
                // transport error and a vendor refusal (IsSuccess false) both count as failure.
                if (response.HasError || !response.Data.IsSuccess)
                {
                    HandleResponseError(response);
                    return false;
                }
                else
                {
                    ShowSuccessMessage(GetResourceString(Resource.String.holdPlacedOnEBibMessage));
                    return true;
                }
            }
            catch (RequiresLoginException)
            {
                ShowErrorAndRedirectToLoginScreen();
                return false;
            }
            catch (Java.Net.UnknownHostException)
            {
                HandleUnknownHostException();
                return false;
            }
            catch (Java.Net.ConnectException)
            {
                HandleConnectException();
                return false;
            }
            catch (Javax.Net.Ssl.SSLHandshakeException)
            {
                HandleConnectException();
                return false;
            }
            catch (Exception e)
            {
                // A socket timeout reaches this point wrapped as the inner exception, so it is
                // matched there and reported with a fixed timeout message and no extra data.
                if (e.InnerException is Java.Net.SocketTimeoutException)
                {
                    LogExceptionAndShowMessage(e, CrossCurrentActivity.Current.Activity.GetString(Resource.String.server_did_not_responde_in_time), null, nameof(PlaceHoldElectronicBook));
                    return false;
                }

                LogExceptionAndShowMessage(e, null, extraData, nameof(PlaceHoldElectronicBook));
                return false;
            }
            finally
            {
                MsgHelper.HideLoading();
            }
        }

        /// <summary>
        /// Checks out an e-book with its vendor and returns true only when the service answered
        /// without error and the vendor accepted. Every exception is mapped the same way as in
        /// PlaceHoldElectronicBook and yields false.
        /// </summary>
        private async Task<bool> CheckoutElectronicBook(EBibApiModel eBib, string email)
        {
            var extraData = new Dictionary<string, string>
            {
               ["VendorId"] = eBib.VendorId,
               ["VendorResourceId"] = eBib.VendorResourceId,
               ["Method"] = eBib.CheckoutAction?.Method,
               ["Href"] = eBib.CheckoutAction?.Href,
            };

            try
            {
                MsgHelper.ShowLoading();

                // Unlike the hold call, the checkout action is read null-conditionally, so a
                // record without one sends null method and href to the service.
                var response = await BibliographicService.CheckouteBook(
                    eBib.VendorId,
                    eBib.VendorResourceId,
                    eBib.CheckoutAction?.Method,
                    eBib.CheckoutAction?.Href,
                    email);

                if (response.HasError || !response.Data.IsSuccess)
                {
                    HandleResponseError(response);
                    return false;
                }
                else
                {
                    var messageResourceId = eBib == null ? Resource.String.downloadMessage : Resource.String.checkoutMessage;

                    ShowSuccessMessage(GetResourceString(messageResourceId));
                    return true;
                }
            }
            catch (RequiresLoginException)
            {
                ShowErrorAndRedirectToLoginScreen();
                return false;
            }
            catch (Java.Net.UnknownHostException)
            {
                HandleUnknownHostException();
                return false;
            }
            catch (Java.Net.ConnectException)
            {
                HandleConnectException();
                return false;
            }
            catch (Javax.Net.Ssl.SSLHandshakeException)
            {
                HandleConnectException();
                return false;
            }
            catch (Exception e)
            {
                if (e.InnerException is Java.Net.SocketTimeoutException)
                {
                    LogExceptionAndShowMessage(e, CrossCurrentActivity.Current.Activity.GetString(Resource.String.server_did_not_responde_in_time), null, nameof(CheckoutElectronicBook));
                    return false;
                }

                LogExceptionAndShowMessage(e, null, extraData, nameof(CheckoutElectronicBook));
                return false;
            }
            finally
            {
                MsgHelper.HideLoading();
            }
        }

        /// <summary>
        /// Places a hold on a physical item at the given pickup location. It returns Success, Faild
        /// for errors and exceptions, or FeeCharged when the server asks for fee confirmation; in
        /// that case the final outcome later reaches placeHoldParams.ResultHandler through a
        /// retried PlaceHold.
        /// </summary>
        private async Task<ActionResult> PlacePhysicalBookOnHold(BibliographicRecord record, Location location, PlaceHoldParams placeHoldParams)
        {
            var extraData = new Dictionary<string, string>
            {
               ["Author"] = record.Author,
               ["Title"] = record.Title,
               ["Isbn"] = record.Isbn,
               ["RecordNumber"] = record.RecordNumber.ToString(),
               ["MaterialSubCategory"] = record.MaterialSubCategory,
               ["MaterialCategory"] = record.MaterialCategory,
               ["Code"] = location.Code,
               ["Name"] = location.Name,
            };

            try
            {
                MsgHelper.ShowLoading();
                // OverrideToken is null on a first attempt and carries the server's token when the
                // user has accepted a fee.
                var response = await BibliographicService.PlacePhysicalBookOnHold(record, location, placeHoldParams.OverrideToken);

                if (response.HasError)
                {
                    // A fee-charged reply arrives flagged as an error; instead of showing the
                    // errors, the user is asked to accept the fee.
                    if (response.Data != null && response.Data.FeeCharged)
                    {
                        var alert = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);

                        // The fee amount is parsed from the first prompt's cause. With no prompt
                        // it stays empty, and the title then receives only the trailing space
                        // added below.
                        var prompt = response.Data.Prompts.FirstOrDefault();
                        var feeAmount = string.Empty;
                        if (prompt != null)
                        {
                            feeAmount = TextHelper.ParseFeeAmount(prompt.Cause);
                        }

                        alert.SetTitle(string.Format(GetResourceString(Resource.String.holds_placed_on_physical_material_with_fee_text), feeAmount + " "));
                        alert.SetMessage(GetResourceString(Resource.String.holds_placed_on_physical_material_with_fee));
                        alert.SetNegativeButton(GetResourceString(Resource.String.clear_cancel), (sender, e) =>
                            {
                            });
                        alert.SetPositiveButton(GetResourceString(Resource.String.clear_ok), async (senderAlert, args) =>
                            {
                                // Accepting re-runs the whole PlaceHold with skipSelectLocation
                                // true and the server's override token. After the default location
                                // is checked again, the hold goes straight through without the
                                // location confirmation dialog, and its result reaches the same
                                // result handler that may already have received FeeCharged.
                                await PlaceHold(record, placeHoldParams.ResultHandler, true, placeHoldParams.SkipPlaceHoldDialogForEbib, response.Data.OverrideToken);
                            });
                        // RunOnUiThread posts creating and showing the dialog to the UI thread,
                        // whatever thread this continuation resumes on.
                        CrossCurrentActivity.Current.Activity.RunOnUiThread(
                            () =>
                            {
                                var dialog = alert.Create();
                                dialog.Show();
                            });
                        return ActionResult.FeeCharged;
                    }

                    HandleResponseError(response);
                    return ActionResult.Faild;
                }
                else
                {
                    // The success toast reuses the e-book hold message and stays for two seconds.
                    MsgHelper.ShowToast(
                        GetResourceString(Resource.String.holdPlacedOnEBibMessage),
                        TimeSpan.FromSeconds(2));
                    return ActionResult.Success;
                }
            }
            catch (RequiresLoginException)
            {
                ShowErrorAndRedirectToLoginScreen();
                return ActionResult.Faild;
            }
            catch (Java.Net.UnknownHostException)
            {
                HandleUnknownHostException();
                return ActionResult.Faild;
            }
            catch (Java.Net.ConnectException)
            {
                HandleConnectException();
                return ActionResult.Faild;
            }
            catch (Javax.Net.Ssl.SSLHandshakeException)
            {
                HandleConnectException();
                return ActionResult.Faild;
            }
            catch (Exception e)
            {
                if (e.InnerException is Java.Net.SocketTimeoutException)
                {
                    LogExceptionAndShowMessage(e, CrossCurrentActivity.Current.Activity.GetString(Resource.String.server_did_not_responde_in_time), null, nameof(PlacePhysicalBookOnHold));
                    return ActionResult.Faild;
                }

                LogExceptionAndShowMessage(e, null, extraData, nameof(PlacePhysicalBookOnHold));
                return ActionResult.Faild;
            }
            finally
            {
                MsgHelper.HideLoading();
            }
        }

        /// <summary>
        /// Replaces each error message that matches the localized internal-server-error text with
        /// the server-did-not-answer text, editing the entries of response.ErrorList in place, then
        /// passes the list to the shared error handler.
        /// </summary>
        private void HandleResponseError(ICanHaveError response)
        {
            foreach (var error in response.ErrorList)
            {
                if (error.Message == GetResourceString(Resource.String.internal_server_error))
                {
                    error.Message = GetResourceString(Resource.String.server_did_not_answer);
                }
            }

            HandleListOfErrors(response.ErrorList);
        }

        /// <summary>
        /// Reloads the profile, bypassing the cache, and stores it in Profile on success. Both
        /// callers ignore the returned flag and read Profile afterwards, so after a failure they
        /// see the previous profile. Unlike the other calls, it shows no loading indicator, and its
        /// generic catch shows the exception's own message.
        /// </summary>
        private async Task<bool> FetchAccountProfile()
        {
            try
            {
                var response = await AccountService.GetProfile(useCache: false);
                if (response.HasError)
                {
                    HandleListOfErrors(response.ErrorList);
                    return false;
                }
                else
                {
                    Profile = response.Data;
                    return true;
                }
            }
            catch (RequiresLoginException)
            {
                ShowErrorAndRedirectToLoginScreen();
                return false;
            }
            catch (Java.Net.UnknownHostException)
            {
                HandleUnknownHostException();
                return false;
            }
            catch (Java.Net.ConnectException)
            {
                HandleConnectException();
                return false;
            }
            catch (Javax.Net.Ssl.SSLHandshakeException)
            {
                HandleConnectException();
                return false;
            }
            catch (Exception e)
            {
                if (e.InnerException is Java.Net.SocketTimeoutException)
                {
                    LogExceptionAndShowMessage(e, CrossCurrentActivity.Current.Activity.GetString(Resource.String.server_did_not_responde_in_time), null, nameof(FetchAccountProfile));
                    return false;
                }

                LogExceptionAndShowMessage(e, e.Message, null, nameof(FetchAccountProfile));
                return false;
            }
        }

        /// <summary>
        /// Entry point for a hold. Without a connection it returns without calling resultCallback;
        /// a signed-out user gets UserNotAuthenticated. Other outcomes arrive through the callback
        /// from the paths chosen below, and some dialog paths (picking a location, dismissing)
        /// never call it.
        /// </summary>
        internal async Task PlaceHold(BibliographicRecord selectedBib, Action<ActionResult> resultCallback, bool skipSelectLocation = false, bool skipPlaceHoldDialogForEbib = false, string overrideToken = null)
        {
            if (!IsConnectedToInternet())
            {
                return;
            }

            // Bundles the callback, flags and token so that the physical-hold path and its fee
            // retry can pass them along together.
            var placeHoldParams = new PlaceHoldParams
            {
                ResultHandler = resultCallback,
                SkipSelectLocation = skipSelectLocation,
                SkipPlaceHoldDialogForEbib = skipPlaceHoldDialogForEbib,
                OverrideToken = overrideToken,
            };

            if (!_settings.IsAuthenticated)
            {
                resultCallback?.Invoke(ActionResult.UserNotAuthenticated);
                return;
            }

            // A record with no e-book data passes both vendor checks, because a null vendor
            // differs from each name. Any record the helper rejects, or any OverDrive or _3M
            // e-book, takes the e-book branch below.
            if (_bibActionsHelper.CanPlaceHoldOnThisItem(selectedBib)
             && selectedBib.EBib?.VendorId != "OVERDRIVE"
             && selectedBib.EBib?.VendorId != "_3M")
            {
                // The saved default is kept only if its code appears among the server's hold
                // locations. A failed call, an error response, an exception or no match all leave
                // it null, which sends the user to the location prompt.
                var defaultLocation = _settings.GetCurrentDefaultLocation();
                if (defaultLocation != null)
                {
                    Location actualLocation = null;
                    try
                    {
                        MsgHelper.ShowLoading();
                        var holdLocations = await BibliographicService.GetHoldLocations();
                        if (holdLocations != null && !holdLocations.HasError && holdLocations.Data != null)
                        {
                            foreach (var location in holdLocations.Data)
                            {
                                if (location.Code == defaultLocation.Code)
                                {
                                    actualLocation = defaultLocation;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        actualLocation = null;
                    }
                    finally
                    {
                        // Runs in finally, so the default is replaced by the checked result (null
                        // when unmatched) even after an exception.
                        defaultLocation = actualLocation;
                        MsgHelper.HideLoading();
                    }
                }

                // prompt the user to select a location.
                if (defaultLocation == null)
                {
                    // With no usable default, the hold is not placed here: the dialog only starts
                    // PickLocationActivity with request code 0, and resultCallback is not called.
                    var alert = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
                    alert.SetTitle(GetResourceString(Resource.String.no_default_location_found));
                    alert.SetPositiveButton(GetResourceString(Resource.String.pick_location), (senderAlert, args) =>
                        {
                            var intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(PickLocationActivity));
                            SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "begin_change_pickup_location"), "action");
                            CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, 0);
                        });
                    // The listener's OnCancel is empty, so dismissing the dialog just closes it.
                    alert.SetOnCancelListener(new ChangeLocationDialogListener(AnalyticsScreenName));
                    CrossCurrentActivity.Current.Activity.RunOnUiThread(
                        () =>
                        {
                            var dialog = alert.Create();
                            dialog.Show();
                        });
                }
                else if (skipSelectLocation)
                {
                    // Re-reads the saved default location rather than the checked variable; the
                    // two refer to the same setting.
                    await PlacePhysicalBookOnHold(_settings.GetCurrentDefaultLocation(), selectedBib, placeHoldParams);
                }
                else
                {
                    var alert = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
                    alert.SetTitle(GetResourceString(Resource.String.holdRecordMessage));
                    // Shows the default location's name: OK places the hold there and Change opens
                    // the location picker instead.
                    alert.SetMessage(GetResourceString(Resource.String.default_location) + ": " + defaultLocation.Name);
                    alert.SetPositiveButton(GetResourceString(Resource.String.clear_ok), async (sender, args) =>
                        {
                            await PlacePhysicalBookOnHold(_settings.GetCurrentDefaultLocation(), selectedBib, placeHoldParams);
                        });

                    alert.SetNegativeButton(GetResourceString(Resource.String.clear_change), (senderAlert, args) =>
                        {
                            var intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(PickLocationActivity));
                            SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "begin_change_pickup_location"), "action");
                            CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, 0);
                        });
                    alert.SetOnCancelListener(new ChangeLocationDialogListener(AnalyticsScreenName));
                    CrossCurrentActivity.Current.Activity.RunOnUiThread(
                        () =>
                        {
                            var dialog = alert.Create();
                            dialog.Show();
                        });
                }
            }
            else
            {
                // E-book branch: the skip flag goes straight to the e-book hold; otherwise a
                // confirmation dialog titled with the raw resource id asks first.
                if (skipPlaceHoldDialogForEbib)
                {
                    await PlaceHoldOnEBib(selectedBib, resultCallback);
                }
                else
                {
                    var alert = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
                    alert.SetTitle(Resource.String.holdRecordMessage);
                    alert.SetPositiveButton(GetResourceString(Resource.String.clear_ok), async (senderAlert, args) =>
                    {
                        await PlaceHoldOnEBib(selectedBib, resultCallback);
                    });

                    CrossCurrentActivity.Current.Activity.RunOnUiThread(
                        () =>
                        {
                            var dialog = alert.Create();
                            dialog.Show();
                        });
                }
            }
        }

        /// <summary>
        /// Wraps the physical hold in a loading message and passes its ActionResult, including
        /// FeeCharged, to the result handler before hiding the indicator.
        /// </summary>
        private async Task PlacePhysicalBookOnHold(Location location, BibliographicRecord selectedBib, PlaceHoldParams placeHoldParams)
        {
            MsgHelper.ShowLoading(GetResourceString(Resource.String.placingHoldMessage));
            var resultAction = await PlacePhysicalBookOnHold(selectedBib, location, placeHoldParams);
            placeHoldParams.ResultHandler?.Invoke(resultAction);
            MsgHelper.HideLoading();
        }

        /// <summary>
        /// Routes an e-book hold: OverDrive needs an email from a dialog first, while other vendors
        /// are held at once.
        /// </summary>
        private async Task PlaceHoldOnEBib(BibliographicRecord selectedBib, Action<ActionResult> resultCallback)
        {
            // A record without e-book data cannot take an e-book hold, so it is reported as failed.
            if (selectedBib?.EBib == null)
            {
                resultCallback?.Invoke(ActionResult.Faild);
                return;
            }

            var vendorId = selectedBib.EBib.VendorId;

            if (vendorId == "OVERDRIVE")
            {
                // Refreshes the profile so that the email field starts from the current account
                // email; the result is not checked.
                await FetchAccountProfile();

                var alert = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
                alert.SetTitle(GetResourceString(Resource.String.overdrive_request_email_title));
                alert.SetMessage(GetResourceString(Resource.String.overdrive_request_email_message));

                var layout = new LinearLayout(CrossCurrentActivity.Current.Activity);
                var layoutPrams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                layoutPrams.LeftMargin = CrossCurrentActivity.Current.Activity.Resources.GetDimensionPixelSize(Resource.Dimension.layout_padding_normal);
                layoutPrams.RightMargin = CrossCurrentActivity.Current.Activity.Resources.GetDimensionPixelSize(Resource.Dimension.layout_padding_normal);

                // Each OverDrive prompt creates a new field and replaces the stored one; it starts
                // with the profile email, or is empty when that email is blank or missing.
                _alertEditText = new EditText(CrossCurrentActivity.Current.Activity)
                {
                    InputType = Android.Text.InputTypes.ClassText,
                    Text = string.IsNullOrWhiteSpace(Profile?.Email) ? string.Empty : Profile?.Email,
                    LayoutParameters = layoutPrams,
                };
                layout.AddView(_alertEditText);

                alert.SetView(layout);

                // The OK handler does not receive the text directly; the handler reads it through
                // _alertEditText.
                alert.SetPositiveButton(GetResourceString(Resource.String.OK), async (o, args) =>
                {
                    await PlaceHoldElectronicBookHandler(selectedBib, resultCallback);
                });
                CrossCurrentActivity.Current.Activity.RunOnUiThread(
                    () =>
                    {
                        var dialog = alert.Create();
                        dialog.Show();
                    });
            }
            else
            {
                await PlaceHoldElectronicBookHandler(selectedBib, resultCallback);
            }
        }

        /// <summary>
        /// Without a connection it returns and never calls resultCallback.
        /// </summary>
        private async Task PlaceHoldElectronicBookHandler(BibliographicRecord selectedBib, Action<ActionResult> resultCallback)
        {
            if (!IsConnectedToInternet())
            {
                return;
            }

            // Takes the text of the last email field, or an empty string when no OverDrive dialog
            // has been built yet.
            var email = _alertEditText == null ? string.Empty : _alertEditText?.Text;
            // An invalid OverDrive email shows an error and re-enters PlaceHold with the e-book
            // dialog skipped, which reopens the email prompt. This repeats until a valid email is
            // entered or the user closes the dialog, and only the final attempt calls
            // resultCallback.
            if (selectedBib.EBib.VendorId == "OVERDRIVE" && !(_alertEditText?.Text).IsValidEmail())
            {
                await MsgHelper.ShowAlertMessageAsync(msg: GetResourceString(Resource.String.error_enter_email));
                await PlaceHold(selectedBib, resultCallback, false, true);
            }
            else
            {
                var success = await PlaceHoldElectronicBook(selectedBib.EBib, email);
                resultCallback?.Invoke(success ? ActionResult.Success : ActionResult.Faild);
            }
        }

        /// <summary>
        /// Checks out an e-book after the user confirms. onComplete is invoked without a null
        /// check, so callers must pass one. No connection or a cancelled confirmation returns
        /// without calling it; otherwise it receives UserNotAuthenticated, Success or Faild.
        /// </summary>
        internal async Task CheckoutBook(BibliographicRecord selectetBib, Action<ActionResult> onComplete)
        {
            if (!IsConnectedToInternet())
            {
                return;
            }

            if (!_settings.IsAuthenticated)
            {
                onComplete.Invoke(ActionResult.UserNotAuthenticated);
                return;
            }

            var config = new ConfirmConfig()
            {
                CancelText = GetResourceString(Resource.String.clear_cancel),
                OkText = GetResourceString(Resource.String.clear_ok),
                Title = GetResourceString(Resource.String.overdrive_checkout_email_message),
            };

            var needToContinue = await UserDialogs.Instance.ConfirmAsync(config);

            if (!needToContinue)
            {
                return;
            }

            // The email comes from the freshly loaded profile; a blank or missing email is sent as
            // an empty string.
            await FetchAccountProfile();

            var email = Profile?.Email;
            var success = await CheckoutElectronicBook(
                selectetBib.EBib,
                string.IsNullOrWhiteSpace(email) ? string.Empty : email);

            onComplete.Invoke(success ? ActionResult.Success : ActionResult.Faild);
        }

        /// <summary>
        /// Cancel listener for the location dialogs. It derives from Java.Lang.Object so that it
        /// can implement the Android listener interface, and its OnCancel does nothing.
        /// </summary>
        public class ChangeLocationDialogListener : Java.Lang.Object, IDialogInterfaceOnCancelListener, ISendAnalytics, IAnalyticsScreen
        {
            public string AnalyticsScreenName { get; set; }

            public virtual string GetAnalyticsScreenName()
            {
                return AnalyticsScreenName;
            }

            public ChangeLocationDialogListener(string analyticsScreenName)
            {
                AnalyticsScreenName = analyticsScreenName;
            }

            public void OnCancel(IDialogInterface dialog)
            {
            }

            /// <summary>
            /// Ignores itemName and always logs an ML_HOLDS event. For example, screen "Search" and
            /// value "cancel" give "[Search].[cancel]".
            /// </summary>
            public void SendAnalytics(string itemName, string parameterValue, string parameterName = "ML_ACTION")
            {
                DependencyContainer.Container.Resolve<IAnalyticsServer>().LogEvent("ML_HOLDS", string.Format("[{0}].[{1}]", AnalyticsScreenName, parameterValue), parameterName);
            }
        }

        /// <summary>
        /// Carries the hold callback, flags and fee override token from PlaceHold through the
        /// physical-hold calls and their fee retry.
        /// </summary>
        private class PlaceHoldParams
        {
            public Action<ActionResult> ResultHandler { get; set; }

            public bool SkipSelectLocation { get; set; }

            public bool SkipPlaceHoldDialogForEbib { get; set; }

            public string OverrideToken { get; set; }
        }
    }
}
