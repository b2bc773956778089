// Stand-in for FFImageLoading.Work (ImageSource kind, ITransformation): names only, no member is used.
namespace FFImageLoading.Work
{
    public enum ImageSource { }

    public interface ITransformation { }
}
