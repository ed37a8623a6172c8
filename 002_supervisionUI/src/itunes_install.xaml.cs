using System.Windows;
using System.Windows.Controls;
using supervisionUI.UI.Views;

namespace supervisionUI
{
    /// <summary>
    /// Shown when the Apple Mobile Device service can't be found or started; Continue runs the
    /// requirements check again.
    /// </summary>
    public partial class itunes_install : Page
    {
        public itunes_install()
        {
            Logger.Log("itunes_install()", LogLevel.INFO, ".ctor");
            InitializeComponent();
        }

        private void Continue_Click(object sender, RoutedEventArgs e) => NavigationService.Navigate(new RequirementsPage());
    }
}
