/*
 * Page shown when a device lacks space. It can size and set its device picture from a device-class
 * string. Its button rebuilds the supervision page for the current device from values stored in
 * the application's shared properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace supervisionUI
{
    /// <summary>
    /// Interaction logic for insufficientSpace.xaml
    /// </summary>
    public partial class insufficientSpace : Page
    {
        public insufficientSpace()
        {
            InitializeComponent();
        }

        public void setDeviceImage(string deviceclass)
        {

            // Matching is by case-sensitive substring and stops at the first hit; a class matching
            // none of the three leaves the image as it was.
            if (deviceclass.Contains("iPad"))
            {
                imageDevice.Width = 64;
                imageDevice.Height = 92;
                imageDevice.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/i-pad-device.png", UriKind.Relative));
            }
            else if (deviceclass.Contains("iPod"))
            {
                imageDevice.Width = 44;
                imageDevice.Height = 93;
                imageDevice.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/i-pod-big.png", UriKind.Relative));
            }
            else if (deviceclass.Contains("iPhone"))
            {
                imageDevice.Width = 49;
                imageDevice.Height = 95;
                imageDevice.Source = new BitmapImage(new Uri("/AlvoTo;component/Images/iphone-big.png", UriKind.Relative));
            }
        }

        private void buttonGotit_Click(object sender, RoutedEventArgs e)
        {
            supervise_selecteddevice ssd = new supervise_selecteddevice();
            // Both values come from Application.Current.Properties, so "UDID" and "DeviceClass"
            // must be stored before this button is clicked.
            ssd.label_devicetype.Content = MainWindow.devices[(string)Application.Current.Properties["UDID"]];
            ssd.setDeviceImage((string)Application.Current.Properties["DeviceClass"]);
            NavigationService.Navigate(ssd);
        }
    }
}
