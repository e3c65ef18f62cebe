/*
 * Developer screen that shows the current platform and lets the user switch to another one.
 * OnCreate displays the platform name and API base URI from the stored settings. A tap on the
 * settings row opens a list of every platform in _platforms. Picking one opens a confirm dialog,
 * and OK calls SetPlatformAs, which changes the platform through the sign-in view model and
 * restarts the app from SplashScreen. The same _platforms list backs both the dialog items and the
 * index lookups, so their order stays aligned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Model.Services;
using Java.Lang;
using MyLibrary.Managers;
using MyLibrary.ViewModels;
using Plugin.Settings;

namespace MyLibrary.Activities
{
    [Activity(Label = "Developer Options", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DeveloperOptionsActivity : BaseDrawerItemActivity
    {
        private readonly LibrarySignInViewModel _librarySignInViewModel = new LibrarySignInViewModel();
        /// <summary>
        /// Loaded once per activity instance; its order defines the indexes that the dialogs pass
        /// back in e.Which.
        /// </summary>
        private readonly List<PlatformSettingsObject> _platforms = MyLibraryUris.AllPlatFormsUri();

        private TextView _platformNameTextView;
        private TextView _platformUrlTextView;
        private LinearLayout _platformSettingsLayout;

        protected override int LayoutResource => Resource.Layout.DeveloperOptions;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "Developer Options";
            _platformNameTextView = FindViewById<TextView>(Resource.Id.platform_nameTextView);
            _platformUrlTextView = FindViewById<TextView>(Resource.Id.platform_urlTextView);
            _platformSettingsLayout = FindViewById<LinearLayout>(Resource.Id.platform_settings);

            var settings = AppSettingsManager.Platform;

            _platformNameTextView.Text = settings.PlatformName;
            _platformUrlTextView.Text = settings.ApiBaseUri;

            
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();
            _platformSettingsLayout.Click += PlatformSettingsClicked;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();
            _platformSettingsLayout.Click -= PlatformSettingsClicked;
        }

        private void PlatformSettingsClicked(object sender, EventArgs e)
        {
            var alert = new AlertDialog.Builder(this);
            // SetItems takes Java char sequences, so each platform name is wrapped in a Java
            // string at the same index as its platform.
            ICharSequence[] items = new ICharSequence[_platforms.Count];

            alert.SetTitle("Change Platform Settings");

            for (var i = 0; i < _platforms.Count; i++)
            {
                items[i] = new Java.Lang.String(_platforms[i].PlatformName);
            }

            alert.SetItems(items, MenuClicked);
            alert.Create().Show();
        }

        private void MenuClicked(object sender, DialogClickEventArgs e)
        {
            var alert = new AlertDialog.Builder(this);

            // e.Which is the row chosen in the platform list, so row 1 refers to _platforms[1].
            alert.SetTitle("Set Platform To:\n" + _platforms[e.Which].PlatformName);
            alert.SetMessage("MyLibrary! will be restarted");

            alert.SetPositiveButton("OK", async (senderAlert, args) =>
            {
                await SetPlatformAs(e.Which);
            });

            // Cancel only closes the dialog and leaves the platform unchanged.
            alert.SetNegativeButton("Cancel", (senderAlert, args) =>
            {
            });

            // show the alert dialog  
            alert.Create().Show();
        }

        /// <summary>
        /// Waits for the platform change to finish before restarting, so SplashScreen runs with the
        /// new setting. ClearTop and NewTask start the splash screen as a new task entry, and
        /// Finish closes this screen.
        /// </summary>
        public async Task SetPlatformAs(int idNumber)
        {
            await _librarySignInViewModel.ChangePlatform(_platforms[idNumber]);
            var intent = new Intent(this, typeof(SplashScreen));
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            Finish();
            StartActivity(intent);
        }
    }
}
