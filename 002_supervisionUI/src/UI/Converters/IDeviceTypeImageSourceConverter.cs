/*
 * Maps an IDeviceType value to a device image for WPF bindings. It returns null for any value that
 * is not an IDeviceType, and picks a file name from the Images folder for iPhone, iPad and iPod.
 * The converter works one way only.
 */
using supervisionUI.IMobileDevice.Models;
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace supervisionUI.UI.Converters
{
    class IDeviceTypeImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning null leaves the bound image target without a source.
            if (!(value is IDeviceType))
            {
                return null;
            }

            string imageNameToReturn = string.Empty;
            if (value is IDeviceType)
            {
                var deviceType = (IDeviceType)value;
                switch (deviceType)
                {
                    case IDeviceType.iPhone:
                        imageNameToReturn = "iphone-device.png";
                        break;
                    case IDeviceType.iPad:
                        imageNameToReturn = "i-pad-device.png";
                        break;
                    case IDeviceType.iPod:
                        imageNameToReturn = "i-pod-small.png";
                        break;
                }
            }
            // The pack URI points to a resource built into the application assembly.
            return new BitmapImage(new Uri("pack://application:,,,/Images/" + imageNameToReturn));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
