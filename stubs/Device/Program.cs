// Host example for the stand-in Android device: points the app at the PMS server named by PMS_URL, starts the app in a
// data folder (argument, DEVICE_DATA, or a fresh temp folder), reads typed commands and prints the screen after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Host;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Droid;

namespace DeviceConsole
{
    public static class Program
    {
        private const string Commands = "tap <id> [n] | type <id> <text> | select <id> <index|text> | item <listId> <index> | menu <itemId> | "
            + "dialog <button text|positive|negative> | back | up | network off|wifi|mobile | gps on|off | bt connect|disconnect <name> | gps <lat> <lon> [accuracy] | "
            + "map | map tap <markerId|index> | map click | map mylocation | map zoom <z> | map move <lat> <lon> [zoom] | photo <path> | pick <path> | permissions deny|grant | wait <ms> | screen | quit";

        public static int Main(string[] args)
        {
            var pmsUrl = Environment.GetEnvironmentVariable("PMS_URL");
            if (!string.IsNullOrEmpty(pmsUrl))
            {
                AppConfig.BaseServiceUrl = pmsUrl;
                AppConfig.UrlVersionChecker = new Uri(string.Format(pmsUrl, "x")).GetLeftPart(UriPartial.Authority) + "/download/MapRoad/SpeedLimitsApp/latestVersion";
            }
            var data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("DEVICE_DATA");
            if (string.IsNullOrEmpty(data)) data = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));

            Console.WriteLine($"data folder: {data}\ncommands: {Commands}");
            using var device = Device.Start(typeof(SpeedLimitApp).Assembly, data);
            device.Wait(800);
            Console.Write(device.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                Console.WriteLine("> " + line.Trim());
                if (words[0] == "quit") break;
                try
                {
                    Run(device, words);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                Console.Write(device.Screen());
            }
            return 0;
        }

        private static void Run(Device device, string[] w)
        {
            string Arg(int i) => w.Length > i ? w[i] : throw new ArgumentException("usage: " + Commands);
            double[] Numbers(int from) => string.Join(" ", w, from, w.Length - from).Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
            switch (w[0])
            {
                case "tap": if (w.Length > 2) device.Tap(Arg(1), int.Parse(Arg(2))); else device.Tap(Arg(1)); break;
                case "type": device.Type(Arg(1), w.Length > 2 ? w[2] : ""); break;
                case "select": device.Select(Arg(1), Arg(2)); break;
                case "item": device.Item(Arg(1), int.Parse(Arg(2))); break;
                case "menu": device.Menu(Arg(1)); break;
                case "dialog": device.Dialog(string.Join(" ", w, 1, w.Length - 1)); break;
                case "back": device.Back(); break;
                case "up": device.Up(); break;
                case "network": device.Network(Arg(1)); break;
                case "gps" when w.Length == 2 && (w[1] == "on" || w[1] == "off"): device.GpsProvider(w[1]); break;
                case "bt": device.Bluetooth(Arg(1), Arg(2)); break;
                case "permissions": device.DenyPermissions = Arg(1) == "deny"; break;
                case "wait": device.Wait(int.Parse(Arg(1))); break;
                case "gps": var fix = Numbers(1); device.Gps(fix[0], fix[1], fix.Length > 2 ? (float)fix[2] : 5); break;
                case "map" when w.Length == 1: break;
                case "map" when w[1] == "tap": device.TapMarker(Arg(2)); break;
                case "map" when w[1] == "click": device.ClickMap(); break;
                case "map" when w[1] == "mylocation": device.PressMyLocation(); break;
                case "map" when w[1] == "zoom": device.Zoom(float.Parse(Arg(2), CultureInfo.InvariantCulture)); break;
                case "map" when Arg(1) == "move": var to = Numbers(2); device.MoveMap(to[0], to[1], to.Length > 2 ? (float)to[2] : null); break;
                case "photo": device.Photo(string.Join(" ", w, 1, w.Length - 1)); break;
                case "pick": device.Pick(string.Join(" ", w, 1, w.Length - 1)); break;
                case "screen": break;
                default: throw new ArgumentException("usage: " + Commands);
            }
        }
    }
}
