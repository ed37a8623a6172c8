/*
 * Runs supervision of one device on a background task while a one-second timer animates a progress
 * bar. The Loaded event starts the run, and the Retry button starts it again. The result is
 * handled back on the UI thread. On failure, the page shows a message with retry and back buttons.
 * On success, it reports the device to the Api and navigates to SuccessPage.
 */
using supervisionUI.IMobileDevice.Models;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace supervisionUI.UI.Views
{
    /// <summary>
    /// Interaction logic for SuperviseProgressPage.xaml
    /// </summary>
    public partial class SuperviseProgressPage : System.Windows.Controls.Page
    {
        public supervisionUI.IMobileDevice.Models.IDevice Device { get; }
        /// <summary>
        /// Shared singleton that performs the supervision call.
        /// </summary>
        private supervisionUI.IMobileDevice.IMobileDevice _IMobileDevice = supervisionUI.IMobileDevice.IMobileDevice.Instance;

        private System.Windows.Threading.DispatcherTimer DispatcherTimer;
        /// <summary>
        /// Progress value in percent; it is reset to 0 at the start of each attempt and raised by
        /// timer ticks.
        /// </summary>
        private int _Progress = 0;

        public SuperviseProgressPage(supervisionUI.IMobileDevice.Models.IDevice device)
        {
            Device = device;

            // This must run before BindImageSource, because that method uses the imageDevice
            // control that the XAML creates.
            InitializeComponent();

            this.DispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            this.DispatcherTimer.Tick += new EventHandler(DispatcherTimerTick);
            this.DispatcherTimer.Interval = TimeSpan.FromSeconds(1);

            this.BindImageSource();
            // Supervision starts only after the page has loaded.
            this.Loaded += this.SuperviseProgressPageLoaded;
        }

        /// <summary>
        /// Hides the failure message and buttons, shows the progress bar again and reruns
        /// supervision off the UI thread.
        /// </summary>
        private void RetryClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            Message.Visibility = Visibility.Hidden;
            BottomButtonLayout.Visibility = Visibility.Hidden;
            Progress.Visibility = Visibility.Visible;
            Task.Run(this.DoSupervisionAsync);
        }

        private void BackClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            NavigationService.Navigate(new SelectDevicePage());
        }

        void DispatcherTimerTick(object sender, EventArgs e)
        {
            // Each tick adds 10 and animates the bar to the new value over one second. The values
            // run 10, 20, and so on up to 90, at which point the timer stops itself.
            this._Progress += 10;
            DoubleAnimation progressAnimation = new DoubleAnimation(this._Progress, TimeSpan.FromSeconds(1));
            this.Progress.BeginAnimation(ProgressBar.ValueProperty, progressAnimation);

            if (this._Progress >= 90)
            {
                this.DispatcherTimer.Stop();
            }
        }

        private void SuperviseProgressPageLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Task.Run(this.DoSupervisionAsync);
        }

        private async Task DoSupervisionAsync()
        {
            Logger.Log("", LogLevel.INFO, "DoSupervisionAsync");
            // The progress count is reset and the timer started before awaiting the device call,
            // so each attempt animates from zero.
            this._Progress = 0;
            this.DispatcherTimer.Start();
            var result = await this._IMobileDevice.DoSuperviseAsync(this.Device);
            this.DispatcherTimer.Stop();
            // Result handling touches page controls, so it is moved onto the UI thread.
            this.Dispatcher.Invoke(() => this.ProcessSupervisonResult(result));
        }

        private async void ProcessSupervisonResult(supervisionUI.IMobileDevice.IMobileDeviceResult result)
        {
            Logger.Log("Result:" + result.Message, LogLevel.INFO, "ProcessSupervisonResult");
            // On failure, the resource text is joined with the result's message, and the method
            // returns without calling the Api.
            if (!result.IsSuccess)
            {
                Message.Visibility = Visibility.Visible;
                BottomButtonLayout.Visibility = Visibility.Visible;
                Progress.Visibility = Visibility.Hidden;
                Message.Text = supervisionUI.Properties.Resources.SupervisionFailed + result.Message;
                return;
            }
            // A failed Api update is only logged, so navigation to SuccessPage still happens.
            try
            {
                await supervisionUI.Api.Api.Instance.SuperviseUpdateAsync(Device.UniqueDeviceID);
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message, LogLevel.ERROR, "ProcessSupervisonResult");
                Logger.Log(ex.StackTrace, LogLevel.ERROR, "ProcessSupervisonResult");
            }
            this.NavigationService.Navigate(new SuccessPage(Device));
        }

        /// <summary>
        /// Sets the image size and source for each of the three device types. Any other type keeps
        /// the image defined in XAML.
        /// </summary>
        private void BindImageSource()
        {
            switch (this.Device.DeviceType)
            {
                case supervisionUI.IMobileDevice.Models.IDeviceType.iPhone:
                    {
                        imageDevice.Width = 49;
                        imageDevice.Height = 95;
                        imageDevice.Source = new BitmapImage(new Uri("pack://application:,,,/Images/iphone-big.png"));
                        return;
                    }
                case supervisionUI.IMobileDevice.Models.IDeviceType.iPad:
                    {
                        imageDevice.Width = 64;
                        imageDevice.Height = 92;
                        imageDevice.Source = new BitmapImage(new Uri("pack://application:,,,/Images/i-pad-device.png"));
                        return;
                    }
                case supervisionUI.IMobileDevice.Models.IDeviceType.iPod:
                    {
                        imageDevice.Width = 44;
                        imageDevice.Height = 93;
                        imageDevice.Source = new BitmapImage(new Uri("pack://application:,,,/Images/i-pod-big.png"));
                        return;
                    }
            }
        }
    }
}
