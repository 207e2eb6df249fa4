using System.Windows.Forms;
using Support;

namespace TalreLio.CodeItRight.Gui
{
    /// <summary>
    /// A borderless tree view hosted in a FramedViewControl. Its background shows whether it is
    /// enabled.
    /// </summary>
    public sealed class FlatTreeView : FramedViewControl
    {
        private ThreeStateTreeView treeView;

        public FlatTreeView()
        {
            this.treeView = new ThreeStateTreeView();
            this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            Control = this.treeView;
        }

        public ThreeStateTreeView TreeView
        {
            get
            {
                return this.treeView;
            }

        }
        /// <summary>
        /// this is a override to the enabled property so that we can use the value to adjust the colours
        /// </summary>
        public new bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;

                // keep these lines they adjust the color
                TreeView treeView = this.treeView;
                // The frame and the tree share one colour, so the missing border leaves no visible
                // seam.
                System.Drawing.Color background = (!value) ? System.Drawing.SystemColors.Control : System.Drawing.SystemColors.Window;
                this.BackColor = background;
                treeView.BackColor = background;
            }
        }

        public void ScrollToTop()
        {
            // Sends a native scroll message straight to the tree's window. Reading Handle creates
            // that window if it does not exist yet. The return value is not used.
            int i = NativeMethods.SendMessage(this.TreeView.Handle, 277, 6, 0);
        }
    }
}
