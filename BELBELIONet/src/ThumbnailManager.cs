using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Threading;

namespace BELBELIO.Net
{
    public interface ImageSourceSetter
    {
        void setImageSource(ImageSource imageSource);
    }

    /// <summary>
    /// Loads each web image once and hands it to every setter that asked for it, on the
    /// dispatcher of the thread that asked.
    /// </summary>
    public class ThumbnailManager
    {
        public static readonly ThumbnailManager instance = new ThumbnailManager();

        readonly Dictionary<string, ImageSource> images = new Dictionary<string, ImageSource>();
        readonly Dictionary<string, List<ImageSourceSetter>> waiting = new Dictionary<string, List<ImageSourceSetter>>();

        public void load(ImageSourceSetter setter, string url)
        {
            // Captured before the download starts. The image is built and all waiting setters run
            // on this dispatcher, even setters added later from other threads.
            var dispatcher = Dispatcher.CurrentDispatcher;
            lock (images)
            {
                ImageSource image;
                // A cached image is handed over at once, on the calling thread.
                if (images.TryGetValue(url, out image))
                {
                    setter.setImageSource(image);
                    return;
                }
                // A download for this url is already running, so the setter waits on it and no
                // second request is made.
                if (waiting.ContainsKey(url))
                {
                    waiting[url].Add(setter);
                    return;
                }
                waiting[url] = new List<ImageSourceSetter> { setter };
            }

            new HttpClient().download(url, (data) =>
            {
                dispatcher.Invoke(() =>
                {
                    ImageSource image = data.ToBitmapImage();
                    List<ImageSourceSetter> setters;
                    lock (images)
                    {
                        images[url] = image;
                        setters = waiting[url];
                        waiting.Remove(url);
                    }
                    // Runs after the lock is released, so other threads are not held while setters
                    // run.
                    setters.ForEach(s => s.setImageSource(image));
                });
            }, (msg) =>
            {
                // Waiting setters are dropped without a call and nothing is cached. The next load
                // for this url downloads again.
                lock (images)
                {
                    waiting.Remove(url);
                }
            });
        }
    }
}
