/*
 * Enums for device events, device families and connection kinds; USB is 1, so WIFI is 2.
 */
namespace supervisionUI.IMobileDevice.Models
{
    internal enum IDeviceEvent
    {
        DeviceAdd,
        DeviceRemove
    }

    public enum IDeviceType
    {
        iPhone,
        iPad,
        iPod
    } 

    public enum IDeviceConnectionType
    {
        USB = 1,
        WIFI
    }
}
