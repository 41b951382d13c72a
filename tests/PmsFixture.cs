using System;
using System.Linq;
using Compass.SpeedLimit.Core;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace SpeedLimit.Tests
{
    // Starts the PMS stand-in in-process on a free loopback port and points the app's AppConfig at it.
    public sealed class PmsFixture : IDisposable
    {
        private readonly WebApplication _server;
        public string RootUrl { get; }

        public PmsFixture()
        {
            _server = PmsServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _server.StartAsync().GetAwaiter().GetResult();
            RootUrl = _server.Urls.First();
            AppConfig.BaseServiceUrl = RootUrl + "/{0}/";
            AppConfig.SelectedCounty = "Carlow";
        }

        public void Dispose() => _server.StopAsync().GetAwaiter().GetResult();
    }

    [CollectionDefinition("Pms")]
    public class PmsCollection : ICollectionFixture<PmsFixture>
    {
    }
}
