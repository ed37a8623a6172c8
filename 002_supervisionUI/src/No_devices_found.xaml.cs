using System.Windows;
using System.Windows.Controls;

namespace supervisionUI
{
    /// <summary>
    /// Interaction logic for No_devices_found.xaml
    /// </summary>
    public partial class No_devices_found : Page
    {
        /// <summary>
        /// Page shows a fixed message; nothing is passed in or stored.
        /// </summary>
        public No_devices_found()
        {
            InitializeComponent();
        }
    }
}
