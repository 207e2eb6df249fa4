/*
 * Shows a caller-supplied list of strings in a sorted StringListEditBox and, when the dialog
 * closes with OK, writes the edited entries back into that same list object. The caller sets Items
 * before showing the dialog. OnLoad copies the entries into the edit box, and OnClosed clears and
 * refills the caller's list, so Cancel leaves the list untouched. The OK button is disabled while
 * the edit box reports pending entered text.
 */
#region Using Directives

using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

#endregion

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Dialog for editing a list of strings
    /// </summary>
    public sealed class StringListEditorDialog : EmptySecondaryDialogTemplate
    {
        #region Private Members

        /// <summary>
        /// Items edited by the dialog
        /// </summary>
        private IList items;

        /// <summary>
        /// Cancel button
        /// </summary>
        private Button cancelButton;

        /// <summary>
        /// Divider line
        /// </summary>
        private Label cancelDivider;

        /// <summary>
        /// Ok button
        /// </summary>
        private Button okButton;

        /// <summary>
        /// String edit box
        /// </summary>
        private StringListEditBox stringListEditBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public StringListEditorDialog()
        {
            InitializeComponent();

            // Replaces the divider's colour from InitializeComponent with the form's own
            // background, so this must run after InitializeComponent. The divider then only adds
            // space between the buttons.
            cancelDivider.BackColor = BackColor;

            ConnectToHelp("GhostDoc.chm",
                "Html\\Reference\\GUI\\stringListEditorDialog.htm");
        }

        #endregion

        #region Overrides

        protected override void Dispose( bool disposing )
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // show items
            stringListEditBox.Items.Clear();

            // Duplicates are dropped: an input of "b", "a", "b" shows two entries, and because the
            // box is sorted they appear as "a", "b".
            foreach(string item in items)
            {
                if(!stringListEditBox.Items.Contains(item))
                {
                    stringListEditBox.Items.Add(item);
                }
            }

            // Set the help button tab index and give the editbox the focus
            SetHelpButtonTabIndex(cancelButton.TabIndex + 1);
            // Help comes after Cancel in the tab order (Cancel is 1, so help gets 2), and then the
            // edit box gets focus.
            stringListEditBox.Select();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // set values
            if(DialogResult == DialogResult.OK)
            {
                // The Items setter keeps the caller's reference, so this clear-and-refill changes
                // the caller's list in place. The list ends up holding the box's deduplicated,
                // sorted content.
                if(items != null)
                {
                    items.Clear();

                    foreach(string item in stringListEditBox.Items)
                    {
                        items.Add(item);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        #region Initializing

        /// <summary>
        /// Build required controls
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager resources =
                    new ResourceManager(typeof(StringListEditorDialog));

            cancelButton = new System.Windows.Forms.Button();
            cancelDivider = new System.Windows.Forms.Label();
            okButton = new System.Windows.Forms.Button();
            stringListEditBox = new StringListEditBox();

            #region Dialog box layout

            this.ButtonPanel.SuspendLayout();
            this.WorkspacePanel.SuspendLayout();
            this.SuspendLayout();

            this.ButtonPanel.Controls.Add(okButton);
            this.ButtonPanel.Controls.Add(cancelDivider);
            this.ButtonPanel.Controls.Add(cancelButton);
            this.ButtonPanel.DockPadding.Top = 6;
            this.ButtonPanel.Location = new System.Drawing.Point(8, 251);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Size = new System.Drawing.Size(296, 29);
            this.ButtonPanel.Controls.SetChildIndex(this.cancelButton,0);
            this.ButtonPanel.Controls.SetChildIndex(this.cancelDivider,0);
            this.ButtonPanel.Controls.SetChildIndex(this.okButton,0);

            this.WorkspacePanel.Controls.Add(stringListEditBox);
            this.WorkspacePanel.Location = new System.Drawing.Point(8, 8);
            this.WorkspacePanel.Name = "WorkspacePanel";
            this.WorkspacePanel.Size = new System.Drawing.Size(296, 243);

            #endregion

            // 
            // c_btnCancel
            // 
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Dock = System.Windows.Forms.DockStyle.Right;
            cancelButton.Location = new System.Drawing.Point(140, 6);
            cancelButton.Name = "c_btnCancel";
            cancelButton.TabIndex = 1;
            cancelButton.Text = "Cancel";

            // 
            // c_lblCancelDivider
            // 
            cancelDivider.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            cancelDivider.Dock = System.Windows.Forms.DockStyle.Right;
            cancelDivider.Location = new System.Drawing.Point(134, 6);
            cancelDivider.Name = "c_lblCancelDivider";
            cancelDivider.Size = new System.Drawing.Size(6, 23);
            cancelDivider.TabIndex = 4;

            // 
            // c_btnOK
            // 
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Dock = System.Windows.Forms.DockStyle.Right;
            okButton.Location = new System.Drawing.Point(59, 6);
            okButton.Name = "c_btnOK";
            okButton.TabIndex = 0;
            okButton.Text = "Ok";

            // 
            // c_ctlStringListEditBox
            // 
            stringListEditBox.Dock = System.Windows.Forms.DockStyle.Fill;
            stringListEditBox.Location = new System.Drawing.Point(0, 0);
            stringListEditBox.Name = "c_ctlStringListEditBox";
            stringListEditBox.Size = new System.Drawing.Size(296, 243);
            stringListEditBox.Sorted = true;
            stringListEditBox.TabIndex = 0;
            stringListEditBox.Changed += new EventHandler(stringListEditBox_Changed);
            stringListEditBox.EditingText += new EventHandler(stringListEditBox_Changed);

            #region Dialog Layout

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = cancelButton;
            this.ClientSize = new System.Drawing.Size(312, 288);
            this.ControlBox = false;
            this.DockPadding.All = 8;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(280, 150);
            this.Name = "StringListEditorDialog";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Word List";

            this.ButtonPanel.ResumeLayout(false);
            this.WorkspacePanel.ResumeLayout(false);
            this.ResumeLayout(false);

            #endregion
        }

        #endregion

        #region Callbacks

        private void stringListEditBox_Changed(object sender, EventArgs e)
        {
            // Both Changed and EditingText are wired here, so OK is checked again on each edit and
            // stays disabled while HasEnteredTextPending is true.
            okButton.Enabled = !stringListEditBox.HasEnteredTextPending;
        }

        #endregion

        #endregion

        #region Public Properties

        /// <summary>
        /// List of items that are edited
        /// </summary>
        public IList Items
        {
            get { return items; }
            set { items = value; }
        }

        #endregion
    }
}
