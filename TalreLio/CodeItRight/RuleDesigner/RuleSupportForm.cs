/*
 * Shows a read-only dialog describing one rule: its ID, full type name, category, author, email, a
 * modification date read from an attribute on the rule's class, the path of the assembly that
 * defines it, and a web link built from the rule ID. The constructor must call InitializeComponent
 * before filling the controls, because every control field is created there. Clicking the link
 * passes the link label's text to the shell, and any failure is logged through the exception
 * service from the service manager. OK and Cancel both just close the form.
 */
#region using

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

#endregion

namespace TalreLio.CodeItRight.RuleDesigner
{
    /// <summary>
    /// Represents the Rule Support form of the CodeIt.Right Rule Designer.
    /// </summary>
    public sealed class RuleSupportForm : Form
    {
        #region Fields

        #region Containers

        /// <summary>
        /// The container of controls.
        /// </summary>
        private IContainer components;

        #endregion Containers

        #region Buttons

        /// <summary>
        /// Button for OK action.
        /// </summary>
        private Infragistics.Win.Misc.UltraButton buttonOK;

        /// <summary>
        /// Button for Cancel action.
        /// </summary>
        private Infragistics.Win.Misc.UltraButton buttonCancel;

        #endregion Buttons

        #region Labels

        /// <summary>
        /// Label for ID text box.
        /// </summary>
        private Label labelID;

        /// <summary>
        /// Label for Class Name text box.
        /// </summary>
        private Label labelClassName;

        /// <summary>
        /// Label for Category text box.
        /// </summary>
        private Label labelCategory;

        /// <summary>
        /// Label for URL link label.
        /// </summary>
        private Label labelUrl;

        /// <summary>
        /// Label for Author text box.
        /// </summary>
        private Label labelAuthor;

        /// <summary>
        /// Label for E-mail text box.
        /// </summary>
        private Label labelEmail;

        /// <summary>
        /// Label for Modification Date text box.
        /// </summary>
        private Label labelModificationDate;

        /// <summary>
        /// Label for Rule Assembly File Name text box.
        /// </summary>
        private Label labelRuleAssemblyFileName;

        #endregion Labels

        #region Text Boxes

        /// <summary>
        /// Text box for Rule ID.
        /// </summary>
        private FlatTextBox textBoxID;

        /// <summary>
        /// Text box for Class Name.
        /// </summary>
        private FlatTextBox textBoxClassName;

        /// <summary>
        /// Text box for rule Category.
        /// </summary>
        private FlatTextBox textBoxCategory;

        /// <summary>
        /// Text box for rule Author.
        /// </summary>
        private FlatTextBox textBoxAuthor;

        /// <summary>
        /// Text box for rule E-mail.
        /// </summary>
        private FlatTextBox textBoxEmail;

        /// <summary>
        /// Text box for rule Modification Date.
        /// </summary>
        private FlatTextBox textBoxModificationDate;

        /// <summary>
        /// Text box for Rule Assembly File Name.
        /// </summary>
        private FlatTextBox textBoxRuleAssemblyFileName;

        #endregion Text Boxes

