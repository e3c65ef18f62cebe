/*
 * Handles leaving the detail screen and reads the record it was opened with. A result is set only
 * after a successful checkout or hold here. Otherwise the activity finishes without setting one,
 * and the caller gets Android's default canceled result.
 */
using Android.App;
using Android.Content;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.ViewModels;
using Newtonsoft.Json;

namespace MyLibrary.Activities
{
    public partial class BibResultDetailActivity
    {
        private void ReturnToBibResultsActivity()
        {
            // Only the success handlers set _actionPerformed, so an empty value means nothing
            // changed on this screen.
            if (!string.IsNullOrWhiteSpace(_actionPerformed))
            {
                var resultIntent = new Intent();
                resultIntent.PutExtra("FromScreen", "BibResultDetailActivity");
                resultIntent.PutExtra("Action", _actionPerformed); //place_hold or check_out
                resultIntent.PutExtra("BibRecordNumber", _viewModel.SelectedBib.RecordNumber);
                SetResult(Result.Ok, resultIntent);
            }

            Finish();
        }

        private BibliographicRecord GetSelectedBib()
        {
            // The launching screen must supply the record as JSON under the SelectedBib extra.
            var bibJson = Intent.GetStringExtra("SelectedBib");
            return JsonConvert.DeserializeObject<BibliographicRecord>(bibJson);
        }
    }
}
