/*
 * Extension methods: one gets a LayoutInflater from a Context's system service, and the others
 * test a FileSystemInfo's Directory and Hidden attribute flags.
 */
using System.IO;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Compass.SpeedLimit.Droid.Core.Settings.UI
{
    public static class Helpers
    {
        public static LayoutInflater GetLayoutInflater(this Context context)
        {
            return context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>();
        }

        public static bool IsDirectory(this FileSystemInfo fsi)
        {
            // A null entry is not a directory.
            if (fsi == null)
            {
                return false;
            }
            return (fsi.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
        }

        public static bool IsFile(this FileSystemInfo fsi)
        {
            // Because IsDirectory returns false for null, a null entry counts as a file.
            return !IsDirectory(fsi);
        }

        public static bool IsVisible(this FileSystemInfo fsi)
        {
            // A null entry counts as not visible; otherwise an entry is visible whenever its
            // Hidden flag is clear.
            if (fsi == null)
            {
                return false;
            }
            return (fsi.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden;
        }
    }
}
