// Stand-in for the county PMS web service: the routes the app's PMS clients and Updater call, one data set per county.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace PmsServer
{
    public class Program
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        public static void Main(string[] args) => Build(args).Run();

        /// <summary>Builds the server from command-line style args: --urls (default http://127.0.0.1:5080), --seed (or env PMS_SEED).</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            var seedText = File.ReadAllText(builder.Configuration["seed"] ?? Environment.GetEnvironmentVariable("PMS_SEED")
                ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var latestVersion = County.Load(seedText).LatestVersion;
            var counties = new ConcurrentDictionary<string, County>(StringComparer.OrdinalIgnoreCase);
            var app = builder.Build();

            IResult Answer(string county, HttpContext http, bool needsToken, Func<County, object> handle)
            {
                var c = counties.GetOrAdd(county, _ => County.Load(seedText));
                lock (c)
                {
                    var answer = (needsToken ? c.CheckToken(http.Request.Cookies["pmstoken"]) : null) ?? handle(c);
                    return Results.Text(JsonSerializer.Serialize(answer, Json), "application/json");
                }
            }

            IResult Attachment(string county, int id, HttpContext http)
            {
                var c = counties.GetOrAdd(county, _ => County.Load(seedText));
                lock (c)
                {
                    if (c.CheckToken(http.Request.Cookies["pmstoken"]) != null)
                        return Results.Unauthorized();
                    var a = c.Signs.SelectMany(s => s.Attachments).FirstOrDefault(x => x.AttachmentId == id);
                    return a == null ? Results.NotFound() : Results.Bytes(a.Bytes, a.ContentType ?? "application/octet-stream");
                }
            }

            var ws = app.MapGroup("/{county}/WebServices");
            ws.MapPost("authorization/authenticate", (string county, Credentials body, HttpContext http) => Answer(county, http, false, c => c.Authenticate(body)));
            ws.MapGet("version/mobileApp/{code}", (string county, string code, HttpContext http) => Answer(county, http, false, c => c.Version(code)));
            ws.MapGet("Speed/status/signs", (string county, HttpContext http) => Answer(county, http, true, c => County.Ok(c.Statuses)));
            ws.MapGet("Speed/Sign/size", (string county, HttpContext http) => Answer(county, http, true, c => County.Ok(c.Sizes)));
            ws.MapGet("Sign/mounting", (string county, HttpContext http) => Answer(county, http, true, c => County.Ok(c.Mountings)));
            ws.MapGet("Sign/maintenanceIssue", (string county, HttpContext http) => Answer(county, http, true, c => County.Ok(c.MaintenanceIssues)));
            ws.MapGet("Sign/maintenancePriority", (string county, HttpContext http) => Answer(county, http, true, c => County.Ok(c.MaintenancePriorities)));
            ws.MapPost("speed/sign", (string county, Sign body, HttpContext http) => Answer(county, http, true, c => c.Create(body)));
            ws.MapPut("speed/sign/{id:int}", (string county, int id, Sign body, HttpContext http) => Answer(county, http, true, c => c.Update(id, body)));
            ws.MapDelete("speed/sign/{id:int}", (string county, int id, HttpContext http) => Answer(county, http, true, c => c.Delete(id)));
            ws.MapGet("Speed/Sign/download", (string county, string lastCheckedDateTimeUtc, HttpContext http) => Answer(county, http, true, c => c.Download(lastCheckedDateTimeUtc)));
            ws.MapGet("Speed/Sign/attachment/{id:int}", (string county, int id, HttpContext http) => Attachment(county, id, http));
            ws.MapGet("Speed/Sign/attachment/{id:int}/thumbnail", (string county, int id, HttpContext http) => Attachment(county, id, http));
            app.MapGet("/download/MapRoad/SpeedLimitsApp/latestVersion", () => latestVersion.ToString());
            return app;
        }
    }
}
