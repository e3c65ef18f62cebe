// Part of the device stand-in: the console's commands (tap, type, ime, item, back, up, scan, offline/online, start, screen,
// wait, quit), carried out on the UI thread as a person's touches would be.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Tabs;

namespace AndroidStandIn
{
    public sealed partial class Device
    {
        /// <summary>Carries out one command and returns the screen after it (or the one line saying why it could not).</summary>
        public string Execute(string command)
        {
            if (Closed)
                return "the app has closed";
            var line = command.Trim();
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string refusal;
            switch (verb)
            {
                case "quit":
                    Closed = true;
                    return "bye";
                case "screen":
                    return Settle();
                case "wait":
                    if (!int.TryParse(rest, out var millis) || millis < 0)
                        return "wait needs a number of milliseconds";
                    Thread.Sleep(millis);
                    return Settle();
                case "scan":
                    refusal = Scan(rest);
                    break;
                case "offline":
                case "online":
                    Ui.Send(() => { SetConnected(verb == "online"); return 0; });
                    refusal = null;
                    break;
                case "start":
                    refusal = Ui.Send(() => StartByName(rest));
                    break;
                case "tap":
                case "type":
                case "ime":
                case "item":
                case "back":
                case "up":
                    refusal = Ui.Send(() => Touch(verb, rest));
                    break;
                default:
                    return $"unknown command '{verb}' (tap, type, ime, item, back, up, scan, offline, online, start, screen, wait, quit)";
            }
            return refusal ?? Settle();
        }

