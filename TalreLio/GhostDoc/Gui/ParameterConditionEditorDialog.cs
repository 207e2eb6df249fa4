/*
 * Shows a modal editor for a ParameterCondition made of two match conditions: the first is tested
 * against a parameter's type, the second against its name. Setting ParameterCondition keeps the
 * caller's object and builds a separate working copy with its error events wired to this dialog.
 * The controls then edit only that copy. Each user change goes through an event handler, gated by
 * uiInitialized, into the copy. UpdateMatchTest then re-runs both conditions against the test text
 * boxes, updates the indicators and error icons, and enables or disables OK. When the dialog
 * closes with OK, the copy's kinds and match texts are written back into the caller's object.
 */
using System;
using System.Windows.Forms;
using TalreLio.Core.Utils;

namespace TalreLio.GhostDoc.Gui;

/// <summary>
///     Dialog for editing a match condition.
/// </summary>
public sealed class ParameterConditionEditorDialog : EmptySecondaryDialogTemplate
{
    /// <summary>
    ///     The currently edited parameter condition.
    /// </summary>
    private ParameterCondition condition;

    /// <summary>
    ///     The original parameter condition.
    /// </summary>
    private ParameterCondition originalCondition;

    /// <summary>
    ///     Indicates whether the UI has been initialized and can process user actions.
    /// </summary>
    private bool uiInitialized;

    /// <summary>
    ///     Indicates whether the last check of the name condition reported an error.
    /// </summary>
    private bool validNameCondition;

    /// <summary>
    ///     Indicates whether the last check of the type condition reported an error.
    /// </summary>
    private bool validTypeCondition;

    private System.Windows.Forms.Button c_btnCancel;
    private System.Windows.Forms.Label c_lblCancelDivider;
    private System.Windows.Forms.Button c_btnOK;
    private System.Windows.Forms.GroupBox c_grpCondition;
    private System.Windows.Forms.GroupBox c_grpTest;
    private System.Windows.Forms.Label c_lblGroupDivider;
    private System.Windows.Forms.Label c_lblMatchIndicator;
    private System.Windows.Forms.Label c_lblResult;
    /// <summary>
    /// A disabled placeholder that takes the place of the type test box while the type condition
    /// kind is Any; OnLoad lays it exactly over the real box.
    /// </summary>
    private System.Windows.Forms.TextBox c_txtTypeTestTextDummy;
    private System.Windows.Forms.ComboBox c_lstTypeConditionKind;
    private System.Windows.Forms.Label c_lblType;
    private System.Windows.Forms.TextBox c_txtTypeTestText;
    private System.Windows.Forms.Label c_lblName;
    private System.Windows.Forms.ComboBox c_lstNameConditionKind;
    private System.Windows.Forms.TextBox c_txtNameMatchText;
    private System.Windows.Forms.Label c_lblTestType;
    private System.Windows.Forms.Label c_lblTestName;
    private System.Windows.Forms.TextBox c_txtNameTestText;
    private System.Windows.Forms.TextBox c_txtNameTestTextDummy;
    private System.Windows.Forms.Label c_lblTypeMatchIndicator;
    private System.Windows.Forms.Label c_lblNameMatchIndicator;
    private System.Windows.Forms.ComboBox c_cmbTypeMatchText;
    private System.Windows.Forms.Label c_lblTypeNote;
    /// <summary>
    /// Shows the error messages raised by the working condition's ErrorOccurred events next to the
    /// Type and Name labels.
    /// </summary>
    private System.Windows.Forms.ErrorProvider c_valCondition;

    /// <summary>
    ///     Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components;

    /// <summary>
    ///     A test rule configuration.
    /// </summary>
    private readonly RuleConfiguration ruleConfiguration = new();

