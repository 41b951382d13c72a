/*
 * Android helpers for connectivity, permissions, the device name and enabling view trees. The two
 * network checks share GetActiveNetwork, which falls back to the application context when none is
 * passed. The permission check runs synchronously and only wraps its list in a completed task.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;

namespace Compass.SpeedLimit.Droid.Utilities
{
    public static class AndroidUtils
    {
        /// <summary>
        /// The list GetNotGrantedPermissions checks, in the order its result keeps.
        /// </summary>
        private static readonly string[] RequiredPermissions =
        {
            Android.Manifest.Permission.AccessFineLocation,
            Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.Camera,
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage
        };

        public static bool IsNetworkConnected(Context context = null)
        {
            // No connectivity service or no active network gives false, not an exception.
            return GetActiveNetwork(context)?.IsConnected == true;
        }

        public static bool IsWifiConnected(Context context = null)
        {
            NetworkInfo network = GetActiveNetwork(context);
            // Only an active, connected Wi-Fi network counts; mobile data gives false.
            return network != null && network.IsConnected && network.Type == ConnectivityType.Wifi;
        }

        /// <summary>
        /// The permissions the app needs that the user has not granted yet
        /// </summary>
        public static Task<List<string>> GetNotGrantedPermissions()
        {
            // Each permission is checked once at call time; when all are granted the list is
            // empty.
            return Task.FromResult(RequiredPermissions
                .Where(permission => ContextCompat.CheckSelfPermission(Application.Context, permission) != Permission.Granted)
                .ToList());
        }

        public static string GetDeviceName()
        {
            string manufacturer = Build.Manufacturer ?? "";
            string model = Build.Model ?? "";
            // The maker is added only when the model doesn't already start with it: maker "abc",
            // model "X1" gives "abc X1", and model "abc X1" stays as it is. An empty maker always
            // matches, so the model alone is used.
            string name = model.StartsWith(manufacturer) ? model : manufacturer + " " + model;
            // Only the first character is upper-cased, invariantly ("abc X1" becomes "Abc X1"); an
            // empty name is returned unchanged.
            return name.Length == 0 ? name : char.ToUpper(name[0], CultureInfo.InvariantCulture) + name.Substring(1);
        }

        /// <summary>
        /// Enables or disables the view and all views inside it, leaving the views with the given id as they are
        /// </summary>
        public static void SetViewAndChildrenEnabled(this View view, bool enabled, int exceptViewId = 0)
        {
            if (view == null)
            {
                return;
            }

            // Only the view with the excepted id is skipped; its children are still visited below
            // and set.
            if (view.Id != exceptViewId)
            {
                view.Enabled = enabled;
            }

            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    // Recursion goes depth-first through every child, whatever its visibility.
                    group.GetChildAt(i).SetViewAndChildrenEnabled(enabled, exceptViewId);
                }
            }
        }

        private static NetworkInfo GetActiveNetwork(Context context)
        {
            // Any context resolves to the same system connectivity service; a null manager makes
            // the result null.
            var connectivityManager = (ConnectivityManager)(context ?? Application.Context).GetSystemService(Context.ConnectivityService);
            return connectivityManager?.ActiveNetworkInfo;
        }
    }
}
