/*
 * Lets the user pick a pickup location for a hold and returns it to the calling activity. OnCreate
 * finishes at once with Canceled when offline; otherwise it loads the locations and reads the hold
 * JSON from the "hold" extra to find the current location name, then builds the list adapter. A
 * tap returns the chosen location as JSON under "location", with FromScreen set to this class
 * name, and finishes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Adapters;
using MyLibrary;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;
using Newtonsoft.Json;
using System;


namespace MyLibrary.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize)]
    public class PickLocationActivity : BaseLibraryActivity
    {
        private readonly BibLocationViewModel _viewModel = new BibLocationViewModel();
        private Hold _hold;
        private ListView _locationsListView;
        private Location _selectedBibLocation;
        private Intent _finishingIntent;

        protected override int LayoutResource => Resource.Layout.PickLocation;

        public override string GetAnalyticsScreenName()
        {
            return "Pick Up Location";
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.locations_title);

            base.OnCreate(savedInstanceState);

            if (!IsConnected)
            {
                // The Canceled intent carries no FromScreen, so the caller does not treat this as
                // a failed change.
                SetResult(Result.Canceled, new Intent());
                Finish();
                return;
            }

            _locationsListView = FindViewById<ListView>(Resource.Id.lvLocations);

            MsgHelper.ShowLoading();
           
            var success = await _viewModel.FetchLocationsCommand();

            MsgHelper.HideLoading();

            // If the fetch fails, the screen stays open with no adapter and the loading indicator
            // already hidden.
            if (!success)
            {
                return;
            }

            var holdJson = GetStringFromIntent("hold");
            var currentLocationDisplayName = string.Empty;

            if (!string.IsNullOrWhiteSpace(holdJson))
            {
                _hold = JsonConvert.DeserializeObject<Hold>(holdJson);
                if (_hold != null)
                {
                    // The current pickup location's name goes to the adapter; it stays empty when
                    // no hold was passed.
                    currentLocationDisplayName = _hold.PickupLocation.Name;
                }
            }

            _locationsListView.Adapter = new BibLocationsListAdapter(this, _viewModel.Locations, currentLocationDisplayName);
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            _locationsListView.ItemClick += LocationsListView_ItemClick;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _locationsListView.ItemClick -= LocationsListView_ItemClick;
        }

        private void LocationsListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position indexes the same Locations list that the adapter was built from.
            _selectedBibLocation = _viewModel.Locations[e.Position];

            _finishingIntent = new Intent();
            // FromScreen lets the caller's OnActivityResult recognise results sent by this picker.
            _finishingIntent.PutExtra("FromScreen", nameof(PickLocationActivity));
            _finishingIntent.PutExtra("location", JsonConvert.SerializeObject(_selectedBibLocation));

            // A null entry is still serialized, but it is returned with Canceled instead of Ok.
            if (_selectedBibLocation != null)
            {
                SetResult(Result.Ok, _finishingIntent);
            }
            else
            {
                SetResult(Result.Canceled, _finishingIntent);
            }

            Finish();
        }
    }
}
