/*
 * Lists the connected Apple devices, lets the user pick one and runs a sequence of checks on it
 * before moving to the supervision page. Device discovery runs through loadDevicesWorker, which
 * marshals listingDevices onto the UI thread to rebuild the shared MainWindow.devices map (UDID to
 * name) and the list box. It can then auto-select a preselected UDID and start CheckDetailsWorker.
 * CheckDetailsWorker marshals checkingConditions onto the UI thread, where it checks pairing,
 * supervision status, battery, Find My association and device class, and navigates to the matching
 * page. Plug and unplug events arrive through a static native callback that reaches this page
 * through a GCHandle allocated on Loaded and freed on Unloaded. isCheckDetails makes the check run
 * again when the page is shown again after the trust or Find My screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

using iMobileDevice.iDevice;
using iMobileDevice.Lockdown;
using iMobileDevice.Plist;
using iMobileDevice;
using System.Collections.ObjectModel;

namespace supervisionUI
{
    /// <summary>
    /// Interaction logic for Select_device.xaml
    /// </summary>
    public partial class Select_device : Page
    {
        /// <summary>
        /// UDID to select and check automatically after the next device load; an empty string means
        /// no automatic selection, and the reload button sets it back to empty.
        /// </summary>
        private string deviceUDID;
        /// <summary>
        /// Stamped at the start of each device load; button_click_reload compares against it to
        /// ignore reloads within one second of the previous one.
        /// </summary>
        private DateTime lastReloadTime;
        /// <summary>
        /// Set when checkingConditions navigates to the trust or Find My screen, so the next Loaded
        /// event reruns the check once and then clears the flag.
        /// </summary>
        private bool isCheckDetails;
        /// <summary>
        /// Result of the most recent event subscribe or unsubscribe call.
        /// </summary>
        private iDeviceError ideviceError;

        /// <summary>
        /// A device is listed only if its DeviceClass contains one of these strings, e.g. "iPad"
        /// passes while any other class is skipped.
        /// </summary>
        private string[] devicearray = {"iPhone","iPod","iPad"};

        private BackgroundWorker CheckDetailsWorker = new BackgroundWorker();
        private BackgroundWorker loadDevicesWorker = new BackgroundWorker();

        /// <summary>
        /// Keeping the delegate in a field keeps it reachable for as long as the page lives, so the
        /// native library's reference to it does not outlive the managed object.
        /// </summary>
        private iDeviceEventCallBack deviceCallback = new iDeviceEventCallBack(deviceEventCallback);
        /// <summary>
        /// Holds this page for the native callback; allocated in Select_devicePageLoaded and freed
        /// in Select_devicePageUnloaded.
        /// </summary>
        private GCHandle pageHandle;

        /// <summary>
        /// Entry points into the native device, lockdown and plist APIs, all taken from the
        /// library's shared instance.
        /// </summary>
        private IiDeviceApi idevice = iMobileDevice.LibiMobileDevice.Instance.iDevice;
        private ILockdownApi lockdown = iMobileDevice.LibiMobileDevice.Instance.Lockdown;
        private IPlistApi plist = iMobileDevice.LibiMobileDevice.Instance.Plist;
        



        /// <summary>
        /// The first device load starts here, before the page is loaded; if deviceSelected names a
        /// connected device, that load also selects it and starts the detail check.
        /// </summary>
        public Select_device(String deviceSelected = "")
        {
            this.deviceUDID = deviceSelected;
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            isCheckDetails = false;
            InitializeComponent();
            CheckDetailsWorker.DoWork += CheckDetailsWorker_DoWork;
            loadDevicesWorker.DoWork += loadDevicesWorker_DoWork;
            if (!loadDevicesWorker.IsBusy)
            {
                
                loadDevicesWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Builds one list entry with a fixed layout that other methods depend on: the StackPanel's
        /// child 0 is a Grid holding the Ellipse at index 0 and the device image at index 1, and
        /// child 1 is the TextBlock with the device name. The selection handler, checkingConditions
        /// and loadDevicesWorker_DoWork find items by casting through exactly these indexes.
        /// </summary>
        public void add_listbox_item(String name,String type) {
            StackPanel devicelist = new StackPanel();
            devicelist.Cursor = Cursors.Hand;
            Grid grid1 = new Grid();

            Ellipse ellpse1 = new Ellipse();
            ellpse1.Height = 100;
            ellpse1.Width = 100;
            // Light grey is the unselected colour; listboxitem_selectionchanged swaps it for teal
            // on the selected item.
            ellpse1.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(240, 240, 240));
            grid1.Children.Add(ellpse1);


            Image image = new Image();
                // The image is chosen by substring of the device class: "iPad" is tested before
                // "iPhone", and any other value, including "iPod", gets the iPod picture.
                if (type.Contains("iPad"))
                {
                   
                    image.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/i-pad-device.png", UriKind.Relative));

                    image.Height = 59;
                    image.Width = 40;
                }
                else if (type.Contains("iPhone"))
                {
                    image.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/iphone-device.png", UriKind.Relative));
                    image.Height = 63;
                    image.Width = 32;
                }
                else
                {
                    image.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/i-pod-small.png", UriKind.Relative));
                    image.Height = 65;
                    image.Width = 31;
                }
                
            grid1.Children.Add(image);
            
            // checkingConditions and loadDevicesWorker_DoWork match this text against the names in
            // MainWindow.devices to recover the UDID, so it must hold the name exactly as stored
            // there.
            TextBlock deviceName = new TextBlock();
            deviceName.Height = 40;
            deviceName.Width = 100;
            deviceName.Margin = new Thickness(0, 10, 0, 0);
            deviceName.TextAlignment = TextAlignment.Center;
            deviceName.Padding = new Thickness(0);
            deviceName.Foreground = new SolidColorBrush(Color.FromRgb(85, 85, 85));
            deviceName.TextWrapping = TextWrapping.Wrap;
            deviceName.Text = name;
          

            Label labelDevice = new Label();
            labelDevice.Content = name;
            labelDevice.Height = 20;
            labelDevice.Width = 100;
            labelDevice.Margin = new Thickness(0, 10, 0, 0);
            labelDevice.Foreground = new SolidColorBrush(Color.FromRgb(85, 85, 85));
            labelDevice.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            labelDevice.Padding = new Thickness(0);
            
            devicelist.Children.Add(grid1);
            devicelist.Children.Add(deviceName);

            // Items are added in the order listingDevices walks the device list, so index 0 is the
            // first listed device.
            listbox_devices.Items.Add(devicelist);
        }

        private void listboxitem_selectionchanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            Logger.Log("listbox items count:" + listbox_devices.Items.Count, LogLevel.INFO);
            Logger.Log("Selected item:" + listbox_devices.SelectedIndex, LogLevel.INFO);
            // Recolours every entry on each change: only the entry at SelectedIndex turns teal,
            // and when SelectedIndex is -1 every entry goes back to grey.
            for (int i = 0; i < listbox_devices.Items.Count; i++)
            {
                Ellipse ellipse1 = (Ellipse)((Grid)((StackPanel)listbox_devices.Items[i]).Children[0]).Children[0];
                
                
                if (i == listbox_devices.SelectedIndex)
                {
                    ellipse1.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 205, 166));
                }
                else{
                    ellipse1.Fill = new SolidColorBrush(Color.FromRgb(240, 240, 240));
                }
            }
            // Hiding the status label clears any message left from checking the previously
            // selected device.
            label_supervised.Visibility = Visibility.Hidden;
        }
        public void button_continue_clicked(object sender, RoutedEventArgs e)
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            // A click while a check is still running is only logged, so at most one check runs at
            // a time.
            if (!CheckDetailsWorker.IsBusy)
            {
                this.label_supervised.Content = "Checking Device Details..";
                label_supervised.Visibility = Visibility.Visible;
                this.Dispatcher.Invoke((Action)(() =>
                {

                    CheckDetailsWorker.RunWorkerAsync();
                }));
            }
            else
            {
                Logger.Log("CheckDetailsWorkerBusy Already loaded", LogLevel.INFO);
            }
        }

        private void button_click_reload(object sender, RoutedEventArgs e)
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            // Clearing the preselected UDID means a manual reload only lists devices and does not
            // start a check by itself.
            this.deviceUDID = "";
            Logger.Log("Difference in reload time:" + DateTime.Now.Subtract(lastReloadTime).Seconds, LogLevel.INFO);
            // Reloads are throttled by the load start time: a click 0.4 s after the last load
            // began is ignored, and one 1.5 s after starts a new load if none is running.
            if(DateTime.Now.Subtract(lastReloadTime).TotalSeconds > 1)
            {
                if (!loadDevicesWorker.IsBusy)
                {
                    loadDevicesWorker.RunWorkerAsync();
                }
            }
        }

        
        private void Select_devicePageLoaded(object sender, RoutedEventArgs e)
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            // Returning from the trust or Find My screen brings the page back with isCheckDetails
            // set, and the check for the selected device reruns without another click.
            if (isCheckDetails)
            {
                isCheckDetails = false;
                Logger.Log("Select_device Already initialized", LogLevel.INFO);
                if (!CheckDetailsWorker.IsBusy)
                {
                    label_supervised.Content = "Checking Device Details..";
                    label_supervised.Visibility = Visibility.Visible;
                    CheckDetailsWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.Log("CheckDetailsWorkerBusy", LogLevel.INFO);
                }
            }
            else
            {
                Logger.Log("isCheckDetails False", LogLevel.INFO);
            }
            // The static callback gets this page back from usrData through this handle, so the
            // handle has to stay allocated for as long as the subscription can fire; Unloaded
            // frees it.
            pageHandle = GCHandle.Alloc(this);
            IntPtr iDeviceEventCallBackSelf = GCHandle.ToIntPtr(pageHandle);
            ideviceError = idevice.idevice_event_subscribe(deviceCallback, iDeviceEventCallBackSelf);
            if(ideviceError != iDeviceError.Success)
            {
                Logger.Log("idevice_event_subscribe error", LogLevel.ERROR);
            }

        }

        
        
        
        /// <summary>
        /// The worker thread does nothing but post checkingConditions to the UI thread at
        /// Background priority and block until it finishes. The method reads the list box, sets
        /// labels and navigates, so it has to run on the dispatcher thread.
        /// </summary>
        private void CheckDetailsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            this.Dispatcher.Invoke((Action)(() => {

                checkingConditions();
                
            }), DispatcherPriority.Background);
            Logger.Log("Dispatcher came out",LogLevel.INFO);
        }

        /// <summary>
        /// Runs a fixed sequence on the UI thread and stops at the first step that decides the
        /// outcome. It finds the UDID for the selected name, pairs the device if needed and opens a
        /// handshake session. It then reads the supervision flag, the battery level, the Find My
        /// association and the device class, and goes to the supervision page only if all of them
        /// pass.
        /// </summary>
        private void checkingConditions()
        {

            Mouse.OverrideCursor = Cursors.AppStarting;
            LockdownError lockdownError;
            iDeviceError ideviceError;
            string deviceUDID = null;
            iDeviceHandle phoneDevice = null;
            LockdownClientHandle phoneClient = null;
            PlistHandle idevicePlistResource = null;
            // With nothing selected the method stops here and asks for a selection, before any
            // device handle is opened.
            if (listbox_devices.SelectedItem == null)
            {

                Logger.Log("No items selected", LogLevel.INFO);
                this.label_supervised.Content = "Please select the device to be supervised";
                label_supervised.Visibility = Visibility.Visible;
                Mouse.OverrideCursor = Cursors.Arrow;
                return;
            }
            Mouse.OverrideCursor = Cursors.AppStarting;
            TextBlock deviceNameTextblock = (TextBlock)((StackPanel)listbox_devices.SelectedItem).Children[1];
            // Reverse lookup by display name: the first dictionary entry whose name equals the
            // selected text supplies the UDID, and it stays null if no name matches.
            foreach (KeyValuePair<string, string> kvp in MainWindow.devices)
            {
                if (kvp.Value == deviceNameTextblock.Text)
                {
                    deviceUDID = kvp.Key;
                    break;
                }
            }
            Logger.Log("Selected device's UDID:" + deviceUDID, LogLevel.INFO);

            ideviceError = idevice.idevice_new(out phoneDevice, deviceUDID);
            this.Dispatcher.Invoke(new Action(() => {
            }));
            // Only NoDevice ends the check here; any other idevice_new error is logged and the
            // lockdown steps still run.
            if (ideviceError != iDeviceError.Success)
            {
                Logger.Log("iDevice error:" + ideviceError, LogLevel.ERROR);
                if(ideviceError == iDeviceError.NoDevice)
                {
                    this.label_supervised.Content = "Device Disconnected";
                    label_supervised.Visibility = Visibility.Visible;
                    label_supervised.Foreground = System.Windows.Media.Brushes.Red;
                    Mouse.OverrideCursor = Cursors.Arrow;
                    return;
                }
            }

            try
            {
                    // This first client is used only to query the service type and pair.
                    // It is released before the handshake session below takes its place.
                    if (lockdown.lockdownd_client_new(phoneDevice, out phoneClient, "devicePair") != LockdownError.Success)
                    {
                        Logger.Log("lockdown client new error", LogLevel.ERROR);
                    }
                    else
                    {
                        string type;
                        // Pairing is attempted only when the service answers with the lockdown
                        // type; any other answer is logged and the flow goes on to the handshake.
                        lockdownError = lockdown.lockdownd_query_type(phoneClient, out type);
                        this.Dispatcher.Invoke((Action)(() => {
                            
                        }), DispatcherPriority.Background);
                        if (lockdownError != LockdownError.Success)
                        {
                            Logger.Log("lockdown query type error:" + lockdownError, LogLevel.ERROR);
                        }
                        else
                        {
                            if (type.Equals("com.apple.mobile.lockdown"))
                            {
                                // Passes no pair record to the pair call.
                                lockdownError = lockdown.lockdownd_pair(phoneClient, LockdownPairRecordHandle.Zero);
                                this.Dispatcher.Invoke((Action)(() => {
                                    
                                }), DispatcherPriority.Background);
                                if (lockdownError != LockdownError.Success)
                                {
                                    Logger.Log("lockdownd pair error:" + lockdownError, LogLevel.ERROR);
                                    // Each pairing failure leaves a message and ends the check.
                                    // PairingDialogResponsePending also opens the trust screen and
                                    // sets isCheckDetails, so the check repeats when this page is
                                    // shown again.
                                    switch (lockdownError)
                                    {
                                        case LockdownError.PairingDialogResponsePending:
                                            this.label_supervised.Content = "Check Trust Notification on " + MainWindow.devices[deviceUDID];
                                            this.label_supervised.Visibility = Visibility.Visible;
                                            label_supervised.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 65, 57));
                                            NavigationService.Navigate(new trustNotificationScreen(deviceUDID));
                                            isCheckDetails = true;
                                            break;
                                        case LockdownError.UserDeniedPairing:
                                            this.label_supervised.Content = "Pairing Denied for " + MainWindow.devices[deviceUDID] +". Reconnect and reload";
                                            this.label_supervised.Visibility = Visibility.Visible;
                                            label_supervised.Foreground = System.Windows.Media.Brushes.Red;
                                            break;
                                        case LockdownError.PasswordProtected:
                                            this.label_supervised.Content = "Unlock " + MainWindow.devices[deviceUDID] + " and continue";
                                            this.label_supervised.Visibility = Visibility.Visible;
                                            label_supervised.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 65, 57));
                                            break;
                                        case LockdownError.InvalidHostId:
                                            this.label_supervised.Content = "Please disconnect and reconnect " + MainWindow.devices[deviceUDID]+"";
                                            this.label_supervised.Visibility = Visibility.Visible;
                                            label_supervised.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 65, 57));
                                            break;
                                        default:
                                            this.label_supervised.Content = MainWindow.devices[deviceUDID] + " pairing error " + lockdownError;
                                            this.label_supervised.Visibility = Visibility.Visible;
                                            label_supervised.Foreground = System.Windows.Media.Brushes.Red;
                                            break;
                                    }
                                    Mouse.OverrideCursor = Cursors.Arrow;
                                    return;

                                }

                            }
                            else
                            {
                                Logger.Log("Query type request returned:" + type, LogLevel.WARNING);
                            }

                        }

                    }



                    phoneClient?.Dispose();
                    // The second client is opened with a handshake. InvalidConf and InvalidHostId
                    // here are reported as a pending trust prompt, and any other failure as a
                    // communication error.
                    lockdownError = lockdown.lockdownd_client_new_with_handshake(phoneDevice, out phoneClient, "VALTEDOR");
                    if (lockdownError != LockdownError.Success)
                    {
                        Logger.Log("Lockdown error:" + lockdownError, LogLevel.ERROR);
                        if (lockdownError == LockdownError.InvalidConf || lockdownError == LockdownError.InvalidHostId)
                        {
                            this.label_supervised.Content = "Check Trust Notification on " + MainWindow.devices[deviceUDID];
                            this.label_supervised.Visibility = Visibility.Visible;
                            label_supervised.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 65, 57));
                        }
                        else
                        {
                            Logger.Log("Unexpected error happened", LogLevel.ERROR);
                            this.label_supervised.Content = "Can't able to communicate with " + MainWindow.devices[deviceUDID] + ". Try after some time";
                            this.label_supervised.Visibility = Visibility.Visible;
                            label_supervised.Foreground = System.Windows.Media.Brushes.Red;
                        }
                        Mouse.OverrideCursor = Cursors.Arrow;
                        return;
                    }
                    // Reads the supervision flag from the chaperone domain. A true value ends the
                    // check, a false value lets it go on, and a value of any other type is only
                    // logged before moving on.
                    lockdownError = lockdown.lockdownd_get_value(phoneClient, "com.apple.mobile.chaperone", "DeviceIsChaperoned", out idevicePlistResource);
                    // This empty Background-priority invoke, made from code already running on the
                    // dispatcher, gives queued dispatcher work of higher priority a chance to run
                    // between the blocking device calls; the same pattern follows the other
                    // lockdown calls.
                    this.Dispatcher.Invoke((Action)(() => {
                        
                    }), DispatcherPriority.Background);
                    if (lockdownError != LockdownError.Success)
                    {
                        Logger.Log("Can't able to get device's supervision status. Error:" + lockdownError, LogLevel.ERROR);
                    }
                    if (idevicePlistResource.Equals(PlistHandle.Zero))
                    {
                        Logger.Log("Plist is empty", LogLevel.ERROR);
                    }
                    if (plist.plist_get_node_type(idevicePlistResource) == PlistType.Boolean)
                    {
                        char i = 'a';
                        plist.plist_get_bool_val(idevicePlistResource, ref i);
                        // plist_get_bool_val writes the flag into the char, and any non-zero value
                        // counts as true.
                        if (i != 0)
                        {
                            Logger.Log("Device Already supervised", LogLevel.INFO);
                            this.label_supervised.Content = "Device Already Supervised";
                            label_supervised.Foreground = new SolidColorBrush(Color.FromRgb(0, 205, 166));
                            this.label_supervised.Visibility = Visibility.Visible;
                            Mouse.OverrideCursor = Cursors.Arrow;
                            return;
                        }
                        else
                        {
                            Logger.Log("Device not supervised yet", LogLevel.INFO);
                            label_supervised.Visibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        Logger.Log("Unknown type for Chaperone request", LogLevel.ERROR);
                    }


                    // Each value's plist handle is released before the same variable receives the
                    // next value; the finally block releases the last one.
                    idevicePlistResource.Dispose();
                    // Battery level from the battery domain. A value that is not an unsigned
                    // integer skips the remaining checks and ends in the "some error occured" log
                    // after the finally block.
                    lockdownError = lockdown.lockdownd_get_value(phoneClient, "com.apple.mobile.battery", "BatteryCurrentCapacity", out idevicePlistResource);
                    this.Dispatcher.Invoke((Action)(() => {
                        
                    }), DispatcherPriority.Background);
                    if (lockdownError != LockdownError.Success)
                    {
                        Logger.Log("Can't able to get devices battery status", LogLevel.ERROR);
                    }
                    if (idevicePlistResource.Equals(PlistHandle.Zero))
                    {
                        Logger.Log("Plist is empty", LogLevel.ERROR);
                    }
                    if (plist.plist_get_node_type(idevicePlistResource) == PlistType.Uint)
                    {
                        UInt64 deviceBattery = 0;
                        plist.plist_get_uint_val(idevicePlistResource, ref deviceBattery);
                        Logger.Log("Device Battery percentage:" + deviceBattery, LogLevel.INFO);
                        // The threshold is strict: a reading of 19 opens the charging page, while
                        // 20 goes on to the Find My check.
                        if (deviceBattery < 20)
                        {
                            NavigationService.Navigate(new Error_charging());
                            Mouse.OverrideCursor = Cursors.Arrow;
                            return;
                        }
                        else
                        {
                            idevicePlistResource.Dispose();
                            // If the device reports a true IsAssociated value, the check stops and
                            // sends the user to the Find My screen, setting isCheckDetails so the
                            // check repeats on return. A false or non-boolean value lets it
                            // continue.
                            lockdownError = lockdown.lockdownd_get_value(phoneClient, "com.apple.fmip", "IsAssociated", out idevicePlistResource);
                            this.Dispatcher.Invoke((Action)(() => {
                                
                            }), DispatcherPriority.Background);
                            if (lockdownError != LockdownError.Success)
                            {
                                Logger.Log("Lockdown error:" + lockdownError, LogLevel.ERROR);
                            }
                            if (idevicePlistResource.Equals(PlistHandle.Zero))
                            {
                                Logger.Log("Plist is empty", LogLevel.ERROR);
                            }
                            if (plist.plist_get_node_type(idevicePlistResource) == PlistType.Boolean)
                            {
                                char i = 'a';
                                plist.plist_get_bool_val(idevicePlistResource, ref i);
                                if (i != 0)
                                {
                                    Logger.Log("Find my iphone is enabled", LogLevel.INFO);
                                    this.label_supervised.Content = "Please disable Find my iPhone in settings and continue";
                                    label_supervised.Foreground = new SolidColorBrush(Color.FromRgb(0, 65, 57));
                                    label_supervised.Visibility = Visibility.Visible;
                                    Mouse.OverrideCursor = Cursors.Arrow;
                                    NavigationService.Navigate(new supervisionUI.disableFindMyIphone(deviceUDID));
                                    isCheckDetails = true;
                                    return;
                                }
                            }


                            //to know device from which series(iphone,ipad or ipod)
                            idevicePlistResource.Dispose();
                            // A null domain reads DeviceClass from the global domain. Only a
                            // string result leads to the supervision page; an empty handle or any
                            // other type falls through to the final error log.
                            lockdownError = lockdown.lockdownd_get_value(phoneClient, null, "DeviceClass", out idevicePlistResource);
                            this.Dispatcher.Invoke((Action)(() => {
                                
                            }), DispatcherPriority.Background);
                            if (lockdownError != LockdownError.Success)
                            {
                                Logger.Log("lockdown error for DeviceClass request:" + lockdownError, LogLevel.ERROR);

                            }
                            if (idevicePlistResource.Equals(PlistHandle.Zero))
                            {
                                Logger.Log("Empty plist handle for DeviceClass request", LogLevel.ERROR);
                            }
                            else
                            {
                                if (plist.plist_get_node_type(idevicePlistResource) == PlistType.String)
                                {
                                    string DeviceClass = null;
                                    plist.plist_get_string_val(idevicePlistResource, out DeviceClass);
                                    Logger.Log("devicde class:" + DeviceClass, LogLevel.INFO);
                                    supervise_selecteddevice supervisionpage = new supervise_selecteddevice();
                                    supervisionpage.label_devicetype.Content = MainWindow.devices[deviceUDID];
                                    // DeviceClass and the UDID are kept in the application-wide
                                    // Properties so pages after this one can read them.
                                    System.Windows.Application.Current.Properties["DeviceClass"] = DeviceClass;
                                    supervisionpage.setDeviceImage(DeviceClass);
                                    NavigationService.Navigate(supervisionpage);
                                    System.Windows.Application.Current.Properties["UDID"] = deviceUDID;
                                    Mouse.OverrideCursor = Cursors.Arrow;
                                    return;

                                }
                                else
                                {
                                    Logger.Log("Unable to get plist node type", LogLevel.ERROR);
                                }
                            }
                        }

                    }
                    else
                    {
                        Logger.Log("Unknown plist type", LogLevel.ERROR);
                    }
                
            }
            finally
            {
                // Every path, returns included, releases the last lockdown client and value and the
                // device.
                idevicePlistResource?.Dispose();
                phoneClient?.Dispose();
                phoneDevice?.Dispose();
            }
            // Reached only when no step returned, e.g. the battery value was not an unsigned
            // integer or DeviceClass was missing or not a string.
            Mouse.OverrideCursor = Cursors.Arrow;
            Logger.Log("some error occured",LogLevel.ERROR);
        }

        
        /// <summary>
        /// Stamps lastReloadTime first and rebuilds the list synchronously on the UI thread. Then,
        /// if a preselected UDID is still among the listed devices, it selects the matching entry
        /// and starts the detail check.
        /// </summary>
        private void loadDevicesWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            lastReloadTime = DateTime.Now;
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            this.Dispatcher.Invoke((Action)(() => {
                this.listingDevices();
            }));
            // The UDID must be non-empty and also survive listingDevices into MainWindow.devices;
            // a preselected device that was unplugged or filtered out is silently not selected.
            if((deviceUDID.Count() != 0) && (MainWindow.devices.ContainsKey(deviceUDID)))
            {
                for (int index = 0; index < listbox_devices.Items.Count; index++)
                {
                    bool isFound = false;
                    StackPanel sp = (StackPanel)listbox_devices.Items[index];
                    // The entry's text is compared, and SelectedIndex set, inside a dispatcher
                    // call, because these elements belong to the UI thread; isFound carries the
                    // result back to the worker.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (((TextBlock)sp.Children[1]).Text.Equals(MainWindow.devices[deviceUDID]))
                        {
                            isFound = true;
                            Logger.Log("deviceName found in listbox items", LogLevel.INFO);
                            listbox_devices.SelectedIndex = index;
                        }
                    }));
                    if (isFound)
                    {
                        // Only the first entry whose name matches triggers a check, and none
                        // starts while a check is already running.
                        if (CheckDetailsWorker.IsBusy == false)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                this.label_supervised.Content = "Checking Device Details..";
                                label_supervised.Visibility = Visibility.Visible;
                            }));
                            CheckDetailsWorker.RunWorkerAsync();
                        }
                        break;
                    }
                }

            }
            Logger.Log("loadDevicesWorker_DoWork finished", LogLevel.INFO);
           

        }

        

        /// <summary>
        /// Rebuilds MainWindow.devices and the list box from scratch on every call. It reads each
        /// attached device's name and class over a lockdown client without a handshake, and lists
        /// only devices whose class passes the devicearray filter. If nothing is attached, or
        /// nothing passes, it navigates to the connect screen.
        /// </summary>
        private void listingDevices()
        {
            // The shared map is cleared first, so it never holds entries for devices that are no
            // longer attached.
            MainWindow.devices.Clear();
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            int deviceCount = 0;
            ReadOnlyCollection<string> listofdevices;


            LockdownClientHandle phoneClient = null;
            iDeviceHandle phoneDevice = null;
            idevice.idevice_get_device_list(out listofdevices, ref deviceCount);
            this.listbox_devices.Items.Clear();
            // An empty device list goes straight to the connect screen without opening any
            // handles.
            if (deviceCount == 0)
            {
                Logger.Log("No devices found", LogLevel.INFO);
                Connect_your_device cyd = new Connect_your_device();
                cyd.label_cyd.Content = "No devices found.Connect your device";
                NavigationService.Navigate(cyd);
                return;
            }
            Logger.Log("Device count:" + deviceCount, LogLevel.INFO);
            PlistHandle idevicePlistResource = null;
            LockdownError lockdownError;
            string deviceName;

            foreach (string deviceUDID in listofdevices)
            {
                // A device skipped below leaves its handles open; they are released here, and
                // after the loop for the last device.
                phoneDevice?.Dispose();
                phoneClient?.Dispose();
                idevicePlistResource?.Dispose();

                string deviceClass = null;
                deviceName = null;
                phoneDevice = null;
                phoneClient = null;
                idevicePlistResource = null;
                Logger.Log("UDID:" + deviceUDID, LogLevel.INFO);


                // The idevice_new result is not checked; a device that cannot be opened shows up
                // as a lockdown client failure on the next line and is skipped.
                idevice.idevice_new(out phoneDevice, deviceUDID);
                lockdownError = lockdown.lockdownd_client_new(phoneDevice, out phoneClient, "Valtedor");
                if (lockdownError != LockdownError.Success)
                {
                    Logger.Log("Lockdown error:" + lockdownError, LogLevel.ERROR);
                    continue;
                }
                lockdownError = lockdown.lockdownd_get_device_name(phoneClient, out deviceName);
                if (lockdownError != LockdownError.Success)
                {
                    Logger.Log("get device name error.ERROR:" + lockdownError, LogLevel.ERROR);
                    continue;

                }
                //plist handle for DeviceClass
                lockdownError = lockdown.lockdownd_get_value(phoneClient, null, "DeviceClass", out idevicePlistResource);
                if (lockdownError != LockdownError.Success)
                {
                    Logger.Log("Lockdown error for DeviceClass:" + lockdownError, LogLevel.ERROR);
                    continue;

                }
                if (idevicePlistResource.Equals(PlistHandle.Zero))
                {
                    Logger.Log("DeviceClass plist empty", LogLevel.ERROR);
                    continue;
                }
                //to know device from which series(iphone,ipad or ipod)
                if (plist.plist_get_node_type(idevicePlistResource) == PlistType.String)
                {
                    plist.plist_get_string_val(idevicePlistResource, out deviceClass);
                    Logger.Log("Device Class:" + deviceClass, LogLevel.INFO);
                    // Substring match against the allowed classes, e.g. a class of "iPhone" passes
                    // because it contains "iPhone".
                    if (!devicearray.Any(deviceClass.Contains))
                    {
                        Logger.Log("Device Class not matched with array.Ignoring", LogLevel.WARNING);
                        continue;
                    }
                }
                // Dictionary.Add throws on a UDID that is already present; that device is logged
                // and skipped, so each UDID gets at most one list entry.
                try
                {
                    MainWindow.devices.Add(deviceUDID, deviceName);
                }
                catch (ArgumentException exception)
                {
                    Logger.Log("Exception message while adding to devices dictionary:" + exception.Message, LogLevel.EXCEPTION);
                    continue;
                }
                add_listbox_item(deviceName, deviceClass);
                phoneDevice.Dispose();
                phoneClient.Dispose();
                idevicePlistResource.Dispose();
            }
            // Releases the handles left by a device skipped at the end of the loop; after the
            // loop's own disposal these are already-disposed handles.
            phoneDevice?.Dispose();
            phoneClient?.Dispose();
            idevicePlistResource?.Dispose();
            // Devices were found but none could be read or passed the filter, so the user is sent
            // to the connect screen as well.
            if (listbox_devices.Items.Count < 1)
            {
                Connect_your_device cyd = new Connect_your_device();
                cyd.label_cyd.Content = "No devices found.Connect your device";
                NavigationService.Navigate(cyd);
            }

            // Selecting the first entry fires listboxitem_selectionchanged, which paints it teal.
            listbox_devices.SelectedIndex = 0;



        }
        /// <summary>
        /// Unsubscribing happens before the handle is freed, so the subscription is gone before the
        /// pointer it carries stops being valid. IsAllocated guards against an Unloaded event with
        /// no matching Loaded.
        /// </summary>
        private void Select_devicePageUnloaded(object sender, RoutedEventArgs e)
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);
            ideviceError = idevice.idevice_event_unsubscribe();
            if (ideviceError != iDeviceError.Success)
            {
                Logger.Log("idevice_event unsubscribe error:" + ideviceError, LogLevel.INFO);
            }
            if (pageHandle.IsAllocated)
                pageHandle.Free();
        }
        /// <summary>
        /// Called by the native library, so it is static and recovers the page from the GCHandle
        /// pointer passed as usrData. Only Add and Remove events trigger work; any other event type
        /// is just logged.
        /// </summary>
        public static void deviceEventCallback(ref iDeviceEvent iDeviceEvent, IntPtr usrData)
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO);

            Logger.Log("Event:" + iDeviceEvent.@event, LogLevel.INFO);
            GCHandle handle = GCHandle.FromIntPtr(usrData);
            Select_device carried_instance = (Select_device)handle.Target;
            if (iDeviceEvent.@event == iDeviceEventType.Add || iDeviceEvent.@event == iDeviceEventType.Remove)
            {
                // The reload is marshalled to the page's dispatcher. It starts only when neither
                // worker is busy, so a plug or unplug during a running check never clears the list
                // under it.
                carried_instance.Dispatcher.Invoke((Action)(() =>
                {
                    if ((carried_instance.loadDevicesWorker.IsBusy == false))
                    {
                        if (carried_instance.CheckDetailsWorker.IsBusy == false)
                        {
                            // deviceUDID is not cleared on this path, so a page created with a
                            // preselected UDID selects that device again and reruns the check
                            // after each plug or unplug.
                            carried_instance.loadDevicesWorker.RunWorkerAsync();
                        }
                        else
                        {
                            Logger.Log("CheckDetailsWorker busy", LogLevel.INFO);
                        }
                    }
                    else
                    {
                        Logger.Log("loadDevicesWorker busy", LogLevel.INFO);
                    }
                }));

            }



        }
    }
}
