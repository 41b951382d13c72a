using System.Collections.Generic;

namespace Compass.SpeedLimit.Droid.Core.Map.UI
{
    /// <summary>
    /// Implementers also take on everything ISpeedLimitsMapFragment declares.
    /// </summary>
    public interface ISpeedLimitsMapView : ISpeedLimitsMapFragment
    {
        
        /// <summary>
        /// Show the list of signs in the map
        /// </summary>
        /// <param name="signs"></param>
        void ShowSigns(IEnumerable<global::Compass.SpeedLimit.Core.Entities.Sign> signs);

        void OnDataLoaded();
    }
}
