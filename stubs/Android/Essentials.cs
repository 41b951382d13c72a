// Stand-in for Xamarin.Essentials and Xamarin.Insights, as the app calls them.
// Analytics go nowhere; the camera and the gallery answer the file the device was handed (none: cancelled).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity { Warning }

        public static void Track(string trackIdentifier, IDictionary<string, string> table = null) { }

        public static void Report(Exception exception, IDictionary<string, string> extraData, Severity warningLevel = Severity.Warning) { }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Does nothing here; Xamarin.Essentials' Init records the activity so that later calls
        /// such as the media picker have a current activity to work from.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) { }
    }

    public class FeatureNotSupportedException : NotSupportedException { }

    public class PermissionException : UnauthorizedAccessException { }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath) { FullPath = fullPath; }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Android.Host.Device.Current?.TakeMedia(true));

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Android.Host.Device.Current?.TakeMedia(false));
    }
}
