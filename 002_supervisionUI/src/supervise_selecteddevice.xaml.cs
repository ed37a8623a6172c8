/*
 * Page that starts supervision of the device whose UDID is stored in
 * Application.Current.Properties, and picks its action from the start button's current caption.
 * With "Retry" it first checks that the device can be opened by UDID; on failure it shows an error
 * message and makes the buttons visible again. With "Continue" it goes straight to Success_page,
 * using the device name looked up in MainWindow.devices. Otherwise, or after a retry that passes,
 * it opens SuperviseProgressPage for the device, with the picture chosen from the "DeviceClass"
 * property. setDeviceImage applies the same class-to-picture choice to this page's own image.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using iMobileDevice;
using iMobileDevice.iDevice;

namespace supervisionUI
{
    /// <summary>
    /// Interaction logic for supervise_selecteddevice.xaml
    /// </summary>
    public partial class supervise_selecteddevice : Page
    {
       
       

        public supervise_selecteddevice()
        {
            InitializeComponent();
        }

        private void button_back_clicked(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Select_device(""));
        }

        /// <summary>
        /// Matches by substring in the order iPad, iPod, iPhone, so the first match wins. A class
        /// containing none of them leaves the image unchanged, and a null class throws on Contains.
        /// </summary>
        public void setDeviceImage(string deviceclass)
        {
            if (deviceclass.Contains("iPad"))
            {
                image_devicetype.Width = 64;
                image_devicetype.Height = 92;
                image_devicetype.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/i-pad-device.png", UriKind.Relative));
            }
            else if (deviceclass.Contains("iPod"))
            {
                image_devicetype.Width = 44;
                image_devicetype.Height = 93;
                image_devicetype.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/i-pod-big.png", UriKind.Relative));
            }
            else if (deviceclass.Contains("iPhone"))
            {
                image_devicetype.Width = 49;
                image_devicetype.Height = 95;
                image_devicetype.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/iphone-big.png", UriKind.Relative));
            }
        }

        private void button_start_clicked(object sender, RoutedEventArgs e)
        {
            // All three controls are hidden while the action runs; only the failed-retry path
            // below makes them visible again.
            label_device_disconnected.Visibility = Visibility.Hidden;
            button_start.Visibility = Visibility.Hidden;
            button_back.Visibility = Visibility.Hidden;

            // The caption acts as state: "Retry" and "Continue" select their own paths, and any
            // other text, such as "Start", goes straight to supervision.
            String status=(string)button_start.Content;
            String udid =(string)Application.Current.Properties["UDID"];
            
            if(status.Equals("Retry"))
             {
                Logger.Log("Button retry pressed", LogLevel.INFO);
                 iMobileDevice.iDevice.IiDeviceApi idev = LibiMobileDevice.Instance.iDevice;
                 iDeviceHandle deviceHandle = null;
                 // Opening a handle by UDID is the reachability test; on success the code falls
                 // through to start supervising. The handle itself is not used, so it is released.
                 iDeviceError ideviceError = idev.idevice_new(out deviceHandle, udid);
                 deviceHandle?.Dispose();
                 if (ideviceError != iDeviceError.Success)
                {
                     Logger.Log("idevice error:"+ideviceError,LogLevel.ERROR);
                }
                 if (ideviceError != iDeviceError.Success)
                {
                    // NoDevice gets a message asking to reconnect; every other error code gets the
                    // generic message.
                    if (ideviceError == iDeviceError.NoDevice)
                    {
                        label_device_disconnected.Content = "Device not found.Please connect your device and retry";
                    }
                    else{
                        label_device_disconnected.Content = "Unknown error occured.Please try after sometime";
                    }
                    label_device_disconnected.Visibility = Visibility.Visible;
                    button_back.Visibility = Visibility.Visible;
                    button_start.Visibility = Visibility.Visible;
                    // Returning here keeps the user on this page with the Retry caption unchanged,
                    // so the same check runs again on the next press.
                    return;
                }   
             }
            else if (status.Equals("Continue"))
            {
                Success_page page = new Success_page();
                // The UDID is used as the key into MainWindow.devices to get the text shown after
                // "Successfully supervised".
                page.label_supervised.Content = "Successfully supervised " + MainWindow.devices[udid];
                this.NavigationService.Navigate(page);
                return;
            }
            // Device info is fetched by UDID when the page is built; the picture is then set with
            // the same sizes and resource paths that setDeviceImage uses.
            UI.Views.SuperviseProgressPage superviseDevicePage = new UI.Views.SuperviseProgressPage(IMobileDevice.IMobileDevice.Instance.GetDeviceInfoForUdid(udid));
            String deviceClass = (String)Application.Current.Properties["DeviceClass"];
            if (deviceClass.Contains("iPad"))
            {
                superviseDevicePage.imageDevice.Width = 64;
                superviseDevicePage.imageDevice.Height = 92;
                superviseDevicePage.imageDevice.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/i-pad-device.png", UriKind.Relative));
            }
            else if (deviceClass.Contains("iPod"))
            {
                superviseDevicePage.imageDevice.Width = 44;
                superviseDevicePage.imageDevice.Height = 93;
                superviseDevicePage.imageDevice.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/i-pod-big.png", UriKind.Relative));
            }
            else if (deviceClass.Contains("iPhone"))
            {
                superviseDevicePage.imageDevice.Width = 49;
                superviseDevicePage.imageDevice.Height = 95;
                superviseDevicePage.imageDevice.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/iphone-big.png", UriKind.Relative));
            }
            this.NavigationService.Navigate(superviseDevicePage);
            // The caption is reset after navigating, so if this page instance is shown again its
            // button takes the normal start path rather than a leftover Retry or Continue.
            button_start.Content = "Start";
        }
    }
}
