/*
 * Groups the reference lists offered as choices on the sign detail form. The detail presenter
 * fills it on first load and reuses it after that. It leaves SpeedLimits as an empty list and
 * RoadWidths null, since speed limits are fetched separately whenever the status changes.
 */
using System.Collections.Generic;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;

namespace Compass.SpeedLimit.Droid.Core.Sign.Model
{
    public class SignDetailAttributes
    {
        public IEnumerable<Status> Statuses { get; set; }

        public IEnumerable<StatusSpeedLimit> SpeedLimits { get; set; }

        public IEnumerable<Compass.SpeedLimit.Core.Entities.Size> Sizes { get; set; }

        public IEnumerable<Compass.SpeedLimit.Core.Entities.Mounting> Mountings { get; set; }

        public IEnumerable<MaintenanceIssue> MaintenanceIssues { get; set; }

        public IEnumerable<MaintenancePriority> MaintenancePriorities { get; set; }

        public IEnumerable<double> RoadWidths { get; set; }
    }
}
