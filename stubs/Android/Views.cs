// Stand-in for Android's Android.Views, Android.Views.Animations and Android.Views.InputMethods namespaces, as the app
// calls them. Inflating layouts and menus from the app's XML is the device's part (Device/Inflater.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum SoftInput { StateHidden = 2, AdjustResize = 16 }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation180 = 2 }

    public enum MotionEventActions { Down = 0, Up = 1, Cancel = 3 }

    public sealed class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action) { Action = action; }

        public MotionEventActions Action { get; }
    }

    public class ContextThemeWrapper : ContextWrapper { }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context) { Context = context; }

        public Context Context { get; }

        public int Id { get; set; } = NoId;

        public ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public Java.Lang.Object Tag { get; set; }

        public Drawable Background { get; set; }

        public int Top { get; internal set; }

        public int Bottom { get; internal set; }

        /// <summary>
        /// Always null in this stub, whereas on Android an attached view returns its window's
        /// token.
        /// </summary>
        public IBinder WindowToken => null;

        public event EventHandler Click;

        public bool PerformClick()
        {
            // A disabled view returns false here without raising Click, whereas Android's
            // performClick calls the click listener regardless of the enabled state.
            if (!Enabled || Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Returns false and reaches no touch handling here, unlike Android, which dispatches the
        /// event to the view.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => false;

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public void SetBackgroundResource(int resid) => Background = new BitmapDrawable(resid);

        /// <summary>
        /// Ignores the animation, which Android would run on the view.
        /// </summary>
        public void StartAnimation(Animations.Animation animation) { }

        public void RefreshDrawableState() { }

        public bool PostDelayed(Action action, long delayMillis) => new Handler().PostDelayed(action, delayMillis);
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        /// <summary>
        /// Appends without setting a parent, so a child already in another group is accepted here,
        /// where Android throws.
        /// </summary>
        public void AddView(View child) => _children.Add(child);

        public void RemoveView(View view) => _children.Remove(view);

        public void RemoveAllViews() => _children.Clear();

        internal override View FindViewTraversal(int id) =>
            base.FindViewTraversal(id) ?? _children.Select(child => child.FindViewTraversal(id)).FirstOrDefault(view => view != null);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        internal LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        // The fragment whose view this inflater builds (its <fragment>s go to its ChildFragmentManager).
        internal AndroidX.Fragment.App.Fragment Owner;

        public static LayoutInflater From(Context context) => (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Android.Host.Inflater.Inflate(this, resource, root, attachToRoot);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu) => Android.Host.Inflater.InflateMenu(menuRes, menu);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
    }

    // A menu's items, in the order they were added.
    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        // The fragments whose items the device added (the menu is built again when they change).
        internal AndroidX.Fragment.App.Fragment[] Owners = new AndroidX.Fragment.App.Fragment[0];

        public IMenuItem FindItem(int id) => Items.FirstOrDefault(item => item.ItemId == id);
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        private string _title;

        internal MenuItem(int id, string title) { ItemId = id; _title = title; }

        public int ItemId { get; }
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(_title);
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public IMenuItem SetTitle(string title) { _title = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// Ignores both sizes, which Android applies to the window's layout.
        /// </summary>
        public void SetLayout(int width, int height) { }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Always Rotation0 here, whatever the device's turn, unlike Android.
        /// </summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;

        public void GetRealMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(Android.Content.Res.Resources.App.DisplayMetrics);
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator { }

    public class CycleInterpolator : Java.Lang.Object, IInterpolator
    {
        public CycleInterpolator(float cycles) { }
    }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
    }

    public static class AnimationUtils
    {
        /// <summary>
        /// Ignores the id and returns a blank animation, where Android loads the resource and
        /// throws for an unknown id.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id) => new Animation();
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags { }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Hides nothing and always returns false, whereas Android returns true when it asks to
        /// hide the keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}
