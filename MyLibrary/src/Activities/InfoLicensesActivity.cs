/*
 * Shows the licenses layout within the drawer base; choosing that layout is all this class does
 * itself.
 */
using Android.App;
using Android.Content.PM;

namespace MyLibrary.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "Licenses", ConfigurationChanges = ConfigChanges.Locale)]
    public class InfoLicensesActivity : BaseDrawerActivity
    {
        protected override int LayoutResource => Resource.Layout.activity_info_licenses;
    }
}
