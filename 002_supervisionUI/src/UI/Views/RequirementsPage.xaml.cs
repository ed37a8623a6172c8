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
using supervisionUI.iTunes;

namespace supervisionUI.UI.Views
{
  public class RequirementsPage : System.Windows.Controls.Page, IComponentConnector
  {
    private bool _contentLoaded;

    public RequirementsPage()
    {
      Logger.Log("RequirementsPage()", LogLevel.INFO, ".ctor");
      this.InitializeComponent();
    }

    private void Continue_Click(object sender, RoutedEventArgs e) => this.CheckITunesAndProceed();

    private void CheckITunesAndProceed()
    {
      AppleServiceInfo serviceInfo = AppleMobileDeviceServiceCheck.AppleMobiledeviceServiceCheck();
      Logger.Log(string.Format("RequirementsPage::CheckITunesAndProceed() AppleMobileDeviceService check:{0}", serviceInfo), LogLevel.INFO, nameof (CheckITunesAndProceed));
      System.Windows.Controls.Page page = null;
      switch (serviceInfo)
      {
        case AppleServiceInfo.SERVICE:
          Logger.Log("RequirementsPage::CheckITunesAndProceed() AppleMobileDeviceService is running.", LogLevel.INFO, nameof (CheckITunesAndProceed));
          page = new SelectDevicePage();
          break;
        case AppleServiceInfo.NOT_FOUND:
          if (ITunesManager.IsAppleMobileDeviceServiceExists())
          {
            if (ITunesManager.StartMobileDeviceService())
            {
              page = new SelectDevicePage();
              break;
            }
            Logger.Log("RequirementsPage::CheckITunesAndProceed() Unable to start AppleMobileDeviceService", LogLevel.INFO, nameof (CheckITunesAndProceed));
          }
          page = new itunes_install();
          break;
        case AppleServiceInfo.PROCESS:
          Logger.Log("RequirementsPage::CheckITunesAndProceed() AppleMobileDeviceProcess is running.. checking whether iTunes is running in background", LogLevel.INFO, nameof (CheckITunesAndProceed));
          bool isITunesRunning = ITunesManager.IsITunesAppRunning();
          Logger.Log("iTunes Running:" + isITunesRunning, LogLevel.INFO, nameof (CheckITunesAndProceed));
          page = !isITunesRunning ? new ITunesNotRunningPage() : new SelectDevicePage();
          break;
      }
      if (page == null)
        return;
      this.NavigationService.Navigate(page);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Uri resourceLocator = new Uri("/AlvoTo;component/ui/views/requirementspage.xaml", UriKind.Relative);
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
        ((System.Windows.Controls.Button) target).Click += new RoutedEventHandler(this.Continue_Click);
    }
  }
}
