// Part of the device stand-in: Android's layout inflation. Reads the app's layout XML and builds the views, with the ids of
// the app's Resource class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace AndroidStandIn
{
    internal static class Inflater
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private static Dictionary<string, Type> fullNames;
        private static Dictionary<string, Type> shortNames;

        internal static View Inflate(Context context, int layoutId, ViewGroup root, bool attachToRoot)
        {
            var element = XDocument.Load(Device.Current.Table.LayoutFile(layoutId)).Root;
            if (element.Name.LocalName == "merge")
            {
                // Android also rejects a <merge /> root that has no root view to attach to, but it
                // throws InflateException rather than InvalidOperationException.
                if (root == null || !attachToRoot)
                    throw new InvalidOperationException("<merge /> needs a root to attach to");
                foreach (var child in element.Elements())
                    if (Build(context, child) is View view)
                        root.AddView(view);
                return root;
            }
            var built = Build(context, element);
            if (root != null && attachToRoot)
            {
                root.AddView(built);
                return root;
            }
            // When a root is given but attachToRoot is false, Android still gives the view layout
            // parameters made by that root; here the root is ignored.
            return built;
        }

        private static View Build(Context context, XElement element)
        {
            var tag = element.Name.LocalName;
            if (tag == "include")
            {
                var layout = Attribute(element, "layout", false);
                var included = Inflate(context, Device.Current.Table.IdOf("Layout", layout.Substring(layout.IndexOf('/') + 1)), null, false);
                Apply(included, element);
                return included;
            }
            // Android gives the parent focus for <requestFocus> and creates the fragment for
            // <fragment>; here both build nothing and are left out.
            if (tag == "requestFocus" || tag == "fragment")
                return null;
            var type = ViewType(tag) ?? throw new InvalidOperationException($"no view class '{tag}' for the layout");
            var view = (View)Activator.CreateInstance(type, context);
            Apply(view, element);
            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    if (Build(context, child) is View childView)
                        group.AddView(childView);
            return view;
        }

        private static string Attribute(XElement element, string name, bool android = true) =>
            (android ? element.Attribute(AndroidNs + name) : element.Attribute(name))?.Value;

        /// <summary>The attributes the stand-in reads; the others are ignored.</summary>
        private static void Apply(View view, XElement element)
        {
            var table = Device.Current.Table;
            if (Attribute(element, "id") is string id && id.Contains('/') && !id.StartsWith("@android:"))
                view.Id = table.IdOf("Id", id.Substring(id.IndexOf('/') + 1));
            if (Attribute(element, "visibility") is string visibility)
                view.Visibility = visibility switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            if (Attribute(element, "enabled") is string enabled)
                view.Enabled = enabled != "false";
            if (Attribute(element, "tag") is string tag)
                view.Tag = table.Resolve(tag);
            if (view is TextView text)
            {
                if (Attribute(element, "text") is string value)
                    text.Text = table.Resolve(value);
                if (Attribute(element, "hint") is string hint)
                    text.Hint = table.Resolve(hint);
                if (Attribute(element, "imeOptions") is string ime)
                    text.ImeOptions = ImeActionOf(ime);
                if (Attribute(element, "inputType") is string input)
                    text.InputType = input.Contains("numberPassword") ? Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberVariationPassword
                        : input.Contains("Password") ? Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword
                        : input.Contains("number") || input.Contains("phone") ? Android.Text.InputTypes.ClassNumber : Android.Text.InputTypes.ClassText;
            }
            if (view is ImageView image && Attribute(element, "src") is string src && src.StartsWith("@"))
                image.SetImageResource(table.IdOf("Drawable", src.Substring(src.IndexOf('/') + 1)));
        }

        /// <summary>The action named by android:imeOptions, or by the word given to "ime" (search, send, done, go, next).</summary>
        internal static ImeAction ImeActionOf(string name)
        {
            var word = name.Split('|')[0].Trim();
            if (word.StartsWith("action", StringComparison.OrdinalIgnoreCase))
                word = word.Substring(6);
            return Enum.TryParse<ImeAction>(word, true, out var action) ? action : ImeAction.Done;
        }

        /// <summary>A framework view by short name, any other by its full C# name (or, failing that, its class name).</summary>
        private static Type ViewType(string tag)
        {
            if (fullNames == null)
            {
                var views = new List<Type>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = assembly.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    views.AddRange(types.Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(new[] { typeof(Context) }) != null));
                }
                fullNames = views.GroupBy(t => t.FullName.Replace('+', '.'), StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
                shortNames = views.GroupBy(t => t.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.OrderBy(t => t.Namespace.StartsWith("Android.") ? 0 : 1).First(), StringComparer.OrdinalIgnoreCase);
            }
            if (fullNames.TryGetValue(tag, out var type))
                return type;
            foreach (var prefix in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                if (fullNames.TryGetValue(prefix + tag, out type))
                    return type;
            // Android finds an unqualified tag only under its framework packages; this last step
            // also finds any view class by its class name alone.
            return shortNames.TryGetValue(tag.Substring(tag.LastIndexOf('.') + 1), out type) ? type : null;
        }
    }
}
