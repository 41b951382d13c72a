// Stand-in for the phone's radio (the host side of the Android stand-in): while the device's network is off, the app's
// HTTP requests fail as on a phone without a connection (they go to a proxy port that refuses them).
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Android.Net;

namespace Android.Host
{
    public sealed partial class Device
    {
        static Device() => HttpClient.DefaultProxy = new Radio();

        private sealed class Radio : IWebProxy
        {
            // A port bound but never listening: connecting to it is refused.
            private readonly Socket _closed = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            private readonly System.Uri _refused;

            public Radio()
            {
                _closed.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                _refused = new System.Uri("http://127.0.0.1:" + ((IPEndPoint)_closed.LocalEndPoint).Port);
            }

            public ICredentials Credentials { get; set; }

            public System.Uri GetProxy(System.Uri destination) => _refused;

            // Requests go straight out unless a device is running with its network off.
            public bool IsBypassed(System.Uri host) => Current == null || ConnectivityManager.Instance.Active != null;
        }
    }
}
