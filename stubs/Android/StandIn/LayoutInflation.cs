// Stand-in for Android's layout inflater: builds view trees from res/layout XML, finding view classes by their [Register] Java names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    internal static class LayoutInflation
    {
        private static readonly object Lock = new object();
        private static readonly Dictionary<string, Type> ViewClasses = new Dictionary<string, Type>();
        private static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();

        internal static View Inflate(Context context, int layoutId, ViewGroup root, bool attachToRoot)
        {
            // Android's simple_list_item_1 also sets a text appearance, padding and minimum
            // height; this bare TextView has only the text1 id.
            if (layoutId == Android.Resource.Layout.SimpleListItem1)
            {
                var text = new TextView(context) { Id = Android.Resource.Id.Text1 };
                return Attach(text, null, root, attachToRoot);
            }
            var name = ResourceTable.Name("Layout", layoutId);
            var path = ResourceTable.FindFile("layout", name);
            if (path == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + layoutId.ToString("x") + " (layout " + name + ")");
            }
            var top = XDocument.Load(path, LoadOptions.SetLineInfo).Root;
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                // Android's inflater skips onFinishInflate on the root of a merge; this stub calls
                // FinishInflate on it, and for an included merge once more after the parent's own
                // children.
                InflateChildren(context, top, root, path);
                return root;
            }
            var view = CreateView(context, top, path);
            InflateChildren(context, top, view as ViewGroup, path);
            return Attach(view, new XmlAttributeSet(top), root, attachToRoot);
        }

        private static View Attach(View view, XmlAttributeSet attrs, ViewGroup root, bool attachToRoot)
        {
            if (root == null)
            {
                return view;
            }
            var layoutParams = root.GenerateLayoutParams(attrs ?? new XmlAttributeSet(new XElement("View")));
            if (attachToRoot)
            {
                root.AddView(view, layoutParams);
                return root;
            }
            view.LayoutParameters = layoutParams;
            return view;
        }

        private static void InflateChildren(Context context, XElement element, ViewGroup parent, string path)
        {
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                // These are dropped here, while Android makes the parent request focus for
                // requestFocus and sets a keyed tag on it for tag.
                if (name == "requestFocus" || name == "tag")
                {
                    continue;
                }
                if (parent == null)
                {
                    throw new InflateException(path + ": " + element.Name.LocalName + " is not a ViewGroup and cannot hold " + name);
                }
                if (name == "include")
                {
                    Include(context, child, parent, path);
                    continue;
                }
                var view = CreateView(context, child, path);
                InflateChildren(context, child, view as ViewGroup, path);
                parent.AddView(view, parent.GenerateLayoutParams(new XmlAttributeSet(child)));
            }
            parent?.FinishInflate();
        }

        // <include layout="@layout/x" android:id=... />: the included root (or a <merge>'s children) goes into the parent.
        private static void Include(Context context, XElement include, ViewGroup parent, string path)
        {
            var layout = (string)include.Attribute("layout") ?? "";
            var layoutId = ResourceTable.Value("Layout", layout.Substring(layout.IndexOf('/') + 1));
            var before = parent.ChildCount;
            Inflate(context, layoutId, parent, true);
            var attrs = new XmlAttributeSet(include);
            // Only the include's id and visibility reach the included root; Android also takes its
            // layout params from the include's layout_ attributes when set.
            if (parent.ChildCount == before + 1)
            {
                var view = parent.GetChildAt(before);
                var id = attrs.Get("id");
                if (id != null)
                {
                    view.Id = XmlAttributeSet.ParseId(id);
                }
                var visibility = attrs.Get("visibility");
                if (visibility != null)
                {
                    view.Visibility = XmlAttributeSet.ParseVisibility(visibility);
                }
            }
        }

        private static View CreateView(Context context, XElement element, string path)
        {
            var name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var type = FindViewClass(name);
            if (type == null)
            {
                throw new InflateException(path + " line " + ((IXmlLineInfo)element).LineNumber + ": no view class for <" + name + ">");
            }
            var attrs = new XmlAttributeSet(element);
            try
            {
                var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                if (withAttrs != null)
                {
                    return (View)withAttrs.Invoke(new object[] { context, attrs });
                }
                // Android's inflater needs a (Context, AttributeSet) constructor and fails without
                // one; this stub falls back to a (Context) constructor.
                return (View)type.GetConstructor(new[] { typeof(Context) }).Invoke(new object[] { context });
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException(path + " line " + ((IXmlLineInfo)element).LineNumber + ": error inflating class " + name, e.InnerException);
            }
        }

        // A framework class by simple name (android.widget/view/webkit), anything else by its full Java name.
        private static Type FindViewClass(string name)
        {
            var candidates = name.Contains('.') ? new[] { name } : new[] { "android.widget." + name, "android.view." + name, "android.webkit." + name };
            lock (Lock)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !Scanned.Contains(a)).ToList())
                {
                    Scanned.Add(assembly);
                    if (assembly.IsDynamic)
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (var type in types.Where(t => typeof(View).IsAssignableFrom(t)))
                    {
                        var register = type.GetCustomAttributes(typeof(RegisterAttribute), false).OfType<RegisterAttribute>().FirstOrDefault();
                        if (register != null)
                        {
                            ViewClasses[register.Name.Replace('/', '.').Replace('$', '.')] = type;
                        }
                    }
                }
                return candidates.Select(c => ViewClasses.TryGetValue(c, out var type) ? type : null).FirstOrDefault(t => t != null);
            }
        }
    }

    // The attributes of one layout element, as handed to a view's (Context, IAttributeSet) constructor.
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        private readonly List<XAttribute> _attributes;

        public XmlAttributeSet(XElement element)
        {
            _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
        }

        // An android: attribute (or a plain one, as include's layout).
        internal string Get(string name) => _attributes.FirstOrDefault(a => a.Name.LocalName == name && (a.Name.NamespaceName == ResourceTable.AndroidNs || a.Name.NamespaceName == ""))?.Value;

        // An app: (custom) attribute, of any namespace but android's and tools'.
        internal string GetCustom(string name) => _attributes.FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName != ResourceTable.AndroidNs && !a.Name.NamespaceName.EndsWith("/tools"))?.Value;

        internal static int ParseId(string raw)
        {
            var name = raw.Substring(raw.IndexOf('/') + 1);
            return raw.StartsWith("@android:id/") ? ResourceTable.FrameworkId(name) : ResourceTable.Value("Id", name);
        }

        internal static ViewStates ParseVisibility(string raw) => raw switch
        {
            "gone" => ViewStates.Gone,
            "invisible" => ViewStates.Invisible,
            _ => ViewStates.Visible
        };

        /// <summary>
        /// A missing size gives wrap_content here, where Android throws for a missing layout_width
        /// or layout_height, and the cast truncates: 3dp is 7.875 px and gives 7 where Android
        /// rounds to 8.
        /// </summary>
        internal static int ParseSize(string raw) => raw switch
        {
            null => ViewGroup.LayoutParams.WrapContent,
            "match_parent" => ViewGroup.LayoutParams.MatchParent,
            "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            _ => (int)ResourceTable.ParseDimension(raw)
        };

        internal int Dimension(string name) => Get(name) is string raw ? (int)ResourceTable.ParseDimension(raw) : 0;
    }
}
