/*
 * Renews a checkout and checks in an electronic item, returning an ActionResult. When the service
 * rejects a renewal because a fee applies, the method shows a confirmation dialog and returns
 * FeeCharged at once. The renewal itself happens later in the dialog's Yes handler, which calls
 * the confirm endpoint with the override token and reports success through the caller's
 * successAction. Other failures show a renewal failure message or use the shared network and login
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Helpers;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Java.Net;
using Javax.Net.Ssl;
using static MyLibrary.Activities.MyAccountCheckoutsActivity;
using Android.App;
using Android.Content;
using Plugin.CurrentActivity;
using static MyLibrary.Helpers.RenewCheckoutMessageRecognizer;

namespace MyLibrary.ViewModels
{
	public class MyAccountCheckoutViewModel : MyAccountViewModel
	{
		public async Task<ActionResult> RenewCheckoutCommand(int checkoutId, Func<CheckoutActionType, int, Task> successAction)
		{
			var extraData = new Dictionary<string, string>
			{
				{ "checkoutId", checkoutId.ToString() }
			};

			try
			{
				ServiceModel<BaseFeeResponse> response = await TitleService.RenewCheckout(checkoutId);
				if (response.HasError)
				{
					// Only an error response whose data reports FeeCharged offers the paid
					// renewal; any other error falls through to the generic failure message.
					if(response.Data != null && response.Data.FeeCharged)
					{
						AlertDialog.Builder alert = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
						alert.SetMessage(MyLibrary.Helpers.RenewCheckoutMessageRecognizer.GetMessage(response.Data.OverrideToken));

						// Cancel only dismisses the dialog; nothing is sent and successAction is
						// not called.
						alert.SetNegativeButton(GetResourceString(Resource.String.common_cancel), (sender, e) =>
						{
							return;
						});
						alert.SetPositiveButton(GetResourceString(Resource.String.common_yes), async (senderAlert, args) =>
						{
							try
							{
								MsgHelper.ShowLoading();
								var confirmResponse = await TitleService.RenewConfirmCheckout(checkoutId, response.Data.OverrideToken);
								// On a confirmed renewal, successAction receives
								// CheckoutActionType.Renew and the checkout id; a rejected confirm
								// hides the loading indicator and shows the renewal failure
								// message.
								if (!confirmResponse.HasError && confirmResponse.Data.IsSuccess)
								{
									successAction?.Invoke(CheckoutActionType.Renew, checkoutId);
								}
								else
								{
									MsgHelper.HideLoading();
									ShowErrorMessage(GetResourceString(Resource.String.checkout_renew_fail));
								}
							}
							catch (RequiresLoginException)
							{
								ShowErrorAndRedirectToLoginScreen();
							}
							catch (Exception e)
							{
								// Inside the callback, network exceptions have no dedicated
								// handlers; every exception other than a login requirement is
								// logged and shown as a renewal failure.
								LogException(e, extraData, "RenewCheckoutCommand");
								ShowErrorMessage(GetResourceString(Resource.String.checkout_renew_fail));
							}
						});
						// RunOnUiThread creates and shows the dialog on the UI thread, whichever
						// thread resumes after the await.
						CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
						{
							alert.Create().Show();
						});

						// Returned before the user answers; the dialog's outcome reaches the
						// caller only through successAction.
						return ActionResult.FeeCharged;
					}
					else
					{
						ShowErrorMessage(GetResourceString(Resource.String.checkout_renew_fail));
					}

					return ActionResult.Faild;
				}
				else
				{
					return ActionResult.Success;
				}
			}
			catch (RequiresLoginException)
			{
				ShowErrorAndRedirectToLoginScreen();
				return ActionResult.Faild;
			}
			catch (UnknownHostException)
			{
				HandleUnknownHostException();
				return ActionResult.Faild;
			}
			catch (ConnectException)
			{
				HandleConnectException();
				return ActionResult.Faild;
			}
			catch (SSLHandshakeException)
			{
				HandleConnectException();
				return ActionResult.Faild;
			}
			catch (Exception e)
			{
				LogException(e, extraData, "RenewCheckoutCommand");
				ShowErrorMessage(GetResourceString(Resource.String.checkout_renew_fail));
				return ActionResult.Faild;
			}
		}
		public async Task<ActionResult> CheckinCommand(string vendor, string vendorItemId)
		{
			var extraData = new Dictionary<string, string>
			{
				{ "vendor", vendor },
				{ "vendorItemId", vendorItemId }
			};

			try
			{
				// The check-in goes through the bibliographic service's CancelCheckIn with the
				// vendor identifiers, not through TitleService.
				ServiceModel<CancelCheckinResponse> result = await BibliographicService.CancelCheckIn(vendor, vendorItemId);
				if (result.HasError)
				{
					HandleListOfErrors(result.ErrorList);
					return ActionResult.Faild;
				}
				else
				{
					return ActionResult.Success;
				}
			}
			catch (RequiresLoginException)
			{
				ShowErrorAndRedirectToLoginScreen();
				return ActionResult.Faild;
			}
			catch (UnknownHostException)
			{
				HandleUnknownHostException();
				return ActionResult.Faild;
			}
			catch (ConnectException)
			{
				HandleConnectException();
				return ActionResult.Faild;
			}
			catch (SSLHandshakeException)
			{
				HandleConnectException();
				return ActionResult.Faild;
			}
			catch (Exception e)
			{
				LogExceptionAndShowMessage(e, null, extraData, "CheckinCommand");
				return ActionResult.Faild;
			}
		}
	}
}
