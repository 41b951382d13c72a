// Stand-in for the Android OS's part on a phone (the host side of the Android stand-in): it creates the app's
// [Application], starts its launcher activity, keeps the activity stack and runs the activity and fragment lifecycles
// on one UI thread, answers permission requests and takes what a person does to the phone. One device runs at a time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Preference;

namespace Android.Host
{
    public sealed partial class Device : IDisposable
    {
        internal static Device Current;
        private readonly UiLoop _ui;
        private readonly List<Activity> _stack = new List<Activity>();
        private readonly Dictionary<Activity, Views.Menu> _menus = new Dictionary<Activity, Views.Menu>();
        private readonly StreamWriter _log;

        private Device(Assembly app, string dataFolder)
        {
            App = app;
            DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            _log = new StreamWriter(Path.Combine(dataFolder, "logcat.txt"), true) { AutoFlush = true };
            _ui = new UiLoop(e =>
            {
                Util.Log.Error("Device", e.ToString());
                Event($"crash: {e.GetType().Name}: {e.Message}");
            });
        }

        public Assembly App { get; }

        public string DataFolder { get; }

        // What happened besides the screen: intents that left the app, services, permission answers, crashes.
        public List<string> Events { get; } = new List<string>();

        // The intents that left the app (store link, settings, camera…), oldest first.
        public List<Intent> Outside { get; } = new List<Intent>();

        // Permission requests are granted unless this is set.
        public bool DenyPermissions { get; set; }

        public Activity Top => _stack.LastOrDefault();

        public IReadOnlyList<Activity> Stack => _stack;

        // Starts the app in the data folder (kept between runs: preferences, database, files).
        public static Device Start(Assembly app, string dataFolder)
        {
            Current?.Dispose();
            var device = Current = new Device(app, dataFolder);
            Context.DataFolder = dataFolder;
            Context.Preferences.Clear();
            Context.GrantedPermissions.Clear();
            Toast.Shown.Clear();
            lock (Android.App.Dialog.Showing) Android.App.Dialog.Showing.Clear();
            ConnectivityManager.Instance.Active = new NetworkInfo(ConnectivityType.Wifi);
            Locations.LocationManager.Instance.GpsEnabled = true;
            lock (Locations.LocationManager.Instance.Listeners) Locations.LocationManager.Instance.Listeners.Clear();
            Util.Log.Output = device._log;
            OS.Handler.UiContext = device._ui;
            Inflater.Load(app);
            device.Ui(() =>
            {
                // Unlike Android, which falls back to a plain Application when the app declares
                // none, this stub needs a type marked with ApplicationAttribute and throws from
                // First when there is none.
                var type = app.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                var ctor = type.GetConstructor(new[] { typeof(IntPtr), typeof(Runtime.JniHandleOwnership) });
                var application = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(type));
                application.OnCreate();
                var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                application.StartActivity(new Intent(application, launcher));
            });
            device.Idle();
            return device;
        }

        public void Dispose()
        {
            if (Current == this) Current = null;
            if (OS.Handler.UiContext == _ui) OS.Handler.UiContext = null;
            _ui.Stop();
            Util.Log.Output = null;
            _log.Dispose();
        }

        // Runs the work on the UI thread and waits for it (its exception comes back to the caller).
        public void Ui(Action action) => _ui.Send(_ => action(), null);

        public T Ui<T>(Func<T> func)
        {
            var result = default(T);
            Ui(() => { result = func(); });
            return result;
        }

        internal void Post(Action action) => _ui.Post(_ => action(), null);

        // Waits until the UI thread has nothing left to do (at most timeoutMs).
        public void Idle(int timeoutMs = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            for (var quiet = 0; quiet < 3 && DateTime.UtcNow < end; Thread.Sleep(10)) quiet = _ui.Pending == 0 ? quiet + 1 : 0;
        }

        public void Wait(int ms)
        {
            Thread.Sleep(ms);
            Idle();
        }

