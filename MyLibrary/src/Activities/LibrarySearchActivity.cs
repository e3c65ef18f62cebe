/*
 * Lets the user pick a library from a searchable list. OnCreate looks up the views and shows a
 * loading indicator while the view model fetches the libraries. It then wraps them in an adapter
 * that filters by the search box, and typing refilters through that adapter. Tapping a row stores
 * the library as current, asks the auth service whether a sign-in to it is kept, and refreshes the
 * stored library. It then opens either the dashboard or the sign-in screen.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using Innovative.MyLibrary.Domain.Model.UI;
using Innovative.MyLibrary.Services;
using MyLibrary.Adapters;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;
using static Innovative.MyLibrary.Domain.Resourses.Consts;

namespace MyLibrary.Activities
{
    /// <summary>
    /// Finds the user's library by name. Choosing one makes it the current library; the user then
    /// signs in, or goes straight to the dashboard when a sign-in to that library is kept on the
    /// device. Reached at the first start, or from the menu (FromView), where Back and Up return.
    /// </summary>
    [Activity(Label = "Choose your library", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Locale)]
    public class LibrarySearchActivity : BaseLibraryActivity
    {
        private readonly LibrarySearchViewModel _viewModel = DependencyContainer.Container.Resolve<LibrarySearchViewModel>();

        private EditText _searchEditText;
        private ListView _libraryListView;
        private LibraryListAdapter _adapter;

        protected override int LayoutResource => Resource.Layout.LibrarySearch;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.library_search_title);

            base.OnCreate(savedInstanceState);

            // Looked up before the first await: OnCreate returns there, and OnStart then
            // subscribes handlers to these fields.
            _searchEditText = FindViewById<EditText>(Resource.Id.librarySearchEditText);
            _libraryListView = FindViewById<ListView>(Resource.Id.libraryListView);

            // Any value of FromView turns on the Up arrow; only its absence hides it.
            SupportActionBar.SetDisplayHomeAsUpEnabled(GetStringFromIntent("FromView") != null);

            MsgHelper.ShowLoading();
            await _viewModel.FetchLibrariesCommand();
            MsgHelper.HideLoading();

            var libraries = _viewModel.Libraries
                .Select(library => new LibrarySearchableItem { Id = library.Id, Name = library.Name, Location = library.Location })
                .ToList();
            // The adapter exists only once the fetch is done. Until then, the null check in
            // SearchEditText_TextChanged ignores text changes.
            _adapter = new LibraryListAdapter(this, libraries);
            _libraryListView.Adapter = _adapter;
            // Applies any text typed while the list was loading.
            _adapter.Search(_searchEditText.Text);
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            _searchEditText.TextChanged += SearchEditText_TextChanged;
            _libraryListView.ItemClick += LibraryListView_ItemClick;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _searchEditText.TextChanged -= SearchEditText_TextChanged;
            _libraryListView.ItemClick -= LibraryListView_ItemClick;
        }

        public override void OnBackPressed()
        {
            // Opens the dashboard and still lets the base handling close this screen.
            if (GetBoolFromIntent(Strings.IsGoToDashboardKey))
            {
                GoToDashboard();
            }

            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Up goes through the same path as Back.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
            }

            return base.OnOptionsItemSelected(item);
        }

        private void SearchEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            _adapter?.Search(_searchEditText.Text);
        }

        private async void LibraryListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var library = _adapter[e.Position];
            // Each item built in OnCreate copies a library's int Id, so Value always holds a
            // number.
            var libraryId = library.Id.Value;

            // Set before the sign-in check, so the library is current whichever screen follows.
            AppSettingsManager.CurrentLibraryId = libraryId;
            AppSettingsManager.CurrentLibraryName = library.Name;

            MsgHelper.ShowLoading();
            var isSignedIn = await _viewModel.AuthService.CheckForLogin(libraryId);
            // Runs after the sign-in check and before the loading indicator is hidden.
            await LibraryStorageHelper.RefreshLibrary();
            MsgHelper.HideLoading();

            if (isSignedIn)
            {
                GoToDashboard(libraryId);
                return;
            }

            var intent = new Intent(this, typeof(LibrarySignInActivity));
            // The sign-in screen gets the library's id and name, with ShowSkipButton set to true.
            intent.PutExtra("SelectedLibraryId", libraryId);
            intent.PutExtra("SelectedLibraryName", library.Name);
            intent.PutExtra("ShowSkipButton", true);
            StartActivity(intent);
        }
    }
}
