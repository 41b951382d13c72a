/*
 * Lifecycle hooks a presenter receives when its screen starts and is left.
 */
namespace Compass.SpeedLimit.Droid.Core.Base.Presenter
{
    public interface IAbstractPresenter
    {
        void OnInit();

        void OnLeaving();
    }
}
