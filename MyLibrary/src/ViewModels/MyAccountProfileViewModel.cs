/*
 * Updates the account's email address through the account service and returns true only when the
 * service reports no errors. Service errors go to HandleListOfErrors; thrown exceptions go to the
 * login, network or logging handlers inherited from the account view model base.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Helpers;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Java.Net;
using Javax.Net.Ssl;
using MyLibrary.Activities;

namespace MyLibrary.ViewModels
{
	public class MyAccountProfileViewModel : MyAccountViewModel
	{
		public async Task<bool> ChangeEmail(string email)
		{
			var extraData = new Dictionary<string, string>
			{
				{ "email", email }
			};

			try
			{
				ServiceModel<ActionResponse> result = await AccountService.UpdateAccountEmail(email);
				if (result.HasError)
				{
					HandleListOfErrors(result.ErrorList);
					return false;
				}
				else
				{
					return true;
				}
			}
			catch (RequiresLoginException)
			{
				ShowErrorAndRedirectToLoginScreen();
				return false;
			}
			catch (UnknownHostException)
			{
				HandleUnknownHostException();
				return false;
			}
			catch (ConnectException)
			{
				HandleConnectException();
				return false;
			}
			catch (SSLHandshakeException)
			{
				HandleConnectException();
				return false;
			}
			catch (Exception e)
			{
				// Unexpected failures are logged with the submitted email as extra data.
				LogExceptionAndShowMessage(e, null, extraData, "ChangeEmail");
				return false;
			}
		}
	}
}
