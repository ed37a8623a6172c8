using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.TextFormatting;
using System.Windows.Navigation;
using supervisionUI.Extensions;
using supervisionUI.IMobileDevice.Models;
using supervisionUI.Properties;
using supervisionUI.Utils;

namespace supervisionUI.UI.Views
{
  public class SelectDevicePage : System.Windows.Controls.Page, IComponentConnector
  {
    private readonly IMobileDevice.IMobileDevice _IMobileDevice = IMobileDevice.IMobileDevice.Instance;
    internal System.Windows.Controls.ListBox Devices;
    internal TextBlock Status;
    private bool _contentLoaded;

    public SelectDevicePage()
    {
      this.InitializeComponent();
      this.Loaded += new RoutedEventHandler(this.SelectDevicePageLoaded);
      this.Unloaded += new RoutedEventHandler(this.SelectDevicePageUnloaded);
    }

    private void OnIMobileDeviceEvent(object sender, IDeviceEvent e)
    {
      Logger.Log("", LogLevel.INFO, nameof (OnIMobileDeviceEvent));
      this.Dispatcher.Invoke((Action) (() => this.LoadDevices()));
    }

    private void SelectDevicePageUnloaded(object sender, RoutedEventArgs e)
    {
      Logger.Log("", LogLevel.INFO, nameof (SelectDevicePageUnloaded));
      this._IMobileDevice.DeviceEvent -= new EventHandler<IDeviceEvent>(this.OnIMobileDeviceEvent);
    }

    private void SelectDevicePageLoaded(object sender, RoutedEventArgs e)
    {
      Logger.Log("", LogLevel.INFO, nameof (SelectDevicePageLoaded));
      if (!WindowsUtils.IsWindowsPowerSufficient())
      {
        this.NavigationService.Navigate(new InsufficientBatteryOnWindowsPage());
      }
      else
      {
        this._IMobileDevice.DeviceEvent += new EventHandler<IDeviceEvent>(this.OnIMobileDeviceEvent);
        this.LoadDevices();
      }
    }

    private void ContinueClicked(object sender, RoutedEventArgs e)
    {
      if (!(this.Devices.SelectedItem is IDevice selectedItem))
        this.Status.Text = supervisionUI.Properties.Resources.NoDeviceSelected;
      else
        this.CheckDetailsAndProceed(selectedItem.UniqueDeviceID);
    }

    private void LoadDevices()
    {
      Logger.Log("", LogLevel.INFO, nameof (LoadDevices));
      List<IDevice> deviceList = this._IMobileDevice.GetDeviceList();
      this.Devices.ItemsSource = deviceList;
      if (!deviceList.IsEmpty<IDevice>())
        this.Devices.SelectedIndex = 0;
      else
        this.NavigationService.Navigate(new NoDevicesFoundPage());
    }

    private void CheckDetailsAndProceed(string deviceUDID)
    {
      Logger.Log("Device:" + deviceUDID, LogLevel.INFO, nameof (CheckDetailsAndProceed));
      IDevice info = this._IMobileDevice.GetDeviceInfoForUdid(deviceUDID);
      if (info == null)
        return;
      if (info.IsSupervised)
        this.Status.Visibility = Visibility.Visible;
      else if (info.BackupIsEncrypted)
        this.NavigationService.Navigate(new EnableBackupEncryptionPage(info));
      else if (info.FindMyIPhoneEnabled)
        this.NavigationService.Navigate(new DisableFindMyIPhonePage(info));
      else
        this.NavigationService.Navigate(new ConfirmSupervisePage(info));
    }

    private void DevicesSelectionChanged(object sender, SelectionChangedEventArgs e) => this.Status.Visibility = Visibility.Hidden;

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Uri resourceLocator = new Uri("/AlvoTo;component/ui/views/selectdevicepage.xaml", UriKind.Relative);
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
          this.Devices = (System.Windows.Controls.ListBox) target;
          this.Devices.SelectionChanged += new SelectionChangedEventHandler(this.DevicesSelectionChanged);
          break;
        case 2:
          this.Status = (TextBlock) target;
          break;
        case 3:
          ((System.Windows.Controls.Button) target).Click += new RoutedEventHandler(this.ContinueClicked);
          break;
        default:
          this._contentLoaded = true;
          break;
      }
    }
  }
}
