using System.Linq;
using System.Threading.Tasks;
using Compass.Pms.Authentication.Models;

namespace Compass.Pms.Authentication.Interfaces
{
    /// <summary>
    /// Contract for checking the running app against the minimum version reported by the PMS API.
    /// Fetch with GetApplicationVersion, then pass the response's Data to
    /// IsApplicationUpdateNeeded.
    /// </summary>
    public interface IPmsApplicationVersionServices
    {
        /// <summary>
        /// Asynchronous call to web API to get the application version data for the specified application code.
        /// </summary>
        /// <param name="applicationCode">Application code, used to call the correct API.</param>
        /// <returns>Returns application version data from the API.</returns>
        Task<ApplicationVersionResponse> GetApplicationVersion(string applicationCode);

        /// <summary>
        /// Checks the application version received from the PMS web API against the current 
        /// application version to determine if an update is need.
        /// </summary>
        /// <param name="appVersion">Current application version</param>
        /// <param name="responseAppVersionData">Needed application version data, as received from the API</param>
        /// <returns>Returns if an application update is needed</returns>
        bool IsApplicationUpdateNeeded(ApplicationVersion appVersion, ApplicationVersionData responseAppVersionData);
    }
}
