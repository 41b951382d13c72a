/*
 * Runs the picture step of a sign form: the user adds photos from the camera or the gallery, each
 * photo becomes a SignImage in one SignPicture, and each SignImage is shown as an item view in a
 * vertical container. Two kinds of image are handled: local ones with a CapturedImageName and
 * path, which can be deleted, and server-held ones known by PmsThumbnailName, whose thumbnails are
 * downloaded into a folder set in preferences. ShowSignScreen loads a saved sign's images and
 * rebuilds the list, and AddImageToScreen and the delete dialog change the same SignPicture.
 * RefreshImageList then brings the item views in line with that model, and GetSign hands the model
 * back to the form. Work done off the UI thread touches views only through Activity.RunOnUiThread.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Core.Utils;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Droid.Core.Map.Model;
using Compass.SpeedLimit.Droid.Core.Sign.Exceptions;
using Compass.SpeedLimit.Droid.Core.Sign.Model;
using Compass.SpeedLimit.Droid.Core.Sign.Presenter.SignForm;
using Compass.SpeedLimit.Droid.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm
{
    public class SignFormPictureFragment : AbstractFragment,
        ISignFormFragment<Compass.SpeedLimit.Core.Entities.Sign, SignPicture>
    {
        #region Constants

        private const string FragmentTag = "SignFormPictureFragment";

        #endregion Constants

        #region Fields

        private IPmsLog _logger;
        private View _signFormPictureView;
        private Button _signFormPictureCameraButton;
        private Button _signFormPictureGalleryButton;
        private ISignFormPicturePresenter _picturePresenter;
        private Java.IO.File _file;

        private const int CameraActivity = 0;
        private const int BrowseGalleryActivity = 1;
        private readonly string _tag = "SignFormPictureFragment";
        /// <summary>
        /// The single model of the sign's images: ShowSignScreen replaces it, AddImageToScreen and
        /// the delete dialog change it, and the refresh methods match the displayed views against
        /// it by name.
        /// </summary>
        private SignPicture _currentSignPicture;
        private LinearLayout _linearLayoutImageContainer;
        private ScrollView _signFormLayout;
        private TextView _signFormPictureCount;
        /// <summary>
        /// Set by AddImageToScreen so that the next OnResume scrolls to the newly added item.
        /// OnResume uses it once and then resets it.
        /// </summary>
        private bool _autoScrollDown;
        private ImageButton _btnThumbnailDownload;
        private ProgressBar _thumbnailDownloadInProgress;

        /// <summary>
        /// Read once in OnCreate. Downloaded thumbnails are written here, and GetThumbnail reads
        /// server images from here.
        /// </summary>
        private string _thumbnailsFolderPath;

        private const int RequestCameraId = 1;
        /// <summary>
        /// Number shown in the counter text. RefreshImageList recomputes it, and AddImageToScreen
        /// increments it so the counter updates without a full refresh.
        /// </summary>
        private int _imageCount;

        /// <summary>
        /// Cap checked by IsMaximumImageNumberReached against the SignImages count, and shown as
        /// the second value in the counter text.
        /// </summary>
        private readonly int _maximumImageNumber = 5;

        #endregion Fields

        #region Events

        public event SignFormFragment.OnSignUploadSuccessEvent OnSignUploadSuccess;

        public event SignFormFragment.OnSignUploadCanceledEvent OnSignUploadCanceled;

        public event SignFormFragment.OnSignUploadDeletedEvent OnSignUploadDeleted;

        public event EventHandler<MapLocation> LocationUpdated;

        #endregion Events

        #region Override methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(FragmentTag, "OnCreate()");

            // Starts with an empty SignPicture so that _currentSignPicture is non-null before
            // ShowSignScreen supplies a real sign.
            _currentSignPicture = new SignPicture();
            // to keep changed fields after orientation
            RetainInstance = true;

            // A preference lookup with an empty-string default; the result is kept for the
            // lifetime of the retained instance.
            _thumbnailsFolderPath = PreferencesUtils.GetString("pref_thumbnails_folder", "");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _logger.Info(FragmentTag, "OnCreateView()");

            // attachToRoot is false because the fragment manager attaches the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.sign_form_picture_fragment, container, false);

            _signFormPictureView = view.FindViewById<LinearLayout>(Resource.Id.signFormPictureLayout);

            _signFormPictureCameraButton = view.FindViewById<Button>(Resource.Id.signFormPictureCameraButton);
            _signFormPictureCameraButton.Click += CameraButtonClicked;

            _signFormPictureGalleryButton = view.FindViewById<Button>(Resource.Id.signFormFromGalleryButton);
            _signFormPictureGalleryButton.Click += GalleryButtonClicked;

            _linearLayoutImageContainer = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutImageContainer);

            _btnThumbnailDownload = view.FindViewById<ImageButton>(Resource.Id.btnThumbnailDownload);
            _btnThumbnailDownload.Click += BtnThumbnailDownload_Click;

            // This progress bar and the download button swap visibility around a download, so only
            // one of them shows at a time.
            _thumbnailDownloadInProgress = view.FindViewById<ProgressBar>(Resource.Id.ThumbnailDonloadInProgress);

            return view;
        }

        /// <summary>
        /// Checks connectivity first and shows a short toast instead of starting a download that
        /// would fail.
        /// </summary>
        private async void BtnThumbnailDownload_Click(object sender, EventArgs e)
        {
            if (!AndroidUtils.IsNetworkConnected(Activity))
            {
                Toast.MakeText(Activity, "No internet! Please check your settings and try again.", ToastLength.Short).Show();
                return;
            }

            // The download runs on a thread-pool thread, so the network calls and file writes stay
            // off the UI thread. DownloadThumbnails moves any view changes back with
            // RunOnUiThread.
            ThreadPool.QueueUserWorkItem(async (object o) =>
            {
                await DownloadThumbnails();
            });
        }

        /// <summary>
        /// Shows the progress bar and fetches each server image's thumbnail bytes. Each thumbnail
        /// is written to the thumbnails folder under its PmsThumbnailName, and then all items are
        /// rebuilt so they decode the new files. An exception is logged and ends the loop early.
        /// The button is restored either way.
        /// </summary>
        private async Task DownloadThumbnails()
        {
            _logger.Info(_tag, "DownloadThumbnails - started");

            Activity?.RunOnUiThread(() =>
            {
                _btnThumbnailDownload.Visibility = ViewStates.Gone;
                _thumbnailDownloadInProgress.Visibility = ViewStates.Visible;
            });

            try
            {
                // Only images without a local capture name are fetched. These are the server-held
                // ones whose thumbnails are read from the thumbnails folder.
                List<SignImage> signImages = _currentSignPicture.SignImages
                    .Where(p => string.IsNullOrEmpty(p.CapturedImageName))
                    .ToList();

                foreach (SignImage signImage in signImages)
                {
                    _logger.Info(_tag, "DownloadThumbnails - download image started");
                    byte[] data = await SpeedLimitApp.Current.Services.GetSignAttachment(signImage.PmsId, true);
                    _logger.Info(_tag, "DownloadThumbnails - download image finished data = " + data?.Length);

                    // A null or empty response skips the write, so any file already present for
                    // that name stays as it was.
                    if (data != null && data.Length > 0)
                    {
                        using FileStream fs = new FileStream(System.IO.Path.Combine(_thumbnailsFolderPath, signImage.PmsThumbnailName), FileMode.Create, FileAccess.Write);
                        fs.Write(data, 0, data.Length);
                        fs.Close();
                    }
                }

                Activity?.RunOnUiThread(() =>
                {
                    // The views are cleared first because RefreshThumbnails skips names that are
                    // already displayed. Without the clear, items drawn before the download would
                    // keep their old bitmaps.
                    RemoveAllDisplayedImages();
                    RefreshImageList(true);
                });
            }
            catch (Exception ex)
            {
                _logger.Info(_tag, $"DownloadThumbnails - exception occured: {ex.Message}");
            }

            // This sits outside the try, so it runs both after success and after a caught
            // exception, and the download button always comes back.
            Activity?.RunOnUiThread(() =>
            {
                _thumbnailDownloadInProgress.Visibility = ViewStates.Gone;
                _btnThumbnailDownload.Visibility = ViewStates.Visible;
            });
            _logger.Info(_tag, "DownloadThumbnails - finished");
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            _logger.Info(FragmentTag, "OnActivityCreated()");

            // Both views belong to the host activity's layout rather than this fragment's view.
            // RefreshImageList uses them, so they must be found before the first OnResume.
            _signFormLayout = Activity.FindViewById<ScrollView>(Resource.Id.signFormLayout);
            _signFormPictureCount = Activity.FindViewById<TextView>(Resource.Id.signFormPictureCount);
        }

        public override void OnResume()
        {
            base.OnResume();
            _logger.Info(FragmentTag, "OnResume()");
            // Rebuilds the list on every resume and scrolls only when an image was just added.
            RefreshImageList(_autoScrollDown);
            _autoScrollDown = false;
        }

        protected override IAbstractPresenter GetAbstractPresenter()
        {
            return _picturePresenter as IAbstractPresenter;
        }

        #endregion Override methods

        #region Private methods

        private void RemoveAllDisplayedImages()
        {
            _logger.Info(FragmentTag, "RemoveAllDisplayedImages()");

            //removes all data from linear layout
            _linearLayoutImageContainer.RemoveAllViews();
        }

        /// <summary>
        /// Refreshes the list of images
        /// </summary>
        private void RefreshImageList(bool scrollDown)
        {
            _logger.Info(FragmentTag, $"RefreshImageList() ScroolDown: {scrollDown}");

            // Thumbnail items are reconciled first. RefreshAddedImages then drops stale views and
            // adds captured images, and its count (the names of all remaining views plus new
            // captured items) is what the counter shows.
            RefreshThumbnails(scrollDown);
            int imageCount = RefreshAddedImages(scrollDown);
            _imageCount = imageCount;

            //displays the number of images
            _signFormPictureCount.Text = Resources.GetString(Resource.String.sign_form_images_number, imageCount,
                _maximumImageNumber);
        }

        /// <summary>
        /// Collects the names of items whose delete button is Gone, which AddImage sets only for
        /// server thumbnails. It then appends an item for each image with a PmsThumbnailName not
        /// yet among those names.
        /// </summary>
        private int RefreshThumbnails(bool scrollDown)
        {
            _logger.Info(FragmentTag, $"RefreshThumbnails() ScrollDown: {scrollDown}");

            int imageCount = 0;
            if (_currentSignPicture != null)
            {
                List<string> displayedImageNames = new List<string>();
                // get all image names in linearLayoutImageContainer
                for (int i = 0; i < _linearLayoutImageContainer.ChildCount; i++)
                {
                    View childAt = _linearLayoutImageContainer.GetChildAt(i);
                    ImageButton imageDeleteButton = childAt.FindViewById<ImageButton>(Resource.Id.imageItemDeleteButton);

                    // The delete button's visibility is the marker that separates thumbnail items
                    // from captured ones.
                    if (imageDeleteButton.Visibility == ViewStates.Gone)
                    {
                        TextView textView = childAt.FindViewById<TextView>(Resource.Id.imageItemTextView);
                        if (!displayedImageNames.Contains(textView.Text))
                            displayedImageNames.Add(textView.Text);
                    }
                }

                imageCount = displayedImageNames.Count;
                List<SignImage> allImages = _currentSignPicture.SignImages
                    .Where(p => !string.IsNullOrEmpty(p.PmsThumbnailName))
                    .ToList();
                foreach (SignImage signImage in allImages)
                {
                    // The match is by PmsThumbnailName, while the item label shows
                    // CapturedImageName first when it is set; AddImage decides what the label
                    // holds.
                    if (!displayedImageNames.Contains(signImage.PmsThumbnailName))
                    {
                        imageCount++;

                        View itemImageView = AddImage(signImage, true);
                        _linearLayoutImageContainer.AddView(itemImageView);
                    }
                }
            }
            return imageCount;
        }

        private int RefreshAddedImages(bool scrollDown)
        {
            _logger.Info(FragmentTag, $"RefreshAddedImages() ScrollDown: {scrollDown}");

            int imageCount = 0;
            if (_currentSignPicture != null)
            {
                List<string> displayedImageNames = new List<string>();
                // get all image names in linearLayoutImageContainer
                List<View> childAtToDelete = new List<View>();
                // Views to remove are collected first and removed after the loop, because removing
                // by index during the loop would shift the later children and skip some of them.
                for (int i = 0; i < _linearLayoutImageContainer.ChildCount; i++)
                {
                    View childAt = _linearLayoutImageContainer.GetChildAt(i);
                    TextView textView = childAt.FindViewById<TextView>(Resource.Id.imageItemTextView);
                    
                    // A view whose label is no longer in SignImageNames, for example after the
                    // delete dialog removed its image, is dropped and not counted.
                    if (!_currentSignPicture.SignImageNames.Contains(textView.Text))
                    {
                        childAtToDelete.Add(childAt); 
                        continue;
                    }
                    if (!displayedImageNames.Contains(textView.Text))
                        displayedImageNames.Add(textView.Text);
                }

                foreach (View childAt in childAtToDelete)
                {
                    _linearLayoutImageContainer.RemoveView(childAt);
                }

                imageCount = displayedImageNames.Count;
                List<SignImage> allImages = _currentSignPicture.SignImages
                    .Where(p => !string.IsNullOrEmpty(p.CapturedImageName))
                    .ToList();
                // Each captured image without a displayed item gets a new item appended at the end
                // of the container.
                foreach (SignImage signImage in allImages)
                {
                    if (!displayedImageNames.Contains(signImage.CapturedImageName))
                    {
                        imageCount++;

                        View itemImageView = AddImage(signImage, false);
                        _linearLayoutImageContainer.AddView(itemImageView);
                    }
                }

                if (scrollDown)
                {
                    // The scroll waits 250 ms so that the newly added views are laid out before
                    // the scroll view scrolls toward its Bottom.
                    _signFormLayout.PostDelayed(() =>
                    {
                        _signFormLayout.SmoothScrollTo(0, _signFormLayout.Bottom);
                    }, 250);
                }
            }
            return imageCount;
        }

        /// <summary>
        /// Returns true only when the SignImages count equals the cap of 5. A null list counts as
        /// zero.
        /// </summary>
        private bool IsMaximumImageNumberReached()
        {
            _logger.Info(FragmentTag, "IsMaximumImageNumberReached()");
            int imageCount = 0;
            if (_currentSignPicture.SignImages != null)
                imageCount = _currentSignPicture.SignImages.Count();

            if (imageCount == _maximumImageNumber)
                return true;
            return false;
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
        }

        #region Button events

        /// <summary>
        /// Enforces the image cap with a long toast. It then logs an analytics event, writes memory
        /// figures, forces a collection and opens the camera.
        /// </summary>
        private async void CameraButtonClicked(object sender, EventArgs e)
        {
            _logger.Info(FragmentTag, "CameraButtonClicked()");

            if (IsMaximumImageNumberReached())
            {
                Toast.MakeText(Activity, "The maximum number of images has been reached.", ToastLength.Long)
                    .Show();
                return;
            }

            AppCenterEventUtil.AddEvent("TakePictureButtonClicked");
            PrintMemory();
            MemoryManagerUtils.InvokeGCCollect();

            await LaunchCamera();
        }

        /// <summary>
        /// Launch camera, get image, save it to local storage
        /// </summary>
        /// <returns></returns>
        private async Task LaunchCamera()
        {
            PrepareDirectoryIfNeeded();

            try
            {
                var photo = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions()
                {
                    Title = "Camera"
                });

                System.Console.WriteLine("phtoo");

                await LoadPhotoAsync(photo);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature is not supported on the device
            }
            catch (PermissionException)
            {
                // Permissions not granted
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"CapturePhotoAsync THREW: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes the JVM's maximum, free and total memory to the console, then forces a garbage
        /// collection.
        /// </summary>
        private void PrintMemory()
        {
            GC.GetTotalMemory(false);
            long maxMemory = Java.Lang.Runtime.GetRuntime().MaxMemory();
            long freeMemory = Java.Lang.Runtime.GetRuntime().FreeMemory();
            long total = Java.Lang.Runtime.GetRuntime().TotalMemory();
            Console.WriteLine(string.Format("max: {0} free: {1} total: {2}", maxMemory, freeMemory, total));

            MemoryManagerUtils.InvokeGCCollect();
        }

        /// <summary>
        /// Creates the folder from GetImagesDir when it is missing; DirectoryInfo.Create also
        /// creates any missing parent folders.
        /// </summary>
        private void PrepareDirectoryIfNeeded()
        {
            var picturesDir = GetImagesDir();
            var picturesDirFile = new Java.IO.File(picturesDir);

            string picturesFolder = PreferencesUtils.GetString("pref_pictures_folder", "");

            var directory = new DirectoryInfo(GetImagesDir());
            if (!directory.Exists) directory.Create();
        }

        /// <summary>
        /// A non-empty folder preference takes priority. Otherwise photos go to a fixed subfolder
        /// of the app-specific external Pictures directory.
        /// </summary>
        private string GetImagesDir()
        {
            var phoneStoragePath = System.IO.Path.Combine(Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).Path, "SpeedLimitSignsAppPictures");
            var sdcardStoragePath = PreferencesUtils.GetString("pref_pictures_folder", "");

            if (!string.IsNullOrEmpty(sdcardStoragePath))
            {
                return sdcardStoragePath;
            }
            return phoneStoragePath;
        }

        /// <summary>
        /// The name is built from local time down to milliseconds, so two captures in the same
        /// millisecond would get the same name, and AddImageToScreen would reject the second as a
        /// duplicate.
        /// </summary>
        private string GeneratePhotoName()
        {
            return $"{DateTime.Now.ToString("yyyy-MM-dd_HH_mm_ss.fff")}.jpg";
        }

        /// <summary>
        /// Copies the captured photo's stream into the images folder under a generated name. The
        /// generated name and the stored path, not the picker's own name, become the new
        /// SignImage's identity.
        /// </summary>
        private async Task LoadPhotoAsync(FileResult photo)
        {
            if (photo == null)
            {
                return;
            }

            string photoName = GeneratePhotoName();
            string photoFilePath;
            using (Stream stream = await photo.OpenReadAsync())
            {
                photoFilePath = await LocalStorageUtil.StoreAttachment(stream, GetImagesDir(), photoName);
            }

            AddImageToScreen(photoName, photoFilePath);
        }

        private void StartCamera()
        {
            StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(builder.Build());

            var intent = new Intent(MediaStore.ActionImageCapture);
            var availableActivities = Activity.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);

            if (availableActivities == null || availableActivities.Count <= 0)
            {
                _logger.Info(_tag, $"CameraButtonClicked - There is no app to capture an image");
                return;
            }

            var publicPicturesDir = new Java.IO.File(Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures), "SpeedLimitSignsAppPictures");

            string specificDirPath = PreferencesUtils.GetString("pref_pictures_folder", "");

            var directory = new DirectoryInfo(string.IsNullOrEmpty(specificDirPath) ? publicPicturesDir.Path : specificDirPath);
            if (!directory.Exists) directory.Create();

            var photoName = $"{DateTime.Now.ToString("yyyy-MM-dd_HH_mm_ss.fff") + ".jpg"}";
            _file = new Java.IO.File(directory.FullName, photoName);

            intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(_file));

            StartActivityForResult(intent, CameraActivity);
        }

        #endregion Button events

        #region Add/remove images

        /// <summary>
        /// Inflates one list item and labels it with the image's name, which the refresh methods
        /// later use for matching. Both kinds of item show a 100 dp thumbnail that opens a zoom
        /// dialog when tapped. Captured images get a delete handler, while server thumbnails hide
        /// the delete button. A decode failure is logged and the item is still returned without a
        /// bitmap.
        /// </summary>
        private View AddImage(SignImage data, bool isGlobalImageThumbnail)
        {
            _logger.Info(FragmentTag, $"AddImage() ImagePath:{data?.CapturedImagePath}" +
                $"IsGlobalImageThumbnail: {isGlobalImageThumbnail}");

            View view = Android.Views.LayoutInflater.From(Activity).Inflate(Resource.Layout.sign_form_picture_item, null);

            TextView imageName = view.FindViewById<TextView>(Resource.Id.imageItemTextView);
            ImageView imageView = view.FindViewById<ImageView>(Resource.Id.imageItemImageView);
            ImageButton imageDeleteButton = view.FindViewById<ImageButton>(Resource.Id.imageItemDeleteButton);
            // The captured name takes precedence, so a server image gets a label only from its
            // PmsThumbnailName.
            imageName.Text = data.CapturedImageName ?? data.PmsThumbnailName;

            if (!isGlobalImageThumbnail)
            {
                try
                {
                    Bitmap bitmap = GetThumbnail(data, 100);
                    imageView.SetImageBitmap(bitmap);

                    imageView.Click += delegate (object sender, EventArgs args)
                    {
                        ImageClick(data);
                    };

                    bitmap.Dispose();
                }
                catch (Exception e)
                {
                    _logger.Error(_tag, $"AddImage - exception occured: {e.Message}");
                }

                imageView.Visibility = ViewStates.Visible;

                imageDeleteButton.Click += delegate (object sender, EventArgs args)
                {
                    ShowAlertDialog_DeleteImage(data);
                };
            }
            else
            {
                try
                {
                    Bitmap bitmap = GetThumbnail(data, 100);
                    imageView.SetImageBitmap(bitmap);

                    imageView.Click += delegate (object sender, EventArgs args)
                    {
                        ImageClick(data);
                    };

                    bitmap.Dispose();
                }
                catch (Exception e)
                {
                    _logger.Error(_tag, $"AddImage - exception occured: {e.Message}");
                }

                imageDeleteButton.Visibility = ViewStates.Gone;
            }

            return view;
        }

        /// <summary>
        /// Opens a dialog with a larger view of the image. A server image (PmsId &gt; 0) is fetched
        /// in full in the background while the dialog is already open. If that fetch faulted, a 200
        /// dp thumbnail is shown instead. A local image is shown as a 400 dp thumbnail straight
        /// away.
        /// </summary>
        private void ImageClick(SignImage image)
        {
            View imageView = Activity.LayoutInflater.Inflate(Resource.Layout.sign_form_picture_zoom_item, null);
            ImageView zoomLayoutItemImageView = imageView.FindViewById<ImageView>(Resource.Id.zoomLayoutItemImageView);

            if (image.PmsId > 0)
            {
                GetImageBitmapFromService(image.PmsId)
                    .ContinueWith(task => Activity.RunOnUiThread((() =>
                    {
                        zoomLayoutItemImageView.SetImageBitmap(task.Exception != null ? GetThumbnail(image, 200) : task.Result);
                    }))); //shows image. In case of error, replace with thumbnail
            }
            else
            {
                zoomLayoutItemImageView.SetImageBitmap(GetThumbnail(image, 400)); //shows image from device
            }

            string alertTitle = string.Empty;
            if (!string.IsNullOrEmpty(image.CapturedImageName))
                alertTitle = image.CapturedImageName;
            // When both names are set, the thumbnail name overrides the captured name as the
            // dialog title.
            if (!string.IsNullOrEmpty(image.PmsThumbnailName))
                alertTitle = image.PmsThumbnailName;

            new Android.App.AlertDialog.Builder(Activity)
                .SetTitle(alertTitle)
                .SetView(imageView)
                .SetPositiveButton(Resource.String.sign_form_picture_zoom_close_button, (sender, args) => { })
                .Show();
        }

        /// <summary>
        /// Downloads the attachment with false as the second argument, where DownloadThumbnails
        /// passes true, and decodes the whole byte array into a bitmap.
        /// </summary>
        private async Task<Bitmap> GetImageBitmapFromService(int imageId)
        {
            byte[] data = await SpeedLimitApp.Current.Services.GetSignAttachment(imageId, false);

            return BitmapFactory.DecodeByteArray(data, 0, data.Length);
        }

        /// <summary>
        /// A non-cancelable confirmation dialog, so the user must choose one of the buttons.
        /// Confirming removes the image from the model and runs RefreshImageList(true). That
        /// refresh drops the item whose label is no longer found in SignImageNames and updates the
        /// counter.
        /// </summary>
        private void ShowAlertDialog_DeleteImage(SignImage data)
        {
            _logger.Info(FragmentTag, $"ShowAlertDialog_DeleteImage() ImagePath: {data?.CapturedImagePath}");

            new Android.App.AlertDialog.Builder(Activity)
                .SetIcon(Android.Resource.Drawable.IcDialogAlert)
                .SetCancelable(false)
                .SetTitle("Warning")
                .SetMessage($"Do you want to remove this image? ('{data?.CapturedImageName}')")
                .SetPositiveButton(Resource.String.sign_form_picture_remove_dialog_confirm, (sender, args) =>
                {
                    AppCenterEventUtil.AddEvent("DeleteImageButtonClicked");
                    _currentSignPicture.SignImages.Remove(data);
                    RefreshImageList(true);
                    ((Dialog)sender).Dismiss();
                })
                .SetNegativeButton(Resource.String.sign_form_picture_remove_dialog_cancel, (sender, args) =>
                {
                    ((Dialog)sender).Dismiss();
                })
                .Show();
        }

        /// <summary>
        /// Converts the requested size from dp to pixels using the screen density. It decodes the
        /// local capture, or else the downloaded thumbnail file, and crops it to a centred square
        /// of that size. The full decoded bitmap is disposed, and only the small thumbnail is
        /// returned.
        /// </summary>
        private Bitmap GetThumbnail(SignImage data, int size = 100)
        {
            _logger.Info(FragmentTag, $"GetThumbnail() ThumbPath: {data?.CapturedImagePath}");

            float density = Resources.DisplayMetrics.Density;

            //convert density independent pixels (DP) to size in pixels (PX)
            int sizeInPx = size.ToPx(density);

            // Server images have no CapturedImagePath, so their file is found under the thumbnails
            // folder by PmsThumbnailName.
            string imagePath = data.CapturedImagePath ?? System.IO.Path.Combine(_thumbnailsFolderPath, data.PmsThumbnailName);
            Bitmap bitmap = FileTools.DecodeFile(imagePath, 768);

            //draw a thumbnail
            Bitmap thumbnail = ThumbnailUtils.ExtractThumbnail(bitmap, sizeInPx, sizeInPx);

            bitmap.Dispose();
            return thumbnail;
        }

        /// <summary>
        /// Same cap check as the camera. Unlike a camera photo, the picked file is referenced at
        /// its own path and name and is not copied into the images folder.
        /// </summary>
        private async void GalleryButtonClicked(object sender, EventArgs e)
        {
            if (IsMaximumImageNumberReached())
            {
                Toast.MakeText(Activity, "The maximum number of images has been reached.", ToastLength.Long)
                    .Show();
                return;
            }

            AppCenterEventUtil.AddEvent("FromGalleryButtonClicked");

            var photo = await MediaPicker.PickPhotoAsync();
            if (photo != null)
            {
                AddImageToScreen(photo.FileName, photo.FullPath);
            }
        }

        /// <summary>
        /// Ignores results with an empty name or path. It rejects a name already in SignImageNames
        /// with a toast. Otherwise it adds the image to the model, appends its item directly and
        /// bumps the counter, leaving the scroll to the next OnResume.
        /// </summary>
        private void AddImageToScreen(string resFileName, string resFilePath)
        {
            //add image
            if (!string.IsNullOrEmpty(resFileName) && !string.IsNullOrEmpty(resFilePath))
            {
                SignImage newImage = new SignImage
                {
                    CapturedImageName = resFileName,
                    CapturedImagePath = resFilePath,
                    IsDeleted = false
                };

                // Duplicates are detected by file name only, so two different files with the same
                // name are treated as the same image.
                if (_currentSignPicture.SignImageNames.Contains(newImage.CapturedImageName))
                {
                    Toast.MakeText(Activity, "This image was already added to the sign!", ToastLength.Short).Show();
                    _autoScrollDown = false;
                    return;
                }

                _currentSignPicture.SignImages.Add(newImage);

                _autoScrollDown = true;
                View itemImageView = AddImage(newImage, false);
                _linearLayoutImageContainer.AddView(itemImageView);

                _imageCount++;
                _signFormPictureCount.Text = Resources.GetString(Resource.String.sign_form_images_number, _imageCount,
                    _maximumImageNumber);
            }
        }

        #endregion Add/remove images

        #endregion Private methods

        #region Public methods

        /// <summary>
        /// The null check covers calls made before OnCreateView has found the button.
        /// </summary>
        public void NewSignScreen()
        {
            _logger.Info(FragmentTag, "NewSignScreen()");

            if (_btnThumbnailDownload != null)
                _btnThumbnailDownload.Visibility = ViewStates.Gone;
        }

        public void EditSignScreen()
        {
            _logger.Info(FragmentTag, "EditSignScreen()");

            AndroidUtils.SetViewAndChildrenEnabled(_signFormPictureView, true, Resource.Id.imageItemImageView);
        }

        /// <summary>
        /// This method sets all data from Sign object to screen text fields.
        /// </summary>
        /// <param name="sign"></param>
        public async void ShowSignScreen(Compass.SpeedLimit.Core.Entities.Sign sign) //use async evento but for async void because Base class  -> public abstract void ShowSignScreen(Sign sign);
        {
            _logger.Info(FragmentTag, $"ShowSignScreen() SignId: {sign?.Id}");

            if (sign == null)
            {
                _btnThumbnailDownload.Visibility = ViewStates.Gone;
            }
            else
            {
                if (sign.PmsId > 0)
                    _btnThumbnailDownload.Visibility = ViewStates.Visible;
                else _btnThumbnailDownload.Visibility = ViewStates.Gone;

                RemoveAllDisplayedImages();

                // GetSignImages runs on a task-pool thread. The SignPicture is replaced only after
                // the await, so the list built just below uses the new images.
                _currentSignPicture = new SignPicture
                {
                    SignImages = await Task.Factory.StartNew(() =>
                        SpeedLimitApp.Current.Services.GetSignImages(sign.Id)
                            .ToList())
                };

                //pictures
                RefreshImageList(false);
            }

            AndroidUtils.SetViewAndChildrenEnabled(_signFormPictureView, false, Resource.Id.imageItemImageView);
        }

        /// <summary>
        /// This gets all data from screen
        /// </summary>
        /// <returns></returns>
        public SignPicture GetSign()
        {
            _logger.Info(FragmentTag, "GetSign()");

            return CheckInputValidation(_currentSignPicture);
        }

        public bool BackPressed()
        {
            _logger.Info(FragmentTag, "BackPressed() - Should  be failed");
            throw new NotImplementedException();
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// This method checks validation. In this step
        /// if some  mandatory data are missing exception is thrown.
        /// else the Sign object is returned.
        /// </summary>
        /// <param name="currentSignPicture"></param>
        /// <returns></returns>
        private SignPicture CheckInputValidation(SignPicture currentSignPicture)
        {
            // An empty image list throws SignFormException with a message meant for the user, so
            // the form cannot be submitted without a picture.
            _logger.Info(FragmentTag, "CheckInputValidation()");

            if (currentSignPicture.SignImages.Count == 0)
            {
                throw new SignFormException("Please take at least one picture");
            }
            return currentSignPicture;
        }

        #endregion Private methods
    }
}
