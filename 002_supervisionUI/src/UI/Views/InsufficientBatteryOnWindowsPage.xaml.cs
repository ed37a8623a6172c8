using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.TextFormatting;
using System.Windows.Navigation;
using supervisionUI.Utils;

namespace supervisionUI.UI.Views
{
  public class InsufficientBatteryOnWindowsPage : System.Windows.Controls.Page, IComponentConnector
  {
    internal TextBlock label_neb;
    private bool _contentLoaded;

    public InsufficientBatteryOnWindowsPage()
    {
      Logger.Log("InsufficientBatteryOnWindowsPage()", LogLevel.INFO, ".ctor");
      this.InitializeComponent();
    }

    private void GotItClick(object sender, RoutedEventArgs e)
    {
      Logger.Log("", LogLevel.INFO, "GotItClick");
      if (!WindowsUtils.IsWindowsPowerSufficient())
        return;
      this.NavigationService.Navigate(new SelectDevicePage());
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Uri resourceLocator = new Uri("/AlvoTo;component/ui/views/insufficientbatteryonwindowspage.xaml", UriKind.Relative);
      Application.LoadComponent(this, resourceLocator);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 1:
          this.label_neb = (TextBlock) target;
          break;
        case 2:
          ((System.Windows.Controls.Button) target).Click += new RoutedEventHandler(this.GotItClick);
          break;
        default:
          this._contentLoaded = true;
          break;
      }
    }
  }
}
