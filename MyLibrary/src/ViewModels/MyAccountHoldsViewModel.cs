/*
 * Handles hold actions for the account screen: cancelling physical and electronic holds, changing
 * a hold's pickup location, and freezing or unfreezing a physical hold. Cancel and location calls
 * share one pattern: the service result's error list goes to HandleListOfErrors, and thrown
 * exceptions go to login, network or logging handlers, with false returned. Freezing is delegated
 * to a decorator chosen by the configured site category. Each decorator receives callbacks into
 * this class, so its errors and exceptions reach the same handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Helpers;
using MyLibrary.Fragments;
using Android.App;
using Android.Content;
using Android.OS;
using MyLibrary.Activities;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Java.Net;
using Javax.Net.Ssl;
using Plugin.Settings.Abstractions;
using Plugin.CurrentActivity;
using Plugin.Messaging;
using System.Net.Http;
using MyLibrary.ApplicationServices.PlaceHold;
using Autofac;
using Innovative.MyLibrary.Services;
using MyLibrary.Managers;

namespace MyLibrary.ViewModels
{
	public class MyAccountHoldsViewModel : MyAccountViewModel
	{
		/// <summary>
		/// Keyed by site category; filled in the constructor and read by FreezePhysicalHoldCommand.
		/// </summary>
		private Dictionary<SiteCategory, IPlaceFreezeDecorator> _freezeHandlers = new Dictionary<SiteCategory, IPlaceFreezeDecorator>();

		public MyAccountHoldsViewModel()
		{
			// Both decorators get the same two callbacks: thrown exceptions go to
			// FreezeExceptionHandler, and service error lists go to HandleListOfErrors.
			_freezeHandlers.Add(SiteCategory.Polaris, new PolarisPlaceFreezeDecorator(
					(e, extraData) => FreezeExceptionHandler(e, extraData),
					(list) => this.HandleListOfErrors(list)));

			_freezeHandlers.Add(SiteCategory.Sierra, new SierraPlaceFreezeDecorator(
				(e, extraData) => FreezeExceptionHandler(e, extraData),
				(list) => this.HandleListOfErrors(list)));
		}

		public async Task<bool> CancelHoldCommand(int holdId, string selectedRecordId)
		{
			var extraData = new Dictionary<string, string>
			{
				{ "holdId", holdId.ToString() },
				{ "selectedRecordId", selectedRecordId }
			};

			try
			{
				var result = await TitleService.CancelHold(holdId, selectedRecordId);
				if (result.HasError)
				{
					this.HandleListOfErrors(result.ErrorList);
					return false;
				}
				return true;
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
				// Logged with the hold id and record id as extra data.
				LogExceptionAndShowMessage(e, null, extraData, "CancelHoldCommand");
				return false;
			}
		}

		public async Task<bool> CanceEbookHoldCommand(string vendor, string vendorItemId)
		{
			var extraData = new Dictionary<string, string>
			{
				{ "vendor", vendor },
				{ "vendorItemId", vendorItemId }
			};

			try
			{
				// Electronic holds are cancelled by vendor and vendor item id through the
				// bibliographic service, while physical holds use TitleService with the hold id.
				var result = await BibliographicService.CanceleBookHold(vendor, vendorItemId);
				if (result.HasError)
				{
					this.HandleListOfErrors(result.ErrorList);
					return false;
				}
				return true;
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
				LogExceptionAndShowMessage(e, null, extraData, "CanceEbookHoldCommand");
				return false;
			}
		}

		public void FreezeExceptionHandler(Exception e, Dictionary<string, string> extraData)
		{
			try
			{
				// Rethrowing the passed exception lets the catch clauses below sort it by type, so
				// freeze failures get the same handling as the other commands.
				throw e;
			}
			catch (RequiresLoginException)
			{
				ShowErrorAndRedirectToLoginScreen();
			}
			catch (UnknownHostException)
			{
				HandleUnknownHostException();
			}
			catch (ConnectException)
			{
				HandleConnectException();
			}
			catch (SSLHandshakeException)
			{
				HandleConnectException();
			}
			catch (Exception err)
			{
				LogExceptionAndShowMessage(err, null, extraData, "FreezeExceptionHandler");
			}
		}

		public async Task<ActionResult> FreezePhysicalHoldCommand(Hold hold, bool freeze, string selectedItemTitle)
		{
			// The site category comes from settings resolved from the container on each call. A
			// category with no registered decorator makes the dictionary indexer throw
			// KeyNotFoundException, which this method does not catch.
			var appSetting = Autofac.ResolutionExtensions.Resolve<AppSettingsManager>(DependencyContainer.Container);
			return await this._freezeHandlers[appSetting.SiteCategory].Handle(hold, freeze, selectedItemTitle);
		}

		public async Task<bool> ChangeLocationCommand(int holdId, Location location)
		{
			// location is dereferenced here, before the try block, so a null location throws to
			// the caller instead of reaching the handlers below.
			var extraData = new Dictionary<string, string>
			{
				{ "holdId", holdId.ToString() },
				{ "Code", location.Code },
				{ "Name", location.Name }
			};

			try
			{
				var result = await TitleService.ChangePickupLocationOfHold(holdId, location);
				if (result.HasError)
				{
					this.HandleListOfErrors(result.ErrorList);
					return false;
				}
				return true;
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
				LogExceptionAndShowMessage(e, null, extraData, "ChangeLocationCommand");
				return false;
			}
		}
	}
}
