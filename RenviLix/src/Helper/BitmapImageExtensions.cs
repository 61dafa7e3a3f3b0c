using System.Collections.Concurrent;
using System.Windows.Media.Imaging;

namespace RenviLix.Helper.BitmapImageExtensions
{
    /// <summary>
    /// Pixel sizes taken once on the UI thread, so the game's pool threads can read them. The
    /// image is frozen as well, which makes it readable from any thread.
    /// </summary>
    public static class BitmapImageExtensions
    {
        private static readonly ConcurrentDictionary<BitmapImage, (int Width, int Height)> imagesSize = new ConcurrentDictionary<BitmapImage, (int Width, int Height)>();

        public static void SetPixelSize(this BitmapImage image)
        {
            imagesSize[image] = (image.PixelWidth, image.PixelHeight);
            if (image.CanFreeze)
                image.Freeze();
        }

        public static int GetPixelWidth(this BitmapImage image)
        {
            return imagesSize.TryGetValue(image, out var size) ? size.Width : image.PixelWidth;
        }

        public static int GetPixelHeight(this BitmapImage image)
        {
            return imagesSize.TryGetValue(image, out var size) ? size.Height : image.PixelHeight;
        }

        public static void ClearImagesSize()
        {
            imagesSize.Clear();
        }
    }
}
