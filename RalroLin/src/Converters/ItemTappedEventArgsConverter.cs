using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalroLin.Converters
{
    /// <summary>
    /// Turns a list's ItemTapped event arguments into the tapped item, for a command parameter.
    /// </summary>
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
