// The device stand-in: the phone the app runs on. It keeps the back stack of activities and drives their lifecycle on one
// UI thread, takes console commands, waits until the app is idle and prints the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace AndroidStandIn
{
    /// <summary>
    /// Runs an app: <c>new Device(application)</c>, then <see cref="Start"/> and <see cref="Execute"/> (each returns the
    /// printed screen), or <see cref="Run"/> to read commands from a reader. One device runs at a time in a process.
    /// </summary>
    public sealed partial class Device : IDisposable
    {
        private readonly List<Entry> stack = new List<Entry>();
        private readonly List<string> crashes = new List<string>();
        private readonly Type launcher;
        private int version;
        private bool settling;
        private static int httpInFlight;

        /// <param name="application">The app's Application object (made by its (IntPtr, JniHandleOwnership) constructor).</param>
        /// <param name="launcher">The first activity; by default the one marked [Activity(MainLauncher = true)].</param>
        /// <param name="resourcesFolder">Where the app's Resources were copied; by default Resources beside the program.</param>
        public Device(Application application, Type launcher = null, string resourcesFolder = null)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            var appAssembly = application.GetType().Assembly;
            this.launcher = launcher ?? appAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new ArgumentException("no activity is marked [Activity(MainLauncher = true)]");
            Table = new ResourceTable(appAssembly, resourcesFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources"));
            Resources = new Android.Content.Res.Resources(Table);
            PackageName = appAssembly.GetName().Name.ToLowerInvariant();
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            ApplicationLabel = (string)manifest.Root.Element("application")?.Attribute(XName.Get("label", "http://schemas.android.com/apk/res/android"));
            Current = this;
            // The phone's locale.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            Ui = new UiThread(Crash);
        }

        /// <summary>The device the app runs on.</summary>
        internal static Device Current { get; private set; }

        /// <summary>How long one command may keep the app busy before the screen is printed anyway.</summary>
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>True once the last screen has closed or "quit" was given.</summary>
        public bool Closed { get; private set; }

        internal UiThread Ui { get; }
        internal Application Application { get; }
        internal ResourceTable Table { get; }
        internal Android.Content.Res.Resources Resources { get; }
        internal string PackageName { get; }
        /// <summary>The application's label in its manifest (AndroidManifest.xml beside the program).</summary>
        internal string ApplicationLabel { get; }
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        internal readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new();
        internal readonly Dictionary<string, Permission> Permissions = new Dictionary<string, Permission>();
        internal readonly List<string> Intents = new List<string>();
        /// <summary>What waits for the next print of the screen (on the UI thread).</summary>
        internal readonly List<Action> AfterPrint = new List<Action>();
        internal Google.Android.Material.Snackbar.Snackbar Snackbar { get; set; }
        internal string Loading { get; set; }
        internal bool Connected { get; private set; } = true;
        internal MWBarcodeScanner.Scanner Scanner { get; set; }
        internal event EventHandler<bool> ConnectivityChanged;

        /// <summary>The activity on top (the one shown), if the top is a screen of the app.</summary>
        internal Activity Top => stack.LastOrDefault(e => !e.Finishing)?.Activity;

        /// <summary>Creates the application and opens the launcher activity; returns the first screen.</summary>
        public string Start()
        {
            Ui.Post(() =>
            {
                Safely(Application.OnCreate);
                Launch(null, new Intent(Application, launcher), -1);
            });
            return Settle();
        }

        /// <summary>Reads commands, one a line, and writes each screen, until "quit", the end of input or the app closing.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            output.WriteLine(Start());
            string line;
            while (!Closed && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                output.WriteLine("> " + line.Trim());
                output.WriteLine(Execute(line));
                output.Flush();
            }
        }

        internal static void HttpStarted() => Interlocked.Increment(ref httpInFlight);

        internal static void HttpEnded() => Interlocked.Decrement(ref httpInFlight);

        /// <summary>
        /// Waits until no UI work is due, none runs, no HTTP request is in flight and the app's background work has stopped
        /// using the processor (for a short while in a row).
        /// </summary>
        private void WaitIdle()
        {
            var deadline = DateTime.UtcNow + IdleTimeout;
            var quiet = 0;
            var process = System.Diagnostics.Process.GetCurrentProcess();
            var used = process.TotalProcessorTime;
            while (quiet < 10 && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(10);
                process.Refresh();
                var now = process.TotalProcessorTime;
                var working = now - used > TimeSpan.FromMilliseconds(2);
                used = now;
                quiet = Ui.IsIdle && Volatile.Read(ref httpInFlight) == 0 && !working ? quiet + 1 : 0;
            }
        }

        /// <summary>
        /// Idle wait, a layout pass (lists build their rows), idle wait, then the screen. Binding a row may start work that
        /// changes a list again (a "show more" row loads the next page), so the passes repeat, a few at most, until the
        /// lists stand.
        /// </summary>
        private string Settle()
        {
            WaitIdle();
            for (var pass = 0; pass == 0 || (pass < 10 && Ui.Send(ListsChanged)); pass++)
            {
                Ui.Send(() => { LayoutPass(); return 0; });
                WaitIdle();
            }
            return Ui.Send(() =>
            {
                var screen = Screen();
                foreach (var action in AfterPrint.ToArray())
                    action();
                AfterPrint.Clear();
                return screen;
            });
        }

        private bool ListsChanged() =>
            AllViews().Any(v => v is Android.Widget.AdapterView { Dirty: true } || v is AndroidX.RecyclerView.Widget.RecyclerView { Dirty: true });

        internal void Crash(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
                e = e.InnerException;
            lock (crashes)
                crashes.Add($"{e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine("app exception: " + e);
        }

        /// <summary>An activity's label, or the application's when it has none of its own.</summary>
        internal string LabelOf(Type type) => type.GetCustomAttribute<ActivityAttribute>()?.Label ?? ApplicationLabel;

        private sealed class Entry
        {
            internal Activity Activity;
            internal string Outside;
            internal Entry Caller;
            internal int RequestCode = -1;
            internal bool Finishing;
            internal Life Life;
            internal bool WasStopped;
            internal readonly List<(int Code, Result Result, Intent Data)> Results = new();
        }

        private enum Life
        {
            Destroyed = -1,
            New = 0,
            Created = 1,
            Started = 2,
            Resumed = 3
        }

        private Entry EntryOf(Activity activity) => stack.LastOrDefault(e => e.Activity == activity);

        /// <summary>Starts a screen of the app, or hands an intent for a browser, dialler or e-mail to the "outside" of the app.</summary>
        internal void StartActivity(Activity from, Intent intent, int requestCode)
        {
            if (!Ui.IsCurrent)
            {
                Ui.Post(() => StartActivity(from, intent, requestCode));
                return;
            }
            Launch(from, intent, requestCode);
        }

        private void Launch(Activity from, Intent intent, int requestCode)
        {
            var caller = from != null ? EntryOf(from) : stack.LastOrDefault(e => !e.Finishing);
            Entry entry;
            if (intent.Component == null)
            {
                var target = Outside(intent);
                Intents.Add(target);
                entry = new Entry { Outside = target };
            }
            else
            {
                if (!typeof(Activity).IsAssignableFrom(intent.Component))
                    throw new ArgumentException($"{intent.Component.Name} is no activity");
                if (intent.Flags.HasFlag(ActivityFlags.NewTask) && intent.Flags.HasFlag(ActivityFlags.ClearTask))
                    stack.ForEach(e => MarkFinishing(e));
                else if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && stack.FindLastIndex(e => !e.Finishing && e.Activity?.GetType() == intent.Component) is var index && index >= 0)
                    stack.Skip(index).ToList().ForEach(e => MarkFinishing(e));
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                entry = new Entry { Activity = activity };
            }
            entry.Caller = caller;
            entry.RequestCode = requestCode;
            stack.Add(entry);
            version++;
            Reconcile();
        }

        private static string Outside(Intent intent)
        {
            var data = intent.Data?.ToString() ?? string.Empty;
            if (data.StartsWith("tel:", StringComparison.OrdinalIgnoreCase))
                return "phone " + data.Substring(4);
            if (data.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
                return "e-mail " + data.Substring(7);
            if (data.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || data.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return "browser " + data;
            throw new ActivityNotFoundException($"No Activity found to handle Intent {{ act={intent.Action} dat={data} }}");
        }

        internal void Finish(Activity activity)
        {
            if (!Ui.IsCurrent)
            {
                Ui.Post(() => Finish(activity));
                return;
            }
            var entry = EntryOf(activity);
            if (entry == null || entry.Finishing)
                return;
            MarkFinishing(entry, activity.ResultCode, activity.ResultData);
            Reconcile();
        }

        private void MarkFinishing(Entry entry, Result result = Result.Canceled, Intent data = null)
        {
            if (entry.Finishing)
                return;
            entry.Finishing = true;
            if (entry.Activity != null)
                entry.Activity.IsFinishing = true;
            if (entry.RequestCode >= 0 && entry.Caller != null && !entry.Caller.Finishing)
                entry.Caller.Results.Add((entry.RequestCode, result, data));
            version++;
        }

        /// <summary>
        /// Brings every activity to the state its place asks for: the others paused, the top one resumed (results first),
        /// then the others stopped, and the finishing ones (and covered NoHistory ones) destroyed. Repeats while the
        /// lifecycle methods change the stack.
        /// </summary>
        private void Reconcile()
        {
            if (settling)
                return;
            settling = true;
            try
            {
                int seen;
                do
                {
                    seen = version;
                    var top = stack.LastOrDefault(e => !e.Finishing);
                    foreach (var entry in stack.Where(e => e != top && e.Life > Life.Started).ToList())
                        Bring(entry, Life.Started);
                    if (top?.Activity != null)
                        Bring(top, Life.Resumed);
                    if (seen != version)
                        continue;
                    for (var i = stack.Count - 1; i >= 0; i--)
                    {
                        var entry = stack[i];
                        if (entry == top)
                            continue;
                        if (!entry.Finishing && entry.Life >= Life.Resumed - 1 && entry.Activity?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true && stack.IndexOf(top) > i)
                            MarkFinishing(entry);
                        if (entry.Finishing || entry.Life > Life.Created)
                            Bring(entry, entry.Finishing ? Life.Destroyed : Life.Created);
                        if (entry.Finishing)
                            stack.Remove(entry);
                    }
                }
                while (seen != version);
                if (stack.Count == 0)
                    Closed = true;
            }
            finally
            {
                settling = false;
            }
        }

        private void Bring(Entry entry, Life target)
        {
            var activity = entry.Activity;
            if (activity == null)
            {
                entry.Life = target;
                return;
            }
            var start = version;
            while (entry.Life != target)
            {
                if (target > entry.Life && (entry.Finishing || version != start))
                    return;
                switch (entry.Life)
                {
                    case Life.New when target > Life.New:
                        entry.Life = Life.Created;
                        Safely(activity.PerformCreate);
                        break;
                    case Life.New:
                        entry.Life = Life.Destroyed;
                        break;
                    case Life.Created when target > Life.Created:
                        entry.Life = Life.Started;
                        if (entry.WasStopped)
                            Safely(activity.PerformRestart);
                        Safely(activity.PerformStart);
                        break;
                    case Life.Created:
                        entry.Life = Life.Destroyed;
                        Safely(activity.PerformDestroy);
                        Dialogs.RemoveAll(d => d.Owner == activity);
                        if (Scanner?.Activity == activity)
                            Scanner = null;
                        break;
                    case Life.Started when target > Life.Started:
                        foreach (var (code, result, data) in entry.Results.ToList())
                            Safely(() => activity.PerformActivityResult(code, result, data));
                        entry.Results.Clear();
                        entry.Life = Life.Resumed;
                        Safely(activity.PerformResume);
                        break;
                    case Life.Started:
                        entry.Life = Life.Created;
                        entry.WasStopped = true;
                        Safely(activity.PerformStop);
                        break;
                    case Life.Resumed:
                        entry.Life = Life.Started;
                        Safely(activity.PerformPause);
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>A lifecycle method that throws is reported on the screen; the device goes on with the next step.</summary>
        private void Safely(Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                Crash(e);
            }
        }

        /// <summary>Shows the permission dialog for the activity; the answer goes to its OnRequestPermissionsResult.</summary>
        internal void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            void Answer(Permission answer)
            {
                foreach (var permission in permissions)
                    Permissions[permission] = answer;
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => answer).ToArray());
            }
            var names = string.Join(", ", permissions.Select(p => p.Substring(p.LastIndexOf('.') + 1).ToLowerInvariant()));
            new AlertDialog.Builder(activity)
                .SetMessage($"Allow {PackageName} to use: {names}?")
                .SetPositiveButton("Allow", (s, e) => Answer(Permission.Granted))
                .SetNegativeButton("Deny", (s, e) => Answer(Permission.Denied))
                .SetOnCancelListener(new Refusal(() => Answer(Permission.Denied)))
                .Show();
        }

        /// <summary>The back key on the permission dialog refuses.</summary>
        private sealed class Refusal : Java.Lang.Object, IDialogInterfaceOnCancelListener
        {
            private readonly Action refuse;

            internal Refusal(Action refuse) { this.refuse = refuse; }

            public void OnCancel(IDialogInterface dialog) => refuse();
        }

        /// <summary>Every view of the top screen and its dialogs (for focus).</summary>
        internal IEnumerable<View> AllViews()
        {
            IEnumerable<View> Walk(View view) => view == null ? Enumerable.Empty<View>() : new[] { view }.Concat(view.ShownChildren.SelectMany(Walk));
            var roots = new List<View>();
            if (Top != null)
                roots.Add(Top.Content);
            roots.AddRange(Dialogs.SelectMany(d => new[] { d.TitleView, d.ContentView }));
            return roots.SelectMany(Walk);
        }

        private void LayoutPass()
        {
            Top?.Content.Layout();
            foreach (var dialog in Dialogs.Where(d => d.Owner == Top).ToList())
            {
                dialog.TitleView?.Layout();
                dialog.ContentView?.Layout();
            }
        }

        private void SetConnected(bool connected)
        {
            if (Connected == connected)
                return;
            Connected = connected;
            ConnectivityChanged?.Invoke(this, connected);
        }

        public void Dispose()
        {
            Closed = true;
            Ui.Dispose();
            if (Current == this)
                Current = null;
        }
    }
}
