/*
 * Runs paged keyword searches and gathers the records into an observable collection for display,
 * tracking the total hit count and whether another page can be requested. SearchCommand either
 * starts a new collection or appends to the current one, fetches one page using the library's
 * material type map, keeps at most one page minus one record and recomputes HasExtraResults.
 * Service errors and network or login exceptions go to the shared base-class handlers, and the
 * method then returns false.
 */
namespace MyLibrary.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Innovative.MyLibrary.Infrastructure.Http.Repositories;

    using Autofac;

    using Innovative.MyLibrary.Domain.Model.Exceptions;
    using Innovative.MyLibrary.Domain.Model.Services;
    using Innovative.MyLibrary.Services;

    using MyLibrary.Helpers;

    using Plugin.CurrentActivity;

    public class KeywordSearchResultsViewModel : MobileServicesBaseViewModel
    {
        /// <summary>
        /// A public field that a new search replaces with a fresh instance rather than clearing, so
        /// anything still bound to the old instance keeps showing the old records.
        /// </summary>
        public ObservableCollection<BibliographicRecord> KeywordResults = new ObservableCollection<BibliographicRecord>();

        public int TotalCount { get; private set; }

        public bool HasExtraResults { get; private set; }

        /// <summary>
        /// Returns true only when a page was fetched and merged. Pass savePreviousValues true to
        /// append a further page, or false to start over. The extra data is used only for logging
        /// in the generic exception branch.
        /// </summary>
        public async Task<bool> SearchCommand(string searchText, int page, bool savePreviousValues = false, string matTypeCode = "")
        {
            var extraData = new Dictionary<string, string>
            {
                ["searchText"] = searchText,
                ["page"] = page.ToString(),
                ["matTypeCode"] = matTypeCode,
            };

            try
            {
                if (!savePreviousValues)
                {
                    KeywordResults = new ObservableCollection<BibliographicRecord>();
                }

                // Reset before the request so that a failed request never leaves a further page
                // advertised.
                HasExtraResults = false;

                // Resolves the library details view model on each call, so its Library must
                // already be loaded before searching.
                var response = await KeywordSearchService.GetFindResults(searchText, page, DependencyContainer.Container.Resolve<LibraryDetailsViewModel>().Library.MaterialTypeMap, matTypeCode);
                if (response.HasError)
                {
                    HandleListOfErrors(response.ErrorList);
                    return false;
                }

                // At most ItemsPerPage - 1 results are kept per page: the repository's pages overlap
                // by one (page p starts at (ItemsPerPage - 1) * p), so the last result is the first
                // of the next page.
                for (int i = 0; i < Math.Min(response.Data.Results.Count, KeywordSearchRepository.ItemsPerPage - 1); i++)
                {
                    KeywordResults.Add(response.Data.Results[i]);
                }

                // More pages exist while the next page's start (the repository's offset) is below
                // the total, e.g. page 1 at 20 per page gives 38 < 55. An empty result page always
                // ends paging.
                HasExtraResults = (page + 1) * (KeywordSearchRepository.ItemsPerPage - 1) < response.Data.TotalCount
                                  && response.Data.Results.Count > 0;
                // Updated only on success; a failed search leaves the previous count in place.
                TotalCount = response.Data.TotalCount;
                return true;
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
                // Timeouts arrive as the inner exception and are logged with a fixed message and
                // without the search details.
                if (e.InnerException is Java.Net.SocketTimeoutException)
                {
                    LogExceptionAndShowMessage(e, CrossCurrentActivity.Current.Activity.GetString(Resource.String.server_did_not_responde_in_time), null, nameof(SearchCommand));
                    return false;
                }

                LogExceptionAndShowMessage(e, null, extraData, nameof(SearchCommand));
                return false;
            }
        }
    }
}
