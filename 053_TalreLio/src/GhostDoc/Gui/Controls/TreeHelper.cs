/*
 * Shows a one-row strip of four image links and turns their clicks into the ExpandAll,
 * CollapseAll, CheckAll and UncheckAll events, always raised with this control as sender. The
 * control never touches a tree itself, so a host must subscribe to these events and do the work.
 * The constructor builds the links and then rescales their icons for the screen DPI. On each
 * Resize, the links are laid out again left to right with a DPI-scaled gap, replacing the fixed
 * designer positions. Setting BackColor passes the color on to every link.
 */
namespace TalreLio.GhostDoc.Gui.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using TalreLio.Core.Utils;
    using Sentinels;

    public sealed class TreeHelper : UserControl
    {
        private ImageLink lnkExpandAll;
        private ImageLink lnkCollapseAll;
        private ImageLink lnkCheckAll;
        private ImageLink lnkUncheckAll;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public TreeHelper()
        {
            // This must run first because it creates the links and assigns the icons that the next
            // lines resize; otherwise the link fields would still be null.
            InitializeComponent();

            // One scaled value serves as both width and height, so every icon stays square and all
            // four match.
            var imageSize = ControlScale.DPI(16);

            lnkExpandAll.Image = ControlScale
                .ResizeImage(lnkExpandAll.Image, imageSize, imageSize);

            lnkCollapseAll.Image = ControlScale
                .ResizeImage(lnkCollapseAll.Image, imageSize, imageSize);

            lnkCheckAll.Image = ControlScale
                .ResizeImage(lnkCheckAll.Image, imageSize, imageSize);

            lnkUncheckAll.Image = ControlScale
                .ResizeImage(lnkUncheckAll.Image, imageSize, imageSize);
        }

        private void InitializeComponent()
        {
            lnkExpandAll = new ImageLink();
            lnkCollapseAll = new ImageLink();
            lnkCheckAll = new ImageLink();
            lnkUncheckAll = new ImageLink();
            SuspendLayout();

            // lnkExpandAll
            lnkExpandAll.Active = true;
            lnkExpandAll.BackColor = Color.Transparent;
            lnkExpandAll.Image = AppIconResource.ExpandAll;
            lnkExpandAll.LinkText = "Expand all";
            lnkExpandAll.Location = new Point(0, 0);
            lnkExpandAll.Name = "c_lnkExpandAll";
            lnkExpandAll.Size = new Size(88, 16);
            lnkExpandAll.TabIndex = 0;
            lnkExpandAll.Click += lnkExpandAll_Click;

            // lnkCollapseAll
            lnkCollapseAll.Active = true;
            lnkCollapseAll.BackColor = Color.Transparent;
            lnkCollapseAll.Image = AppIconResource.CollapseAll;
            lnkCollapseAll.LinkText = "Collapse all";
            lnkCollapseAll.Location = new Point(88, 0);
            lnkCollapseAll.Name = "c_lnkCollapseAll";
            lnkCollapseAll.Size = new Size(88, 16);
            lnkCollapseAll.TabIndex = 1;
            lnkCollapseAll.Click += lnkCollapseAll_Click;

            // lnkCheckAll
            lnkCheckAll.Active = true;
            lnkCheckAll.BackColor = Color.Transparent;
            lnkCheckAll.Image = AppIconResource.CheckAll;
            lnkCheckAll.LinkText = "Check all";
            lnkCheckAll.Location = new Point(176, 0);
            lnkCheckAll.Name = "c_lnkCheckAll";
            lnkCheckAll.Size = new Size(80, 16);
            lnkCheckAll.TabIndex = 2;
            lnkCheckAll.Click += lnkCheckAll_Click;

            // lnkUncheckAll
            lnkUncheckAll.Active = true;
            lnkUncheckAll.BackColor = Color.Transparent;
            lnkUncheckAll.Image = AppIconResource.UncheckAll;
            lnkUncheckAll.LinkText = "Uncheck all";
            lnkUncheckAll.Location = new Point(256, 0);
            lnkUncheckAll.Name = "c_lnkUncheckAll";
            lnkUncheckAll.Size = new Size(88, 16);
            lnkUncheckAll.TabIndex = 3;
            lnkUncheckAll.Click += lnkUncheckAll_Click;

            // TreeHelper
            Font = new Font("Tahoma", 8.25f);
            Controls.Add(lnkUncheckAll);
            Controls.Add(lnkCheckAll);
            Controls.Add(lnkCollapseAll);
            Controls.Add(lnkExpandAll);
            Name = "TreeHelper";
            Size = new Size(472, 16);
            Resize += TreeHelper_Resize;
            ResumeLayout(false);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Occurs when the user wants all tree nodes to be expanded.
        /// </summary>
        public event EventHandler ExpandAll;

        /// <summary>
        /// Occurs when the user wants all tree nodes to be collapsed.
        /// </summary>
        public event EventHandler CollapseAll;

        /// <summary>
        /// Occurs when the user wants all tree nodes to be checked.
        /// </summary>
        public event EventHandler CheckAll;

        /// <summary>
        /// Occurs when the user wants all tree nodes to be unchecked.
        /// </summary>
        public event EventHandler UncheckAll;

        /// <summary>
        /// Gets or sets the background color for the control.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public new Color BackColor
        {
            get { return base.BackColor; }

            // Each link starts with a transparent background, so without this step the links would
            // keep that color rather than following the control.
            set
            {
                base.BackColor = value;
                lnkUncheckAll.BackColor = value;
                lnkCheckAll.BackColor = value;
                lnkCollapseAll.BackColor = value;
                lnkExpandAll.BackColor = value;
            }
        }

        /// <summary>
        /// Each link is placed from the Right edge of the one before it, so these lines must stay
        /// in this order. For example, if ExpandAll is 88 wide and DPI(10) gives 10, CollapseAll
        /// starts at 98 instead of the designer's 88.
        /// </summary>
        private void TreeHelper_Resize(object sender, EventArgs e)
        {
            lnkExpandAll.Location = new Point(0, 0);
            lnkCollapseAll.Location = new Point(
                lnkExpandAll.Right + ControlScale.DPI(10), 0);
            lnkCheckAll.Location = new Point(
                lnkCollapseAll.Right + ControlScale.DPI(10), 0);
            lnkUncheckAll.Location = new Point(
                lnkCheckAll.Right + ControlScale.DPI(10), 0);
        }

        /// <summary>
        /// When nobody has subscribed, the event is skipped; the handler receives this control, not
        /// the clicked link.
        /// </summary>
        private void lnkExpandAll_Click(object sender, EventArgs e)
        {
            if (ExpandAll != null) ExpandAll(this, EventArgs.Empty);
        }

        private void lnkCollapseAll_Click(object sender, EventArgs e)
        {
            if (CollapseAll != null) CollapseAll(this, EventArgs.Empty);
        }

        private void lnkCheckAll_Click(object sender, EventArgs e)
        {
            if (CheckAll != null) CheckAll(this, EventArgs.Empty);
        }

        private void lnkUncheckAll_Click(object sender, EventArgs e)
        {
            if (UncheckAll != null) UncheckAll(this, EventArgs.Empty);
        }
    }
}
