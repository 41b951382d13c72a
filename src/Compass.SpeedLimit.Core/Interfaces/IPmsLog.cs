/*
 * Declares four log levels, each taking a tag and a message string.
 */
namespace Compass.SpeedLimit.Core.Interfaces
{
    public interface IPmsLog
    {
        void Error(string tag, string message);
        void Warn(string tag, string message);
        void Info(string tag, string message);
        void Debug(string tag, string message);
    }
}
