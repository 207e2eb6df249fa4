/*
 * A modal dialog that asks for a new name for a code element and shows the element's context as
 * read-only location text. The constructor stores the element and case flag, fetches the message
 * service, builds the controls and then fills both text boxes. OK stays disabled until the name
 * has non-blank text. On OK, NameValidator checks the name; success sets DialogResult.OK and
 * closes, while rejection keeps the dialog open with the text reselected, and exceptions go to the
 * handled-exception service.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Support;
using TalreLio.CodeItRight.Gui.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Gui
{
    public sealed class RenameForm : Form
    {
        #region variable declarations
        private UltraButton btnOK;
        private UltraButton btnCancel;
        private Label lblNewName;
        private FlatTextBox txtNewName;
        private Label lblLocation;
        private FlatTextBox txtLocation;
        private IMessageService messageService;
        private object codeElement;
        private bool caseSensitive;
        #endregion

        #region constructor
        public RenameForm(string newName, object codeElement, bool caseSensitive)
        {
            this.caseSensitive = caseSensitive;
            this.codeElement = codeElement;
            // Fetched once here and passed to NameValidator on every OK click so it can show its
            // messages.
            messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

            InitializeComponent();

            if (codeElement is IClassContent)
            {
                Text = string.Format(CultureInfo.CurrentCulture, "Rename - {0}",
                    ((IClassContent)codeElement).Name);
            }

            txtLocation.TextBox.Text = RefactorDialogUtility.GetContextName(codeElement);
            SetAnchors();
            // InitializeComponent has already wired TextChanged, so this assignment enables OK
            // when the suggested name is non-blank.
            txtNewName.TextBox.Text = newName;
            // Selecting the suggestion lets the first keystroke replace it.
            txtNewName.TextBox.SelectAll();
        }
        #endregion

        #region public properties
        public string NewName
        {
            get { return txtNewName.TextBox.Text; }
        }
        #endregion

        #region private methods
        private void InitializeComponent()
        {
            this.btnOK = new Infragistics.Win.Misc.UltraButton();
            this.lblNewName = new System.Windows.Forms.Label();
            this.btnCancel = new Infragistics.Win.Misc.UltraButton();
            this.txtNewName = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.lblLocation = new System.Windows.Forms.Label();
            this.txtLocation = new TalreLio.CodeItRight.Gui.FlatTextBox();

            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(178, 104);
            this.btnOK.Name = "OKButton";
            this.btnOK.Size = new System.Drawing.Size(74, 25);
            this.btnOK.TabIndex = 10;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // lblNewName
            // 
            this.lblNewName.AutoSize = true;
            this.lblNewName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.lblNewName.Location = new System.Drawing.Point(8, 8);
            this.lblNewName.Name = "NewNameLabel";
            this.lblNewName.Size = new System.Drawing.Size(61, 17);
            this.lblNewName.TabIndex = 1;
            this.lblNewName.Text = "&New name:";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(260, 104);
            this.btnCancel.Name = "CancelBtn";
            this.btnCancel.Size = new System.Drawing.Size(74, 25);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // txtNewName
            // 
            this.txtNewName.Location = new System.Drawing.Point(8, 26);
            this.txtNewName.Name = "NewNameTextBox";
            this.txtNewName.Size = new System.Drawing.Size(326, 22);
            this.txtNewName.TabIndex = 2;
            this.txtNewName.TextBox.Text = "";
            this.txtNewName.TextBox.TextChanged += new System.EventHandler(this.txtNewName_TextChanged);
            // 
            // lblLocation
            // 
            this.lblLocation.AutoSize = true;
            this.lblLocation.Location = new System.Drawing.Point(8, 55);
            this.lblLocation.Name = "LocationLabel";
            this.lblLocation.Size = new System.Drawing.Size(50, 17);
            this.lblLocation.TabIndex = 3;
            this.lblLocation.Text = "&Location:";
            // 
            // txtLocation
            // 
            this.txtLocation.Location = new System.Drawing.Point(8, 73);
            this.txtLocation.Name = "LocationTextBox";
            this.txtLocation.TextBox.ReadOnly = true;
            this.txtLocation.Size = new System.Drawing.Size(326, 22);
            this.txtLocation.TabIndex = 4;
            this.txtLocation.TextBox.Text = "";
            // 
            // RenameForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(344, 138);
            this.Controls.Add(this.txtLocation);
            this.Controls.Add(this.lblLocation);
            this.Controls.Add(this.lblNewName);
            this.Controls.Add(this.txtNewName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1280, 206);
            this.MinimizeBox = false;
            this.Name = "RenameForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Rename";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);

            this.ResumeLayout(false);
        }
        #endregion

        #region events
        private void txtNewName_TextChanged(object sender, EventArgs e)
        {
            // Trimming keeps OK disabled for whitespace-only input, for example "   " trims to
            // length 0.
            btnOK.Enabled = (txtNewName.TextBox.Text.Trim().Length > 0);
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Stays empty when the element is neither INamespace nor IClassContent, so the
                // caption becomes "Rename - ".
                string codeElementName = string.Empty;

                if (codeElement is INamespace)
                {
                    codeElementName = ((INamespace)codeElement).Name;
                }
                else if (codeElement is IClassContent)
                {
                    codeElementName = ((IClassContent)codeElement).Name;
                }

                string newName = txtNewName.TextBox.Text;
                // The validator can rewrite newName through ref, and the result is written back
                // below so NewName returns the adjusted value.
                if (NameValidator.ValidateName(ref newName, codeElement,
                    string.Format(CultureInfo.CurrentCulture, "Rename - {0}", codeElementName),
                    messageService, caseSensitive, this, true))
                {
                    txtNewName.TextBox.Text = newName;
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }

                // On rejection the dialog stays open with the text selected for correction.
                txtNewName.TextBox.Focus();
                txtNewName.TextBox.SelectAll();
            }
            catch (Exception ex)
            {
                // Exceptions from validation are handed to this service instead of propagating,
                // leaving the dialog open.
                IHandledExceptionService service = (IHandledExceptionService)
                    ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.HandledExceptionHandler(ex);
            }
        }

        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        #endregion

        private void SetAnchors()
        {
            btnOK.Anchor = btnCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            txtNewName.Anchor = lblNewName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            txtLocation.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            // Unlike the other controls, this label also anchors to the bottom, so it stretches
            // vertically when the form height changes.
            lblLocation.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
        }
    }
}
