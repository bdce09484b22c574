/*
 * Sets up a process-wide image lookup that searches the embedded resources of this assembly in
 * three folders and serves images by name and size. InitImageLoader must run first: it creates the
 * sources, hands them to ImageLoader and hooks the lookup event. That event's handler tries each
 * source in order and caches the outcome per name. The GetImage methods append a size suffix and
 * fall back to the bare name.
 */
using DevExpress.ExpressApp.Utils;
using System;
using System.Drawing;

namespace PelriNo.Images
{
    public static class ImageHelper
    {

        #region ImageLoader

        /// <summary>
        /// Guards InitImageLoader so that repeated calls do not add the sources or the handler
        /// again.
        /// </summary>
        static bool _Initialized = false;

        static System.Collections.Generic.List<ImageSource> _imageSources;

       
        public static void InitImageLoader()
        {
            if (!_Initialized)
            {
                string[] folderNames = {"Images", "DevExpress.Images", "BO" };
                _imageSources = new System.Collections.Generic.List<ImageSource>();
                foreach (string folderName in folderNames)
                {
                    _imageSources.Add(new SysaVelAssemblyResourceImageSource(folderName));
                }
                ImageLoader.Init(_imageSources.ToArray());
                ImageLoader.Instance.CustomGetImageInfo += ImageLoader_CustomGetImageInfo;
                _Initialized = true;
            }
        }
       
        /// <summary>
        /// The cache ignores case, so "save" and "Save" share one entry. A name that no source
        /// found is cached too and is not searched again.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, ImageInfo> cachedImages = new System.Collections.Generic.Dictionary<string, ImageInfo>(StringComparer.OrdinalIgnoreCase);
        static void ImageLoader_CustomGetImageInfo(object sender, CustomGetImageInfoEventArgs e)
        {
            ImageInfo imageInfo;
            if (!cachedImages.TryGetValue(e.ImageName, out imageInfo))
            {
                foreach (ImageSource imageSource in _imageSources)
                {
                    imageInfo = imageSource.FindImageInfo(e.ImageName, e.IsEnabled);
                    // The first non-empty result wins; when no source finds the name, the last
                    // source's empty result is the one cached.
                    if (!imageInfo.IsEmpty) break;

                }
                cachedImages.Add(e.ImageName, imageInfo);

            }
            e.ImageInfo = imageInfo;
            e.Handled = e.ImageInfo.Image != null;
        }


        #endregion

        #region GetImage
        public static Image GetImageSmall(string imageName)
        {
            return GetImage(imageName, "_12x12");
        }

        public static Image GetImage(string imageName)
        {
            return GetImage(imageName, "_16x16");
        }

        public static Image GetImageLarge(string imageName)
        {
            return GetImage(imageName, "_32x32");
        }

        public static Image GetImageExtraLarge(string imageName)
        {
            return GetImage(imageName, "_48x48");
        }
        internal static Image GetImage(string imageName, string suffix)
        {
            if (String.IsNullOrEmpty(imageName))
                return null;
            // For example, GetImageLarge("Save") asks for "Save_32x32" and, if that has no image,
            // retries with "Save". A null or empty name returns null before any lookup.
            ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo(imageName + suffix);
            if (imageInfo.Image == null && !String.IsNullOrEmpty(suffix))
            {
                imageInfo = ImageLoader.Instance.GetImageInfo(imageName);
            }
            return imageInfo.Image;
        }
        #endregion
    }
}
