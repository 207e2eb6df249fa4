/*
 * Shows a fixed-size dialog that displays the current exception type name read-only and collects a
 * new one. OK is enabled only while the trimmed new-name text is non-empty. Pressing OK passes the
 * input, the current name, the member, the message service and the case flag to NameValidator. If
 * validation succeeds, the possibly adjusted input is written back, the dialog closes with
 * DialogResult.OK and callers read NewName; otherwise the box is refocused for another try.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Support;

namespace TalreLio.CodeItRight.Gui
{
    /// <summary>
    /// This form lets the user rename the type of an exception.
    /// </summary>
    public sealed class RenameExceptionTypeForm : Form
    {
        /// <summary>
        /// Creates a new instance of this form.
        /// </summary>
        /// <param name="currentExceptionTypeName">The current name of the exception type.</param>
        /// <param name="member">The member that is renamed.</param>
        /// <param name="caseSensitive">Indicates if the type name should be case sensitive.</param>
        public RenameExceptionTypeForm(string currentExceptionTypeName, IMember member, bool caseSensitive)
        {
            this.caseSensitive    = caseSensitive;
            // The message service is resolved once here and later handed to the validator.
            msgService            = (IMessageService) ServiceManager.Services.GetService(typeof(IMessageService));
            this.member           = member;

            InitializeComponent();

            // Replaces the "Rename" caption set by InitializeComponent, so it must run after that
            // call.
            Text = "Exception type";

            currentExceptionNameTextBox.TextBox.Text = currentExceptionTypeName;
            ChangeAnchorsOfContols();

            // The new-name box starts empty, so OK stays disabled until the user types non-blank
            // text.
            newExceptionNameTextBox.TextBox.Text = string.Empty;
            newExceptionNameTextBox.TextBox.SelectAll();
        }

        /// <summary>
        /// Returns the new name of the exception.
        /// </summary>
        public string NewName
        {
            // After an OK result this holds the validator's version of the input, which need not
            // match what was typed.
            get { return newExceptionNameTextBox.TextBox.Text; }
        }

        #region [ private methods ]
        void InitializeComponent()
        {
            // initialize controls
            okBtn                           = new Infragistics.Win.Misc.UltraButton();
            cancelBtn                       = new Infragistics.Win.Misc.UltraButton();
            newExceptionNameLabel           = new Label();
            newExceptionNameTextBox         = new FlatTextBox();
            currentExceptionNameLabel       = new Label();
            currentExceptionNameTextBox     = new FlatTextBox();

            SuspendLayout();

            // currentExceptionNameLabel
            currentExceptionNameLabel.AutoSize  = true;
            currentExceptionNameLabel.Location  = new System.Drawing.Point(8, 8);
            currentExceptionNameLabel.Name      = "CurrentExceptionNameLabel";
            currentExceptionNameLabel.Size      = new System.Drawing.Size(50, 21);
            currentExceptionNameLabel.TabIndex  = 3;
            currentExceptionNameLabel.Text      = "&Current exception type name:";

            // currentExceptionNameTextBox
            currentExceptionNameTextBox.BackColor           = System.Drawing.SystemColors.Control;
            currentExceptionNameTextBox.Location            = new System.Drawing.Point(8, 26);
            currentExceptionNameTextBox.Name                = "CurrentExceptionNameTextBox";
            currentExceptionNameTextBox.TextBox.ReadOnly    = true;
            currentExceptionNameTextBox.Size                = new System.Drawing.Size(326, 22);
            currentExceptionNameTextBox.TabIndex            = 4;
            currentExceptionNameTextBox.TextBox.Text        = "";

            // newExceptionNameLabel
            newExceptionNameLabel.AutoSize  = true;
            newExceptionNameLabel.Font      = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            newExceptionNameLabel.Location  = new System.Drawing.Point(8, 55);
            newExceptionNameLabel.Name      = "NewExceptionNameLabel";
            newExceptionNameLabel.Size      = new System.Drawing.Size(61, 21);
            newExceptionNameLabel.TabIndex  = 1;
            newExceptionNameLabel.Text      = "&New exception type name:";

            // newExceptionNameTextBox
            newExceptionNameTextBox.BackColor           = System.Drawing.SystemColors.Window;
            newExceptionNameTextBox.Location            = new System.Drawing.Point(8, 73);
            newExceptionNameTextBox.Name                = "NewExceptionNameTextBox";
            newExceptionNameTextBox.Size                = new System.Drawing.Size(326, 22);
            newExceptionNameTextBox.TabIndex            = 2;
            newExceptionNameTextBox.TextBox.Text        = "";
            newExceptionNameTextBox.TextBox.TextChanged += new EventHandler(NewTypeNameTextBoxOnTextChanged);

            // okBtn
            okBtn.Anchor        = AnchorStyles.Bottom | AnchorStyles.Right;
            okBtn.Enabled       = false;
            okBtn.Location      = new System.Drawing.Point(178, 104);
            okBtn.Name          = "OKButton";
            okBtn.Size          = new System.Drawing.Size(74, 25);
            okBtn.TabIndex      = 10;
            okBtn.Text          = "OK";
            okBtn.Click         += new EventHandler(OkButtonOnClick);

            // cancelBtn
            cancelBtn.Anchor        = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelBtn.DialogResult  = DialogResult.Cancel;
            cancelBtn.Location      = new System.Drawing.Point(260, 104);
            cancelBtn.Name          = "CancelBtn";
            cancelBtn.Size          = new System.Drawing.Size(74, 25);
            cancelBtn.TabIndex      = 11;
            cancelBtn.Text          = "Cancel";
            cancelBtn.Click         += new EventHandler(CancelButtonOnClick);

            // RenameExceptionTypeForm
            AcceptButton        = okBtn;
            CancelButton        = cancelBtn;
            ClientSize          = new System.Drawing.Size(344, 138);
            Controls.Add(currentExceptionNameTextBox);
            Controls.Add(currentExceptionNameLabel);
            Controls.Add(newExceptionNameLabel);
            Controls.Add(newExceptionNameTextBox);
            Controls.Add(cancelBtn);
            Controls.Add(okBtn);
            Font                = new System.Drawing.Font("Tahoma", 8.25f);
            FormBorderStyle     = FormBorderStyle.FixedDialog;
            MaximizeBox         = false;
            MaximumSize         = new System.Drawing.Size(1280, 206);
            MinimizeBox         = false;
            Name                = "RenameExceptionTypeForm";
            ShowInTaskbar       = false;
            StartPosition       = FormStartPosition.CenterParent;
            Text                = "Rename";
            AutoScaleMode       = AutoScaleMode.Font;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);

            ResumeLayout(false);
        }

        void NewTypeNameTextBoxOnTextChanged(object sender, EventArgs e)
        {
            UpdateOkButton();
        }

        void OkButtonOnClick(object sender, EventArgs e)
        {
            try
            {
                string origExceptionName = member.Name;
                string userInput = newExceptionNameTextBox.TextBox.Text;
                string currentExceptionTypeName = currentExceptionNameTextBox.TextBox.Text;

                // ValidateMemberName takes userInput by reference and may rewrite it; its caption
                // uses the member's own name, e.g. "Rename - Foo" for a member named Foo.
                if(NameValidator.ValidateMemberName(ref userInput, currentExceptionTypeName, member, String.Format(CultureInfo.CurrentCulture, "Rename - {0}", origExceptionName), msgService, caseSensitive, this))
                {
                    // Writing the adjusted input back is what makes NewName return it.
                    newExceptionNameTextBox.TextBox.Text = userInput;
                
                    // Set before Close so a ShowDialog caller sees OK.
                    DialogResult = DialogResult.OK;

                    Close();                    
                }
                else
                {
                    // On rejection the dialog stays open with the whole entry selected, so the
                    // next keystroke replaces it.
                    newExceptionNameTextBox.TextBox.Focus();
                    newExceptionNameTextBox.TextBox.SelectAll();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the validator, is reported here and leaves the
                // dialog open without an OK result.
                IHandledExceptionService heService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                heService.HandledExceptionHandler(ex);
            }
        }

        void CancelButtonOnClick(object sender, EventArgs e)
        {
            // cancelBtn already carries DialogResult.Cancel, so the caller sees Cancel when the
            // form closes.
            Close();
        }

        void ChangeAnchorsOfContols()
        {
            okBtn.Anchor                    = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelBtn.Anchor                = AnchorStyles.Bottom | AnchorStyles.Right;
            newExceptionNameLabel.Anchor    = AnchorStyles.Top    | AnchorStyles.Left | AnchorStyles.Right;
            newExceptionNameTextBox.Anchor  = AnchorStyles.Top    | AnchorStyles.Left | AnchorStyles.Right;
            currentExceptionNameLabel.Anchor    = AnchorStyles.Top    | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            currentExceptionNameTextBox.Anchor  = AnchorStyles.Top    | AnchorStyles.Left | AnchorStyles.Right;
        }

        void UpdateOkButton() 
        {
            // Whitespace-only input such as "   " trims to length 0 and keeps OK disabled; the
            // name itself is checked only on click.
            okBtn.Enabled = (newExceptionNameTextBox.TextBox.Text.Trim().Length > 0);
        }
        #endregion

        #region member variables
        Label                           currentExceptionNameLabel;
        Label                           newExceptionNameLabel;
        Infragistics.Win.Misc.UltraButton               okBtn;
        Infragistics.Win.Misc.UltraButton               cancelBtn;
        FlatTextBox                     currentExceptionNameTextBox;
        FlatTextBox                     newExceptionNameTextBox;
        IMessageService                 msgService;
        IMember                         member;
        bool caseSensitive;
        #endregion
    }
}
