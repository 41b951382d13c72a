using System;
using System.Linq;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Android.Text;

namespace Compass.SpeedLimit.Droid.Core.Base.Adapters
{ 
    /// <summary>
    /// The standard ArrayAdapter class does not offer the ability to control the Hint,
    /// so this adapter allows for this.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class HintSpinnerArrayAdapter<T> : ArrayAdapter<T>
    {
        /// <summary>
        /// Row 0 is always the hint, and data item i is shown at row i + 1.
        /// </summary>
        readonly string _hint;
        readonly IEnumerable<T> _data;
        readonly Func<T, string> _stringSelector;
        readonly LayoutInflater _layoutInflater;

        public HintSpinnerArrayAdapter(ContextThemeWrapper ctx, string hint, T[] data, Func<T, string> stringSelector) : 
            //providing simple_spinner_item creates an issue affecting the Hint display
            base(ctx, global::Android.Resource.Layout.SimpleSpinnerDropDownItem, data)
        {
            _hint = hint;
            _data = data;
            _stringSelector = stringSelector;
            _layoutInflater = LayoutInflater.From(ctx);
        }

        public HintSpinnerArrayAdapter(ContextThemeWrapper ctx, string hint, IList<T> data, Func<T, string> stringSelector) :
            //providing simple_spinner_item creates an issue affecting the Hint display
            base(ctx, global::Android.Resource.Layout.SimpleSpinnerDropDownItem, data)
        {
            _hint = hint;
            _data = data;
            _stringSelector = stringSelector;
            _layoutInflater = LayoutInflater.From(ctx);
        }

        public HintSpinnerArrayAdapter(ContextThemeWrapper ctx, string hint, IEnumerable<T> data, Func<T, string> stringSelector) :
            //providing simple_spinner_item creates an issue affecting the Hint display
            base(ctx, global::Android.Resource.Layout.SimpleSpinnerDropDownItem, data.ToList())
        {
            _hint = hint;
            // _data keeps the sequence as given. The indexer enumerates it with ElementAt on every
            // call.
            _data = data;
            _stringSelector = stringSelector;
            _layoutInflater = LayoutInflater.From(ctx);
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView may be a former hint row or a former data row, so each branch sets Text
            // itself.
            var view = convertView ?? _layoutInflater.Inflate(global::Android.Resource.Layout.SimpleListItem1, parent, false);

            // The hint row clears Text so the TextView shows its Hint instead.
            if (position == 0)
            {
                var tView = (TextView)view.FindViewById(global::Android.Resource.Id.Text1);
                tView.Hint = _hint;
                tView.Text = "";
            }
            else
            {
                var tView = (TextView)view.FindViewById(global::Android.Resource.Id.Text1);

                tView.SetSingleLine(true);
                tView.Ellipsize = TextUtils.TruncateAt.End;

                // This shifts by one for the hint row, so row 3 reads data item 2.
                var dataPosition = position - 1;
                tView.Text = _stringSelector(this[dataPosition]);
            }

            return view;
        }

        // The drop-down shows the same rows: the hint first, then the data
        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }

        /// <summary>
        /// Three data items report four rows, with row indexes 0 to 3.
        /// </summary>
        public override int Count
        {
            get
            {
                return base.Count + 1; // One for the hint row
            }
        }

        /// <summary>
        /// This indexes data items, not rows, so callers subtract the hint row first.
        /// </summary>
        public T this[int position] { get { return _data.ElementAt(position); } }
    }
}
