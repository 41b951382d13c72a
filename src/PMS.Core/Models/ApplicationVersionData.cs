/*
 * Minimum required version read from the version API's JSON, where the "minimum..." keys map onto
 * MajorVersion, MinorVersion and BuildVersion.
 */
using System.Runtime.Serialization;

namespace Compass.Pms.Authentication.Models
{
    [DataContract]
    public class ApplicationVersionData
    {
        #region Service method members

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "minimumMajorVersion")]
        public int MajorVersion { get; set; }

        [DataMember(Name = "minimumMinorVersion")]
        public int MinorVersion { get; set; }

        /// <summary>
        /// When this is null, IsApplicationUpdateNeeded skips the build check and decides on major
        /// and minor alone.
        /// </summary>
        [DataMember(Name = "minimumBuildVersion")]
        public int? BuildVersion { get; set; }

        [DataMember(Name = "mobileAppCode")]
        public string MobileAppCode { get; set; }

        #endregion
    }
}
