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
using supervisionUI.Extensions;
using supervisionUI.IMobileDevice.Models;

namespace supervisionUI.UI.Views
{
  public class NoDevicesFoundPage : System.Windows.Controls.Page, IComponentConnector
  {
    private readonly IMobileDevice.IMobileDevice _IMobileDevice = IMobileDevice.IMobileDevice.Instance;
    internal System.Windows.Controls.Button button1;
    private bool _contentLoaded;

    public NoDevicesFoundPage()
    {
      Logger.Log("NoDevicesFoundPage()", LogLevel.INFO, ".ctor");
      this.InitializeComponent();
      this.Loaded += new RoutedEventHandler(this.NoDevicesFoundPageLoaded);
      this.Unloaded += new RoutedEventHandler(this.NoDevicesFoundPageUnloaded);
    }

    private void NoDevicesFoundPageUnloaded(object sender, RoutedEventArgs e)
    {
      Logger.Log("", LogLevel.INFO, nameof (NoDevicesFoundPageUnloaded));
      this._IMobileDevice.DeviceEvent -= new EventHandler<IDeviceEvent>(this.IMobileDeviceEvent);
    }

    private void NoDevicesFoundPageLoaded(object sender, RoutedEventArgs e)
    {
      Logger.Log("", LogLevel.INFO, nameof (NoDevicesFoundPageLoaded));
      this._IMobileDevice.DeviceEvent += new EventHandler<IDeviceEvent>(this.IMobileDeviceEvent);
    }

    private void IMobileDeviceEvent(object sender, IDeviceEvent e) => this.Dispatcher.Invoke((Action) (() => this.LoadDevices()));

    private void ContinueClicked(object sender, RoutedEventArgs e)
    {
      Logger.Log("", LogLevel.INFO, nameof (ContinueClicked));
      if (this._IMobileDevice.GetDeviceList().IsEmpty<IDevice>())
        return;
      this.NavigationService.Navigate(new SelectDevicePage());
    }

    private void LoadDevices()
    {
      Logger.Log("", LogLevel.INFO, nameof (LoadDevices));
      if (this._IMobileDevice.GetDeviceList().IsEmpty<IDevice>())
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
      Uri resourceLocator = new Uri("/AlvoTo;component/ui/views/nodevicesfoundpage.xaml", UriKind.Relative);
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
      {
        this.button1 = (System.Windows.Controls.Button) target;
        this.button1.Click += new RoutedEventHandler(this.ContinueClicked);
      }
    }
  }
}
