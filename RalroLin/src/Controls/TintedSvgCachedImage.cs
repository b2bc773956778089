using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace RalroLin.Controls
{
    /// <summary>
    /// An SVG image painted in one solid colour.
    /// </summary>
    public class TintedSvgCachedImage : SvgCachedImage
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            nameof(TintColor), typeof(Color), typeof(TintedSvgCachedImage), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((TintedSvgCachedImage)bindable).UpdateTint());

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        void UpdateTint()
        {
            // A new list (rather than changing the old one) makes the image reload with the tint.
            Transformations = new List<ITransformation>
            {
                new TintTransformation { HexColor = TintColor.ToHex(), EnableSolidColor = true }
            };
        }
    }
}
