/*
 * Shared base for library screens that reads the selected library and other values from the
 * launching intent, reports connectivity and opens the library dashboard. Services are resolved
 * from the Autofac container as each instance is constructed. The two dashboard overloads reset
 * the back stack in different ways.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Autofac;
using Innovative.MyLibrary.Domain.Interfaces;
using static Innovative.MyLibrary.Domain.Resourses.Consts;
using Innovative.MyLibrary.Services;
using MyLibrary.Helpers;

namespace MyLibrary.Activities
{
    public abstract class BaseLibraryActivity : BaseActivity
    {
        private readonly IConnectivity _connectivity  = DependencyContainer.Container.Resolve<IConnectivity>();
        protected ILibraryStorageHelper LibraryStorageHelper { get; set; } = DependencyContainer.Container.Resolve<ILibraryStorageHelper>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected virtual int GetSelectedLibraryId()
        {
            // A missing extra yields 0, so with no SelectedLibraryId the saved CurrentLibraryId is
            // returned; an explicit 0 is treated the same way.
            var libraryId = Intent.GetIntExtra("SelectedLibraryId", 0);
            if (libraryId == 0)
            {
				libraryId = AppSettingsManager.CurrentLibraryId;
			}
			return libraryId;
        }

        protected virtual string GetSelectedLibraryName()
        {
            return Intent.GetStringExtra("SelectedLibraryName");
        }

        protected virtual string GetStringFromIntent(string key)
        {
            return Intent.GetStringExtra(key);
        }

        protected virtual bool GetBoolFromIntent(string key, bool defaultValue = false)
        {
            return Intent.GetBooleanExtra(key, defaultValue);
        }

        protected virtual int GetIntFromIntent(string key)
        {
            return Intent.GetIntExtra(key, 0);
        }

		public void GoToDashboard(int libraryId)
		{
			var intent = new Intent(this, typeof(LibraryDashboardActivity));
			// NewTask with ClearTask empties the task, which leaves the dashboard for the given
			// library as its only activity.
			intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
			intent.PutExtra("SelectedLibraryId", libraryId);
			StartActivity(intent);
		}

		public void GoToDashboard()
		{
			var intent = new Intent(Application.Context, typeof(LibraryDashboardActivity));
			// If a dashboard is already in the stack, ClearTop closes the activities above it; no
			// library id is passed here.
			intent.AddFlags(ActivityFlags.ClearTop);
			StartActivity(intent);
		}

        protected bool IsConnected
        {
            get { return _connectivity.IsConnected(); }
        }

		public void FinishIntentWithNoResult(Activity activity)
		{
			var intent = new Intent();
			// The Canceled result is set on this activity, while the activity passed in is the one
			// that gets finished.
			SetResult(Result.Canceled, intent);
			activity.Finish();
		}
	}
}
