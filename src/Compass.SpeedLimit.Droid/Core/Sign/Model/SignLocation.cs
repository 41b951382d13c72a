/*
 * Holds a sign's latitude and longitude, either possibly unset, and whether the position is marked
 * adjusted.
 */
namespace Compass.SpeedLimit.Droid.Core.Sign.Model
{
    public class SignLocation
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public bool IsAdjusted { get; set; }
    }
}
