// Stands in for Android.App: activities and their lifecycle (driven by the device), the application, dialogs, platform
// fragments and the attributes the app carries.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace Android.App
{
    public enum Result
    {
        FirstUser = 1,
        Canceled = 0,
        Ok = -1
    }

    public enum TrimMemory
    {
        UiHidden = 20,
        Background = 40,
        Complete = 80
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public string Icon { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Application : ContextWrapper
    {
        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>
        /// The handle and ownership are ignored here; in Xamarin.Android this constructor binds the
        /// object to its Java peer.
        /// </summary>
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        /// <summary>The running app's application object.</summary>
        public static Android.Content.Context Context => Device.Current.Application;

        public virtual void OnCreate() { }

        public virtual void OnTerminate() { }

        public virtual void OnTrimMemory(TrimMemory level) { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in Callbacks.ToArray())
                call(callback);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    /// <summary>A screen. The device creates it, drives its lifecycle and keeps it on its back stack.</summary>
    public class Activity : Android.Views.ContextThemeWrapper
    {
        private string title;

        public Activity()
        {
            Content = new Android.Widget.FrameLayout(this) { Id = Android.Resource.Id.Content };
            Window = new Window(this);
        }

        internal Android.Widget.FrameLayout Content { get; }

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        internal bool Stopped { get; set; }

        public string Title
        {
            get => title ?? Device.Current.LabelOf(GetType());
            set => title = value;
        }

        public Intent Intent { get; set; }

        public Window Window { get; }

        public IWindowManager WindowManager => new Android.Views.WindowManagerStandIn();

        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        public FragmentManager FragmentManager => new FragmentManager(this);

        public Application Application => Device.Current.Application;

        public bool IsFinishing { get; internal set; }

        /// <summary>The view that has the focus (the last one typed into or asked for it).</summary>
        public View CurrentFocus => Content.FindFocus();

        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));

        protected virtual void OnStart() => Application.Dispatch(c => c.OnActivityStarted(this));

        protected virtual void OnRestart() { }

        protected virtual void OnResume() => Application.Dispatch(c => c.OnActivityResumed(this));

        protected virtual void OnPause() => Application.Dispatch(c => c.OnActivityPaused(this));

        protected virtual void OnStop() => Application.Dispatch(c => c.OnActivityStopped(this));

        protected virtual void OnDestroy() => Application.Dispatch(c => c.OnActivityDestroyed(this));

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>
        /// The saved state is always null here, while Android passes the bundle saved earlier when
        /// it recreates an activity.
        /// </summary>
        internal void PerformCreate() => OnCreate(null);
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public View FindViewById(int id) => Content.FindViewById(id);

        /// <summary>Runs the action now on the UI thread, or posts it there from another thread.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Device.Current.Ui.IsCurrent)
                action();
            else
                Device.Current.Ui.Post(action);
        }

        public override void StartActivity(Intent intent) => Device.Current.StartActivity(this, intent, -1);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void StartActivityForResult(Intent intent, int requestCode) => Device.Current.StartActivity(this, intent, requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish() => Device.Current.Finish(this);
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons = new();
        internal readonly List<IDialogInterfaceOnDismissListener> DismissListeners = new();

        public Dialog(Android.Content.Context context)
        {
            // A context that is not an activity falls back to the top activity here; on Android a
            // dialog made on such a context fails when shown.
            Owner = context as Activity ?? Device.Current.Top;
            Window = new Window(Owner);
        }

        internal Activity Owner { get; }
        internal string TitleText { get; set; }
        internal View TitleView { get; set; }
        internal string Message { get; set; }
        internal View ContentView { get; set; }
        internal string[] Items { get; set; }
        internal EventHandler<DialogClickEventArgs> ItemsHandler { get; set; }
        internal bool Cancelable { get; private set; } = true;
        internal IDialogInterfaceOnCancelListener CancelListener { get; set; }
        internal bool Showing { get; private set; }

        public Window Window { get; }

        /// <summary>
        /// The feature is ignored and true is always given, while Android may return false, or
        /// throw once the content is set.
        /// </summary>
        public bool RequestWindowFeature(int featureId) => true;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void SetCanceledOnTouchOutside(bool cancel) { }

        public T FindViewById<T>(int id) where T : View => (ContentView?.FindViewById(id) ?? TitleView?.FindViewById(id)) as T;

        public void Show()
        {
            if (Showing)
                return;
            Showing = true;
            Device.Current.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            if (!Showing)
                return;
            Showing = false;
            Device.Current.Dialogs.Remove(this);
            foreach (var listener in DismissListeners.ToArray())
                listener.OnDismiss(this);
        }

        /// <summary>Back key or a tap outside: tells the cancel listener, then dismisses.</summary>
        internal void Cancel()
        {
            // Neither Cancelable nor the outside-touch setting is checked here, unlike Android,
            // where a dialog that is not cancelable ignores the back key and outside taps.
            CancelListener?.OnCancel(this);
            Dismiss();
        }

        /// <summary>A button or an item was tapped: its handler runs, then the dialog closes.</summary>
        internal void Click(int which)
        {
            var handler = which >= 0 ? ItemsHandler : Buttons.Find(b => b.Which == which).Handler;
            handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        internal AlertDialog(Android.Content.Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            private readonly Android.Content.Context context;
            private readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();

            public Builder(Android.Content.Context context) { this.context = context; }

            private Builder Step(Action<AlertDialog> step) { steps.Add(step); return this; }

            public Builder SetTitle(string title) => Step(d => d.TitleText = title);

            public Builder SetTitle(int titleId) => SetTitle(context.GetString(titleId));

            public Builder SetMessage(string message) => Step(d => d.Message = message);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Buttons.Add((text, -1, handler)));

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Buttons.Add((text, -2, handler)));

            public Builder SetItems(Java.Lang.ICharSequence[] items, EventHandler<DialogClickEventArgs> handler) =>
                Step(d => { d.Items = Array.ConvertAll(items, item => item?.ToString()); d.ItemsHandler = handler; });

            public Builder SetView(View view) => Step(d => d.ContentView = view);

            public Builder SetCancelable(bool cancelable) => Step(d => d.SetCancelable(cancelable));

            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => Step(d => d.CancelListener = listener);

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => Step(d => d.DismissListeners.Add(listener));

            public Builder SetCustomTitle(View view) => Step(d => d.TitleView = view);

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                foreach (var step in steps)
                    step(dialog);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    /// <summary>
    /// This has only a private constructor, unlike Android, whose public ones take a context, a
    /// date-set listener, a year, a month and a day.
    /// </summary>
    public class DatePickerDialog : AlertDialog
    {
        private DatePickerDialog(Android.Content.Context context) : base(context) { }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }

            public DateTime Date { get; }
        }
    }

    /// <summary>The platform (not AndroidX) fragment, as the base of DialogFragment.</summary>
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }

        public string GetString(int resId) => Activity.GetString(resId);

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnResume() { }

        public virtual void OnPause() { }
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener
    {
        public Dialog Dialog { get; private set; }

        /// <summary>Creates the dialog, puts the fragment's view in it, shows it and resumes the fragment.</summary>
        public void Show(FragmentTransaction transaction, string tag)
        {
            // Everything happens at once here and the tag is unused; Android commits the
            // transaction and creates and shows the dialog later, as the fragment's lifecycle
            // runs.
            Activity = transaction.Activity;
            Dialog = new Dialog(Activity);
            Dialog.DismissListeners.Add(this);
            Dialog.ContentView = OnCreateView(Activity.LayoutInflater, null, null);
            Dialog.Show();
            OnResume();
        }

        public void Dismiss() => Dialog?.Dismiss();

        /// <summary>
        /// Dismissal only pauses the fragment here; on Android it also removes the fragment, which
        /// then goes on to stop and be destroyed.
        /// </summary>
        public virtual void OnDismiss(IDialogInterface dialog) => OnPause();
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity activity;

        internal FragmentManager(Activity activity) { this.activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal FragmentTransaction(Activity activity) { Activity = activity; }

        internal Activity Activity { get; }
    }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>This machine's memory as the runtime sees it.</summary>
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            // Figures come from the .NET garbage collector's view of the machine, not the device
            // memory Android reports; free memory is the total less the load, and never below
            // zero.
            var info = GC.GetGCMemoryInfo();
            outInfo.TotalMem = info.TotalAvailableMemoryBytes;
            outInfo.AvailMem = Math.Max(0, info.TotalAvailableMemoryBytes - info.MemoryLoadBytes);
        }

        public class MemoryInfo : Java.Lang.Object
        {
            public long TotalMem { get; set; }

            public long AvailMem { get; set; }
        }
    }
}
