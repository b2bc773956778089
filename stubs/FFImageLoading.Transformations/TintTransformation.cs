// Stand-in for FFImageLoading.Transformations (TintTransformation): keeps the tint settings.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class TintTransformation : ITransformation
    {
        public bool EnableSolidColor { get; set; }
        public string HexColor { get; set; }
    }
}
