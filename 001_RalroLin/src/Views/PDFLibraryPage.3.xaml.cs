using Lottie.Forms;
using RalroLin.Cells;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalroLin.Views
{
    public partial class PDFLibraryPage : ContentPage
    {
        private static DataTemplate CreateLoadingAnimationTemplate()
        {
            return new DataTemplate(() =>
            {
                var animation = new AnimationView
                {
                    HeightRequest = GetAnimationHeight(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                // Each template instance gets its own name scope, so names inside one card or
                // animation never clash with those in another.
                NameScope.SetNameScope(animation, new NameScope());
                // Binds to the whole item, so each item in the list is itself the animation
                // source.
                animation.SetBinding(AnimationView.AnimationProperty, ".");
                animation.SetValue(AnimationView.RepeatModeProperty, RepeatMode.Infinite);
                animation.SetValue(AnimationView.RepeatCountProperty, 1);
                return animation;
            });
        }

        private static double GetAnimationHeight()
        {
            // Phone height is the same on every platform; only tablets differ by platform.
            if (Device.Idiom == TargetIdiom.Phone)
                return 230;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                if (Device.RuntimePlatform == Device.Android)
                    return 450;
                if (Device.RuntimePlatform == Device.iOS)
                    return 600;
            }

            // -1 leaves the height unset, so layout sizes the animation itself on desktop, TV,
            // watch or a tablet on another platform.
            return -1;
        }

        private static DataTemplate CreatePdfItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new PdfTemplate();
                NameScope.SetNameScope(cell, new NameScope());
                return cell;
            });
        }
    }
}
