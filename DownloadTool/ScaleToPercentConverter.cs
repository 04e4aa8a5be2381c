/*
 * WPF converter between a scale factor and a whole-number percentage: 1.256 becomes 125.0, and
 * 125.0 converts back to 1.25.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DownloadTool
{
    public class ScaleToPercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)(int)((double)value * 100.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value / 100.0;
        }
    }
}
