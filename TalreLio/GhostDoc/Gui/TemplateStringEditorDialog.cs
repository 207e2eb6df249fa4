/*
 * Edits one template string in a text box placed above a macro selector, and double-clicking a
 * macro inserts it at the caret. Each text change runs the template through
 * TemplateStringSettingValidator and shows any failure message as an error icon beside the
 * template label. RuleArgsType is passed straight to the macro selector's RootType. TemplateText
 * reads back the text with line breaks turned into Environment.NewLine.
 */
#region Using Directives

using System;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using TalreLio.Core.Utils;

#endregion

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Dialog for editing template string settings.
    /// </summary>
    public sealed class TemplateStringEditorDialog : EmptySecondaryDialogTemplate
    {
        #region Private Members

        /// <summary>
        /// Label for 'Template Text' text.
        /// </summary>
        private Label lblTemplateText;

        /// <summary>
        /// PlainTextBox used for editing template text.
        /// </summary>
        private PlainTextBox txtTemplateText;

        /// <summary>
        /// Splitter between template text and macro selector.
        /// </summary>
        private DragHandleSplitter splVertical;

        /// <summary>
        /// MacroSelector that displays available macros.
        /// </summary>
        private MacroSelector ctlMacros;

        /// <summary>
        /// Label for the 'Available macros' panel.
        /// </summary>
        private Label lblAvailableMacros;

        /// <summary>
        /// Button for pressing 'Cancel'.
        /// </summary>
        private Button btnCancel;

        /// <summary>
        /// Divider between buttons.
        /// </summary>
        private Label lblCancelDivider;

        /// <summary>
        /// Button for pressing 'Ok'.
        /// </summary>
        private Button btnOK;

        /// <summary>
        /// Panel with available macros.
        /// </summary>
        private Panel pnlAvailableMacros;

        /// <summary>
        /// Panel with template text.
        /// </summary>
        private Panel pnlTemplateText;

        /// <summary>
        /// ErrorProvder used for displaying errors in input.
        /// </summary>
        private ErrorProvider prvErrors;

        /// <summary>
        /// Designer components 
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Validates the template string.
        /// </summary>
        private TemplateStringSettingValidator validator = new TemplateStringSettingValidator();

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TemplateStringEditorDialog()
        {
            InitializeComponent();

            // Hides the divider's design-time colour by matching the form background, so it needs
            // the label that InitializeComponent creates.
            lblCancelDivider.BackColor = BackColor;

            ConnectToHelp("GhostDoc.chm",
                "Html\\Reference\\GUI\\templateStringEditorDialog.htm");

            // Resizes the error icon to a square whose side is ControlScale.DPI(16) instead of a
            // fixed 16, using the prvErrors that InitializeComponent creates.
            prvErrors.Icon = ControlScale.ResizeIcon(prvErrors.Icon,
                new Size(ControlScale.DPI(16), ControlScale.DPI(16)));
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

            // Set the help button tab index and give the editbox input focus
            SetHelpButtonTabIndex(btnCancel.TabIndex + 1);
            // Focuses the template box and puts the caret after the last character (text "abc"
            // gives SelectionStart 3), so a macro chosen next is inserted at the end.
            txtTemplateText.Select();

            // scroll to end
            txtTemplateText.SelectionStart = txtTemplateText.Text.Length;
        }

        #endregion

        #region Callbacks

        #region UI Callbacks

        private void ctlMacros_MacroSelected(object sender, EventArgs e)
        {
            // Assigning SelectedText replaces the current selection, or inserts at the caret when
            // nothing is selected. Focus then returns to the text box so typing can continue.
            txtTemplateText.SelectedText = ctlMacros.SelectedMacro;
            txtTemplateText.Focus();
        }

        private void txtTemplateText_TextChanged(object sender, EventArgs e)
        {
            // Clears any earlier message first, so text that has become valid shows no stale
            // error. Only a failed result sets a new message.
            prvErrors.SetError(lblTemplateText, string.Empty);

            SettingValidationResult result =
                    validator.Validate(txtTemplateText.Text);

            if(!result.ValidationSuccessful)
            {
                prvErrors.SetError(lblTemplateText, result.Message);
            }
        }

        #endregion

        #endregion

        #region Private Methods

        #region Initializing

        /// <summary>
        /// Creates the controls used int he dialog.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            ComponentResourceManager resources =
                    new ComponentResourceManager(typeof(TemplateStringEditorDialog));

            lblTemplateText = new System.Windows.Forms.Label();
            txtTemplateText = new PlainTextBox();
            splVertical = new DragHandleSplitter();
            ctlMacros = new MacroSelector();
            lblAvailableMacros = new System.Windows.Forms.Label();
            btnCancel = new System.Windows.Forms.Button();
            lblCancelDivider = new System.Windows.Forms.Label();
            btnOK = new System.Windows.Forms.Button();
            pnlAvailableMacros = new System.Windows.Forms.Panel();
            pnlTemplateText = new System.Windows.Forms.Panel();
            prvErrors = new System.Windows.Forms.ErrorProvider(components);

            #region Dialog Layout

            ButtonPanel.SuspendLayout();
            WorkspacePanel.SuspendLayout();
            pnlAvailableMacros.SuspendLayout();
            pnlTemplateText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(prvErrors)).BeginInit();
            this.SuspendLayout();

            ButtonPanel.Controls.Add(btnOK);
            ButtonPanel.Controls.Add(lblCancelDivider);
            ButtonPanel.Controls.Add(btnCancel);
            ButtonPanel.Location = new Point(8, 411);
            ButtonPanel.Size = new Size(536, 29);
            ButtonPanel.Controls.SetChildIndex( btnCancel, 0 );
            ButtonPanel.Controls.SetChildIndex( lblCancelDivider, 0);
            ButtonPanel.Controls.SetChildIndex( btnOK, 0);

            WorkspacePanel.Controls.Add(pnlAvailableMacros);
            WorkspacePanel.Controls.Add(splVertical);
            WorkspacePanel.Controls.Add(pnlTemplateText);
            WorkspacePanel.Location = new Point(8, 8);
            WorkspacePanel.Size = new Size(536, 403);

            #endregion

            // 
            // c_lblTemplateText
            // 
            lblTemplateText.AutoSize = true;
            lblTemplateText.Dock = System.Windows.Forms.DockStyle.Top;
            lblTemplateText.Location = new System.Drawing.Point(0, 0);
            lblTemplateText.Name = "c_lblTemplateText";
            lblTemplateText.Size = new System.Drawing.Size(74, 13);
            lblTemplateText.TabIndex = 5;
            lblTemplateText.Text = "Template text:";

            // 
            // c_txtTemplateText
            // 
            txtTemplateText.Dock = System.Windows.Forms.DockStyle.Fill;
            txtTemplateText.Location = new System.Drawing.Point(0, 13);
            txtTemplateText.Name = "c_txtTemplateText";
            txtTemplateText.Size = new System.Drawing.Size(536, 59);
            txtTemplateText.TabIndex = 0;
            txtTemplateText.Text = "";
            txtTemplateText.TextChanged += new System.EventHandler(txtTemplateText_TextChanged);

            // 
            // c_splVertical
            // 
            splVertical.Dock = System.Windows.Forms.DockStyle.Top;
            splVertical.Location = new System.Drawing.Point(0, 72);
            splVertical.Name = "c_splVertical";
            splVertical.Size = new System.Drawing.Size(536, 6);
            splVertical.TabIndex = 7;
            splVertical.TabStop = false;

            // 
            // c_ctlMacros
            // 
            ctlMacros.DescriptionHeight = 72;
            ctlMacros.Dock = System.Windows.Forms.DockStyle.Fill;
            ctlMacros.Location = new System.Drawing.Point(0, 13);
            ctlMacros.Name = "c_ctlMacros";
            ctlMacros.Size = new System.Drawing.Size(536, 312);
            ctlMacros.TabIndex = 0;
            ctlMacros.MacroSelected += new System.EventHandler(ctlMacros_MacroSelected);

            // 
            // c_lblAvailableMacros
            // 
            lblAvailableMacros.AutoSize = true;
            lblAvailableMacros.Dock = System.Windows.Forms.DockStyle.Top;
            lblAvailableMacros.Location = new System.Drawing.Point(0, 0);
            lblAvailableMacros.Name = "c_lblAvailableMacros";
            lblAvailableMacros.Size = new System.Drawing.Size(193, 13);
            lblAvailableMacros.TabIndex = 9;
            lblAvailableMacros.Text = "Available macros (doubleclick to insert):";

            // 
            // c_btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            btnCancel.Location = new System.Drawing.Point(380, 6);
            btnCancel.Name = "c_btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";

            // 
            // c_lblCancelDivider
            // 
            lblCancelDivider.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
            lblCancelDivider.Dock = System.Windows.Forms.DockStyle.Right;
            lblCancelDivider.Location = new System.Drawing.Point(374, 6);
            lblCancelDivider.Name = "c_lblCancelDivider";
            lblCancelDivider.Size = new System.Drawing.Size(6, 23);
            lblCancelDivider.TabIndex = 4;

            // 
            // c_btnOK
            // 
            btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOK.Dock = System.Windows.Forms.DockStyle.Right;
            btnOK.Location = new System.Drawing.Point(299, 6);
            btnOK.Name = "c_btnOK";
            btnOK.Size = new System.Drawing.Size(75, 23);
            btnOK.TabIndex = 0;
            btnOK.Text = "Ok";

            // 
            // c_pnlAvailableMacros
            // 
            pnlAvailableMacros.Controls.Add(ctlMacros);
            pnlAvailableMacros.Controls.Add(lblAvailableMacros);
            pnlAvailableMacros.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlAvailableMacros.Location = new System.Drawing.Point(0, 78);
            pnlAvailableMacros.Name = "c_pnlAvailableMacros";
            pnlAvailableMacros.Size = new System.Drawing.Size(536, 325);
            pnlAvailableMacros.TabIndex = 10;

            // 
            // c_pnlTemplateText
            // 
            pnlTemplateText.Controls.Add(txtTemplateText);
            pnlTemplateText.Controls.Add(lblTemplateText);
            pnlTemplateText.Dock = System.Windows.Forms.DockStyle.Top;
            pnlTemplateText.Location = new System.Drawing.Point(0, 0);
            pnlTemplateText.Name = "c_pnlTemplateText";
            pnlTemplateText.Size = new System.Drawing.Size(536, 72);
            pnlTemplateText.TabIndex = 11;

            // 
            // c_prvErrors
            // 
            prvErrors.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            prvErrors.ContainerControl = this;

            #region Dialog Layout

            CancelButton = btnCancel;
            ClientSize = new Size(552, 448);
            ControlBox = false;
            Font = new System.Drawing.Font("Tahoma", 8.25f);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MinimumSize = new System.Drawing.Size(280, 280);
            Name = "TemplateStringEditorDialog";
            Padding = new System.Windows.Forms.Padding(8);
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Edit Text Template";
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new System.Drawing.SizeF(6, 13);

            ButtonPanel.ResumeLayout(false);
            WorkspacePanel.ResumeLayout(false);
            pnlAvailableMacros.ResumeLayout(false);
            pnlAvailableMacros.PerformLayout();
            pnlTemplateText.ResumeLayout(false);
            pnlTemplateText.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(prvErrors)).EndInit();
            ResumeLayout(false);

            #endregion
        }

        #endregion

        #endregion

        #region Public Properties

        /// <summary>
        /// Hidden from the property grid. It has no storage of its own and reads and writes the
        /// macro selector's RootType.
        /// </summary>
        [Browsable(false), DefaultValue(null)]
        public Type RuleArgsType
        {
            get { return ctlMacros.RootType; }
            set { ctlMacros.RootType = value; }
        }

        public string TemplateText
        {
            get
            {
                // Each "\n" is replaced with Environment.NewLine on read, so "a\nb" becomes
                // "a\r\nb" on Windows. The setter stores the value unchanged.
                return txtTemplateText.Text.Replace("\n", Environment.NewLine);
            }
            set
            {
                txtTemplateText.Text = value;
            }
        }
        
        #endregion
    }
}
