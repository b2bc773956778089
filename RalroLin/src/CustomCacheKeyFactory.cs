using FFImageLoading.Forms;
using RalroLin.Models;
using Xamarin.Forms;

namespace RalroLin
{
    /// <summary>
    /// Caches each image under its source together with the bound item's id, so recycled cells
    /// never show another item's image.
    /// </summary>
    public class CustomCacheKeyFactory : ICacheKeyFactory
    {
        public string GetKey(ImageSource imageSource, object bindingContext)
        {
            string source = imageSource switch
            {
                UriImageSource uri => uri.Uri?.ToString(),
                FileImageSource file => file.File,
                _ => imageSource?.ToString()
            };

            return bindingContext is BaseEntity entity ? $"{source};{entity.Id}" : source;
        }
    }
}
