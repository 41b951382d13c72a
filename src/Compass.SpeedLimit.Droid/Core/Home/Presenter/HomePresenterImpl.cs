using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Droid.Core.Base.Presenter;
using Compass.SpeedLimit.Droid.Core.Home.UI;

namespace Compass.SpeedLimit.Droid.Core.Home.Presenter
{
    public class HomePresenterImpl : AbstractPresenterImpl, IHomePresenter
    {
        private const string Tag = "HomePresenterImpl";

        private readonly IPmsLog _logger;
        private readonly IHomeView _homeView;
        private readonly ISpeedLimitServices _services;

        public HomePresenterImpl(IPmsLog logger, IHomeView homeView, ISpeedLimitServices services)
        {
            _logger = logger;
            _homeView = homeView;
            _services = services;
        }

        /// <summary>
        /// Loads the signs of the user that are waiting to be uploaded and passes them to the view
        /// </summary>
        public async void GetPendingSignsByUserId(User user)
        {
            // A null user throws here, before any task is started.
            _logger.Info(Tag, "GetPendingSignsByUserId() Started - UserId: " + user.Id);

            // The service call runs on a separate task so the caller's thread is not blocked while
            // pending signs are read.
            IEnumerable<Compass.SpeedLimit.Core.Entities.Sign> pendingSigns =
                await Task<IEnumerable<Compass.SpeedLimit.Core.Entities.Sign>>.Factory.StartNew(() => _services.GetPendingSignsByUserId(user.Id));

            _logger.Info(Tag, "GetPendingSignsByUserId() Completed - UserId: " + user.Id);

            // The view is only handed the result after the task has completed.
            Callback(() => _homeView.OnLoadPendingSignsFinished(pendingSigns));
        }
    }
}
