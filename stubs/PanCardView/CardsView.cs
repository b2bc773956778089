// Stand-in for PanCardView (CardsView, CarouselView): holds the items, their template and the
// selected index (which the phone's swipe sets); the processors only animate, so they are taken
// and not used. Child controls are laid over the whole view.
using System.Collections;
using Xamarin.Forms;
using PanCardView.Processors;

namespace PanCardView
{
    public class CardsView : Layout<View>
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay);
        public static readonly BindableProperty IsCyclicalProperty = BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CardsView), false);
        public static readonly BindableProperty SlideShowDurationProperty = BindableProperty.Create(nameof(SlideShowDuration), typeof(int), typeof(CardsView), 0);

        /// <summary>
        /// The items and template are only stored: no item view is built from them here, while
        /// PanCardView builds the selected item's view from the template.
        /// </summary>
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public bool IsCyclical { get => (bool)GetValue(IsCyclicalProperty); set => SetValue(IsCyclicalProperty, value); }
        public int SlideShowDuration { get => (int)GetValue(SlideShowDurationProperty); set => SetValue(SlideShowDurationProperty, value); }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in Children) LayoutChildIntoBoundingRegion(child, new Rectangle(x, y, width, height));
        }
    }

    public class CarouselView : CardsView
    {
        public CarouselView(ViewProcessor processor) { }
        public CarouselView(ViewProcessor frontViewProcessor, ViewProcessor backViewProcessor) { }
    }
}
