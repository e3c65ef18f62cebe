// Stands in for Firebase Analytics and Firebase Crashlytics: each call writes a line to standard error.
using System;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        /// <summary>
        /// Each call makes a new instance, unlike Firebase, which gives back one shared instance.
        /// </summary>
        public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();

        public void LogEvent(string name, Bundle parameters) =>
            Console.Error.WriteLine($"analytics: {name} " + string.Join(", ", parameters?.Strings.Select(p => $"{p.Key}={p.Value}") ?? Enumerable.Empty<string>()));
    }
}

namespace Firebase.Crashlytics
{
    public sealed class FirebaseCrashlytics : Java.Lang.Object
    {
        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

        public void SetUserId(string identifier) => Console.Error.WriteLine($"crashlytics: user {identifier}");

        public void Log(string message) => Console.Error.WriteLine($"crashlytics: {message}");

        public void RecordException(Java.Lang.Throwable throwable) => Console.Error.WriteLine($"crashlytics: exception {throwable.InnerException?.GetType().Name ?? throwable.GetType().Name}: {throwable.Message}");
    }
}