    #region Windows Form Designer generated code

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.Resources.ResourceManager(typeof(ParameterConditionEditorDialog));
        c_btnCancel = new System.Windows.Forms.Button();
        c_lblCancelDivider = new System.Windows.Forms.Label();
        c_btnOK = new System.Windows.Forms.Button();
        c_grpCondition = new System.Windows.Forms.GroupBox();
        c_lblTypeNote = new System.Windows.Forms.Label();
        c_cmbTypeMatchText = new System.Windows.Forms.ComboBox();
        c_txtNameMatchText = new System.Windows.Forms.TextBox();
        c_lstNameConditionKind = new System.Windows.Forms.ComboBox();
        c_lblName = new System.Windows.Forms.Label();
        c_lstTypeConditionKind = new System.Windows.Forms.ComboBox();
        c_lblType = new System.Windows.Forms.Label();
        c_grpTest = new System.Windows.Forms.GroupBox();
        c_lblNameMatchIndicator = new System.Windows.Forms.Label();
        c_lblTypeMatchIndicator = new System.Windows.Forms.Label();
        c_txtNameTestTextDummy = new System.Windows.Forms.TextBox();
        c_txtNameTestText = new System.Windows.Forms.TextBox();
        c_lblTestName = new System.Windows.Forms.Label();
        c_txtTypeTestTextDummy = new System.Windows.Forms.TextBox();
        c_lblMatchIndicator = new System.Windows.Forms.Label();
        c_lblResult = new System.Windows.Forms.Label();
        c_txtTypeTestText = new System.Windows.Forms.TextBox();
        c_lblTestType = new System.Windows.Forms.Label();
        c_lblGroupDivider = new System.Windows.Forms.Label();
        c_valCondition = new System.Windows.Forms.ErrorProvider();

        ButtonPanel.SuspendLayout();
        WorkspacePanel.SuspendLayout();
        c_grpCondition.SuspendLayout();
        c_grpTest.SuspendLayout();
        SuspendLayout();

        //
        // ButtonPanel
        //
        ButtonPanel.Controls.Add(c_btnOK);
        ButtonPanel.Controls.Add(c_lblCancelDivider);
        ButtonPanel.Controls.Add(c_btnCancel);
        ButtonPanel.DockPadding.Top = 6;
        ButtonPanel.Location = new System.Drawing.Point(8, 259);
        ButtonPanel.Name = "ButtonPanel";
        ButtonPanel.Size = new System.Drawing.Size(560, 29);
        ButtonPanel.Controls.SetChildIndex(c_btnCancel, 0);
        ButtonPanel.Controls.SetChildIndex(c_lblCancelDivider, 0);
        ButtonPanel.Controls.SetChildIndex(c_btnOK, 0);

        //
        // WorkspacePanel
        //
        WorkspacePanel.Controls.Add(c_grpTest);
        WorkspacePanel.Controls.Add(c_lblGroupDivider);
        WorkspacePanel.Controls.Add(c_grpCondition);
        WorkspacePanel.Location = new System.Drawing.Point(8, 8);
        WorkspacePanel.Name = "WorkspacePanel";
        WorkspacePanel.Size = new System.Drawing.Size(560, 251);

        //
        // c_btnCancel
        //
        c_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        c_btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
        c_btnCancel.Location = new System.Drawing.Point(404, 6);
        c_btnCancel.Name = "c_btnCancel";
        c_btnCancel.TabIndex = 1;
        c_btnCancel.Text = "Cancel";

        //
        // c_lblCancelDivider
        //
        c_lblCancelDivider.BackColor = System.Drawing.Color.FromArgb(255, 192, 128);
        c_lblCancelDivider.Dock = System.Windows.Forms.DockStyle.Right;
        c_lblCancelDivider.Location = new System.Drawing.Point(398, 6);
        c_lblCancelDivider.Name = "c_lblCancelDivider";
        c_lblCancelDivider.Size = new System.Drawing.Size(6, 23);
        c_lblCancelDivider.TabIndex = 4;

        //
        // c_btnOK
        //
        c_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        c_btnOK.Dock = System.Windows.Forms.DockStyle.Right;
        c_btnOK.Location = new System.Drawing.Point(323, 6);
        c_btnOK.Name = "c_btnOK";
        c_btnOK.TabIndex = 0;
        c_btnOK.Text = "Ok";

        //
        // c_grpCondition
        //
        c_grpCondition.Controls.Add(c_lblTypeNote);
        c_grpCondition.Controls.Add(c_cmbTypeMatchText);
        c_grpCondition.Controls.Add(c_txtNameMatchText);
        c_grpCondition.Controls.Add(c_lstNameConditionKind);
        c_grpCondition.Controls.Add(c_lblName);
        c_grpCondition.Controls.Add(c_lstTypeConditionKind);
        c_grpCondition.Controls.Add(c_lblType);
        c_grpCondition.Dock = System.Windows.Forms.DockStyle.Top;
        c_grpCondition.Location = new System.Drawing.Point(0, 0);
        c_grpCondition.Name = "c_grpCondition";
        c_grpCondition.Size = new System.Drawing.Size(560, 104);
        c_grpCondition.TabIndex = 7;
        c_grpCondition.TabStop = false;
        c_grpCondition.Text = "Condition";

