// Stand-in for iMobileDevice.iDevice: lists the device folders and reports them coming and going.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace iMobileDevice.iDevice
{
    /// <summary>
    /// Lists the folders under IDEVICE_STANDIN_DIR as UDIDs in sorted order. Subscribing polls them
    /// on a timer every 200 ms and compares each scan with the last, calling back Add for each new
    /// folder and Remove for each vanished one; libimobiledevice is told of such changes by usbmuxd
    /// instead.
    /// </summary>
    public enum iDeviceError
    {
        Success = 0,
        NoDevice = -3
    }

    public enum iDeviceEventType
    {
        Add = 1,
        Remove = 2
    }

    public struct iDeviceEvent
    {
        public iDeviceEventType @event;
        public string udid;
    }

    public delegate void iDeviceEventCallBack(ref iDeviceEvent e, IntPtr userData);

    public class iDeviceHandle : IDisposable
    {
        internal string Folder { get; }

        internal iDeviceHandle(string folder) => Folder = folder;

        public void Dispose() { }
    }

    public interface IiDeviceApi
    {
        iDeviceError idevice_get_device_list(out ReadOnlyCollection<string> devices, ref int count);
        iDeviceError idevice_new(out iDeviceHandle device, string udid);
        iDeviceError idevice_event_subscribe(iDeviceEventCallBack callBack, IntPtr userData);
        iDeviceError idevice_event_unsubscribe();
    }

    class iDeviceApi : IiDeviceApi
    {
        Timer watcher;

        static List<string> Udids()
        {
            string root = Environment.GetEnvironmentVariable("IDEVICE_STANDIN_DIR");
            return root == null || !Directory.Exists(root) ? new List<string>()
                : Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(u => u).ToList();
        }

        public iDeviceError idevice_get_device_list(out ReadOnlyCollection<string> devices, ref int count)
        {
            devices = Udids().AsReadOnly();
            count = devices.Count;
            return iDeviceError.Success;
        }

        public iDeviceError idevice_new(out iDeviceHandle device, string udid)
        {
            string folder = LibiMobileDevice.DeviceFolder(udid);
            device = folder == null ? null : new iDeviceHandle(folder);
            return folder == null ? iDeviceError.NoDevice : iDeviceError.Success;
        }

        /// <summary>Polls the device folders and calls back with Add or Remove for each change.</summary>
        public iDeviceError idevice_event_subscribe(iDeviceEventCallBack callBack, IntPtr userData)
        {
            idevice_event_unsubscribe();
            List<string> known = Udids();
            watcher = new Timer(_ =>
            {
                List<string> now = Udids();
                foreach (var change in now.Except(known).Select(u => (u, iDeviceEventType.Add))
                    .Concat(known.Except(now).Select(u => (u, iDeviceEventType.Remove))))
                {
                    iDeviceEvent e = new iDeviceEvent { udid = change.u, @event = change.Item2 };
                    callBack(ref e, userData);
                }
                known = now;
            }, null, 200, 200);
            return iDeviceError.Success;
        }

        public iDeviceError idevice_event_unsubscribe()
        {
            watcher?.Dispose();
            watcher = null;
            return iDeviceError.Success;
        }
    }
}
