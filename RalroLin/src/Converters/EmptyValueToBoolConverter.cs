using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalroLin.Converters
{
    /// <summary>
    /// True when the value has text; false for null, empty or blank.
    /// </summary>
    public class EmptyValueToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
