using System.Linq;
using System.ServiceProcess;
using supervisionUI.Utils;

namespace supervisionUI.iTunes
{
    static class AppleMobileDeviceServiceCheck
    {
        /// <summary>
        /// Process name of the Apple Mobile Device process that the Store edition of iTunes runs
        /// without the service.
        /// </summary>
        public static string APPLE_MOBILE_DEVICE_PROCESS_NAME = "AppleMobileDeviceProcess";

        /// <summary>
        /// SERVICE when the Apple Mobile Device service runs, PROCESS when only its process runs,
        /// NOT_FOUND otherwise.
        /// </summary>
        public static AppleServiceInfo AppleMobiledeviceServiceCheck()
        {
            if (ServiceController.GetServices().Any(service =>
                (service.DisplayName.Contains(ITunesConstants.APPLE_MOBILE_DEVICE_SERVICE_NAME) || service.ServiceName.Contains(ITunesConstants.APPLE_MOBILE_DEVICE_SERVICE_NAME))
                && service.Status == ServiceControllerStatus.Running))
                return AppleServiceInfo.SERVICE;
            if (WindowsUtils.IsProcessRunningInForeground(APPLE_MOBILE_DEVICE_PROCESS_NAME))
                return AppleServiceInfo.PROCESS;
            return AppleServiceInfo.NOT_FOUND;
        }
    }
}
