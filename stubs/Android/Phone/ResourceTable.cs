// Stand-in for the APK's resource table and manifest: reads what the app packs (Resources/,
// Assets/, Properties/AndroidManifest.xml, embedded in the app's assembly) and maps the ids of the
// app's generated Resource class, and Android's own, back to their names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace StandIn
{
    public class ResourceTable
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        readonly Assembly app;
        readonly Dictionary<int, (string Kind, string Name)> names = new();
        readonly Dictionary<(string, string), int> ids = new();
        readonly Dictionary<string, string> strings = new();

        public ResourceTable(Assembly app)
        {
            this.app = app;
            var generated = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            AddIds(generated, "");
            AddIds(typeof(Android.Resource), "android:");
            // Every embedded file whose name begins with Resources/values goes into one map keyed
            // by name, so a string from a qualified folder such as a locale's can overwrite the
            // default one; Android instead picks the folder that fits the device configuration.
            foreach (var file in app.GetManifestResourceNames().Where(n => n.StartsWith("Resources/values") && n.EndsWith(".xml")))
                foreach (var s in XDocument.Parse(ReadText(file)).Root.Elements("string"))
                    strings[(string)s.Attribute("name")] = Unescape(s.Value);
        }

        void AddIds(Type resource, string prefix)
        {
            if (resource == null) return;
            foreach (var kind in resource.GetNestedTypes())
                foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int value = (int)f.GetValue(null);
                    names[value] = (kind.Name, prefix + f.Name);
                    ids[(kind.Name, prefix + f.Name)] = value;
                }
        }

        static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");

        public string Name(int id) => names.TryGetValue(id, out var n) ? n.Name : null;
        public string Kind(int id) => names.TryGetValue(id, out var n) ? n.Kind : null;
        public int Id(string kind, string name) => ids.TryGetValue((kind, name), out var v) ? v : 0;

        public string GetString(int id)
        {
            if (Kind(id) == "String" && strings.TryGetValue(Name(id), out var s)) return s;
            throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        /// <summary>"@string/x" gives the string, "@+id/x" or "@id/x" the id's name; other text is
        /// itself.</summary>
        public string Resolve(string value)
        {
            if (value != null && value.StartsWith("@string/"))
                return strings.TryGetValue(value.Substring(8), out var s) ? s : value;
            return value;
        }

        public int Reference(string value)
        {
            if (string.IsNullOrEmpty(value) || !value.StartsWith("@")) return 0;
            var parts = value.TrimStart('@', '+').Split('/');
            var kind = char.ToUpperInvariant(parts[0][0]) + parts[0].Substring(1);
            return Id(kind, parts[1].Replace('.', '_'));
        }

        public Stream Open(string path) => app.GetManifestResourceStream(path);

        public string ReadText(string path)
        {
            using var stream = Open(path) ?? throw new FileNotFoundException(path);
            return new StreamReader(stream).ReadToEnd();
        }

        /// <summary>The XML of a layout, menu or xml resource, by its id.</summary>
        public XElement Xml(int id)
        {
            var kind = Kind(id)?.ToLowerInvariant();
            if (kind == null) throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return XDocument.Parse(ReadText("Resources/" + kind + "/" + Name(id) + ".xml")).Root;
        }

        public bool HasAsset(string name) => app.GetManifestResourceNames().Contains("Assets/" + name);
    }

    /// <summary>What the phone reads of Properties/AndroidManifest.xml.</summary>
    public class AppManifest
    {
        public string Package, VersionName, Label, ProviderAuthority, ProviderPaths;
        public List<string> Permissions;

        public AppManifest(string xml)
        {
            var root = XDocument.Parse(xml).Root;
            var a = ResourceTable.AndroidNs;
            Package = (string)root.Attribute("package");
            VersionName = (string)root.Attribute(a + "versionName");
            Permissions = root.Elements("uses-permission").Select(p => (string)p.Attribute(a + "name")).ToList();
            var application = root.Element("application");
            Label = (string)application?.Attribute(a + "label");
            // Only the first provider element is read, though a real manifest may declare several
            // providers.
            var provider = application?.Elements("provider").FirstOrDefault();
            ProviderAuthority = (string)provider?.Attribute(a + "authorities");
            ProviderPaths = (string)provider?.Element("meta-data")?.Attribute(a + "resource");
        }
    }
}
