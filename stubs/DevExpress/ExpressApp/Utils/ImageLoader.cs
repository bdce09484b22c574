// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Utils): the image loader
// that finds images by name in the registered image sources.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;

namespace DevExpress.ExpressApp.Utils
{
    public enum ImageSourceState { NotInitialized, Initialized, Disabled }

    public class ImageInfo
    {
        public static readonly ImageInfo Empty = new ImageInfo(null, null);

        public ImageInfo(string imageName, Image image) { ImageName = imageName; Image = image; }

        public string ImageName { get; }
        public Image Image { get; }
        public bool IsEmpty => Image == null;
    }

    /// <summary>A source of named images: the derived source finds an image's stream.</summary>
    public abstract class ImageSource
    {
        protected ImageSourceState ImageSourceState { get; set; }

        protected abstract bool FindImageStream(string imageName, out string imageUrl, out Stream imageStream, out string resourceName, string imageFolder);

        public abstract List<string> GetImageNames();

        /// <summary>
        /// isEnabled is ignored, so a disabled caller gets the normal image; the library gives a
        /// grayed one for a disabled image.
        /// </summary>
        public ImageInfo FindImageInfo(string imageName, bool isEnabled)
        {
            if (!FindImageStream(imageName, out string url, out Stream stream, out string resourceName, null) || stream == null) return ImageInfo.Empty;
            using (stream) return new ImageInfo(imageName, Image.FromStream(new MemoryStream(ReadAll(stream))));
        }

        static byte[] ReadAll(Stream stream)
        {
            using (var copy = new MemoryStream()) { stream.CopyTo(copy); return copy.ToArray(); }
        }
    }

    public class CustomGetImageInfoEventArgs : HandledEventArgs
    {
        public CustomGetImageInfoEventArgs(string imageName, bool isEnabled) { ImageName = imageName; IsEnabled = isEnabled; }
        public string ImageName { get; }
        public bool IsEnabled { get; }
        public ImageInfo ImageInfo { get; set; }
    }

    public class ImageLoader
    {
        readonly List<ImageSource> sources = new List<ImageSource>();

        public static ImageLoader Instance { get; } = new ImageLoader();

        public event EventHandler<CustomGetImageInfoEventArgs> CustomGetImageInfo;

        public static void Init(params ImageSource[] imageSources)
        {
            Instance.sources.Clear();
            Instance.sources.AddRange(imageSources);
        }

        public ImageInfo GetImageInfo(string imageName)
        {
            var args = new CustomGetImageInfoEventArgs(imageName, true);
            CustomGetImageInfo?.Invoke(this, args);
            if (args.Handled && args.ImageInfo != null) return args.ImageInfo;
            foreach (ImageSource source in sources)
            {
                ImageInfo info = source.FindImageInfo(imageName, true);
                if (!info.IsEmpty) return info;
            }
            return ImageInfo.Empty;
        }
    }
}
