/*
 * Drives the detail section of a sign form: it binds a status spinner, two speed-limit spinners,
 * four attribute spinners, two text fields and two switches, and collects the choices into one
 * SignDetail. Control runs through a presenter. OnCreateView asks it for the attribute lists, and
 * SetInitialSignDetailsAttrComplete fills the spinners. A status change goes back to the
 * presenter, which can answer through SetSpeedLimits and SetSpeedLimitsEnable. The _editScreen
 * flag separates read-only display (ShowSignScreen) from editing (NewSignScreen, EditSignScreen).
 * A tag on some spinners suppresses their next ItemSelected so that selections made by code do not
 * count as user input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Core.Base.Adapters;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Droid.Core.Map.Model;
using Compass.SpeedLimit.Droid.Core.Sign.Model;
using Compass.SpeedLimit.Droid.Core.Sign.Presenter.SignForm;
using Compass.SpeedLimit.Droid.Utilities;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm
{
    /// <summary>
    /// Acts both as the presenter's view and as one tab of the sign form. GetSign is the point
    /// where the edited values are read back out.
    /// </summary>
    public class SignFormDetailFragment : AbstractFragment, ISignFormDetailView,
        ISignFormFragment<Compass.SpeedLimit.Core.Entities.Sign, SignDetail>
    {
        //Tags
        const string CodeSelectPosition = "UserSelectItemSpinner";

        //Local Values
        private IPmsLog _logger;
        /// <summary>
        /// Built in OnCreate with this fragment as its view, so it exists before any view callback
        /// can reach it.
        /// </summary>
        private ISignFormDetailPresenter _detailPresenter;

        //View
        //Sign Form
        private View _signFormDetailView;

        //Sign Status
        private Spinner _statusSpinner;

        //Sign Limits
        private View _limitsView;
        private Spinner _limitASpinner;
        private Spinner _limitBSpinner;

        //Sign Detail
        private Spinner _sizeSpinner;
        private Spinner _mountingSpinner;
        private EditText _roadWidthEditText;
        private Spinner _maintenanceRequiredSpinner;
        private Spinner _maintenancePrioritySpinner;
        private EditText _descriptionText;
        private Switch _repeaterSwitch;
        private Switch _tsmCompliantSwitch;

        //Local Params
        private SignDetail _currentSignDetail;
        private const string FragmentTag = "SignFormDetailFragment";
        /// <summary>
        /// When false, SetSpeedLimitsEnable keeps the limits disabled whatever the presenter asks.
        /// SetInitialSignDetailsAttrComplete also uses it to decide whether to replay _shownSign.
        /// </summary>
        private bool _editScreen;
        /// <summary>
        /// Remembered so that a sign shown before the attribute lists arrive can be applied again
        /// once the spinners have adapters.
        /// </summary>
        private Compass.SpeedLimit.Core.Entities.Sign _shownSign;

        public event SignFormFragment.OnSignUploadSuccessEvent OnSignUploadSuccess;
        public event SignFormFragment.OnSignUploadCanceledEvent OnSignUploadCanceled;
        public event SignFormFragment.OnSignUploadDeletedEvent OnSignUploadDeleted;
        public event EventHandler<MapLocation> LocationUpdated;

        /// <summary>
        /// Only the logger, an empty SignDetail and the presenter are set up here. Widgets are
        /// found later in OnCreateView.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(FragmentTag, "OnCreate()");

            _currentSignDetail = new SignDetail();
            _detailPresenter = new SignFormDetailPresenterImpl(
                _logger,
                SpeedLimitApp.Current.Services,
                this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _logger.Info(FragmentTag, "OnCreateView()");

            var view = inflater.Inflate(Resource.Layout.SignFormDetailFragment, container, false);

            _signFormDetailView = view.FindViewById<LinearLayout>(Resource.Id.SignFormDetailLayout);
            _limitsView = view.FindViewById<LinearLayout>(Resource.Id.SignFormDetailSpeedLimitLayout);
            _statusSpinner = view.FindViewById<Spinner>(Resource.Id.SignFormDetailStatusSpinner);
            _limitBSpinner = view.FindViewById<Spinner>(Resource.Id.SignFormDetailSpeedLimitBSpinner);
            _limitASpinner = view.FindViewById<Spinner>(Resource.Id.SignFormDetailSpeedLimitASpinner);
            _sizeSpinner = view.FindViewById<Spinner>(Resource.Id.SignFormDetailSizeSpinner);
            _mountingSpinner = view.FindViewById<Spinner>(Resource.Id.SignFormDetailMountingSpinner);
            _maintenanceRequiredSpinner = view.FindViewById<Spinner>(Resource.Id.SignFormDetailMaintenanceRequireSpinner);
            _maintenancePrioritySpinner = view.FindViewById<Spinner>(Resource.Id.SignFormDetailMaintenancePrioritySpinner);
            _roadWidthEditText = view.FindViewById<EditText>(Resource.Id.SignFormDetailRoundWidthText);
            _descriptionText = view.FindViewById<EditText>(Resource.Id.SignFormDetailDescriptionText);
            _repeaterSwitch = view.FindViewById<Switch>(Resource.Id.SignFormDetailRepeaterSwitch);
            _tsmCompliantSwitch = view.FindViewById<Switch>(Resource.Id.SignFormDetailTSMCompliantSwitch);

            // Called only after every widget field is assigned, because the completion callback
            // writes adapters into those widgets.
            _detailPresenter.OnLoadInitialSignDetailAttr();

            return view;
        }

        /// <summary>
        /// Gives each spinner a HintBaseAdapter whose first row is the "please select" hint, which
        /// is why position 0 is read elsewhere as "nothing chosen".
        /// </summary>
        public void SetInitialSignDetailsAttrComplete(SignDetailAttributes signDetailAttributes)
        {
            _logger.Info(FragmentTag, "SetInitialSignDetailsAttrComplete()");

            //Set Status spinner
            var statusAdapter = new HintBaseAdapter<Status>(
                Activity,
                "please select",
                signDetailAttributes.Statuses,
                status => status.Name);

            // Set before the adapter is attached, so the selection event that attaching produces
            // is swallowed by the handler below.
            _statusSpinner.Tag = CodeSelectPosition;
            _statusSpinner.Adapter = statusAdapter;
            _statusSpinner.ItemSelected += (sender, args) =>
            {
                //the status spinner should only trigger once only when it was picked by the user
                //not the code, this is a work around to detect the number of trigger. We need only
                //the user trigger not the code, we use tags as a flag to ignore the code trigger
                if (CodeSelectPosition == _statusSpinner.Tag?.ToString())
                {
                    // Clearing the tag makes only the first event programmatic; every later
                    // selection is treated as the user's. That first event also locks the limits
                    // until the presenter enables them.
                    _statusSpinner.Tag = null;
                    _limitsView.SetViewAndChildrenEnabled(false);
                    return;
                }

                // The hint row yields no item, so picking it stores status 0 rather than null.
                _currentSignDetail.Status = statusAdapter[args.Position]?.PmsId ?? 0;
                _detailPresenter.OnStatusChanged(_currentSignDetail.Status);
            };

            //Set A limit spinner
            var limitAAdapter = new HintBaseAdapter<StatusSpeedLimit>(
                Activity,
                "please select",
                signDetailAttributes.SpeedLimits,
                limitA => limitA.Label);

            // Same one-shot guard as the status spinner, so attaching the adapter does not
            // overwrite SpeedLimitA.
            _limitASpinner.Tag = CodeSelectPosition;
            _limitASpinner.Adapter = limitAAdapter;
            _limitASpinner.ItemSelected += (sender, args) =>
            {
                if (CodeSelectPosition == _limitASpinner.Tag?.ToString())
                {
                    _limitASpinner.Tag = null;
                    return;
                }

                // Reads the spinner's current adapter instead of the captured limitAAdapter,
                // because SetSpeedLimits later swaps in a new adapter and the captured one would
                // index the old list. The hint row gives 0 here, while limit B below stays
                // nullable.
                _currentSignDetail.SpeedLimitA = _limitASpinner.GetAdapter<StatusSpeedLimit>()[args.Position]?.PmsSpeedId ?? 0;
            };

            //Set B limit spinner
            var limitBAdapter = new HintBaseAdapter<StatusSpeedLimit>(
                Activity,
                "please select",
                signDetailAttributes.SpeedLimits,
                limitB => limitB.Label);

            _limitBSpinner.Tag = CodeSelectPosition;
            _limitBSpinner.Adapter = limitBAdapter;
            _limitBSpinner.ItemSelected += (sender, args) =>
            {
                if (CodeSelectPosition == _limitBSpinner.Tag?.ToString())
                {
                    _limitBSpinner.Tag = null;
                    return;
                }

                // Unlike limit A there is no ?? 0, so the hint row leaves SpeedLimitB null.
                _currentSignDetail.SpeedLimitB = _limitBSpinner.GetAdapter<StatusSpeedLimit>()[args.Position]?.PmsSpeedId;
            };

            //Set Size Spinner
            var sizeAdapter = new HintBaseAdapter<Size>(
                Activity,
                "please select",
                signDetailAttributes.Sizes,
                size => size.Name);

            // This spinner has no tag guard, so the event raised on attach or by ShowSignScreen's
            // SetSelection writes straight into the detail. When the indexer returns no item, the
            // ?. stores null.
            _sizeSpinner.Adapter = sizeAdapter;
            _sizeSpinner.ItemSelected += (sender, args) =>
            {
                _currentSignDetail.Size = sizeAdapter[args.Position]?.PmsId;
            };


            //Set Mounting Spinner
            var mountingAdapter = new HintBaseAdapter<Mounting>(
                Activity,
                "please select",
                signDetailAttributes.Mountings,
                mounting => mounting.Name);

            _mountingSpinner.Adapter = mountingAdapter;
            _mountingSpinner.ItemSelected += (sender, args) =>
            {
                _currentSignDetail.Mounting = mountingAdapter[args.Position]?.PmsId;
            };

            //Set Maintenance Required Spinner
            var maintenanceRequireAdapter = new HintBaseAdapter<MaintenanceIssue>(
                Activity,
                "please select",
                signDetailAttributes.MaintenanceIssues,
                maintenanceIssue => maintenanceIssue.Name);

            _maintenanceRequiredSpinner.Adapter = maintenanceRequireAdapter;
            _maintenanceRequiredSpinner.ItemSelected += (sender, args) =>
            {
                _currentSignDetail.MaintenanceRequired = maintenanceRequireAdapter[args.Position]?.PmsId;
            };

            //Set Maintenance Pirority Spinner
            var maintenancePriorityAdapter = new HintBaseAdapter<MaintenancePriority>(
                Activity,
                "please select",
                signDetailAttributes.MaintenancePriorities,
                maintenancePriority => maintenancePriority.Name);

            _maintenancePrioritySpinner.Adapter = maintenancePriorityAdapter;
            _maintenancePrioritySpinner.ItemSelected += (sender, args) =>
            {
                _currentSignDetail.MaintenancePriority = maintenancePriorityAdapter[args.Position]?.PmsId;
            };

            // If ShowSignScreen ran before the adapters existed, its spinner selections were
            // skipped. This replays it now, but only outside the edit screen.
            if (_shownSign != null && !_editScreen) ShowSignScreen(_shownSign);
        }

        /// <summary>
        /// Replaces both limit lists with the set valid for the current status, then restores the
        /// previous picks by id.
        /// </summary>
        public void SetSpeedLimits(IEnumerable<StatusSpeedLimit> speedSignLimits)
        {
            _logger.Info(FragmentTag, "SetSpeedLimits()");

            //Set Limit A
            _limitASpinner.Tag = CodeSelectPosition;
            // The tag set just above swallows the event from the new adapter, so SpeedLimitA is
            // not reset by it.
            _limitASpinner.Adapter = new HintBaseAdapter<StatusSpeedLimit>(
                Activity,
                "please select",
                speedSignLimits,
                limitA => limitA.Label);

            //Set B Limit
            _limitBSpinner.Tag = CodeSelectPosition;
            _limitBSpinner.Adapter = new HintBaseAdapter<StatusSpeedLimit>(
                Activity,
                "please select",
                speedSignLimits,
                limitB => limitB.Label);

            // Looks up the row whose PmsSpeedId matches the stored value. For example, stored id 5
            // with 5 at the third item selects that row, and a value absent from the new list
            // leaves the spinner at the hint.
            _limitASpinner.SetSelection(_limitASpinner.GetAdapter<StatusSpeedLimit>()
                .IndexOf(speedLimit => speedLimit.PmsSpeedId == _currentSignDetail.SpeedLimitA));

            _limitBSpinner.SetSelection(_limitBSpinner.GetAdapter<StatusSpeedLimit>()
                .IndexOf(speedLimit => speedLimit.PmsSpeedId == _currentSignDetail.SpeedLimitB));

            //a limit that the new status does not have is cleared, as its spinner shows
            if (_limitASpinner.SelectedItemPosition == 0) _currentSignDetail.SpeedLimitA = 0;
            // Mirrors the handlers: limit A falls back to 0 and limit B to null.
            if (_limitBSpinner.SelectedItemPosition == 0) _currentSignDetail.SpeedLimitB = null;
        }

        public void SetSpeedLimitsEnable(bool enableSpeedLimits)
        {
            _logger.Info(FragmentTag, "SetSpeedLimitsEnable() enable: " + enableSpeedLimits);
            // Both conditions must hold. For example, enableSpeedLimits true with _editScreen
            // false still disables the limits, so a shown sign stays read-only.
            _limitsView.SetViewAndChildrenEnabled(enableSpeedLimits && _editScreen);
        }

        /// <summary>
        /// Copies the switches and text fields, which have no change handlers, into the detail. The
        /// spinner fields are already up to date from their ItemSelected handlers.
        /// </summary>
        public SignDetail GetSign()
        {
            _logger.Info(FragmentTag, "GetSign()");

            _currentSignDetail.Repeater = _repeaterSwitch.Checked;
            _currentSignDetail.TsmCompliant = _tsmCompliantSwitch.Checked;
            _currentSignDetail.Description = _descriptionText.Text;
            _currentSignDetail.RoadWidth = Convert.ToDouble(string.IsNullOrEmpty(_roadWidthEditText.Text) ? "0.0" : _roadWidthEditText.Text, CultureInfo.InvariantCulture);

            // The presenter decides what is returned for the gathered detail.
            return _detailPresenter.CheckInputValidation(_currentSignDetail);
        }

        public bool BackPressed()
        {
            _logger.Info(FragmentTag, "BackPreseed() Should Failed");
            throw new System.NotImplementedException();
        }

        public void NewSignScreen()
        {
            _logger.Info(FragmentTag, "NewSignScreen()");
            // Only the flag changes here; widgets are left as they are.
            _editScreen = true;
        }

        public void EditSignScreen()
        {
            _logger.Info(FragmentTag, "EditSignScreen()");
            _editScreen = true;

            // Enabling the whole layout also enables the limits. The next call disables them again
            // when no status is chosen (position 0 is the hint).
            _signFormDetailView.SetViewAndChildrenEnabled(true);
            SetSpeedLimitsEnable(_statusSpinner.SelectedItemPosition != 0);
        }

        public void ShowSignScreen(Compass.SpeedLimit.Core.Entities.Sign sign)
        {
            _logger.Info(FragmentTag, "ShowSignScreen() SignId: " + sign?.Id);
            // Cleared before anything else, so any SetSpeedLimitsEnable the presenter calls during
            // this method keeps the limits disabled.
            _editScreen = false;
            _shownSign = sign;

            // Runs before the null check, so even a null sign leaves the form read-only. In that
            // case the previous detail is kept.
            _signFormDetailView.SetViewAndChildrenEnabled(false);

            if (sign == null)
            {
                return; 

            }

            // A fresh detail replaces any edits. The limit spinners are not selected in this
            // method; SetSpeedLimits restores them from SpeedLimitA and SpeedLimitB when it is
            // called.
            _currentSignDetail = new SignDetail
            {
                Status = sign.PmsStatusId,
                SpeedLimitA = sign.MaximumSpeedId1,
                SpeedLimitB = sign.MaximumSpeedId2,
                Size = sign.PmsSizeId,
                Mounting = sign.PmsMountingId,
                MaintenanceRequired = sign.PmsMaintenanceIssueId,
                MaintenancePriority = sign.PmsMaintenancePriorityId,
                RoadWidth = sign.RoadWidth,
                Description = sign.Description,
                Repeater = sign.IsRepeater,
                TsmCompliant = sign.IsNonTSMCompliant
            };

            //Set Status
            _statusSpinner.Tag = CodeSelectPosition;

            // Adapters are null if the attribute lists have not arrived yet. The selection is then
            // skipped and redone by the replay in SetInitialSignDetailsAttrComplete.
            if (_statusSpinner.Adapter != null)
            {
                _statusSpinner.SetSelection(
                    _statusSpinner.GetAdapter<Status>().IndexOf(
                        status => status.PmsId == sign.PmsStatusId));
            }

            // Called directly, even without an adapter, because the tagged status handler swallows
            // the code selection and would not notify the presenter itself.
            _detailPresenter.OnStatusChanged(_currentSignDetail.Status);

            //Set Size
            if (_sizeSpinner.Adapter != null)
            {
                _sizeSpinner.SetSelection(
                    _sizeSpinner.GetAdapter<Size>().IndexOf(
                        size => size.PmsId == sign.PmsSizeId));
            }

            //Set Mounting
            if (_mountingSpinner.Adapter != null)
            {
                _mountingSpinner.SetSelection(
                    _mountingSpinner.GetAdapter<Mounting>().IndexOf(
                        mounting => mounting.PmsId == sign.PmsMountingId));
            }

            //Set Maintenance Required
            if (_maintenanceRequiredSpinner.Adapter != null)
            {
                _maintenanceRequiredSpinner.SetSelection(
                    _maintenanceRequiredSpinner.GetAdapter<MaintenanceIssue>().IndexOf(
                        maintenanceIssue => maintenanceIssue.PmsId == sign.PmsMaintenanceIssueId));
            }

            //Set Maintenance Pirority
            if (_maintenancePrioritySpinner.Adapter != null)
            {
                _maintenancePrioritySpinner.SetSelection(
                    _maintenancePrioritySpinner.GetAdapter<MaintenancePriority>().IndexOf(
                        maintenancePriority => maintenancePriority.PmsId == sign.PmsMaintenancePriorityId));
            }

            // A null width shows as an empty field, which GetSign reads back as 0.0.
            _roadWidthEditText.Text = sign.RoadWidth.HasValue ? sign.RoadWidth.Value.ToString(CultureInfo.InvariantCulture) : "";
            _descriptionText.Text = sign.Description;
            _repeaterSwitch.Checked = sign.IsRepeater;
            _tsmCompliantSwitch.Checked = sign.IsNonTSMCompliant;
        }

        /// <summary>
        /// The as-cast yields null if the presenter does not implement IAbstractPresenter.
        /// </summary>
        protected override IAbstractPresenter GetAbstractPresenter()
        {
            return _detailPresenter as IAbstractPresenter;
        }
    }
}
