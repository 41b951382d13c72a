/*
 * Keeps a row's name text view and icon view so that Update can refill a recycled row without
 * finding its children again. Deriving from Java.Lang.Object lets it sit in a View's Tag.
 */
using Android.Widget;
using Java.Lang;

namespace Compass.SpeedLimit.Droid.Core.Settings.UI
{
    public class FileListRowViewHolder : Object
    {
        public FileListRowViewHolder(TextView textView, ImageView imageView)
        {
            TextView = textView;
            ImageView = imageView;
        }

        public ImageView ImageView { get; private set; }

        public TextView TextView { get; private set; }

        public void Update(string fileName, int fileImageResourceId)
        {
            TextView.Text = fileName;
            ImageView.SetImageResource(fileImageResourceId);
        }
    }
}
