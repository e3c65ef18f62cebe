/*
 * Fetches one bibliographic record's detail and its item copies and exposes them to bound views.
 * GetRecordCommand replaces the detail, merges its availability flags into the SelectedBib the
 * caller set beforehand, and refills the external link list. GetItemCopiesCommand either replaces
 * the copies or appends a page of them. Both return true only when the service answers without
 * errors, and map failures the same way: error lists, login redirect, network handlers, or a
 * logged message carrying the call's arguments.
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
	public class BookDetailResultViewModel : BookViewModel
	{
		private BibliographicDetail _bibliographicDetailInfo;

		/// <summary>
		/// Must be set before GetRecordCommand runs, because that method reads and writes it; a
		/// null value surfaces as an exception caught by the general handler.
		/// </summary>
		public BibliographicRecord SelectedBib { get; set; }

		public BibliographicDetail BibliographicDetailInformation
		{
			get
			{
				return _bibliographicDetailInfo;
			}

			set
			{
				_bibliographicDetailInfo = value;
				OnPropertyChanged(nameof(BibliographicDetailInformation));
			}
		}

		public ObservableCollection<ExternalLinkList> BibExternalLinks = new ObservableCollection<ExternalLinkList>();
		public ObservableCollection<ItemCopy> BibCopies = new ObservableCollection<ItemCopy>();

		public async Task<bool> GetRecordCommand(int recordNumber)
		{
			var extraData = new Dictionary<string, string>
			{
				{ "recordNumber", recordNumber.ToString() }
			};

			try
			{
				// Cleared before the request, so after a failed or thrown call the link list is
				// empty rather than still showing the previous record's links.
				BibExternalLinks.Clear();
				ServiceModel<BibliographicDetail> result = await BibliographicService.GetRecord(recordNumber);
				if (result.HasError)
				{
					HandleListOfErrors(result.ErrorList);
					return false;
				}

				BibliographicDetailInformation = result.Data;
				// A null flag in the detail keeps the value already on SelectedBib: a detail with
				// Available null and a SelectedBib.Available of true leaves it true.
				SelectedBib.Available = BibliographicDetailInformation.Available ?? SelectedBib.Available;
				SelectedBib.Requestable = BibliographicDetailInformation.Requestable ?? SelectedBib.Requestable;

				// The type is overwritten when the detail specifies one, or when SelectedBib has
				// none yet; a detail saying unspecified never replaces a known type.
				if (BibliographicDetailInformation.RequestabilityType != RequestabilityTypes.unspecified || SelectedBib.RequestabilityType == RequestabilityTypes.unspecified)
				{
					SelectedBib.RequestabilityType = BibliographicDetailInformation.RequestabilityType;
				}

				foreach (var extlink in BibliographicDetailInformation.ExternalLinkList)
				{
					BibExternalLinks.Add(extlink);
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
				if (e.InnerException is SocketTimeoutException)
				{
					LogExceptionAndShowMessage(e, CrossCurrentActivity.Current.Activity.GetString(Resource.String.network_operation_timeout_message), null, "GetRecordCommand");
				}
				else
				{
					// Non-timeout failures are logged with the record number; the timeout branch
					// above passes no extra data.
					LogExceptionAndShowMessage(e, null, extraData, "GetRecordCommand");
				}
				return false;
			}
		}

		public async Task<bool> GetItemCopiesCommand(int recordNumber, int start, int count, bool willAddToCopies)
		{
			var extraData = new Dictionary<string, string>
			{
				{ "recordNumber", recordNumber.ToString() },
			    { "start", start.ToString() },
				{ "count", count.ToString() },
				{ "willAddToCopies", willAddToCopies.ToString() }
			};

			try
			{
				// With willAddToCopies false the list restarts; with true a later page is
				// appended, so start 0 count 20 followed by start 20 count 20 can hold 40 copies.
				if (willAddToCopies == false)
				{
					BibCopies.Clear();
				}

				ServiceModel<List<ItemCopy>> result = await BibliographicService.GetItemCopies(recordNumber, start, count);
				if (result.HasError)
				{
					this.HandleListOfErrors(result.ErrorList);
					return false;
				}
				
				foreach (var copy in result.Data)
				{
					BibCopies.Add(copy);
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
				if (e.InnerException is SocketTimeoutException)
				{
					LogExceptionAndShowMessage(e, CrossCurrentActivity.Current.Activity.GetString(Resource.String.network_operation_timeout_message), null, "GetItemCopiesCommand");
				}
				else
				{
					LogExceptionAndShowMessage(e, null, extraData, "GetItemCopiesCommand");
				}
				return false;
			}
		}
	}
}
