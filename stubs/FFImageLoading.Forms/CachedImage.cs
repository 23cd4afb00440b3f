// Stand-in for FFImageLoading.Forms (not served here): the cached image view with the properties the
// XAML sets. Drawing and loading images is the renderer's work, which is not rebuilt on this machine.
using System;
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading
{
    /// <summary>Only its namespace is imported by the app.</summary>
    public static class ImageService
    {
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }

    public class ImageInformation
    {
        public int OriginalWidth { get; set; }

        public int OriginalHeight { get; set; }
    }
}

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation)
            {
                ImageInformation = imageInformation;
            }

            public ImageInformation ImageInformation { get; }
        }
    }

    /// <summary>
    /// This view loads and draws nothing in this stub, so Success is never raised; FFImageLoading's
    /// CachedImage loads Source and raises Success once the image is loaded.
    /// </summary>
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty CacheDurationProperty =
            BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage));

        public static readonly BindableProperty TransformationsProperty =
            BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage),
                defaultValueCreator: bindable => new List<ITransformation>());

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        public TimeSpan? CacheDuration
        {
            get => (TimeSpan?)GetValue(CacheDurationProperty);
            set => SetValue(CacheDurationProperty, value);
        }

        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }

        /// <summary>Raised by the renderer once the image is loaded.</summary>
        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        /// <summary>
        /// The body is empty in this stub; on Android, FFImageLoading uses this call to set up its
        /// image renderer and, if asked, its fast renderer.
        /// </summary>
        public static void Init(bool? enableFastRenderer)
        {
        }

        public static void InitImageViewHandler()
        {
        }
    }
}
