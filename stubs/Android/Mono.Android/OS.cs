// Stand-in for Mono.Android's Android.Runtime, Android.OS, Android.Util, Android.Net and the
// framework constants (Android.Resource, Android.Manifest, Android.Provider, Android.Speech).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using StandIn;

namespace Android.Runtime
{
    /// <summary>
    /// Framework constants and OS helpers that answer from the Phone's device settings; where they
    /// act differently from Mono.Android, the notes below say how.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class Extensions
    {
        /// <summary>
        /// A plain C# cast, which throws InvalidCastException unless the object already is a T,
        /// while Mono.Android's JavaCast can wrap the Java object as any type it implements.
        /// </summary>
        public static T JavaCast<T>(this Java.Lang.Object instance) => (T)(object)instance;
    }
}

namespace Android
{
    /// <summary>Android's framework resource ids, with Android's values.</summary>
    public static class Resource
    {
        public static class Attribute
        {
            public const int ProgressBarStyleHorizontal = 16842872;
            public const int StateChecked = 16842912;
        }

        public static class Id
        {
            public const int Home = 16908332;
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Speech
{
    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string LanguageModelFreeForm = "free_form";
        public const string ExtraPrompt = "android.speech.extra.PROMPT";
        public const string ExtraSpeechInputCompleteSilenceLengthMillis = "android.speech.extras.SPEECH_INPUT_COMPLETE_SILENCE_LENGTH_MILLIS";
        public const string ExtraSpeechInputPossiblyCompleteSilenceLengthMillis = "android.speech.extras.SPEECH_INPUT_POSSIBLY_COMPLETE_SILENCE_LENGTH_MILLIS";
        public const string ExtraSpeechInputMinimumLengthMillis = "android.speech.extras.SPEECH_INPUT_MINIMUM_LENGTH_MILLIS";
        public const string ExtraMaxResults = "android.speech.extra.MAX_RESULTS";
        public const string ExtraLanguage = "android.speech.extra.LANGUAGE";
        public const string ExtraResults = "android.speech.extra.RESULTS";
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    public enum ComplexUnitType { Dip = 1, Sp = 2 }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; } = 1f;

        internal void FromDevice()
        {
            WidthPixels = Phone.Info.Display.Width;
            HeightPixels = Phone.Info.Display.Height;
            Density = Phone.Info.Display.Density;
        }
    }
}

namespace Android.OS
{
    public interface IParcelable { }
    public interface IBinder { }

    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { Froyo = 8, Kitkat = 19, Lollipop = 21, M = 23, N = 24 }

    public static class Build
    {
        public static string Manufacturer => Phone.Info.Manufacturer;
        public static string Model => Phone.Info.Model;
        public static string Device => Phone.Info.Device;
        public static string Hardware => Phone.Info.Hardware;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.Info.Sdk;
        }
    }

    /// <summary>The device's storage folders; external storage is the device folder's
    /// storage/emulated/0.</summary>
    public static class Environment
    {
        public const string MediaMounted = "mounted";
        public const string MediaUnknown = "unknown";
        public static string DirectoryAlarms = "Alarms", DirectoryDcim = "DCIM", DirectoryDocuments = "Documents",
            DirectoryDownloads = "Download", DirectoryMovies = "Movies", DirectoryMusic = "Music",
            DirectoryNotifications = "Notifications", DirectoryPictures = "Pictures",
            DirectoryPodcasts = "Podcasts", DirectoryRingtones = "Ringtones";

        public static Java.IO.File ExternalStorageDirectory => new(Phone.Primary);
        public static Java.IO.File RootDirectory => new(Path.Combine(Phone.Dir, "system"));

        public static string GetExternalStorageState(Java.IO.File path) => StorageState(path);
        public static string GetStorageState(Java.IO.File path) => StorageState(path);

        static string StorageState(Java.IO.File path)
        {
            var full = path?.AbsolutePath;
            var volumes = new[] { Phone.Primary, Phone.SdCard }.Where(v => v != null);
            return full != null && volumes.Any(v => full.StartsWith(v)) ? MediaMounted : MediaUnknown;
        }
    }

    /// <summary>Figures of the real file system that holds the path.</summary>
    public class StatFs : Java.Lang.Object
    {
        readonly DriveInfo drive;
        public StatFs(string path) { drive = new DriveInfo(path); }
        /// <summary>
        /// A fixed 4096, not the file system's own block size, so both counts are bytes divided by
        /// 4096.
        /// </summary>
        public long BlockSizeLong => 4096;
        public long BlockCountLong => drive.TotalSize / BlockSizeLong;
        public long AvailableBlocksLong => drive.AvailableFreeSpace / BlockSizeLong;
    }

    public abstract class AsyncTask<TParams, TProgress, TResult> : Java.Lang.Object
    {
        protected abstract TResult RunInBackground(params TParams[] @params);
        protected virtual void OnPostExecute(TResult result) { }

        /// <summary>Runs the work on a worker thread; the phone counts it as under way until the
        /// result is back on the main thread.</summary>
        public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
        {
            // Nothing stops a second Execute, where Android throws IllegalStateException, and
            // tasks go to the thread pool and may overlap, where Android runs them one at a time
            // by default.
            var main = Phone.Main;
            main.OperationStarted();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                TResult result = default;
                // An exception is only printed and OnPostExecute still gets the default result,
                // where on Android it crashes the app.
                try { result = RunInBackground(@params); }
                catch (Exception e) { Phone.Print("crash", e.GetType().Name + ": " + e.Message); }
                main.Post(() => { try { OnPostExecute(result); } finally { main.OperationCompleted(); } });
            });
            return this;
        }
    }
}

namespace Android.Net
{
    /// <summary>URIs as Android parses them: Path is decoded, ToString keeps the encoded form.</summary>
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;
        Uri(string text) { this.text = text; }

        public static Uri Parse(string text) => new(text);
        public static Uri FromFile(Java.IO.File file) => new("file://" + file.AbsolutePath);
        /// <summary>
        /// The fragment is appended unencoded, while Android's fromParts encodes it too.
        /// </summary>
        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new(scheme + ":" + System.Uri.EscapeDataString(ssp) + (fragment == null ? "" : "#" + fragment));

        public string Scheme
        {
            get { int i = text.IndexOf(':'); return i > 0 && !text.Substring(0, i).Contains('/') ? text.Substring(0, i) : null; }
        }

        string Rest => Scheme == null ? text : text.Substring(Scheme.Length + 1);

        public string Authority
        {
            get
            {
                if (!Rest.StartsWith("//")) return null;
                var a = Rest.Substring(2);
                int end = a.IndexOfAny(new[] { '/', '?', '#' });
                return end < 0 ? a : a.Substring(0, end);
            }
        }

        public string EncodedPath
        {
            get
            {
                var p = Rest;
                if (p.StartsWith("//")) { p = p.Substring(2); int s = p.IndexOf('/'); p = s < 0 ? "" : p.Substring(s); }
                else if (Scheme != null) return null;
                int end = p.IndexOfAny(new[] { '?', '#' });
                return end < 0 ? p : p.Substring(0, end);
            }
        }

        public string Path => EncodedPath == null ? null : System.Uri.UnescapeDataString(EncodedPath);

        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }
}
