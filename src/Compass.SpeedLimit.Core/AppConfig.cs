/*
 * Holds the app-wide settings for the speed limit sign client: local storage names, a date format,
 * the service address built from the selected county, relative endpoint paths and a table of
 * county names. Expression-bodied members are worked out again on each read, while the public
 * static fields can be reassigned at run time. Changing BaseServiceUrl or SelectedCounty therefore
 * changes what ServiceUrl returns from then on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Compass.SpeedLimit.Core
{
    public static class AppConfig
    {
        /// <summary>
        /// Set at run time and fed into ServiceUrl; it starts as null, and string.Format turns a
        /// null argument into an empty string, so nothing is put before the host until a county is
        /// set.
        /// </summary>
        public static string SelectedCounty { get; set; }
        public static string EnvironmentLabel => "LIVE";
        public static string MapRoadMobileFolder => "Maproad Mobile";

		public static string AppCenterKey => "APP_CENTER_KEY";
		public static double OfflineLimitDays => 121.667;

        public static string DBName => "SpeedLimitSigns.db3";
        /// <summary>
        /// Path.Combine joins with the platform's directory separator, giving "Maproad Mobile/Speed
        /// Limit Signs" on a Unix-style file system.
        /// </summary>
        public static string AppFolder => Path.Combine(MapRoadMobileFolder, "Speed Limit Signs");
        /// <summary>
        /// Puts SelectedCounty at the {0} placeholder at the start of the host name; for "Kerry"
        /// the host begins "Kerryservices".
        /// </summary>
        public static string ServiceUrl => string.Format(BaseServiceUrl, SelectedCounty);
        public static string DateTimeFormatPattern => "yyyy-MM-dd HH:mm:ss";
        public static string AppCode => "SpeedLimit";

        public static string BaseServiceUrl  = "https://{0}services.roadsigns.example";
        /// <summary>
        /// These paths carry no host, and those holding {0} need a value put in with string.Format
        /// before use.
        /// </summary>
        public static string UrlAuthenticateUser = "WebServices/authorization/authenticate";
        public static string UrlCreateSign = "WebServices/speed/sign";
        /// <summary>
        /// Update and delete share one path, and the HTTP verb the caller uses tells them apart.
        /// </summary>
        public static string UrlUpdateSign = "WebServices/speed/sign/{0}";
        public static string UrlDeleteSign = "WebServices/speed/sign/{0}";
        public static string UrlGetSignAttachment = "WebServices/Speed/Sign/attachment/{0}";
        public static string UrlGetSignAttachmentThumbnail = "WebServices/Speed/Sign/attachment/{0}/thumbnail";
        public static string UrlGetStatusSpeedLimit = "WebServices/Speed/status/signs";
        public static string UrlGetSizes = "WebServices/Speed/Sign/size";
        public static string UrlGetMountings = "WebServices/Sign/mounting";
        public static string UrlGetMaintenanceIssues = "WebServices/Sign/maintenanceIssue";
        public static string UrlGetMaintenancePriorities = "WebServices/Sign/maintenancePriority";
        public static string UrlGetSpeedSign = "";
        public static string UrlGetSpeedSigns = "WebServices/Speed/Sign/download?lastCheckedDateTimeUtc={0}";
        public static string UrlVersionChecker = "http://www.vendor.example/download/MapRoad/SpeedLimitsApp/latestVersion";
        /// <summary>
        /// Marked as UTC so converting it does not shift it by the local offset; DateTimeToString
        /// renders it as "2000-01-01 00:00:00".
        /// </summary>
        public static DateTime StartDate = new DateTime(2000,1,1,0,0,0,DateTimeKind.Utc);

        public static string GooglePlayStoreUrl = "market://details?id=APP_PACKAGE_ID";
        
          /// <summary>
          /// Maps each authority's display name to its identifier. Key lookups are exact and
          /// case-sensitive, so display text such as "Dún Laoghaire/Rathdown CoCo" must match
          /// character for character. The entries cannot be changed, though the field itself can be
          /// reassigned.
          /// </summary>
          public static ReadOnlyDictionary<string, string> Counties =
            new ReadOnlyDictionary<string, string>(new Dictionary<string, string>()
            {
                { "Carlow CoCo","Carlow" },
                { "Cavan CoCo", "Cavan" },
                { "Clare CoCo", "Clare" },
                { "Cork City", "CorkCity" },
                { "Cork CoCo", "CorkCounty" },
                { "Donegal CoCo", "Donegal" },
                { "Dublin City", "DublinCity" },
                { "Dún Laoghaire/Rathdown CoCo", "Dunlaoghaire" },
                { "Fingal CoCo", "Fingal" },
                { "Galway City", "GalwayCity" },
                { "Galway CoCo", "GalwayCounty" },
                { "Kerry CoCo", "Kerry" },
                { "Kildare CoCo", "Kildare" },
                { "Kilkenny CoCo", "Kilkenny" },
                { "Laois CoCo", "Laois" },
                { "Leitrim CoCo", "Leitrim" },
                { "Limerick City & County", "Limerick" },
                { "Longford CoCo", "Longford" },
                { "Louth CoCo", "Louth" },
                { "Mayo CoCo", "Mayo" },
                { "Meath CoCo", "Meath" },
                { "Monaghan CoCo", "Monaghan" },
                { "Offaly CoCo", "Offaly" },
                { "Roscommon CoCo", "Roscommon" },
                { "Sligo CoCo", "Sligo" },
                { "South Dublin CoCo", "SouthDublin" },
                { "Tipperary CoCo", "Tipperary" },
                { "Waterford City & County", "Waterford" },
                { "Westmeath CoCo", "WestMeath" },
                { "Wexford CoCo", "Wexford" },
                { "Wicklow CoCo", "Wicklow" }
            });
    }

    public static class AppExtensionMethods
    {
        /// <summary>
        /// The output drops DateTime.Kind, so a local value and a UTC value with the same clock
        /// reading give the same string.
        /// </summary>
        public static string DateTimeToString(this DateTime dateTime)
        {
            return dateTime.ToString(AppConfig.DateTimeFormatPattern);
        }
    }
}
