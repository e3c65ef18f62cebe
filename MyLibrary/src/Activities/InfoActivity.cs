/*
 * Builds the info menu. GetOptions creates four option rows (FAQ, licences, version and help), and
 * OnCreate binds them to the list through InfoOptionsListAdapter. The item click handler is
 * attached in OnSubscribe and removed in OnUnsubscribe. A tapped row starts the activity type that
 * its model names.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MyLibrary.Activities;
using MyLibrary.Adapters;
using MyLibrary.ViewModels;

namespace MyLibrary.Activities
{
    /// <summary>
    /// Info menu listing FAQ, licences, app version and online help.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "Info", ConfigurationChanges = ConfigChanges.Locale)]
    public class InfoActivity : BaseDrawerItemActivity
    {
        ListView _listView;
        
        protected override int LayoutResource => Resource.Layout.activity_info;

        protected override void HomeButton_Click(object sender, System.EventArgs e)
        {
            base.HomeButton_Click(sender, e);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The title is set before base.OnCreate, the same order FindActivity uses.
            Title = this.Resources.GetString(Resource.String.menu_option_info);

            base.OnCreate(savedInstanceState);

            var options = GetOptions();

            // The list view must be found after base.OnCreate, because the layout is only in place
            // from then on.
            _listView = FindViewById<ListView>(Resource.Id.info_options_list_view);
            _listView.Adapter = new InfoOptionsListAdapter(this, options);
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            // This handler is paired with the -= in OnUnsubscribe, so a tap never starts the
            // activity twice.
            _listView.ItemClick += InfoOptionsListView_ItemClick;

        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _listView.ItemClick -= InfoOptionsListView_ItemClick;

        }

        void InfoOptionsListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Only _listView subscribes to this handler, so the sender is always that list.
            var listView = (ListView)sender;

            var adapter = (InfoOptionsListAdapter)listView.Adapter;

            // The position indexes the list from GetOptions in its order, so position 2 is the
            // version row.
            var model = adapter[e.Position];

            // Rows without an ActivityType, such as the version row, do nothing when tapped.
            if (model?.ActivityType != null)
            {
                var intent = new Android.Content.Intent(this, model.ActivityType);
                
                // Each ActivityData entry becomes a string extra on the intent; the help row
                // passes Title and Url to WebPageActivity.
                foreach (var extra in model.ActivityData)
                {
                    intent.PutExtra(extra.Key, extra.Value);
                }

                StartActivity(intent);
            }
        }

        IEnumerable<InfoOptionViewModel> GetOptions()
        {
            var faqOption = new InfoOptionViewModel()
            {
                Name = GetString(Resource.String.menu_option_faq),
                ActivityType = typeof( InfoFaqActivity),
                ShouldSendAnalytics = true
            };

            var licenseOption = new InfoOptionViewModel()
            {
                Name = GetString(Resource.String.menu_option_licenses),
                ActivityType = typeof(InfoLicensesActivity),
                ShouldSendAnalytics = true
            };

            // The version row has no ActivityType, so tapping it does nothing. It also leaves
            // ShouldSendAnalytics unset. For version name 2.1 and code 45, the row reads "2.1
            // (45)".
            var versionOption = new InfoOptionViewModel()
            {
                Name = GetString(Resource.String.menu_option_version),
                Value = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName + " (" + this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionCode + ")"
            };

            var helpOption = new InfoOptionViewModel()
            {
                Name = GetString(Resource.String.menu_option_help),
                ActivityType = typeof(WebPageActivity),
                ActivityData = new Dictionary<string, string>()
                {
                    {"Title", GetString(Resource.String.help_fragment_title) },
                    {"Url", this.Resources.GetString(Resource.String.help_url) }
                },
                ShouldSendAnalytics = true
            };


            // The order of this list is the order the rows appear on screen.
            return new List<InfoOptionViewModel>() { faqOption, licenseOption, versionOption, helpOption };
        }
    }
}
