/*
 * Base of every PMS response, read from the JSON keys "success", "message" and "errorCode". Its
 * values are set only through the constructor.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Compass.Pms.Authentication.Models
{
    [DebuggerDisplay("Success = {Success}, ErrorMessage = {ErrorMessage}, ErrorCode = {ErrorCode}")]
    [DataContract]
    public class SimpleResponse
    {
        [DataMember(Name = "success")]
        public bool Success { get; private set; }

        [DataMember(Name = "message")]
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Json.NET accepts either the number or the member name here, and an alias name gives its
        /// base value.
        /// </summary>
        [DataMember(Name = "errorCode")]
        public PmsErrorCode ErrorCode { get; private set; }

        public SimpleResponse(bool success, string errorMessage, PmsErrorCode errorCode)
        {
            Success = success;
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
        }
    }
}
