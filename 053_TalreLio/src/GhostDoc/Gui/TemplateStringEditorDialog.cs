/*
 * A dialog for editing one template string, with a text box above a splitter and a macro selector
 * below. When the selector raises MacroSelected, the chosen macro replaces the text box selection.
 * Every text change re-runs the validator and shows any failure message as an error icon beside
 * the label. Callers set RuleArgsType to pick which macros are listed and set or read TemplateText
 * around showing the dialog; OK and Cancel close it through their DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.Utils;

namespace TalreLio.GhostDoc.Gui
{
    public sealed class TemplateStringEditorDialog : EmptySecondaryDialogTemplate
    {
        private Label c_lblTemplateText;
        private PlainTextBox c_txtTemplateText;
        private DragHandleSplitter c_splVertical;
        private MacroSelector c_ctlMacros;
        private Label c_lblAvailableMacros;
        private Button c_btnCancel;
        private Label c_lblCancelDivider;
        private Button c_btnOK;

        /// <summary>
        /// One validator instance is reused for every text change.
        /// </summary>
        private TemplateStringSettingValidator templateStringValidator =
            new TemplateStringSettingValidator();

        private Panel c_pnlAvailableMacros;
        private Panel c_pnlTemplateText;
        private ErrorProvider c_errTemplateText;
        private IContainer components;

        public TemplateStringEditorDialog()
        {
            InitializeComponent();

            // Hides the designer's orange color, so the 6-pixel label only spaces OK from Cancel.
            c_lblCancelDivider.BackColor = BackColor;

            ConnectToHelp("GhostDoc.chm", @"Html\Reference\GUI\templateStringEditorDialog.htm");

            // Scales the error icon to 16 pixels at the current DPI.
            c_errTemplateText.Icon = ControlScale.ResizeIcon(
                c_errTemplateText.Icon,
                new Size(ControlScale.DPI(16), ControlScale.DPI(16)));
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources =
                new ComponentResourceManager(typeof(TemplateStringEditorDialog));
            c_lblTemplateText = new Label();
            c_txtTemplateText = new PlainTextBox();
            c_splVertical = new DragHandleSplitter();
            c_ctlMacros = new MacroSelector();
            c_lblAvailableMacros = new Label();
            c_btnCancel = new Button();
            c_lblCancelDivider = new Label();
            c_btnOK = new Button();
            c_pnlAvailableMacros = new Panel();
            c_pnlTemplateText = new Panel();
            c_errTemplateText = new ErrorProvider(components);
            ButtonPanel.SuspendLayout();
            WorkspacePanel.SuspendLayout();
            c_pnlAvailableMacros.SuspendLayout();
            c_pnlTemplateText.SuspendLayout();
            ((ISupportInitialize)(c_errTemplateText)).BeginInit();
            SuspendLayout();

            ButtonPanel.Controls.Add(c_btnOK);
            ButtonPanel.Controls.Add(c_lblCancelDivider);
            ButtonPanel.Controls.Add(c_btnCancel);
            ButtonPanel.Location = new Point(8, 411);
            ButtonPanel.Size = new Size(536, 29);
            ButtonPanel.Controls.SetChildIndex(c_btnCancel, 0);
            ButtonPanel.Controls.SetChildIndex(c_lblCancelDivider, 0);
            ButtonPanel.Controls.SetChildIndex(c_btnOK, 0);

            WorkspacePanel.Controls.Add(c_pnlAvailableMacros);
            WorkspacePanel.Controls.Add(c_splVertical);
            WorkspacePanel.Controls.Add(c_pnlTemplateText);
            WorkspacePanel.Location = new Point(8, 8);
            WorkspacePanel.Size = new Size(536, 403);

            c_lblTemplateText.AutoSize = true;
            c_lblTemplateText.Dock = DockStyle.Top;
            c_lblTemplateText.Location = new Point(0, 0);
            c_lblTemplateText.Name = "c_lblTemplateText";
            c_lblTemplateText.Size = new Size(74, 13);
            c_lblTemplateText.TabIndex = 5;
            c_lblTemplateText.Text = "Template text:";
            c_txtTemplateText.Dock = DockStyle.Fill;
            c_txtTemplateText.Location = new Point(0, 13);
            c_txtTemplateText.Name = "c_txtTemplateText";
            c_txtTemplateText.Size = new Size(536, 59);
            c_txtTemplateText.TabIndex = 0;
            c_txtTemplateText.Text = "";
            c_txtTemplateText.TextChanged += c_txtTemplateText_TextChanged;
            c_splVertical.Dock = DockStyle.Top;
            c_splVertical.Location = new Point(0, 72);
            c_splVertical.Name = "c_splVertical";
            c_splVertical.Size = new Size(536, 6);
            c_splVertical.TabIndex = 7;
            c_splVertical.TabStop = false;
            c_ctlMacros.DescriptionHeight = 72;
            c_ctlMacros.Dock = DockStyle.Fill;
            c_ctlMacros.Location = new Point(0, 13);
            c_ctlMacros.Name = "c_ctlMacros";
            c_ctlMacros.Size = new Size(536, 312);
            c_ctlMacros.TabIndex = 0;
            c_ctlMacros.MacroSelected += c_ctlMacros_MacroSelected;
            c_lblAvailableMacros.AutoSize = true;
            c_lblAvailableMacros.Dock = DockStyle.Top;
            c_lblAvailableMacros.Location = new Point(0, 0);
            c_lblAvailableMacros.Name = "c_lblAvailableMacros";
            c_lblAvailableMacros.Size = new Size(193, 13);
            c_lblAvailableMacros.TabIndex = 9;
            c_lblAvailableMacros.Text = "Available macros (doubleclick to insert):";
            c_btnCancel.DialogResult = DialogResult.Cancel;
            c_btnCancel.Dock = DockStyle.Right;
            c_btnCancel.Location = new Point(380, 6);
            c_btnCancel.Name = "c_btnCancel";
            c_btnCancel.Size = new Size(75, 23);
            c_btnCancel.TabIndex = 1;
            c_btnCancel.Text = "Cancel";
            c_lblCancelDivider.BackColor = Color.FromArgb(255, 192, 128);
            c_lblCancelDivider.Dock = DockStyle.Right;
            c_lblCancelDivider.Location = new Point(374, 6);
            c_lblCancelDivider.Name = "c_lblCancelDivider";
            c_lblCancelDivider.Size = new Size(6, 23);
            c_lblCancelDivider.TabIndex = 4;
            c_btnOK.DialogResult = DialogResult.OK;
            c_btnOK.Dock = DockStyle.Right;
            c_btnOK.Location = new Point(299, 6);
            c_btnOK.Name = "c_btnOK";
            c_btnOK.Size = new Size(75, 23);
            c_btnOK.TabIndex = 0;
            c_btnOK.Text = "Ok";
            c_pnlAvailableMacros.Controls.Add(c_ctlMacros);
            c_pnlAvailableMacros.Controls.Add(c_lblAvailableMacros);
            c_pnlAvailableMacros.Dock = DockStyle.Fill;
            c_pnlAvailableMacros.Location = new Point(0, 78);
            c_pnlAvailableMacros.Name = "c_pnlAvailableMacros";
            c_pnlAvailableMacros.Size = new Size(536, 325);
            c_pnlAvailableMacros.TabIndex = 10;
            c_pnlTemplateText.Controls.Add(c_txtTemplateText);
            c_pnlTemplateText.Controls.Add(c_lblTemplateText);
            c_pnlTemplateText.Dock = DockStyle.Top;
            c_pnlTemplateText.Location = new Point(0, 0);
            c_pnlTemplateText.Name = "c_pnlTemplateText";
            c_pnlTemplateText.Size = new Size(536, 72);
            c_pnlTemplateText.TabIndex = 11;
            c_errTemplateText.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            c_errTemplateText.ContainerControl = this;

            CancelButton = c_btnCancel;
            ClientSize = new Size(552, 448);
            ControlBox = false;
            Font = new Font("Tahoma", 8.25f);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MinimumSize = new Size(280, 280);
            Name = "TemplateStringEditorDialog";
            Padding = new Padding(8);
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Edit Text Template";
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6f, 13f);
            ButtonPanel.ResumeLayout(false);
            WorkspacePanel.ResumeLayout(false);
            c_pnlAvailableMacros.ResumeLayout(false);
            c_pnlAvailableMacros.PerformLayout();
            c_pnlTemplateText.ResumeLayout(false);
            c_pnlTemplateText.PerformLayout();
            ((ISupportInitialize)(c_errTemplateText)).EndInit();
            ResumeLayout(false);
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

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Puts the help button right after Cancel in the tab order.
            SetHelpButtonTabIndex(c_btnCancel.TabIndex + 1);

            c_txtTemplateText.Focus();
            // Places the caret after any preset text.
            c_txtTemplateText.SelectionStart = c_txtTemplateText.Text.Length;
        }

        void c_ctlMacros_MacroSelected(object sender, EventArgs e)
        {
            // With no selection, the macro is inserted at the caret.
            c_txtTemplateText.SelectedText = c_ctlMacros.SelectedMacro;
            bool ok = c_txtTemplateText.Focus();
        }

        private void c_txtTemplateText_TextChanged(object sender, EventArgs e)
        {
            // Cleared first, so an earlier error disappears once the text validates.
            c_errTemplateText.SetError(c_lblTemplateText, string.Empty);

            SettingValidationResult result = templateStringValidator.Validate(c_txtTemplateText.Text);
            if(!result.Successful)
            {
                c_errTemplateText.SetError(c_lblTemplateText, result.Message);
            }
        }

        [Browsable(false)]
        [DefaultValue((string)null)]
        public Type RuleArgsType
        {
            // The macro selector stores the type; the dialog keeps no copy.
            get { return c_ctlMacros.RootType; }
            set { c_ctlMacros.RootType = value; }
        }

        public string TemplateText
        {
            get { return c_txtTemplateText.Text; }
            set { c_txtTemplateText.Text = value; }
        }
    }
}
