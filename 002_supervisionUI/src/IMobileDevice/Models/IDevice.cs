using System.Xml.Serialization;
namespace supervisionUI.IMobileDevice.Models
{
    /// <summary>
    /// Device snapshot set once in the constructor. Only IsMDMProfileInstalled has a setter, and it
    /// is private.
    /// </summary>
    public class IDevice
    {
        /// <summary>
        /// Name of iOS device chosen by user.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Serial ID assigned by vendor.
        /// </summary>
        public string UniqueDeviceID { get; }

        /// <summary>
        /// Device type
        /// </summary>
        public IDeviceType DeviceType { get; }

        /// <summary>
        /// Type of connection, USB or WiFi.
        /// </summary>
        public IDeviceConnectionType ConnectionType { get; }

        /// <summary>
        /// iOS version
        /// </summary>
        public string ProductVersion { get; }

        public string ProductType { get; }

        /// <summary>
        /// Build version of iOS
        /// </summary>
        public string BuildVersion { get; }

        /// <summary>
        /// Device vendor provided serial number. Can be null. Use UDID in case of null value.
        /// </summary>
        public string SerialNumber { get; }

        /// <summary>
        /// Flag telling about backup encryption status.
        /// True if backup encrypted else false.
        /// </summary>
        public bool BackupIsEncrypted { get; }

        /// <summary>
        /// True if device is supervised else false.
        /// </summary>
        public bool IsSupervised { get; }

        /// <summary>
        /// True if iPhone's find my iPhone option enabled else false.
        /// Find my iPhone should be disabled for supervision.
        /// </summary>
        public bool FindMyIPhoneEnabled { get; }

        /// <summary>
        /// True if MDM profile exist on device else false.
        /// </summary>
        public bool IsMDMProfileInstalled { get; private set; }

        /// <summary>
        /// Parameter order differs from property order: udid comes first, and findMyIPhoneEnabled
        /// comes before isSupervised. Positional callers must keep that order, because swapped
        /// bools still compile.
        /// </summary>
        public IDevice(string udid, string name, IDeviceType deviceType, IDeviceConnectionType connectionType, string productVersion,
            string productType, string buildVersion, string serialNumber, bool backupIsEncrypted, 
            bool findMyIPhoneEnabled, bool isSupervised, bool isMDMProfileInstalled)
        {
            UniqueDeviceID = udid;
            Name = name;
            DeviceType = deviceType;
            ConnectionType = connectionType;
            ProductVersion = productVersion;
            ProductType = productType;
            BuildVersion = buildVersion;
            SerialNumber = serialNumber;
            IsSupervised = isSupervised;
            BackupIsEncrypted = backupIsEncrypted;
            FindMyIPhoneEnabled = findMyIPhoneEnabled;
            IsMDMProfileInstalled = isMDMProfileInstalled;
        }

        /// <summary>
        /// Gives a one-line summary in braces for logs. ProductVersion is not included.
        /// </summary>
        public override string ToString()
        {
            return $"{{Name:{Name}, UniqueDeviceId:{UniqueDeviceID}, DeviceType:{DeviceType}, " +
                   $"ConnectionType:{ConnectionType}, SerialNumber:{SerialNumber}, ProductType:{ProductType}, " +
                   $"BuildVersion:{BuildVersion}, BackupIsEncrypted:{BackupIsEncrypted}, IsSupervised:{IsSupervised}, " +
                   $"FindMyIPhoneEnabled:{FindMyIPhoneEnabled}, IsMDMProfileInstalled:{IsMDMProfileInstalled} }}";
        }
    }
}