        //
        // c_lblTypeNote
        //
        c_lblTypeNote.AutoSize = true;
        c_lblTypeNote.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(0)));
        c_lblTypeNote.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
        c_lblTypeNote.Location = new System.Drawing.Point(232, 48);
        c_lblTypeNote.Name = "c_lblTypeNote";
        c_lblTypeNote.Size = new System.Drawing.Size(311, 14);
        c_lblTypeNote.TabIndex = 7;
        c_lblTypeNote.Text = "Note: Types have to be specified using their full name, e.g. \"System.Int32\"";

        //
        // c_cmbTypeMatchText
        //
        c_cmbTypeMatchText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                                                                                               | System.Windows.Forms.AnchorStyles.Right);
        c_cmbTypeMatchText.Items.AddRange(new object[]
                                          {
                                              "System.Boolean",
                                              "System.Byte",
                                              "System.Char",
                                              "System.Decimal",
                                              "System.Double",
                                              "System.Int16",
                                              "System.Int32",
                                              "System.Int64",
                                              "System.Single",
                                              "System.String"
                                          });
        c_cmbTypeMatchText.Location = new System.Drawing.Point(232, 27);
        c_cmbTypeMatchText.Name = "c_cmbTypeMatchText";
        c_cmbTypeMatchText.Size = new System.Drawing.Size(320, 21);
        c_cmbTypeMatchText.TabIndex = 1;
        c_cmbTypeMatchText.TextChanged += c_cmbTypeMatchText_TextChanged;

        //
        // c_txtNameMatchText
        //
        c_txtNameMatchText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                                                                                               | System.Windows.Forms.AnchorStyles.Right);
        c_txtNameMatchText.Location = new System.Drawing.Point(232, 64);
        c_txtNameMatchText.Name = "c_txtNameMatchText";
        c_txtNameMatchText.Size = new System.Drawing.Size(320, 21);
        c_txtNameMatchText.TabIndex = 3;
        c_txtNameMatchText.Text = "";
        c_txtNameMatchText.TextChanged += c_txtNameMatchText_TextChanged;

        //
        // c_lstNameConditionKind
        //
        c_lstNameConditionKind.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        c_lstNameConditionKind.Items.AddRange(new object[]
                                              {
                                                  "<any>",
                                                  "equals",
                                                  "starts with",
                                                  "ends with",
                                                  "contains",
                                                  "matches regular expression"
                                              });
        c_lstNameConditionKind.Location = new System.Drawing.Point(64, 64);
        c_lstNameConditionKind.Name = "c_lstNameConditionKind";
        c_lstNameConditionKind.Size = new System.Drawing.Size(160, 21);
        c_lstNameConditionKind.TabIndex = 2;
        c_lstNameConditionKind.SelectedValueChanged += c_lstNameConditionKind_SelectedValueChanged;

        //
        // c_lblName
        //
        c_lblName.AutoSize = true;
        c_lblName.Location = new System.Drawing.Point(8, 64);
        c_lblName.Name = "c_lblName";
        c_lblName.Size = new System.Drawing.Size(33, 17);
        c_lblName.TabIndex = 3;
        c_lblName.Text = "Name";
        c_lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        //
        // c_lstTypeConditionKind
        //
        c_lstTypeConditionKind.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        c_lstTypeConditionKind.Items.AddRange(new object[]
                                              {
                                                  "<any>",
                                                  "equals",
                                                  "starts with",
                                                  "ends with",
                                                  "contains",
                                                  "matches regular expression"
                                              });
        c_lstTypeConditionKind.Location = new System.Drawing.Point(64, 24);
        c_lstTypeConditionKind.Name = "c_lstTypeConditionKind";
        c_lstTypeConditionKind.Size = new System.Drawing.Size(160, 21);
        c_lstTypeConditionKind.TabIndex = 0;
        c_lstTypeConditionKind.SelectedValueChanged += c_lstTypeConditionKind_SelectedValueChanged;

        //
        // c_lblType
        //
        c_lblType.AutoSize = true;
        c_lblType.Location = new System.Drawing.Point(8, 26);
        c_lblType.Name = "c_lblType";
        c_lblType.Size = new System.Drawing.Size(29, 17);
        c_lblType.TabIndex = 2;
        c_lblType.Text = "Type";
        c_lblType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        //
        // c_grpTest
        //
        c_grpTest.Controls.Add(c_lblNameMatchIndicator);
        c_grpTest.Controls.Add(c_lblTypeMatchIndicator);
        c_grpTest.Controls.Add(c_txtNameTestTextDummy);
        c_grpTest.Controls.Add(c_txtNameTestText);
        c_grpTest.Controls.Add(c_lblTestName);
        c_grpTest.Controls.Add(c_txtTypeTestTextDummy);
        c_grpTest.Controls.Add(c_lblMatchIndicator);
        c_grpTest.Controls.Add(c_lblResult);
        c_grpTest.Controls.Add(c_txtTypeTestText);
        c_grpTest.Controls.Add(c_lblTestType);
        c_grpTest.Dock = System.Windows.Forms.DockStyle.Fill;
        c_grpTest.Location = new System.Drawing.Point(0, 108);
        c_grpTest.Name = "c_grpTest";
        c_grpTest.Size = new System.Drawing.Size(560, 143);
        c_grpTest.TabIndex = 8;
        c_grpTest.TabStop = false;
        c_grpTest.Text = "Test";

        //
        // c_lblNameMatchIndicator
        //
        c_lblNameMatchIndicator.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        c_lblNameMatchIndicator.BackColor = System.Drawing.SystemColors.Control;
        c_lblNameMatchIndicator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        c_lblNameMatchIndicator.Location = new System.Drawing.Point(488, 71);
        c_lblNameMatchIndicator.Name = "c_lblNameMatchIndicator";
        c_lblNameMatchIndicator.Size = new System.Drawing.Size(64, 21);
        c_lblNameMatchIndicator.TabIndex = 11;
        c_lblNameMatchIndicator.Text = "No match";
        c_lblNameMatchIndicator.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

        //
        // c_lblTypeMatchIndicator
        //
        c_lblTypeMatchIndicator.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        c_lblTypeMatchIndicator.BackColor = System.Drawing.SystemColors.Control;
        c_lblTypeMatchIndicator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        c_lblTypeMatchIndicator.Location = new System.Drawing.Point(488, 31);
        c_lblTypeMatchIndicator.Name = "c_lblTypeMatchIndicator";
        c_lblTypeMatchIndicator.Size = new System.Drawing.Size(64, 21);
        c_lblTypeMatchIndicator.TabIndex = 10;
        c_lblTypeMatchIndicator.Text = "No match";
        c_lblTypeMatchIndicator.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

        //
        // c_txtNameTestTextDummy
        //
        c_txtNameTestTextDummy.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                                                                                                   | System.Windows.Forms.AnchorStyles.Right);
        c_txtNameTestTextDummy.Enabled = false;
        c_txtNameTestTextDummy.Location = new System.Drawing.Point(336, 56);
        c_txtNameTestTextDummy.Name = "c_txtNameTestTextDummy";
        c_txtNameTestTextDummy.Size = new System.Drawing.Size(136, 21);
        c_txtNameTestTextDummy.TabIndex = 9;
        c_txtNameTestTextDummy.Text = "don't remove this control";

        //
        // c_txtNameTestText
        //
        c_txtNameTestText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                                                                                               | System.Windows.Forms.AnchorStyles.Right);
        c_txtNameTestText.HideSelection = false;
        c_txtNameTestText.Location = new System.Drawing.Point(64, 71);
        c_txtNameTestText.Name = "c_txtNameTestText";
        c_txtNameTestText.Size = new System.Drawing.Size(416, 21);
        c_txtNameTestText.TabIndex = 1;
        c_txtNameTestText.Text = "Type a text to try out the condition";
        c_txtNameTestText.TextChanged += c_txtNameTestText_TextChanged;

        //
        // c_lblTestName
        //
        c_lblTestName.AutoSize = true;
        c_lblTestName.Location = new System.Drawing.Point(8, 66);
        c_lblTestName.Name = "c_lblTestName";
        c_lblTestName.Size = new System.Drawing.Size(37, 17);
        c_lblTestName.TabIndex = 7;
        c_lblTestName.Text = "Name:";
        c_lblTestName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        //
        // c_txtTypeTestTextDummy
        //
        c_txtTypeTestTextDummy.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                                                                                                   | System.Windows.Forms.AnchorStyles.Right);
        c_txtTypeTestTextDummy.Enabled = false;
        c_txtTypeTestTextDummy.Location = new System.Drawing.Point(336, 23);
        c_txtTypeTestTextDummy.Name = "c_txtTypeTestTextDummy";
        c_txtTypeTestTextDummy.Size = new System.Drawing.Size(136, 21);
        c_txtTypeTestTextDummy.TabIndex = 4;
        c_txtTypeTestTextDummy.Text = "don't remove this control";

        //
        // c_lblMatchIndicator
        //
        c_lblMatchIndicator.BackColor = System.Drawing.SystemColors.Control;
        c_lblMatchIndicator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        c_lblMatchIndicator.Location = new System.Drawing.Point(64, 106);
        c_lblMatchIndicator.Name = "c_lblMatchIndicator";
        c_lblMatchIndicator.Size = new System.Drawing.Size(64, 21);
        c_lblMatchIndicator.TabIndex = 3;
        c_lblMatchIndicator.Text = "No match";
        c_lblMatchIndicator.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

        //
        // c_lblResult
        //
        c_lblResult.AutoSize = true;
        c_lblResult.Location = new System.Drawing.Point(8, 108);
        c_lblResult.Name = "c_lblResult";
        c_lblResult.Size = new System.Drawing.Size(39, 17);
        c_lblResult.TabIndex = 2;
        c_lblResult.Text = "Result:";
        c_lblResult.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        //
        // c_txtTypeTestText
        //
        c_txtTypeTestText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                                                                                               | System.Windows.Forms.AnchorStyles.Right);
        c_txtTypeTestText.HideSelection = false;
        c_txtTypeTestText.Location = new System.Drawing.Point(64, 31);
        c_txtTypeTestText.Name = "c_txtTypeTestText";
        c_txtTypeTestText.Size = new System.Drawing.Size(416, 21);
        c_txtTypeTestText.TabIndex = 0;
        c_txtTypeTestText.Text = "Type a text to try out the condition";
        c_txtTypeTestText.TextChanged += c_txtTypeTestText_TextChanged;

        //
        // c_lblTestType
        //
        c_lblTestType.AutoSize = true;
        c_lblTestType.Location = new System.Drawing.Point(8, 26);
        c_lblTestType.Name = "c_lblTestType";
        c_lblTestType.Size = new System.Drawing.Size(33, 17);
        c_lblTestType.TabIndex = 6;
        c_lblTestType.Text = "Type:";
        c_lblTestType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        //
        // c_lblGroupDivider
        //
        c_lblGroupDivider.BackColor = System.Drawing.Color.FromArgb(255, 192, 128);
        c_lblGroupDivider.Dock = System.Windows.Forms.DockStyle.Top;
        c_lblGroupDivider.Location = new System.Drawing.Point(0, 104);
        c_lblGroupDivider.Name = "c_lblGroupDivider";
        c_lblGroupDivider.Size = new System.Drawing.Size(560, 4);
        c_lblGroupDivider.TabIndex = 9;

        //
        // c_valCondition
        //
        c_valCondition.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
        c_valCondition.ContainerControl = this;

        //
        // ParameterConditionEditorDialog
        //
        AutoScaleBaseSize = new System.Drawing.Size(5, 14);
        CancelButton = c_btnCancel;
        ClientSize = new System.Drawing.Size(576, 296);
        ControlBox = false;
        DockPadding.All = 8;
        Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        MaximumSize = new System.Drawing.Size(1200, 328);
        MinimumSize = new System.Drawing.Size(584, 328);
        Name = "ParameterConditionEditorDialog";
        SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Edit Parameter Condition";
        ButtonPanel.ResumeLayout(false);
        WorkspacePanel.ResumeLayout(false);
        c_grpCondition.ResumeLayout(false);
        c_grpTest.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion Windows Form Designer generated code

    /// <summary>
    ///     Initialize a new instance.
    /// </summary>
    public ParameterConditionEditorDialog()
    {
        // Must run first, because every following statement uses controls that it creates.
        InitializeComponent();

        // The designer gives the dividers a visible colour, but at run time they take the form's
        // background colour, so they act only as blank spacing.
        c_lblCancelDivider.BackColor = BackColor;
        c_lblGroupDivider.BackColor = BackColor;

        ConnectToHelp("GhostDoc.chm",
            "Html\\Reference\\GUI\\parameterConditionEditorDialog.htm");

        // Scales the error icon to 16 pixels adjusted for the screen DPI, so it matches the scaled
        // controls.
        c_valCondition.Icon = ControlScale.ResizeIcon(c_valCondition.Icon,
            new System.Drawing.Size(ControlScale.DPI(16), ControlScale.DPI(16)));
    }


    /// <summary>
    ///     Update the user interface to reflect the edited parameter condition.
    /// </summary>
    private void UpdateUserInterface()
    {
        // The combo box items are indexed by the integer value of MatchConditionKind, so the item
        // order must match the enum order.
        var idx = (int)condition.FirstCondition.Kind;
        if (c_lstTypeConditionKind.SelectedIndex != idx)
        {
            // Setting SelectedIndex raises SelectedValueChanged, whose handler stores the same
            // kind and calls this method again. The inequality check makes that nested call a
            // no-op, so the recursion stops after one level.
            c_lstTypeConditionKind.SelectedIndex = idx;
        }

        // With kind Any there is nothing to match, so the match text is disabled and the test box
        // is swapped for its disabled placeholder.
        var enabled = condition.FirstCondition.Kind != MatchConditionKind.Any;
        c_cmbTypeMatchText.Enabled = enabled;
        c_txtTypeTestText.Visible = enabled;
        c_txtTypeTestTextDummy.Visible = !enabled;

        idx = (int)condition.SecondCondition.Kind;
        if (c_lstNameConditionKind.SelectedIndex != idx)
        {
            c_lstNameConditionKind.SelectedIndex = idx;
        }

        enabled = condition.SecondCondition.Kind != MatchConditionKind.Any;
        c_txtNameMatchText.Enabled = enabled;
        c_txtNameTestText.Visible = enabled;
        c_txtNameTestTextDummy.Visible = !enabled;

        // Recomputes the indicators and the OK state for the kinds just applied.
        UpdateMatchTest();
    }

    /// <summary>
    ///     Update the match tes label of the specified match condition.
    /// </summary>
    /// <param name="label">The match label to update.</param>
    /// <param name="enabled">Indicates whether matching is currently enabled.</param>
    /// <param name="matches">Indicates whether the condition matches.</param>
    private void UpdateMatchLabel(Label label, bool enabled, bool matches)
    {
        // A disabled condition leaves its indicator blank rather than showing "No match".
        if (!enabled)
        {
            label.Text = string.Empty;
            label.BackColor = BackColor;
            return;
        }

        // Only a match is highlighted, with a green background; otherwise the label keeps the
        // form's colour.
        if (matches)
        {
            label.Text = "Match";
            label.BackColor = System.Drawing.Color.FromArgb(0, 255, 0);
        }
        else
        {
            label.Text = "No match";
            label.BackColor = BackColor;
        }
    }

    /// <summary>
    ///     Update the match tests.
    /// </summary>
    private void UpdateMatchTest()
    {
        // These flags are cleared before the match calls below, so only an ErrorOccurred raised
        // during this run can set them again; they are read afterwards at allAreValid.
        validNameCondition = false;
        validTypeCondition = false;

        // Clears any error icon left by a previous run before the conditions are evaluated again.
        c_valCondition.SetError(c_lblName, string.Empty);
        c_valCondition.SetError(c_lblType, string.Empty);

        // nameMatches is true only when the first (type) condition is not Any, has match text and
        // the type test box is not empty; it gates the type indicator. typeMatches applies the
        // same test to the second (name) condition and the name test box.
        var nameMatches = condition.FirstCondition.Kind != MatchConditionKind.Any
                          && condition.FirstCondition.MatchText.Length > 0 && c_txtTypeTestText.Text.Length > 0;
        var typeMatches = condition.SecondCondition.Kind != MatchConditionKind.Any
                          && condition.SecondCondition.MatchText.Length > 0 && c_txtNameTestText.Text.Length > 0;

        // The type test text is parsed as a C# TypeName using the test rule configuration, then
        // matched through TypeName.IsMatch instead of the first condition's own Match.
        var typeMatch = TypeName.IsMatch(new TypeName(ruleConfiguration, c_txtTypeTestText.Text, false, CodeLanguage.CSharp), condition.FirstCondition);

        UpdateMatchLabel(c_lblTypeMatchIndicator, nameMatches, typeMatch);
        UpdateMatchLabel(c_lblNameMatchIndicator, typeMatches, condition.SecondCondition.Match(c_txtNameTestText.Text));
        // The overall indicator appears when either side is active and reports the combined match
        // of both test texts.
        UpdateMatchLabel(c_lblMatchIndicator, nameMatches || typeMatches,
            condition.Match(c_txtTypeTestText.Text, c_txtNameTestText.Text));

        // True only if neither error handler fired during the match calls above.
        var allAreValid = !validNameCondition && !validTypeCondition;

        // A non-Any kind with empty match text also blocks OK. For example, "starts with" with no
        // text disables OK, while "<any>" with no text leaves it enabled.
        if (condition.FirstCondition.Kind != MatchConditionKind.Any)
        {
            if (condition.FirstCondition.MatchText.Length == 0)
            {
                allAreValid = false;
            }
        }

        if (condition.SecondCondition.Kind != MatchConditionKind.Any)
        {
            if (condition.SecondCondition.MatchText.Length == 0)
            {
                allAreValid = false;
            }
        }

        c_btnOK.Enabled = allAreValid;
    }

    /// <summary>
    ///     Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">
    ///     true if managed resources should be disposed; otherwise, false.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        // Only managed components are released, and only when disposing explicitly.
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
    ///     Prepare the controls when the dialog is loaded.
    /// </summary>
    /// <param name="e">An event object.</param>
    protected override void OnLoad(EventArgs e)
    {
        // ParameterCondition must be assigned before the dialog loads, because this method reads
        // originalCondition and UpdateUserInterface reads the working copy.
        base.OnLoad(e);

        // Lines up each match text field with its kind combo box.
        c_txtNameMatchText.Top = c_lstNameConditionKind.Top;
        c_cmbTypeMatchText.Top = c_lstTypeConditionKind.Top;
        // Places each placeholder exactly over its test box and empties it, so swapping visibility
        // looks like the box itself being disabled.
        c_txtTypeTestTextDummy.Location = c_txtTypeTestText.Location;
        c_txtTypeTestTextDummy.Size = c_txtTypeTestText.Size;
        c_txtTypeTestTextDummy.Text = "";
        c_txtNameTestTextDummy.Location = c_txtNameTestText.Location;
        c_txtNameTestTextDummy.Size = c_txtNameTestText.Size;
        c_txtNameTestTextDummy.Text = "";

        // uiInitialized is still false here, so the TextChanged handlers ignore these assignments.
        // The working copy keeps whatever match text the ParameterCondition constructor gave it.
        c_cmbTypeMatchText.Text = originalCondition.FirstCondition.MatchText;
        c_txtNameMatchText.Text = originalCondition.SecondCondition.MatchText;

        // Runs once with the handlers still gated, so the SelectedIndex changes made inside do not
        // yet write to the working copy.
        UpdateUserInterface();

        // Places the help button right after Cancel in the tab order.
        SetHelpButtonTabIndex(c_btnCancel.TabIndex + 1);

        // Selects the prompt text so that typing replaces it; HideSelection is false on these
        // boxes, so the selection stays visible.
        c_txtTypeTestText.SelectAll();
        c_txtNameTestText.SelectAll();

        // From now on, user changes to the controls update the working copy.
        uiInitialized = true;
    }

    /// <summary>
    ///     Perform cleanup operations after leaving the dialog.
    /// </summary>
    /// <param name="e">An event object.</param>
    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        // Cancel leaves the caller's object untouched. OK copies the edits into the same object
        // the caller passed in, changing it in place.
        if (DialogResult == DialogResult.OK)
        {
            if (originalCondition != null)
            {
                originalCondition.FirstCondition.Kind = condition.FirstCondition.Kind;
                originalCondition.FirstCondition.MatchText = condition.FirstCondition.MatchText;
                originalCondition.SecondCondition.Kind = condition.SecondCondition.Kind;
                originalCondition.SecondCondition.MatchText = condition.SecondCondition.MatchText;
            }
        }

        // Gates the handlers again, so if the dialog is shown again, OnLoad can set up the
        // controls without triggering edits.
        uiInitialized = false;
    }

    /// <summary>
    ///     Called when there is an error with the first condition.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">An event object.</param>
    private void c_firstCondition_ErrorOccurred(object sender, MatchConditionEventArgs e)
    {
        // Shows the message at the Type label and flags the error so that UpdateMatchTest disables
        // OK.
        c_valCondition.SetError(c_lblType, e.ErrorMessage);
        validTypeCondition = true;
    }

    /// <summary>
    ///     Called when there is an error with the second condition.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">An event object.</param>
    private void c_secondCondition_ErrorOccurred(object sender, MatchConditionEventArgs e)
    {
        // Same as the type handler, but for the name condition and the Name label.
        c_valCondition.SetError(c_lblName, e.ErrorMessage);
        validNameCondition = true;
    }

    /// <summary>
    ///     Called when the selected index of the type condition match kind
    ///     list box has changed.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">An event object.</param>
    private void c_lstTypeConditionKind_SelectedValueChanged(object sender, EventArgs e)
    {
        // Ignores selection changes made while the controls are being set up or after close.
        if (!uiInitialized)
        {
            return;
        }

        // Converts the list position back to the enum, relying on the item order matching
        // MatchConditionKind.
        condition.FirstCondition.Kind = (MatchConditionKind)c_lstTypeConditionKind.SelectedIndex;
        UpdateUserInterface();
    }

    /// <summary>
    ///     Called when the selected index of the name condition match kind
    ///     list box has changed.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">An event object.</param>
    private void c_lstNameConditionKind_SelectedValueChanged(object sender, EventArgs e)
    {
        if (!uiInitialized)
        {
            return;
        }

        // Stores the chosen name condition kind in the working copy, then refreshes the enabled
        // controls and the match results.
        condition.SecondCondition.Kind = (MatchConditionKind)c_lstNameConditionKind.SelectedIndex;
        UpdateUserInterface();
    }

    /// <summary>
    ///     Called when the text of the type match text combo box has changed.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">An event object.</param>
    private void c_cmbTypeMatchText_TextChanged(object sender, EventArgs e)
    {
        if (!uiInitialized)
        {
            return;
        }

        // Only the match result and the OK state can change here, so UpdateMatchTest is enough and
        // the kind controls are not refreshed.
        condition.FirstCondition.MatchText = c_cmbTypeMatchText.Text;
        UpdateMatchTest();
    }

    /// <summary>
    ///     Called when the text of the name match text field has changed.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">An event object.</param>
    private void c_txtNameMatchText_TextChanged(object sender, EventArgs e)
    {
        if (!uiInitialized)
        {
            return;
        }

        // Stores the name pattern in the working copy and re-evaluates it against the test text.
        condition.SecondCondition.MatchText = c_txtNameMatchText.Text;
        UpdateMatchTest();
    }

    /// <summary>
    ///     Called when the text of the test type text field has changed.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">An event object.</param>
    private void c_txtTypeTestText_TextChanged(object sender, EventArgs e)
    {
        if (!uiInitialized)
        {
            return;
        }

        // Test text changes only the indicators, not the condition being edited.
        UpdateMatchTest();
    }

    /// <summary>
    ///     Called when the text of the test name text field has changed.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">An event object.</param>
    private void c_txtNameTestText_TextChanged(object sender, EventArgs e)
    {
        if (!uiInitialized)
        {
            return;
        }

        UpdateMatchTest();
    }

    /// <summary>
    ///     Gets or sets the parameter condition being edited.
    /// </summary>
    /// <value>The parameter condition being edited.</value>
    public ParameterCondition ParameterCondition
    {
        get { return originalCondition; }
        set
        {
            // The getter returns this original object, not the working copy, so the caller sees
            // edits only after the dialog closes with OK.
            originalCondition = value;

            // Detaches this dialog from the previous working copy before replacing it, so errors
            // raised by the discarded copy no longer reach this dialog.
            if (condition != null)
            {
                condition.FirstCondition.ErrorOccurred -=
                    c_firstCondition_ErrorOccurred;
                condition.SecondCondition.ErrorOccurred -= c_secondCondition_ErrorOccurred;
            }

            // A new working copy is built for each assignment, so unconfirmed edits never touch
            // the caller's object.
            condition = new ParameterCondition(value);

            // Subscribes so that errors raised while matching in UpdateMatchTest set the error
            // flags and icons.
            condition.FirstCondition.ErrorOccurred +=
                c_firstCondition_ErrorOccurred;
            condition.SecondCondition.ErrorOccurred +=
                c_secondCondition_ErrorOccurred;
        }
    }
}
