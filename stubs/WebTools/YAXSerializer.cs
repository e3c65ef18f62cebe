// Stand-in for YAXLib's YAXSerializer (YAXLib is not served): turns an object into XML and back. The root element
// is named after the type; each public read/write property with a value becomes a child element (null ones are
// left out); lists and arrays hold one element per item, named after the item's type; dictionaries hold
// <Item><Key/><Value/></Item> elements; simple values are written as invariant text.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace YAXLib
{
    public class YAXSerializer
    {
        private readonly Type _type;

        public YAXSerializer(Type pType)
        {
            _type = pType;
        }

        public string Serialize(object pObj)
        {
            XElement root = new XElement(ElementName(_type));
            Write(root, _type, pObj);
            return root.ToString();
        }

        public object Deserialize(string pXml)
        {
            return Read(XElement.Parse(pXml), _type);
        }

        private static string ElementName(Type pType)
        {
            string name = pType.IsArray ? "ArrayOf" + ElementName(pType.GetElementType()) : pType.Name;
            int tick = name.IndexOf('`');
            return tick < 0 ? name : name.Substring(0, tick);
        }

        private static bool IsSimple(Type pType)
        {
            Type type = Nullable.GetUnderlyingType(pType) ?? pType;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        private static Type ItemType(Type pType)
        {
            if (pType.IsArray)
            {
                return pType.GetElementType();
            }
            Type generic = pType.GetInterfaces().Concat(new[] { pType })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>));
            return generic != null ? generic.GetGenericArguments()[0] : typeof(object);
        }

        private static PropertyInfo[] Properties(Type pType)
        {
            return pType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToArray();
        }

        private static void Write(XElement pElement, Type pType, object pValue)
        {
            if (IsSimple(pType))
            {
                pElement.Value = pValue is DateTime ? ((DateTime)pValue).ToString("o", CultureInfo.InvariantCulture)
                    : TypeDescriptor.GetConverter(pValue.GetType()).ConvertToInvariantString(pValue);
            }
            else if (pValue is IDictionary)
            {
                Type[] args = pType.IsGenericType ? pType.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                foreach (DictionaryEntry entry in (IDictionary)pValue)
                {
                    XElement key = new XElement("Key"), value = new XElement("Value");
                    Write(key, args[0], entry.Key);
                    if (entry.Value != null)
                    {
                        Write(value, args[1], entry.Value);
                    }
                    pElement.Add(new XElement("Item", key, value));
                }
            }
            else if (pValue is IEnumerable)
            {
                Type itemType = ItemType(pType);
                foreach (object item in (IEnumerable)pValue)
                {
                    XElement child = new XElement(ElementName(itemType));
                    if (item != null)
                    {
                        Write(child, itemType, item);
                    }
                    pElement.Add(child);
                }
            }
            else
            {
                foreach (PropertyInfo property in Properties(pValue.GetType()))
                {
                    object value = property.GetValue(pValue, null);
                    if (value != null)
                    {
                        XElement child = new XElement(property.Name);
                        Write(child, property.PropertyType, value);
                        pElement.Add(child);
                    }
                }
            }
        }

        private static object Read(XElement pElement, Type pType)
        {
            if (IsSimple(pType))
            {
                Type type = Nullable.GetUnderlyingType(pType) ?? pType;
                return type == typeof(DateTime) ? DateTime.Parse(pElement.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                    : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(pElement.Value);
            }
            if (typeof(IDictionary).IsAssignableFrom(pType))
            {
                Type[] args = pType.IsGenericType ? pType.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                IDictionary dict = (IDictionary)Activator.CreateInstance(pType);
                foreach (XElement item in pElement.Elements("Item"))
                {
                    XElement value = item.Element("Value");
                    dict[Read(item.Element("Key"), args[0])] = value.HasElements || value.Value.Length > 0 ? Read(value, args[1]) : null;
                }
                return dict;
            }
            if (typeof(IEnumerable).IsAssignableFrom(pType))
            {
                Type itemType = ItemType(pType);
                IList items = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(itemType));
                foreach (XElement child in pElement.Elements())
                {
                    items.Add(child.HasElements || child.Value.Length > 0 ? Read(child, itemType) : null);
                }
                if (pType.IsArray)
                {
                    Array array = Array.CreateInstance(itemType, items.Count);
                    items.CopyTo(array, 0);
                    return array;
                }
                if (pType.IsAssignableFrom(items.GetType()))
                {
                    return items;
                }
                IList list = (IList)Activator.CreateInstance(pType);
                foreach (object item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            object obj = Activator.CreateInstance(pType);
            foreach (PropertyInfo property in Properties(pType))
            {
                XElement child = pElement.Element(property.Name);
                if (child != null)
                {
                    property.SetValue(obj, Read(child, property.PropertyType), null);
                }
            }
            return obj;
        }
    }
}
