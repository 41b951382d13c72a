using Compass.Pms.Authentication.Interfaces;
using Compass.Pms.Authentication.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Compass.Pms.Authentication.Services
{
    public class PmsAuthenticationServices : IPmsAuthenticationServices
    {
        private BaseClient _client;
        /// <summary>
        /// This relative path resolves against the base URL. Without a trailing slash, the base
        /// URL's last path segment is replaced.
        /// </summary>
        private static string _urlAuthenticateUser = "WebServices/authorization/authenticate";

        /// <summary>
        /// Creates a new instance of PmsAuthenticationServices.
        /// </summary>
        /// <param name="baseUrl">Base URL of the authentication API.</param>
        public PmsAuthenticationServices(string baseUrl)
        {
            _client = new BaseClient(baseUrl);
        }

        public async Task<AuthenticateUserResponse> AuthenticateUser(string username, string password)
        {
            // Blank input throws rather than giving an unsuccessful response.
            if (string.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentException("Username '" + username + "' is not valid!");
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentException("Password '" + password + "' is not valid!");
            }

            // Post throws on a failed request or a non-success status. Only a parsed reply reaches
            // the checks below.
            var response = await _client.Post<AuthenticateUserResponse, AuthenticateUserParameters>(
                _urlAuthenticateUser,
                new AuthenticateUserParameters()
                {
                    Password = password,
                    UserName = username
                }
            );

            // A rejected login is returned unchanged, with the server's error.
            if (!response.Success)
            {
                return response;
            }

            if (HasUploadPermission(response))
            {
                return response;
            }
            else
            {
                // A valid login without UPL becomes a failure with NoPermission and Guid.Empty.
                // The server's roles and data are dropped.
                return new AuthenticateUserResponse(
                    success: false,
                    data: Guid.Empty,
                    errorMessage: "No upload permission",
                    roles: null, 
                    errorCode: PmsErrorCode.NoPermission);
            }
        }

        /// <summary>
        /// Checks that the permission response received from the web API contains
        /// the needed upload permission ("UPL") and returns the value;
        /// </summary>
        /// <param name="authData">Response data from the API.</param>
        /// <returns>True if the permission "UPL" is provided, otherwise false.</returns>
        private bool HasUploadPermission(AuthenticateUserResponse authData)
        {
            // Null Permissions counts as having no upload permission.
            if (authData.Permissions != null && authData.Permissions.Contains("UPL"))
            {
                return true;
            }

            return false;
        }
    }
}
