// Stand-in for the iMobileDevice-net binding of libimobiledevice and for the device behind it,
// which can't be had here. Each device is a folder, named by its UDID, under the directory that
// the environment variable IDEVICE_STANDIN_DIR names. A folder holds Lockdown.plist, the device's
// lockdown values (DeviceName, DeviceClass, ... and one dictionary for each domain), and the
// device's CloudConfigurationDetails.plist.
using System;
using System.IO;

namespace iMobileDevice
{
    public class LibiMobileDevice
    {
        public static LibiMobileDevice Instance { get; } = new LibiMobileDevice();

        public iDevice.IiDeviceApi iDevice { get; } = new iDevice.iDeviceApi();
        public Lockdown.ILockdownApi Lockdown { get; } = new Lockdown.LockdownApi();
        public Plist.IPlistApi Plist { get; } = new Plist.PlistApi();

        /// <summary>The folder of the device with this UDID, or null when no such device is connected.</summary>
        internal static string DeviceFolder(string udid)
        {
            string root = Environment.GetEnvironmentVariable("IDEVICE_STANDIN_DIR");
            if (root == null || string.IsNullOrEmpty(udid) || udid.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return null;
            string folder = Path.Combine(root, udid);
            return Directory.Exists(folder) ? folder : null;
        }
    }
}
