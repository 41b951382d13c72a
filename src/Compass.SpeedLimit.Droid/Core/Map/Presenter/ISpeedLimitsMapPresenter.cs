/*
 * Map presenter contract that loads data and either all signs or one user's signs, and works out a
 * speed limit order.
 */
namespace Compass.SpeedLimit.Droid.Core.Map.Presenter
{
    public interface ISpeedLimitsMapPresenter
    {
        void LoadData();
        
        void LoadAllSigns();
        
        void LoadMySigns(int userId);

        string GetSpeedLimitOrder(int maximumSpeedId1, int statusId);
    }
}
