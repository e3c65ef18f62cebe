/*
 * Loads the pickup locations that holds can use from the bibliographic service into an observable
 * collection that views can bind to. FetchLocationsCommand reports success as a bool. Failures go
 * to handlers inherited from the base view model: service error lists, a login redirect,
 * network-specific handlers, or a logged message for anything else.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Activities;
using MyLibrary.Helpers;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Java.Net;
using Javax.Net.Ssl;
using Plugin.CurrentActivity;

namespace MyLibrary.ViewModels
{
	public class BibLocationViewModel : MobileServicesBaseViewModel
	{
		/// <summary>
		/// Nothing here clears this collection, so each successful FetchLocationsCommand call
		/// appends its locations after any already present.
		/// </summary>
		public ObservableCollection<Location> Locations = new ObservableCollection<Location>();

		public async Task<bool> FetchLocationsCommand()
		{
			try
			{
				ServiceModel<List<Location>> result = await BibliographicService.GetHoldLocations();
				if (result.HasError)
				{
					this.HandleListOfErrors(result.ErrorList);
					return false;
				}
				
				foreach (var location in result.Data)
				{
					Locations.Add(location);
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
				// Timeouts arrive wrapped, so only the inner exception is tested; a timeout gets
				// the timeout text, and any other exception passes no message text.
				if (e.InnerException is SocketTimeoutException)
				{
					LogExceptionAndShowMessage(e, CrossCurrentActivity.Current.Activity.GetString(Resource.String.network_operation_timeout_message), null, "FetchLocationsCommand");
				}
				else
				{
					LogExceptionAndShowMessage(e, null, null, "FetchLocationsCommand");
				}
				return false;
			}
		}
	}
}
