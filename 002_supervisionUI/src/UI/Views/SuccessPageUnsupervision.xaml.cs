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
using supervisionUI.IMobileDevice.Models;

namespace supervisionUI.UI.Views
{
  public class SuccessPageUnsupervision : System.Windows.Controls.Page, IComponentConnector
  {
    private bool _contentLoaded;

    public IDevice Device { get; }

    public SuccessPageUnsupervision(IDevice device)
    {
      Logger.Log("SuccessPage() Device:" + device, LogLevel.INFO, ".ctor");
      this.Device = device;
      this.InitializeComponent();
    }

    private void SuperviseAnotherDeviceClicked(object sender, RoutedEventArgs e)
    {
      Logger.Log("", LogLevel.INFO, nameof (SuperviseAnotherDeviceClicked));
      this.NavigationService.Navigate(new SelectDevicePage());
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Uri resourceLocator = new Uri("/AlvoTo;component/ui/views/successpageunsupervision.xaml", UriKind.Relative);
      Application.LoadComponent(this, resourceLocator);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
      if (connectionId != 1)
        this._contentLoaded = true;
      else
        ((System.Windows.Controls.Button) target).Click += new RoutedEventHandler(this.SuperviseAnotherDeviceClicked);
    }
  }
}
