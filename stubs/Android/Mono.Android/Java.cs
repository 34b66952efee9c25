// Stand-in for Mono.Android's Java.* bindings (Java.Lang, Java.Interop, Java.Util, Java.Text):
// the members the project calls, done with .NET.
using System;
using System.Globalization;

namespace Java.Lang
{
    public interface ICharSequence { }

    public class Object : IDisposable
    {
        public virtual void Dispose() { }

        // Xamarin boxes primitive values into Java objects, e.g. for View.Tag.
        public static implicit operator Object(int value) => new Integer(value);
        public static explicit operator int(Object value) => ((Integer)value).Value;
    }

    public sealed class Integer : Object
    {
        public int Value { get; }
        public Integer(int value) { Value = value; }
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public sealed class Void : Object { }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public override string ToString() => value;
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.Interop
{
    public struct JniObjectReference { }
    public class JniPeerMembers { }
    [Flags] public enum JniManagedPeerStates { }
}

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public long Time { get; }
        public Date(long milliseconds) { Time = milliseconds; }
    }

    public class Locale : Java.Lang.Object
    {
        public static Locale Default => new Locale(CultureInfo.CurrentCulture);
        public CultureInfo Culture { get; }
        Locale(CultureInfo culture) { Culture = culture; }
        /// <summary>
        /// Scripts stay in the middle here, as zh_Hans_CN, whereas Java's Locale.toString gives
        /// zh_CN_#Hans.
        /// </summary>
        public override string ToString() => Culture.Name.Replace('-', '_');
        public string ToLanguageTag() => Culture.Name.Length > 0 ? Culture.Name : "und";
    }
}

namespace Java.Text
{
    public abstract class DateFormat : Java.Lang.Object
    {
        public abstract string Format(Java.Util.Date date);
    }

    /// <summary>Formats in the device's time zone; the letters the project uses (d, M, y, H, m, s)
    /// mean the same in .NET.</summary>
    public class SimpleDateFormat : DateFormat
    {
        readonly string pattern;
        public SimpleDateFormat(string pattern) { this.pattern = pattern; }

        public override string Format(Java.Util.Date date)
        {
            var local = DateTimeOffset.FromUnixTimeMilliseconds(date.Time).ToLocalTime();
            // Month and day names come out in invariant English here, while Java's
            // SimpleDateFormat uses the default locale.
            return local.ToString(pattern, CultureInfo.InvariantCulture);
        }
    }
}
