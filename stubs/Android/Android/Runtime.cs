// Stands in for Android.Runtime and Android.OS of Xamarin.Android: the few types the app names, and a Handler on the device's UI thread.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class Extensions
    {
        /// <summary>The object as the Java type asked for; every object here is already its managed type.</summary>
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : Java.Lang.Object => (T)instance;
    }

    /// <summary>Names the app's generated Resource class; the device finds the app's resource ids through it.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly System.Collections.Generic.Dictionary<string, string> Strings = new();

        public void PutString(string key, string value) => Strings[key] = value;
    }

    public static class Build
    {
        /// <summary>The stand-in device's maker (no emulator name).</summary>
        public static string Manufacturer => "AndroidStandIn";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        Q = 29
    }

    /// <summary>Posts work to the device's UI thread.</summary>
    public class Handler : Java.Lang.Object
    {
        public bool PostDelayed(Action action, long delayMillis)
        {
            AndroidStandIn.Device.Current.Ui.Post(action, delayMillis);
            return true;
        }
    }

    /// <summary>A window's token (the device has one window per activity).</summary>
    public interface IBinder
    {
    }
}
