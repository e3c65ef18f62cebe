using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using Autofac;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Services;
using MyLibrary.Managers;

namespace MyLibrary.Activities
{
    /// <summary>
    /// Base of every screen but the splash: sets the layout named by LayoutResource and attaches
    /// the screen's handlers (OnSubscribe) while it is started, so that results handed back in
    /// OnRestart and OnActivityResult reach them.
    /// </summary>
    public abstract class BaseActivity : AppCompatActivity, IAnalyticsScreen, ISendAnalytics
    {
        private bool _subscribed;

        /// <summary>
        /// The context the helpers take their strings and colours from; the splash sets it.
        /// </summary>
        public static Context AppContext { get; set; }

        protected abstract int LayoutResource { get; }

        protected AppSettingsManager AppSettingsManager { get; } = DependencyContainer.Container.Resolve<AppSettingsManager>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(LayoutResource);
        }

        /// <summary>
        /// A screen that finished in OnCreate has not looked up its views, so it is not subscribed.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            if (!IsFinishing && !_subscribed)
            {
                _subscribed = true;
                OnSubscribe();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();

            if (_subscribed)
            {
                _subscribed = false;
                OnUnsubscribe();
            }
        }

        protected virtual void OnSubscribe()
        {
        }

        protected virtual void OnUnsubscribe()
        {
        }

        public virtual string GetAnalyticsScreenName()
        {
            return string.Empty;
        }

        public void SendAnalytics(string eventName, string parameterValue, string parameterName)
        {
            DependencyContainer.Container.Resolve<IAnalyticsServer>().LogEvent(eventName, parameterValue, parameterName);
        }

        protected void HideSoftKeyboard(View view)
        {
            var inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }
    }
}
