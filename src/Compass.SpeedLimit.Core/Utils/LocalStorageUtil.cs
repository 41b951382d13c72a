/*
 * Creates the folder if needed and copies the stream from its current position into a new or
 * overwritten file. It then returns the combined folder and name path.
 */
using System.IO;
using System.Threading.Tasks;

namespace Compass.SpeedLimit.Core.Utils
{
    public static class LocalStorageUtil
    {
        public static async Task<string> StoreAttachment(Stream stream, string folder, string name)
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            using (var file = File.Create(path))
            {
                await stream.CopyToAsync(file);
            }
            return path;
        }
    }
}
