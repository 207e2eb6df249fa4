/*
 * Modal dialog that edits a working copy of a type match condition and writes it back to the
 * caller's object only when closed with OK. Setting MatchCondition stores the caller's object and
 * builds the copy, whose ErrorOccurred event feeds the error provider. The kind list and type
 * combo write into the copy, and each change reruns UpdateMatchState. That method tests the sample
 * text, parsed as a C# type name, against the copy and shows Match or No match. The property must
 * be set before the dialog loads, since OnLoad reads the copy.
 */
namespace TalreLio.GhostDoc.Gui
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using TalreLio.Core.Utils;

    /// <summary>
    /// Provides the editor for editing type matching conditions.
    /// </summary>
    public sealed class TypeConditionEditorDialog : EmptySecondaryDialogTemplate
    {
        /// <summary>
        /// Caller's condition; it receives the edited kind and text in OnClosed only on OK, and is
        /// skipped if null.
        /// </summary>
        MatchCondition _condition;
        /// <summary>
        /// Working copy built by the MatchCondition setter; every edit in the dialog goes here.
        /// </summary>
        MatchCondition _editCondition;
        /// <summary>
        /// Stays false until OnLoad finishes, so change events raised while the controls are being
        /// filled do not write into the copy; it is cleared again on close.
        /// </summary>
        bool _controlActive;

        /// <summary>
        /// Reset at the start of each UpdateMatchState, so only errors reported after that point in
        /// the same pass keep OK disabled.
        /// </summary>
        bool _validationErrorOccured = false;

        IContainer components;

        /// <summary>
        /// Default configuration, used only to build the TypeName for the test text.
        /// </summary>
        RuleConfiguration _configuration = new RuleConfiguration();

        Button btnCancel;
        Label c_lblCancelDivider;
        Button btnOK;
        GroupBox c_grpCondition;
        ComboBox c_cmbTypeMatchText;
        Label c_lblTypeNote;
        ComboBox c_lstConditionKind;
        Label c_lblType;
        GroupBox c_grpTest;
        TextBox c_txtTestTextDummy;
        Label c_lblMatchIndicator;
        TextBox c_txtTestText;
        Label c_lblGroupDivider;
        ErrorProvider c_erp;

        /// <summary>
        /// Creates a new <see cref="T:TypeConditionEditorDialog"/> object.
        /// </summary>
        public TypeConditionEditorDialog()
        {
            InitializeComponent();
            // The designer gives both dividers an orange colour; setting them to the form colour
            // turns them into plain spacers.
            c_lblCancelDivider.BackColor = BackColor;
            c_lblGroupDivider.BackColor = BackColor;

            ConnectToHelp(@"GhostDoc.chm", @"Html\Reference\GUI\typeConditionEditorDialog.htm");
            // Rescales the error icon to 16 pixels, adjusted for the screen DPI.
            c_erp.Icon = ControlScale.ResizeIcon(c_erp.Icon, new Size(ControlScale.DPI(16), ControlScale.DPI(16)));
        }

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TypeConditionEditorDialog));
            this.btnCancel = new Button();
            this.c_lblCancelDivider = new Label();
            this.btnOK = new Button();
            this.c_grpCondition = new GroupBox();
            this.c_lblTypeNote = new Label();
            this.c_cmbTypeMatchText = new ComboBox();
            this.c_lstConditionKind = new ComboBox();
            this.c_lblType = new Label();
            this.c_grpTest = new GroupBox();
            this.c_txtTestTextDummy = new TextBox();
            this.c_lblMatchIndicator = new Label();
            this.c_txtTestText = new TextBox();
            this.c_lblGroupDivider = new Label();
            this.c_erp = new ErrorProvider();
            this.ButtonPanel.SuspendLayout();
            this.WorkspacePanel.SuspendLayout();
            this.c_grpCondition.SuspendLayout();
            this.c_grpTest.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this.btnOK);
            this.ButtonPanel.Controls.Add(this.c_lblCancelDivider);
            this.ButtonPanel.Controls.Add(this.btnCancel);
            this.ButtonPanel.DockPadding.Top = 6;
            this.ButtonPanel.Location = new Point(8, 155);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Size = new Size(560, 29);
            this.ButtonPanel.Controls.SetChildIndex(this.btnCancel, 0);
            this.ButtonPanel.Controls.SetChildIndex(this.c_lblCancelDivider, 0);
            this.ButtonPanel.Controls.SetChildIndex(this.btnOK, 0);
            // 
            // WorkspacePanel
            // 
            this.WorkspacePanel.Controls.Add(this.c_grpTest);
            this.WorkspacePanel.Controls.Add(this.c_lblGroupDivider);
            this.WorkspacePanel.Controls.Add(this.c_grpCondition);
            this.WorkspacePanel.Location = new Point(8, 8);
            this.WorkspacePanel.Name = "WorkspacePanel";
            this.WorkspacePanel.Size = new Size(560, 147);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Dock = DockStyle.Right;
            this.btnCancel.Location = new Point(404, 6);
            this.btnCancel.Name = "c_btnCancel";
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            // 
            // c_lblCancelDivider
            // 
            this.c_lblCancelDivider.BackColor = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
            this.c_lblCancelDivider.Dock = DockStyle.Right;
            this.c_lblCancelDivider.Location = new Point(398, 6);
            this.c_lblCancelDivider.Name = "c_lblCancelDivider";
            this.c_lblCancelDivider.Size = new Size(6, 23);
            this.c_lblCancelDivider.TabIndex = 4;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Dock = DockStyle.Right;
            this.btnOK.Location = new Point(323, 6);
            this.btnOK.Name = "c_btnOK";
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "Ok";
            // 
            // c_grpCondition
            // 
            this.c_grpCondition.Controls.Add(this.c_lblTypeNote);
            this.c_grpCondition.Controls.Add(this.c_cmbTypeMatchText);
            this.c_grpCondition.Controls.Add(this.c_lstConditionKind);
            this.c_grpCondition.Controls.Add(this.c_lblType);
            this.c_grpCondition.Dock = DockStyle.Top;
            this.c_grpCondition.Location = new Point(0, 0);
            this.c_grpCondition.Name = "c_grpCondition";
            this.c_grpCondition.Size = new Size(560, 64);
            this.c_grpCondition.TabIndex = 7;
            this.c_grpCondition.TabStop = false;
            this.c_grpCondition.Text = "Condition";
            // 
            // c_lblTypeNote
            // 
            this.c_lblTypeNote.AutoSize = true;
            this.c_lblTypeNote.Font = new Font("Tahoma", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.c_lblTypeNote.ForeColor = SystemColors.ControlDarkDark;
            this.c_lblTypeNote.Location = new Point(232, 48);
            this.c_lblTypeNote.Name = "c_lblTypeNote";
            this.c_lblTypeNote.Size = new Size(311, 14);
            this.c_lblTypeNote.TabIndex = 9;
            this.c_lblTypeNote.Text = "Note: Types have to be specified using their full name, e.g. \"System.Int32\"";
            // 
            // c_cmbTypeMatchText
            // 
            this.c_cmbTypeMatchText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.c_cmbTypeMatchText.Items.AddRange(new object[] {
            "System.Boolean",
            "System.Byte",
            "System.Char",
            "System.Decimal",
            "System.Double",
            "System.Int16",
            "System.Int32",
            "System.Int64",
            "System.Single",
            "System.String"});
            this.c_cmbTypeMatchText.Location = new Point(232, 25);
            this.c_cmbTypeMatchText.Name = "c_cmbTypeMatchText";
            this.c_cmbTypeMatchText.Size = new Size(320, 21);
            this.c_cmbTypeMatchText.TabIndex = 8;
            this.c_cmbTypeMatchText.TextChanged += new EventHandler(OnEditTextChanged);
            // 
            // c_lstConditionKind
            // 
            this.c_lstConditionKind.DropDownStyle = ComboBoxStyle.DropDownList;
            this.c_lstConditionKind.Items.AddRange(new object[] {
            "<any>",
            "equals",
            "starts with",
            "ends with",
            "contains",
            "matches regular expression"});
            this.c_lstConditionKind.Location = new Point(64, 24);
            this.c_lstConditionKind.Name = "c_lstConditionKind";
            this.c_lstConditionKind.Size = new Size(160, 21);
            this.c_lstConditionKind.TabIndex = 0;
            this.c_lstConditionKind.SelectedValueChanged += new EventHandler(OnConditionKindChanged);
            // 
            // c_lblType
            // 
            this.c_lblType.AutoSize = true;
            this.c_lblType.Location = new Point(8, 26);
            this.c_lblType.Name = "c_lblType";
            this.c_lblType.Size = new Size(29, 17);
            this.c_lblType.TabIndex = 2;
            this.c_lblType.Text = "Type";
            this.c_lblType.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // c_grpTest
            // 
            this.c_grpTest.Controls.Add(this.c_txtTestTextDummy);
            this.c_grpTest.Controls.Add(this.c_lblMatchIndicator);
            this.c_grpTest.Controls.Add(this.c_txtTestText);
            this.c_grpTest.Dock = DockStyle.Fill;
            this.c_grpTest.Location = new Point(0, 68);
            this.c_grpTest.Name = "c_grpTest";
            this.c_grpTest.Size = new Size(560, 79);
            this.c_grpTest.TabIndex = 8;
            this.c_grpTest.TabStop = false;
            this.c_grpTest.Text = "Test";
            // 
            // c_txtTestTextDummy
            // 
            this.c_txtTestTextDummy.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.c_txtTestTextDummy.Enabled = false;
            this.c_txtTestTextDummy.Location = new Point(328, 40);
            this.c_txtTestTextDummy.Name = "c_txtTestTextDummy";
            this.c_txtTestTextDummy.Size = new Size(136, 21);
            this.c_txtTestTextDummy.TabIndex = 4;
            this.c_txtTestTextDummy.Text = "don't remove this control";
            // 
            // c_lblMatchIndicator
            // 
            this.c_lblMatchIndicator.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.c_lblMatchIndicator.BackColor = SystemColors.Control;
            this.c_lblMatchIndicator.BorderStyle = BorderStyle.Fixed3D;
            this.c_lblMatchIndicator.Location = new Point(488, 42);
            this.c_lblMatchIndicator.Name = "c_lblMatchIndicator";
            this.c_lblMatchIndicator.Size = new Size(64, 21);
            this.c_lblMatchIndicator.TabIndex = 3;
            this.c_lblMatchIndicator.Text = "No match";
            this.c_lblMatchIndicator.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // c_txtTestText
            // 
            this.c_txtTestText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.c_txtTestText.HideSelection = false;
            this.c_txtTestText.Location = new Point(8, 42);
            this.c_txtTestText.Name = "c_txtTestText";
            this.c_txtTestText.Size = new Size(472, 21);
            this.c_txtTestText.TabIndex = 0;
            this.c_txtTestText.Text = "Type a text to try out the condition";
            this.c_txtTestText.TextChanged += new EventHandler(OnTestTextChanged);
            // 
            // c_lblGroupDivider
            // 
            this.c_lblGroupDivider.BackColor = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
            this.c_lblGroupDivider.Dock = DockStyle.Top;
            this.c_lblGroupDivider.Location = new Point(0, 64);
            this.c_lblGroupDivider.Name = "c_lblGroupDivider";
            this.c_lblGroupDivider.Size = new Size(560, 4);
            this.c_lblGroupDivider.TabIndex = 9;
            // 
            // c_erp
            // 
            this.c_erp.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.c_erp.ContainerControl = this;
            // 
            // TypeConditionEditorDialog
            // 
            this.AutoScaleBaseSize = new Size(5, 14);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(576, 192);
            this.ControlBox = false;
            this.DockPadding.All = 8;
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new Size(1200, 224);
            this.MinimumSize = new Size(320, 224);
            this.Name = "TypeConditionEditorDialog";
            this.SizeGripStyle = SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Edit Type Condition";
            this.ButtonPanel.ResumeLayout(false);
            this.WorkspacePanel.ResumeLayout(false);
            this.c_grpCondition.ResumeLayout(false);
            this.c_grpTest.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        void UpdateTestUI()
        {
            // Uses the enum value as the list index, so the kind list items must stay in the same
            // order as the MatchConditionKind values.
            int i = (int)_editCondition.Kind;
            if (c_lstConditionKind.SelectedIndex != i)
            {
                // Assigned only when it differs, because the assignment raises
                // SelectedValueChanged and would re-enter this method.
                c_lstConditionKind.SelectedIndex = i;
            }

            bool typeMode = (_editCondition.Kind != MatchConditionKind.Any);

            c_cmbTypeMatchText.Enabled = typeMode;

            // In Any mode the disabled dummy box, which OnLoad lays over the test box, is shown in
            // its place.
            c_txtTestText.Visible = typeMode;
            c_txtTestTextDummy.Visible = !typeMode;

            UpdateMatchState();
        }

        void UpdateMatchState()
        {
            c_erp.SetError(c_lblType, string.Empty);
            _validationErrorOccured = false;

            // Leaves the indicator blank when there is nothing to test.
            if ((_editCondition.Kind == MatchConditionKind.Any) ||
                (c_txtTestText.Text.Length == 0) ||
                (c_cmbTypeMatchText.Text.Length == 0))
            {
                c_lblMatchIndicator.Text = string.Empty;
                c_lblMatchIndicator.BackColor = BackColor;
            }
            else
            {
                TypeName typeName = new TypeName(_configuration, c_txtTestText.Text, false, CodeLanguage.CSharp);
                if (TypeName.IsMatch(typeName, _editCondition))
                {
                    c_lblMatchIndicator.Text = @"Match";
                    c_lblMatchIndicator.BackColor = Color.FromArgb(0, 255, 0);
                }
                else
                {
                    c_lblMatchIndicator.Text = @"No match";
                    c_lblMatchIndicator.BackColor = BackColor;
                }
            }

            bool okActive = !_validationErrorOccured;
            // For example, kind "equals" with empty match text disables OK even when no error was
            // reported.
            if (_editCondition.Kind != MatchConditionKind.Any)
            {
                if (_editCondition.MatchText.Length == 0)
                {
                    okActive = false;
                }
            }
            btnOK.Enabled = okActive;
        }

        #region Dispose()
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
        #endregion

        #region OnLoad()
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Puts the dummy box exactly over the test box and clears it, so toggling visibility
            // looks like the same box being disabled.
            c_txtTestTextDummy.Location = c_txtTestText.Location;
            c_txtTestTextDummy.Size = c_txtTestText.Size;
            c_txtTestTextDummy.Text = string.Empty;
            // Runs while _controlActive is still false, so the resulting TextChanged does not
            // write back into the copy.
            c_cmbTypeMatchText.Text = _editCondition.MatchText;
            c_cmbTypeMatchText.Top = c_lstConditionKind.Top;

            UpdateTestUI();
            SetHelpButtonTabIndex(btnCancel.TabIndex + 1);
            c_txtTestText.SelectAll();
            // From here on, control events update the copy.
            _controlActive = true;
        }
        #endregion

        #region OnClosed()
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Any other result discards the copy's changes.
            if (DialogResult == DialogResult.OK)
            {
                if (_condition != null)
                {
                    _condition.Kind = _editCondition.Kind;
                    _condition.MatchText = _editCondition.MatchText;
                }
            }

            _controlActive = false;
        }
        #endregion

        #region OnMatchConditionError()
        void OnMatchConditionError(object sender, MatchConditionEventArgs e)
        {
            c_erp.SetError(c_lblType, e.ErrorMessage);
            _validationErrorOccured = true;
        }
        #endregion

        #region Events

        #region OnConditionKindChanged()
        void OnConditionKindChanged(object sender, EventArgs e)
        {
            if (!_controlActive)
            {
                return;
            }

            // Inverse of the index mapping in UpdateTestUI.
            _editCondition.Kind = (MatchConditionKind)c_lstConditionKind.SelectedIndex;
            UpdateTestUI();
        }
        #endregion

        #region OnEditTextChanged()
        void OnEditTextChanged(object sender, EventArgs e)
        {
            if (!_controlActive)
            {
                return;
            }

            _editCondition.MatchText = c_cmbTypeMatchText.Text;
            UpdateMatchState();
        }
        #endregion

        #region OnTestTextChanged()
        void OnTestTextChanged(object sender, EventArgs e)
        {
            if (!_controlActive)
            {
                return;
            }

            UpdateMatchState();
        }
        #endregion

        #endregion

        #region MatchCondition (property)
        /// <summary>
        /// Gets or sets the edited match condition.
        /// </summary>
        public MatchCondition MatchCondition
        {
            get
            {
                return _condition;
            }
            set
            {
                _condition = value;

                // Detaches from the previous copy so it no longer reports errors into this dialog.
                if (_editCondition != null)
                {
                    _editCondition.ErrorOccurred -= new MatchConditionEventHandler(OnMatchConditionError);
                }
                // A fresh copy on every set keeps edits away from the caller's object until OK.
                _editCondition = new MatchCondition(value);
                _editCondition.ErrorOccurred += new MatchConditionEventHandler(OnMatchConditionError);
            }
        }
        #endregion
    }
}