        // Waits until the condition (checked on the UI thread) holds; false after the timeout.
        public bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!Ui(condition))
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(20);
            }
            Idle();
            return true;
        }

        internal void Event(string text)
        {
            lock (Events) Events.Add(text);
            Util.Log.Info("Device", text);
        }

        // ---- activities ----

        internal void StartActivity(Context from, Intent intent, int requestCode, Fragment fragment)
        {
            // Only the intent's action is matched, and only against this app's activities.
            // Categories and data are not checked. An intent that no activity here takes is
            // recorded in Outside instead of going to another app or throwing
            // ActivityNotFoundException as on Android.
            var type = intent.ComponentType ?? App.GetTypes().FirstOrDefault(t => intent.Action != null && typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            if (type == null)
            {
                lock (Outside) Outside.Add(intent);
                Event($"intent left the app: {intent.Action} {intent.Data}".TrimEnd());
                return;
            }
            Post(() => Launch(type, intent, from as Activity, requestCode, fragment));
        }

        private void Launch(Type type, Intent intent, Activity caller, int requestCode, Fragment fragment)
        {
            // Unlike Android, where ClearTask works only together with NewTask, this flag alone
            // empties the whole stack here. The old activities are destroyed before the new one is
            // created.
            if ((intent.Flags & ActivityFlags.ClearTask) != 0)
                foreach (var old in _stack.ToArray().Reverse()) Destroy(old);
            var below = Top;
            if (below?.State == 3) Pause(below);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.Caller = requestCode >= 0 ? caller : null;
            activity.RequestCode = requestCode;
            activity.RequestFragment = fragment;
            _stack.Add(activity);
            activity.State = 1;
            activity.PerformCreate(null);
            MoveFragments(activity, 1);
            if (!activity.IsFinishing) Resume(activity);
            if (below == null || below == Top || !_stack.Contains(below)) return;
            below.PerformStop();
            below.State = 1;
        }

        private void Resume(Activity activity)
        {
            if (activity.State < 2)
            {
                activity.PerformStart();
                activity.State = 2;
                MoveFragments(activity, 2);
            }
            activity.PerformResume();
            activity.State = 3;
            MoveFragments(activity, 3);
        }

        private void Pause(Activity activity)
        {
            MoveFragments(activity, 2);
            activity.PerformPause();
            activity.State = 2;
        }

        private void Destroy(Activity activity)
        {
            if (activity.State == 3) Pause(activity);
            if (activity.State >= 2) activity.PerformStop();
            foreach (var fragment in Fragments(activity).Reverse()) Destroy(fragment);
            activity.PerformDestroy();
            activity.State = 0;
            _stack.Remove(activity);
            _menus.Remove(activity);
            if (Popup?.Context == activity) Popup = null;
            lock (Android.App.Dialog.Showing) Android.App.Dialog.Showing.RemoveAll(d => d.Context == activity);
        }

        // Activity.Finish: the activity leaves the stack; its caller gets the result; the one below comes back.
        internal void Finish(Activity activity) => Post(() =>
        {
            if (!_stack.Contains(activity)) return;
            var wasTop = activity == Top;
            // Unlike Android, where the finishing activity is stopped and destroyed only after the
            // one below has resumed, this stub destroys it first, then delivers the result and
            // resumes the one below.
            Destroy(activity);
            if (activity.Caller != null && activity.Caller.State > 0)
            {
                if (activity.RequestFragment != null)
                    activity.RequestFragment.OnActivityResult(activity.RequestCode, (int)activity.ResultCode, activity.ResultData);
                else activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
            if (Top == null) Event("app closed");
            else if (wasTop) Resume(Top);
        });

        // As Android 5 and later: a service is started only by an explicit intent.
        internal void StartService(Intent service) => Event(service.ComponentType == null && service.Package == null
            ? throw new Java.Lang.IllegalArgumentException("Service Intent must be explicit: " + service.Action)
            : $"service started: {service.ComponentType?.Name ?? service.Action}");

        internal void RequestPermissions(Fragment fragment, string[] permissions, int requestCode) => Post(() =>
        {
            // Unlike Android, no permission dialog appears, and permissions already granted are
            // asked again. Every requested permission gets the same answer at once, taken from
            // DenyPermissions.
            var results = permissions.Select(p => DenyPermissions ? Permission.Denied : Permission.Granted).ToArray();
            foreach (var permission in permissions) if (!DenyPermissions) Context.GrantedPermissions.Add(permission);
            Event($"permissions {(DenyPermissions ? "denied" : "granted")}: {string.Join(", ", permissions.Select(p => p.Split('.').Last()))}");
            fragment.OnRequestPermissionsResult(requestCode, permissions, results);
        });

        // ---- fragments ----

        internal static IEnumerable<Fragment> Fragments(Activity activity) =>
            activity is FragmentActivity host ? Fragments(host.SupportFragmentManager) : Enumerable.Empty<Fragment>();

        private static IEnumerable<Fragment> Fragments(FragmentManager manager) =>
            manager.Fragments.ToArray().SelectMany(f => new[] { f }.Concat(f.ChildManager == null ? Enumerable.Empty<Fragment>() : Fragments(f.ChildManager)));

        private static void MoveFragments(Activity activity, int state)
        {
            if (activity is FragmentActivity host)
                foreach (var fragment in host.SupportFragmentManager.Fragments.ToArray()) MoveTo(fragment, state);
        }

        // Brings a fragment (and its children) up to the state: 1 view created, 2 activity created, 3 resumed.
        internal static void MoveTo(Fragment fragment, int state, ViewGroup container = null)
        {
            if (fragment.State < 1)
            {
                fragment.State = 1;
                fragment.OnAttach(fragment.Activity);
                fragment.OnCreate(null);
                // Unlike AndroidX, this stub never calls onViewCreated, onStart or onStop on a
                // fragment. Its lifecycle here is only attach, create and create view, then
                // activity created, then resume.
                fragment.RootView = fragment.OnCreateView(new LayoutInflater(fragment.Activity) { Owner = fragment }, container, null);
            }
            if (state >= 2 && fragment.State < 2)
            {
                fragment.State = 2;
                fragment.OnActivityCreated(null);
            }
            if (state >= 3 && fragment.State < 3)
            {
                fragment.State = 3;
                fragment.OnResume();
            }
            // Unlike AndroidX, which calls the fragment's onPause, moving down from resumed only
            // lowers the state number here.
            if (state < 3 && fragment.State == 3) fragment.State = 2;
            if (fragment.ChildManager != null)
                foreach (var child in fragment.ChildManager.Fragments.ToArray()) MoveTo(child, state);
        }

        internal static void Destroy(Fragment fragment)
        {
            if (fragment.State == 0) return;
            fragment.State = 0;
            // Unlike AndroidX, no onPause, onStop or onDetach is called here, only onDestroyView
            // and then onDestroy.
            fragment.OnDestroyView();
            fragment.OnDestroy();
        }

        // FragmentTransaction.Commit: run on the UI thread's next turn, as Android does.
        internal static void Commit(FragmentManager manager, List<KeyValuePair<int, Fragment>> replacements) => OS.Handler.Post(() =>
        {
            var root = manager.Parent != null ? manager.Parent.RootView : manager.Host.ContentView;
            foreach (var replacement in replacements)
            {
                var container = root?.FindViewById(replacement.Key) as ViewGroup;
                foreach (var old in manager.Fragments.Where(f => f.Id == replacement.Key).ToArray())
                {
                    Destroy(old);
                    if (old.RootView != null) container?.RemoveView(old.RootView);
                    manager.Fragments.Remove(old);
                }
                var fragment = replacement.Value;
                fragment.Id = replacement.Key;
                fragment.FragmentManager = manager;
                fragment.Activity = manager.Host;
                manager.Fragments.Add(fragment);
                MoveTo(fragment, Math.Max(1, manager.Parent?.State ?? manager.Host.State), container);
                if (fragment.RootView != null) container?.AddView(fragment.RootView);
            }
        });

        // ---- options menu ----

        // The top activity's options menu: the activity's items, then its fragments'; prepared before each use.
        public IMenu Menu() => Ui(BuildMenu);

        private IMenu BuildMenu()
        {
            var activity = Top;
            if (activity == null || activity.State < 3) return null;
            var fragments = Fragments(activity).Where(f => f.HasOptionsMenu && f.State > 0).ToArray();
            if (!_menus.TryGetValue(activity, out var menu) || !menu.Owners.SequenceEqual(fragments))
            {
                _menus[activity] = menu = new Views.Menu { Owners = fragments };
                activity.OnCreateOptionsMenu(menu);
                foreach (var fragment in fragments) fragment.OnCreateOptionsMenu(menu, activity.MenuInflater);
            }
            activity.OnPrepareOptionsMenu(menu);
            foreach (var fragment in fragments) fragment.OnPrepareOptionsMenu(menu);
            return menu;
        }

        private void Select(IMenuItem item)
        {
            var activity = Top;
            if (activity.OnOptionsItemSelected(item)) return;
            foreach (var fragment in Fragments(activity).Where(f => f.HasOptionsMenu && f.State > 0))
                if (fragment.OnOptionsItemSelected(item)) return;
        }

        // ---- what a person does ----

        private void Act(Action action)
        {
            Idle();
            Ui(action);
            Idle();
        }

        // The visible view with that id name, on the open dialog first, then on the top activity.
        public View Find(string idName) => Ui(() =>
        {
            var id = Inflater.IdOf(idName);
            var dialog = TopDialog as AlertDialog;
            return Visible(dialog?.View, id).Concat(Visible(Top?.ContentView, id)).FirstOrDefault();
        });

        // The visible views with the id under the view, in layout order.
        private static IEnumerable<View> Visible(View view, int id)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return Enumerable.Empty<View>();
            var self = view.Id == id ? new[] { view } : Enumerable.Empty<View>();
            return view is ViewGroup group ? self.Concat(Enumerable.Range(0, group.ChildCount).SelectMany(i => Visible(group.GetChildAt(i), id))) : self;
        }

        private T Need<T>(string idName) where T : View =>
            Find(idName) as T ?? throw new InvalidOperationException($"no visible {typeof(T).Name} '{idName}'");

        internal Android.App.Dialog TopDialog
        {
            get { lock (Android.App.Dialog.Showing) return Android.App.Dialog.Showing.LastOrDefault(); }
        }

        public void Tap(string idName)
        {
            var preference = Ui(() => Fragments(Top).OfType<PreferenceFragmentCompat>().SelectMany(f => f.Preferences).FirstOrDefault(p => p.Key == idName));
            if (preference != null)
            {
                Act(() => preference.PerformClick());
                return;
            }
            Click(Need<View>(idName), idName);
        }

        // A finger on the view: a switch or check box toggles, then its click.
        private void Click(View view, string name) => Act(() =>
        {
            // On a phone a tap on a disabled view is ignored. Here it throws
            // InvalidOperationException.
            if (!view.Enabled) throw new InvalidOperationException($"'{name}' is disabled");
            if (view is CompoundButton button) button.Checked = !button.Checked;
            view.PerformClick();
        });

        public void Type(string idName, string text)
        {
            var view = Need<EditText>(idName);
            Act(() => view.Text = view.Enabled ? text : throw new InvalidOperationException($"'{idName}' is disabled"));
        }

        // Picks a spinner row by its index or its text.
        public void Select(string idName, string choice)
        {
            var spinner = Need<Spinner>(idName);
            WaitFor(() => spinner.Enabled && RowOf(spinner, choice) >= 0, 3000);
            Act(() =>
            {
                if (!spinner.Enabled) throw new InvalidOperationException($"'{idName}' is disabled");
                var index = RowOf(spinner, choice);
                if (index < 0) throw new InvalidOperationException($"no row '{choice}' in '{idName}'");
                spinner.SetSelection(index);
            });
        }

        // The spinner's row by its index or text (a person waits for the list to be there).
        private static int RowOf(Spinner spinner, string choice)
        {
            var rows = Host.Screen.Rows(spinner.Adapter, spinner);
            var index = int.TryParse(choice, out var i) ? i : rows.FindIndex(r => string.Equals(r, choice, StringComparison.OrdinalIgnoreCase));
            if (index < 0) index = rows.FindIndex(r => r.StartsWith(choice, StringComparison.OrdinalIgnoreCase));
            return index < rows.Count ? index : -1;
        }

        public void Item(string listIdName, int index)
        {
            var list = Need<ListView>(listIdName);
            Act(() =>
            {
                if (index < 0 || index >= (list.Adapter?.Count ?? 0)) throw new InvalidOperationException($"no row {index} in '{listIdName}'");
                var owner = Fragments(Top).OfType<ListFragment>().FirstOrDefault(f => f.ListView == list);
                var row = list.Adapter.GetView(index, null, list);
                if (owner == null) throw new InvalidOperationException($"'{listIdName}' takes no taps");
                // Only a ListFragment's list takes a row tap here. On Android, a ListView's
                // item-click listener would also get it.
                owner.OnListItemClick(list, row, index, index);
            });
        }

        // The open popup menu (shown until an item is picked or back is pressed).
        internal PopupMenu Popup;

        internal void ShowPopup(PopupMenu popup) => Popup = popup;

        // Picks an item of the open popup menu, else of the options menu.
        public void Menu(string itemIdName) => Act(() =>
        {
            var popup = Popup;
            var item = (popup?.Menu ?? Menu())?.FindItem(Inflater.IdOf(itemIdName));
            if (item == null || !item.IsVisible || !item.IsEnabled) throw new InvalidOperationException($"no menu item '{itemIdName}'");
            Popup = null;
            if (popup != null) popup.PerformItemClick(item);
            else Select(item);
        });

        // Presses the open dialog's button by its text, or "positive" / "negative".
        public void Dialog(string button) => Act(() =>
        {
            var dialog = TopDialog as AlertDialog ?? throw new InvalidOperationException("no dialog");
            var which = dialog.Buttons.FirstOrDefault(b => string.Equals(b.Value.Key, button, StringComparison.OrdinalIgnoreCase)
                || (button == "positive" && b.Key == AlertDialog.ButtonPositive) || (button == "negative" && b.Key == AlertDialog.ButtonNegative));
            if (which.Value.Key == null) throw new InvalidOperationException($"no dialog button '{button}'");
            which.Value.Value?.Invoke(dialog, new DialogClickEventArgs());
            dialog.Dismiss();
        });

        public void Back() => Act(() =>
        {
            if (Popup != null)
            {
                Popup = null;
                return;
            }
            var dialog = TopDialog;
            if (dialog != null)
            {
                // Android cancels a cancelable dialog on back, so its cancel listener runs before
                // it is dismissed. This stub only calls Dismiss.
                if (dialog.Cancelable) dialog.Dismiss();
                return;
            }
            Top?.OnBackPressed();
        });

        public void Up() => Act(() =>
        {
            if (Top == null || !Top.ActionBar.DisplayHomeAsUp) throw new InvalidOperationException("no up button");
            Select(new Views.MenuItem(Android.Resource.Id.Home, "Up"));
        });

        // off, wifi or mobile.
        public void Network(string state) => Act(() => ConnectivityManager.Instance.Active = state switch
        {
            "off" => null,
            "wifi" => new NetworkInfo(ConnectivityType.Wifi),
            "mobile" => new NetworkInfo(ConnectivityType.Mobile),
            _ => throw new ArgumentException("network off|wifi|mobile")
        });

        public string Screen() => Ui(() => Host.Screen.Dump(this));

        internal int ToastsSeen, EventsSeen;

        // The UI thread: a looper with a SynchronizationContext, so `await` in UI code comes back to it.
        private sealed class UiLoop : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
            private readonly Thread _thread;
            private readonly Action<Exception> _onError;
            private int _pending;

            public UiLoop(Action<Exception> onError)
            {
                _onError = onError;
                _thread = new Thread(Run) { IsBackground = true, Name = "main" };
                _thread.Start();
            }

            public int Pending => Volatile.Read(ref _pending);

            public override SynchronizationContext CreateCopy() => this;

            public override void Post(SendOrPostCallback d, object state)
            {
                Interlocked.Increment(ref _pending);
                try { _queue.Add(() => d(state)); }
                catch (InvalidOperationException) { Interlocked.Decrement(ref _pending); }
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _thread)
                {
                    d(state);
                    return;
                }
                ExceptionDispatchInfo error = null;
                using var done = new ManualResetEventSlim();
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e is TargetInvocationException t ? t.InnerException : e); }
                    finally { done.Set(); }
                }, null);
                done.Wait();
                error?.Throw();
            }

            public void Stop() => _queue.CompleteAdding();

            private void Run()
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { _onError(e); }
                    finally { Interlocked.Decrement(ref _pending); }
                }
            }
        }
    }
}
