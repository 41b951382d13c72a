/*
 * Adapter that puts a hint row at position 0 ahead of the supplied items, so a spinner can show a
 * prompt before any real choice. Every adapter position p above zero maps to data index p - 1:
 * Count adds one, the indexer subtracts one, and IndexOf adds one back. GetView renders row 0 with
 * the hint and empty text, and every other row as a single ellipsized line.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Compass.SpeedLimit.Droid.Core.Base.Adapters
{
    public class HintBaseAdapter<T> : BaseAdapter<T>
    {
        readonly string _hint;
        readonly T[] _data;
        /// <summary>
        /// May be null; rows then fall back to the item's ToString.
        /// </summary>
        readonly Func<T, string> _displaySelector;
        readonly LayoutInflater _layoutInflater;

        /// <summary>
        /// Keeps the caller's array itself, so later edits to it change the rows; the other
        /// overloads copy through ToArray.
        /// </summary>
        public HintBaseAdapter(ContextThemeWrapper ctx, string hint, T[] data, Func<T, string> displaySelector) : base()
        {
            _hint = hint;
            _displaySelector = displaySelector;
            _layoutInflater = LayoutInflater.From(ctx);
            _data = data;
        }

        public HintBaseAdapter(ContextThemeWrapper ctx, string hint, IList<T> data, Func<T, string> displaySelector) : base()
        {
            _hint = hint;
            _displaySelector = displaySelector;
            _layoutInflater = LayoutInflater.From(ctx);
            _data = data.ToArray();
        }

        public HintBaseAdapter(ContextThemeWrapper ctx, string hint, IEnumerable<T> data, Func<T, string> displaySelector) : base()
        {
            _hint = hint;
            _displaySelector = displaySelector;
            _layoutInflater = LayoutInflater.From(ctx);
            _data = data.ToArray();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _layoutInflater.Inflate(global::Android.Resource.Layout.SimpleListItem1, parent, false);

            if (position == 0)
            {
                var tView = (TextView)view.FindViewById(global::Android.Resource.Id.Text1);
                tView.Hint = _hint;
                // Empty text lets the hint show, and clears text a recycled item row would
                // otherwise keep.
                tView.Text = "";
            }
            else
            {
                var tView = (TextView)view.FindViewById(global::Android.Resource.Id.Text1);

                tView.SetSingleLine(true);
                tView.Ellipsize = TextUtils.TruncateAt.End;

                tView.Text = _displaySelector == null ? this[position].ToString() : _displaySelector(this[position]);

            }

            return view;
        }

        public override int Count
        {
            get
            {
                // For example, three items give a Count of 4.
                return _data.Count() + 1; // One for an added spinner label
            }
        }

        public override T this[int position]
        {
            get
            {
                if (position == 0)
                    return default(T);
                return _data.ElementAt(position - 1);
            }
        }

        public int IndexOf(Predicate<T> predicate)
        {
            for (int i = 0; i < _data.Length; i++)
            {
                // For example, a match at _data[0] returns position 1; no match returns 0, the
                // hint row.
                if (predicate(_data[i])) return i + 1;
            }
            return 0;
        }
    }
}