        /// <summary>
        /// Link label for the rules web page.
        /// </summary>
        private LinkLabel linkLabelUrl;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="RuleSupportForm"/> class.
        /// </summary>
        /// <param name="rule">The rule to display the contents of.</param>
        /// <param name="icon">The icon to display for the form.</param>
        public RuleSupportForm(IRule rule, System.Drawing.Icon icon)
        {
            // Creates every control and wires the click handlers; the assignments below would hit
            // null fields if they ran before this call.
            InitializeComponent();

            Icon = icon;

            // A null rule leaves every box empty and the link label unset, so the form can still
            // be shown without a rule.
            textBoxID.TextBox.Text = rule == null ? string.Empty : rule.ID;
            // Uses the runtime type, so a rule class Foo in namespace Bar.Rules shows
            // "Bar.Rules.Foo", not a base class or interface name.
            textBoxClassName.TextBox.Text =
                (rule != null ? rule.GetType().FullName : string.Empty);
            textBoxCategory.TextBox.Text =
                (rule != null ? rule.Category : string.Empty);
            textBoxAuthor.TextBox.Text =
                (rule != null ? rule.Author : string.Empty);
            textBoxEmail.TextBox.Text =
                (rule != null ? rule.Email : string.Empty);

            if (rule != null)
            {
                Type ruleType = rule.GetType();

                // Passing false for inherit means only an attribute declared on the rule's own
                // class counts; a date on a base rule class is not found.
                object[] attributes = ruleType.GetCustomAttributes(
                    typeof(ModificationDateAttribute), false);

                // When no attribute is found, the date box keeps the empty text that
                // InitializeComponent set.
                if (attributes != null && attributes.Length > 0)
                {
                    ModificationDateAttribute modatt =
                        attributes[0] as ModificationDateAttribute;
                    if (modatt != null)
                    {
                        // ToString with no format provider uses the current culture, so the same
                        // date reads differently on machines with different locales.
                        textBoxModificationDate.TextBox.Text = modatt.Date.ToString();
                    }
                }

                // This is the file path of the loaded assembly; for an assembly loaded from a byte
                // array, Location is an empty string.
                textBoxRuleAssemblyFileName.TextBox.Text = ruleType.Assembly.Location;

                // The link target depends only on IsStyleCopRule, and the rule ID is inserted into
                // the address in both branches.
                if (rule.IsStyleCopRule)
                {
                    // Invariant culture keeps the formatting of the ID independent of the user's
                    // locale; the ID becomes the page name.
                    linkLabelUrl.Text =
                        string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        @"http://stylecop.com/docs/{0}.html", rule.ID);
                    // Tag holds the same text as the label, but the click handler reads the
                    // sender's Text rather than Tag.
                    linkLabelUrl.Tag = linkLabelUrl.Text;
                }
                else
                {
                    // Other rules link to a support page, with the ID appended as a query value
                    // exactly as the rule reports it.
                    linkLabelUrl.Text =
                        "http://support.vendor.example/rules/?ruleid=" + rule.ID;
                    linkLabelUrl.Tag = linkLabelUrl.Text;
                }
            }
        }

        #endregion Constructors

        #region Methods

        #region Events

