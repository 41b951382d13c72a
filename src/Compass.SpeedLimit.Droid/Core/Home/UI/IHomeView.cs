/*
 * Extends the home fragment contract with a callback that receives the loaded pending signs.
 */
using System.Collections.Generic;

namespace Compass.SpeedLimit.Droid.Core.Home.UI
{
    public interface IHomeView : IHomeFragment
    {
        void OnLoadPendingSignsFinished(IEnumerable<global::Compass.SpeedLimit.Core.Entities.Sign> pendingSigns);
    }
}
