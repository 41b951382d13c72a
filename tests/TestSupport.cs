/*
 * Backs SpeedLimitServices with test implementations of the platform interfaces and a fresh SQLite
 * database for each fixture. The username and password are "encrypted" as reversible UTF-8 text
 * and hashed with SHA-256 of the same text. Only Debug messages are kept in Log, which tests read
 * through CoreFixture. Dispose closes the connection and removes the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Compass.SpeedLimit.Core.BLL;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Core.Services;
using SQLite;

namespace SpeedLimit.Tests
{
    // Test-side implementations of the core's platform interfaces, for driving SpeedLimitServices directly.
    public class TestPlatform : IPmsCryptographyServicesPcl, IPmsLog, IFileTools
    {
        public List<string> Log { get; } = new List<string>();
        /// <summary>
        /// Hashes "username\npassword"; AddUser below always uses the password "pw".
        /// </summary>
        public byte[] HashUsernamePassword(string username, string password) => SHA256.HashData(Encoding.UTF8.GetBytes(username + "\n" + password));
        public byte[] EncryptUsernamePassword(string username, string password) => Encoding.UTF8.GetBytes(username + "\n" + password);
        /// <summary>
        /// Splitting on the newline gives back the username and the password.
        /// </summary>
        public string[] DecryptUsernamePassword(byte[] cipherText) => Encoding.UTF8.GetString(cipherText).Split('\n');
        public void Error(string tag, string message) { }
        public void Warn(string tag, string message) { }
        public void Info(string tag, string message) { }
        /// <summary>
        /// Only Debug lines are kept; sync tests look for their messages in this list.
        /// </summary>
        public void Debug(string tag, string message) => Log.Add(message);
        public byte[] GetImageBytes(string path) => File.ReadAllBytes(path);
    }

    public sealed class CoreFixture : IDisposable
    {
        public string Folder { get; } = Directory.CreateTempSubdirectory("speedlimit").FullName;
        public SQLiteConnection Connection { get; }
        public SpeedLimitServices Services { get; }
        public Manager Manager { get; }
        public List<string> Log { get; }

        public CoreFixture()
        {
            Connection = new SQLiteConnection(Path.Combine(Folder, "test.db3"));
            var platform = new TestPlatform();
            Services = new SpeedLimitServices(Connection, platform, platform, platform);
            Log = platform.Log;
            // Manager shares the services' connection, so it sees their writes at once.
            Manager = new Manager(Connection);
        }

        public User AddUser(string name)
        {
            var user = new User { Username = name, HashedUsernamePassword = new TestPlatform().HashUsernamePassword(name, "pw") };
            Manager.SaveUserItem(user);
            return user;
        }

        public void Dispose()
        {
            // The connection is closed first so the database file is no longer held when the
            // folder is deleted.
            Connection.Close();
            Directory.Delete(Folder, true);
        }
    }
}
