// Stand-in for the AndroidX libraries (Xamarin.AndroidX.AppCompat, .Fragment, .Core, .Preference), as the app calls them.
// The device (Device/Device.cs) drives the fragments' lifecycle; the managers keep which fragment sits in which container.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        private FragmentManager _childFragmentManager;

        // The device's bookkeeping: 0 none, 1 view created, 2 activity created, 3 resumed; the view OnCreateView gave.
        internal int State;
        internal View RootView;

        internal FragmentManager ChildManager => _childFragmentManager;

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public Resources Resources => Context.Resources;

        public FragmentManager FragmentManager { get; internal set; }

        public FragmentManager ChildFragmentManager => _childFragmentManager ??= new FragmentManager(Activity) { Parent = this };

        public int Id { get; internal set; }

        public string Tag { get; internal set; }

        public bool HasOptionsMenu { get; set; }

        public bool RetainInstance { get; set; }

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnLowMemory() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public void RequestPermissions(string[] permissions, int requestCode) => Android.Host.Device.Current?.RequestPermissions(this, permissions, requestCode);

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode) => Android.Host.Device.Current?.StartActivity(Activity, intent, requestCode, this);
    }

    public class DialogFragment : Fragment
    {
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
    }

    // As Android's, its view is a ListView showing ListAdapter.
    public class ListFragment : Fragment
    {
        private IListAdapter _listAdapter;

        public IListAdapter ListAdapter
        {
            get => _listAdapter;
            set
            {
                _listAdapter = value;
                if (ListView != null) ListView.Adapter = value;
            }
        }

        public ListView ListView { get; private set; }

        /// <summary>
        /// Here the fragment's view is the bare ListView with id list, while AndroidX's
        /// ListFragment wraps its list in a frame with a progress container.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) =>
            ListView = new ListView(Context) { Id = Android.Resource.Id.List, Adapter = _listAdapter };

        public virtual void OnListItemClick(ListView l, View v, int position, long id) { }
    }

    public class FragmentActivity : Activity
    {
        public FragmentActivity() { SupportFragmentManager = new FragmentManager(this); }

        public FragmentManager SupportFragmentManager { get; }
    }

    public class FragmentManager : Java.Lang.Object
    {
        // The fragments added, each in its container (its Id), newest last.
        internal readonly List<Fragment> Fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity host) { Host = host; }

        internal FragmentActivity Host { get; }

        // The fragment whose child manager this is (null: the activity's own).
        internal Fragment Parent;

        public Fragment FindFragmentById(int id) => Fragments.LastOrDefault(fragment => fragment.Id == id);

        public Fragment FindFragmentByTag(string tag) => Fragments.LastOrDefault(fragment => fragment.Tag == tag);

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<KeyValuePair<int, Fragment>> _replacements = new List<KeyValuePair<int, Fragment>>();

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _replacements.Add(new KeyValuePair<int, Fragment>(containerViewId, fragment));
            return this;
        }

        public int Commit()
        {
            Android.Host.Device.Commit(_manager, _replacements);
            // Always returns 0 here, while AndroidX returns the back-stack entry id, or a negative
            // number when the transaction was not added to the back stack.
            return 0;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing here, while AppCompat's Hide hides the bar.
        /// </summary>
        public void Hide() { }
    }

    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar { get; } = new ActionBar();
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        protected internal AlertDialog(Context context) : base(context) { }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context) { }

            protected override Android.App.AlertDialog NewDialog(Context context) => new AlertDialog(context);
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id, null);

        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Preference
{
    public class PreferenceManager : Java.Lang.Object
    {
        private readonly Context _context;

        internal PreferenceManager(Context context)
        {
            _context = context;
            SharedPreferencesName = context.PackageName + "_preferences";
        }

        public string SharedPreferencesName { get; set; }

        public ISharedPreferences SharedPreferences => _context.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
    }

    public class Preference : Java.Lang.Object
    {
        public Preference(Context context) { }

        public string Key { get; set; }

        public string Summary { get; set; }

        internal string Title { get; set; }

        internal PreferenceManager PreferenceManager { get; set; }

        public ISharedPreferences SharedPreferences => PreferenceManager?.SharedPreferences;

        public event System.EventHandler<PreferenceClickEventArgs> PreferenceClick;

        // A tap: a check box flips (and saves); then the click listener hears of it.
        internal virtual void PerformClick() => PreferenceClick?.Invoke(this, new PreferenceClickEventArgs());

        public class PreferenceClickEventArgs : System.EventArgs { }
    }

    // As Android's, a change of Checked is saved to the preferences under Key.
    public class CheckBoxPreference : Preference
    {
        private bool _checked;

        public CheckBoxPreference(Context context) : base(context) { }

        internal override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                _checked = value;
                // Saved on every set here, even to the same value, while AndroidX persists only on
                // a change or on the first set.
                SharedPreferences?.Edit().PutBoolean(Key, value).Apply();
            }
        }
    }

    public abstract class PreferenceFragmentCompat : AndroidX.Fragment.App.Fragment
    {
        private PreferenceManager _preferenceManager;

        // The preferences inflated from the XML given to SetPreferencesFromResource (the device's part).
        internal readonly List<Preference> Preferences = new List<Preference>();

        public PreferenceManager PreferenceManager => _preferenceManager ??= new PreferenceManager(Context);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Always passes a null root key here, while AndroidX passes the root key stored in the
            // fragment's arguments, if any.
            OnCreatePreferences(savedInstanceState, null);
        }

        public abstract void OnCreatePreferences(Bundle savedInstanceState, string rootKey);

        /// <summary>
        /// The key is ignored here, so the whole XML is loaded, while AndroidX uses it to root the
        /// preferences at the screen with that key.
        /// </summary>
        public void SetPreferencesFromResource(int preferencesResId, string key)
        {
            Preferences.Clear();
            Preferences.AddRange(Android.Host.Inflater.Preferences(Context, PreferenceManager, preferencesResId));
        }

        public Preference FindPreference(string key) => Preferences.FirstOrDefault(preference => preference.Key == key);
    }
}
