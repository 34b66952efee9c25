// Stand-in for the phone itself: the device folder and its device.json, the installed packages,
// the app installed from its manifest and resources, the storage folders, the windows on screen,
// the pending system request, and the lines the phone prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace StandIn
{
    public class DeviceInfo
    {
        public string Manufacturer { get; set; } = "acme";
        public string Model { get; set; } = "A1";
        public string Device { get; set; } = "a1";
        public string Hardware { get; set; } = "qcom";
        public string BluetoothName { get; set; }
        public int Sdk { get; set; } = 29;
        public bool Online { get; set; }
        public string SdCard { get; set; }
        public DisplayInfo Display { get; set; } = new();
        public List<string> Granted { get; set; } = new();
        public List<PackageEntry> Packages { get; set; } = new();
    }

    public class DisplayInfo
    {
        public int Width { get; set; } = 1080;
        public int Height { get; set; } = 2340;
        public float Density { get; set; } = 2.75f;
    }

    public class PackageEntry
    {
        [JsonPropertyName("package")] public string Name { get; set; }
        public string Label { get; set; }
        public string Apk { get; set; }
        public bool System { get; set; }
        public string VersionName { get; set; }
        public long FirstInstallTime { get; set; }
        public List<string> Permissions { get; set; } = new();
        public bool Launchable { get; set; }
    }

    /// <summary>A system screen waiting for the person's answer (permission, uninstall, speech,
    /// folder picker).</summary>
    public class PendingRequest
    {
        public string What;
        public Action<bool, string> Answer;
    }

    public static class Phone
    {
        public static string Dir { get; private set; }
        public static DeviceInfo Info { get; private set; }
        public static Assembly App { get; private set; }
        public static AppManifest Manifest { get; private set; }
        public static ResourceTable Res { get; private set; }
        public static Looper Main { get; private set; }
        public static TextWriter Out { get; set; } = Console.Out;
        public static List<Android.Views.Window> Windows { get; } = new();
        public static List<Android.App.Activity> Activities { get; } = new();
        public static HashSet<string> Granted { get; private set; } = new();
        public static HashSet<string> PersistedUris { get; private set; } = new();
        /// <summary>Requests waiting for an answer; the last one asked is on top.</summary>
        public static Stack<PendingRequest> Requests { get; } = new();
        public static PendingRequest Request => Requests.Count > 0 ? Requests.Peek() : null;
        public static string Clipboard { get; set; }
        static bool keyboard;

        /// <summary>The soft keyboard is up; a change lays out the top activity.</summary>
        public static bool Keyboard
        {
            get => keyboard;
            set
            {
                if (keyboard == value) return;
                keyboard = value;
                if (TopActivity is { } activity) StandIn.Windows.RequestLayout(activity);
            }
        }

        /// <summary>An activity window's height: the display's, less the keyboard's.</summary>
        public static int WindowHeight => Info.Display.Height - (Keyboard ? Info.Display.Height * 2 / 5 : 0);

        public static bool Online => Info.Online;
        public static string Package => Manifest.Package;
        public static string Primary => Path.Combine(Dir, "storage", "emulated", "0");
        public static string SdCard => string.IsNullOrEmpty(Info.SdCard) ? null : Path.Combine(Dir, "storage", Info.SdCard);
        public static string DataDir => Path.Combine(Dir, "data", Package);
        public static string FilesDir => Path.Combine(DataDir, "files");
        public static string CacheDir => Path.Combine(DataDir, "cache");
        /// <summary>Runtime and persisted URI grants, kept between starts.</summary>
        static string GrantsFile => Path.Combine(Dir, "data", "system", "grants.json");

        record Grants(HashSet<string> Permissions, HashSet<string> Uris);

        /// <summary>Turns the phone on over a device folder and installs the app.</summary>
        public static void Boot(string dir, Assembly app, TextWriter output = null)
        {
            Dir = Path.GetFullPath(dir);
            if (output != null) Out = output;
            var json = File.ReadAllText(Path.Combine(Dir, "device.json"));
            Info = JsonSerializer.Deserialize<DeviceInfo>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
            App = app;
            Res = new ResourceTable(app);
            Manifest = new AppManifest(Res.ReadText("Properties/AndroidManifest.xml"));
            Main = new Looper();
            Windows.Clear();
            Activities.Clear();
            Requests.Clear();
            Clipboard = null;
            keyboard = false;
            Plugin.InAppBilling.InAppBillingImplementation.Reset();
            Plugin.InAppBilling.CrossInAppBilling.Dispose();
            var grants = File.Exists(GrantsFile) ? JsonSerializer.Deserialize<Grants>(File.ReadAllText(GrantsFile)) : new Grants(new(), new());
            Granted = new HashSet<string>(Info.Granted.Concat(grants.Permissions));
            PersistedUris = grants.Uris;
            foreach (var d in new[] { Primary, SdCard, FilesDir, CacheDir }.Where(d => d != null))
                Directory.CreateDirectory(d);
            // .NET's LocalApplicationData is the app's files folder, as on Xamarin.Android.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", FilesDir);
            Android.App.Application.Install(new Android.App.Application());
        }

        public static void SaveGrants()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(GrantsFile));
            File.WriteAllText(GrantsFile, JsonSerializer.Serialize(new Grants(Granted, PersistedUris)));
        }

        public static void Print(string kind, string text)
        {
            lock (Out) Out.WriteLine(kind + ": " + text);
        }

        public static PackageEntry FindPackage(string name) => Info.Packages.FirstOrDefault(p => p.Name == name);

        public static string ApkPath(PackageEntry p) => Path.Combine(Dir, p.Apk);

        /// <summary>The app's own package, from its manifest, beside the device's packages.</summary>
        public static PackageEntry Own => new()
        {
            Name = Manifest.Package, Label = Res.Resolve(Manifest.Label), VersionName = Manifest.VersionName,
            Permissions = Manifest.Permissions, Launchable = true, Apk = "data/" + Manifest.Package + "/base.apk"
        };

        public static void Ask(string what, Action<bool, string> answer)
        {
            Requests.Push(new PendingRequest { What = what, Answer = answer });
            Print("ask", what);
        }

        public static Android.Views.Window Top => Windows.LastOrDefault(w => w.Showing);

        public static Android.App.Activity TopActivity => Activities.LastOrDefault();
    }
}
