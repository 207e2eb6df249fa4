using System.Drawing;

namespace DocComments
{
    /// <summary>
    /// The icon the system shows for a file (the project list of the help dialog), drawn on the
    /// list's background.
    /// </summary>
    internal static class ShellIconHelper
    {
        internal enum IconSize
        {
            Large,
            Small
        }

        public static Image GetFileIcon(string path, IconSize size, bool linkOverlay, Color backColor)
        {
            int side = size == IconSize.Small ? 16 : 32;
            using (Icon icon = Icon.ExtractAssociatedIcon(path))
            {
                Bitmap image = new Bitmap(side, side);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(backColor);
                    graphics.DrawIcon(icon, new Rectangle(0, 0, side, side));
                }
                return image;
            }
        }
    }
}
