/*
 * A WPF page waits for an iOS device and moves on to Select_device in one of two ways: the user
 * clicks continue while libimobiledevice lists at least one device, or the library reports a
 * device-added event. On Loaded the page is pinned in a GCHandle and passed as user data when the
 * static callback is subscribed. The callback turns that pointer back into the page. Unloaded
 * unsubscribes and frees the handle, so Loaded and Unloaded must come in pairs.
 */
using iMobileDevice;
using iMobileDevice.iDevice;
using iMobileDevice.Plist;
using iMobileDevice.Lockdown;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Navigation;
using System;
using System.Windows.Controls;
using System.Reflection;

namespace supervisionUI
{
    public partial class Connect_your_device : Page
    {
        iDeviceError ideviceError;
        iMobileDevice.iDevice.IiDeviceApi ideviceAPI = LibiMobileDevice.Instance.iDevice;
        /// <summary>
        /// Holding the delegate in a field keeps it from being garbage collected while native code
        /// can still call it.
        /// </summary>
        iDeviceEventCallBack deviceEventcb = new iDeviceEventCallBack(deviceEventCallback);
        GCHandle pageHandle;
        public Connect_your_device()
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            InitializeComponent();
        }
        public void Connect_your_deviceLoaded(object sender, RoutedEventArgs e)
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            // The handle lets the static callback get back to this page; each Loaded subscribes
            // again with a new handle, which Unloaded frees.
            pageHandle = GCHandle.Alloc(this);
            ideviceError = ideviceAPI.idevice_event_subscribe(deviceEventcb, (IntPtr)pageHandle);
            if(ideviceError != iDeviceError.Success)
            {
                Logger.Log("Idevice event subscribe error:" + ideviceError, LogLevel.ERROR);
            }
        }

        public void Connect_your_deviceUnloaded(object sender, RoutedEventArgs e)
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            // Unsubscribing before the handle is freed means the callback is never handed a
            // pointer to a freed handle.
            ideviceError = ideviceAPI.idevice_event_unsubscribe();
            if (ideviceError != iDeviceError.Success)
            {
                Logger.Log("Idevice event subscribe error:" + ideviceError, LogLevel.ERROR);
            }
            // GCHandle.Free throws on a handle that was never allocated or was already freed, for
            // example when Unloaded runs without a matching Loaded.
            if (pageHandle.IsAllocated)
                pageHandle.Free();
        }

        private void button_continueclick(object sender, RoutedEventArgs e)
        {
            // First check if iPhone is connected or not
            IiDeviceApi iDevice = LibiMobileDevice.Instance.iDevice;
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            int count = 0;
            // The library writes the number of attached devices into count, so zero means nothing
            // is connected.
            iDevice.idevice_get_device_list(out var devices, ref count);
            Logger.Log("Count value:" + count, LogLevel.INFO);

            if (count == 0)
            {
                Logger.Log("No devices found", LogLevel.INFO);
                label_cyd.Content = "No devices found.Connect your device";
            }
            else
            {
                // Device connected
                NavigationService.Navigate(new Select_device(""));
            }
        }

        public static void deviceEventCallback(ref iDeviceEvent iDeviceEvent, IntPtr usrData)
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            Logger.Log("Event:" + iDeviceEvent.@event, LogLevel.INFO);
            // The user data is the pointer made from pageHandle in Connect_your_deviceLoaded, so
            // it turns back into this page.
            GCHandle gch = GCHandle.FromIntPtr(usrData);
            Connect_your_device cyd = (Connect_your_device)gch.Target;
            // Only Add events navigate; other event types are just logged.
            if (iDeviceEvent.@event == iDeviceEventType.Add)
            {
                // The library calls back on its own thread, while NavigationService belongs to the
                // UI thread, so the navigation is dispatched there.
                cyd.Dispatcher.Invoke(() =>
                {
                    cyd.NavigationService.Navigate(new Select_device(""));
                });
            }
        }
    }
}
