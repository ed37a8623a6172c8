using System;
using System.Windows;

namespace supervisionUI.UI.Views
{
    /// <summary>
    /// Interaction logic for LoginPage.xaml: logs in to the service, then goes on to ProcessInfoPage.
    /// </summary>
    public partial class LoginPage : System.Windows.Controls.Page
    {
        public LoginPage()
        {
            Logger.Log("LoginPage()", LogLevel.INFO, ".ctor");
            InitializeComponent();
        }

        /// <summary>
        /// A failed login keeps the page and shows the service's or the network's message.
        /// </summary>
        private async void LoginClicked(object sender, RoutedEventArgs e)
        {
            LoginButton.IsEnabled = false;
            Message.Visibility = Visibility.Collapsed;
            try
            {
                await supervisionUI.Api.Api.Instance.LoginAsync(Email.Text, Password.Password);
                NavigationService.Navigate(new ProcessInfoPage());
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message, LogLevel.ERROR, nameof(LoginClicked));
                Message.Text = ex.Message;
                Message.Visibility = Visibility.Visible;
            }
            LoginButton.IsEnabled = true;
        }
    }
}
