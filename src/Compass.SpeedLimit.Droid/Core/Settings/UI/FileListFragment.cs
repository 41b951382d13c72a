/*
 * Lists one directory for a file or folder picker and lets the user open folders, go up one level,
 * create a folder or pick a file. RefreshFilesList is the one place a directory is read: it
 * filters entries by Mode and, only if the read succeeds, updates the current directory, the
 * adapter and the activity's path label. Setup chooses the start folder and mode, and OnResume
 * lists that start folder again. Picking a file hands its full path back to the host activity and
 * finishes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Compass.SpeedLimit.Core.Interfaces;
using Java.IO;

namespace Compass.SpeedLimit.Droid.Core.Settings.UI
{
    public class FileListFragment : AndroidX.Fragment.App.ListFragment
    {
        private const string FragmentTag = "FileListFragment";
        private FileListAdapter adapter;
        private DirectoryInfo directory;
        private IPmsLog _logger;
        /// <summary>
        /// Root until Setup replaces it; OnResume lists this folder, not the last one shown.
        /// </summary>
        private string defaultInitialDirectory = "/";

        public FilePickerMode Mode { get; set; }

        public string CurrentFolder => directory?.FullName;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(FragmentTag, "OnCreate()");

            adapter = new FileListAdapter(Activity, new FileSystemInfo[] {}); //create empty adapter.
            ListAdapter = adapter; //and attach it.

            // Without this flag Android does not call OnCreateOptionsMenu, so the new-folder
            // action would not appear.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            _logger.Info(FragmentTag, "OnCreateOptionsMenu()");
            inflater.Inflate(Resource.Menu.filepicker, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            _logger.Info(FragmentTag, "OnOptionsItemSelected() Title: " + item.TitleFormatted);
            // Handle item selection
            if (item.ItemId == Resource.Id.action_new_folder)
            {
                OpenNewFolderDialog();
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        private void OpenNewFolderDialog()
        {
            _logger.Info(FragmentTag, "OpenNewFolderDialog()");
            var builder = new AlertDialog.Builder(Activity);
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.FileDialog, null);
            var editText = view.FindViewById<EditText>(Resource.Id.etNewFolder);
            builder.SetView(view);
            builder.SetTitle("Create Folder");
            builder.SetIcon(Resource.Drawable.folder);
            builder.SetPositiveButton("OK", (s, e) =>
            {
                // The folder is made inside the one currently shown. Before any listing,
                // CurrentFolder is null, so Path.Combine throws and CreateFolder reports it with
                // the error toast.
                CreateFolder(CurrentFolder, editText.Text);
                ((AlertDialog)s).Dismiss();
            });
            builder.SetNegativeButton("Cancel", (s, e) => ((AlertDialog) s).Dismiss());
            builder.Create().Show();
        }

        private void CreateFolder(string baseFolder, string newFolder)
        {
            _logger.Info(FragmentTag, "CreateFolder() NewFolder: " + newFolder);
            try
            {
                // For example, base /storage/Trips and name Signs give /storage/Trips/Signs. An
                // empty name gives the base itself, which exists and so gets the already-exists
                // toast.
                var path = System.IO.Path.Combine(baseFolder, newFolder);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                   
                    //Refresh here.
                    RefreshFilesList(baseFolder);
                }
                else if (Directory.Exists(path))
                {
                    Toast.MakeText(Activity, "The selected folder already exists", ToastLength.Short).Show();
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(Activity, "Error creating the selected folder.", ToastLength.Short).Show();
                _logger.Error(FragmentTag, e.Message);
            }
        }

        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            _logger.Info(FragmentTag, "OnListItemClick() position: " + position);
            var item = adapter.GetItem(position);

            // Files end the picker with a result, while folders are opened in place. The base call
            // runs in both cases.
            if (Helpers.IsFile(item))
            {
                Log.Verbose(FragmentTag, "The file {0} was clicked.", item.FullName);
                Toast.MakeText(Activity, "You selected file " + item.FullName, ToastLength.Short).Show();

                //File has been selected, send back to caller.
                var intent = new Intent();
                // The caller reads the chosen full path from the "name" extra.
                intent.PutExtra("name", item.FullName);
                Activity.SetResult(Result.Ok, intent);
                Activity.Finish();
            }
            else //item is a directory.
                RefreshFilesList(item.FullName);

            base.OnListItemClick(l, v, position, id);
        }

        public override void OnResume()
        {
            base.OnResume();
            _logger.Info(FragmentTag, "OnResume()");
            RefreshFilesList(defaultInitialDirectory);
        }

        public void RefreshFilesList(string targetDirectory)
        {
            _logger.Info(FragmentTag, "RefreshFileList() directory: " + targetDirectory);
            IList<FileSystemInfo> visibleThings = new List<FileSystemInfo>();
            var dir = new DirectoryInfo(targetDirectory);

            try
            {
                switch (Mode)
                {
                    case FilePickerMode.File:
                        // File mode keeps every visible entry, folders included, so the user can
                        // still walk down to a file.
                        foreach (var item in dir.GetFileSystemInfos().Where(item => Helpers.IsVisible(item)))
                            visibleThings.Add(item);
                        break;
                    case FilePickerMode.Directory:
                        // Folder mode keeps only visible directories that carry neither the Hidden
                        // nor the System attribute, and each must also pass the readable and
                        // writable checks below.
                        foreach (var item in dir.GetFileSystemInfos().Where(
                            item => Helpers.IsVisible(item) && Helpers.IsDirectory(item)
                                                            && (item.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden
                                                            && !((item.Attributes & FileAttributes.System) == FileAttributes.System)))
                        {
                            //folder must be readable to qualify.
                            try
                            {
                                // Listing the folder is only a probe. If it throws, the catch
                                // below skips this folder and the loop goes on with the rest.
                                new DirectoryInfo(item.FullName).GetFileSystemInfos(); //will throw exception if folder can't be listed.
                                var existingFolder = new Java.IO.File(item.FullName);
                                if (existingFolder.CanWrite()) //folder must be writable to qualify.
                                    visibleThings.Add(item);
                                existingFolder.Dispose(); //free up memory.
                            }
                            catch (Exception exception)
                            {
                                _logger.Debug(FragmentTag, "Directory " + item.FullName + "is not writable.");
                                _logger.Error(FragmentTag, exception.Message);
                            } //directory simply won't be added to list if it can't be opened.
                        }
                        break;
                    default:
                        // Any other mode is caught by the outer catch and shown as a retrieval
                        // problem.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception exc)
            {
                // A failed read, such as a missing or unreadable folder, returns here before
                // anything is changed, so the previous listing, CurrentFolder and path label stay
                // as they were.
                _logger.Error(FragmentTag, "Couldn't access the directory " + targetDirectory + "; " + exc);
                Toast.MakeText(Activity, "Problem retrieving contents of " + targetDirectory, ToastLength.Long).Show();
                return;
            }

            // Set only after a successful read, so CurrentFolder and UpOneLevel match what the
            // list shows.
            directory = dir;
            adapter.AddDirectoryContents(visibleThings); //load into viewing adapter.
            ListView.RefreshDrawableState();
            // The path label belongs to the host activity's layout; the null check lets the list
            // work in an activity without it.
            var textView = Activity.FindViewById<TextView>(Resource.Id.tvCurrentFolderPath);
            if (textView != null)
                textView.Text = directory.FullName;
            _logger.Debug(FragmentTag, "Displaying the contents of directory " + targetDirectory);
        }

        public void UpOneLevel()
        {
            _logger.Info(FragmentTag, "UpOneLevel()");
            // Before any listing, or at the root where Parent is null, nothing happens; from
            // /storage/Trips it lists /storage.
            var parent = directory?.Parent;

            if (parent != null && !string.IsNullOrWhiteSpace(parent.FullName)) //null if no parent.
                RefreshFilesList(parent.FullName);
        }

        internal void Setup(string defaultPath, FilePickerMode filePickerMode)
        {
            // When defaultPath does not exist, a fixed subfolder of the app's external files
            // directory is used instead. That folder is not created here, so if it is missing the
            // refresh shows the retrieval error toast.
            defaultInitialDirectory = Directory.Exists(defaultPath)
                ? defaultPath
                : System.IO.Path.Combine(Context.GetExternalFilesDir(null).Path,
                    "Pictures/SpeedLimitsSignsAppPictures");

            // Mode must be set before the refresh, because the filter reads it.
            Mode = filePickerMode;

            RefreshFilesList(defaultInitialDirectory);
        }
    }
}
