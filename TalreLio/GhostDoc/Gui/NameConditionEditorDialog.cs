/*
 * Provides a modal dialog for editing a name match condition. The caller assigns MatchCondition
 * before showing it, and the setter makes a working copy, testCondition, which every control
 * edits. OnClosed copies the kind and match text back to the original only when the dialog ends
 * with OK. Control events update the copy and then call UpdateComponents or UpdateMatchState,
 * which refresh the enabled controls, the live match indicator and the OK button. The handlers do
 * nothing until OnLoad sets disableEvents to true, so filling the controls during load leaves the
 * copy alone.
 */
namespace TalreLio.GhostDoc.Gui
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using TalreLio.Core.Utils;

    public class NameConditionEditorDialog : EmptySecondaryDialogTemplate
    {
        private MatchCondition condition;
        /// <summary>
        /// Working copy edited by the controls; it is replaced, with its error handler moved over,
        /// whenever MatchCondition is set.
        /// </summary>
        private MatchCondition testCondition;
        /// <summary>
        /// True only between OnLoad and OnClosed; while it is false, every change handler returns
        /// at once.
        /// </summary>
        private bool disableEvents;
        /// <summary>
        /// Set by the error handler when evaluating the test condition reports an error; while it
        /// is true, OK is disabled.
        /// </summary>
        private bool conditionMatch;
        private Button cancelButton;
        private Label cancelButtonSpacing;
        private Button okButton;
        private GroupBox conditionGroupBox;
        private ComboBox conditionKindComboBox;
        private TextBox matchTextBox;
        private GroupBox testGroupBox;
        private TextBox testTextBox;
        private Label groupLabel;
        private Label matchIndicatorLabel;
        private Label nameLabel;
        private TextBox testTextDummy;
        private ErrorProvider errorProvider;
        private System.ComponentModel.Container components = null;

        public NameConditionEditorDialog()
        {
            InitializeComponent();
            // Replaces the designer's divider color with the form's own, so the spacer labels only
            // add gaps.
            cancelButtonSpacing.BackColor = BackColor;
            groupLabel.BackColor = BackColor;

            ConnectToHelp("GhostDoc.chm", @"Html\Reference\GUI\nameConditionEditorDialog.htm");
            // Scales the error icon to 16 pixels at the current DPI.
            errorProvider.Icon = ControlScale.ResizeIcon(errorProvider.Icon, new Size(ControlScale.DPI(16), ControlScale.DPI(16)));
        }

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NameConditionEditorDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.cancelButtonSpacing = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.conditionGroupBox = new System.Windows.Forms.GroupBox();
            this.conditionKindComboBox = new System.Windows.Forms.ComboBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.matchTextBox = new System.Windows.Forms.TextBox();
            this.testGroupBox = new System.Windows.Forms.GroupBox();
            this.testTextDummy = new System.Windows.Forms.TextBox();
            this.matchIndicatorLabel = new System.Windows.Forms.Label();
            this.testTextBox = new System.Windows.Forms.TextBox();
            this.groupLabel = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider();
            this.ButtonPanel.SuspendLayout();
            this.WorkspacePanel.SuspendLayout();
            this.conditionGroupBox.SuspendLayout();
            this.testGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this.okButton);
            this.ButtonPanel.Controls.Add(this.cancelButtonSpacing);
            this.ButtonPanel.Controls.Add(this.cancelButton);
            this.ButtonPanel.DockPadding.Top = 6;
            this.ButtonPanel.Location = new System.Drawing.Point(8, 155);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Size = new System.Drawing.Size(560, 29);
            this.ButtonPanel.Controls.SetChildIndex(this.cancelButton, 0);
            this.ButtonPanel.Controls.SetChildIndex(this.cancelButtonSpacing, 0);
            this.ButtonPanel.Controls.SetChildIndex(this.okButton, 0);
            // 
            // WorkspacePanel
            // 
            this.WorkspacePanel.Controls.Add(this.testGroupBox);
            this.WorkspacePanel.Controls.Add(this.groupLabel);
            this.WorkspacePanel.Controls.Add(this.conditionGroupBox);
            this.WorkspacePanel.Location = new System.Drawing.Point(8, 8);
            this.WorkspacePanel.Name = "WorkspacePanel";
            this.WorkspacePanel.Size = new System.Drawing.Size(560, 147);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.cancelButton.Location = new System.Drawing.Point(404, 6);
            this.cancelButton.Name = "c_btnCancel";
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            // 
            // cancelButtonSpacing
            // 
            this.cancelButtonSpacing.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.cancelButtonSpacing.Dock = System.Windows.Forms.DockStyle.Right;
            this.cancelButtonSpacing.Location = new System.Drawing.Point(398, 6);
            this.cancelButtonSpacing.Name = "c_lblCancelDivider";
            this.cancelButtonSpacing.Size = new System.Drawing.Size(6, 23);
            this.cancelButtonSpacing.TabIndex = 4;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.okButton.Location = new System.Drawing.Point(323, 6);
            this.okButton.Name = "c_btnOK";
            this.okButton.TabIndex = 0;
            this.okButton.Text = "Ok";
            // 
            // conditionGroupBox
            // 
            this.conditionGroupBox.Controls.Add(this.conditionKindComboBox);
            this.conditionGroupBox.Controls.Add(this.nameLabel);
            this.conditionGroupBox.Controls.Add(this.matchTextBox);
            this.conditionGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.conditionGroupBox.Location = new System.Drawing.Point(0, 0);
            this.conditionGroupBox.Name = "c_grpCondition";
            this.conditionGroupBox.Size = new System.Drawing.Size(560, 64);
            this.conditionGroupBox.TabIndex = 7;
            this.conditionGroupBox.TabStop = false;
            this.conditionGroupBox.Text = "Condition";
            // 
            // conditionKindComboBox
            // 
            this.conditionKindComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.conditionKindComboBox.Items.AddRange(new object[] {
            "<any>",
            "equals",
            "starts with",
            "ends with",
            "contains",
            "matches regular expression"});
            this.conditionKindComboBox.Location = new System.Drawing.Point(64, 24);
            this.conditionKindComboBox.Name = "c_lstConditionKind";
            this.conditionKindComboBox.Size = new System.Drawing.Size(160, 21);
            this.conditionKindComboBox.TabIndex = 0;
            this.conditionKindComboBox.SelectedValueChanged += new System.EventHandler(OnConditionKindChanged);
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(8, 26);
            this.nameLabel.Name = "c_lblTarget";
            this.nameLabel.Size = new System.Drawing.Size(33, 17);
            this.nameLabel.TabIndex = 2;
            this.nameLabel.Text = "Name";
            this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // matchTextBox
            // 
            this.matchTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.matchTextBox.Location = new System.Drawing.Point(232, 24);
            this.matchTextBox.Name = "c_txtMatchText";
            this.matchTextBox.Size = new System.Drawing.Size(320, 21);
            this.matchTextBox.TabIndex = 1;
            this.matchTextBox.Text = "Match text";
            this.matchTextBox.TextChanged += new System.EventHandler(OnMatchTextTextChanged);
            // 
            // testGroupBox
            // 
            this.testGroupBox.Controls.Add(this.testTextDummy);
            this.testGroupBox.Controls.Add(this.matchIndicatorLabel);
            this.testGroupBox.Controls.Add(this.testTextBox);
            this.testGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.testGroupBox.Location = new System.Drawing.Point(0, 68);
            this.testGroupBox.Name = "c_grpTest";
            this.testGroupBox.Size = new System.Drawing.Size(560, 79);
            this.testGroupBox.TabIndex = 8;
            this.testGroupBox.TabStop = false;
            this.testGroupBox.Text = "Test";
            // 
            // testTextDummy
            // 
            this.testTextDummy.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.testTextDummy.Enabled = false;
            this.testTextDummy.Location = new System.Drawing.Point(328, 40);
            this.testTextDummy.Name = "c_txtTestTextDummy";
            this.testTextDummy.Size = new System.Drawing.Size(136, 21);
            this.testTextDummy.TabIndex = 4;
            this.testTextDummy.Text = "don\'t remove this control";
            // 
            // matchIndicatorLabel
            // 
            this.matchIndicatorLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.matchIndicatorLabel.BackColor = System.Drawing.SystemColors.Control;
            this.matchIndicatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.matchIndicatorLabel.Location = new System.Drawing.Point(488, 39);
            this.matchIndicatorLabel.Name = "c_lblMatchIndicator";
            this.matchIndicatorLabel.Size = new System.Drawing.Size(64, 21);
            this.matchIndicatorLabel.TabIndex = 3;
            this.matchIndicatorLabel.Text = "No match";
            this.matchIndicatorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // testTextBox
            // 
            this.testTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.testTextBox.HideSelection = false;
            this.testTextBox.Location = new System.Drawing.Point(8, 39);
            this.testTextBox.Name = "c_txtTestText";
            this.testTextBox.Size = new System.Drawing.Size(472, 21);
            this.testTextBox.TabIndex = 0;
            this.testTextBox.Text = "Type a text to try out the condition";
            this.testTextBox.TextChanged += new System.EventHandler(OnTestTextTextChanged);
            // 
            // groupLabel
            // 
            this.groupLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            this.groupLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupLabel.Location = new System.Drawing.Point(0, 64);
            this.groupLabel.Name = "c_lblGroupDivider";
            this.groupLabel.Size = new System.Drawing.Size(560, 4);
            this.groupLabel.TabIndex = 9;
            // 
            // errorProvider
            // 
            this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider.ContainerControl = this;
            // 
            // NameConditionEditorDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(576, 192);
            this.ControlBox = false;
            this.DockPadding.All = 8;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(1200, 224);
            this.MinimumSize = new System.Drawing.Size(320, 224);
            this.Name = "NameConditionEditorDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Name Condition";
            this.ButtonPanel.ResumeLayout(false);
            this.WorkspacePanel.ResumeLayout(false);
            this.conditionGroupBox.ResumeLayout(false);
            this.testGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The disabled dummy box takes the test box's place and size, and it is shown instead
            // of the test box while the kind is Any.
            testTextDummy.Location = testTextBox.Location;
            testTextDummy.Size = testTextBox.Size;
            testTextDummy.Text = "";

			matchTextBox.Top = conditionKindComboBox.Top;

            // Without an assigned condition, the controls keep their designer text and no match
            // state is computed.
            if (condition != null)
            {
                matchTextBox.Text = testCondition.MatchText;
                UpdateComponents();

                SetHelpButtonTabIndex(cancelButton.TabIndex + 1);

                testTextBox.SelectAll();
            }
            // Set last so that the text and selection set above do not feed back into
            // testCondition.
            disableEvents = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Cancel leaves the caller's condition unchanged; on OK only the kind and match text
            // are copied back.
            if (DialogResult == DialogResult.OK)
            {
                if (condition != null)
                {
                    condition.Kind = testCondition.Kind;
                    condition.MatchText = testCondition.MatchText;
                }
            }
            disableEvents = false;
        }

        public MatchCondition MatchCondition
        {
            get { return condition; }
            set
            {
                condition = value;
                // Unhooks the previous copy so its errors no longer reach this dialog.
                if (testCondition != null)
                    testCondition.ErrorOccurred -=
                        new MatchConditionEventHandler(OnTestConditionErrorOccurred);
                testCondition = new MatchCondition(value);
                testCondition.ErrorOccurred +=
                    new MatchConditionEventHandler(OnTestConditionErrorOccurred);
            }
        }

        public string Target
        {
            get { return nameLabel.Text; }
            set { nameLabel.Text = value; }
        }

        private void OnTestConditionErrorOccurred(object sender, MatchConditionEventArgs e)
        {
            errorProvider.SetError(nameLabel, e.ErrorMessage);
            conditionMatch = true;
        }

        private void UpdateComponents()
        {
            // The combo box items must stay in the same order as the MatchConditionKind values,
            // because the index and the kind are cast to each other here and in
            // OnConditionKindChanged.
            int index = (int)testCondition.Kind;
            if (conditionKindComboBox.SelectedIndex != index)
            {
                conditionKindComboBox.SelectedIndex = index;
            }

            bool enabled = testCondition.Kind != MatchConditionKind.Any;
            matchTextBox.Enabled = enabled;
            testTextBox.Visible = enabled;
            testTextDummy.Visible = !enabled;

            UpdateMatchState();
        }

        private void UpdateMatchState()
        {
            // Clears the previous error and flag before matching, so only an ErrorOccurred raised
            // during OnMatch disables OK.
            errorProvider.SetError(nameLabel, string.Empty);
            conditionMatch = false;

            // No indicator is shown when there is nothing to test: the kind is Any, or the test or
            // match text is empty.
            if (testCondition.Kind == MatchConditionKind.Any ||
                testTextBox.Text.Length == 0 || matchTextBox.Text.Length == 0)
            {
                matchIndicatorLabel.Text = string.Empty;
                matchIndicatorLabel.BackColor = this.BackColor;
            }
            else if (OnMatch(testCondition, testTextBox.Text))
            {
                matchIndicatorLabel.Text = "Match";
                matchIndicatorLabel.BackColor = Color.FromArgb(0, 255, 0);
            }
            else
            {
                matchIndicatorLabel.Text = "No match";
                matchIndicatorLabel.BackColor = this.BackColor;
            }

            bool enableOk = !conditionMatch;
            // For example, kind equals with an empty match text keeps OK disabled, while kind Any
            // allows OK whatever the match text.
            if (testCondition.Kind != MatchConditionKind.Any)
            {
                if (testCondition.MatchText.Length == 0)
                    enableOk = false;
            }
            okButton.Enabled = enableOk;
        }

        /// <summary>
        /// Subclasses can override this to change how the test text is matched; the default
        /// delegates to MatchCondition.Match.
        /// </summary>
        protected virtual bool OnMatch(MatchCondition matchCondition, string text)
        {
            return matchCondition.Match(text);
        }

        private void OnConditionKindChanged(object sender, EventArgs e)
        {
            if (!disableEvents)
                return;
            testCondition.Kind = (MatchConditionKind)conditionKindComboBox.SelectedIndex;
            UpdateComponents();
        }

        private void OnMatchTextTextChanged(object sender, EventArgs e)
        {
            if (!disableEvents)
                return;
            testCondition.MatchText = matchTextBox.Text;
            UpdateMatchState();
        }

        /// <summary>
        /// The test text is never stored in the condition; it only refreshes the indicator.
        /// </summary>
        private void OnTestTextTextChanged(object sender, EventArgs e)
        {
            if (!disableEvents)
                return;
            UpdateMatchState();
        }
    }
}
