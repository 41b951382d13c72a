/*
 * Gates view callbacks on a leave flag: OnInit clears it, OnLeaving sets it, and Callback runs the
 * given action only while the presenter has not left, so results arriving after the view is gone
 * are dropped.
 */
using System;

namespace Compass.SpeedLimit.Droid.Core.Base.Presenter
{
    public abstract class AbstractPresenterImpl : IAbstractPresenter
    {
        protected bool IsLeft = false;

        public virtual void OnInit()
        {
            IsLeft = false;
            SpeedLimitApp.Current.PmsLog.Debug("Presenter Init", $"Isleft: {IsLeft}");
        }

        public virtual void OnLeaving()
        {
            IsLeft = true;
            SpeedLimitApp.Current.PmsLog.Debug("Presenter Leave", $"Isleft: {IsLeft}");
        }

        protected void Callback(Action callback)
        {
            SpeedLimitApp.Current.PmsLog.Debug("Presenter Callback", $"Isleft: {IsLeft}");
            if (!IsLeft)
            {
                callback();
            }
        }
    }
}
