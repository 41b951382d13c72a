/*
 * Map fragment contract that exposes location-set and ready events. It switches between a sign
 * screen and a location selection screen, each either blank or filled from a given sign or
 * location, and accepts the sign form fragment it hosts.
 */
using Compass.SpeedLimit.Droid.Core.Map.Model;
using Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm;

namespace Compass.SpeedLimit.Droid.Core.Map.UI
{
    public interface ISpeedLimitsMapFragment
    {
        event SpeedLimitsMapFragment.OnSetLocationEvent OnSetLocation;

        event SpeedLimitsMapFragment.OnReadyEvent OnReadyEvt;

        void ViewSignScreen();

        void ViewSignScreen(global::Compass.SpeedLimit.Core.Entities.Sign sign);

        void LocationSelectionScreen();

        void LocationSelectionScreen(MapLocation location);

        void SetSignFormFragment(ISignFormFragment<int, global::Compass.SpeedLimit.Core.Entities.Sign> signFormFragment);
    }
}
