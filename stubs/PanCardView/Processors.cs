// Stand-in for PanCardView.Processors: the swipe animation settings; nothing is animated here.
namespace PanCardView.Processors
{
    public abstract class ViewProcessor
    {
        public double ScaleFactor { get; set; }
        public double OpacityFactor { get; set; }
        public double RotationFactor { get; set; }
    }

    public class CarouselProcessor : ViewProcessor { }
    public class BaseCarouselFrontViewProcessor : ViewProcessor { }
    public class BaseCarouselBackViewProcessor : ViewProcessor { }
}
