// Stand-in for the county PMS web service: one county's data (loaded from the seed file) and what its web services do with it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PmsServer
{
    public enum ErrorCode { None, AccountLockedOut, AccountDoesNotExist, UserTokenExpired, CookieHeaderMissing, NoPermission }

    public class County
    {
        private readonly Dictionary<Guid, string> _tokens = new Dictionary<Guid, string>();
        private int _lastSignId;
        private int _lastAttachmentId;

        public int LatestVersion { get; set; }
        public List<User> Users { get; set; } = new List<User>();
        public List<MobileApp> MobileApps { get; set; } = new List<MobileApp>();
        // Reference data, answered as the seed spells it (statusId/status/speeds[speedId, speed, label], signSizeId/size, MountingId/label, ...).
        public JsonElement Statuses { get; set; }
        public JsonElement Sizes { get; set; }
        public JsonElement Mountings { get; set; }
        public JsonElement MaintenanceIssues { get; set; }
        public JsonElement MaintenancePriorities { get; set; }
        public List<Sign> Signs { get; set; } = new List<Sign>();

        public static County Load(string seedJson)
        {
            var county = JsonSerializer.Deserialize<County>(seedJson, new JsonSerializerOptions(JsonSerializerDefaults.Web));
            foreach (var sign in county.Signs)
            {
                sign.LastUpdatedDateUtc ??= DateTime.UtcNow.ToString("o");
                foreach (var a in sign.Attachments)
                {
                    a.Bytes = a.Data?.ToArray() ?? new byte[0];
                    a.Data = null;
                }
            }
            county._lastSignId = county.Signs.Select(s => s.SignId).DefaultIfEmpty().Max();
            county._lastAttachmentId = county.Signs.SelectMany(s => s.Attachments).Select(a => a.AttachmentId).DefaultIfEmpty().Max();
            return county;
        }

        public static object Ok(object data = null) => new { success = true, message = (string)null, errorCode = ErrorCode.None, data };

        public static object Fail(string message, ErrorCode code = ErrorCode.None, object data = null) => new { success = false, message, errorCode = code, data };

        /// <summary>Null when the pmstoken cookie holds a token this county issued, else the failed answer.</summary>
        public object CheckToken(string cookie)
        {
            if (string.IsNullOrEmpty(cookie))
                return Fail("The pmstoken cookie is missing", ErrorCode.CookieHeaderMissing);
            return Guid.TryParse(cookie, out var token) && _tokens.ContainsKey(token) ? null : Fail("The user token has expired", ErrorCode.UserTokenExpired);
        }

        public object Authenticate(Credentials login)
        {
            var user = Users.FirstOrDefault(u => string.Equals(u.Username, login?.Username, StringComparison.OrdinalIgnoreCase));
            if (user != null && user.Locked)
                return Fail("The account is locked out", ErrorCode.AccountLockedOut, Guid.Empty);
            if (user == null || user.Password != login.Password)
                return Fail("Invalid username or password", ErrorCode.AccountDoesNotExist, Guid.Empty);
            var token = Guid.NewGuid();
            _tokens[token] = user.Username;
            return new { success = true, message = (string)null, errorCode = ErrorCode.None, data = token, userRoles = user.Roles };
        }

        public object Version(string code)
        {
            var app = MobileApps.FirstOrDefault(a => string.Equals(a.MobileAppCode, code, StringComparison.OrdinalIgnoreCase));
            return app == null ? Fail("Unknown mobile app code " + code) : Ok(app);
        }

        public object Create(Sign sign)
        {
            sign.SignId = ++_lastSignId;
            Store(sign, new List<Attachment>());
            Signs.Add(sign);
            return Ok(new { signId = sign.SignId });
        }

        public object Update(int id, Sign sign)
        {
            var old = Signs.FirstOrDefault(s => s.SignId == id && s.DeletedUtc == null);
            if (old == null)
                return Fail("The specified Sign does not exist");
            sign.SignId = id;
            sign.MobileSignId ??= old.MobileSignId;
            Store(sign, old.Attachments.ToList());
            Signs[Signs.IndexOf(old)] = sign;
            return Ok(new { signId = id });
        }

        public object Delete(int id)
        {
            var sign = Signs.FirstOrDefault(s => s.SignId == id && s.DeletedUtc == null);
            if (sign == null)
                return Fail("The specified Sign does not exist");
            sign.DeletedUtc = DateTime.UtcNow;
            return Ok();
        }

        public object Download(string lastCheckedDateTimeUtc)
        {
            if (!TryUtc(lastCheckedDateTimeUtc, out var since))
                return Fail("Invalid lastCheckedDateTimeUtc " + lastCheckedDateTimeUtc);
            return Ok(new
            {
                updatedSigns = Signs.Where(s => s.DeletedUtc == null && TryUtc(s.LastUpdatedDateUtc, out var t) && t >= since),
                deletedSigns = Signs.Where(s => s.DeletedUtc >= since).Select(s => s.SignId),
                lastCheckedDateTimeUtc = DateTime.UtcNow.ToString("o")
            });
        }

        // New attachments get ids and keep their bytes; one already kept under the same mobile id is not added twice.
        private void Store(Sign sign, List<Attachment> kept)
        {
            foreach (var a in sign.Attachments ?? new List<Attachment>())
            {
                if (a.MobileAttachmentId != Guid.Empty && kept.Any(k => k.MobileAttachmentId == a.MobileAttachmentId))
                    continue;
                a.AttachmentId = ++_lastAttachmentId;
                a.Bytes = a.Data?.ToArray() ?? new byte[0];
                a.Data = null;
                a.FileName = Path.GetFileName(a.FileName);
                a.Name ??= Path.GetFileNameWithoutExtension(a.FileName);
                kept.Add(a);
            }
            sign.Attachments = kept;
            sign.LastUpdatedDateUtc = DateTime.UtcNow.ToString("o");
        }

        // A '+' of an unencoded offset arrives as a space.
        private static bool TryUtc(string iso, out DateTime utc) => DateTime.TryParse(iso?.Replace(' ', '+'), CultureInfo.InvariantCulture,
            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out utc);
    }

    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class User
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string[] Roles { get; set; }
        public bool Locked { get; set; }
    }

    public class MobileApp
    {
        public string MobileAppCode { get; set; }
        public string Description { get; set; }
        public int MinimumMajorVersion { get; set; }
        public int MinimumMinorVersion { get; set; }
        public int? MinimumBuildVersion { get; set; }
    }

    public class Sign
    {
        public int SignId { get; set; }
        public Guid? MobileSignId { get; set; }
        public int StatusId { get; set; }
        public int MaxSpeedId1 { get; set; }
        public int? MaxSpeedId2 { get; set; }
        public int? SignSizeId { get; set; }
        public int? SignMountingId { get; set; }
        public int? MaintenanceIssueId { get; set; }
        public int? MaintenancePriorityId { get; set; }
        public double? RoadWidth { get; set; }
        public bool Repeater { get; set; }
        [JsonPropertyName("nonTSMCompliant")]
        public bool NonTsmCompliant { get; set; }
        public string Description { get; set; }
        public Geometry Geometry4326 { get; set; }
        public string LastUpdatedDateUtc { get; set; }
        public List<Attachment> Attachments { get; set; } = new List<Attachment>();
        [JsonIgnore]
        public DateTime? DeletedUtc { get; set; }
    }

    public class Geometry
    {
        public string Type { get; set; }
        public double[] Coordinates { get; set; }
    }

    public class Attachment
    {
        public int AttachmentId { get; set; }
        public Guid MobileAttachmentId { get; set; }
        public string FileName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ContentType { get; set; }
        public string Extension => Path.GetExtension(FileName);
        public int FileSize => Bytes?.Length ?? 0;
        public bool IsThumbnailAvailable => FileSize > 0;
        // The bytes as the clients send them (a JSON array of numbers); moved into Bytes once stored.
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<byte> Data { get; set; }
        [JsonIgnore]
        public byte[] Bytes { get; set; }
    }
}
