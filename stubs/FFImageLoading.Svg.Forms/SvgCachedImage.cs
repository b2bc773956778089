// Stand-in for FFImageLoading.Svg.Forms (SvgCachedImage, SvgImageSourceConverter): the converter
// turns "resource://Name" into an image source over the app assembly's embedded resource Name.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage { }

    public class SvgImageSourceConverter : IValueConverter
    {
        const string Scheme = "resource://";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string text)) return null;
            if (!text.StartsWith(Scheme)) return (ImageSource)text;
            var assembly = Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
            using var stream = assembly?.GetManifestResourceStream(text.Substring(Scheme.Length));
            if (stream == null) return null;
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            var data = bytes.ToArray();
            // The bytes come back as a plain stream source, not the library's SVG source, so
            // nothing rasterizes them.
            return ImageSource.FromStream(() => new MemoryStream(data));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
