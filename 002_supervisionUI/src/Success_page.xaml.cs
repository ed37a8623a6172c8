/*
 * Page shown once a device has been supervised; its button returns to device selection by
 * navigating to a new Select_device page created with an empty string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace supervisionUI
{
    /// <summary>
    /// Interaction logic for Success_page.xaml
    /// </summary>
    public partial class Success_page : Page
    {
        public Success_page()
        {
            InitializeComponent();
        }

        private void button_superviseanother_clicked(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Select_device(""));
        }
    }
}
