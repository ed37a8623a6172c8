// Stand-in for libimobiledevice's idevicebackup2 tool, which needs a real device. It works on the
// device folders of the iMobileDevice stand-in (under IDEVICE_STANDIN_DIR) and backs up and
// restores only the device's CloudConfigurationDetails.plist, where a real backup keeps it.
//   idevicebackup2 -u UDID backup --full DIR
//   idevicebackup2 -u UDID restore --system --reboot DIR
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace idevicebackup2
{
    /// <summary>
    /// Takes the value after -u, the first backup or restore word, and the last argument as the
    /// backup folder. It ignores --full, --system and --reboot, and unlike the real tool it reboots
    /// nothing.
    /// </summary>
    class Program
    {
        const string CloudConfigurationDetails = "SysSharedContainerDomain-systemgroup.com.apple.configurationprofiles-Library/ConfigurationProfiles/CloudConfigurationDetails.plist";

        static int Main(string[] args)
        {
            int u = Array.IndexOf(args, "-u");
            string udid = u >= 0 && u + 1 < args.Length ? args[u + 1] : null;
            string command = args.FirstOrDefault(a => a == "backup" || a == "restore");
            if (udid == null || command == null || args.Length < 4)
                return Fail("Usage: idevicebackup2 -u UDID backup --full DIR | restore --system --reboot DIR");
            Console.WriteLine("Backup directory is \"" + args[args.Length - 1] + "\"");
            string root = Environment.GetEnvironmentVariable("IDEVICE_STANDIN_DIR");
            string device = root == null ? null : Path.Combine(root, udid);
            if (device == null || !Directory.Exists(device))
                return Fail("ERROR: Device " + udid + " not found");

            string hash = BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(CloudConfigurationDetails))).Replace("-", "").ToLower();
            string backup = Path.Combine(args[args.Length - 1], udid, hash.Substring(0, 2), hash);
            string onDevice = Path.Combine(device, "CloudConfigurationDetails.plist");
            if (command == "backup")
            {
                Console.WriteLine("Starting backup...");
                Directory.CreateDirectory(Path.GetDirectoryName(backup));
                if (File.Exists(onDevice))
                    File.Copy(onDevice, backup, true);
                Console.WriteLine("Backup Successful.");
            }
            else
            {
                Console.WriteLine("Starting Restore...");
                if (!File.Exists(backup))
                    return Fail("ERROR: No backup of " + udid + " in " + args[args.Length - 1]);
                File.Copy(backup, onDevice, true);
                Console.WriteLine("Restore Successful.");
                Console.WriteLine("The device will now reboot.");
            }
            return 0;
        }

        static int Fail(string message)
        {
            Console.WriteLine(message);
            return 1;
        }
    }
}
