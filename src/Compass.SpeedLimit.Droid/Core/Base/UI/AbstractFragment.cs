/*
 * Ties a presenter's leave flag to the fragment lifecycle: OnResume calls OnInit and OnDestroy
 * calls OnLeaving, so presenter callbacks stop after destruction. Subclasses supply the presenter,
 * which may be null.
 */
using AndroidX.Fragment.App;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Login.UI;
using Compass.SpeedLimit.Droid.Utilities;
using Exception = System.Exception;

namespace Compass.SpeedLimit.Droid.Core.Base.UI
{
    public abstract class AbstractFragment : Fragment
    {
        protected abstract IAbstractPresenter GetAbstractPresenter();

        public override void OnResume()
        {
            base.OnResume();
            GetAbstractPresenter()?.OnInit();
        }

        public override void OnDestroy()
        {
            GetAbstractPresenter()?.OnLeaving();
            base.OnDestroy();
        }

        protected string GetAppVersionName()
        {
            try
            {
                // A NameNotFoundException is swallowed and yields null, so callers must accept a
                // null version name.
                return this.Activity.PackageManager.GetPackageInfo(this.Activity.PackageName, 0).VersionName;
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException e)
            {
            }

            return null;
        }
    }
}
