/*
 * Shows file system entries as rows of the file picker list, each with its name and a folder or
 * file icon. AddDirectoryContents swaps the whole contents for a new listing. GetView fills the
 * rows, reusing a recycled row by reading back the FileListRowViewHolder kept in its Tag instead
 * of finding its child views again.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Linq;
using System.IO;
using Compass.SpeedLimit.Droid;

namespace Compass.SpeedLimit.Droid.Core.Settings.UI
{
    public class FileListAdapter : ArrayAdapter<FileSystemInfo>
    {
        private readonly Context context;

        public FileListAdapter(Context context, IList<FileSystemInfo> fsi) : base(context, Resource.Layout.FileRow,
            Android.Resource.Id.Text1, fsi)
        {
            this.context = context;
        }

        public void AddDirectoryContents(IEnumerable<FileSystemInfo> directoryContents)
        {
            Clear(); //Clear whatever's in there now.

            // An empty listing still clears the old rows, then ends in NotifyDataSetInvalidated
            // rather than NotifyDataSetChanged.
            var list = directoryContents as IList<FileSystemInfo> ?? directoryContents.ToList();
            if (list.Any()) //If there are items inside, add them all.
            {
                AddAll(directoryContents.ToArray());
                NotifyDataSetChanged();
            }
            else //Otherwise just refresh with a null collection.
                NotifyDataSetInvalidated();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = GetItem(position);
            FileListRowViewHolder fileListRowViewHolder;
            View view;

            // A new row is inflated only when Android has no recycled view to offer. Its holder
            // goes into Tag, and the cast below relies on that for every row reused later.
            if (convertView == null)
            {
                view = Helpers.GetLayoutInflater(context).Inflate(Resource.Layout.FileRow, parent, false);
                var fileNameTextView = view.FindViewById<TextView>(Resource.Id.fileName);
                var imageView = view.FindViewById<ImageView>(Resource.Id.imageView);
                fileListRowViewHolder = new FileListRowViewHolder(fileNameTextView, imageView);
                view.Tag = fileListRowViewHolder;
            }
            else
            {
                view = convertView;
                fileListRowViewHolder = (FileListRowViewHolder) view.Tag;
            }

            fileListRowViewHolder.Update(item.Name, Helpers.IsDirectory(item) ? Resource.Drawable.folder : Resource.Drawable.file);

            return view;
        }
    }
}
