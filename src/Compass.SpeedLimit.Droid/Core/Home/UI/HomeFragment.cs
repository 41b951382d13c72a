using System;
using Android.Content;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Droid.Core.Home.Presenter;
using Compass.SpeedLimit.Droid.Core.Sign.UI;
using Compass.SpeedLimit.Droid.Utilities;

namespace Compass.SpeedLimit.Droid.Core.Home.UI
{
    public class HomeFragment : AbstractFragment, IHomeView, IHomeFragment
    {
        private const string Tag = "HomeFragment";

        public delegate void UploadButtonClickEvt();

        public event UploadButtonClickEvt UploadButtonClick;

        private IHomePresenter _homePresenter;
        private Button _captureDataBtn;
        private Button _signsBtn;
        private ListView _listOfPendingSignsView;
        private IPmsLog _logger;
        private ImageButton _syncButton;
        private ProgressBar _progressSync;
        private bool _isSynchronizing;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(Tag, "OnCreate()");

            // The presenter is created here because OnCreateView and OnResume use it, and both run
            // after OnCreate.
            _homePresenter = new HomePresenterImpl(_logger, this, SpeedLimitApp.Current.Services);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _logger.Info(Tag, "OnCreateView()");

            View view = inflater.Inflate(Resource.Layout.fragment_home, container, false);

            _captureDataBtn = view.FindViewById<Button>(Resource.Id.btnCaptureData);
            _captureDataBtn.Click += CaptureDataBtnClick;

            _signsBtn = view.FindViewById<Button>(Resource.Id.btnSigns);
            _signsBtn.Click += SignsBtnClick;

            _syncButton = view.FindViewById<ImageButton>(Resource.Id.btnSync);
            _syncButton.Click += (sender, args) =>
            {
                // With no subscriber, a tap on the sync button does nothing.
                UploadButtonClick?.Invoke();
            };

            _progressSync = view.FindViewById<ProgressBar>(Resource.Id.progressSync);
            _progressSync.Visibility = ViewStates.Invisible;

            _listOfPendingSignsView = view.FindViewById<ListView>(Resource.Id.lvPendingSigns);

            // Applies any synchronizing state set before the views existed.
            RefreshSyncButton();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Reloads on every resume so the list reflects changes made in the activities launched
            // from this screen.
            RefreshPendingUploadSigns();
        }

        protected override IAbstractPresenter GetAbstractPresenter()
        {
            return _homePresenter as IAbstractPresenter;
        }

        public void Synchronizing()
        {
            _logger.Info(Tag, "Synchronizing()");
            _isSynchronizing = true;
            RefreshSyncButton();
        }

        public void FinishSynchronizing()
        {
            _logger.Info(Tag, "FinishSynchronizing()");
            _isSynchronizing = false;
            // Reloads the pending list so it shows the state after the upload.
            RefreshPendingUploadSigns();
            RefreshSyncButton();
        }

        /// <summary>
        /// Shows the signs waiting for upload with their creation date and status
        /// </summary>
        public void OnLoadPendingSignsFinished(IEnumerable<Compass.SpeedLimit.Core.Entities.Sign> pendingSigns)
        {
            // A sign without a PmsId is shown as New even if it is also flagged deleted. Only
            // signs with a PmsId can be Updated or Deleted.
            string[] pendingSignsText = pendingSigns.Select(sign =>
            {
                string status;
                if (!sign.PmsId.HasValue)
                {
                    status = "New";
                }
                else if (!sign.IsDeleted)
                {
                    status = "Updated";
                }
                else
                {
                    status = "Deleted";
                }

                // DateTime.Parse throws on an unparseable CreatedOnUtc, and that stops the whole
                // list from being built.
                return AppExtensionMethods.DateTimeToString(DateTime.Parse(sign.CreatedOnUtc)) + " - " + status;
            }).ToArray();

            _logger.Info(Tag, "OnLoadPendingSignsFinished() Count: " + pendingSignsText.Length);

            _listOfPendingSignsView.Adapter = new ArrayAdapter(Activity, Android.Resource.Layout.SimpleListItem1, pendingSignsText);
        }

        private void RefreshPendingUploadSigns()
        {
            _logger.Info(Tag, "RefreshPendingUploadSigns()");
            _homePresenter.GetPendingSignsByUserId(SpeedLimitApp.Current.CurrentUser);
        }

        private void RefreshSyncButton()
        {
            // Synchronizing and FinishSynchronizing can run before OnCreateView has bound these
            // views. The flag is still kept and applied once the views exist.
            if (_syncButton == null || _progressSync == null)
            {
                return;
            }

            // Exactly one of the sync button and the progress bar is visible at any time.
            _syncButton.Visibility = _isSynchronizing ? ViewStates.Invisible : ViewStates.Visible;
            _progressSync.Visibility = _isSynchronizing ? ViewStates.Visible : ViewStates.Invisible;
        }

        private void CaptureDataBtnClick(object sender, EventArgs args)
        {
            _logger.Info(Tag, "Launch Capture Sign Activity");
            AppCenterEventUtil.AddEvent("CaptureNewSignButtonClicked", null);

            //Start new activity when capture data button is clicked
            StartActivity(new Intent(Activity, typeof(CaptureNewSignActivity)));
        }

        private void SignsBtnClick(object sender, EventArgs args)
        {
            _logger.Info(Tag, "Launch View and Edit Signs Activity");
            AppCenterEventUtil.AddEvent("ViewEditSignButtonClicked", null);

            //Start new activity when sign button is clicked
            StartActivity(new Intent(Activity, typeof(ViewEditSignActivity)));
        }
    }
}
