using System;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Compass.SpeedLimit.Core;

namespace Compass.SpeedLimit.Droid.Core.Login.Model
{
    public class Updater
    {
        private int CurrentVersion
        {
            // VersionCode is the integer build number compared with the value the server returns.
            get { return Context.PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.MetaData).VersionCode; }
        }

        public string CurrentVersionName
        {
            get { return Context.PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.MetaData).VersionName; }
        }

        private string PackageName { get; set; }

        private Context Context { get; set; }

        public Updater(Context context, string packageName)
        {
            PackageName = packageName;
            Context = context;
        }

        /// <summary>
        /// Checks whether the installed version is at least the version published on the server
        /// </summary>
        public bool IsLatestVersion()
        {
            Java.Net.HttpURLConnection connection = null;
            try
            {
                // Send request and get version
                var url = new Java.Net.URL(AppConfig.UrlVersionChecker);
                connection = (Java.Net.HttpURLConnection)url.OpenConnection();
                connection.RequestMethod = "GET";
                connection.DoOutput = true;
                connection.Connect();

                string version;

                // Download and convert the version to string
                using (var outputStream = new MemoryStream())
                {
                    using (var inputStream = connection.InputStream)
                    {
                        // The whole response body is read in 1024-byte chunks. totalBytes only
                        // feeds the debug log.
                        int totalBytes = 0;
                        const int bufferSize = 1024;
                        byte[] buffer = new byte[bufferSize];
                        int bytesRead;
                        while ((bytesRead = inputStream.Read(buffer, 0, bufferSize)) > 0)
                        {
                            outputStream.Write(buffer, 0, bytesRead);
                            totalBytes += bytesRead;

                            SpeedLimitApp.Current.PmsLog.Debug("IsLatestVersion", $"Downloaded bytes: {totalBytes}");
                        }

                        // The stream must be rewound first, because writing left its position at
                        // the end.
                        outputStream.Position = 0;
                        // The body must be a bare integer version code, or int.Parse throws. A
                        // server value of 42 with 42 installed counts as latest.
                        version = new StreamReader(outputStream).ReadToEnd();
                    }
                }

                // Compare versions and output result
                return int.Parse(version) <= CurrentVersion;
            }
            catch (Exception ex)
            {
                SpeedLimitApp.Current.PmsLog.Error("IsLatestVersion", $"Error downloading updated package. {ex.Message}");
                // The exception is rethrown so callers decide what a failed check means. The
                // connection is still closed in finally.
                throw;
            }
            finally
            {
                connection?.Disconnect();
            }
        }
    }
}
