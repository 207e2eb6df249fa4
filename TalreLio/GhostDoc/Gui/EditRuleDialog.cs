/*
 * Shows a modal editor for one rule. The caller sets Rule, MetaInfo and SelectDisplayNameOnStartup
 * before the form loads. OnLoad wraps the rule in a SettingsEditProxy and binds that proxy to the
 * name text box, the clickable description box and the property grid, so every edit lands in the
 * proxy. Edits are validated one at a time: the property grid handler and the grid selection
 * handler share two fields to pull the selection back to a rejected item. Closing with OK
 * validates the whole proxy and commits it to the rule; any other close drops the proxy's changes.
 */
namespace TalreLio.GhostDoc.Gui
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;

    using TalreLio.GhostDoc.MetaInfo;

    /// <summary>
    /// Configures the branching conditions for a rule.
    /// </summary>
    public sealed class EditRuleDialog : EmptySecondaryDialogTemplate
    {
        /// <summary>
        /// The edited rule.
        /// </summary>
        private Rule _rule;

        /// <summary>
        /// Meta information about the edited rule.
        /// </summary>
        private RuleMetaInfo _metaInfo;

        /// <summary>
        /// The rule edit proxy.
        /// </summary>
        private SettingsEditProxy _proxy;

        /// <summary>
        /// Whether to select the display name on startup.
        /// </summary>
        private bool _selectDisplayNameOnStartup;

        /// <summary>
        /// The property grid for rule properties.
        /// </summary>
        private EnhancedPropertyGrid _grdRuleProperties;

        /// <summary>
        /// Cancel button.
        /// </summary>
        private Button _btnCancel;

        /// <summary>
        /// Divider between the cancel button and the separator panel.
        /// </summary>
        private Label _lblCancelDivider;

        /// <summary>
        /// OK button.
        /// </summary>
        private Button _btnOK;

        /// <summary>
        /// Panel for the name and the description.
        /// </summary>
        private Panel _pnlNameAndDescription;

        /// <summary>
        /// Editbox for the rule apply criterias.
        /// </summary>
        private RuleDescriptionBox _ctlRuleDescription;

        /// <summary>
        /// Splitter between the rule descriptions and the property grid.
        /// </summary>
        private DragHandleSplitter _splVertical;

        /// <summary>
        /// Label for the descriptive text.
        /// </summary>
        private Label _lblName;

        /// <summary>
        /// Descriptive text.
        /// </summary>
        private TextBox _txtDisplayText;

        /// <summary>
        /// Label for the rule descriptions.
        /// </summary>
        private Label _lblDescription;

        /// <summary>
        /// Designer variable.
        /// </summary>
        private IContainer _components;

        /// <summary>
        /// The propertygrid grid item that has been set by the SelectedGridItemChanged event.
        /// </summary>
        private GridItem _selectedGridItem;

        /// <summary>
        /// Whether an invalid value has been kept for editing, so that the previous selection is validated again.
        /// </summary>
        private bool _allowShortDateTimeFormat;

        /// <summary>
        /// Initializes a new instance of the EditRuleDialog class.
        /// </summary>
        public EditRuleDialog()
        {
            InitializeComponent();

            // Replaces the designer's divider colour at run time, so the 4-pixel label between OK
            // and Cancel reads as a plain gap.
            _lblCancelDivider.BackColor = this.BackColor;

            ConnectToHelp("GhostDoc.chm", @"Html\Reference\GUI\editRuleDialog.htm");
        }

        /// <summary>
        /// See <see cref="Form.Dispose(bool)"/> for more information.
        /// </summary>
        /// <param name="disposing">Indicates whether the objects on this form should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not during
            // finalization.
            if (disposing)
            {
                if (_components != null)
                {
                    _components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// See <see cref="Form.OnLoad"/> for more information.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Without a rule no proxy is built, and the controls keep their designer state.
            if (_rule == null)
            {
                return;
            }

            // Edits go into the proxy, not into the rule. They reach the rule only through
            // CommitChanges in OnClosing.
            _proxy = new SettingsEditProxy(_rule, this.GetType().Assembly);

            // The text box is not data-bound. Its text is copied in here and copied back in
            // OnClosing.
            _txtDisplayText.Text = (string)_proxy.DisplayTextProperty.GetValue(_proxy);
            _ctlRuleDescription.MetaInfo = _metaInfo;
            _ctlRuleDescription.Proxy = _proxy;
            // MetaInfo and Proxy must both be set before this call, because the description is
            // built from them.
            _ctlRuleDescription.UpdateDescription();

            // NoSort keeps the properties in the order the proxy exposes them, instead of
            // alphabetical order.
            _grdRuleProperties.PropertySort = PropertySort.NoSort;
            _grdRuleProperties.SelectedObject = _proxy;
            _grdRuleProperties.SetLabelWidth(250);

            // Cancel has tab index 2, so the help button follows it at 3.
            SetHelpButtonTabIndex(_btnCancel.TabIndex + 1);

            if (_selectDisplayNameOnStartup)
            {
                // Selecting all before focusing means typing replaces the whole name.
                _txtDisplayText.SelectAll();
                _txtDisplayText.Select();
            }
            else
            {
                _grdRuleProperties.Select();
            }
        }

        /// <summary>
        /// See <see cref="Form.OnClosing"/> for more information.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Respects a cancel already set by the base class or another handler, so the rule is
            // neither validated nor committed.
            if (e.Cancel)
            {
                return;
            }

            // Only OK validates and commits. Cancel leaves the proxy's edits uncommitted, so the
            // rule keeps its old values.
            if (DialogResult == DialogResult.OK)
            {
                // The name is written into the proxy first, so the validation below covers it too.
                _proxy.DisplayTextProperty.SetValue(_proxy, _txtDisplayText.Text);

                ProxyValidationResult validationResult = _proxy.Validate();
                if (!validationResult.ValidationSuccessful)
                {
                    // Keeps the dialog open so the user can correct the invalid setting.
                    e.Cancel = true;

                    DialogResult answer = MessageBox.Show(
                        this,
                        validationResult.SettingValidationResult.Message,
                        "Invalid value",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    // Finds the descriptor of the setting that failed, to move focus to it.
                    SettingPropertyDescriptor property = _proxy.FindProperty(
                        validationResult.Setting);

                    if (property != null)
                    {
                        // The display text is edited in the text box, not in the grid, so focus
                        // goes there instead.
                        if (_proxy.DisplayTextProperty.Represents(
                            validationResult.Setting))
                        {
                            _txtDisplayText.Select();
                        }
                        else
                        {
                            GridItem gridItem = _grdRuleProperties.FindProperty(property);
                            if (gridItem != null)
                            {
                                _grdRuleProperties.SelectedGridItem = gridItem;
                            }
                        }
                    }

                    // Returning here skips CommitChanges, so nothing invalid reaches the rule.
                    return;
                }

                // write changed back into the defaults object
                _proxy.CommitChanges();
            }
        }

        /// <summary>
        /// Called when one of the rule description links has been clicked.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDescriptionLinkBoxClicked(Object sender, LinkBoxEventArgs e)
        {
            // Each link in the description box carries its setting's descriptor in Tag.
            SettingPropertyDescriptor descriptor = (SettingPropertyDescriptor)e.Tag;

            UITypeEditor editor = (UITypeEditor)
                descriptor.GetEditor(typeof(UITypeEditor));

            // Starts from the proxy's current value. After a rejected edit that the user chose to
            // keep editing, the loop passes the rejected value instead.
            Object value = descriptor.GetValue(_proxy);
            Object newValue;

            SettingValidationResult validationResult;

            bool exitLoop = false;
            // Reopens the editor until a value validates or the user chooses to revert.
            while (!exitLoop)
            {
                // The editor is called with no context and no service provider.
                newValue = editor.EditValue(null, null, value);
                // Validated against the proxy before anything is stored, so the proxy never holds
                // the rejected value.
                validationResult = descriptor.Validate(_proxy, newValue);

                if (validationResult == SettingValidationResult.Success)
                {
                    descriptor.SetValue(_proxy, newValue);
                    // Rebuilds the description so the clicked link shows the new value.
                    _ctlRuleDescription.UpdateDescription();

                    exitLoop = true;
                }
                else
                {
                    DialogResult answer = MessageBox.Show(
                        this,
                        validationResult.Message + "\n\nOK to edit\nCancel to revert",
                        "Invalid value",
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Error);

                    switch (answer)
                    {
                        case DialogResult.OK:
                            // Example: the user enters a value that fails validation and presses
                            // OK. The next pass opens the editor showing that same rejected value,
                            // so it can be corrected rather than retyped.
                            value = newValue;
                            break;

                        case DialogResult.Cancel:
                            // Cancel leaves the loop without calling SetValue, so the proxy keeps
                            // its previous value.
                            exitLoop = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Called when a property value has been changed in the propery grid.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnRulePropertyValueChanged(Object sender, PropertyValueChangedEventArgs e)
        {
            // The grid has already written the new value into the proxy, so validation here
            // happens after the fact.
            SettingPropertyDescriptor descriptor = (SettingPropertyDescriptor)
                e.ChangedItem.PropertyDescriptor;

            SettingValidationResult validationResult = descriptor.Validate(_proxy);
            if (validationResult != SettingValidationResult.Success)
            {
                DialogResult answer = MessageBox.Show(
                    this,
                    validationResult.Message + "\n\nOK to edit\nCancel to revert",
                    "Invalid value",
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Error);

                // Remembered so the selection handler, which this assignment may trigger, pulls
                // the selection back to this item.
                _selectedGridItem = e.ChangedItem;
                _grdRuleProperties.SelectedGridItem = e.ChangedItem;

                switch (answer)
                {
                    case DialogResult.OK:
                        // Arms a later check: when the user leaves this item,
                        // OnGridSelectedGridItemChanged validates it again and sends the user back
                        // if it is still invalid.
                        _allowShortDateTimeFormat = true;
                        break;

                    case DialogResult.Cancel:
                        // Puts the previous value back into the proxy, undoing the grid's write.
                        descriptor.SetValue(_proxy, e.OldValue);

                        // the value should not be stored when cancelled
                        break;
                }
            }
        }

        /// <summary>
        /// Called when a different grid item has been gotten focus in the property grid.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGridSelectedGridItemChanged(Object sender, SelectedGridItemChangedEventArgs e)
        {
            // Null means no forced reselection is pending from OnRulePropertyValueChanged.
            if (_selectedGridItem == null)
            {
                if (_allowShortDateTimeFormat)
                {
                    // Validates the item being left, using the value the proxy currently holds for
                    // it.
                    SettingValidationResult validationResult = ((SettingPropertyDescriptor)e.OldSelection.PropertyDescriptor).Validate(_proxy);
                    if (validationResult != SettingValidationResult.Success)
                    {
                        DialogResult answer = MessageBox.Show(
                                this,
                                validationResult.Message,
                                "Invalid value",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);

                        // Moves the selection back to the item still holding an invalid value.
                        _grdRuleProperties.SelectedGridItem = e.OldSelection;                            
                    }
                }
            }
            else
            {
                // A pending item forces the selection back to it whenever the grid moved
                // elsewhere. If the grid already selected it, nothing is done.
                if (_selectedGridItem != e.NewSelection)
                {
                    _grdRuleProperties.SelectedGridItem = _selectedGridItem;
                }                
            }

            // Cleared on every call, so a remembered item redirects the selection only once.
            _selectedGridItem = null;
        }

        /// <summary>
        /// Gets or sets the edited rule.
        /// </summary>
        public Rule Rule
        {
            get { return _rule; }
            // Read once in OnLoad. Setting it after the form has loaded has no effect on the
            // controls.
            set { _rule = value; }
        }

        /// <summary>
        /// Gets or sets meta information about the edited rule.
        /// </summary>
        public RuleMetaInfo MetaInfo
        {
            get { return _metaInfo; }
            // Passed to the description box in OnLoad, so it must be set before the form loads.
            set { _metaInfo = value; }
        }

        /// <summary>
        /// Gets or sets whether to select the display name on startup.
        /// </summary>
        public bool SelectDisplayNameOnStartup
        {
            get { return _selectDisplayNameOnStartup; }
            // Read only in OnLoad, to choose whether the name box or the property grid gets the
            // initial focus.
            set { _selectDisplayNameOnStartup = value; }
        }

        #region Designer generated code

        /// <summary>
        /// Creates and lays out the controls of the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditRuleDialog));
            this._grdRuleProperties = new TalreLio.GhostDoc.Gui.EnhancedPropertyGrid();
            this._btnCancel = new System.Windows.Forms.Button();
            this._lblCancelDivider = new System.Windows.Forms.Label();
            this._btnOK = new System.Windows.Forms.Button();
            this._ctlRuleDescription = new TalreLio.GhostDoc.Gui.RuleDescriptionBox();
            this._pnlNameAndDescription = new System.Windows.Forms.Panel();
            this._lblDescription = new System.Windows.Forms.Label();
            this._txtDisplayText = new System.Windows.Forms.TextBox();
            this._lblName = new System.Windows.Forms.Label();
            this._splVertical = new TalreLio.GhostDoc.Gui.DragHandleSplitter();
            this.ButtonPanel.SuspendLayout();
            this.WorkspacePanel.SuspendLayout();
            this._pnlNameAndDescription.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this._btnOK);
            this.ButtonPanel.Controls.Add(this._lblCancelDivider);
            this.ButtonPanel.Controls.Add(this._btnCancel);
            this.ButtonPanel.Location = new System.Drawing.Point(6, 433);
            this.ButtonPanel.Size = new System.Drawing.Size(620, 29);
            this.ButtonPanel.Controls.SetChildIndex(this._btnCancel, 0);
            this.ButtonPanel.Controls.SetChildIndex(this._lblCancelDivider, 0);
            this.ButtonPanel.Controls.SetChildIndex(this._btnOK, 0);
            // 
            // WorkspacePanel
            // 
            this.WorkspacePanel.Controls.Add(this._grdRuleProperties);
            this.WorkspacePanel.Controls.Add(this._splVertical);
            this.WorkspacePanel.Controls.Add(this._pnlNameAndDescription);
            this.WorkspacePanel.Size = new System.Drawing.Size(620, 427);
            // 
            // _grdRuleProperties
            // 
            this._grdRuleProperties.BackColor = System.Drawing.SystemColors.Control;
            this._grdRuleProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grdRuleProperties.LineColor = System.Drawing.SystemColors.Control;
            this._grdRuleProperties.Location = new System.Drawing.Point(0, 150);
            this._grdRuleProperties.Name = "c_grdRuleProperties";
            this._grdRuleProperties.Size = new System.Drawing.Size(620, 277);
            this._grdRuleProperties.TabIndex = 1;
            this._grdRuleProperties.ToolbarVisible = false;
            this._grdRuleProperties.SelectedGridItemChanged += new SelectedGridItemChangedEventHandler(OnGridSelectedGridItemChanged);
            this._grdRuleProperties.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(OnRulePropertyValueChanged);
            // 
            // _btnCancel
            // 
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this._btnCancel.Location = new System.Drawing.Point(464, 6);
            this._btnCancel.Name = "c_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(75, 23);
            this._btnCancel.TabIndex = 2;
            this._btnCancel.Text = "Cancel";
            // 
            // _lblCancelDivider
            // 
            this._lblCancelDivider.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(192)));
            this._lblCancelDivider.Dock = System.Windows.Forms.DockStyle.Right;
            this._lblCancelDivider.Location = new System.Drawing.Point(460, 6);
            this._lblCancelDivider.Name = "c_lblCancelDivider";
            this._lblCancelDivider.Size = new System.Drawing.Size(4, 23);
            this._lblCancelDivider.TabIndex = 4;
            // 
            // _btnOK
            // 
            this._btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOK.Dock = System.Windows.Forms.DockStyle.Right;
            this._btnOK.Location = new System.Drawing.Point(385, 6);
            this._btnOK.Name = "c_btnOK";
            this._btnOK.Size = new System.Drawing.Size(75, 23);
            this._btnOK.TabIndex = 0;
            this._btnOK.Text = "OK";
            // 
            // _ctlRuleDescription
            // 
            this._ctlRuleDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ctlRuleDescription.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this._ctlRuleDescription.Location = new System.Drawing.Point(0, 47);
            this._ctlRuleDescription.MetaInfo = null;
            this._ctlRuleDescription.Name = "c_ctlRuleDescription";
            this._ctlRuleDescription.Proxy = null;
            this._ctlRuleDescription.Size = new System.Drawing.Size(620, 97);
            this._ctlRuleDescription.TabIndex = 1;
            this._ctlRuleDescription.LinkClicked += new LinkBoxEventHandler(this.OnDescriptionLinkBoxClicked);
            // 
            // _pnlNameAndDescription
            // 
            this._pnlNameAndDescription.Controls.Add(this._ctlRuleDescription);
            this._pnlNameAndDescription.Controls.Add(this._lblDescription);
            this._pnlNameAndDescription.Controls.Add(this._txtDisplayText);
            this._pnlNameAndDescription.Controls.Add(this._lblName);
            this._pnlNameAndDescription.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnlNameAndDescription.Location = new System.Drawing.Point(0, 0);
            this._pnlNameAndDescription.Name = "c_pnlNameAndDescription";
            this._pnlNameAndDescription.Size = new System.Drawing.Size(620, 144);
            this._pnlNameAndDescription.TabIndex = 0;
            // 
            // _lblDescription
            // 
            this._lblDescription.AutoSize = true;
            this._lblDescription.Dock = System.Windows.Forms.DockStyle.Top;
            this._lblDescription.Location = new System.Drawing.Point(0, 34);
            this._lblDescription.Name = "c_lblDescription";
            this._lblDescription.Size = new System.Drawing.Size(64, 13);
            this._lblDescription.TabIndex = 4;
            this._lblDescription.Text = "Description:";
            this._lblDescription.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // _txtDisplayText
            // 
            this._txtDisplayText.Dock = System.Windows.Forms.DockStyle.Top;
            this._txtDisplayText.HideSelection = false;
            this._txtDisplayText.Location = new System.Drawing.Point(0, 13);
            this._txtDisplayText.Name = "c_txtDisplayText";
            this._txtDisplayText.Size = new System.Drawing.Size(620, 21);
            this._txtDisplayText.TabIndex = 0;
            // 
            // _lblName
            // 
            this._lblName.AutoSize = true;
            this._lblName.Dock = System.Windows.Forms.DockStyle.Top;
            this._lblName.Location = new System.Drawing.Point(0, 0);
            this._lblName.Name = "c_lblName";
            this._lblName.Size = new System.Drawing.Size(38, 13);
            this._lblName.TabIndex = 3;
            this._lblName.Text = "Name:";
            this._lblName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // _splVertical
            // 
            this._splVertical.Dock = System.Windows.Forms.DockStyle.Top;
            this._splVertical.Location = new System.Drawing.Point(0, 144);
            this._splVertical.MinExtra = 60;
            this._splVertical.MinSize = 60;
            this._splVertical.Name = "c_splVertical";
            this._splVertical.Size = new System.Drawing.Size(620, 6);
            this._splVertical.TabIndex = 3;
            this._splVertical.TabStop = false;
            // 
            // EditRuleDialog
            // 
            this.CancelButton = this._btnCancel;
            this.ClientSize = new System.Drawing.Size(632, 468);
            this.ControlBox = false;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(320, 200);
            this.Name = "EditRuleDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Rule";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ButtonPanel.ResumeLayout(false);
            this.WorkspacePanel.ResumeLayout(false);
            this._pnlNameAndDescription.ResumeLayout(false);
            this._pnlNameAndDescription.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
