/*
 * A strip of four buttons that raises ExpandAll, CollapseAll, CheckAll or UncheckAll, with the
 * control itself as sender, and leaves the real work on any tree to the subscribers. The designer
 * code sets fixed positions, but each Resize lays the buttons out again from their preferred
 * widths. Setting BackColor copies the colour to all four buttons so the strip looks uniform.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.Core.Utils;

namespace TalreLio.GhostDoc.Gui.Controls
{ 
	public sealed class TreeHelper : UserControl
	{
	    private UltraButton expandAllButton;
	    private UltraButton collapseAllButton;
	    private UltraButton checkAllButton;
	    private UltraButton uncheckAllButton;
	    private System.ComponentModel.Container components;
	
	    public TreeHelper()
		{
			InitializeComponent();
		}
		
		private void InitializeComponent()
		{
			this.expandAllButton = new Infragistics.Win.Misc.UltraButton();
			this.collapseAllButton = new Infragistics.Win.Misc.UltraButton();
			this.checkAllButton = new Infragistics.Win.Misc.UltraButton();
			this.uncheckAllButton = new Infragistics.Win.Misc.UltraButton();
			this.SuspendLayout();
			//
			// expandAllButton
			//
			this.expandAllButton.AutoSize = true;
			this.expandAllButton.BackColor = System.Drawing.SystemColors.Control;
			this.expandAllButton.Text = "&Expand all";
			this.expandAllButton.Location = new System.Drawing.Point(0, 0);
			this.expandAllButton.Name = "ExpandAllButton";
			this.expandAllButton.Size = new System.Drawing.Size(88, 25);
			this.expandAllButton.TabIndex = 0;
			this.expandAllButton.Click += new EventHandler(this.ExpandAllButtonClick);
			//
			// collapseAllButton
			//
			this.collapseAllButton.AutoSize = true;
			this.collapseAllButton.BackColor = System.Drawing.SystemColors.Control;
			this.collapseAllButton.Text = "&Collapse all";
			this.collapseAllButton.Location = new System.Drawing.Point(88, 0);
			this.collapseAllButton.Name = "CollapseAllButton";
			this.collapseAllButton.Size = new System.Drawing.Size(88, 25);
			this.collapseAllButton.TabIndex = 1;
			this.collapseAllButton.Click += new System.EventHandler(this.CollapseAllButtonClick);
			//
			// checkAllButton
			//
			this.checkAllButton.AutoSize = true;
			this.checkAllButton.BackColor = System.Drawing.SystemColors.Control;
			this.checkAllButton.Text = "C&heck all";
			this.checkAllButton.Location = new System.Drawing.Point(176, 0);
			this.checkAllButton.Name = "CheckAllButton";
			this.checkAllButton.Size = new System.Drawing.Size(80, 25);
			this.checkAllButton.TabIndex = 2;
			this.checkAllButton.Click += new EventHandler(this.CheckAllButtonClick);
			//
			// uncheckAllButton
			//
			this.uncheckAllButton.AutoSize = true;
			this.uncheckAllButton.BackColor = System.Drawing.SystemColors.Control;
			this.uncheckAllButton.Text = "&Uncheck all";
			this.uncheckAllButton.Location = new System.Drawing.Point(256, 0);
			this.uncheckAllButton.Name = "UncheckAllButton";
			this.uncheckAllButton.Size = new System.Drawing.Size(88, 25);
			this.uncheckAllButton.TabIndex = 3;
			this.uncheckAllButton.Click += new EventHandler(this.UncheckAllButtonClick);
			//
			// TreeHelper
			//
			this.Font = new System.Drawing.Font("Tahoma", 8.25f);
			this.Controls.Add(this.uncheckAllButton);
			this.Controls.Add(this.checkAllButton);
			this.Controls.Add(this.collapseAllButton);
			this.Controls.Add(this.expandAllButton);
			this.Name = "TreeHelper";
			this.Size = new System.Drawing.Size(472, 16);
			this.Resize += new EventHandler(this.TreeHelperResize);
			this.ResumeLayout(false);
		}
		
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
		/// Only the X coordinates change and Y stays 0. Each button starts at the previous button's
		/// Left plus its PreferredSize.Width plus the DPI-scaled gap. For example, if the expand
		/// button prefers 80 and ControlScale.DPI(5) gives 5, collapse starts at 85.
		/// </summary>
		private void TreeHelperResize(object sender, EventArgs e)
		{
		    this.expandAllButton.Location =
		        new Point(0, 0);
		    this.collapseAllButton.Location =
		        new Point(this.expandAllButton.Left +
		        this.expandAllButton.PreferredSize.Width +
		        ControlScale.DPI(5), 0);
		    this.checkAllButton.Location =
		        new Point(this.collapseAllButton.Left +
		        this.collapseAllButton.PreferredSize.Width +
		        ControlScale.DPI(5), 0);
		    this.uncheckAllButton.Location =
		        new Point(this.checkAllButton.Left +
		       this.checkAllButton.PreferredSize.Width +
		        ControlScale.DPI(5), 0);
		}
		
		private void ExpandAllButtonClick(object sender, EventArgs e)
		{
			// With no subscribers a click does nothing.
			if (this.ExpandAll != null)
			{
				this.ExpandAll(this, EventArgs.Empty);
			}
		}

		private void CollapseAllButtonClick(object sender, EventArgs e)
		{
			if (this.CollapseAll != null)
			{
				this.CollapseAll(this, EventArgs.Empty);
			}
		}
		
		private void CheckAllButtonClick(object sender, EventArgs e)
		{
			if (this.CheckAll != null)
			{
				this.CheckAll(this, EventArgs.Empty);
			}
		}

		private void UncheckAllButtonClick(object sender, EventArgs e)
		{
			if (this.UncheckAll != null)
			{
				this.UncheckAll(this, EventArgs.Empty);
			}
		}
		
		public event EventHandler ExpandAll;
		public event EventHandler CollapseAll;
		public event EventHandler CheckAll;
		public event EventHandler UncheckAll;
		
		[System.ComponentModel.DefaultValue(null)]
		public new Color BackColor
		{
		    get { return base.BackColor; }
		    set
		    {
		        base.BackColor = value;
		        this.checkAllButton.BackColor = value;
		        this.collapseAllButton.BackColor = value;
		        this.expandAllButton.BackColor = value;
		        this.uncheckAllButton.BackColor = value;
		    }
		}
	}
}
