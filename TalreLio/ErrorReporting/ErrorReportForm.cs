/*
 * A fixed-size modal dialog that asks the user whether to send an error report, collecting
 * optional comments and an optional e-mail address. The constructor prefills the e-mail from the
 * property service and moves the buttons down when the "don't show again" check box is allowed.
 * Load then places the link and the e-mail box beside their auto-sized labels. Sending validates
 * and stores the address, collapses the form into a "please wait" state and hands the form and the
 * comments to UnhandledExceptionManager.BuildUserReport, with the Don't Send button acting as
 * Cancel and then Close. The isSubmitting flag is never set by this class; callers set it through
 * IsSubmitting, and it decides whether that button closes the form or only raises CancelRequested.
 */
namespace ErrorReporting
{
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Workspace.Controls;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

/// <summary>
///  Dialog that lets the user send an error report.
/// </summary>
internal sealed class ErrorReportForm : XPStyleForm
{
    /// <summary>
    /// Indicates whether the report is being submitted.</summary>
    private bool isSubmitting;
    /// <summary>
    /// Indicates whether the user asked to cancel the submission.</summary>
    private bool cancelRequested;

    /// <summary>
    /// These three strings are read only by the link handler, which passes them to
    /// ReportingDetailsForm; they stay empty until the constructor overwrites them.
    /// </summary>
    private string applicationName = string.Empty;
    private string reportingOption = string.Empty;
    private string applicationExceptionAssemblies = string.Empty;
    /// <summary>
    /// PLEASEWAIT replaces the question label while the report is built, and THANKSMESSAGE replaces
    /// it once the attempt ends.
    /// </summary>
    private const string PLEASEWAIT = "Please wait while we transfer the information to our server...";
    private const string THANKSMESSAGE = "Thank you for taking the time to report this problem.";

    #region Windows Controls

    private Button reportErrorButton;
    private Panel headerPanel;
    private Label headerMainLabel;
    private Label headerTitleLabel;
    private Label horizontalLine1;
    private Label problemDetailsLabel;
    private Label disableErrorReportsLabel;
    private Label portableExecutablePathLabel;
    private Button dontSendReportButton;
    private LinkLabel portableExecutablePathLinkLabel;
    private Label warningLabel;
    private ErrorProvider errorProvider;
    private TextBox emailTextBox;
    private Label emailAddressLabel;
    private Label dontWantToAnswerLabel;
    private Label whatDoingLabel;
    private TextBox userCommentsTextBox;
    private CheckBox checkBoxHideErrormessages;
    private PictureBox picureBoxLogo;
    #endregion

    /// <summary>
    /// InitializeComponent has to run first, because every later step writes to controls it
    /// creates.
    /// </summary>
    public ErrorReportForm(
        string applicationName,
        string reportingOption, string applicationExceptionAssemblies)
        : base()
    {
        this.InitializeComponent();
        this.applicationName = applicationName;
        this.reportingOption = reportingOption;
        this.applicationExceptionAssemblies = applicationExceptionAssemblies;

        // With no property service registered, the e-mail box stays empty; a stored address that
        // fails IsEmailValid is ignored rather than shown.
        IPropertyService propertyService = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
        if (propertyService != null)
        {
            string lastDisplayName = propertyService.GetProperty("SendErrorReportEmailFrom", string.Empty);
            if (lastDisplayName.Length > 0)
            {
                if (IsEmailValid(lastDisplayName))
                {
                    this.emailTextBox.Text = lastDisplayName;
                }
            }
        }

        //show the checkbox for 'don't show this exception again' only when it is allowed
        this.checkBoxHideErrormessages.Visible = UnhandledExceptionManager.DontShowExceptionCheckBoxVisible;
        // The designer layout already adds 20 pixels; this adds another EXTRA_HEIGHT so the
        // buttons clear the visible check box (399+20 becomes 419+20).
        if (UnhandledExceptionManager.DontShowExceptionCheckBoxVisible)
        {
            const int EXTRA_HEIGHT = 20;

            //make the form bigger
            this.ClientSize = new System.Drawing.Size(449, 456 + EXTRA_HEIGHT);

            //shift down the buttons
            this.dontSendReportButton.Location = new System.Drawing.Point(327, 419 + EXTRA_HEIGHT);
            this.reportErrorButton.Location = new System.Drawing.Point(181, 419 + EXTRA_HEIGHT);

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        }

        // The logo image is loaded from resources by InitializeComponent, but the picture box is
        // always hidden here.
        this.picureBoxLogo.Visible = false;
    }

