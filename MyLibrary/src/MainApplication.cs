/*
 * Tracks the Android activity lifecycle for the whole app. At startup it sets up dialogs,
 * dependency registration and the current-activity plugin. Each activity transition is recorded in
 * static state, and moves between activities that report an analytics screen name are logged as
 * path events. A static flag marks that the app went to the background, either when the screen
 * turns off or on a memory trim while the last lifecycle state is "Stop". The next activity start
 * then checks notifications and clears the flag.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using Autofac;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Services;
using MyLibrary.ViewModels;
using Plugin.CurrentActivity;

namespace MyLibrary
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks, ISendAnalytics
    {
        /// <summary>
        /// Shared with the nested ScreenOffReceiver, which sets it; read in OnActivityStarted to
        /// decide whether to run the foreground check.
        /// </summary>
        public static bool WasInBackground;

        /// <summary>
        /// Holds the name of the last lifecycle callback; OnTrimMemory compares it against "Stop".
        /// </summary>
        public static string stateOfLifeCycle = string.Empty;

        /// <summary>
        /// Hash of the activity last assigned, used to tell a re-assignment of the same activity
        /// apart from a real transition.
        /// </summary>
        private int _currentActivityHash;

        private readonly ScreenOffReceiver screenOffReceiver = new ScreenOffReceiver();

        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transer) : base(handle, transer)
        {
        }

        Activity CurrentActivity
        {
            set
            {
                // Created, Started and Resumed all assign the same activity in turn; this early
                // return keeps only the first from logging.
                if (CrossCurrentActivity.Current.Activity == value)
                {
                    return;
                }

                var originActivityName = (CrossCurrentActivity.Current.Activity as IAnalyticsScreen)?.GetAnalyticsScreenName() ?? string.Empty;
                var destinationActivityName = (value as IAnalyticsScreen)?.GetAnalyticsScreenName() ?? string.Empty;

                var isRefresh = value.GetHashCode() == _currentActivityHash;

                // Logs when at least one side has a screen name, e.g. an unnamed origin moving to
                // "Home" gives "[]->[Home]".
                if (!string.IsNullOrEmpty(originActivityName) || !string.IsNullOrEmpty(destinationActivityName))
                {
                    if (!isRefresh)
                    {
                        SendAnalytics(
                            "ML_SCREEN",
                            $"[{originActivityName}]->[{destinationActivityName}]",
                            "path");
                    }
                }

                CrossCurrentActivity.Current.Activity = value;
                _currentActivityHash = value.GetHashCode();
            }
        }

        public string AnalyticsScreenName => string.Empty;

        public override void OnCreate()
        {
            base.OnCreate();

            UserDialogs.Init(this);

            // Must run before anything resolves from DependencyContainer, including analytics sent
            // during activity callbacks.
            DependencyRegistration.Register();

            RegisterActivityLifecycleCallbacks(this);

            CrossCurrentActivity.Current.Init(this);
            RegisterReceiver(screenOffReceiver, new IntentFilter(Intent.ActionScreenOff));
        }

        public override void OnTerminate()
        {
            base.OnTerminate();

            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CurrentActivity = activity;
            WasInBackground = false;
            stateOfLifeCycle = "Create";
        }

        public void OnActivityDestroyed(Activity activity)
        {
            WasInBackground = false;
            stateOfLifeCycle = "Destroy";
        }

        public void OnActivityPaused(Activity activity)
        {
            stateOfLifeCycle = "Pause";
        }

        public void OnActivityResumed(Activity activity)
        {
            CurrentActivity = activity;
            stateOfLifeCycle = "Resume";
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public async void OnActivityStarted(Activity activity)
        {
            CurrentActivity = activity;
            stateOfLifeCycle = "Start";

            // The flag is cleared only after the notification check finishes, inside
            // CameToForeground.
            if (WasInBackground)
            {
                await CameToForeground();
            }
        }

        public override void OnTrimMemory([Android.Runtime.GeneratedEnum] TrimMemory level)
        {
            // A trim counts as backgrounding only when the last callback was Stop, so trims while
            // an activity is visible leave the flag alone.
            if (stateOfLifeCycle.Equals("Stop"))
            {
                CameToBackground();
            }

            base.OnTrimMemory(level);
        }

        private void CameToBackground()
        {
            WasInBackground = true;
        }

        private async Task CameToForeground()
        {
            // Runs the notification check off the calling thread; the await keeps the flag set
            // until the check completes.
            await Task.Run(async () =>
            {
                var myAccountViewModel = DependencyContainer.Container.Resolve<MyAccountViewModel>();
                await myAccountViewModel.CheckForNotifications(false);
            });

            WasInBackground = false;
        }

        public void OnActivityStopped(Activity activity)
        {
            stateOfLifeCycle = "Stop";
        }

        public void SendAnalytics(string eventName, string parameterValue, string parameterName)
        {
            var analyticsService = DependencyContainer.Container.Resolve<IAnalyticsServer>();
            analyticsService.LogEvent(eventName, parameterValue, parameterName);
        }

        /// <summary>
        /// Registered in OnCreate for the screen-off broadcast, so turning the screen off marks the
        /// app as backgrounded.
        /// </summary>
        private class ScreenOffReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                WasInBackground = true;
            }
        }
    }
}
