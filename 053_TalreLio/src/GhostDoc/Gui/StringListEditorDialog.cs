using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using DevComponents.DotNetBar;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>The <c>StringListEditorDialog</c> class represents a Windows dialog form which allows the user to edit a list of strings.</summary>
	public sealed class StringListEditorDialog : EmptySecondaryDialogTemplate
	{
		private System.Collections.IList items;
		private System.Windows.Forms.Button c_btnCancel;
		private System.Windows.Forms.Label c_lblCancelDivider;

		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Enabled only while no entered text is pending, so confirming cannot drop an unfinished
		/// entry.
		/// </summary>
		private System.Windows.Forms.Button c_btnOK;
		private StringListEditBox c_ctlStringListEditBox;

		/// <summary>Creates a new instance of the <see cref="StringListEditorDialog"/> class.</summary>
		public StringListEditorDialog()
		{
			InitializeComponent();

			// Overrides the designer color with the form background so the divider shows as an
			// empty 6-pixel gap between OK and Cancel.
			c_lblCancelDivider.ForeColor = BackColor;

			ConnectToHelp("GhostDoc.chm", @"Html\Reference\GUI\stringListEditorDialog.htm");
		}

		/// <summary>Initializes the designer generated components.</summary>
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			ResourceManager resources = new System.Resources.ResourceManager(typeof(StringListEditorDialog));
			this.c_btnCancel = new System.Windows.Forms.Button();
			this.c_lblCancelDivider = new System.Windows.Forms.Label();
			this.c_btnOK = new System.Windows.Forms.Button();
			this.c_ctlStringListEditBox = new StringListEditBox();
			this.ButtonPanel.SuspendLayout();
			this.WorkspacePanel.SuspendLayout();
			this.SuspendLayout();

			this.ButtonPanel.Controls.Add(this.c_btnOK);
			this.ButtonPanel.Controls.Add(this.c_lblCancelDivider);
			this.ButtonPanel.Controls.Add(this.c_btnCancel);
			this.ButtonPanel.DockPadding.All = 6;
			this.ButtonPanel.Location = new System.Drawing.Point(8, 251);
			this.ButtonPanel.Name = "ButtonPanel";
			this.ButtonPanel.Size = new System.Drawing.Size(296, 29);
			this.ButtonPanel.Controls.SetChildIndex(this.c_btnCancel, 0);
			this.ButtonPanel.Controls.SetChildIndex(this.c_lblCancelDivider, 0);
			this.ButtonPanel.Controls.SetChildIndex(this.c_btnOK, 0);

			this.WorkspacePanel.Controls.Add(this.c_ctlStringListEditBox);
			this.WorkspacePanel.Location = new System.Drawing.Point(8, 8);
			this.WorkspacePanel.Name = "WorkspacePanel";
			this.WorkspacePanel.Size = new System.Drawing.Size(296, 243);

			this.c_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.c_btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_btnCancel.Location = new System.Drawing.Point(140, 6);
			this.c_btnCancel.Name = "c_btnCancel";
			this.c_btnCancel.TabIndex = 1;
			this.c_btnCancel.Text = "Cancel";

			this.c_lblCancelDivider.ForeColor = System.Drawing.Color.FromArgb(255, 192, 128);
			this.c_lblCancelDivider.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_lblCancelDivider.Location = new System.Drawing.Point(134, 6);
			this.c_lblCancelDivider.Name = "c_lblCancelDivider";
			this.c_lblCancelDivider.Size = new System.Drawing.Size(6, 23);
			this.c_lblCancelDivider.TabIndex = 4;

			this.c_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.c_btnOK.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_btnOK.Location = new System.Drawing.Point(59, 6);
			this.c_btnOK.Name = "c_btnOK";
			this.c_btnOK.TabIndex = 0;
			this.c_btnOK.Text = "Ok";

			this.c_ctlStringListEditBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c_ctlStringListEditBox.Location = new System.Drawing.Point(0, 0);
			this.c_ctlStringListEditBox.Name = "c_ctlStringListEditBox";
			this.c_ctlStringListEditBox.Size = new System.Drawing.Size(296, 243);
			this.c_ctlStringListEditBox.Sorted = true;
			this.c_ctlStringListEditBox.TabIndex = 0;
			this.c_ctlStringListEditBox.Changed += new EventHandler(c_ctlStringListEditBox_Changed);
			this.c_ctlStringListEditBox.EditingText += new EventHandler(c_ctlStringListEditBox_Changed);

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.c_btnCancel;
			this.ClientSize = new System.Drawing.Size(312, 288);
			this.ControlBox = false;
			this.DockPadding.All = 8;
			this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
			this.MinimumSize = new System.Drawing.Size(280, 150);
			this.Name = "StringListEditorDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Word List";
			this.ButtonPanel.AntiAliasText = false;
			this.WorkspacePanel.AntiAliasText = false;
			this.AntiAliasText = false;
			this.ButtonPanel.ResumeLayout(false);
			this.WorkspacePanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>Gets or sets the items.</summary>
		public IList Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}

		/// <summary>Cleans up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>Raises the <c>Load</c> event of a <c>Form</c> control.
		///  <para>See the .NET Framework documentation for complete details on this member.</para></summary>
		protected override void OnLoad(EventArgs e)
		{
			// call base implementation
			base.OnLoad(e);

			// init UI
			c_ctlStringListEditBox.Items.Clear();
			// Items must be set before the form loads. Repeated strings are added once, and the
			// sorted edit box orders them.
			foreach(string s in items)
			{
				if(!c_ctlStringListEditBox.Items.Contains(s))
				{
					c_ctlStringListEditBox.Items.Add(s);
				}
			}

			// Places the help button after Cancel in the tab order.
			SetHelpButtonTabIndex(c_btnCancel.TabIndex + 1);

			// focus list
			c_ctlStringListEditBox.Focus();
		}

		/// <summary>Raises the <c>Closed</c> event of a <c>Form</c> control.
		///  <para>See the .NET Framework documentation for complete details on this member.</para></summary>
		protected override void OnClosed(EventArgs e)
		{
			// call base implementation
			base.OnClosed(e);

			// copy the edited list back
			if(DialogResult == DialogResult.OK)
			{
				// The caller's list is refilled in place, so it sees the edits only after OK. On
				// cancel, or with a null list, nothing is copied.
				if(items != null)
				{
					// remove old items
					items.Clear();

					// add new items
					foreach(string s in c_ctlStringListEditBox.Items)
					{
						items.Add(s);
					}
				}
			}
		}

		/// <summary>Handles the <c>Changed</c> and <c>EditingText</c> events of the <c>StringListEditBox</c> control.</summary>
		private void c_ctlStringListEditBox_Changed(object sender, EventArgs e)
		{
			// disable OK button while entered text is pending
			c_btnOK.Enabled = !c_ctlStringListEditBox.HasEnteredTextPending;
		}
	}
}
