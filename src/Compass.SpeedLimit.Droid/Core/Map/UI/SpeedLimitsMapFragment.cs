/*
 * Shows speed-limit signs on a Google map and also offers a mode for picking a location. OnCreate
 * builds a presenter with this fragment as its view. The map arrives later through OnMapReady,
 * which sets up a ClusterManager and then asks the presenter to load data; loaded signs come back
 * through ShowSigns. Signs are drawn in one of two ways, chosen by a clustering preference: either
 * the ClusterManager groups them, or DisplaySignsOnScreen adds one marker for each sign in the
 * visible area. ViewSignScreen and LocationSelectionScreen switch between the sign view and
 * location editing by setting three flags that RefreshViews applies. One sign at a time can be
 * selected; its highlighted marker is kept in step whenever markers are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.CustomLayout;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Base.UI;
using Compass.SpeedLimit.Droid.Core.Map.Extra;
using Compass.SpeedLimit.Droid.Core.Map.Model;
using Compass.SpeedLimit.Droid.Core.Map.Presenter;
using Compass.SpeedLimit.Droid.Core.Sign.UI;
using Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm;
using Compass.SpeedLimit.Droid.Utilities;
using Compass.SpeedLimits.MapUtils.Clustering;
using Compass.SpeedLimits.MapUtils.Clustering.View;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Compass.SpeedLimit.Droid.Core.Map.UI
{
    public class SpeedLimitsMapFragment : AbstractFragment,
        ISpeedLimitsMapView,
        ISpeedLimitsMapFragment,
        IOnMapReadyCallback
    {
        /// <summary>
        /// Handler type for OnSetLocation; it receives the fragment's own _mapLocation object,
        /// filled in by OnSetLocationClick.
        /// </summary>
        public delegate void OnSetLocationEvent(MapLocation location);

        private const string FragmentTag = nameof(SpeedLimitsMapFragment);
        /// <summary>
        /// Maps a map marker id to the sign item it draws. Only DisplaySignsOnScreen fills it, in
        /// non-clustered mode, and it is rebuilt on every redraw so that _googleMap_MarkerClick can
        /// find the sign behind a tapped marker.
        /// </summary>
        private readonly Dictionary<string, SignClusterItem> _listOfMarkersNotClustered = new Dictionary<string, SignClusterItem>();
        private const string MapTypePreferencesKey = "map_type";
        /// <summary>
        /// Preference key for the stored sign filter. The stored value is the title of the chosen
        /// menu item, not an id.
        /// </summary>
        private const string SortSignListType = "sings_list_type";

        private View _editLocationLayout;
        private TouchableWrapper _touchableWrapper;
        private View _errorGooglePlayServiceLayout;
        private ISignFormFragment<int, Entities.Sign> _signFormFragment;
        private IMenuItem _sortSignsMenuItem;
        private Button _setLocationButton;
        private TextView _accuracyView;
        private ImageButton _mapTypeButton;

        private IPmsLog _logger;
        private GoogleMap _googleMap;

        /// <summary>
        /// These three flags describe the current screen mode. ViewSignScreen and
        /// LocationSelectionScreen set them, and RefreshViews turns them into visibility and map
        /// settings.
        /// </summary>
        private bool _locationEnable;
        private bool _editLocationLayoutEnable;
        private bool _showMenuSignFilter;

        /// <summary>
        /// App-wide GPS listener, shared rather than owned. It supplies the current position and
        /// accuracy changes.
        /// </summary>
        private SpeedLimitGps _speedLimitGps;
        /// <summary>
        /// The location being edited. AdjustedLocation becomes true once the user drags the map and
        /// false when the camera jumps to the GPS position.
        /// </summary>
        private MapLocation _mapLocation;

        private ISpeedLimitsMapPresenter _mapPresenter;

        private ClusterManager _mClusterManager;
        /// <summary>
        /// The currently selected sign, or null. Its Marker is reassigned whenever markers are
        /// recreated, so highlight and restore calls always target the live marker.
        /// </summary>
        private SignClusterItem _currentSignSelected;

        /// <summary>
        /// Read from the "pref_clustering" preference in OnResume, with true as the default.
        /// Camera, drag and marker-click handling all branch on it.
        /// </summary>
        private bool _isToClustering;

        /// <summary>
        /// The latest set of signs converted by ShowSigns. Both drawing modes start from this
        /// collection; it stays null until the first load finishes.
        /// </summary>
        private ICollection<IClusterItem> _signClusterItems;

        /// <summary>
        /// The zoom thresholds are relative to the map's maximum zoom. For example, if MaxZoomLevel
        /// is 21, signs are zoomed to at 18, markers appear at 13 and above, and they are cleared
        /// at 12 and below. Between 12 and 13, the markers already drawn are left as they are.
        /// </summary>
        private float ZoomToSignLevel => _googleMap.MaxZoomLevel - 3;

        private float MinZoomToDisplaySigns => _googleMap.MaxZoomLevel - 8;

        private float MinZoomToUnDisplaySigns => MinZoomToDisplaySigns - 1;

        public event OnSetLocationEvent OnSetLocation;
        public delegate void OnReadyEvent();
        public event OnReadyEvent OnReadyEvt;

        /// <summary>
        /// Gets the logger, presenter and GPS listener before base.OnCreate. The presenter receives
        /// this fragment as its view, and HasOptionsMenu makes the host call OnCreateOptionsMenu.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            _logger = SpeedLimitApp.Current.PmsLog;
            _logger.Info(FragmentTag, nameof(OnCreate) + "()");

            _mapLocation = new MapLocation();

            _mapPresenter = new SpeedLimitsMapPresenterImpl(_logger, SpeedLimitApp.Current.Services, this);

            _speedLimitGps = SpeedLimitApp.Current.SpeedLimitGpsListener;

            HasOptionsMenu = true;

            base.OnCreate(savedInstanceState);
        }

        public void SetCurrentPin(MapLocation pinLocation)
        {
        }

        /// <summary>
        /// Inflates the layout, wires the drag and set-location handlers, and puts a
        /// SupportMapFragment into the map container. GetMapAsync registers this fragment for
        /// OnMapReady, so _googleMap is still null when this method returns.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _logger.Info(FragmentTag, nameof(OnCreateView) + "()");
            base.OnCreateView(inflater, container, savedInstanceState);

            var rootView = inflater.Inflate(Resource.Layout.fragment_speedlimits_map, container, false);

            _editLocationLayout = rootView.FindViewById(Resource.Id.edit_location_layout);
            _errorGooglePlayServiceLayout = rootView.FindViewById(Resource.Id.error_play_services_layout);

            _touchableWrapper = rootView.FindViewById<TouchableWrapper>(Resource.Id.touchable_wrapper);
            // Runs when a drag on the wrapper ends or changes. It always marks the location as
            // adjusted by the user. It redraws only in non-clustered sign view once the finger is
            // up, because camera changes during a touch are skipped in _googleMap_CameraChange.
            _touchableWrapper.DragListener += (() =>
            {
                _mapLocation.AdjustedLocation = true;
                if (_editLocationLayoutEnable || _isToClustering || _touchableWrapper.IsTouched) return;
                DisplaySignsOnScreen();
            });

            _mapTypeButton = rootView.FindViewById<ImageButton>(Resource.Id.map_type_button);

            _setLocationButton = rootView.FindViewById<Button>(Resource.Id.set_location_button);
            _setLocationButton.Click += (sender, args) =>
            {
                OnSetLocationClick();
            };

            _accuracyView = rootView.FindViewById<TextView>(Resource.Id.view_accurancy);

            var mapFragment = new SupportMapFragment();
            var transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.map, mapFragment.JavaCast<Fragment>());
            mapFragment.GetMapAsync(this);
            transaction.Commit();

            return rootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        /// <summary>
        /// Checks Play Services, shows a placeholder accuracy of -1 ("N/A") until the GPS reports a
        /// value, and gives the map a fresh location source. The map is null on the first resume,
        /// before OnMapReady has run.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            _logger.Info(FragmentTag, nameof(OnResume) + "()");

            CheckPlayServices();

            _speedLimitGps.OnAccuracyChange += SetAccuracyView;

            SetAccuracyView(-1);

            _googleMap?.SetLocationSource(new GpsSource(Activity, _logger));

            var newIsToClustering = PreferencesUtils.GetBoolean("pref_clustering", true);

            // Signs are reloaded only outside edit mode, and only when there is no side sign form
            // or the clustering setting has changed since last time. Example: with a form present
            // and clustering unchanged (true to true), no reload happens; switching the setting to
            // false makes doRefresh true.
            var doRefresh = !_editLocationLayoutEnable && (_signFormFragment == null || newIsToClustering != _isToClustering);

            _isToClustering = newIsToClustering;

            if (doRefresh && _googleMap != null)
            {
                ViewSignScreen(_currentSignSelected?.SignGlobal);
            }
        }

        /// <summary>
        /// Called once the map is ready. The ClusterManager must exist before ClusterSignRenderer
        /// is created, because the renderer's base constructor reads _googleMap and
        /// _mClusterManager from this fragment.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            _logger.Info(FragmentTag, nameof(OnMapReady) + "()");

            _googleMap = googleMap;

            _mClusterManager = new ClusterManager(Activity, googleMap);

            _googleMap.CameraChange += _googleMap_CameraChange;
            _googleMap.MarkerClick += _googleMap_MarkerClick;

            //Cluster stuff
            _mClusterManager.SetOnClusterItemClickListener(new ClusterListenerManager(_logger, this));
            _mClusterManager.SetOnClusterClickListener(new ClusterListenerManager(_logger, this));

            _mClusterManager.SetRenderer(new ClusterSignRenderer(_logger, this));

            // Restores the map type saved by the map-type popup, with normal as the default.
            _googleMap.MapType = PreferencesUtils.GetInt(MapTypePreferencesKey, GoogleMap.MapTypeNormal);

            _googleMap.SetLocationSource(new GpsSource(Activity, _logger));

            _googleMap.MyLocationButtonClick += _googleMap_MyLocationButtonClick;

            _googleMap.MapClick += _googleMap_MapClick;

            _googleMap.UiSettings.CompassEnabled = true;
            _googleMap.UiSettings.ZoomControlsEnabled = true;

            _mapTypeButton.Click += _mapTypeButtonClicked;

            // Starting camera at fixed coordinates and zoom 7. ShowSigns later moves the camera to
            // the loaded signs or to the selected one.
            _googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(53.428665, -8.328710), 7f));

            RefreshViews();

            _mapPresenter.LoadData();
        }

        /// <summary>
        /// Shows a popup of map types. The choice is applied at once and saved under
        /// MapTypePreferencesKey. A menu id not listed in the switch leaves MapTypeNone.
        /// </summary>
        private void _mapTypeButtonClicked(object sender, EventArgs e)
        {
            var popup = new PopupMenu(Activity, _mapTypeButton);
            popup.Inflate(Resource.Menu.map_type_menu);

            popup.MenuItemClick += (o, eventArgs) =>
            {
                _logger.Info(FragmentTag, "Map Type Change to: " + $"{eventArgs.Item.TitleFormatted}");
                var mapType = GoogleMap.MapTypeNone;
                switch (eventArgs.Item.ItemId)
                {
                    case Resource.Id.action_map_type_normal:
                        mapType = GoogleMap.MapTypeNormal;
                        break;
                    case Resource.Id.action_map_type_satellite:
                        mapType = GoogleMap.MapTypeSatellite;
                        break;
                    case Resource.Id.action_map_type_hybrid:
                        mapType = GoogleMap.MapTypeHybrid;
                        break;
                }
                _googleMap.MapType = mapType;
                PreferencesUtils.PutInt(MapTypePreferencesKey, mapType);
            };
            popup.Show();
        }

        private void _googleMap_MyLocationButtonClick(object sender, GoogleMap.MyLocationButtonClickEventArgs e)
        {
            GoToCurrentOrLastPosition();
        }

        /// <summary>
        /// A tap on empty map clears the selection, except in edit mode where taps do not affect
        /// signs.
        /// </summary>
        private void _googleMap_MapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            if (_editLocationLayoutEnable) return;
            UnSelectedSign();
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (requestCode == 1)
            {
                if (resultCode == (int) Android.App.Result.Ok)
                {
                    var json = data.GetStringExtra("map_location");
                    var mapLocation = Newtonsoft.Json.JsonConvert.DeserializeObject<MapLocation>(json);
                }

                if (resultCode == (int) Android.App.Result.Canceled)
                {
                    Toast.MakeText(Activity, "Map Location: Canceled", ToastLength.Long).Show();
                }
            }
        }

        /// <summary>
        /// In clustered mode the ClusterManager resolves the marker and calls back into
        /// ClusterListenerManager. Otherwise the marker id is looked up in the non-clustered
        /// dictionary, and markers not found there, such as location markers, are ignored.
        /// </summary>
        private void _googleMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            var marker = e.Marker;
            if (_isToClustering)
            {
                _mClusterManager.OnMarkerClick(marker);
                return;
            }

            if (_listOfMarkersNotClustered.ContainsKey(marker.Id))
            {
                OnClickMarker(_listOfMarkersNotClustered[marker.Id]);
            }
        }

        /// <summary>
        /// Edit mode never redraws signs. In clustered mode the ClusterManager re-clusters for the
        /// new camera position. Otherwise the redraw waits while a finger is down and is then done
        /// by the drag listener.
        /// </summary>
        private void _googleMap_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            if (_editLocationLayoutEnable) return;
            if (_isToClustering)
            {
                _mClusterManager.OnCameraChange(e.Position);
                return;
            }

            if (_touchableWrapper.IsTouched) return;
            DisplaySignsOnScreen();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // no map when the view goes before the map's callback has run
            if (_googleMap == null) return;

            _googleMap.Clear();

            // Removes the handlers added in OnMapReady so the map holds no references to this
            // fragment's methods once its view is gone.
            _googleMap.CameraChange -= _googleMap_CameraChange;
            _googleMap.MyLocationButtonClick -= _googleMap_MyLocationButtonClick;
            _googleMap.MarkerClick -= _googleMap_MarkerClick;
            _googleMap.MapClick -= _googleMap_MapClick;
            _mapTypeButton.Click -= _mapTypeButtonClicked;

            GC.Collect();
        }

        /// <summary>
        /// Forwards the data-loaded notification to subscribers of OnReadyEvt.
        /// </summary>
        public void OnDataLoaded()
        {
            OnReadyEvt?.Invoke();
        }

        /// <summary>
        /// Animates to the GPS position at ZoomToSignLevel and marks the location as not
        /// user-adjusted. It does nothing if the map is not ready yet or the GPS has no position.
        /// </summary>
        public void GoToCurrentOrLastPosition()
        {
            _logger.Info(FragmentTag, nameof(GoToCurrentOrLastPosition) + "()");
            var latLng = _speedLimitGps.GetCurrentPosition();
            if (_googleMap == null || latLng == null)
            {
                return;
            }
            _mapLocation.AdjustedLocation = false;
            _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(latLng, ZoomToSignLevel));
        }

        /// <summary>
        /// Inflates the menu and titles the filter item with the saved filter, falling back to the
        /// all-signs item title. RefreshViews is called again here because the filter item does not
        /// exist until the menu is built.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            _logger.Info(FragmentTag, nameof(OnCreateOptionsMenu) + "()");

            inflater.Inflate(Resource.Menu.map_page_menu, menu);
            _sortSignsMenuItem = menu.FindItem(Resource.Id.menu_action_select_sign_list_sort);

            var allSignsMenuItem = menu.FindItem(Resource.Id.menu_action_all_sings);
            var itemValue = PreferencesUtils.GetString(SortSignListType, allSignsMenuItem.TitleFormatted.ToString());
            _sortSignsMenuItem.SetTitle(itemValue);

            RefreshViews();

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            _logger.Info(FragmentTag, nameof(OnOptionsItemSelected) + "() Item: " + $"{item.TitleFormatted}");

            // Both filters clear the selection, save the item title as the filter and reload
            // signs. "My signs" uses the current user's id.
            switch (item.ItemId)
            {
                case Resource.Id.menu_action_all_sings:
                    AppCenterEventUtil.AddEvent("AllSignsMenuItemClicked");
                    UnSelectedSign();
                    var allSigns = $"{item.TitleFormatted}";
                    _sortSignsMenuItem.SetTitle(allSigns);
                    PreferencesUtils.PutString(SortSignListType, allSigns);
                    _mapPresenter.LoadAllSigns();
                    break;
                case Resource.Id.menu_action_my_sings:
                    AppCenterEventUtil.AddEvent("MySignsMenuItemClicked");
                    UnSelectedSign();
                    var mySigns = $"{item.TitleFormatted}";
                    _sortSignsMenuItem.SetTitle(mySigns);
                    PreferencesUtils.PutString(SortSignListType, mySigns);
                    _mapPresenter.LoadMySigns(SpeedLimitApp.Current.CurrentUser.Id);
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _logger.Info(FragmentTag, nameof(OnDestroy) + "()");
            _speedLimitGps.ResetEventListeners();
        }

        /// <summary>
        /// The base class gets the presenter through this method. The "as" cast returns null if the
        /// presenter does not implement IAbstractPresenter.
        /// </summary>
        protected override IAbstractPresenter GetAbstractPresenter()
        {
            return _mapPresenter as IAbstractPresenter;
        }

        /// <summary>
        /// An optional side form. When it is set, taps send sign ids to it instead of opening the
        /// edit activity, and OnResume then reloads only when the clustering setting changes.
        /// </summary>
        public void SetSignFormFragment(ISignFormFragment<int, Entities.Sign> signFormFragment)
        {
            _logger?.Info(FragmentTag, nameof(SetSignFormFragment) + "()");
            _signFormFragment = signFormFragment;
        }

        public void ViewSignScreen()
        {
            ViewSignScreen(null);
        }

        /// <summary>
        /// Switches to sign view and reloads signs using the saved filter. A stored value equal to
        /// the "show all signs" string loads all signs; any other value loads the current user's
        /// signs. The selection is built after the load starts, and ShowSigns zooms to whatever
        /// selection is held when it runs.
        /// </summary>
        public void ViewSignScreen(Entities.Sign sign)
        {
            _logger.Info(FragmentTag, $"{nameof(ViewSignScreen)}" + "() SingId: " + $"{sign?.Id}");

            _showMenuSignFilter = true;
            _editLocationLayoutEnable = false;
            _locationEnable = true;

            RefreshViews();

            var resShowSigns = Resources.GetString(Resource.String.show_all_signs);
            var selectionSignList = PreferencesUtils.GetString(SortSignListType, resShowSigns);
            if (selectionSignList == resShowSigns)
            {
                _mapPresenter.LoadAllSigns();
            }
            else
            {
                _mapPresenter.LoadMySigns(SpeedLimitApp.Current.CurrentUser.Id);
            }

            _currentSignSelected = sign == null ? null : new SignClusterItem(sign, _mapPresenter.GetSpeedLimitOrder(sign.MaximumSpeedId1, sign.PmsStatusId));
        }

        public void LocationSelectionScreen()
        {
            LocationSelectionScreen(null);
        }

        /// <summary>
        /// Switches to edit mode. It clears all sign markers and cluster items, then either marks
        /// the given location and zooms to it, or, for null, moves to the GPS position. A null
        /// location also starts a fresh MapLocation.
        /// </summary>
        public void LocationSelectionScreen(MapLocation location)
        {
            _logger.Info(FragmentTag, $"{nameof(LocationSelectionScreen)}" + "() Location: " + $"{location?.Location}");
            _googleMap.Clear();
            _mClusterManager.ClearItems();
            _showMenuSignFilter = false;
            _editLocationLayoutEnable = true;
            _locationEnable = true;

            RefreshViews();

            _mapLocation = location ?? new MapLocation();

            if (location != null)
            {
                var options = new MarkerOptions();
                var icon = BitmapDescriptorFactory.FromResource(SignDrawablesRepo.GetDefaultSignDrawable());
                options.SetIcon(icon);
                options.SetTitle(Resources.GetString(Resource.String.current_location_popup));
                options.SetPosition(new LatLng(location.Location.Latitude, location.Location.Longitude));
                _googleMap.AddMarker(options);
                _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(location.Location.Latitude, location.Location.Longitude), ZoomToSignLevel));
            }
            else
            {
                GoToCurrentOrLastPosition();
            }
        }

        /// <summary>
        /// Redraws the signs. In clustered mode it hands the whole set to the ClusterManager.
        /// Otherwise it draws one marker per sign inside the visible bounds, but only at or above
        /// MinZoomToDisplaySigns, and it clears markers and the selection at or below
        /// MinZoomToUnDisplaySigns.
        /// </summary>
        private void DisplaySignsOnScreen()
        {
            if (_isToClustering)
            {
                _googleMap.Clear();
                _mClusterManager.ClearItems();
                _mClusterManager.AddItems(_signClusterItems);
                _mClusterManager.Cluster();
                System.Threading.Tasks.Task.Run(() => GC.Collect());
                return;
            }

            // The negated >= test also returns early for a NaN zoom.
            if (!(_googleMap.CameraPosition.Zoom >= MinZoomToDisplaySigns))
            {
                if (_googleMap.CameraPosition.Zoom <= MinZoomToUnDisplaySigns)
                {
                    UnSelectedSign();
                    _googleMap.Clear();
                    _mClusterManager.ClearItems();
                }

                return;
            }

            var visibleBounds = _googleMap.Projection.VisibleRegion.LatLngBounds;
            if (_signClusterItems == null) return;
            // The filter is lazy, so it is evaluated in the loop below, after the map has been
            // cleared.
            var signsList = _signClusterItems.Where(item => visibleBounds.Contains(item.Position));
            _googleMap.Clear();
            _listOfMarkersNotClustered.Clear();
            _mClusterManager.ClearItems();

            foreach (SignClusterItem speedClusterItem in signsList)
            {
                Marker marker;
                using (var bitmapDescriptor = BitmapDescriptorFactory.FromResource(SignDrawablesRepo.GetSignDrawable(speedClusterItem.SpeedValue)))
                using (var markerOptions = new MarkerOptions())
                {
                    markerOptions.SetIcon(bitmapDescriptor);
                    markerOptions.SetTitle(Resources.GetString(Resource.String.current_location_popup));
                    markerOptions.SetPosition(speedClusterItem.Position);
                    marker = _googleMap.AddMarker(markerOptions);
                }

                // The marker id key lets _googleMap_MarkerClick find this sign, and the Marker
                // reference lets selection code change its icon later.
                _listOfMarkersNotClustered.Add(marker.Id, speedClusterItem);
                speedClusterItem.Marker = marker;

                // The selected sign gets its highlight back on its new marker, because clearing
                // the map removed the old one.
                if (_currentSignSelected?.SignGlobal?.Id == speedClusterItem.SignGlobal.Id)
                {
                    try
                    {
                        using (var bitmapDescriptor = GetSelectedSignBitmapDescriptor())
                        {
                            marker.SetIcon(bitmapDescriptor);
                        }
                    }
                    catch (Java.Lang.Exception e)
                    {
                        // catch java bitmap related exception
                    }
                   
                    _currentSignSelected.Marker = marker;
                }
            }

            System.Threading.Tasks.Task.Run(() => GC.Collect());
        }

        /// <summary>
        /// async void, so callers cannot await it and exceptions inside surface on the caller's
        /// context. Converting the signs and computing the bounds run on background tasks, and each
        /// sign gets the presenter's speed-limit order value. Empty input gives null bounds, so the
        /// camera stays where it is unless a sign is selected.
        /// </summary>
        public async void ShowSigns(IEnumerable<Entities.Sign> signs)
        {
            _logger.Info(FragmentTag, nameof(ShowSigns) + "()");

            _signClusterItems = await System.Threading.Tasks.Task.Factory.StartNew(() =>
                signs.Select(signGlobal =>
                        new SignClusterItem(signGlobal, _mapPresenter.GetSpeedLimitOrder(signGlobal.MaximumSpeedId1, signGlobal.PmsStatusId)))
                    .ToList<IClusterItem>());

            var box = await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                if (signs != null && signs.Any())
                {
                    return CalculateTheBoundsForSigns(signs);
                }

                return null;
            });
            // A selected sign takes priority over fitting all signs; otherwise the camera fits
            // every loaded sign with 75 pixels of padding.
            if (_currentSignSelected != null)
            {
                ZoomToSign(_currentSignSelected.SignGlobal);
            }
            else if (box != null)
            {
                ZoomToMarkers(box);
            }

            DisplaySignsOnScreen();
        }

        /// <summary>
        /// Selects the tapped sign. The side form, if any, is told first. Tapping the marker that
        /// is already selected, with no side form, opens the edit activity for that sign. Tapping a
        /// different sign restores the old marker's normal icon. Finally the new sign becomes the
        /// selection, gets the highlighted icon, and the camera centres on it.
        /// </summary>
        private void OnClickMarker(SignClusterItem speedClusterItem)
        {
            _signFormFragment?.ShowSignScreen(speedClusterItem.SignGlobal.Id);

            if (_currentSignSelected?.Marker != null)
            {
                // Marker ids are compared because a new SignClusterItem instance may wrap the same
                // marker after a redraw.
                if (_currentSignSelected.Marker.Id == speedClusterItem.Marker.Id && _signFormFragment == null)
                {
                    var newIntent = new Intent(Activity, typeof(CaptureNewSignActivity));
                    newIntent.PutExtra("edit_sign", true);
                    newIntent.PutExtra("sign_id", speedClusterItem.SignGlobal.Id);
                    Activity.StartActivity(newIntent);
                }
                else
                {
                    try
                    {
                        using (var bitmapDescriptor = BitmapDescriptorFactory.FromResource(
                            SignDrawablesRepo.GetSignDrawable(_currentSignSelected.SpeedValue)))
                        {
                            _currentSignSelected.Marker.SetIcon(bitmapDescriptor);
                        }
                            
                    }
                    catch (Exception e)
                    {
                        _logger.Error(FragmentTag,
                            nameof(OnClickMarker) + " - exception occured: " + e.Message);
                    }

                    Toast.MakeText(Activity, Resource.String.current_location_popup, ToastLength.Long)
                        .Show();
                }
            }
            else
            {
                Toast.MakeText(Activity, Resource.String.current_location_popup, ToastLength.Long).Show();
            }

            // Assigned before GetSelectedSignBitmapDescriptor is called, because that method draws
            // the icon for _currentSignSelected's speed value.
            _currentSignSelected = speedClusterItem;

            try
            {
                _currentSignSelected.Marker.SetIcon(GetSelectedSignBitmapDescriptor());
            }
            catch (Java.Lang.Exception e)
            {
                // catch java bitmap related exception
            }

            ZoomToSign(_currentSignSelected.SignGlobal);
        }

        /// <summary>
        /// Builds the highlight icon by stacking the sign's speed drawable on top of the selection
        /// background. The bitmap takes the layer drawable's intrinsic size, and the layers are
        /// scaled to fill it. The caller must have set _currentSignSelected.
        /// </summary>
        private BitmapDescriptor GetSelectedSignBitmapDescriptor()
        {
            var layers = new LayerDrawable(
                new[]
                {
                    ContextCompat.GetDrawable(Activity, Resource.Drawable.selected_drawable),
                    ContextCompat.GetDrawable(Activity,
                        SignDrawablesRepo.GetSignDrawable(_currentSignSelected.SpeedValue))
                });

            var bitmap = Bitmap.CreateBitmap(layers.IntrinsicWidth, layers.IntrinsicHeight, Bitmap.Config.Argb8888);

            var canvas = new Canvas(bitmap);
            layers.SetBounds(0, 0, canvas.Width, canvas.Height);
            layers.Draw(canvas);

            return BitmapDescriptorFactory.FromBitmap(bitmap);
        }

        /// <summary>
        /// Puts the normal icon back on the selected marker, clears the selection and sends -1 to
        /// the side form. If nothing is selected, only the icon step runs, and it is skipped by the
        /// null checks.
        /// </summary>
        private void UnSelectedSign()
        {
            _logger.Info(FragmentTag, nameof(UnSelectedSign) + "s()");

            try
            {
                _currentSignSelected?.Marker?.SetIcon(
                    BitmapDescriptorFactory.FromResource(
                        SignDrawablesRepo.GetSignDrawable(_currentSignSelected.SpeedValue)));
            }
            catch (Exception e)
            {
                _logger.Error(FragmentTag,
                    nameof(UnSelectedSign) + " - exception occured: " + e.Message);
            }

            if (_currentSignSelected == null) return;

            _currentSignSelected = null;

            _signFormFragment?.ShowSignScreen(-1);
        }

        /// <summary>
        /// Returns the smallest box that contains every sign. The builder needs at least one point,
        /// which is why ShowSigns calls this only for a non-empty sequence.
        /// </summary>
        private LatLngBounds CalculateTheBoundsForSigns(IEnumerable<Entities.Sign> signs)
        {
            _logger.Info(FragmentTag, nameof(CalculateTheBoundsForSigns) + "()");
            var builder = new LatLngBounds.Builder();
            foreach (var sign in signs)
            {
                builder.Include(new LatLng(sign.Latitude, sign.Longitude));
            }

            return builder.Build();
        }

        private void ZoomToMarkers(LatLngBounds box)
        {
            _logger.Info(FragmentTag, nameof(ZoomToMarkers) + "()");
            _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(box, /*padding*/ 75));
        }

        /// <summary>
        /// Never zooms out. If the camera is already at or past ZoomToSignLevel it only pans to the
        /// sign, keeping the user's closer zoom.
        /// </summary>
        private void ZoomToSign(Entities.Sign sign)
        {
            _logger.Info(FragmentTag, nameof(ZoomToSign) + "()");

            var location = new LatLng(sign.Latitude, sign.Longitude);

            var update = _googleMap.CameraPosition.Zoom < ZoomToSignLevel
                ? CameraUpdateFactory.NewLatLngZoom(location, ZoomToSignLevel)
                : CameraUpdateFactory.NewLatLng(location);

            _googleMap.AnimateCamera(update);
        }

        /// <summary>
        /// Applies the mode flags. It returns without doing anything until both the view and the
        /// map exist, and it skips the filter item until the options menu has been created.
        /// </summary>
        private void RefreshViews()
        {
            _logger.Info(FragmentTag, nameof(RefreshViews) + "()");
            if (_editLocationLayout == null || _googleMap == null)
            {
                return;
            }

            _editLocationLayout.Visibility = _editLocationLayoutEnable ? ViewStates.Visible : ViewStates.Invisible;
            _googleMap.MyLocationEnabled = _locationEnable;
            _sortSignsMenuItem?.SetVisible(_showMenuSignFilter);
        }

        /// <summary>
        /// Takes the camera centre as the chosen location and stamps it with the local time. It
        /// replaces everything on the map with a car marker there and raises OnSetLocation with the
        /// shared _mapLocation object.
        /// </summary>
        private void OnSetLocationClick()
        {
            _logger.Info(FragmentTag, nameof(OnSetLocationClick) + "()");

            _mapLocation.SetLocationTime = DateTime.Now;
            _mapLocation.Location = new Coordinates(_googleMap.CameraPosition.Target.Latitude,
                _googleMap.CameraPosition.Target.Longitude);

            _googleMap.Clear();
            _googleMap.AddMarker(
                GetMarkerOptions(new LatLng(_mapLocation.Location.Latitude, _mapLocation.Location.Longitude),
                    Resource.Drawable.editLocationCar));
            OnSetLocation?.Invoke(_mapLocation);
            Toast.MakeText(Activity, "Location updated", ToastLength.Short).Show();
        }

        private MarkerOptions GetMarkerOptions(LatLng location, int drawableId)
        {
            _logger.Info(FragmentTag, nameof(GetMarkerOptions) + "() Location:" + $"{location}");
            var options = new MarkerOptions().SetPosition(location);
            options.SetPosition(location);
            var icon = BitmapDescriptorFactory.FromResource(drawableId);
            options.SetIcon(icon);
            return options;
        }

        /// <summary>
        /// Picks the accuracy badge: 0 to 15 is ok, above 15 up to 35 is medium, and anything else
        /// is bad, including -1 and values above 35. For example, 20 gives medium and the text "20
        /// m"; -1 gives bad and "N/A ".
        /// </summary>
        private void SetAccuracyView(float accuracy)
        {
            _mapLocation.Accuracy = accuracy;
            var drawableId = Resource.Drawable.accurancyBadHolder;
            if (accuracy >= 0 && accuracy <= 15) drawableId = Resource.Drawable.accurancyOkHolder;
            if (accuracy > 15 && accuracy <= 35) drawableId = Resource.Drawable.accurancyMediumHolder;
            _accuracyView.Text = Resources.GetString(Resource.String.accuracy_input_view_text, accuracy == -1 ? "N/A " : accuracy + " m");
            _accuracyView.Background = ContextCompat.GetDrawable(Activity, drawableId);
        }

        /// <summary>
        /// Shows the map wrapper when Play Services is available; otherwise it hides the wrapper,
        /// shows the error layout with the error string, and, for errors the user can resolve, lets
        /// the button start the resolution intent.
        /// </summary>
        private void CheckPlayServices()
        {
            _logger.Info(FragmentTag, nameof(CheckPlayServices) + "()");

            var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Activity);

            if (resultCode == ConnectionResult.Success)
            {
                _logger.Info(FragmentTag, "Google Play Services OK!");
                _touchableWrapper.Visibility = ViewStates.Visible;
                _errorGooglePlayServiceLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                _touchableWrapper.Visibility = ViewStates.Gone;
                _errorGooglePlayServiceLayout.Visibility = ViewStates.Visible;

                var errorButton = _errorGooglePlayServiceLayout.FindViewById<Button>(Resource.Id.error_resolve_play_services_button);

                var errorText = _errorGooglePlayServiceLayout.FindViewById<TextView>(Resource.Id.error_layout_icon_text);
                errorText.Text =
                    $"Google Play Services does not work! This is the error code: {GoogleApiAvailability.Instance.GetErrorString(resultCode)}";

                _logger.Info(FragmentTag,
                    $"Google Play Services Not Ok! String Code: {GoogleApiAvailability.Instance.GetErrorString(resultCode)}");

                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                   errorButton.Click += (sender, args) =>
                   {
                       try
                       {
                           _logger.Info(FragmentTag, "User click button to solve the Google Play Service problems");
                           GoogleApiAvailability.Instance.GetErrorResolutionPendingIntent(Activity, resultCode, 0).Send();
                       }
                       catch (PendingIntent.CanceledException e)
                       {
                          _logger.Error(FragmentTag, e.Message);
                       }
                   };
                }
                else
                {
                    errorButton.Visibility = ViewStates.Invisible;
                }
            }
        }

        /// <summary>
        /// Receives click callbacks from the ClusterManager. Returning true marks each click as
        /// handled.
        /// </summary>
        private class ClusterListenerManager : ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener
        {
            private const string Tag = nameof(ClusterListenerManager);

            private readonly IPmsLog _logger;

            private readonly SpeedLimitsMapFragment _speedMapFragment;

            public ClusterListenerManager(IPmsLog logger, SpeedLimitsMapFragment speedLimitsMap)
            {
                _logger = logger;
                _speedMapFragment = speedLimitsMap;
            }

            public bool OnClusterItemClick(IClusterItem item)
            {
                if (item is SignClusterItem speedClusterItem)
                {
                    _logger.Info(Tag, $"{nameof(OnClusterItemClick)}" + "() SignId: " + $"{speedClusterItem.SignGlobal.Id}" + "; MobileSignId: " + $"{speedClusterItem.SignGlobal.MobileSignId}");
                    _speedMapFragment.OnClickMarker(speedClusterItem);
                }
                else
                {
                    _logger.Error(Tag, $"{nameof(OnClusterItemClick)}" + "() Exception - SignClusterItem should implement IClusterItem");
                    // Only SignClusterItem instances are ever added, so any other item type is
                    // treated as an error.
                    throw new Java.Lang.ClassCastException("SignClusterItem should implement IClusterItem");
                }
                return true;
            }

            /// <summary>
            /// Zooms in by one level, centred on the tapped cluster, so that it splits into smaller
            /// groups or single signs.
            /// </summary>
            public bool OnClusterClick(ICluster<IClusterItem> cluster)
            {
                _logger.Info(Tag, nameof(OnClusterClick) + "()");
                _speedMapFragment._googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(cluster.Position, _speedMapFragment._googleMap.CameraPosition.Zoom + 1));
                return true;
            }
        }

        /// <summary>
        /// Draws cluster items with speed-limit icons and keeps the selection in step with
        /// rendering. Each override returns early once the fragment has lost its Activity, since
        /// resources and drawables need it.
        /// </summary>
        private class ClusterSignRenderer : DefaultClusterRenderer
        {
            private const string Tag = nameof(ClusterSignRenderer);

            private readonly IPmsLog _logger;
            private readonly SpeedLimitsMapFragment _speedLimitsMap;

            public ClusterSignRenderer(IPmsLog logger, SpeedLimitsMapFragment speedLimitsMap) : base(
                speedLimitsMap.Activity, speedLimitsMap._googleMap, speedLimitsMap._mClusterManager)
            {
                _logger = logger;
                _speedLimitsMap = speedLimitsMap;
            }

            /// <summary>
            /// Sets the speed icon and title before the marker is created. The descriptor is
            /// disposed right after, once the options have taken it.
            /// </summary>
            protected override void OnBeforeClusterItemRendered(IClusterItem item, MarkerOptions markerOptions)
            {
                if (_speedLimitsMap.Activity == null)
                {
                    return;
                }

                if (!(item is SignClusterItem speedClusterItem))
                {
                    _logger.Error(Tag, "OnBeforeClusterItemRendered() Exception - The Cluster item should be SignClusterItem");
                    throw new InvalidOperationException("The Cluster item should be SignClusterItem");
                }

                var bitmapDescriptor =
                    BitmapDescriptorFactory.FromResource(
                        SignDrawablesRepo.GetSignDrawable(speedClusterItem.SpeedValue));
                markerOptions.SetIcon(bitmapDescriptor);
                markerOptions.SetTitle(_speedLimitsMap.Resources.GetString(Resource.String.current_location_popup));
                bitmapDescriptor.Dispose();
            }

            /// <summary>
            /// Links the rendered marker to its item, and re-applies the highlight if this item is
            /// the selected sign, because re-clustering creates new markers.
            /// </summary>
            protected override void OnClusterItemRendered(IClusterItem clusterItem, Marker marker)
            {
                if (_speedLimitsMap.Activity == null)
                {
                    return;
                }

                if (clusterItem is SignClusterItem speedClusterItem)
                {
                    speedClusterItem.Marker = marker;

                    if (speedClusterItem.SignGlobal.Id == _speedLimitsMap._currentSignSelected?.SignGlobal?.Id)
                    {
                        try
                        {
                            marker.SetIcon(_speedLimitsMap.GetSelectedSignBitmapDescriptor());
                        }
                        catch (Java.Lang.Exception e)
                        {
                            // catch java bitmap related exception
                        }

                        _speedLimitsMap._currentSignSelected.Marker = marker;
                    }
                }

                base.OnClusterItemRendered(clusterItem, marker);
            }

            /// <summary>
            /// Runs when items are drawn as a group marker instead of on their own.
            /// </summary>
            protected override void OnClusterRendered(ICluster<IClusterItem> cluster, Marker marker)
            {
                if (_speedLimitsMap.Activity == null)
                {
                    return;
                }

                //Do a sign unselection if selected sign was clustered(its no longer displayed on screen)
                if (cluster.Items.Any(item => (item as SignClusterItem)?.SignGlobal?.Id == _speedLimitsMap._currentSignSelected?.SignGlobal?.Id))
                {
                    _logger.Info(Tag, nameof(OnClusterRendered) + "() - Call Unselected for SignId: " + $"{_speedLimitsMap._currentSignSelected.SignGlobal.Id}");
                    _speedLimitsMap.UnSelectedSign();
                }

                base.OnClusterRendered(cluster, marker);
            }
        }
    }
}
