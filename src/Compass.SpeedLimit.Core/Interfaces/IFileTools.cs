/*
 * Contract for reading the bytes of an image at a path.
 */
namespace Compass.SpeedLimit.Core.Interfaces
{
    public interface IFileTools
    {
        byte[] GetImageBytes(string path);
    }
}
