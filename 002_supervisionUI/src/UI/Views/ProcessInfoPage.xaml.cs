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

namespace supervisionUI.UI.Views
{
  public class ProcessInfoPage : System.Windows.Controls.Page, IComponentConnector
  {
    private bool _contentLoaded;

    public ProcessInfoPage()
    {
      Logger.Log("ProcessInfoPage()", LogLevel.INFO, ".ctor");
      this.InitializeComponent();
    }

    private void Continue_Click(object sender, RoutedEventArgs e) => this.NavigationService.Navigate(new RequirementsPage());

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Uri resourceLocator = new Uri("/AlvoTo;component/ui/views/processinfopage.xaml", UriKind.Relative);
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
