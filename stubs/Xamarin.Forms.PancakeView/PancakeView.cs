// Stand-in for Xamarin.Forms.PancakeView (PancakeView, Border): a ContentView keeping its corner
// radius and border.
namespace Xamarin.Forms.PancakeView
{
    public class Border
    {
        public Color Color { get; set; }
        public double Thickness { get; set; }
    }

    /// <summary>
    /// Only keeps the values; the library's renderer draws the corners and border, and nothing here
    /// does.
    /// </summary>
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));
        public static readonly BindableProperty BorderProperty = BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView));

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Border Border { get => (Border)GetValue(BorderProperty); set => SetValue(BorderProperty, value); }
    }
}
