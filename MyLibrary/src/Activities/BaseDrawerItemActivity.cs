/*
 * Drawer screen base that sends the toolbar Home button through back handling and, when the intent
 * asks for it, opens the library dashboard on back.
 */
using Android.App;
using Android.Views;

namespace MyLibrary.Activities
{
	[Activity(Label = "BaseDrawerItemActivity")]
	public class BaseDrawerItemActivity : BaseDrawerActivity
	{
		public override void OnBackPressed()
		{
			var isGoToDashboard = Intent.GetBooleanExtra(Innovative.MyLibrary.Domain.Resourses.Consts.Strings.IsGoToDashboardKey, false);
			if (isGoToDashboard)
			{
				GoToDashboard();
			}
			// This still runs after the dashboard is launched, so the default back handling also
			// applies to this activity.
			base.OnBackPressed();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					OnBackPressed();
					break;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