    /// <summary>
    /// Nothing in this class sets this flag; it only changes what cancelButton_Click does.
    /// </summary>
    internal bool IsSubmitting
    {
        get { return this.isSubmitting; }
        set { this.isSubmitting = value; }
    }

    /// <summary>
    /// Only cancelButton_Click sets this, and only while submitting; nothing here resets it to
    /// false.
    /// </summary>
    public bool CancelRequested
    {
        get { return this.cancelRequested; }
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        int nExtraHeight = 20;

        var resources = new System.Resources.ResourceManager(
            typeof(ErrorReportForm));
        this.dontSendReportButton = new System.Windows.Forms.Button();
        this.reportErrorButton = new System.Windows.Forms.Button();
        this.headerPanel = new System.Windows.Forms.Panel();
        this.headerMainLabel = new System.Windows.Forms.Label();
        this.headerTitleLabel = new System.Windows.Forms.Label();
        this.warningLabel = new System.Windows.Forms.Label();
        this.horizontalLine1 = new System.Windows.Forms.Label();
        this.problemDetailsLabel = new System.Windows.Forms.Label();
        this.disableErrorReportsLabel = new System.Windows.Forms.Label();
        this.portableExecutablePathLabel = new System.Windows.Forms.Label();
        this.portableExecutablePathLinkLabel = new System.Windows.Forms.LinkLabel();
        this.emailTextBox = new System.Windows.Forms.TextBox();
        this.errorProvider = new System.Windows.Forms.ErrorProvider();
        this.emailAddressLabel = new System.Windows.Forms.Label();
        this.dontWantToAnswerLabel = new System.Windows.Forms.Label();
        this.whatDoingLabel = new System.Windows.Forms.Label();
        this.userCommentsTextBox = new System.Windows.Forms.TextBox();
        this.checkBoxHideErrormessages = new System.Windows.Forms.CheckBox();
        this.picureBoxLogo = new System.Windows.Forms.PictureBox();
        this.headerPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // picureBoxLogo
        // 
        this.picureBoxLogo.Image = ((System.Drawing.Image) (resources.GetObject("LogoPictureBox.Image")));
        this.picureBoxLogo.Location = new System.Drawing.Point(322, 10);
        this.picureBoxLogo.Name = "LogoPictureBox";
        this.picureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.picureBoxLogo.Size = new System.Drawing.Size(120, 27);
        this.picureBoxLogo.TabStop = false;
        // 
        // dontSendReportButton
        // 
        this.dontSendReportButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.dontSendReportButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
        this.dontSendReportButton.Location = new System.Drawing.Point(327, 399 + nExtraHeight);
        this.dontSendReportButton.Name = "DontSendReportButton";
        this.dontSendReportButton.Size = new System.Drawing.Size(105, 25);
        this.dontSendReportButton.TabIndex = 15;
        this.dontSendReportButton.Text = "&Don't Send";
        this.dontSendReportButton.Click += new System.EventHandler(this.cancelButton_Click);
        // 
        // reportErrorButton
        // 
        this.reportErrorButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.reportErrorButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
        this.reportErrorButton.Location = new System.Drawing.Point(181, 399 + nExtraHeight);
        this.reportErrorButton.Name = "reportErrorButton";
        this.reportErrorButton.Size = new System.Drawing.Size(138, 25);
        this.reportErrorButton.TabIndex = 14;
        this.reportErrorButton.Text = "&Send Error Report";
        this.reportErrorButton.Click += new System.EventHandler(this.reportErrorButton_Click);
        // 
        // headerPanel
        // 
        this.headerPanel.BackColor = System.Drawing.SystemColors.Window;
        this.headerPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                   this.headerMainLabel,
                                                                                   this.headerTitleLabel});
        this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.headerPanel.Name = "panel1";
        this.headerPanel.Size = new System.Drawing.Size(446, 48+nExtraHeight);
        this.headerPanel.TabIndex = 8;
        // 
        // headerMainLabel
        // 
        this.headerMainLabel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        this.headerMainLabel.AutoSize = true;
        this.headerMainLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
        this.headerMainLabel.Location = new System.Drawing.Point(18, 46);
        this.headerMainLabel.Name = "label2";
        this.headerMainLabel.Size = new System.Drawing.Size(184, 24);
        this.headerMainLabel.TabIndex = 2;
        this.headerMainLabel.Text = "We are sorry for the inconvenience.";
        // 
        // headerTitleLabel
        // 
        this.headerTitleLabel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        this.headerTitleLabel.AutoSize = false;
        this.headerTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
        this.headerTitleLabel.Location = new System.Drawing.Point(18, 8);
        this.headerTitleLabel.Name = "label";
        this.headerTitleLabel.Size = new System.Drawing.Size(245, 48);
        this.headerTitleLabel.TabIndex = 1;
        this.headerTitleLabel.Text = Constants.ApplicationName+" has encountered a problem.";
        // 
        // warningLabel
        // 
        this.warningLabel.Location = new System.Drawing.Point(18, 56+nExtraHeight);
        this.warningLabel.Name = "label1";
        this.warningLabel.Size = new System.Drawing.Size(414, 47);
        this.warningLabel.TabIndex = 3;
        this.warningLabel.Text = "If you were in the middle of something, the information you were working on migh" +
            "t be lost.";
        // 
        // horizontalLine1
        // 
        this.horizontalLine1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.horizontalLine1.Dock = System.Windows.Forms.DockStyle.Top;
        this.horizontalLine1.Location = new System.Drawing.Point(0, 48+nExtraHeight);
        this.horizontalLine1.Name = "label3";
        this.horizontalLine1.Size = new System.Drawing.Size(446, 2);
        this.horizontalLine1.TabIndex = 10;
        // 
        // problemDetailsLabel
        // 
        this.problemDetailsLabel.AutoSize = true;
        this.problemDetailsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
        this.problemDetailsLabel.Location = new System.Drawing.Point(18, 107+nExtraHeight);
        this.problemDetailsLabel.Name = "label4";
        this.problemDetailsLabel.Size = new System.Drawing.Size(173, 21);
        this.problemDetailsLabel.TabIndex = 4;
        this.problemDetailsLabel.Text = "Please tell us about this problem.";
        // 
        // disableErrorReportsLabel
        // 
        this.disableErrorReportsLabel.Location = new System.Drawing.Point(18, 127+nExtraHeight);
        this.disableErrorReportsLabel.Name = "label5";
        this.disableErrorReportsLabel.Size = new System.Drawing.Size(414, 36);
        this.disableErrorReportsLabel.TabIndex = 5;
        this.disableErrorReportsLabel.Text = "We have created an error report that you can send to us. We will treat this repor" +
            "t  as confidential and anonymous.";
        // 
        // portableExecutablePathLabel
        // 
        this.portableExecutablePathLabel.AutoSize = true;
        this.portableExecutablePathLabel.Location = new System.Drawing.Point(18, 170+nExtraHeight);
        this.portableExecutablePathLabel.Name = "label6";
        this.portableExecutablePathLabel.Size = new System.Drawing.Size(219, 21);
        this.portableExecutablePathLabel.TabIndex = 6;
        this.portableExecutablePathLabel.Text = "To see what data this error report contains,";
        // 
        // portableExecutablePathLinkLabel
        // 
        this.portableExecutablePathLinkLabel.AutoSize = true;
        this.portableExecutablePathLinkLabel.Location = new System.Drawing.Point(264, 170+nExtraHeight);
        this.portableExecutablePathLinkLabel.Name = "label7";
        this.portableExecutablePathLinkLabel.Size = new System.Drawing.Size(52, 21);
        this.portableExecutablePathLinkLabel.TabIndex = 7;
        this.portableExecutablePathLinkLabel.TabStop = true;
        this.portableExecutablePathLinkLabel.Text = "click here";
        this.portableExecutablePathLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.portableExecutablePathLinkLabel_LinkClicked);
        // 
        // emailTextBox
        // 
        this.errorProvider.SetIconPadding(this.emailTextBox, 1);
        this.emailTextBox.Location = new System.Drawing.Point(166, 368+nExtraHeight);
        this.emailTextBox.Name = "EmailTextBox";
        this.emailTextBox.Size = new System.Drawing.Size(266, 21);
        this.emailTextBox.TabIndex = 12;
        this.emailTextBox.Text = "";
        // 
        // errorProvider
        // 
        this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
        // 
        // emailAddressLabel
        // 
        this.emailAddressLabel.AutoSize = true;
        this.emailAddressLabel.Location = new System.Drawing.Point(18, 372+nExtraHeight);
        this.emailAddressLabel.Name = "label8";
        this.emailAddressLabel.Size = new System.Drawing.Size(129, 21);
        this.emailAddressLabel.TabIndex = 11;
        this.emailAddressLabel.Text = "Your &email address (optional):";
        // 
        // dontWantToAnswerLabel
        // 
        this.dontWantToAnswerLabel.Location = new System.Drawing.Point(18, 309+nExtraHeight);
        this.dontWantToAnswerLabel.Name = "label9";
        this.dontWantToAnswerLabel.Size = new System.Drawing.Size(414, 59);
        this.dontWantToAnswerLabel.TabIndex = 10;
        this.dontWantToAnswerLabel.Text = "If you want us to update you when we resolve the problem, please enter your email" +
            " address below – this will not be used for marketing or any other purpose.";
        // 
        // whatDoingLabel
        // 
        this.whatDoingLabel.AutoSize = true;
        this.whatDoingLabel.Location = new System.Drawing.Point(18, 194+nExtraHeight);
        this.whatDoingLabel.Name = "label10";
        this.whatDoingLabel.Size = new System.Drawing.Size(263, 21);
        this.whatDoingLabel.TabIndex = 8;
        this.whatDoingLabel.Text = "&What were you doing when the problem happened?";
        // 
        // userCommentsTextBox
        // 
        this.userCommentsTextBox.Location = new System.Drawing.Point(18, 215+nExtraHeight);
        this.userCommentsTextBox.Multiline = true;
        this.userCommentsTextBox.Name = "userCommentsTextBox";
        this.userCommentsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.userCommentsTextBox.Size = new System.Drawing.Size(414, 90);
        this.userCommentsTextBox.TabIndex = 9;
        this.userCommentsTextBox.Text = "";
        this.userCommentsTextBox.WordWrap = false;
        // 
        // checkBoxHideErrormessages
        // 
        this.checkBoxHideErrormessages.Location = new System.Drawing.Point(18, 397 + nExtraHeight);
        this.checkBoxHideErrormessages.Name = "DontShowExceptionCheckBox";
        this.checkBoxHideErrormessages.Size = new System.Drawing.Size(190, 22);
        this.checkBoxHideErrormessages.TabIndex = 13;
        this.checkBoxHideErrormessages.Text = "Do&n't show this exception again";
        this.checkBoxHideErrormessages.Visible = false;
        // 
        // ErrorReportForm
        // 
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.CancelButton = this.dontSendReportButton;
        this.ClientSize = new System.Drawing.Size(449, 436 + nExtraHeight);
        this.ControlBox = false;
        this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                      this.picureBoxLogo,
                                                                      this.checkBoxHideErrormessages,
                                                                      this.emailTextBox,
                                                                      this.emailAddressLabel,
                                                                      this.whatDoingLabel,
                                                                      this.portableExecutablePathLinkLabel,
                                                                      this.portableExecutablePathLabel,
                                                                      this.problemDetailsLabel,
                                                                      this.dontWantToAnswerLabel,
                                                                      this.userCommentsTextBox,
                                                                      this.disableErrorReportsLabel,
                                                                      this.horizontalLine1,
                                                                      this.warningLabel,
                                                                      this.headerPanel,
                                                                      this.dontSendReportButton,
                                                                      this.reportErrorButton});
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "MainErrorReportForm";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = Constants.ApplicationName;
        this.Load += new System.EventHandler(this.ErrorReportForm_Load);
        this.Shown += new System.EventHandler(this.ErrorReportForm_Shown);
        this.headerPanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }
    #endregion

    private void ErrorReportForm_Load(object sender, EventArgs e)
    {
        // Labels are AutoSize, so the link and e-mail box are placed after their labels at load
        // time, when widths are measured.
        this.portableExecutablePathLinkLabel.Left = this.portableExecutablePathLabel.Left + this.portableExecutablePathLabel.Width;
        // With the designer values, a label 129 wide at left 18 puts the box at 18 + 129 + 7 =
        // 154.
        this.emailTextBox.Left = this.emailAddressLabel.Left + this.emailAddressLabel.Width + 7;
        // Gives the e-mail box the same right margin as the comments box: form width minus its
        // left edge minus that margin.
        this.emailTextBox.Width = this.Width - this.emailTextBox.Left - (this.Width - this.userCommentsTextBox.Width - this.userCommentsTextBox.Left);
    }

    #region Event Handling
    /// <summary>
    /// Opens the details dialog modally, owned by this form, with the three stored strings; the
    /// using block disposes it once it closes.
    /// </summary>
    private void portableExecutablePathLinkLabel_LinkClicked( object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e )
    {
        using( ReportingDetailsForm displayPublicInformationForm = new ReportingDetailsForm( this.applicationName,this.reportingOption,this.applicationExceptionAssemblies ) )
        {
            displayPublicInformationForm.ShowDialog( this );
        }
    }

    /// <summary>
    /// This button is also the form's CancelButton, so pressing Escape runs this handler too.
    /// </summary>
    private void cancelButton_Click( object sender, System.EventArgs e )
    {
        // A click during submission only records the cancel request; the form stays open so the
        // sender can check CancelRequested.
        if( this.isSubmitting )
        {
            this.cancelRequested = true;
            return;
        }

        if( this.checkBoxHideErrormessages.Visible )
        {
            // IsLogToUI is the inverse of the check box, so checking it turns off showing this
            // error in the UI.
            UnhandledExceptionManager.IsLogToUI = !this.checkBoxHideErrormessages.Checked;
        }
        // When not submitting, the dialog always ends with Cancel, whatever the button's label
        // says at the time.
        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.Close();
    }

    private void reportErrorButton_Click( object sender, System.EventArgs e )
    {
        // Blank or whitespace-only input counts as valid, so the report can be sent without an
        // address; a non-blank address that fails the pattern keeps the form open and focuses the
        // box.
        if( !IsEmailValid( this.emailTextBox.Text ) )
        {
            this.errorProvider.SetError( this.emailTextBox, "Email is invalid." );
            emailTextBox.Focus();
            return;
        }
        else
        {
            this.errorProvider.SetError( this.emailTextBox, string.Empty );
        }

        IPropertyService propertyService = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
        // The trimmed address is stored and read back by the constructor next time, which drops it
        // again if it no longer passes IsEmailValid.
        if (propertyService != null)
        {
            propertyService.SetProperty( "SendErrorReportEmailFrom", this.emailTextBox.Text.Trim());
        }

        // Lets pending paint and input messages run before the form is rearranged for the
        // transfer.
        Application.DoEvents();
        // The try covers everything from the first layout change to BuildUserReport, so the
        // finally block still shows the closing state if building the report throws.
        try
        {
        this.whatDoingLabel.Text = PLEASEWAIT;
        // Shifting the label down 20 pixels and shrinking the form by 130 collapses the space left
        // by the hidden comment and e-mail controls.
        this.whatDoingLabel.Location = new Point(this.whatDoingLabel.Location.X, this.whatDoingLabel.Location.Y + 20);
        this.Height -= 130;
        this.userCommentsTextBox.Visible = false;
        this.dontWantToAnswerLabel.Visible = false;
        this.emailAddressLabel.Visible = false;
        this.emailTextBox.Visible = false;
        // Hiding the send button means a report cannot be started a second time from this dialog.
        this.reportErrorButton.Visible = false;
        // While submitting, this button stays visible and cancelButton_Click only sets
        // CancelRequested instead of closing the form.
        this.dontSendReportButton.Text = "Cancel";

        // Pumps messages so the "please wait" layout is drawn before BuildUserReport runs on this
        // thread.
        Application.DoEvents();
        // The comments text is read after the box is hidden; hiding does not clear it.
        UnhandledExceptionManager.BuildUserReport(this, this.userCommentsTextBox.Text);
        }
        finally
        {
        // The "don't show again" choice is applied even if building the report throws, and only
        // when the check box was shown.
        if (this.checkBoxHideErrormessages.Visible)
        {
            UnhandledExceptionManager.IsLogToUI = !this.checkBoxHideErrormessages.Checked;
        }
        // Whether building succeeded or threw, the label thanks the user and the one remaining
        // button reads Close in bold; the form stays open until the user clicks it.
        this.whatDoingLabel.Text = THANKSMESSAGE;
        this.dontSendReportButton.Text = "Close";
        this.dontSendReportButton.Font = new Font(this.dontSendReportButton.Font, FontStyle.Bold);
        }
    }

    private static bool IsEmailValid(string email)
    {
        // when we do not have an e-mail address - consider this valid
        if (email.Trim().Length == 0)
        {
            return true;
        }
        // otherwise check for the correct pattern
        Regex regexp = new Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
        // Always true here, since an empty string already returned above; a nonempty string is
        // only checked for containing the pattern, as the regex has no anchors.
        if (email.Length > 0)
            return regexp.IsMatch(email);
        else
            return false;
    }

    /// <summary>
    /// Shown runs once the form is visible, so focus lands in the comments box and not on the first
    /// tab stop; setting focus in the constructor would come too early.
    /// </summary>
    private void ErrorReportForm_Shown(object sender, EventArgs e)
    {
        this.userCommentsTextBox.Focus();
    }

    #endregion
}

}
