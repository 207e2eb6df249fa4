using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// Scales sizes, fonts and images designed at 96 dpi to the screen's dpi.
    /// </summary>
    public static class ControlScale
    {
        private static int dpi;

        /// <summary>
        /// The screen's horizontal dpi, read once.
        /// </summary>
        private static int ScreenDpi
        {
            get
            {
                if (dpi == 0)
                {
                    using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        dpi = (int)graphics.DpiX;
                    }
                }

                return dpi;
            }
        }

        /// <summary>
        /// Scales a length in pixels at 96 dpi to the screen's dpi.
        /// </summary>
        public static int DPI(int value)
        {
            return (int)Math.Round(value * ScreenDpi / 96.0, MidpointRounding.AwayFromZero);
        }

        public static Size DPISize(Size size)
        {
            return new Size(DPI(size.Width), DPI(size.Height));
        }

        public static Point DPIPoint(Point point)
        {
            return new Point(DPI(point.X), DPI(point.Y));
        }

        public static Padding DPIPadding(Padding padding)
        {
            return new Padding(DPI(padding.Left), DPI(padding.Top), DPI(padding.Right), DPI(padding.Bottom));
        }

        /// <summary>
        /// A font in points scales with the screen by itself; a font in pixels is scaled here.
        /// </summary>
        public static Font DPIFont(Font font)
        {
            if (font.Unit != GraphicsUnit.Pixel)
            {
                return font;
            }

            return new Font(font.FontFamily, DPI((int)font.Size), font.Style, font.Unit);
        }

        /// <summary>
        /// Draws the image again at the given size.
        /// </summary>
        public static Image ResizeImage(Image image, int width, int height)
        {
            if (image == null || (image.Width == width && image.Height == height))
            {
                return image;
            }

            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, 0, 0, width, height);
            }

            return bitmap;
        }

        /// <summary>
        /// Takes the icon's image nearest the given size.
        /// </summary>
        public static Icon ResizeIcon(Icon icon, Size size)
        {
            return icon == null ? null : new Icon(icon, size);
        }

        /// <summary>
        /// Scales a grid's row selector image (designed at 96 dpi) to the screen's dpi.
        /// </summary>
        public static Image ResizeRowSelectorImage(Image image)
        {
            return image == null ? null : ResizeImage(image, DPI(image.Width), DPI(image.Height));
        }

        /// <summary>
        /// Returns an image list of square images of the given size at 96 dpi, scaled to the screen's dpi.
        /// </summary>
        public static ImageList ResizeImageList(ImageList imageList, int size)
        {
            int scaled = DPI(size);
            if (imageList.ImageSize.Width == scaled && imageList.ImageSize.Height == scaled)
            {
                return imageList;
            }

            ImageList result = new ImageList();
            result.ColorDepth = imageList.ColorDepth;
            result.TransparentColor = imageList.TransparentColor;
            result.ImageSize = new Size(scaled, scaled);
            for (int i = 0; i < imageList.Images.Count; i++)
            {
                string key = imageList.Images.Keys[i];
                Image image = ResizeImage(imageList.Images[i], scaled, scaled);
                if (string.IsNullOrEmpty(key))
                {
                    result.Images.Add(image);
                }
                else
                {
                    result.Images.Add(key, image);
                }
            }

            return result;
        }
    }
}
