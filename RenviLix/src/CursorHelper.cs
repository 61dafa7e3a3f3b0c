using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenviLix
{
    public static class CursorHelper
    {
        /// <summary>
        /// Hotspot of the hammer images at scale 1, the same as in the Whack-a-Mole window.
        /// </summary>
        public static readonly double hammer_Offset_X = 68;
        public static readonly double hammer_Offset_Y = 32;

        /// <summary>
        /// The hammer is drawn for 200 px moles; on the mascot it is sized to the mascot's width.
        /// </summary>
        public static double MascotScaleConverter(double mascotScale)
        {
            return mascotScale * AppInfo.DefaultWidth / 200.0;
        }

        /// <summary>
        /// The Whack-a-Mole cursor image of that name, sized by scale.
        /// </summary>
        public static Image GetCursorImage(string name, double scale)
        {
            BitmapImage source = ImageHelper.OpenBitmapImage("pack://application:,,,/Resource/WhackAMole/" + name + ".png");
            return new Image() { Source = source, Width = source.Width * scale, Height = source.Height * scale, Stretch = Stretch.Fill };
        }

        /// <summary>
        /// Renders the image into a 32-bit .cur in memory with the given hotspot.
        /// </summary>
        public static Cursor CreateCursor(Image image, int hotX, int hotY)
        {
            int width = (int)Math.Ceiling(double.IsNaN(image.Width) ? image.Source.Width : image.Width);
            int height = (int)Math.Ceiling(double.IsNaN(image.Height) ? image.Source.Height : image.Height);
            image.Measure(new Size(width, height));
            image.Arrange(new Rect(0, 0, width, height));
            RenderTargetBitmap render = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            render.Render(image);
            FormatConvertedBitmap bgra = new FormatConvertedBitmap(render, PixelFormats.Bgra32, null, 0);
            byte[] pixels = new byte[width * height * 4];
            bgra.CopyPixels(pixels, width * 4, 0);

            int maskSize = (width + 31) / 32 * 4 * height;
            int imageSize = 40 + pixels.Length + maskSize;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // ICONDIR (type 2 = cursor) and one entry holding the hotspot.
            writer.Write((short)0);
            writer.Write((short)2);
            writer.Write((short)1);
            writer.Write((byte)width);
            writer.Write((byte)height);
            writer.Write((short)0);
            writer.Write((short)hotX);
            writer.Write((short)hotY);
            writer.Write(imageSize);
            writer.Write(22);
            // BITMAPINFOHEADER; the height counts the colour rows and the mask rows.
            writer.Write(40);
            writer.Write(width);
            writer.Write(height * 2);
            writer.Write((short)1);
            writer.Write((short)32);
            writer.Write(0);
            writer.Write(pixels.Length + maskSize);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            for (int y = height - 1; y >= 0; y--)
                writer.Write(pixels, y * width * 4, width * 4);
            writer.Write(new byte[maskSize]);
            writer.Flush();
            stream.Position = 0;
            return new Cursor(stream);
        }

        /// <summary>
        /// After the delay the element gets the arrow back, unless a cursor was given and has been
        /// replaced meanwhile.
        /// </summary>
        public static async void Cursor_DelayRecovery(Cursor cursor, FrameworkElement element, int delay)
        {
            await Task.Delay(delay);
            if (cursor == null || element.Cursor == cursor)
                element.Cursor = Cursors.Arrow;
        }
    }
}
