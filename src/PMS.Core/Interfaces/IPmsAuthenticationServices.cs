using Compass.Pms.Authentication.Models;
using System.Threading.Tasks;

namespace Compass.Pms.Authentication.Interfaces
{
    /// <summary>
    /// PmsAuthenticationServices throws ArgumentException for a blank username or password instead
    /// of returning an unsuccessful response.
    /// </summary>
    public interface IPmsAuthenticationServices
    {
        /// <summary>
        /// Authenticates the user with the provided username and password against
        /// the PMS database.
        /// </summary>
        /// <param name="username">Username of the user</param>
        /// <param name="password">Password of the user</param>
        /// <returns>Returns successhful response if the username and password were validated 
        /// and the user has the correct permissions, otherwise returns an unsuccessful response.</returns>
        Task<AuthenticateUserResponse> AuthenticateUser(string username, string password);
    }
}
