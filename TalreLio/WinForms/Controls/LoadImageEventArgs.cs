using System;
using System.Drawing;

namespace TalreLio.WinForms.Controls
{
    /// <summary>
    /// Asks the handler for the image of an IMG source or the page background; the handler sets Image.
    /// </summary>
    public class LoadImageEventArgs : EventArgs
    {
        private readonly string source;
        private Image image;

        public LoadImageEventArgs(string source, Image image)
        {
            this.source = source;
            this.image = image;
        }

        public string Source
        {
            get { return source; }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; }
        }
    }
}
