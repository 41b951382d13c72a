/*
 * Holds the values entered on the sign detail form. CheckInputValidation requires Status and
 * SpeedLimitA to be above zero, while the nullable fields may stay unset.
 */
namespace Compass.SpeedLimit.Droid.Core.Sign.Model
{
    public class SignDetail
    {
        public int Status { get; set; }
        public int SpeedLimitA { get; set; }
        public int? SpeedLimitB { get; set; }
        public int? Size { get; set; }
        public int? Mounting { get; set; }
        public double? RoadWidth { get; set; }
        public int? MaintenanceRequired { get; set; }
        public int? MaintenancePriority { get; set; }
        public string Description { get; set; }
        public bool Repeater { get; set; }
        public bool TsmCompliant { get; set; }
    }
}
