/*
 * View contract for the sign detail form that receives the initial attributes and the speed limits
 * allowed for a status. It also turns speed limit selection on or off.
 */
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Droid.Core.Sign.Model;
using System.Collections.Generic;

namespace Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm
{
    public interface ISignFormDetailView
    {
        void SetInitialSignDetailsAttrComplete(SignDetailAttributes signDetailAttributes);


        void SetSpeedLimits(IEnumerable<StatusSpeedLimit> speedSignLimits);

        void SetSpeedLimitsEnable(bool enableSpeedLimits);
    }
}
