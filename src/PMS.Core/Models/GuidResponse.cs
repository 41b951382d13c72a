/*
 * Adds a Guid read from the JSON "data" key to SimpleResponse's flag, message and error code. The
 * no-permission login failure carries Guid.Empty.
 */
using System;
using System.Runtime.Serialization;

namespace Compass.Pms.Authentication.Models
{
    [DataContract]
    public class GuidResponse : SimpleResponse
    {
        [DataMember(Name = "data")]
        public Guid Data { get; private set; }

        public GuidResponse(bool success, Guid data, string errorMessage, PmsErrorCode errorCode)
            : base(success, errorMessage, errorCode)
        {
            Data = data;
        }
    }
}
