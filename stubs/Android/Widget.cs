// Stand-in for Android's Android.Widget, Android.Text and Android.Webkit namespaces, as the app calls them.
// Widgets keep their state (text, checked, progress, selection, adapter) so a host can read and drive them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;

namespace Android.Text
{
    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            public static readonly TruncateAt End = new TruncateAt();
        }
    }
}

namespace Android.Webkit
{
    public class WebView : View
    {
        public WebView(Context context) : base(context) { }

        public string Url { get; private set; }

        public string Title { get; private set; }

        // file:///android_asset/ is the app's Assets folder; the page's <title> shows what loaded.
        public void LoadUrl(string url)
        {
            // Unlike Android, which loads and renders the page asynchronously, this reads only an
            // asset file, at once, and sets Title from its <title> text.
            Url = url;
            var asset = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Host.Device.Current.App.Location), "Assets", url.Replace("file:///android_asset/", ""));
            Title = url.StartsWith("file:///android_asset/") && System.IO.File.Exists(asset)
                ? System.Text.RegularExpressions.Regex.Match(System.IO.File.ReadAllText(asset), "<title>(.*?)</title>").Groups[1].Value : "Webpage not available";
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }

        public string Hint { get; set; }

        // android:inputType="textPassword": the screen shows dots.
        internal bool Password { get; set; }

        public TextUtils.TruncateAt Ellipsize { get; set; }

        /// <summary>
        /// Empty body: the single-line setting is ignored here, while Android limits the view to
        /// one horizontally scrolling line.
        /// </summary>
        public void SetSingleLine(bool singleLine) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }

        public bool Checked { get; set; }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        internal Bitmap Bitmap { get; private set; }

        internal int ResourceId { get; private set; }

        public void SetImageBitmap(Bitmap bm) { Bitmap = bm; ResourceId = 0; }

        public void SetImageResource(int resId) { ResourceId = resId; Bitmap = null; }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        private readonly object _lock = new object();
        private int _progress, _max = 100;

        public ProgressBar(Context context) : base(context) { }

        public int Max
        {
            get { lock (_lock) return _max; }
            set { lock (_lock) { _max = value; _progress = Math.Min(_progress, value); } }
        }

        public int Progress
        {
            get { lock (_lock) return _progress; }
            set { lock (_lock) _progress = Math.Max(0, Math.Min(value, _max)); }
        }

        public void IncrementProgressBy(int diff)
        {
            lock (_lock) _progress = Math.Max(0, Math.Min(_progress + diff, _max));
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }

        /// <summary>
        /// Empty body: nothing scrolls here, unlike Android, which animates the scroll to the given
        /// position.
        /// </summary>
        public void SmoothScrollTo(int x, int y) { }
    }

    public interface IAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        // A spinner's open list; its rows are the item views unless an adapter says otherwise.
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        /// <summary>
        /// Empty body: unlike Android, no registered observer is told, so attached views are not
        /// refreshed by this call.
        /// </summary>
        public void NotifyDataSetChanged() { }

        public void NotifyDataSetInvalidated() { }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        private readonly Context _context;
        private readonly int _resource, _textViewResourceId;
        private readonly List<T> _objects;

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, 0, objects) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : this(context, textViewResourceId, 0, objects) { }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
        {
            _context = context;
            _resource = resource;
            _textViewResourceId = textViewResourceId;
            // Copies the items, unlike Android, which uses the given list itself, or for an array
            // a fixed-size list, so adding or removing items throws there; here later changes to
            // the caller's list are not seen.
            _objects = new List<T>(objects);
        }

        public override int Count => _objects.Count;

        public T GetItem(int position) => _objects[position];

        public override long GetItemId(int position) => position;

        public void Clear() => _objects.Clear();

        public void AddAll(params T[] items) => _objects.AddRange(items);

        // As Android's: the row layout, its text view (or the row itself) showing the item's ToString().
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false);
            // Where no TextView is found the row is returned as it is, while Android throws an
            // IllegalStateException.
            var text = _textViewResourceId == 0 ? view as TextView : view?.FindViewById<TextView>(_textViewResourceId);
            if (text != null) text.Text = _objects[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter : ArrayAdapter<object>
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<object> objects) : base(context, textViewResourceId, objects) { }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position) { Position = position; }

            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        public IListAdapter Adapter { get; set; }
    }

    // As Android's, a selection is reported after the code that made it has run (on the UI thread's next turn),
    // once per change, and again after a new adapter is set.
    public class Spinner : AdapterView
    {
        private ISpinnerAdapter _adapter;
        private int _reportedPosition = -1;

        public Spinner(Context context) : base(context) { }

        public ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _reportedPosition = -1;
                SelectedItemPosition = value != null && value.Count > 0 ? 0 : -1;
                Handler.Post(ReportSelection);
            }
        }

        public int SelectedItemPosition { get; private set; } = -1;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            Handler.Post(ReportSelection);
        }

        private void ReportSelection()
        {
            if (SelectedItemPosition < 0 || SelectedItemPosition == _reportedPosition) return;
            _reportedPosition = SelectedItemPosition;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(SelectedItemPosition));
        }
    }

    public class PopupMenu : Java.Lang.Object
    {
        private readonly Context _context;

        /// <summary>
        /// The anchor is not kept, while Android shows the menu next to it.
        /// </summary>
        public PopupMenu(Context context, View anchor) { _context = context; }

        internal Context Context => _context;

        public IMenu Menu { get; } = new Android.Views.Menu();

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Inflate(int menuRes) => new MenuInflater(_context).Inflate(menuRes, Menu);

        public void Show() => Android.Host.Device.Current?.ShowPopup(this);

        internal void PerformItemClick(IMenuItem item) => MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item) { Item = item; }

            public IMenuItem Item { get; }
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        // The texts of the toasts shown, oldest first.
        public static readonly List<string> Shown = new List<string>();
        private readonly string _text;

        private Toast(string text) { _text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));

        public void Show()
        {
            // Only the text is recorded; nothing is displayed and the duration is ignored, unlike
            // Android.
            lock (Shown) Shown.Add(_text);
        }
    }
}
