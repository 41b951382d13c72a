/*
 * Loads data for the speed-limit map view on background threads and hands results back through
 * Callback. LoadData fills the cached speed/status table that GetSpeedLimitOrder searches, so
 * lookups return null until LoadData completes. LoadAllSigns and LoadMySigns fetch either every
 * sign or one user's signs and pass them to the view. The load methods give the caller no task to
 * await; the view learns of completion only through its callbacks.
 */
using Android.Content;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Map.UI;
using System;
using System.Threading.Tasks;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using System.Collections.Generic;
using System.Linq;

namespace Compass.SpeedLimit.Droid.Core.Map.Presenter
{
    public class SpeedLimitsMapPresenterImpl : AbstractPresenterImpl, ISpeedLimitsMapPresenter
    {
        private const string Tag = nameof(SpeedLimitsMapPresenterImpl);

        private readonly IPmsLog _logger;
        private readonly ISpeedLimitServices _speedLimitServices;
        private readonly ISpeedLimitsMapView _mapView;

        private IEnumerable<StatusSpeedLimit> _speedLimits;
        private IEnumerable<Entities.Sign> _currentListOfSigns;

        /// <summary>
        /// A static counter shared by all instances, used only to number LoadData calls in the log.
        /// </summary>
        private static int count = 0;

        public SpeedLimitsMapPresenterImpl(IPmsLog logger, ISpeedLimitServices speedLimitServices, ISpeedLimitsMapView mapView)
        {
            _logger = logger;
            _logger.Info(Tag, $"{nameof(SpeedLimitsMapPresenterImpl)} Instanciates");
            _speedLimitServices = speedLimitServices;
            _mapView = mapView;
        }

        public async void LoadData()
        {
            _logger.Info(Tag, $"{nameof(LoadData)}() {count++} - Started");
            _speedLimits =
                await Task.Run(() => _speedLimitServices.GetSpeedSignLimits());

            _logger.Info(Tag, $"{nameof(LoadData)}() - Completed");
            Callback(() => _mapView.OnDataLoaded());
        }

        public void LoadAllSigns()
        {
            _logger.Info(Tag, $"{nameof(LoadAllSigns)}()");
            // A userId of 0 selects the all-signs overload in LoadSigns, so LoadMySigns(0) behaves
            // the same as LoadAllSigns.
            LoadSigns(userId: 0);
        }

        public void LoadMySigns(int userId)
        {
            _logger.Info(Tag, $"{nameof(LoadMySigns)}()");
            LoadSigns(userId);
        }

        public string GetSpeedLimitOrder(int maximumSpeedId1, int statusId)
        {
            _logger.Info(Tag, $"{nameof(GetSpeedLimitOrder)}() SpeedId: {maximumSpeedId1} StatusId: {statusId}");
            try
            {
                // SingleOrDefault returns null when nothing matches and throws when more than one
                // entry matches; the catch turns that into null too. A null table before LoadData
                // also gives null. Example: for ids 3 and 1 with one matching entry, the result is
                // "3", that entry's PmsSpeedId as text.
                var speedStatus =
                    _speedLimits?.SingleOrDefault(limit => maximumSpeedId1 == limit.PmsSpeedId && statusId == limit.StatusId);

                return speedStatus?.PmsSpeedId.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private async void LoadSigns(int userId)
        {
            _logger.Info(Tag, $"{nameof(LoadSigns)}() Started - UserId: {userId}");
            // Either overload runs on a pool thread, and the result is cached in the field before
            // the view is told.
            _currentListOfSigns =
                await Task.Factory.StartNew(() => userId == 0 ? _speedLimitServices.GetSigns() : _speedLimitServices.GetSigns(userId));

            _logger.Info(Tag, $"{nameof(LoadSigns)}() Completed - UserId: {userId}");

            Callback(() => _mapView.ShowSigns(_currentListOfSigns));
        }
    }
}
