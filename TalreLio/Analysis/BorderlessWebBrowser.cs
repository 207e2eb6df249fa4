/*
 * A web browser control that flips one bit of its extended window style, using XOR on the creation
 * parameters, before its window is created.
 */
using System.Windows.Forms;
using AxSHDocVw;

namespace Analysis
{
    internal sealed class BorderlessWebBrowser : AxWebBrowser
    {
        public BorderlessWebBrowser(): base()
        {
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle = cp.ExStyle ^ 0x00800000;
                return cp;
            }
        }
    }
}
