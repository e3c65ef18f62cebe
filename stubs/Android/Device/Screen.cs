// Part of the device stand-in: the screen printed as text (the activity and its title, the shown views by id name, list
// rows, dialogs, loading, snackbar, intents handed outside the app, and the app's exceptions).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    public sealed partial class Device
    {
        private string Screen()
        {
            var text = new StringBuilder();
            var top = stack.LastOrDefault(e => !e.Finishing);
            if (top == null)
                text.AppendLine("== the app has closed");
            else if (top.Outside != null)
                text.AppendLine($"== outside the app: {top.Outside}");
            else
            {
                var activity = top.Activity;
                var up = activity is AndroidX.AppCompat.App.AppCompatActivity compat && compat.SupportActionBar.HomeAsUp ? " [up]" : "";
                text.AppendLine($"== {activity.GetType().Name} \"{activity.Title}\"{up}");
                foreach (var child in activity.Content.ShownChildren)
                    Print(text, child, 1);
                foreach (var dialog in Dialogs.Where(d => d.Owner == activity))
                {
                    text.AppendLine("-- dialog");
                    if (dialog.TitleText != null)
                        text.AppendLine($"  title \"{dialog.TitleText}\"");
                    if (dialog.TitleView != null)
                        Print(text, dialog.TitleView, 1);
                    if (dialog.Message != null)
                        text.AppendLine($"  message \"{dialog.Message.Replace("\n", "\\n")}\"");
                    if (dialog.ContentView != null)
                        Print(text, dialog.ContentView, 1);
                    for (var i = 0; i < (dialog.Items?.Length ?? 0); i++)
                        text.AppendLine($"  #{i} \"{dialog.Items[i]}\"");
                    if (dialog.Buttons.Count > 0)
                        text.AppendLine("  " + string.Join(" ", dialog.Buttons.OrderBy(b => b.Which).Select(b => $"[{b.Text}]")));
                }
                if (Scanner?.Activity == activity)
                    text.AppendLine("-- camera scanning");
                if (Snackbar?.Activity == activity)
                    text.AppendLine($"-- snackbar \"{Snackbar.Text}\"" + (Snackbar.ActionText != null ? $" [{Snackbar.ActionText}]" : ""));
            }
            if (Loading != null)
                text.AppendLine($"-- loading \"{Loading}\"");
            foreach (var intent in Intents)
                text.AppendLine($"-- intent {intent}");
            Intents.Clear();
            lock (crashes)
            {
                foreach (var crash in crashes)
                    text.AppendLine($"!! app exception {crash}");
                crashes.Clear();
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>A shown view on one line (if it has an id name or shows text), then its children; list rows as #N.</summary>
        private void Print(StringBuilder text, View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
                return;
            var name = Table.NameOf(view.Id);
            var shown = name != null || !string.IsNullOrEmpty(view.ShownText) || view is AdapterView || view is AndroidX.RecyclerView.Widget.RecyclerView;
            if (shown)
                text.AppendLine($"{new string(' ', depth * 2)}{name ?? "-"} {view.GetType().Name}{view.Describe()}");
            var childDepth = shown ? depth + 1 : depth;
            var rows = view is AdapterView || view is AndroidX.RecyclerView.Widget.RecyclerView;
            var index = 0;
            foreach (var child in view.ShownChildren)
            {
                if (rows)
                {
                    text.AppendLine($"{new string(' ', childDepth * 2)}#{index++}");
                    Print(text, child, childDepth + 1);
                }
                else
                    Print(text, child, childDepth);
            }
        }
    }
}
