using supervisionUI.Utils;
using System;
using System.Linq;
using System.ServiceProcess;

namespace supervisionUI.iTunes
{
    static class ITunesConstants
    {
        /// <summary>
        /// Process name of iTunes application.
        /// </summary>
        public static string iTUNES_APP_PROCESS_NAME = "iTunes";

        /// <summary>
        /// Service name of the Apple Mobile Device service.
        /// </summary>
        public static string APPLE_MOBILE_DEVICE_SERVICE_NAME = "Apple Mobile Device Service";
    }

    static class ITunesManager
    {
        /// <summary>
        /// Simply checks if the iTunes app is running.
        /// </summary>
        /// <returns>True if iTunes is running else false.</returns>
        public static bool IsITunesAppRunning()
        {
            return WindowsUtils.IsProcessRunningInForeground(ITunesConstants.iTUNES_APP_PROCESS_NAME);
        }

        /// <summary>
        /// Checks if the Apple Mobile Device service is installed.
        /// </summary>
        /// <returns>True if the service exists else false.</returns>
        public static bool IsAppleMobileDeviceServiceExists()
        {
            // The match is a case-sensitive substring test against both the display name and the
            // service name, so a service whose name only contains the constant also counts.
            return ServiceController.GetServices().Any(service => service.DisplayName.Contains(ITunesConstants.APPLE_MOBILE_DEVICE_SERVICE_NAME)
            || service.ServiceName.Contains(ITunesConstants.APPLE_MOBILE_DEVICE_SERVICE_NAME));
        }

        /// <summary>
        /// Starts the Apple Mobile Device service if it is not running.
        /// </summary>
        /// <returns>True if the service is running else false.</returns>
        public static bool StartMobileDeviceService()
        {
            var mobileDeviceService = ServiceController.GetServices().Where(service => service.ServiceName.Contains(ITunesConstants.APPLE_MOBILE_DEVICE_SERVICE_NAME)
            || service.DisplayName.Contains(ITunesConstants.APPLE_MOBILE_DEVICE_SERVICE_NAME)).FirstOrDefault();
            if (mobileDeviceService != null)
            {
                if (mobileDeviceService.Status == ServiceControllerStatus.Running)
                    return true;

                // Start only asks for the service to start; the wait that follows is what gives it
                // time to come up.
                mobileDeviceService.Start();

                // If the service is not running within five seconds, WaitForStatus throws a
                // System.ServiceProcess.TimeoutException, and the status checked below is not Running.
                try
                {
                    mobileDeviceService.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(5));
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                }

                if (mobileDeviceService.Status == ServiceControllerStatus.Running)
                    return true;
                else
                    return false;
            }
            // No matching service was found, so there is nothing to start.
            return false;
        }
    }
}
