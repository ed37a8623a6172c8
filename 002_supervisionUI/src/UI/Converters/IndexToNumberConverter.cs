/*
 * Turns a zero-based int index into a one-based number for display, so 0 becomes 1 and 4 becomes
 * 5. Any value that is not an int shows as an empty string.
 */
using System;
using System.Windows.Data;

namespace supervisionUI.UI.Converters
{
    class IndexToNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int)
            {
                int indexValue = (int)value;
                return indexValue + 1;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
