/*
 * Tests the device library against device folders built on disk. The DeviceFolders class fixture
 * creates one temporary root for the whole test class and publishes its path in a process-wide
 * environment variable. Each Add call writes one device's property lists and returns its UDID.
 * Because the root is shared and other tests keep adding devices, each test looks up only the
 * UDIDs it created itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Claunia.PropertyList;
using supervisionUI.Extensions;
using supervisionUI.IMobileDevice;
using supervisionUI.IMobileDevice.Models;
using Xunit;

namespace Tests
{
    /// <summary>Device folders for the iMobileDevice and idevicebackup2 stand-ins.</summary>
    public class DeviceFolders : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "devices-" + Guid.NewGuid().ToString("N"));

        public DeviceFolders()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("IDEVICE_STANDIN_DIR", Root);
        }

        public string Add(string name, string deviceClass, bool supervised)
        {
            string udid = Guid.NewGuid().ToString("N");
            // The folder is built under a dot-prefixed name and renamed at the end, so the
            // UDID-named folder only appears once both plist files are in it.
            string folder = Path.Combine(Root, "." + udid);
            Directory.CreateDirectory(folder);
            // WillEncrypt copies the supervised flag, so tests expect BackupIsEncrypted to equal
            // IsSupervised. ProductType joins the class with "15,2", so "iPhone" gives
            // "iPhone15,2".
            NSDictionary lockdown = new NSDictionary
            {
                { "DeviceName", name }, { "DeviceClass", deviceClass }, { "ProductVersion", "17.1" }, { "ProductType", deviceClass + "15,2" },
                { "BuildVersion", "21B74" }, { "SerialNumber", "SN-" + name },
                { "com.apple.mobile.battery", new NSDictionary { { "BatteryCurrentCapacity", 80 } } },
                { "com.apple.fmip", new NSDictionary { { "IsAssociated", false } } },
                { "com.apple.mobile.backup", new NSDictionary { { "WillEncrypt", supervised } } }
            };
            PropertyListParser.SaveAsXml(lockdown, new FileInfo(Path.Combine(folder, "Lockdown.plist")));
            // The supervision flag is saved as a binary plist while Lockdown.plist is XML, so the
            // lookups read both formats.
            PropertyListParser.SaveAsBinary(new NSDictionary { { "IsSupervised", supervised } }, new FileInfo(Path.Combine(folder, "CloudConfigurationDetails.plist")));
            Directory.Move(folder, Path.Combine(Root, udid));
            return udid;
        }

        /// <summary>
        /// The recursive delete removes the root together with every device folder added during the
        /// class's tests.
        /// </summary>
        public void Dispose() => Directory.Delete(Root, true);
    }

    public class IMobileDeviceTests : IClassFixture<DeviceFolders>
    {
        readonly DeviceFolders folders;

        public IMobileDeviceTests(DeviceFolders folders) => this.folders = folders;

        [Fact]
        public void ListsTheDevicesWithTheirValues()
        {
            string phone = folders.Add("Ann's iPhone", "iPhone", false), pad = folders.Add("Ben's iPad", "iPad", true);
            // The list is filtered to the two new UDIDs because the shared root may hold devices
            // from other tests. Sorting by name puts the phone before the pad, which the
            // index-based asserts below depend on.
            var devices = IMobileDevice.Instance.GetDeviceList().Where(d => d.UniqueDeviceID == phone || d.UniqueDeviceID == pad).OrderBy(d => d.Name).ToList();
            Assert.Equal(new[] { "Ann's iPhone", "Ben's iPad" }, devices.Select(d => d.Name));
            Assert.Equal(new[] { IDeviceType.iPhone, IDeviceType.iPad }, devices.Select(d => d.DeviceType).ToArray());
            Assert.Equal(new[] { false, true }, devices.Select(d => d.IsSupervised));
            Assert.Equal(new[] { false, true }, devices.Select(d => d.BackupIsEncrypted));
            Assert.All(devices, d => Assert.False(d.FindMyIPhoneEnabled));
            Assert.Equal("17.1", devices[0].ProductVersion);
            Assert.Equal("iPhone15,2", devices[0].ProductType);
            Assert.Equal("21B74", devices[0].BuildVersion);
            Assert.Equal("SN-Ann's iPhone", devices[0].SerialNumber);
        }

        [Fact]
        public void UnknownUdidGivesNull()
        {
            Assert.Null(IMobileDevice.Instance.GetDeviceInfoForUdid("no-such-device"));
        }

        [Fact]
        public void DeviceEventIsRaisedWhenADeviceAppears()
        {
            using (ManualResetEventSlim added = new ManualResetEventSlim())
            {
                // Only DeviceAdd signals; any other event kind is ignored.
                EventHandler<IDeviceEvent> handler = (sender, e) => { if (e == IDeviceEvent.DeviceAdd) added.Set(); };
                IMobileDevice.Instance.DeviceEvent += handler;
                try
                {
                    folders.Add("New iPhone", "iPhone", false);
                    // Wait returns false after 10 seconds without a signal, which fails the
                    // assert.
                    Assert.True(added.Wait(TimeSpan.FromSeconds(10)));
                }
                finally
                {
                    // Unsubscribing in finally keeps the handler off the shared Instance even when
                    // the assert throws.
                    IMobileDevice.Instance.DeviceEvent -= handler;
                }
            }
        }

        [Fact]
        public async Task DoSuperviseAsyncSupervisesTheDevice()
        {
            IDevice device = IMobileDevice.Instance.GetDeviceInfoForUdid(folders.Add("Kid's iPhone", "iPhone", false));
            Assert.False(device.IsSupervised);
            IMobileDeviceResult result = await IMobileDevice.Instance.DoSuperviseAsync(device);
            Assert.True(result.IsSuccess, result.Message);
            // The device is read again by UDID, so the check uses the supervision state on disk
            // rather than the object passed in.
            Assert.True(IMobileDevice.Instance.GetDeviceInfoForUdid(device.UniqueDeviceID).IsSupervised);
        }

        [Fact]
        public async Task FailingBackupGivesTheToolsError()
        {
            // This UDID has no folder under the root, so supervising it fails.
            IDevice gone = new IDevice("gone-device", "Gone", IDeviceType.iPhone, IDeviceConnectionType.USB, "17.1", "iPhone15,2", "21B74", "SN", false, false, false, false);
            IMobileDeviceResult result = await IMobileDevice.Instance.DoSuperviseAsync(gone);
            Assert.False(result.IsSuccess);
            Assert.Contains("Backup", result.Message);
            // The message must name the Backup step and carry the tool's error text. The line
            // below shows that GetNonEmptyLastLine skips trailing blank lines and returns the
            // error line.
            Assert.Contains("ERROR: Device gone-device not found", result.Message);
            Assert.Equal("ERROR: Device gone-device not found", "ERROR: Device gone-device not found\n\n".GetNonEmptyLastLine());
        }
    }
}
