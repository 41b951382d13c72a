using System;
using System.Linq;
using System.Threading.Tasks;
using Compass.Pms.Authentication.Models;
using Compass.Pms.Authentication.Helpers;
using Compass.Pms.Authentication.Interfaces;

namespace Compass.Pms.Authentication.Services
{
    public class PmsApplicationVersionServices : IPmsApplicationVersionServices
    {
        private BaseClient _client;

        /// <summary>
        /// Creates a new instance of PmsApplicationVersionServices.
        /// </summary>
        /// <param name="baseUrl">Base URL of the application version API.</param>
        public PmsApplicationVersionServices(string baseUrl)
        {
            _client = new BaseClient(baseUrl);
        }

        private static string _urlApplicationVersion = "WebServices/version/mobileApp/";

        /// <summary>
        /// Asynchronous call to web API to get the application version data for the specified application code.
        /// </summary>
        /// <param name="applicationCode">Application code, used to call the correct API.</param>
        /// <returns>Returns application version data from the API.</returns>
        public async Task<ApplicationVersionResponse> GetApplicationVersion(string applicationCode)
        {
            // The code is appended directly to the URL path, so it is rejected before any request
            // goes out. A blank code would address the bare endpoint.
            if (string.IsNullOrWhiteSpace(applicationCode))
            {
                throw new ArgumentException("Application Code '" + applicationCode + "' is not valid!");
            }

            return await _client.Get<ApplicationVersionResponse>(_urlApplicationVersion + applicationCode);
        }

        /// <summary>
        /// Checks the application version received from the PMS web API against the current 
        /// application version to determine if an update is need.
        /// </summary>
        /// <param name="appVersion">Current application version</param>
        /// <param name="responseAppVersionData">Needed application version data, as received from the API</param>
        /// <returns>Returns if an application update is needed</returns>
        public bool IsApplicationUpdateNeeded(ApplicationVersion appVersion, ApplicationVersionData responseAppVersionData)
        {
            // major version is lower than what's on the server
            if (appVersion.Major < responseAppVersionData.MajorVersion)
            {
                return true;
            }
            else if (appVersion.Major == responseAppVersionData.MajorVersion && appVersion.Minor < responseAppVersionData.MinorVersion)
            {
                // Minor counts only when the majors match. App 1.3 against minimum 1.4 returns
                // true.
                return true;
            }
            else if (responseAppVersionData.BuildVersion.HasValue
                && appVersion.Major == responseAppVersionData.MajorVersion
                && appVersion.Minor == responseAppVersionData.MinorVersion)
            {
                // Build is compared only when the server sends one and both major and minor are
                // equal. App 1.4.7 against minimum 1.4.9 needs an update.
                if (appVersion.BuildNr < responseAppVersionData.BuildVersion.Value)
                {
                    return true;
                }
            }

            // A higher major wins regardless of minor or build, so app 2.0.1 against minimum 1.9.5
            // is false. With no build minimum, app 1.4.0 against minimum 1.4 is also false.
            return false;
        }

    }
}
