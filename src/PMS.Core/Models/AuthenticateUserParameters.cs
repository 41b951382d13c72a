/*
 * JSON body that AuthenticateUser posts to the authenticate endpoint, with the lowercase
 * "username" and "password" keys.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Compass.Pms.Authentication.Models
{
    [DebuggerDisplay("Username = {UserName}, Password = {Password}")]
    [DataContract]
    public class AuthenticateUserParameters
    {
        [DataMember(Name = "username")]
        public string UserName { get; set; }

        [DataMember(Name = "password")]
        public string Password { get; set; }
    }
}
