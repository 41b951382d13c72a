/*
 * Login reply that adds the "userRoles" codes to GuidResponse. AuthenticateUser checks these codes
 * for "UPL" and treats null roles as lacking that code.
 */
using System;
using System.Runtime.Serialization;

namespace Compass.Pms.Authentication.Models
{
    [DataContract]
    public class AuthenticateUserResponse : GuidResponse
    {
        [DataMember(Name = "userRoles")]
        public string[] Permissions { get; private set; }

        public AuthenticateUserResponse(bool success, Guid data, string errorMessage, string[] roles, PmsErrorCode errorCode)
            : base(success, data, errorMessage, errorCode)
        {
            Permissions = roles;
        }
    }
}