        /// <summary>Starts an activity of the app by its class name (full or short) in a new task, as the activity manager does.</summary>
        private string StartByName(string name)
        {
            var type = Application.GetType().Assembly.GetTypes()
                .FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == name || t.Name == name));
            if (type == null)
                return $"no activity '{name}' in the app";
            Launch(null, new Android.Content.Intent(Application, type).AddFlags(Android.Content.ActivityFlags.NewTask), -1);
            return null;
        }

        /// <summary>A touch on the screen; returns why it could not be done, or null.</summary>
        private string Touch(string verb, string rest)
        {
            try
            {
                var top = stack.LastOrDefault(e => !e.Finishing);
                if (top == null)
                    return "no screen of the app is shown";
                if (verb == "back")
                    return Back();
                if (top.Outside != null)
                    return "the app is not shown ('back' returns to it)";
                if (Loading != null)
                    return $"the screen is busy (loading \"{Loading}\")";
                if (verb == "up")
                    return Up();
                if (verb == "tap" && rest.StartsWith("\""))
                    return TapText(rest.Trim('"'));
                var space = rest.IndexOf(' ');
                var target = space < 0 ? rest : rest.Substring(0, space);
                var argument = space < 0 ? string.Empty : rest.Substring(space + 1);
                if (target.Length == 0)
                    return $"{verb} needs a view id";
                var found = Find(target, out var view);
                if (found != null)
                    return found;
                switch (verb)
                {
                    case "tap":
                        Tap(view);
                        return null;
                    case "type":
                        return TypeInto(view, argument, target);
                    case "ime":
                        if (view is not TextView field)
                            return $"{target} is no text field";
                        field.PerformEditorAction(argument.Length > 0 ? Inflater.ImeActionOf(argument) : field.ImeOptions);
                        return null;
                    default:
                        return ClickItem(view, argument, target);
                }
            }
            catch (Exception e)
            {
                Crash(e);
                return null;
            }
        }

        private string Back()
        {
            var top = stack.LastOrDefault(e => !e.Finishing);
            if (top?.Outside != null)
            {
                MarkFinishing(top);
                Reconcile();
                return null;
            }
            var dialog = Dialogs.LastOrDefault(d => d.Owner == Top);
            if (dialog != null)
            {
                if (dialog.Cancelable)
                    dialog.Cancel();
                return null;
            }
            if (Loading != null)
                return null;
            Top.OnBackPressed();
            return null;
        }

        private string Up()
        {
            if (Top is not AndroidX.AppCompat.App.AppCompatActivity compat || !compat.SupportActionBar.HomeAsUp)
                return "no Up button on this screen";
            Top.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home));
            return null;
        }

        /// <summary>The views a touch can reach: the front dialog only, or the screen and its snackbar.</summary>
        private List<View> Touchable()
        {
            var dialog = Dialogs.LastOrDefault(d => d.Owner == Top);
            var roots = dialog != null ? new[] { dialog.TitleView, dialog.ContentView } : new[] { Top.Content, Snackbar?.Activity == Top ? Snackbar.View : null };
            return roots.Where(r => r != null).SelectMany(Shown).ToList();
        }

        private static IEnumerable<View> Shown(View view) =>
            view.Visibility != ViewStates.Visible ? Enumerable.Empty<View>() : new[] { view }.Concat(view.ShownChildren.SelectMany(Shown));

        /// <summary>The N-th (from 0) shown view with the id name "ID" or "ID#N".</summary>
        private string Find(string target, out View view)
        {
            view = null;
            var hash = target.LastIndexOf('#');
            var name = hash < 0 ? target : target.Substring(0, hash);
            var index = 0;
            if (hash >= 0 && !int.TryParse(target.Substring(hash + 1), out index))
                return $"bad index in '{target}'";
            if (Table.ViewId(name) == 0)
                return $"unknown id '{name}'";
            var matches = Touchable().Where(v => string.Equals(Table.NameOf(v.Id), name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count == 0)
                return $"no view '{name}' on the screen";
            if (index < 0 || index >= matches.Count)
                return $"only {matches.Count} views '{name}' on the screen";
            view = matches[index];
            return null;
        }

        /// <summary>The touch goes to the view, or to the nearest parent that takes clicks; a list row tells its list.</summary>
        private static void Tap(View view)
        {
            for (var current = view; current != null; current = current.Parent)
            {
                if (current.HandlesClick)
                {
                    current.PerformClick();
                    return;
                }
                if (current.Parent is AdapterView list)
                {
                    list.ClickRow(list.Rows.FindIndex(r => r.View == current));
                    return;
                }
            }
        }

        private string TapText(string text)
        {
            bool Same(string shown) => string.Equals(shown?.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase);
            var dialog = Dialogs.LastOrDefault(d => d.Owner == Top);
            if (dialog != null)
            {
                var button = dialog.Buttons.FirstOrDefault(b => Same(b.Text));
                if (button.Text != null)
                {
                    dialog.Click(button.Which);
                    return null;
                }
                var item = Array.FindIndex(dialog.Items ?? Array.Empty<string>(), Same);
                if (item >= 0)
                {
                    dialog.Click(item);
                    return null;
                }
            }
            var views = Touchable();
            foreach (var tabs in views.OfType<TabLayout>())
                if (tabs.Tabs.FirstOrDefault(t => Same(t.Text)) is TabLayout.Tab tab)
                {
                    tabs.Select(tab);
                    return null;
                }
            if (views.FirstOrDefault(v => Same(v.ShownText)) is View view)
            {
                Tap(view);
                return null;
            }
            foreach (var web in views.OfType<Android.Webkit.WebView>())
                foreach (var link in web.Links)
                    if (Same(link.Text))
                    {
                        web.Follow(link.Url);
                        return null;
                    }
            foreach (var field in views.OfType<TextView>())
                foreach (var link in field.Links)
                    if (Same(link.Text))
                    {
                        link.Span.OnClick(field);
                        return null;
                    }
            return $"nothing showing \"{text}\" on the screen";
        }

        private static string TypeInto(View view, string text, string target)
        {
            if (view is DatePicker picker)
            {
                if (!DateTime.TryParse(text, out var date))
                    return $"'{text}' is no date";
                // The date is set on the picker directly and only its date part is kept; no
                // calendar is opened or scrolled as a person would do on a phone.
                picker.DateTime = date.Date;
                return null;
            }
            if (view is not EditText field)
                return $"{target} is no text field";
            if (!field.Enabled)
                return $"{target} is disabled";
            field.RequestFocus();
            // The whole text goes in at once and replaces what the field held, with the cursor
            // moved to its end; a person typing on a phone would add key by key at the cursor
            // instead.
            field.Text = text;
            field.SetSelection(text.Length, text.Length);
            return null;
        }

        private static string ClickItem(View view, string argument, string target)
        {
            if (!int.TryParse(argument, out var position))
                return "item needs a list id and a row number";
            switch (view)
            {
                case AdapterView list when position >= 0 && position < list.Rows.Count:
                    list.ClickRow(position);
                    return null;
                case RecyclerView recycler when position >= 0 && position < recycler.Holders.Count:
                    Tap(recycler.Holders[position].ItemView);
                    return null;
                case AdapterView:
                case RecyclerView:
                    return $"{target} has no row {position}";
                default:
                    return $"{target} is no list";
            }
        }
    }
}
