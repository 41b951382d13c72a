/*
 * Plain data holders for a map position. MapLocation bundles coordinates with an adjusted flag, a
 * GPS accuracy in meters, a timestamp and a separate GPS centre. Coordinates is a mutable
 * latitude/longitude pair.
 */
using System;

namespace Compass.SpeedLimit.Droid.Core.Map.Model
{
    public class MapLocation
    {
        public Coordinates Location { get; set; }

        public bool AdjustedLocation { get; set; }

        /// <summary>
        /// GPS accuracy in meter
        /// </summary>
        public float Accuracy { get; set; }

        public DateTime SetLocationTime { get; set; }

        public Coordinates GpsCenter { get; set; }
    }

    public class Coordinates
    {
        public Coordinates(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
