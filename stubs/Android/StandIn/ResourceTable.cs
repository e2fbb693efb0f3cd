// Stand-in for Android's resource table: the app's generated AndroidApp.Resource ids (found by reflection), its res/ files and values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace AndroidStandIn
{
    internal static class ResourceTable
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        /// <summary>
        /// A fixed density for every dimension; on Android it comes from the device's display
        /// metrics.
        /// </summary>
        internal const float Density = 2.625f;
        private static readonly object Lock = new object();
        private static readonly Dictionary<string, Dictionary<string, object>> Fields = new Dictionary<string, Dictionary<string, object>>();
        private static readonly Dictionary<string, int> GeneratedIds = new Dictionary<string, int>();
        private static Type _resourceClass;
        private static Dictionary<string, string> _values;

        // Resource.<kind>.<name>, e.g. Value("Layout", "activity_login"); 0 when the app has no such field.
        internal static int Value(string kind, string name)
        {
            var fields = FieldsOf(kind);
            var key = name.Replace('.', '_');
            if (fields.TryGetValue(key, out var value) && value is int id)
            {
                return id;
            }
            if (kind == "Id")
            {
                lock (Lock)
                {
                    if (!GeneratedIds.TryGetValue(key, out id))
                    {
                        id = 0x7F7F0000 + GeneratedIds.Count;
                        GeneratedIds[key] = id;
                    }
                    return id;
                }
            }
            return 0;
        }

        internal static string Name(string kind, int value)
        {
            var name = FieldsOf(kind).FirstOrDefault(f => f.Value is int v && v == value).Key;
            if (name == null && kind == "Id")
            {
                lock (Lock)
                {
                    name = GeneratedIds.FirstOrDefault(g => g.Value == value).Key;
                }
                name ??= typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == value)?.Name.ToLowerInvariant();
            }
            return name;
        }

        internal static int[] Styleable(string name) => FieldsOf("Styleable").TryGetValue(name, out var value) ? value as int[] : null;

        // The attribute name at an index of a styleable array: from Resource.Styleable.<Styleable>_<attr> = index, else Resource.Attribute.
        internal static string StyleableAttributeName(int[] styleable, int index)
        {
            var styleables = FieldsOf("Styleable");
            var owner = styleables.FirstOrDefault(f => ReferenceEquals(f.Value, styleable)).Key;
            if (owner != null)
            {
                var field = styleables.FirstOrDefault(f => f.Key.StartsWith(owner + "_") && f.Value is int i && i == index).Key;
                if (field != null)
                {
                    return field.Substring(owner.Length + 1);
                }
            }
            return index < styleable.Length ? Name("Attribute", styleable[index]) : null;
        }

        internal static int FrameworkId(string name)
        {
            var field = typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => string.Equals(f.Name, name.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
            return field == null ? 0 : (int)field.GetValue(null);
        }

        // res/<folder>/<name>.xml, the name matched case-insensitively.
        internal static string FindFile(string folder, string name)
        {
            var dir = Path.Combine(Device.ResourceDirectory, folder);
            if (name == null || !Directory.Exists(dir))
            {
                return null;
            }
            return Directory.EnumerateFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        // A values resource (color, dimen, string, integer, bool) by type and name, references followed; null when absent.
        internal static string RawValue(string type, string name)
        {
            var values = LoadValues();
            var key = type + "/" + name.Replace('.', '_');
            var seen = 0;
            while (values.TryGetValue(key, out var raw) && seen++ < 10)
            {
                if (!raw.StartsWith("@") || raw.StartsWith("@android:"))
                {
                    return raw;
                }
                key = raw.Substring(1).Replace('.', '_');
            }
            return null;
        }

        internal static int Color(int id)
        {
            var name = Name("Color", id);
            var raw = name == null ? null : RawValue("color", name);
            if (raw == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (color " + name + ")");
            }
            return ParseColor(raw);
        }

        internal static float Dimension(int id)
        {
            var name = Name("Dimension", id);
            var raw = name == null ? null : RawValue("dimen", name);
            if (raw == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (dimen " + name + ")");
            }
            return ParseDimension(raw);
        }

        // A colour written in XML: #RGB, #ARGB, #RRGGBB, #AARRGGBB, @color/name or @android:color/name.
        internal static int ParseColor(string raw)
        {
            if (raw.StartsWith("@android:color/"))
            {
                // Only white and black are known here, so any other framework colour gives 0,
                // transparent, where Android resolves every framework colour.
                return raw.Substring(15) switch
                {
                    "white" => unchecked((int)0xFFFFFFFF),
                    "black" => unchecked((int)0xFF000000),
                    _ => 0
                };
            }
            if (raw.StartsWith("@"))
            {
                var referenced = RawValue("color", raw.Substring(raw.IndexOf('/') + 1));
                return referenced == null ? 0 : ParseColor(referenced);
            }
            var hex = raw.TrimStart('#');
            if (hex.Length <= 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            var argb = uint.Parse(hex, NumberStyles.HexNumber);
            return unchecked((int)(hex.Length == 6 ? argb | 0xFF000000 : argb));
        }

        // A dimension written in XML (12dp, 14sp, 3px or @dimen/name), in pixels.
        internal static float ParseDimension(string raw)
        {
            if (raw.StartsWith("@"))
            {
                var referenced = RawValue("dimen", raw.Substring(raw.IndexOf('/') + 1));
                return referenced == null ? 0 : ParseDimension(referenced);
            }
            var number = new string(raw.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            var value = float.Parse(number, CultureInfo.InvariantCulture);
            var unit = raw.Substring(number.Length);
            // Every unit but px is multiplied by Density, so sp ignores the font scale and pt, in
            // and mm are taken as dp; Android scales sp by the font scale and pt, in and mm by the
            // display's dpi.
            return unit == "px" ? value : value * Density;
        }

        // android:text and the like: a literal, or @string/name from the values.
        internal static string ResolveText(string raw)
        {
            if (raw == null || !raw.StartsWith("@string/"))
            {
                return raw;
            }
            return RawValue("string", raw.Substring(8)) ?? raw;
        }

        // An attribute of the app's AndroidManifest.xml root (package, android:versionName...), if the manifest is found.
        internal static string ManifestAttribute(string name, string ns = "")
        {
            var candidates = new[]
            {
                Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"),
                Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"),
                Path.Combine(Device.ResourceDirectory, "..", "Properties", "AndroidManifest.xml")
            };
            var path = candidates.FirstOrDefault(File.Exists);
            return path == null ? null : XDocument.Load(path).Root?.Attribute(XName.Get(name, ns))?.Value;
        }

        private static Dictionary<string, object> FieldsOf(string kind)
        {
            lock (Lock)
            {
                if (Fields.TryGetValue(kind, out var cached))
                {
                    return cached;
                }
                var nested = ResourceClass()?.GetNestedType(kind);
                if (nested == null)
                {
                    return new Dictionary<string, object>();
                }
                var fields = nested.GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => f.Name, f => f.GetValue(null));
                Fields[kind] = fields;
                return fields;
            }
        }

        private static Type ResourceClass()
        {
            if (_resourceClass != null)
            {
                return _resourceClass;
            }
            var assemblies = new[] { Device.AppAssembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null && a != typeof(ResourceTable).Assembly);
            _resourceClass = assemblies.Select(a => a.GetType("AndroidApp.Resource")).FirstOrDefault(t => t != null);
            return _resourceClass;
        }

        private static Dictionary<string, string> LoadValues()
        {
            lock (Lock)
            {
                if (_values != null)
                {
                    return _values;
                }
                _values = new Dictionary<string, string>();
                var dir = Path.Combine(Device.ResourceDirectory, "values");
                if (!Directory.Exists(dir))
                {
                    return _values;
                }
                foreach (var file in Directory.EnumerateFiles(dir, "*.xml"))
                {
                    foreach (var element in XDocument.Load(file).Root?.Elements() ?? Enumerable.Empty<XElement>())
                    {
                        var type = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                        var name = (string)element.Attribute("name");
                        if (type != null && name != null)
                        {
                            _values[type + "/" + name.Replace('.', '_')] = element.Value.Trim();
                        }
                    }
                }
                return _values;
            }
        }
    }
}
