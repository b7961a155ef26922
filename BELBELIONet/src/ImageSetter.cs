/*
 * Adapters let a loaded ImageSource reach different targets through setImageSource: an Image
 * control, an ImageBrush or any callback. Each loadWebImage extension wraps its target in the
 * matching adapter and passes it, together with the url, to ThumbnailManager.instance.load.
 * ToBitmapImage separately turns raw bytes into a BitmapImage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BELBELIO.Net
{
    public class ImageImageSourceSetter:ImageSourceSetter
    {
        public Image image;

        public void setImageSource(ImageSource imageSource)
        {
            image.Source = imageSource;
        }
    }

    public class ImageBrushImageSourceSetter : ImageSourceSetter
    {
        public ImageBrush brush;

        public void setImageSource(ImageSource imageSource)
        {
            brush.ImageSource = imageSource;
        }
    }

    public class DelegateImageSourceSetter : ImageSourceSetter
    {
        public Action<ImageSource> action;

        public void setImageSource(ImageSource imageSource)
        {
            // A null action is allowed and just drops the image.
            if (action != null)
            {
                action(imageSource);
            }
        }
    }

    /**
     * 확장 메서드
     */ 
    public static class ImageSourceSetterExtensions
    {
        public static void loadWebImage(this Image image, string url)
        {
            var setter = new ImageImageSourceSetter { image = image };
            ThumbnailManager.instance.load(setter, url);
        }

        public static void loadWebImage(this ImageBrush brush, string url)
        {
            var setter = new ImageBrushImageSourceSetter { brush = brush };
            ThumbnailManager.instance.load(setter, url);
        }

        public static void loadWebImage(this Action<ImageSource> action, string url)
        {
            var setter = new DelegateImageSourceSetter { action = action };
            ThumbnailManager.instance.load(setter, url);
        }

        public static BitmapImage ToBitmapImage(this Byte[] array)
        {
            using (var stream = new System.IO.MemoryStream(array))
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes the bitmap read all of its data during EndInit, so the using block
                // can dispose the MemoryStream right after; without it the bitmap would read from
                // a closed stream later.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                return image;
            }
        }

    }
}
