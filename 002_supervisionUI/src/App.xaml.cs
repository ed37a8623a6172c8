using System.Windows;

namespace supervisionUI
{
    public partial class App : Application
    {
    }
}
