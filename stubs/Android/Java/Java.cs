// Stands in for the Java interop types of Xamarin.Android (Java.Lang, Java.Net, Java.Util, Java.Interop, Javax.Net.Ssl) as the app uses them.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Java.Lang
{
    /// <summary>Base of views, listeners and holders. Strings and ints convert to it and back, as in the C# bindings.</summary>
    public class Object : IDisposable
    {
        public Object() { }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static implicit operator Object(int value) => new Boxed(value);

        public static explicit operator string(Object value) => value?.ToString();

        public static explicit operator int(Object value) => value is Boxed boxed ? Convert.ToInt32(boxed.Value, CultureInfo.InvariantCulture) : throw new InvalidCastException();
    }

    /// <summary>A .NET value held as a Java object.</summary>
    internal sealed class Boxed : Object
    {
        internal Boxed(object value) { Value = value; }

        internal object Value { get; }

        public override string ToString() => Convert.ToString(Value, CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is Boxed other && Equals(Value, other.Value);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public interface ICharSequence
    {
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string value;

        public String(string value) { this.value = value ?? string.Empty; }

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is String other && other.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed class Class : Object
    {
        private Class(Type type) { Type = type; }

        internal Type Type { get; }

        public static Class FromType(Type type) => new Class(type);
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }

        public Throwable(string message, System.Exception inner = null) : base(message, inner) { }

        public static Throwable FromException(System.Exception exception) =>
            exception as Throwable ?? new Throwable(exception?.Message, exception);
    }

    public static class JavaSystem
    {
        /// <summary>The system properties this machine can tell; null for any other, as Java does for an unset one.</summary>
        public static string GetProperty(string key) => key switch
        {
            "os.arch" => RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant(),
            "os.name" => "Linux",
            "line.separator" => "\n",
            _ => null
        };
    }
}

namespace Java.Net
{
    public class UnknownHostException : Java.Lang.Throwable { }

    public class ConnectException : Java.Lang.Throwable { }

    public class SocketTimeoutException : Java.Lang.Throwable { }

    public class InetAddress : Java.Lang.Object
    {
        internal InetAddress(string hostAddress) { HostAddress = hostAddress; }

        public string HostAddress { get; }
    }
}

namespace Javax.Net.Ssl
{
    public class SSLHandshakeException : Java.Lang.Throwable { }
}

namespace Java.Util
{
    public enum CalendarField
    {
        DayOfYear = 6
    }

    /// <summary>The calendar of this moment in local time.</summary>
    public class Calendar : Java.Lang.Object
    {
        private DateTime time = DateTime.Now;

        public static Calendar Instance => new Calendar();

        public void Add(CalendarField field, int amount)
        {
            if (field == CalendarField.DayOfYear)
                time = time.AddDays(amount);
        }

        public long TimeInMillis => new DateTimeOffset(time).ToUnixTimeMilliseconds();
    }

    public class Locale : Java.Lang.Object
    {
        public static Locale Default => new Locale();

        /// <summary>The language of the current culture (English where the culture names none).</summary>
        public string Language
        {
            get
            {
                var name = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return name == "iv" ? "en" : name;
            }
        }
    }
}

namespace Java.Interop
{
    // Imported by the app, no member used.
    internal static class Namespace { }
}
