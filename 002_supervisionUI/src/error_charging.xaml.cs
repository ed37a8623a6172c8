/*
 * Page shown for a charging error; its only action returns the user to the device-selection page
 * when the button is clicked.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace supervisionUI
{
    /// <summary>
    /// Interaction logic for Error_charging.xaml
    /// </summary>
    public partial class Error_charging : Page
    {
        public Error_charging()
        {
            InitializeComponent();
        }

        private void button_gotit_clicked(object sender, RoutedEventArgs e)
        {
            // Passes an empty string to the device-selection page's constructor.
            NavigationService.Navigate(new Select_device(""));
        }
    }
}
