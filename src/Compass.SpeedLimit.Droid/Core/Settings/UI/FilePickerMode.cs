/*
 * Selects whether a file picker chooses a single file or a directory.
 */
namespace Compass.SpeedLimit.Droid.Core.Settings.UI
{
    public enum FilePickerMode
    {
        File,
        Directory
    }
}
