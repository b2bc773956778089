/*
 * Divides a percentage by 100 for a volume and multiplies back, so 50.0 gives 0.5; a value that is
 * not a double gives full volume.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalroLin.Converters
{
    public class PercentToVolumeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double percent ? percent / 100 : 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double volume ? volume * 100 : 100.0;
        }
    }
}
