/*
 * Pairs the list of statuses with the flattened status-speed rows. The constructor starts both as
 * empty lists rather than null, so callers can add to them at once.
 */
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using System.Collections.Generic;

namespace Compass.SpeedLimit.Core.Models
{
	public class StatusLimitResult
	{
		public StatusLimitResult()
		{
			this.Statuses = new List<Status>();
			this.StatusSpeedLimits = new List<StatusSpeedLimit>();
		}

		public List<Status> Statuses { get; set; }
		public List<StatusSpeedLimit> StatusSpeedLimits { get; set; }
	}
}
