// Stand-in for iMobileDevice.Lockdown: answers the lockdown values of a device folder.
using System;
using System.IO;
using Claunia.PropertyList;
using iMobileDevice.iDevice;
using iMobileDevice.Plist;

namespace iMobileDevice.Lockdown
{
    /// <summary>
    /// Answers lockdown calls from a device folder: a client handle keeps only the folder, and each
    /// value is parsed afresh from its plist.
    /// </summary>
    public enum LockdownError
    {
        Success = 0,
        InvalidConf = -2,
        PasswordProtected = -17,
        UserDeniedPairing = -18,
        PairingDialogResponsePending = -19,
        InvalidHostId = -21
    }

    public class LockdownClientHandle : IDisposable
    {
        public static LockdownClientHandle Zero { get; } = new LockdownClientHandle(null);
        internal string Folder { get; }

        internal LockdownClientHandle(string folder) => Folder = folder;

        public void Dispose() { }
    }

    public class LockdownPairRecordHandle
    {
        public static LockdownPairRecordHandle Zero { get; } = new LockdownPairRecordHandle();
    }

    public interface ILockdownApi
    {
        LockdownError lockdownd_client_new(iDeviceHandle device, out LockdownClientHandle client, string label);
        LockdownError lockdownd_client_new_with_handshake(iDeviceHandle device, out LockdownClientHandle client, string label);
        LockdownError lockdownd_query_type(LockdownClientHandle client, out string type);
        LockdownError lockdownd_pair(LockdownClientHandle client, LockdownPairRecordHandle pairRecord);
        LockdownError lockdownd_get_device_name(LockdownClientHandle client, out string deviceName);
        LockdownError lockdownd_get_value(LockdownClientHandle client, string domain, string key, out PlistHandle value);
    }

    class LockdownApi : ILockdownApi
    {
        public LockdownError lockdownd_client_new(iDeviceHandle device, out LockdownClientHandle client, string label)
        {
            client = device?.Folder != null && Directory.Exists(device.Folder) ? new LockdownClientHandle(device.Folder) : LockdownClientHandle.Zero;
            return client.Folder == null ? LockdownError.InvalidConf : LockdownError.Success;
        }

        /// <summary>
        /// Does no handshake and answers as lockdownd_client_new, unlike libimobiledevice, where
        /// the handshake validates the pairing, starts a session and can fail.
        /// </summary>
        public LockdownError lockdownd_client_new_with_handshake(iDeviceHandle device, out LockdownClientHandle client, string label) =>
            lockdownd_client_new(device, out client, label);

        public LockdownError lockdownd_query_type(LockdownClientHandle client, out string type)
        {
            type = "com.apple.mobile.lockdown";
            return LockdownError.Success;
        }

        /// <summary>
        /// Always succeeds without pairing, whereas in libimobiledevice pairing can fail, for
        /// instance when the user denies it.
        /// </summary>
        public LockdownError lockdownd_pair(LockdownClientHandle client, LockdownPairRecordHandle pairRecord) => LockdownError.Success;

        public LockdownError lockdownd_get_device_name(LockdownClientHandle client, out string deviceName)
        {
            LockdownError error = lockdownd_get_value(client, null, "DeviceName", out PlistHandle value);
            deviceName = value.Value?.ToString();
            return error;
        }

        /// <summary>
        /// A value of Lockdown.plist, at the top level or in the domain's dictionary. The
        /// supervision state is read from the device's CloudConfigurationDetails.plist.
        /// </summary>
        public LockdownError lockdownd_get_value(LockdownClientHandle client, string domain, string key, out PlistHandle value)
        {
            value = PlistHandle.Zero;
            if (client?.Folder == null || !Directory.Exists(client.Folder))
                return LockdownError.InvalidConf;
            NSObject found;
            if (domain == "com.apple.mobile.chaperone" && key == "DeviceIsChaperoned")
            {
                string cloud = Path.Combine(client.Folder, "CloudConfigurationDetails.plist");
                found = File.Exists(cloud) ? ((NSDictionary)PropertyListParser.Parse(cloud)).ObjectForKey("IsSupervised") : null;
                found = found ?? new NSNumber(false);
            }
            else
            {
                NSDictionary values = (NSDictionary)PropertyListParser.Parse(Path.Combine(client.Folder, "Lockdown.plist"));
                found = (domain == null ? values : values.ObjectForKey(domain) as NSDictionary)?.ObjectForKey(key);
            }
            if (found == null)
                return LockdownError.InvalidConf;
            value = new PlistHandle(found);
            return LockdownError.Success;
        }
    }
}
