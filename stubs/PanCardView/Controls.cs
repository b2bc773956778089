// Stand-in for PanCardView.Controls (IndicatorsControl, LeftArrowControl, RightArrowControl):
// plain views over the cards that keep their settings.
using Xamarin.Forms;

namespace PanCardView.Controls
{
    public abstract class FadingControl : View
    {
        public static readonly BindableProperty ToFadeDurationProperty = BindableProperty.Create(nameof(ToFadeDuration), typeof(int), typeof(FadingControl), 0);
        public int ToFadeDuration { get => (int)GetValue(ToFadeDurationProperty); set => SetValue(ToFadeDurationProperty, value); }
    }

    /// <summary>
    /// Neither arrow here reacts to taps, unlike PanCardView's arrows, which move the parent view's
    /// selected index.
    /// </summary>
    public class LeftArrowControl : FadingControl { }
    public class RightArrowControl : FadingControl { }

    public class IndicatorsControl : FadingControl
    {
        public static readonly BindableProperty SelectedIndicatorStyleProperty = BindableProperty.Create(nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl));
        public static readonly BindableProperty UnselectedIndicatorStyleProperty = BindableProperty.Create(nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl));
        public Style SelectedIndicatorStyle { get => (Style)GetValue(SelectedIndicatorStyleProperty); set => SetValue(SelectedIndicatorStyleProperty, value); }
        public Style UnselectedIndicatorStyle { get => (Style)GetValue(UnselectedIndicatorStyleProperty); set => SetValue(UnselectedIndicatorStyleProperty, value); }
    }
}
