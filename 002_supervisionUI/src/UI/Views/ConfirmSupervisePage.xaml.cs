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
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using System.Windows.Navigation;
using supervisionUI.IMobileDevice.Models;

namespace supervisionUI.UI.Views
{
  public class ConfirmSupervisePage : System.Windows.Controls.Page, IComponentConnector
  {
    internal System.Windows.Controls.Image imageDevice;
    internal System.Windows.Controls.TextBlock TitleText;
    internal System.Windows.Controls.TextBlock Message;
    internal System.Windows.Controls.StackPanel BottomButtonLayout;
    private bool _contentLoaded;

    public IDevice Device { get; }

    public ConfirmSupervisePage(IDevice device)
    {
      Logger.Log("ConfirmSupervisePage()", LogLevel.INFO, ".ctor");
      this.Device = device;
      this.InitializeComponent();
      this.BindImageSource();
    }

    private void ContinueClicked(object sender, RoutedEventArgs e) => this.NavigationService.Navigate(new SuperviseProgressPage(this.Device));

    private void BackClicked(object sender, RoutedEventArgs e) => this.NavigationService.Navigate(new SelectDevicePage());

    private void BindImageSource()
    {
      switch (this.Device.DeviceType)
      {
        case IDeviceType.iPhone:
          this.imageDevice.Width = 49.0;
          this.imageDevice.Height = 95.0;
          this.imageDevice.Source = new BitmapImage(new Uri("pack://application:,,,/Images/iphone-big.png"));
          break;
        case IDeviceType.iPad:
          this.imageDevice.Width = 64.0;
          this.imageDevice.Height = 92.0;
          this.imageDevice.Source = new BitmapImage(new Uri("pack://application:,,,/Images/i-pad-device.png"));
          break;
        case IDeviceType.iPod:
          this.imageDevice.Width = 44.0;
          this.imageDevice.Height = 93.0;
          this.imageDevice.Source = new BitmapImage(new Uri("pack://application:,,,/Images/i-pod-big.png"));
          break;
        default:
          break;
      }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Uri resourceLocator = new Uri("/AlvoTo;component/ui/views/confirmsupervisepage.xaml", UriKind.Relative);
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
          this.imageDevice = (System.Windows.Controls.Image) target;
          break;
        case 2:
          this.TitleText = (System.Windows.Controls.TextBlock) target;
          break;
        case 3:
          this.Message = (System.Windows.Controls.TextBlock) target;
          break;
        case 4:
          this.BottomButtonLayout = (System.Windows.Controls.StackPanel) target;
          break;
        case 5:
          ((System.Windows.Controls.Button) target).Click += new RoutedEventHandler(this.BackClicked);
          break;
        case 6:
          ((System.Windows.Controls.Button) target).Click += new RoutedEventHandler(this.ContinueClicked);
          break;
        default:
          this._contentLoaded = true;
          break;
      }
    }
  }
}
