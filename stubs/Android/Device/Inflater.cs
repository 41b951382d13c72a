// Stand-in for Android's resource compiler and inflaters (the host side of the Android stand-in): reads the app's own
// Resources folder (layouts, menus, preference XML, strings) and its AndroidManifest.xml from the app's output folder,
// resolving names through the app's Resource class, and builds the stand-in views, menus and preferences from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Preference;

namespace Android.Host
{
    internal static class Inflater
    {
        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        private static Assembly _app;
        private static string _folder;
        private static Dictionary<string, Dictionary<string, int>> _names;
        private static Dictionary<int, string> _idNames;

        // Reads the app's Resource class, strings and manifest.
        internal static void Load(Assembly app)
        {
            _app = app;
            _folder = Path.GetDirectoryName(app.Location);
            var resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            _names = resource.GetNestedTypes().ToDictionary(t => t.Name, t => t.GetFields().Where(f => f.IsLiteral)
                .ToDictionary(f => f.Name, f => (int)f.GetRawConstantValue()));
            _idNames = new Dictionary<int, string>();
            foreach (var id in typeof(Android.Resource.Id).GetFields().Concat(resource.GetNestedType("Id").GetFields()))
                _idNames.TryAdd((int)id.GetRawConstantValue(), id.DeclaringType == typeof(Android.Resource.Id) ? "android:" + id.Name.ToLowerInvariant() : id.Name);

            var strings = Resources.App.Strings;
            foreach (var s in XDocument.Load(Path.Combine(_folder, "Resources", "values", "strings.xml")).Root.Elements("string"))
                if (Names("String").TryGetValue((string)s.Attribute("name"), out var id)) strings[id] = Unescape(s.Value);

            var manifest = XDocument.Load(Path.Combine(_folder, "Properties", "AndroidManifest.xml")).Root;
            Context.AppPackageName = (string)manifest.Attribute("package");
            PackageManager.Instance.Installed.Clear();
            PackageManager.Instance.Installed[Context.AppPackageName] = new PackageInfo
            {
                VersionName = (string)manifest.Attribute(A + "versionName"),
                VersionCode = (int?)manifest.Attribute(A + "versionCode") ?? 0
            };
        }

        internal static Dictionary<string, int> Names(string kind) => _names.TryGetValue(kind, out var names) ? names : new Dictionary<string, int>();

        // The app's name of a resource id of the kind, or null.
        internal static string NameOf(string kind, int id) => Names(kind).FirstOrDefault(p => p.Value == id).Key;

        private static string Unescape(string value) =>
            value.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Replace("\\@", "@");

        internal static int IdOf(string name)
        {
            if (name.StartsWith("android:")) return _idNames.FirstOrDefault(p => p.Value == name).Key;
            return Names("Id").TryGetValue(name, out var id) ? id : throw new ArgumentException($"no id '{name}'");
        }

        internal static string IdName(int id) => _idNames != null && _idNames.TryGetValue(id, out var name) ? name : null;

        // The XML file of a resource id of the kind (Layout → layout, Menu → menu, Xml → xml); the field name is the file name.
        private static XElement File(string kind, int id)
        {
            var name = NameOf(kind, id) ?? throw new Resources.NotFoundException($"{kind} resource ID #0x{id:x}");
            return XDocument.Load(Path.Combine(_folder, "Resources", kind.ToLowerInvariant(), name + ".xml")).Root;
        }

        // "@string/x" → the string; "@+id/x" / "@id/x" → the id; anything else as it stands.
        private static string Text(XElement e, string attribute)
        {
            var value = (string)e.Attribute(A + attribute);
            if (value == null || !value.StartsWith("@string/")) return value;
            return Resources.App.GetString(Names("String")[value.Substring(8)]);
        }

        private static int Id(XElement e)
        {
            var value = (string)e.Attribute(A + "id");
            if (value == null) return View.NoId;
            var name = value.Substring(value.IndexOf('/') + 1);
            return value.StartsWith("@android:") ? IdOf("android:" + name) : Names("Id")[name];
        }

