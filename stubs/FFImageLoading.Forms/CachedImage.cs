// Stand-in for FFImageLoading.Forms (CachedImage, ICacheKeyFactory): an image view that keeps its
// sources; nothing is downloaded or cached, so its CacheKeyFactory is kept and not asked.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public interface ICacheKeyFactory
    {
        string GetKey(ImageSource imageSource, object bindingContext);
    }

    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);
        public static readonly BindableProperty CacheKeyFactoryProperty = BindableProperty.Create(nameof(CacheKeyFactory), typeof(ICacheKeyFactory), typeof(CachedImage));

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
        public ImageSource ErrorPlaceholder { get => (ImageSource)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }
        public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public ICacheKeyFactory CacheKeyFactory { get => (ICacheKeyFactory)GetValue(CacheKeyFactoryProperty); set => SetValue(CacheKeyFactoryProperty, value); }
        /// <summary>
        /// Transformations is a plain list here, not bindable as in the library, so it cannot be
        /// set through bindings or styles; the list is only stored and never applied to an image.
        /// </summary>
        public List<Work.ITransformation> Transformations { get; set; } = new List<Work.ITransformation>();
    }
}
