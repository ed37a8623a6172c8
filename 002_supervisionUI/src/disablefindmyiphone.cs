/*
 * A page asks the user to turn off Find My iPhone. Its button goes back in the navigation journal
 * when it can, or otherwise opens a new Select_device for the stored UDID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace supervisionUI
{
    /// <summary>
    /// Interaction logic for disableFindMyIphone.xaml
    /// </summary>
    public partial class disableFindMyIphone : Page
    {
         
        /// <summary>
        /// The UDID is kept only so the fallback can rebuild Select_device for the same device.
        /// </summary>
        string devUDID;
        public disableFindMyIphone(string deviceUDID)
        {
            devUDID = deviceUDID;
            InitializeComponent();
        }

        private void buttonGotit_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                // Navigation service has backing entry
                Logger.Log("Navigation service can go back" + Environment.NewLine, LogLevel.INFO);
                NavigationService.GoBack();
            }
            else
            {
                // This path runs when the page was reached with no back entry to return to.
                Select_device selectDevicePage = new Select_device(devUDID);
                NavigationService.Navigate(selectDevicePage);
            }
            
        }
    }
}
