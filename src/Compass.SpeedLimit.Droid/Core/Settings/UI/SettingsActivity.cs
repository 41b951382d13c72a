/*
 * Hosts SettingsFragment and acts as its IFilePicker. When the fragment reports a click on the
 * pictures folder, this activity opens FilePickerActivity with the current path, using request
 * code 6594. On an Ok result, it writes the returned "name" extra into "pref_pictures_folder" in
 * the app's current preference file. SettingsFragment listens on that file, so this write is what
 * updates the folder summary shown in the list. Auto sync is switched off for this screen.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Droid.Core.Settings.UI;
using System;
using System.Diagnostics;
using System.IO;
using Android.Views;
using Android.Content;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using Android.Content.PM;
using Android.Provider;
using Compass.SpeedLimit.Droid.Core.Map.UI;

namespace Compass.SpeedLimit.Droid.Core.Settings.UI
{
    [Activity(Label = "Settings",
     Icon = "@drawable/image_sign_logo_no_background",
     Theme = "@style/Theme.SpeedLimits")]
    public class SettingsActivity : BaseActivity,
        SettingsFragment.IFilePicker
    {
        const string Tag = "SettingsActivity";
        /// <summary>
        /// Used to recognise the folder picker's result in OnActivityResult; results carrying other
        /// codes are ignored.
        /// </summary>
        const int FolderChangeRequestCode = 6594;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            Logger.Info(Tag, "OnCreate()");

            ShouldAutoSync = false;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            // The fragment replaces the window's content view directly, so no layout resource is
            // needed.
            SupportFragmentManager.BeginTransaction().Replace(Android.Resource.Id.Content, new SettingsFragment()).Commit();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);

            Logger.Info(Tag, "OnCreateOptionsMenu()");
            // The base call fills the menu, and this screen then hides the upload-sample item.
            var menuItem = menu.FindItem(Resource.Id.upload_sample_instruction_item);
            menuItem.SetVisible(false);
            
            return true;
        }

        public void PictureFolderClicked(string picturesFolderPath)
        {
            Logger.Info(Tag, "PictureFolderClicked() Path:" + picturesFolderPath);

            Intent intent = new Intent(this, typeof(FilePickerActivity));
            intent.PutExtra("picturesFolderPath", picturesFolderPath);
            StartActivityForResult(intent, FolderChangeRequestCode);
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            Logger.Info(Tag, "OnActivityResult() RequestCode:" + resultCode);
            if (requestCode == FolderChangeRequestCode)
            {
                if(resultCode == Result.Ok)
                {
                    // "name" is the key FilePickerActivity's choose button puts the folder path
                    // under.
                    string result = data.GetStringExtra("name");
                    var prefs = GetSharedPreferences(SpeedLimitApp.Current.CurrentPreferenceFileName, FileCreationMode.Private);
                    var prefEditor = prefs.Edit();
                    prefEditor.PutString("pref_pictures_folder", result);
                    // Apply updates the in-memory preferences at once, which fires the fragment's
                    // change listener, and writes to disk in the background.
                    prefEditor.Apply();
                }
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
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
