/*
 * Coordinates a sign form made of three child fragments (location, details, pictures) and a
 * presenter that loads, saves and deletes signs. Two flags drive the screen: edit mode for a new
 * or edited sign, and selected mode for an existing sign shown read-only. RefreshViews turns the
 * two flags into which layout and which menu actions are visible. On save, the children's values
 * are merged into the selected sign, or into a new one, before going to the presenter. Presenter
 * results are moved onto the UI thread and raised to the hosting activity as success, cancel and
 * delete events.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;

using AndroidX.Fragment.App;

using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Droid.Core.Sign.Exceptions;
using Compass.SpeedLimit.Droid.Core.Sign.Model;
using System.Collections.Generic;
using System.Linq;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using System;
using Android.App;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Core.Sign.Presenter.SignForm;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Map.Model;

namespace Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm
{
    public class SignFormFragment : AbstractFragment, ISignFormView, ISignFormFragment<int, Entities.Sign>
    {
        private const string FragmentTag = "SignFormFragment";
        IPmsLog _logger;

        View _noSignLayout;
        ScrollView _editSignLayout;
        /// <summary>
        /// These child fragments come from the inflated layout. Each receives the same new, edit
        /// and show calls, and each contributes its part to the saved sign.
        /// </summary>
        ISignFormFragment<Entities.Sign, SignLocation> _signLocationFormFragment;
        ISignFormFragment<Entities.Sign, SignDetail> _signDetailFormFragment;
        ISignFormFragment<Entities.Sign, SignPicture> _signPictureFormFragment;
        IMenuItem _saveUploadMenuItem;
        IMenuItem _editMenuItem;
        IMenuItem _cancelUploadMenuItem;
        IMenuItem _deleteMenuItem;
        /// <summary>
        /// After any screen method runs, both flags are never true together. New and edit set
        /// edit=true, selected=false; showing an id sets edit=false, selected=(id &gt; 0).
        /// </summary>
        bool _editMode;
        bool _selectedMode;
        ISignFormPresenter _signFormPresenter;
        Entities.Sign _currentSignSelected;

        public event OnSignUploadSuccessEvent OnSignUploadSuccess;
        public event OnSignUploadCanceledEvent OnSignUploadCanceled;
        public event OnSignUploadDeletedEvent OnSignUploadDeleted;
        public event EventHandler<MapLocation> LocationUpdated;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(FragmentTag, $"OnCreate()");
            // The presenter receives this fragment as its ISignFormView, so its results come back
            // through this class's view methods.
            _signFormPresenter = new SignFormPresenterImpl(SpeedLimitApp.Current.PmsLog, SpeedLimitApp.Current.Services, this);
            HasOptionsMenu = true;
            _editMode = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _logger.Info(FragmentTag, $"OnCreateView()");
            View view = inflater.Inflate(Resource.Layout.fragment_sign_form, container, false);
            _noSignLayout = view.FindViewById(Resource.Id.noSignLayout);
            _editSignLayout = view.FindViewById<ScrollView>(Resource.Id.editSignLayout);
            // The child fragments are nested in this fragment's layout, so they are found through
            // ChildFragmentManager rather than the activity's manager.
            _signLocationFormFragment = (ISignFormFragment<Entities.Sign, SignLocation>)ChildFragmentManager.FindFragmentById(Resource.Id.signFormLocationFragment);
            _signDetailFormFragment = (ISignFormFragment<Entities.Sign, SignDetail>)ChildFragmentManager.FindFragmentById(Resource.Id.signFormDetailFragment);
            _signPictureFormFragment = (ISignFormFragment<Entities.Sign, SignPicture>)ChildFragmentManager.FindFragmentById(Resource.Id.signFormPictureFragment);
            
            _editSignLayout.SmoothScrollTo(0, _editSignLayout.Top);
            return view;
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            _logger.Info(FragmentTag, $"OnCreateOptionsMenu()");
            inflater.Inflate(Resource.Menu.menu_upload_sign_fragment, menu);
            // Menu items are cached so SetMenuVisibilityByMode can toggle them. RefreshViews then
            // applies the current mode, because a screen method may have run before the menu
            // existed.
            _saveUploadMenuItem = menu.FindItem(Resource.Id.action_upload_save);
            _cancelUploadMenuItem = menu.FindItem(Resource.Id.action_upload_cancel);
            _editMenuItem = menu.FindItem(Resource.Id.action_item_edit);
            _deleteMenuItem = menu.FindItem(Resource.Id.action_item_delete);
            RefreshViews();
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            _logger.Info(FragmentTag, $"OnOptionsItemSelected() Item: {item.TitleFormatted}");
            switch (item.ItemId)
            {
                case Resource.Id.action_upload_save:
                    // If a child reports invalid input, GetSign shows a toast and returns null,
                    // and that value goes to SaveSign as is.
                    _signFormPresenter.SaveSign(GetSign());
                    break;
                case Resource.Id.action_upload_cancel:
                    DisplayEditCancellationDialog();
                    break;
                case Resource.Id.action_item_edit:
                    EditSignScreen();
                    break;
                case Resource.Id.action_item_delete:
                    DisplayDeleteAlertDialog();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        public void NewSignScreen()
        {
            _logger.Info(FragmentTag, $"NewSignScreen()");
            // New and edit modes both show the form layout with the Save and Cancel actions, and
            // hide Edit and Delete.
            _editMode = true;
            _selectedMode = false;
            RefreshViews();
            _signLocationFormFragment.NewSignScreen();
            _signDetailFormFragment.NewSignScreen();
            _signPictureFormFragment.NewSignScreen();
        }

        public void EditSignScreen()
        {
            _logger.Info(FragmentTag, $"EditSignScreen()");
            _editMode = true;
            _selectedMode = false;
            RefreshViews();
            _signLocationFormFragment.EditSignScreen();
            _signDetailFormFragment.EditSignScreen();
            _signPictureFormFragment.EditSignScreen();
        }

        public void ShowSignScreen(int signId)
        {
            _logger.Info(FragmentTag, $"ShowSignScreen() SignId: {signId}");
            _editMode = false;
            // Only ids above zero count as selected. An id of -1 or 0 shows the no-sign layout and
            // hides all four actions. Example: ShowSignScreen(12) shows the form with Edit and
            // Delete. The children are filled only when ShowSign receives the loaded sign.
            _selectedMode = signId > 0;
            RefreshViews();
            _signFormPresenter.LoadSign(signId);
        }

        public Entities.Sign GetSign()
        {
            _logger.Info(FragmentTag, $"GetSign()");
            try
            {
                return GetSignFormFromChilds();
            }
            catch (SignFormException e)
            {
                _logger.Error(FragmentTag, $"GetSign() - SignFormException - {e.Message}");
                Toast.MakeText(Activity, e.Message, ToastLength.Long).Show();
                return null;
            }
        }

        public void ShowSign(Entities.Sign globalSign)
        {
            _logger.Info(FragmentTag, $"ShowSign() SignId: {globalSign?.Id}");
            // Storing the sign here makes a later save update it in place, and it is the sign that
            // cancel and delete report.
            _currentSignSelected = globalSign;
            _signLocationFormFragment.ShowSignScreen(globalSign);
            _signDetailFormFragment.ShowSignScreen(globalSign);
            _signPictureFormFragment.ShowSignScreen(globalSign);
        }

        public bool BackPressed()
        {
            _logger.Info(FragmentTag, $"BackPressed()");
            // In edit mode, back is intercepted: the cancel dialog is shown and false tells the
            // caller not to close. Outside edit mode, true lets the caller go on.
            if (_editMode)
            {
                DisplayEditCancellationDialog();
                return false;
            }
            return true;
        }

        public void SaveSignSuccessed(Entities.Sign signUploaded)
        {
            _logger.Info(FragmentTag, $"SaveSignSuccessed() SignId: {signUploaded}");
            // The event is raised through RunOnUiThread, so handlers such as the activity's Finish
            // run on the UI thread whatever thread calls in.
            Activity.RunOnUiThread(()=>OnSignUploadSuccess?.Invoke(signUploaded));
        }

        public void SaveSignFailed()
        {
            _logger.Info(FragmentTag, $"SaveSignFailed()");
            Activity.RunOnUiThread(()=> Toast.MakeText(Activity, "Save Failed", ToastLength.Long).Show());
        }

        public void DeletedSignSuccess(Entities.Sign deletedSign)
        {
            Activity.RunOnUiThread(() =>
            {
                _logger.Info(FragmentTag, $"DeletedSignSuccessed() SignId: {deletedSign}");
                OnSignUploadDeleted?.Invoke(deletedSign);
            });
        }

        public void DeletedSignFailed()
        {
            Activity.RunOnUiThread(() =>
            {
                _logger.Info(FragmentTag, $"DeletedSignFailed()");
                Toast.MakeText(Activity, "Error while deleting the sign", ToastLength.Long).Show();
            });
        }

        private void RefreshViews()
        {
            _logger.Info(FragmentTag, $"RefreshViews()");
            SetLayoutVisibility();
            SetMenuVisibilityByMode();
        }

        private void SetLayoutVisibility()
        {
            // The two layouts are exclusive: the form shows in edit or selected mode, and the
            // no-sign placeholder shows otherwise.
            _editSignLayout.Visibility = _selectedMode || _editMode ? ViewStates.Visible : ViewStates.Gone;
            _noSignLayout.Visibility = _editSignLayout.Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetMenuVisibilityByMode()
        {
            // The items are null until OnCreateOptionsMenu runs, hence the null-conditional calls.
            // Save and Cancel show only in edit mode, and Edit and Delete only in selected mode;
            // with both flags false, none is visible.
            _saveUploadMenuItem?.SetVisible(_editMode & !_selectedMode);
            _cancelUploadMenuItem?.SetVisible(_editMode & !_selectedMode);
            _editMenuItem?.SetVisible(!_editMode & _selectedMode);
            _deleteMenuItem?.SetVisible(!_editMode & _selectedMode);
        }

        private void DisplayEditCancellationDialog()
        {
            _logger.Info(FragmentTag, $"DisplayEditCancellationDialog()");
            // Yes raises OnSignUploadCanceled with the current sign, which stays null until
            // ShowSign or GetSignFormFromChilds sets it. SetCancelable(false) forces a button
            // choice, because back or an outside tap cannot dismiss the dialog.
            new AlertDialog.Builder(Activity).SetTitle("Cancel").SetMessage("Are you sure you want to cancel?").SetPositiveButton(Resource.String.sign_form_cancel_yes, (sender, args) =>
            {
               OnSignUploadCanceled?.Invoke(_currentSignSelected);
            }).SetNegativeButton(Resource.String.sign_form_cancel_no, (sender, args) =>
            {
            }).SetIcon(Android.Resource.Drawable.IcDialogAlert).SetCancelable(false).Show();
        }

        private void DisplayDeleteAlertDialog()
        {
            _logger.Info(FragmentTag, $"DisplayDeleteAlertDialog()");
            new AlertDialog.Builder(Activity).SetTitle("Delete Sign").SetMessage("Are you sure you want to delete?").SetPositiveButton(Resource.String.sign_form_cancel_yes, (sender, args) =>
            {
                // Deletion goes to the presenter together with the current user and the selected
                // sign.
                _signFormPresenter.DeleteSign(SpeedLimitApp.Current.CurrentUser, _currentSignSelected);
            }).SetNegativeButton(Resource.String.sign_form_cancel_no, (sender, args) =>
            {
            }).SetIcon(Android.Resource.Drawable.IcDelete).SetCancelable(false).Show();
        }

        protected override IAbstractPresenter GetAbstractPresenter()
        {
            return _signFormPresenter as IAbstractPresenter;
        }

        private Entities.Sign GetSignFormFromChilds()
        {
            _logger.Info(FragmentTag, $"GetSignFormFromChilds()");
            SignLocation signLocation = _signLocationFormFragment.GetSign();
            SignDetail signDetail = _signDetailFormFragment.GetSign();
            SignPicture signPicture = _signPictureFormFragment.GetSign();

            // A new Sign is created only when none is selected. Otherwise the loaded sign is
            // changed in place, keeping its Id and any fields the form does not set.
            if (_currentSignSelected == null)
            {
                _currentSignSelected = new Entities.Sign();
            }
            _currentSignSelected.ModifiedById = SpeedLimitApp.Current.CurrentUser.Id;
            // GetValueOrDefault turns a missing coordinate into 0.
            _currentSignSelected.Latitude = signLocation.Latitude.GetValueOrDefault();
            _currentSignSelected.Longitude = signLocation.Longitude.GetValueOrDefault();
            _currentSignSelected.IsLocationAdjusted = signLocation.IsAdjusted;
            _currentSignSelected.PmsStatusId = signDetail.Status;
            _currentSignSelected.MaximumSpeedId1 = signDetail.SpeedLimitA;
            _currentSignSelected.MaximumSpeedId2 = signDetail.SpeedLimitB;
            _currentSignSelected.PmsSizeId = signDetail.Size;
            _currentSignSelected.PmsMaintenanceIssueId = signDetail.MaintenanceRequired;
            _currentSignSelected.PmsMaintenancePriorityId = signDetail.MaintenancePriority;
            _currentSignSelected.PmsMountingId = signDetail.Mounting;
            _currentSignSelected.RoadWidth = signDetail.RoadWidth;
            _currentSignSelected.Description = signDetail.Description;
            _currentSignSelected.IsRepeater = signDetail.Repeater;
            _currentSignSelected.IsNonTSMCompliant = signDetail.TsmCompliant;
            // Only images that have a captured file name and are not marked deleted are kept.
            // Where is deferred, so the filter runs on the picture list as it is when Images is
            // enumerated. Example: three images, one with an empty name and one marked deleted,
            // leave one.
            _currentSignSelected.Images = signPicture.SignImages.Where((SignImage p) => !string.IsNullOrEmpty(p.CapturedImageName) && !p.IsDeleted);
            return _currentSignSelected;
        }

        /// <summary>
        /// These are the delegate types for the three events the hosting activities subscribe to;
        /// each one receives the affected sign.
        /// </summary>
        public delegate void OnSignUploadCanceledEvent(Entities.Sign signCanceled);

        public delegate void OnSignUploadDeletedEvent(Entities.Sign signDeleted);

        public delegate void OnSignUploadSuccessEvent(Entities.Sign signUpload);
    }
}
