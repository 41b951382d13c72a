// Stand-in for Android's Android.App namespace (activities, the application, dialogs, attributes), as the app calls it.
// The device (Device/Device.cs) drives the lifecycle; these classes hold the state and the overridable hooks.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public Type ParentActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Application : ContextWrapper
    {
        public Application() { Context = this; }

        /// <summary>
        /// Both arguments are ignored here, while in Xamarin.Android this constructor wraps an
        /// existing Java object through them.
        /// </summary>
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public static Context Context { get; private set; }

        public virtual void OnCreate() { }
    }

    public class ActionBar : Java.Lang.Object
    {
        internal bool DisplayHomeAsUp;

        /// <summary>
        /// Only records the flag here, while Android's action bar also shows the up arrow.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;
    }

    public class Activity : ContextThemeWrapper
    {
        // The inflated content view and the result handed back to the caller.
        internal View ContentView;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        // The device's bookkeeping: 0 destroyed, 1 created (or stopped), 2 started, 3 resumed; who asked for a result.
        internal int State;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal AndroidX.Fragment.App.Fragment RequestFragment;

        public Intent Intent { get; set; }

        public string Title { get; set; }

        public ScreenOrientation RequestedOrientation { get; set; }

        public bool IsFinishing { get; private set; }

        public Resources.Theme Theme { get; } = new Resources.Theme();

        public ActionBar ActionBar { get; } = new ActionBar();

        public IWindowManager WindowManager { get; } = new WindowManagerImpl();

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public MenuInflater MenuInflater => new MenuInflater(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Android.Host.Device.Current?.StartActivity(this, intent, requestCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            IsFinishing = true;
            Android.Host.Device.Current?.Finish(this);
        }

        public void RunOnUiThread(Action action) => Handler.RunOnUiThread(action);
    }

    public class Dialog : Java.Lang.Object
    {
        // The dialogs on screen, newest last.
        internal static readonly List<Dialog> Showing = new List<Dialog>();
        private volatile bool _isShowing;

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }

        internal string Title { get; private set; }

        internal bool Cancelable { get; private set; } = true;

        public bool IsShowing => _isShowing;

        public Window Window { get; } = new Window();

        public void SetTitle(string title) => Title = title;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void Show()
        {
            _isShowing = true;
            // Only marks the dialog as shown and records it in Showing, with no window created,
            // unlike Android.
            lock (Showing) if (!Showing.Contains(this)) Showing.Add(this);
        }

        public void Dismiss()
        {
            _isShowing = false;
            lock (Showing) Showing.Remove(this);
        }
    }

    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1, ButtonNegative = -2;

        // Button id (ButtonPositive / ButtonNegative) to its text and click handler.
        internal readonly SortedDictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons =
            new SortedDictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        protected internal AlertDialog(Context context) : base(context) { }

        internal string Message { get; private set; }

        internal View View { get; set; }

        public void SetMessage(string message) => Message = message;

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonPositive, text, handler);

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNegative, text, handler);

        private void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler) =>
            Buttons[which] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private readonly List<Action<AlertDialog>> _setup = new List<Action<AlertDialog>>();

            public Builder(Context context) { _context = context; }

            private Builder With(Action<AlertDialog> setup)
            {
                _setup.Add(setup);
                return this;
            }

            protected virtual AlertDialog NewDialog(Context context) => new AlertDialog(context);

            public Builder SetTitle(string title) => With(d => d.SetTitle(title));
            public Builder SetTitle(int titleId) => SetTitle(_context.GetString(titleId));
            public Builder SetMessage(string message) => With(d => d.SetMessage(message));
            public Builder SetMessage(int messageId) => SetMessage(_context.GetString(messageId));
            /// <summary>
            /// Ignores the icon here, unlike Android's builder, which shows it in the dialog's
            /// title.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetView(View view) => With(d => d.View = view);
            public Builder SetCancelable(bool cancelable) => With(d => d.SetCancelable(cancelable));
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton(text, handler));
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton2(text, handler));
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_context.GetString(textId), handler);

            public AlertDialog Create()
            {
                var dialog = NewDialog(_context);
                foreach (var setup in _setup) setup(dialog);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        private readonly Android.Widget.ProgressBar _bar;

        public ProgressDialog(Context context) : base(context) { _bar = new Android.Widget.ProgressBar(context); }

        public int Max { get => _bar.Max; set => _bar.Max = value; }

        public int Progress { get => _bar.Progress; set => _bar.Progress = value; }

        public void IncrementProgressBy(int diff) => _bar.IncrementProgressBy(diff);
    }

    [Flags]
    public enum PendingIntentFlags { }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Intent _intent;

        private PendingIntent(Context context, Intent intent)
        {
            _context = context;
            _intent = intent;
        }

        /// <summary>
        /// The request code and flags are ignored here, while on Android they decide which existing
        /// pending intent is returned or updated.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

        public void Send() => _context.StartActivity(_intent);

        public class CanceledException : Java.Lang.Exception { }
    }
}
