using System.Windows;
using System.Windows.Controls;

namespace supervisionUI
{
    /// <summary>
    /// Interaction logic for trustNotificationScreen.xaml: asks the user to tap Trust on the device,
    /// then returns to the device selection so that its checks run again.
    /// </summary>
    public partial class trustNotificationScreen : Page
    {
        /// <summary>
        /// Used only when there is no back entry to return to.
        /// </summary>
        string devUDID;

        public trustNotificationScreen(string deviceUDID)
        {
            devUDID = deviceUDID;
            InitializeComponent();
        }

        private void buttonContinue_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
            else
                NavigationService.Navigate(new Select_device(devUDID));
        }
    }
}
