/*
 * Lets the user browse to a folder and returns that folder's path. OnCreate fixes the screen
 * orientation from the screen size. It then points the "filePicker" FileListFragment at the folder
 * given in the "picturesFolderPath" extra, or at a default pictures subfolder when none is given.
 * It also wires the up-one-level, choose and cancel buttons. Choose returns Ok with the fragment's
 * CurrentFolder under the "name" extra. Cancel and the up button close the screen without setting
 * a result.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Widget;
using System;
using System.IO;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using Compass.SpeedLimit.Core.Interfaces;

namespace Compass.SpeedLimit.Droid.Core.Settings.UI
{
    [Activity(Label = "Pictures Folder",
     Icon = "@drawable/image_sign_logo_no_background",
     Theme = "@style/Theme.SpeedLimits")]
    public class FilePickerActivity : FragmentActivity
    {
        private const string Tag = "FilePickerActivity";
        private IPmsLog _logger;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(Tag, "OnCreate()");

            // Only the size bits of the screen layout are compared. Large or larger counts as a
            // tablet and gets SensorLandscape; normal or small screens get Portrait.
            var isTablet = (Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) >= Android.Content.Res.ScreenLayout.SizeLarge;
            RequestedOrientation = isTablet ? Android.Content.PM.ScreenOrientation.SensorLandscape : Android.Content.PM.ScreenOrientation.Portrait;

            ActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.file_picker);

            var fileFragment = SupportFragmentManager.FindFragmentByTag("filePicker") as FileListFragment;
            var DefaultRootFolder = new File(GetExternalFilesDir(Environment.DirectoryPictures), "SpeedLimitsSignsAppPictures");

            string picturesFolderPath = Intent.GetStringExtra("picturesFolderPath");
            // A null or empty extra falls back to the default folder path.
            if (String.IsNullOrEmpty(picturesFolderPath))
            {
                picturesFolderPath = DefaultRootFolder.Path;
            }

            // If the fragment is not found, Setup is skipped and the picker is not pointed at any
            // folder.
            if (fileFragment != null)
            {
                fileFragment.Setup(picturesFolderPath, FilePickerMode.Directory);
            }

            FindViewById<ImageButton>(Resource.Id.upOneLevelButton).Click += (sender, args) =>
            {
                // The fragment is looked up again at click time rather than using the instance
                // captured in OnCreate.
                var filePickFragment = SupportFragmentManager.FindFragmentByTag("filePicker") as FileListFragment;
                if (filePickFragment != null)
                {
                    filePickFragment.UpOneLevel();
                }
            };

            FindViewById<Button>(Resource.Id.btnChoose).Click += (sender, args) =>
            {
                var returnIntent = new Intent();
                // "name" is the key that SettingsActivity reads the chosen folder from.
                returnIntent.PutExtra("name", fileFragment.CurrentFolder);
                SetResult(Result.Ok, returnIntent);
                Finish();
            };

            FindViewById<Button>(Resource.Id.btnCancel).Click += (sender, args) =>
            {
                // Finishing without a result means the caller sees Canceled.
                Finish();
            };
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
