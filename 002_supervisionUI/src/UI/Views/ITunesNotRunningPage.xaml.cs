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
  public class ITunesNotRunningPage : System.Windows.Controls.Page, IComponentConnector
  {
    internal System.Windows.Controls.Button Continue;
    private bool _contentLoaded;

    public ITunesNotRunningPage()
    {
      Logger.Log("ITunesNotRunningPage()", LogLevel.INFO, ".ctor");
      this.InitializeComponent();
    }

    private void Continue_Click(object sender, RoutedEventArgs e)
    {
      Logger.Log("", LogLevel.INFO, nameof (Continue_Click));
      if (!ITunesManager.IsITunesAppRunning())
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
      Uri resourceLocator = new Uri("/AlvoTo;component/ui/views/itunesnotrunningpage.xaml", UriKind.Relative);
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
        this.Continue = (System.Windows.Controls.Button) target;
        this.Continue.Click += new RoutedEventHandler(this.Continue_Click);
      }
    }
  }
}