        internal static View Inflate(LayoutInflater inflater, int resource, ViewGroup root, bool attachToRoot)
        {
            View view;
            // These two framework layouts become a plain TextView with id text1 here, while
            // Android's spinner drop-down item is a CheckedTextView and both carry styling that is
            // not reproduced.
            if (resource == Android.Resource.Layout.SimpleListItem1 || resource == Android.Resource.Layout.SimpleSpinnerDropDownItem)
                view = new TextView(inflater.Context) { Id = Android.Resource.Id.Text1 };
            else view = Build(File("Layout", resource), inflater);
            // With a root but attachToRoot false, Android still uses the root to give the view its
            // layout params, but here the root is ignored.
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        private static View Build(XElement e, LayoutInflater inflater)
        {
            var name = e.Name.LocalName;
            if (name == "fragment") return Fragment(e, inflater);
            var type = name.Contains('.') ? _app.GetType(name) ?? typeof(View).Assembly.GetType(name)
                : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(t => t != null);
            if (type == null) throw new InvalidOperationException($"no view class '{name}'");
            var view = (View)Activator.CreateInstance(type, inflater.Context);
            view.Id = Id(e);
            // Only visibility, enabled, text, hint, inputType, checked and max are read, and every
            // other attribute, sizes and margins included, is dropped, unlike Android.
            view.Visibility = (string)e.Attribute(A + "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            if ((string)e.Attribute(A + "enabled") == "false") view.Enabled = false;
            if (view is TextView text)
            {
                text.Text = Text(e, "text");
                text.Hint = Text(e, "hint");
                text.Password = ((string)e.Attribute(A + "inputType"))?.Contains("Password") == true;
            }
            if (view is CompoundButton compound) compound.Checked = (string)e.Attribute(A + "checked") == "true";
            if (view is ProgressBar progress && int.TryParse((string)e.Attribute(A + "max"), out var max)) progress.Max = max;
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) group.AddView(Build(child, inflater));
            return view;
        }

        // <fragment android:name="…">: the fragment joins the activity's (or the fragment's own child) manager
        // and its view takes the fragment's place in the layout.
        private static View Fragment(XElement e, LayoutInflater inflater)
        {
            var name = (string)e.Attribute(A + "name") ?? (string)e.Attribute("class");
            var type = _app.GetType(name) ?? typeof(View).Assembly.GetType(name) ?? throw new InvalidOperationException($"no fragment class '{name}'");
            var manager = inflater.Owner?.ChildFragmentManager ?? ((FragmentActivity)inflater.Context).SupportFragmentManager;
            var fragment = (Fragment)Activator.CreateInstance(type);
            fragment.Id = Id(e);
            fragment.Tag = (string)e.Attribute(A + "tag");
            fragment.FragmentManager = manager;
            fragment.Activity = manager.Host;
            manager.Fragments.Add(fragment);
            Device.MoveTo(fragment, 1);
            // A fragment without a view gets an empty FrameLayout here, where Android throws an
            // IllegalStateException saying the fragment did not create a view.
            var view = fragment.RootView ?? new FrameLayout(inflater.Context);
            if (view.Id == View.NoId) view.Id = fragment.Id;
            return view;
        }

        internal static void InflateMenu(int menuRes, IMenu menu)
        {
            // Descendants flattens the items of nested submenus into this one menu, where Android
            // would build a submenu for them.
            foreach (var item in File("Menu", menuRes).Descendants("item"))
            {
                var added = new Views.MenuItem(Id(item), Text(item, "title"));
                added.SetVisible((string)item.Attribute(A + "visible") != "false").SetEnabled((string)item.Attribute(A + "enabled") != "false");
                ((Views.Menu)menu).Items.Add(added);
            }
        }

        // The preferences of a preference XML, each showing (and, for a check box, saving) its value.
        internal static IEnumerable<Preference> Preferences(Context context, PreferenceManager manager, int xmlRes)
        {
            foreach (var e in File("Xml", xmlRes).Elements())
            {
                // Unknown element names fall back to a plain Preference here, where Android's
                // inflater throws. Only top-level elements are read, so a category's children are
                // skipped.
                var type = typeof(Preference).Assembly.GetType("AndroidX.Preference." + e.Name.LocalName) ?? typeof(Preference);
                var preference = (Preference)Activator.CreateInstance(type, context);
                preference.PreferenceManager = manager;
                preference.Key = (string)e.Attribute(A + "key");
                preference.Title = Text(e, "title");
                preference.Summary = Text(e, "summary");
                if (preference is CheckBoxPreference check)
                    check.Checked = manager.SharedPreferences.GetBoolean(preference.Key, (string)e.Attribute(A + "defaultValue") == "true");
                yield return preference;
            }
        }
    }
}
