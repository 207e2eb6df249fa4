using System.Drawing;
using System.Windows.Forms;

namespace DocComments
{
    /// <summary>
    /// Stands for imageList.ImageSize = size.
    /// </summary>
    internal static class Holder126
    {
        public static void Invoke(ImageList imageList, Size size)
        {
            imageList.ImageSize = size;
        }
    }
}
