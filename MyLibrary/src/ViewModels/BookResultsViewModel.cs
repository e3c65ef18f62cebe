/*
 * Runs an ISBN search with a filter and keeps both the whole search result and its list of
 * bibliographic records for binding. The class derives from the detail view model, so the same
 * instance can then load a chosen record's detail and copies.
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
	public class BookResultsViewModel : BookDetailResultViewModel
	{
		private BibliographicInfo _bibliographicInfo;
		public BibliographicInfo BibliographicInformation
		{
			get
			{
				return _bibliographicInfo;
			}

			set
			{
				_bibliographicInfo = value;
				OnPropertyChanged(nameof(BibliographicInformation));
			}
		}

		/// <summary>
		/// Rebuilt on each search from the result's record list.
		/// </summary>
		public ObservableCollection<BibliographicRecord> BibRecords = new ObservableCollection<BibliographicRecord>();

		public async Task<bool> SearchCommand(string isbnNumber, string selectedFilter)
		{
			var extraData = new Dictionary<string, string>
			{
				{ "isbnNumber", isbnNumber },
				{ "selectedFilter", selectedFilter }
			};

			try
			{
				// Cleared before the request so a failed search leaves no stale records.
				BibRecords.Clear();
				ServiceModel<BibliographicInfo> result = await BibliographicService.GetRecordsByIsbn(isbnNumber, selectedFilter);
				if (result.HasError)
				{
					HandleListOfErrors(result.ErrorList);
					return false;
				}

				BibliographicInformation = result.Data;
				foreach (var biblioRecord in BibliographicInformation.BibiliographicRecords)
				{
					BibRecords.Add(biblioRecord);
				}

				// An error-free search with zero records still returns false, and this method
				// shows no message in that case.
				return BibRecords.Count > 0;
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
				if (e.InnerException is SocketTimeoutException)
				{
					LogExceptionAndShowMessage(e, CrossCurrentActivity.Current.Activity.GetString(Resource.String.network_operation_timeout_message), null, "SearchCommand");
				}
				else
				{
					// Logged with the ISBN and filter as extra data.
					LogExceptionAndShowMessage(e, null, extraData, "SearchCommand");
				}
				return false;
			}
		}
	}
}
