/*
 * Shows a modal editor for one rule. On load it wraps the rule in a settings proxy and fills the
 * name box, the description box and a property grid from that proxy, so later edits go to the
 * proxy. Grid edits and description-link edits are validated as they happen, and the user can keep
 * editing or revert. On closing with OK, the name text is written to the proxy and the whole proxy
 * is validated. It is committed only if no errors remain; otherwise the close is cancelled and
 * focus moves to the field that failed. Rule and MetaInfo must be set before the form loads, since
 * OnLoad reads them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using TalreLio.GhostDoc.MetaInfo;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Edit rule dialog.
    /// </summary>
    public sealed class EditRuleDialog : EmptySecondaryDialogTemplate
    {
        private Rule m_rule;
        private RuleMetaInfo m_metaInfo;
        /// <summary>
        /// Created in OnLoad and shared by every handler below; all edits go here until Commit.
        /// </summary>
        private SettingsEditProxy m_proxy;
        private bool m_selectDisplayName; // select display name on startup?

        private EnhancedPropertyGrid c_grdRuleProperties;
        private Button c_btnCancel;
        private Label c_lblCancelDivider;
        private System.Windows.Forms.Button c_btnOK;
        private Panel c_pnlNameAndDescription;
        private RuleDescriptionBox c_ctlRuleDescription;
        private DragHandleSplitter c_splVertical;
        private Label c_lblDescription;
        private TextBox c_txtDisplayText;
        private Label c_lblName;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Grid item that the next selection change must return to, so the user stays on a value
        /// that failed validation; cleared after one use.
        /// </summary>
        private GridItem c_PropertyItemToSetOnNextSelectionChanged;
        /// <summary>
        /// Set once the user chooses to keep editing an invalid grid value. From then on, each
        /// selection change validates the property being left.
        /// </summary>
        private bool c_OnBeforeDisplayNameSelectionChanged;
		
        public EditRuleDialog()
        {
            InitializeComponent();

            // Replaces the designer's divider color with the dialog background color at runtime.
            c_lblCancelDivider.BackColor = DialogBackgroundColor;

            ConnectToHelp("GhostDoc.chm", @"Html\Reference\GUI\editRuleDialog.htm");
        }

        /// <summary>
        /// Rule to edit.
        /// </summary>
        public Rule Rule
        {
            get { return m_rule; }
            set { m_rule = value; }
        }

        /// <summary>
        /// Meta info for the rule.
        /// </summary>
        public RuleMetaInfo MetaInfo
        {
            get { return m_metaInfo; }
            set { m_metaInfo = value; }
        }

        /// <summary>
        /// Set to true to select display name on startup.
        /// </summary>
        public bool SelectDisplayNameOnStartup
        {
            get { return m_selectDisplayName; }
            set { m_selectDisplayName = value; }
        }

        /// <summary>
        /// Initialize component components.
        /// </summary>
        private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditRuleDialog));
			this.c_grdRuleProperties = new TalreLio.GhostDoc.Gui.EnhancedPropertyGrid();
			this.c_btnCancel = new System.Windows.Forms.Button();
			this.c_lblCancelDivider = new System.Windows.Forms.Label();
			this.c_btnOK = new System.Windows.Forms.Button();
			this.c_ctlRuleDescription = new TalreLio.GhostDoc.Gui.RuleDescriptionBox();
			this.c_pnlNameAndDescription = new System.Windows.Forms.Panel();
			this.c_lblDescription = new System.Windows.Forms.Label();
			this.c_txtDisplayText = new System.Windows.Forms.TextBox();
			this.c_lblName = new System.Windows.Forms.Label();
			this.c_splVertical = new TalreLio.GhostDoc.Gui.DragHandleSplitter();
			this.ButtonPanel.SuspendLayout();
			this.WorkspacePanel.SuspendLayout();
			this.c_pnlNameAndDescription.SuspendLayout();
			this.SuspendLayout();
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.Controls.Add(this.c_btnOK);
			this.ButtonPanel.Controls.Add(this.c_lblCancelDivider);
			this.ButtonPanel.Controls.Add(this.c_btnCancel);
			this.ButtonPanel.Location = new System.Drawing.Point(6, 433);
			this.ButtonPanel.Size = new System.Drawing.Size(620, 29);
			this.ButtonPanel.Controls.SetChildIndex(this.c_btnCancel, 0);
			this.ButtonPanel.Controls.SetChildIndex(this.c_lblCancelDivider, 0);
			this.ButtonPanel.Controls.SetChildIndex(this.c_btnOK, 0);
			// 
			// WorkspacePanel
			// 
			this.WorkspacePanel.Controls.Add(this.c_grdRuleProperties);
			this.WorkspacePanel.Controls.Add(this.c_splVertical);
			this.WorkspacePanel.Controls.Add(this.c_pnlNameAndDescription);
			this.WorkspacePanel.Size = new System.Drawing.Size(620, 427);
			// 
			// c_btnCancel
			// 
			this.c_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.c_btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_btnCancel.Location = new System.Drawing.Point(464, 6);
			this.c_btnCancel.Name = "c_btnCancel";
			this.c_btnCancel.Size = new System.Drawing.Size(75, 23);
			this.c_btnCancel.TabIndex = 2;
			this.c_btnCancel.Text = "Cancel";
			// 
			// c_lblCancelDivider
			// 
			this.c_lblCancelDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
			this.c_lblCancelDivider.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_lblCancelDivider.Location = new System.Drawing.Point(460, 6);
			this.c_lblCancelDivider.Name = "c_lblCancelDivider";
			this.c_lblCancelDivider.Size = new System.Drawing.Size(4, 23);
			this.c_lblCancelDivider.TabIndex = 4;
			// 
			// c_btnOK
			// 
			this.c_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.c_btnOK.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_btnOK.Location = new System.Drawing.Point(385, 6);
			this.c_btnOK.Name = "c_btnOK";
			this.c_btnOK.Size = new System.Drawing.Size(75, 23);
			this.c_btnOK.TabIndex = 0;
			this.c_btnOK.Text = "OK";
			// 
			// c_ctlRuleDescription
			// 
			this.c_ctlRuleDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c_ctlRuleDescription.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.c_ctlRuleDescription.Location = new System.Drawing.Point(0, 47);
			this.c_ctlRuleDescription.MetaInfo = null;
			this.c_ctlRuleDescription.Name = "c_ctlRuleDescription";
			this.c_ctlRuleDescription.Proxy = null;
			this.c_ctlRuleDescription.Size = new System.Drawing.Size(620, 97);
			this.c_ctlRuleDescription.TabIndex = 1;
			this.c_ctlRuleDescription.LinkClicked += new TalreLio.GhostDoc.Gui.LinkBoxEventHandler(this.c_ctlRuleDescription_LinkClicked);
			// 
			// c_pnlNameAndDescription
			// 
			this.c_pnlNameAndDescription.Controls.Add(this.c_ctlRuleDescription);
			this.c_pnlNameAndDescription.Controls.Add(this.c_lblDescription);
			this.c_pnlNameAndDescription.Controls.Add(this.c_txtDisplayText);
			this.c_pnlNameAndDescription.Controls.Add(this.c_lblName);
			this.c_pnlNameAndDescription.Dock = System.Windows.Forms.DockStyle.Top;
			this.c_pnlNameAndDescription.Location = new System.Drawing.Point(0, 0);
			this.c_pnlNameAndDescription.Name = "c_pnlNameAndDescription";
			this.c_pnlNameAndDescription.Size = new System.Drawing.Size(620, 144);
			this.c_pnlNameAndDescription.TabIndex = 0;
			// 
			// c_lblDescription
			// 
			this.c_lblDescription.AutoSize = true;
			this.c_lblDescription.Dock = System.Windows.Forms.DockStyle.Top;
			this.c_lblDescription.Location = new System.Drawing.Point(0, 34);
			this.c_lblDescription.Name = "c_lblDescription";
			this.c_lblDescription.Size = new System.Drawing.Size(64, 13);
			this.c_lblDescription.TabIndex = 4;
			this.c_lblDescription.Text = "Description:";
			this.c_lblDescription.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// c_txtDisplayText
			// 
			this.c_txtDisplayText.Dock = System.Windows.Forms.DockStyle.Top;
			this.c_txtDisplayText.HideSelection = false;
			this.c_txtDisplayText.Location = new System.Drawing.Point(0, 13);
			this.c_txtDisplayText.Name = "c_txtDisplayText";
			this.c_txtDisplayText.Size = new System.Drawing.Size(620, 21);
			this.c_txtDisplayText.TabIndex = 0;
			// 
			// c_lblName
			// 
			this.c_lblName.AutoSize = true;
			this.c_lblName.Dock = System.Windows.Forms.DockStyle.Top;
			this.c_lblName.Location = new System.Drawing.Point(0, 0);
			this.c_lblName.Name = "c_lblName";
			this.c_lblName.Size = new System.Drawing.Size(38, 13);
			this.c_lblName.TabIndex = 3;
			this.c_lblName.Text = "Name:";
			this.c_lblName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// c_splVertical
			// 
			this.c_splVertical.Dock = System.Windows.Forms.DockStyle.Top;
			this.c_splVertical.Location = new System.Drawing.Point(0, 144);
			this.c_splVertical.MaxSize = 60;
			this.c_splVertical.MinSize = 60;
			this.c_splVertical.Name = "c_splVertical";
			this.c_splVertical.Size = new System.Drawing.Size(620, 6);
			this.c_splVertical.TabIndex = 3;
			this.c_splVertical.TabStop = false;
			// 
			// c_grdRuleProperties
			// 
			this.c_grdRuleProperties.BackColor = System.Drawing.SystemColors.Window;
			this.c_grdRuleProperties.LineColor = System.Drawing.SystemColors.Window;
			this.c_grdRuleProperties.Location = new System.Drawing.Point(0, 150);
			this.c_grdRuleProperties.Name = "c_grdRuleProperties";
			this.c_grdRuleProperties.Size = new System.Drawing.Size(620, 277);
			this.c_grdRuleProperties.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.c_grdRuleProperties_SelectedGridItemChanged);
			this.c_grdRuleProperties.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.c_grdRuleProperties_PropertyValueChanged);
			this.c_grdRuleProperties.TabIndex = 1;
			this.c_grdRuleProperties.ToolbarVisible = false;
			this.c_grdRuleProperties.Dock = DockStyle.Fill;
			// 
			// EditRuleDialog
			// 
			this.CancelButton = this.c_btnCancel;
			this.ClientSize = new System.Drawing.Size(632, 468);
			this.ControlBox = false;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(320, 200);
			this.Name = "EditRuleDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Rule";
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ButtonPanel.ResumeLayout(false);
			this.WorkspacePanel.ResumeLayout(false);
			this.c_pnlNameAndDescription.ResumeLayout(false);
			this.c_pnlNameAndDescription.PerformLayout();
			this.ResumeLayout(false);
		}
		
        /// <summary>
        /// Cleanup code.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Without a rule, no proxy is built and the controls stay empty.
            if (m_rule == null)
            {
                return;
            }

            m_proxy = m_rule.CreateProxy(GdApp.SettingsEngine.CreateEvaluationContext(this));

            c_txtDisplayText.Text = (string) m_proxy.DisplayTextDescriptor.GetValue(m_proxy);
            c_ctlRuleDescription.MetaInfo = m_metaInfo;
            c_ctlRuleDescription.Proxy = m_proxy;
            c_ctlRuleDescription.UpdateDescription();
            
            c_grdRuleProperties.PropertySort = PropertySort.NoSort;
            c_grdRuleProperties.SelectedObject = m_proxy;
            // Widens the name column to 250 pixels so long setting names stay readable.
            c_grdRuleProperties.SetLabelWidth(250);

            // Puts the help button right after Cancel in tab order (Cancel is 2, so help gets 3).
            SetHelpButtonTabIndex(c_btnCancel.TabIndex + 1);

            // select display name?
            if (m_selectDisplayName)
            {
                c_txtDisplayText.Select();
                c_txtDisplayText.SelectAll();
            }
            else
            {
                c_grdRuleProperties.Select();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Respects a cancel already requested by the base class or another handler.
            if (e.Cancel)
            {
                return;
            }

            if (DialogResult == DialogResult.OK)
            {
                // data from display text box to the proxy
                m_proxy.DisplayTextDescriptor.SetValue(m_proxy, c_txtDisplayText.Text);

                ProxyValidationResult propErrors = m_proxy.Validate();

                if (propErrors.IsEmpty)
                {
                    // Proxy edits are committed only here: on OK with no validation errors.
                    m_proxy.Commit();
                }
                else
                {
                    // Keeps the dialog open so the user can correct the reported property.
                    e.Cancel = true;

                    DialogResult result = MessageBox.Show(this, propErrors.ValidationResult.ErrorMessage, "Invalid value",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    SettingPropertyDescriptor descr = m_proxy.GetDescriptor(propErrors.PropertyName);

                    if (descr != null)
                    {
                        // The display text is edited in the text box, not the grid, so focus goes
                        // there instead of to a grid row.
                        if (m_proxy.DisplayTextDescriptor.Name == propErrors.PropertyName)
                        {
                            c_txtDisplayText.Select();
                        }
                        else
                        {
                            GridItem item = c_grdRuleProperties.FindProperty(descr);

                            if (item != null)
                            {
                                c_grdRuleProperties.SelectedGridItem = item;
                            }
                        }
                    }
                }
            }
        }
		
        private void c_ctlRuleDescription_LinkClicked(object sender, LinkBoxEventArgs e)
        {
            // The description box tags each link with the descriptor of the setting it shows.
            SettingPropertyDescriptor descr = (SettingPropertyDescriptor) e.Tag;
            UITypeEditor editor = (UITypeEditor) descr.GetEditor(typeof(UITypeEditor));

            object value = descr.GetValue(m_proxy);

            bool done = false;
            while (!done)
            {
                // Opens the setting's editor with no context or service provider, starting from
                // the current value.
                object newValue = editor.EditValue(null, null, value);

                // Validates the candidate before storing it, so an invalid value never reaches the
                // proxy on this path.
                SettingValidationResult validationResult = descr.Validate(m_proxy, newValue);

                if (validationResult == SettingValidationResult.Success)
                {
                    descr.SetValue(m_proxy, newValue);
                    c_ctlRuleDescription.UpdateDescription();
                    done = true;
                }
                else
                {
                    DialogResult result = MessageBox.Show(this,
                        validationResult.ErrorMessage + "\n\nOK to edit\nCancel to revert",
                        "Invalid value", MessageBoxButtons.OKCancel, MessageBoxIcon.Error);

                    // Cancel leaves the proxy value as it was before the link was clicked.
                    if (result == DialogResult.Cancel)
                    {
                        done = true;
                    }
                    else
                    {
                        // OK reopens the editor starting from the rejected value, so the user can
                        // correct it rather than retype it.
                        value = newValue;
                    }
                }
            }
        }

        private void c_grdRuleProperties_PropertyValueChanged(object s,
            PropertyValueChangedEventArgs e)
        {
            SettingPropertyDescriptor descr = (SettingPropertyDescriptor) e.ChangedItem.PropertyDescriptor;
            // The grid has already written the new value into the proxy, so validation runs on the
            // stored value.
            SettingValidationResult validationResult = descr.Validate(m_proxy);

            if (validationResult != SettingValidationResult.Success)
            {
                DialogResult result = MessageBox.Show(this,
                    validationResult.ErrorMessage + "\n\nOK to edit\nCancel to revert",
                    "Invalid value", MessageBoxButtons.OKCancel, MessageBoxIcon.Error);

                // Marks the changed item so the next selection change is redirected back to it.
                c_PropertyItemToSetOnNextSelectionChanged = e.ChangedItem;
                c_grdRuleProperties.SelectedGridItem = e.ChangedItem;

                switch (result)
                {
                    case DialogResult.OK:
                        c_OnBeforeDisplayNameSelectionChanged = true;
                        break;

                    case DialogResult.Cancel:
                        // Reverts by writing the grid's old value back into the proxy.
                        descr.SetValue(m_proxy, e.OldValue);
                        break;
                }
            }
        }

        private void c_grdRuleProperties_SelectedGridItemChanged(object sender,
            System.Windows.Forms.SelectedGridItemChangedEventArgs e)
        {
            if (c_PropertyItemToSetOnNextSelectionChanged != null)
            {
                // If the new selection already is the stored item, no redirect is needed; either
                // way the stored item is cleared.
                if (c_PropertyItemToSetOnNextSelectionChanged != e.NewSelection)
                {
                    c_grdRuleProperties.SelectedGridItem = c_PropertyItemToSetOnNextSelectionChanged;
                }

                c_PropertyItemToSetOnNextSelectionChanged = null;
                return;
            }

            if (c_OnBeforeDisplayNameSelectionChanged)
            {
                // Validates the property being left, because the user earlier chose to keep
                // editing an invalid value.
                SettingPropertyDescriptor descr = (SettingPropertyDescriptor) e.OldSelection.PropertyDescriptor;
                SettingValidationResult validationResult = descr.Validate(m_proxy);

                if (validationResult != SettingValidationResult.Success)
                {
                    DialogResult result = MessageBox.Show(this, validationResult.ErrorMessage,
                        "Invalid value", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // Sends the user back to the property that still fails validation.
                    c_grdRuleProperties.SelectedGridItem = e.OldSelection;
                }
            }
        }
	}
}
