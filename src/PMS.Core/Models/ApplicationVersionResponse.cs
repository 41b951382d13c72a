/*
 * Version API reply that adds the minimum-version record in Data to SimpleResponse's flag, message
 * and error code.
 */
using System.Runtime.Serialization;

namespace Compass.Pms.Authentication.Models
{
    [DataContract]
    public class ApplicationVersionResponse : SimpleResponse
    {
        public ApplicationVersionData Data { get; set; }

        public ApplicationVersionResponse(bool success, string message, ApplicationVersionData data, PmsErrorCode errorCode)
            : base(success, message, errorCode)
        {
            Data = data;
        }
    }
}
