using System.Collections.Generic;
using System.Windows;
using supervisionUI.UI.Views;

namespace supervisionUI
{
    public partial class MainWindow : Window
    {
        /// <summary>The connected devices that the earlier pages list, from UDID to device name.</summary>
        public static Dictionary<string, string> devices = new Dictionary<string, string>();

        public MainWindow()
        {
            InitializeComponent();
            MainFrame.Navigate(new LoginPage());
        }
    }
}
