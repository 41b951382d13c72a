using System;
using System.Linq;
using System.Threading.Tasks;
using Compass.Pms.Authentication.Services;
using Compass.SpeedLimit.Core.Services;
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
            // Port 0 makes the OS pick a free loopback port. The real address can only be read
            // from Urls after StartAsync.
            _server = PmsServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _server.StartAsync().GetAwaiter().GetResult();
            RootUrl = _server.Urls.First();
            // The core fills the {0} placeholder itself, so the root URL must end up before it.
            AppConfig.BaseServiceUrl = RootUrl + "/{0}/";
            AppConfig.SelectedCounty = "Carlow";
        }

        public void Dispose() => _server.StopAsync().GetAwaiter().GetResult();

        // The core's own PMS client, logged in as surveyor to the selected county.
        public static async Task<PmsWebServices> PmsClient()
        {
            var auth = await new PmsAuthenticationServices(AppConfig.ServiceUrl).AuthenticateUser("surveyor", "Survey1!");
            var client = new Compass.SpeedLimit.Core.Services.BaseClient(AppConfig.ServiceUrl);
            client.AddCookie("pmstoken", auth.Data.ToString());
            return new PmsWebServices(client);
        }
    }

    /// <summary>
    /// Every class in the "Pms" collection shares one server and runs one at a time, because they
    /// all change the static AppConfig.
    /// </summary>
    [CollectionDefinition("Pms")]
    public class PmsCollection : ICollectionFixture<PmsFixture>
    {
    }
}
