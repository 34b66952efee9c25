using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.Views;
using Android.Widget;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>An installed package of a test device; its apk is a real file of Size bytes.</summary>
    public record Pkg(string Package, string Label, int Size = 2000, bool System = false, string VersionName = "1.0",
        long FirstInstallTime = 1700000000000, string[] Permissions = null, bool Launchable = true);

    /// <summary>A phone made in a temp folder and started the way stubs/Device starts it; each start
    /// is a new process for the app, so its static state begins afresh.</summary>
    public sealed class TestDevice : IDisposable
    {
        public string Dir { get; }
        readonly StringWriter output = new();
        int read;
        public Device Phone { get; private set; }

        public static readonly Pkg Notes = new("com.example.notes", "Notes", 3000, Permissions: new[] { "android.permission.CAMERA" });
        public static readonly Pkg Camera = new("com.example.camera", "Camera Plus", 9000, VersionName: "3.0.1", FirstInstallTime: 1710000000000);
        public static readonly Pkg Settings = new("com.android.settings", "Settings", 5000, System: true);

        TestDevice(string dir) { Dir = dir; }

        public static TestDevice Start(bool online = false, string sdCard = null, string[] granted = null, params Pkg[] packages)
        {
            var device = Make(online, sdCard, granted, packages.Length > 0 ? packages : new[] { Notes, Camera, Settings });
            device.Boot();
            return device;
        }

        public static TestDevice Make(bool online, string sdCard, string[] granted, Pkg[] packages)
        {
            var dir = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "apps"));
            foreach (var p in packages) WriteApk(Path.Combine(dir, "apps", p.Package + ".apk"), p.Package, p.VersionName, p.Size);
            var json = new
            {
                manufacturer = "acme", model = "A1", device = "a1", hardware = "qcom", bluetoothName = "Acme A1", sdk = 29,
                online, sdCard, display = new { width = 1080, height = 2340, density = 2.75 }, granted = granted ?? new string[0],
                packages = packages.Select(p => new
                {
                    package = p.Package, label = p.Label, apk = "apps/" + p.Package + ".apk", system = p.System,
                    versionName = p.VersionName, firstInstallTime = p.FirstInstallTime,
                    permissions = p.Permissions ?? new string[0], launchable = p.Launchable
                })
            };
            File.WriteAllText(Path.Combine(dir, "device.json"), JsonSerializer.Serialize(json));
            return new TestDevice(dir);
        }

        /// <summary>A package archive: the manifest with its versionName, padded to the size.</summary>
        public static void WriteApk(string path, string package, string versionName, int size)
        {
            File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry("AndroidManifest.xml", CompressionLevel.NoCompression).Open()))
                w.Write($"<manifest xmlns:android=\"http://schemas.android.com/apk/res/android\" package=\"{package}\" android:versionName=\"{versionName}\" />");
            var padding = size - (int)new FileInfo(path).Length;
            if (padding > 0) using (var f = new FileStream(path, FileMode.Append)) f.Write(new byte[padding]);
        }

        /// <summary>Starts the app again on the same folder, as after quitting it.</summary>
        public void Boot()
        {
            ResetStatics(typeof(XamarinAndroid.MainActivity).Assembly, typeof(Android.Basic.StorageHelper).Assembly);
            Phone = Device.Start(Dir, output, typeof(XamarinAndroid.MainActivity).Assembly);
        }

        static Dictionary<FieldInfo, object> firstValues;

        /// <summary>Static fields go back to the values they had when their types were first
        /// made (collections as new empty ones), as in a new process; readonly fields keep their
        /// objects, with those objects' event handlers dropped.</summary>
        static void ResetStatics(params Assembly[] assemblies)
        {
            const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var types = assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters).ToList();
            if (firstValues == null)
            {
                foreach (var t in types) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                firstValues = types.SelectMany(t => t.GetFields(all)).Where(f => !f.IsLiteral).ToDictionary(f => f, f => f.GetValue(null));
            }
            foreach (var (field, first) in firstValues)
            {
                if (field.IsInitOnly)
                {
                    if (first != null && assemblies.Contains(first.GetType().Assembly))
                        foreach (var e in first.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                                     .Where(e => typeof(Delegate).IsAssignableFrom(e.FieldType)))
                            e.SetValue(first, null);
                    continue;
                }
                field.SetValue(null, first is System.Collections.ICollection { Count: 0 } ? Activator.CreateInstance(first.GetType()) : first);
            }
        }

        /// <summary>Types a command; returns what the phone printed since the last call.</summary>
        public string Do(string command)
        {
            Phone.Run(command);
            return Printed();
        }

        public string Printed()
        {
            var all = output.ToString();
            var text = all.Substring(read);
            read = all.Length;
            return text;
        }

        public View View(string id) => Device.View(id);
        public string Text(string id) => ((TextView)View(id)).Text;

        /// <summary>The labels of the rows the main list shows, in order.</summary>
        public List<string> Rows() =>
            Device.Rows(View("gameslist")).Select(r => ((TextView)Device.View("packagename", r)).Text).ToList();

        public string Storage(params string[] parts) => Path.Combine(new[] { Dir, "storage", "emulated", "0" }.Concat(parts).ToArray());

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