        /// <summary>
        /// Handles the LinkClicked event of the UrlLinkLabel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.LinkLabelLinkClickedEventArgs"/>
        /// instance containing the event data.
        /// </param>
        private void LabelUrlLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                // Shell execution lets the system open a URL with its default handler; without it,
                // Process.Start would try to run the text as an executable file.
                psi.UseShellExecute = true;
                // Takes the text from whichever control raised the event, so the handler is not
                // tied to the linkLabelUrl field.
                psi.FileName = (((Control)sender).Text);
                psi.WindowStyle = ProcessWindowStyle.Normal;
                System.Diagnostics.Process.Start(psi);
            }
            catch (Exception ex)
            {
                // A failed launch, for example when no handler is registered for the address, is
                // logged rather than raised. The service is looked up only when a failure occurs.
                IHandledExceptionService exService = (IHandledExceptionService)
                    ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the OK button.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void OkButtonClick(object sender, EventArgs e)
        {
            // Every box is read-only, so there is nothing to save and OK only closes the form.
            Close();
        }

        /// <summary>
        /// Handles the Click event of the Cancel button.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            // This button is also the form's CancelButton, so pressing Escape clicks it and
            // reaches this handler.
            Close();
        }

        #endregion Events

        #region Handlers

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="Form"/> and
        /// optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to
        /// release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on explicit disposal; the finalizer path skips
            // managed objects.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // The base call runs in both paths so that the form's handle and child controls are
            // released.
            base.Dispose(disposing);
        }

        #endregion Handlers

        #region Designer

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelID = new System.Windows.Forms.Label();
            this.textBoxID = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.labelClassName = new System.Windows.Forms.Label();
            this.textBoxClassName = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.labelCategory = new System.Windows.Forms.Label();
            this.textBoxCategory = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.labelUrl = new System.Windows.Forms.Label();
            this.linkLabelUrl = new System.Windows.Forms.LinkLabel();
            this.labelAuthor = new System.Windows.Forms.Label();
            this.textBoxAuthor = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.labelEmail = new System.Windows.Forms.Label();
            this.textBoxEmail = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.labelModificationDate = new System.Windows.Forms.Label();
            this.textBoxModificationDate = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.labelRuleAssemblyFileName = new System.Windows.Forms.Label();
            this.textBoxRuleAssemblyFileName = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.buttonOK = new Infragistics.Win.Misc.UltraButton();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.SuspendLayout();
            // 
            // labelID
            // 
            this.labelID.Location = new System.Drawing.Point(8, 20);
            this.labelID.Name = "IDLabel";
            this.labelID.Size = new System.Drawing.Size(80, 21);
            this.labelID.TabIndex = 1;
            this.labelID.Text = "&ID:";
            // 
            // textBoxID
            // 
            this.textBoxID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxID.Location = new System.Drawing.Point(120, 18);
            this.textBoxID.TextBox.MaxLength = 200;
            this.textBoxID.Name = "IDTextBox";
            this.textBoxID.TextBox.ReadOnly = true;
            this.textBoxID.Size = new System.Drawing.Size(330, 22);
            this.textBoxID.TabIndex = 2;
            this.textBoxID.TextBox.Text = "";
            this.textBoxID.TextBox.Multiline = false;
            // 
            // labelClassName
            // 
            this.labelClassName.Location = new System.Drawing.Point(8, 50);
            this.labelClassName.Name = "ClassNameLabel";
            this.labelClassName.Size = new System.Drawing.Size(80, 21);
            this.labelClassName.TabIndex = 3;
            this.labelClassName.Text = "&Class Name:";
            // 
            // textBoxClassName
            // 
            this.textBoxClassName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxClassName.Location = new System.Drawing.Point(120, 46);
            this.textBoxClassName.TextBox.MaxLength = 200;
            this.textBoxClassName.Name = "ClassNameTextBox";
            this.textBoxClassName.TextBox.ReadOnly = true;
            this.textBoxClassName.Size = new System.Drawing.Size(330, 22);
            this.textBoxClassName.TabIndex = 4;
            this.textBoxClassName.TextBox.Text = "";
            this.textBoxClassName.TextBox.Multiline = false;
            // 
            // labelCategory
            // 
            this.labelCategory.Location = new System.Drawing.Point(8, 78);
            this.labelCategory.Name = "CategoryLabel";
            this.labelCategory.Size = new System.Drawing.Size(80, 21);
            this.labelCategory.TabIndex = 5;
            this.labelCategory.Text = "Ca&tegory:";
            // 
            // textBoxCategory
            // 
            this.textBoxCategory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxCategory.Location = new System.Drawing.Point(120, 74);
            this.textBoxCategory.TextBox.MaxLength = 200;
            this.textBoxCategory.Name = "CategoryTextBox";
            this.textBoxCategory.TextBox.ReadOnly = true;
            this.textBoxCategory.Size = new System.Drawing.Size(330, 22);
            this.textBoxCategory.TabIndex = 6;
            this.textBoxCategory.TextBox.Text = "";
            this.textBoxCategory.TextBox.Multiline = false;
            // 
            // labelUrl
            // 
            this.labelUrl.Location = new System.Drawing.Point(8, 106);
            this.labelUrl.Name = "UrlLabel";
            this.labelUrl.Size = new System.Drawing.Size(80, 21);
            this.labelUrl.TabIndex = 7;
            this.labelUrl.Text = "&URL:";
            // 
            // linkLabelUrl
            // 
            this.linkLabelUrl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLabelUrl.Location = new System.Drawing.Point(120, 102);
            this.linkLabelUrl.Name = "UrlLinkLabel";
            this.linkLabelUrl.Size = new System.Drawing.Size(330, 20);
            this.linkLabelUrl.TabIndex = 8;
            this.linkLabelUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LabelUrlLinkClicked);
            // 
            // labelAuthor
            // 
            this.labelAuthor.Location = new System.Drawing.Point(8, 134);
            this.labelAuthor.Name = "AuthorLabel";
            this.labelAuthor.Size = new System.Drawing.Size(80, 21);
            this.labelAuthor.TabIndex = 9;
            this.labelAuthor.Text = "&Author:";
            // 
            // textBoxAuthor
            // 
            this.textBoxAuthor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxAuthor.Location = new System.Drawing.Point(120, 130);
            this.textBoxAuthor.TextBox.MaxLength = 200;
            this.textBoxAuthor.Name = "AuthorTextBox";
            this.textBoxAuthor.TextBox.ReadOnly = true;
            this.textBoxAuthor.Size = new System.Drawing.Size(330, 22);
            this.textBoxAuthor.TabIndex = 10;
            this.textBoxAuthor.TextBox.Text = "";
            this.textBoxAuthor.TextBox.Multiline = false;
            // 
            // labelEmail
            // 
            this.labelEmail.Location = new System.Drawing.Point(8, 162);
            this.labelEmail.Name = "EmailLabel";
            this.labelEmail.Size = new System.Drawing.Size(80, 21);
            this.labelEmail.TabIndex = 11;
            this.labelEmail.Text = "&Email:";
            // 
            // textBoxEmail
            // 
            this.textBoxEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxEmail.Location = new System.Drawing.Point(120, 158);
            this.textBoxEmail.TextBox.MaxLength = 200;
            this.textBoxEmail.Name = "EmailTextBox";
            this.textBoxEmail.TextBox.ReadOnly = true;
            this.textBoxEmail.Size = new System.Drawing.Size(330, 22);
            this.textBoxEmail.TabIndex = 12;
            this.textBoxEmail.TextBox.Text = "";
            this.textBoxEmail.TextBox.Multiline = false;
            // 
            // labelModificationDate
            // 
            this.labelModificationDate.Location = new System.Drawing.Point(8, 190);
            this.labelModificationDate.Name = "ModificationDateLabel";
            this.labelModificationDate.Size = new System.Drawing.Size(96, 21);
            this.labelModificationDate.TabIndex = 13;
            this.labelModificationDate.Text = "Modification &Date:";
            // 
            // textBoxModificationDate
            // 
            this.textBoxModificationDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxModificationDate.Location = new System.Drawing.Point(120, 186);
            this.textBoxModificationDate.TextBox.MaxLength = 200;
            this.textBoxModificationDate.Name = "ModificationDateTextBox";
            this.textBoxModificationDate.TextBox.ReadOnly = true;
            this.textBoxModificationDate.Size = new System.Drawing.Size(330, 22);
            this.textBoxModificationDate.TabIndex = 14;
            this.textBoxModificationDate.TextBox.Text = "";
            this.textBoxModificationDate.TextBox.Multiline = false;
            // 
            // labelRuleAssemblyFileName
            // 
            this.labelRuleAssemblyFileName.Location = new System.Drawing.Point(8, 218);
            this.labelRuleAssemblyFileName.Name = "RuleAssemblyFileNameLabel";
            this.labelRuleAssemblyFileName.Size = new System.Drawing.Size(96, 21);
            this.labelRuleAssemblyFileName.TabIndex = 15;
            this.labelRuleAssemblyFileName.Text = "&File Name:";
            // 
            // textBoxRuleAssemblyFileName
            // 
            this.textBoxRuleAssemblyFileName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxRuleAssemblyFileName.Location = new System.Drawing.Point(120, 214);
            this.textBoxRuleAssemblyFileName.TextBox.MaxLength = 200;
            this.textBoxRuleAssemblyFileName.Name = "RuleAssemblyFileNameTextBox";
            this.textBoxRuleAssemblyFileName.TextBox.ReadOnly = true;
            this.textBoxRuleAssemblyFileName.Size = new System.Drawing.Size(330, 22);
            this.textBoxRuleAssemblyFileName.TabIndex = 16;
            this.textBoxRuleAssemblyFileName.TextBox.Text = "";
            this.textBoxRuleAssemblyFileName.TextBox.Multiline = false;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(200, 248);
            this.buttonOK.Name = "OKButton";
            this.buttonOK.Size = new System.Drawing.Size(74, 25);
            this.buttonOK.TabIndex = 17;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.OkButtonClick);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(-260, 108);
            this.buttonCancel.Name = "CancelBtn";
            this.buttonCancel.Size = new System.Drawing.Size(74, 25);
            this.buttonCancel.ShowFocusRect = false;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // RuleSupportForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelID);
            this.Controls.Add(this.textBoxID);
            this.Controls.Add(this.labelClassName);
            this.Controls.Add(this.textBoxClassName);
            this.Controls.Add(this.labelCategory);
            this.Controls.Add(this.textBoxCategory);
            this.Controls.Add(this.labelUrl);
            this.Controls.Add(this.linkLabelUrl);
            this.Controls.Add(this.labelAuthor);
            this.Controls.Add(this.textBoxAuthor);
            this.Controls.Add(this.labelEmail);
            this.Controls.Add(this.textBoxEmail);
            this.Controls.Add(this.labelModificationDate);
            this.Controls.Add(this.textBoxModificationDate);
            this.Controls.Add(this.labelRuleAssemblyFileName);
            this.Controls.Add(this.textBoxRuleAssemblyFileName);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.components = new System.ComponentModel.Container();
            this.ClientSize = new System.Drawing.Size(475, 318);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RuleSupportForm";
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Rule Support";
            this.TopMost = false;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);
        }

        #endregion Designer

        #endregion Methods
    }
}
