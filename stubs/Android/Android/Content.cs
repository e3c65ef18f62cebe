// Stands in for Android.Content (Context, Intent, receivers, dialog interfaces), Android.Content.PM and Android.Content.Res as the app uses them.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using AndroidStandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        internal const string ActivityService = "activity";
        public const string InputMethodService = "input_method";

        public string GetString(int resId) => Resources.GetString(resId);

        public Resources Resources => Device.Current.Resources;

        public string PackageName => Device.Current.PackageName;

        public PackageManager PackageManager => new PackageManager();

        /// <summary>Starts an app screen, or hands a browser, dialler or e-mail intent to the device.</summary>
        public virtual void StartActivity(Intent intent) => Device.Current.StartActivity(this as Android.App.Activity, intent, -1);

        /// <summary>
        /// Only these three names give a service here and any other gives null, where Android also
        /// serves names such as location or notification.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            ConnectivityService => new Android.Net.ConnectivityManager(),
            ActivityService => new Android.App.ActivityManager(),
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            _ => null
        };

        /// <summary>
        /// This always returns null here; Android returns the last sticky broadcast that matches
        /// the filter, if there is one.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.Current.Receivers.Add((receiver, filter));
            return null;
        }
    }

    public class ContextWrapper : Context
    {
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        internal const string ActionDial = "android.intent.action.DIAL";
        internal const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionScreenOff = "android.intent.action.SCREEN_OFF";

        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(Context packageContext, Type type) { Component = type; }

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        internal string Action { get; }

        internal Type Component { get; }

        internal Android.Net.Uri Data { get; private set; }

        internal ActivityFlags Flags { get; private set; }

        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }

        public Intent PutExtra(string name, bool value) { Extras[name] = value; return this; }

        public Intent PutExtra(string name, int value) { Extras[name] = value; return this; }

        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var value) ? value as string : null;

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.TryGetValue(name, out var value) && value is bool b ? b : defaultValue;

        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Action = action; }

        internal string Action { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IDialogInterface
    {
        void Dismiss();
    }

    public interface IDialogInterfaceOnCancelListener
    {
        void OnCancel(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnKeyListener
    {
        bool OnKey(IDialogInterface dialog, Android.Views.Keycode keyCode, Android.Views.KeyEvent e);
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        ClearTask = 0x00008000
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Locale = 0x4,
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The app's version, from its assembly.</summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var version = Device.Current.Application.GetType().Assembly.GetName().Version ?? new Version(1, 0);
            return new PackageInfo { VersionName = $"{version.Major}.{version.Minor}.{Math.Max(0, version.Build)}", VersionCode = Math.Max(1, version.Revision) };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Portrait = 1,
        Landscape = 2
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// This is always portrait here, whatever way the device is turned.
        /// </summary>
        public Orientation Orientation => Orientation.Portrait;
    }

    /// <summary>A colour as a view holds it; null is the view's own default.</summary>
    public class ColorStateList : Java.Lang.Object
    {
        internal ColorStateList(int? color) { Color = color; }

        internal int? Color { get; }
    }

    /// <summary>The app's strings, colours and dimensions from its Resources/values.</summary>
    public class Resources : Java.Lang.Object
    {
        internal Resources(ResourceTable table) { Table = table; }

        internal ResourceTable Table { get; }

        public string GetString(int id) => Table.GetString(id);

        public int GetDimensionPixelSize(int id) => Table.GetDimensionPixelSize(id, DisplayMetrics.Density);

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();
    }
}

namespace Android.Content
{
    /// <summary>No app or outside program takes the intent.</summary>
    public class ActivityNotFoundException : Java.Lang.Throwable
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}
