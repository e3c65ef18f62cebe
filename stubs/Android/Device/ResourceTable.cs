// Part of the device stand-in: the app's resources (Android's resource table): ids and names from the app's generated
// Resource class (found through ResourceDesignerAttribute), values from Resources/values/*.xml, layouts from Resources/layout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace AndroidStandIn
{
    internal sealed class ResourceTable
    {
        private readonly Dictionary<int, (string Kind, string Name)> byId = new();
        private readonly Dictionary<(string Kind, string Name), int> byName = new();
        private readonly Dictionary<(string Kind, string Name), string> values = new();

        internal ResourceTable(Assembly appAssembly, string folder)
        {
            Folder = folder;
            var designer = FindResourceClass(appAssembly);
            if (designer != null)
                foreach (var nested in designer.GetNestedTypes())
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                        if (field.FieldType == typeof(int) && field.GetValue(null) is int id)
                        {
                            var key = (nested.Name, field.Name);
                            byName[key] = id;
                            byId.TryAdd(id, key);
                        }
            var valuesFolder = Path.Combine(folder, "values");
            if (Directory.Exists(valuesFolder))
                foreach (var file in Directory.GetFiles(valuesFolder, "*.xml"))
                    foreach (var element in XDocument.Load(file).Root.Elements())
                        if (element.Attribute("name") is XAttribute name)
                            values[(KindOf(element.Name.LocalName), name.Value)] = element.Value;
        }

        /// <summary>The folder the app's Resources were copied to.</summary>
        internal string Folder { get; }

        private static Type FindResourceClass(Assembly appAssembly)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Prepend(appAssembly).Where(a => a != null);
            foreach (var assembly in assemblies)
                foreach (var attribute in assembly.GetCustomAttributes<Android.Runtime.ResourceDesignerAttribute>())
                    if (attribute.IsApplication && assembly.GetType(attribute.FullName) is Type type)
                        return type;
            return null;
        }

        private static string KindOf(string element) => element switch
        {
            "string" => "String",
            "color" => "Color",
            "dimen" => "Dimension",
            _ => element
        };

        internal string NameOf(int id) => byId.TryGetValue(id, out var entry) ? entry.Name : null;

        internal string KindOfId(int id) => byId.TryGetValue(id, out var entry) ? entry.Kind : null;

        internal int IdOf(string kind, string name) => byName.TryGetValue((kind, name), out var id) ? id : 0;

        /// <summary>The id of an id name, case-insensitively as a fallback.</summary>
        internal int ViewId(string name)
        {
            if (byName.TryGetValue(("Id", name), out var id))
                return id;
            return byName.FirstOrDefault(pair => pair.Key.Kind == "Id" && string.Equals(pair.Key.Name, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        internal string LayoutFile(int layoutId)
        {
            var name = byId.TryGetValue(layoutId, out var entry) && entry.Kind == "Layout" ? entry.Name : null;
            if (name == null)
                throw new InvalidOperationException($"0x{layoutId:x8} is no layout of the app's Resource class");
            var folder = Path.Combine(Folder, "layout");
            var path = Path.Combine(folder, name + ".xml");
            if (!File.Exists(path) && Directory.Exists(folder))
                path = Directory.GetFiles(folder, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) ?? path;
            if (!File.Exists(path))
                throw new FileNotFoundException($"layout {name} not found", path);
            return path;
        }

        /// <summary>A string resource; for a drawable id the file path, as Android's getString gives it.</summary>
        internal string GetString(int id)
        {
            if (!byId.TryGetValue(id, out var entry))
                throw new InvalidOperationException($"0x{id:x8} is no resource of the app");
            if (entry.Kind == "Drawable")
                return DrawableFile(entry.Name);
            return Value("String", entry.Name);
        }

        internal string Value(string kind, string name)
        {
            if (!values.TryGetValue((kind, name), out var value))
                throw new InvalidOperationException($"no {kind.ToLowerInvariant()} value '{name}' in {Path.Combine(Folder, "values")}");
            return Resolve(value);
        }

        /// <summary>A literal or @string/@color/@dimen reference, with Android's string escapes undone.</summary>
        internal string Resolve(string value)
        {
            if (value == null)
                return null;
            var trimmed = value.Trim();
            if (trimmed.StartsWith("@") && trimmed.Contains('/') && !trimmed.StartsWith("@android:"))
            {
                var kind = trimmed.Substring(1, trimmed.IndexOf('/') - 1).TrimStart('+');
                var name = trimmed.Substring(trimmed.IndexOf('/') + 1);
                if (kind == "drawable" || kind == "mipmap")
                    return DrawableFile(name);
                return Value(KindOf(kind), name);
            }
            if (value.Length > 1 && value.StartsWith("\"") && value.EndsWith("\""))
                value = value.Substring(1, value.Length - 2);
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Replace("\\?", "?");
        }

        internal string DrawableFile(string name)
        {
            var folder = Path.Combine(Folder, "drawable");
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                : null;
            return "res/drawable/" + (file != null ? Path.GetFileName(file) : name + ".png");
        }

        /// <summary>An app colour, or the platform's transparent (the only framework colour the app names).</summary>
        internal int GetColor(int id) => id == Android.Resource.Color.Transparent ? 0 : ParseColor(Value("Color", NameOf(id)));

        internal static int ParseColor(string text)
        {
            if (text == null || !text.StartsWith("#"))
                return 0;
            var hex = text.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6)
                hex = "FF" + hex;
            return unchecked((int)uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        /// <summary>A dimension in pixels at the device's density.</summary>
        internal int GetDimensionPixelSize(int id, float density)
        {
            var text = Value("Dimension", NameOf(id)).Trim();
            var unit = new string(text.SkipWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            var number = float.Parse(text.Substring(0, text.Length - unit.Length), CultureInfo.InvariantCulture);
            // Every unit but px is scaled as dp here, whereas Android scales sp by the font scale
            // and converts pt, in and mm by the screen's dpi. Android's getDimensionPixelSize also
            // rounds half up and turns any nonzero size below one pixel into one. Math.Round here
            // rounds halves to even and can give 0.
            return (int)Math.Round(unit == "px" ? number : number * density);
        }
    }
}
