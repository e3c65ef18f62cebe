/*
 * Shows a list of locations for one bibliographic record and passes the chosen one on. OnCreate
 * reads the record from the incoming "SelectedBib" JSON extra, loads locations through the view
 * model and binds them to the list. A tap re-serializes the record and sends it, with the tapped
 * location's code, to the result detail screen. The list view field is assigned in OnCreate, and
 * the item click handler is attached to it in OnSubscribe.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using MyLibrary.Adapters;
using MyLibrary.ViewModels;
using Innovative.MyLibrary.Domain.Model.Services;
using Newtonsoft.Json;

namespace MyLibrary.Activities
{
    [Activity(Label = "Select Location", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class BibLocationActivity : BaseLibraryActivity
    {
        private readonly BibLocationViewModel _viewModel = new BibLocationViewModel();
        private ListView _bibLocationsListView;
        private BibliographicRecord _selectedBib;

        protected override int LayoutResource => Resource.Layout.BibLocationsEntry;

        protected override async void OnCreate(Bundle savedInstanceState)
        {

            Title = GetString(Resource.String.bibLocationsTitle);

            base.OnCreate(savedInstanceState);

            // With no connection the screen closes at once, so nothing is fetched or bound.
            if (!IsConnected)
            {
                Finish();
                return;
            }

            _bibLocationsListView =  FindViewById<ListView>(Resource.Id.bib_locationslist);

            var hasData = await _viewModel.FetchLocationsCommand();

            // When the fetch reports no data, the list stays without an adapter and _selectedBib
            // is never read from the intent.
            if (hasData == false) return;

            var adapter = new BibLocationsListAdapter(this, _viewModel.Locations, null);

            _bibLocationsListView.Adapter = adapter;

            _selectedBib = GetSelectedBib();
        }

        protected override void OnSubscribe()
        {
            _bibLocationsListView.ItemClick += BibLocationsListView_ItemClick;
        }

        protected override void OnUnsubscribe()
        {
            _bibLocationsListView.ItemClick -= BibLocationsListView_ItemClick;
        }

        private void BibLocationsListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes the same Locations list that was given to the adapter, so the
            // tapped row and the location line up.
            var selectedLocation = _viewModel.Locations[e.Position];

            var intent = new Intent(this, typeof(BibResultDetailActivity));
            // The record is serialized again because intent extras carry it as a JSON string,
            // under the same key this screen received it with.
            var selectedBib = JsonConvert.SerializeObject(_selectedBib);

            intent.PutExtra("SelectedBib", selectedBib);
            intent.PutExtra("SelectedLocation", selectedLocation.Code);

            StartActivity(intent);
        }

        private BibliographicRecord GetSelectedBib()
        {
            var bibliographicString = Intent.GetStringExtra("SelectedBib");
            return JsonConvert.DeserializeObject<BibliographicRecord>(bibliographicString);
        }
    }
}
