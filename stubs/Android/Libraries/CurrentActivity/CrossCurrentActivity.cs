// Stands in for Plugin.CurrentActivity: the activity on top, kept up to date through the application's lifecycle callbacks.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        public Activity Activity { get; set; }

        public Android.Content.Context AppContext => Application.Context;

        public void Init(Application application) => application.RegisterActivityLifecycleCallbacks(this);

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;

        public void OnActivityStarted(Activity activity) => Activity = activity;

        public void OnActivityResumed(Activity activity) => Activity = activity;

        public void OnActivityPaused(Activity activity) { }

        public void OnActivityStopped(Activity activity) { }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

        public void OnActivityDestroyed(Activity activity) { }
    }
}
