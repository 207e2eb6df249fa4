using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis
{
  internal sealed class AboutForm : Form
  {
    private Label productNameLabel;
    private Label versionLabel;
    private Label sdkVersionLabel;
    private Label copyrightLabel;
    private Label webLabel;
    private Label supportLabel;
    private LinkLabel webLinkLabel;
    private LinkLabel supportLinkLabel;
    private Label separatorLabel;
    private GroupBox licenseGroupBox;
    private Label licenseeLabel;
    private Label licenseInfoLabel;
    private Label trialNoticeLabel;
    private PictureBox logoPictureBox;
    private ToolTip toolTip;
    private System.ComponentModel.IContainer components;
    private Infragistics.Win.Misc.UltraButton okButton;
    private Infragistics.Win.Misc.UltraButton enterSerialButton;
    private Label serialCodeLabel;
    private Label serialCodeCaptionLabel;
    private Label licenseTypeLabel;
    private TalreLio.WinForms.Controls.HyperLabel licenseTypeHyperLabel;
    private Label subscriptionHeaderLabel;
    private Label subscriptionStatusLabel;
    /// <summary>
    /// Hidden until SetupSubscriptionInfo shows it; its Html is already filled in by
    /// InitializeComponent from the serial code.
    /// </summary>
    private TalreLio.WinForms.Controls.HyperLabel subscriptionRenewalHyperLabel;
    /// <summary>
    /// Hidden until SetupSubscriptionInfo shows it; its Tag holds the target that OnExtendClick
    /// starts, built from the serial code.
    /// </summary>
    private Infragistics.Win.Misc.UltraButton extendButton;
    /// <summary>
    /// One-shot delay: started at the end of SetupSubscriptionInfo, and OnTimerTick stops it before
    /// sending the request, so each start yields a single request.
    /// </summary>
    private System.Windows.Forms.Timer subscriptionTimer;
    private Infragistics.Win.Misc.UltraButton checkForUpdatesButton;
    /// <summary>
    /// Stays at its default, None, when the OptionStore check throws, which sends the form down the
    /// same layout branch as Trial.
    /// </summary>
    private LicenseMode licenseMode;
    /// <summary>
    /// The order matters: controls must exist before any label is touched, and licenseMode must be
    /// set before SetupSubscriptionInfo reads it.
    /// </summary>
    public AboutForm()
    {
      // Every control field is null until this runs.
      InitializeComponent();
      subscriptionTimer = new Timer();
      subscriptionTimer.Tick += OnTimerTick;
      subscriptionTimer.Interval = 1000;
      productNameLabel.Text = TalreLio.CodeItRight.Gui.Utils.RefactorDialogUtility.GetOfficialName();
      string versionString = VersionInfo.BuildVersionString();
      versionLabel.Text = string.Concat(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.VersionPrefix), versionString);
      // Looks for the SDK assembly in the IDE folder first and falls back to the private
      // assemblies folder when the file is not there.
      string location = Path.Combine(FileUtilityService.IdePath, "TalreLio.CodeItRight.Sdk.dll");
      if (!File.Exists(location))
      {
        location = Path.Combine(FileUtilityService.IdePrivateAssembliesPath, "TalreLio.CodeItRight.Sdk.dll");
      }
      TalreLio.References.RemoteLoader remoteLoader = new TalreLio.References.RemoteLoader();
      string assemblyVersion = remoteLoader.GetAssemblyVersion(location, TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogFileName);
      // Only the text before the first dot is shown, so a version reading a.b.c.d becomes just a.
      sdkVersionLabel.Text = string.Concat(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SdkVersionPrefix), " ", assemblyVersion.Substring(0, assemblyVersion.IndexOf(".")));
      // A FileNotFoundException from the store is ignored silently; any other exception is
      // reported, and in both cases licenseMode keeps its default, None.
      try
      {
        OptionStore.CheckReady();
        if (OptionStore.ReadIsEnabled())
        {
          licenseMode = LicenseMode.Trial;
        }
        else {
          licenseMode = LicenseMode.Subscription;
        }
      }
      catch (FileNotFoundException)
      {
      }
      catch (Exception ex)
      {
        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        handledExceptionService.HandledExceptionHandler(ex);
      }
      // Trial and None share one layout, which hides the serial and license type rows and offers
      // the serial entry and update buttons; Subscription does the reverse.
      switch (licenseMode)
      {
        case LicenseMode.None:
        case LicenseMode.Trial:
          licenseGroupBox.Text = string.Concat(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.TrialGroupPrefix), "CodeIt.Right");
          licenseeLabel.Visible = false;
          trialNoticeLabel.Visible = true;
          enterSerialButton.Visible = true;
          checkForUpdatesButton.Visible = true;
          serialCodeCaptionLabel.Visible = false;
          serialCodeLabel.Visible = false;
          licenseTypeLabel.Visible = false;
          licenseTypeHyperLabel.Visible = false;
          // Trial shows the cached count through a one-argument format string; None shows a fixed
          // message in bold instead.
          if (object.Equals(licenseMode, LicenseMode.Trial)) {
            int num = OptionStore.ReadCachedCount();
            object[] formatArgs = new object[1];
            formatArgs[0] = num.ToString(CultureInfo.CurrentCulture);
            licenseInfoLabel.Text = string.Format(CultureInfo.CurrentCulture, VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.TrialDaysLeftFormat), formatArgs);
          }
          else {
            licenseInfoLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.UnlicensedMessage);
            licenseInfoLabel.Font = new Font(licenseInfoLabel.Font.Name, licenseInfoLabel.Font.Size, FontStyle.Bold);
          }
          break;
        case LicenseMode.Subscription:
          licenseeLabel.Visible = true;
          licenseGroupBox.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicenseGroupTitle);
          serialCodeCaptionLabel.Visible = true;
          serialCodeLabel.Visible = true;
          licenseTypeLabel.Visible = true;
          licenseTypeHyperLabel.Visible = true;
          trialNoticeLabel.Visible = false;
          // The licensee name comes from a single registry lookup, while the serial code below
          // falls back to the global lookup when the first result is null or blank.
          string stringRegistryValue = TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicensedToKey), string.Empty);
          string text = TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SerialCodeKey), string.Empty);
          if (text == null || text.Trim().Length == 0) {
            text = TalreLio.Core.Utils.RegistryAccess.GetGlobalStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SerialCodeKey), string.Empty);
          }
          text = text.Trim();
          // Long codes drop everything up to and including the first hyphen: a 33-character code
          // whose first hyphen is at index 3 keeps its last 29 characters. With no hyphen, IndexOf
          // gives -1, the start index becomes 0 and the whole code is kept.
          if (text.Length > 29) {
            text = text.Substring(text.IndexOf("-")+1);
          }
          // Both labels are cleared first so that the default texts set in InitializeComponent
          // never show when the registry values are empty.
          serialCodeLabel.Text = string.Empty;
          licenseeLabel.Text = string.Empty;
          if (stringRegistryValue.Length > 0) {
            licenseeLabel.Text = stringRegistryValue;
          }
          if (text.Length > 0) {
            serialCodeLabel.Text = text;
            // The license type text is only filled in when a serial code exists, wrapped in an
            // html body because HyperLabel renders Html.
            licenseTypeHyperLabel.Html = string.Concat("<html><body>", OptionStore.ReadDefaultValue(), "</body></html>");
          }
          // Serial entry and update checks are only offered in the Trial and None branch.
          enterSerialButton.Visible = false;
          checkForUpdatesButton.Visible = false;
          break;
      }
      int dPI = TalreLio.Core.Win32.GuiHelper.GetDPI();
      // Above the standard 96 DPI, the fixed pixel layout is widened and the labels are moved to
      // make room for larger text.
      if (dPI > 96) {
        ClientSize = new Size(529, 300);
        licenseTypeHyperLabel.Location = new Point(130, licenseTypeHyperLabel.Location.Y);
        trialNoticeLabel.Location = new Point(8, 60);
        trialNoticeLabel.Size = new Size(340, 40);
        serialCodeLabel.Location = new Point(132, serialCodeLabel.Location.Y);
        licenseeLabel.Location = new Point(132, licenseeLabel.Location.Y);
      }
      // Must run after the DPI block, because in Subscription mode it sets ClientSize and control
      // positions again and so overrides the sizes set above.
      SetupSubscriptionInfo();
    }
    private void InitializeComponent()
    {
      string stringRegistryValue = TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SerialCodeKey), string.Empty);
      if (stringRegistryValue == null || stringRegistryValue.Trim().Length == 0) {
        stringRegistryValue = TalreLio.Core.Utils.RegistryAccess.GetGlobalStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SerialCodeKey), string.Empty);
      }
      components = new System.ComponentModel.Container();
      ResourceManager resources = new ResourceManager(typeof(AboutForm));
      okButton = new Infragistics.Win.Misc.UltraButton();
      productNameLabel = new Label();
      versionLabel = new Label();
      sdkVersionLabel = new Label();
      copyrightLabel = new Label();
      webLabel = new Label();
      supportLabel = new Label();
      webLinkLabel = new LinkLabel();
      supportLinkLabel = new LinkLabel();
      separatorLabel = new Label();
      licenseGroupBox = new GroupBox();
      licenseTypeHyperLabel = new TalreLio.WinForms.Controls.HyperLabel();
      licenseTypeLabel = new Label();
      trialNoticeLabel = new Label();
      serialCodeLabel = new Label();
      serialCodeCaptionLabel = new Label();
      licenseeLabel = new Label();
      licenseInfoLabel = new Label();
      logoPictureBox = new PictureBox();
      toolTip = new ToolTip(components);
      enterSerialButton = new Infragistics.Win.Misc.UltraButton();
      subscriptionHeaderLabel = new Label();
      subscriptionStatusLabel = new Label();
      subscriptionRenewalHyperLabel = new TalreLio.WinForms.Controls.HyperLabel();
      extendButton = new Infragistics.Win.Misc.UltraButton();
      checkForUpdatesButton = new Infragistics.Win.Misc.UltraButton();
      licenseGroupBox.SuspendLayout();
      SuspendLayout();
      okButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      okButton.Appearance = new Infragistics.Win.Appearance();
      okButton.DialogResult = DialogResult.OK;
      okButton.Location = new Point(390, 257);
      okButton.Size = new Size(74, 25);
      okButton.TabIndex = 1;
      okButton.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.OkButtonText);
      okButton.Click += OnOkButtonClick;
      productNameLabel.AutoSize = true;
      productNameLabel.Font = new Font("Tahoma", (float )(8.25));
      productNameLabel.Location = new Point(108, 12);
      productNameLabel.Size = new Size(66, 17);
      productNameLabel.TabIndex = 6;
      versionLabel.AutoSize = true;
      versionLabel.Location = new Point(108, 29);
      versionLabel.Size = new Size(161, 17);
      versionLabel.TabIndex = 7;
      sdkVersionLabel.AutoSize = true;
      sdkVersionLabel.Location = new Point(108, 46);
      sdkVersionLabel.Size = new Size(161, 17);
      sdkVersionLabel.TabIndex = 7;
      copyrightLabel.AutoSize = true;
      copyrightLabel.Location = new Point(108, 63);
      copyrightLabel.Size = new Size(334, 17);
      copyrightLabel.TabIndex = 8;
      object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
      copyrightLabel.Text = ((AssemblyCopyrightAttribute)customAttributes[0]).Copyright;
      webLabel.AutoSize = true;
      webLabel.Location = new Point(108, 93);
      webLabel.Size = new Size(48, 17);
      webLabel.TabIndex = 9;
      webLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.WebLabelText);
      supportLabel.AutoSize = true;
      supportLabel.Location = new Point(108, 110);
      supportLabel.Size = new Size(47, 17);
      supportLabel.TabIndex = 10;
      supportLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SupportLabelText);
      webLinkLabel.AutoSize = true;
      webLinkLabel.Location = new Point(166, 93);
      webLinkLabel.Size = new Size(132, 17);
      webLinkLabel.TabIndex = 12;
      webLinkLabel.TabStop = true;
      webLinkLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.WebAddress);
      toolTip.SetToolTip(webLinkLabel, VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.WebAddress));
      webLinkLabel.LinkClicked += OnWebLinkClicked;
      supportLinkLabel.AutoSize = true;
      supportLinkLabel.Location = new Point(166, 110);
      supportLinkLabel.Size = new Size(119, 17);
      supportLinkLabel.TabIndex = 13;
      supportLinkLabel.TabStop = true;
      supportLinkLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SupportAddress);
      toolTip.SetToolTip(supportLinkLabel, VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SupportToolTip));
      supportLinkLabel.LinkClicked += OnSupportLinkClicked;
      separatorLabel.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
      separatorLabel.BorderStyle = BorderStyle.Fixed3D;
      separatorLabel.Location = new Point(6, 247);
      separatorLabel.Size = new Size(460, 2);
      separatorLabel.TabIndex = 18;
      licenseGroupBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
                  | AnchorStyles.Left) 
                  | AnchorStyles.Right));
      licenseGroupBox.Controls.Add(licenseTypeHyperLabel);
      licenseGroupBox.Controls.Add(licenseTypeLabel);
      licenseGroupBox.Controls.Add(trialNoticeLabel);
      licenseGroupBox.Controls.Add(serialCodeLabel);
      licenseGroupBox.Controls.Add(serialCodeCaptionLabel);
      licenseGroupBox.Controls.Add(licenseeLabel);
      licenseGroupBox.Controls.Add(licenseInfoLabel);
      licenseGroupBox.Location = new Point(108, 143);
      licenseGroupBox.Size = new Size(358, 96);
      licenseGroupBox.TabIndex = 21;
      licenseGroupBox.TabStop = false;
      licenseTypeHyperLabel.BackColor = SystemColors.Control;
      licenseTypeHyperLabel.BorderStyle = BorderStyle.None;
      licenseTypeHyperLabel.DefaultFontName = "Arial";
      licenseTypeHyperLabel.DefaultFontSize = (float )(8.25);
      licenseTypeHyperLabel.EnableAnchors = true;
      licenseTypeHyperLabel.EnableScroll = false;
      licenseTypeHyperLabel.EnableTooltips = true;
      licenseTypeHyperLabel.Html = ((string)(null));
      licenseTypeHyperLabel.Location = new Point(118, 60);
      licenseTypeHyperLabel.Size = new Size(230, 30);
      licenseTypeHyperLabel.TabIndex = 26;
      licenseTypeHyperLabel.UseGdiPlus = false;
      licenseTypeLabel.AutoSize = true;
      licenseTypeLabel.Location = new Point(8, 64);
      licenseTypeLabel.Size = new Size(70, 17);
      licenseTypeLabel.TabIndex = 25;
      licenseTypeLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicenseTypeLabelText);
      trialNoticeLabel.Location = new Point(8, 54);
      trialNoticeLabel.Size = new Size(296, 32);
      trialNoticeLabel.TabIndex = 24;
      trialNoticeLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.TrialNoticeText);
      serialCodeLabel.AutoSize = true;
      serialCodeLabel.Location = new Point(120, 44);
      serialCodeLabel.Size = new Size(51, 17);
      serialCodeLabel.TabIndex = 23;
      serialCodeLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SerialCodeDefaultText);
      serialCodeCaptionLabel.AutoSize = true;
      serialCodeCaptionLabel.Location = new Point(8, 44);
      serialCodeCaptionLabel.Size = new Size(78, 17);
      serialCodeCaptionLabel.TabIndex = 22;
      serialCodeCaptionLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SerialCodeLabelText);
      licenseeLabel.AutoSize = true;
      licenseeLabel.Location = new Point(120, 24);
      licenseeLabel.Size = new Size(99, 17);
      licenseeLabel.TabIndex = 20;
      licenseeLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicenseeDefaultText);
      licenseInfoLabel.Location = new Point(8, 24);
      licenseInfoLabel.Size = new Size(340, 44);
      licenseInfoLabel.TabIndex = 18;
      licenseInfoLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicensedToLabelText);
      subscriptionHeaderLabel.AutoSize = true;
      subscriptionHeaderLabel.Location = new Point(108, 250);
      subscriptionHeaderLabel.TabIndex = 30;
      subscriptionHeaderLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SubscriptionHeaderText);
      subscriptionHeaderLabel.Visible = false;
      subscriptionStatusLabel.AutoSize = true;
      subscriptionStatusLabel.Size = new Size(181, 22);
      subscriptionStatusLabel.TabIndex = 31;
      subscriptionStatusLabel.Font = new Font(subscriptionStatusLabel.Font, FontStyle.Bold);
      subscriptionStatusLabel.Location = new Point(107, 280);
      subscriptionStatusLabel.ForeColor = Color.Red;
      subscriptionStatusLabel.Text = "";
      subscriptionStatusLabel.Visible = false;
      subscriptionRenewalHyperLabel.BackColor = SystemColors.Control;
      subscriptionRenewalHyperLabel.BorderStyle = BorderStyle.None;
      subscriptionRenewalHyperLabel.DefaultFontName = subscriptionStatusLabel.Font.Name;
      subscriptionRenewalHyperLabel.DefaultFontSize = (float )(8.25);
      subscriptionRenewalHyperLabel.EnableAnchors = true;
      subscriptionRenewalHyperLabel.EnableScroll = false;
      subscriptionRenewalHyperLabel.EnableTooltips = true;
      TalreLio.WinForms.Controls.HyperLabel hyperLabel = subscriptionRenewalHyperLabel;
      CultureInfo culture = CultureInfo.CurrentCulture;
      string format = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SubscriptionRenewalHtmlFormat);
      object[] args = new object[1];
      args[0] = stringRegistryValue;
      hyperLabel.Html = string.Format(culture, format, args);
      subscriptionRenewalHyperLabel.Location = new Point(107, 295);
      subscriptionRenewalHyperLabel.Size = new Size(330, 30);
      subscriptionRenewalHyperLabel.TabIndex = 32;
      subscriptionRenewalHyperLabel.UseGdiPlus = false;
      subscriptionRenewalHyperLabel.Visible = false;
      extendButton.Appearance = new Infragistics.Win.Appearance();
      extendButton.Location = new Point(390, 252);
      extendButton.Name = "ExtendButton";
      extendButton.Size = new Size(74, 25);
      extendButton.TabIndex = 33;
      extendButton.Click += OnExtendClick;
      Infragistics.Win.Misc.UltraButton uButton = extendButton;
      CultureInfo culture1 = CultureInfo.CurrentCulture;
      string format1 = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ExtendUrlFormat);
      object[] args1 = new object[1];
      args1[0] = stringRegistryValue;
      uButton.Tag = string.Format(culture1, format1, args1);
      extendButton.Text = "E&xtend...";
      extendButton.Visible = false;
      logoPictureBox.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
      logoPictureBox.Location = new Point(6, 6);
      logoPictureBox.Size = new Size(95, 232);
      logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
      logoPictureBox.TabIndex = 5;
      logoPictureBox.TabStop = false;
      checkForUpdatesButton.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
      checkForUpdatesButton.Location = new Point(6, 257);
      checkForUpdatesButton.Size = new Size(104, 25);
      checkForUpdatesButton.TabIndex = 1;
      checkForUpdatesButton.Tag = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckForUpdatesUrl);
      checkForUpdatesButton.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckForUpdatesText);
      checkForUpdatesButton.Click += OnCheckForUpdatesClick;
      enterSerialButton.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
      enterSerialButton.Appearance = new Infragistics.Win.Appearance();
      enterSerialButton.AutoSize = true;
      enterSerialButton.Location = new Point(118, 257);
      enterSerialButton.Size = new Size(86, 25);
      enterSerialButton.TabIndex = 24;
      enterSerialButton.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.EnterSerialButtonText);
      enterSerialButton.Click += OnEnterSerialClick;
      AcceptButton = okButton;
      CancelButton = okButton;
      ClientSize = new Size(470, 292);
      Controls.Add(enterSerialButton);
      Controls.Add(checkForUpdatesButton);
      Controls.Add(licenseGroupBox);
      Controls.Add(supportLinkLabel);
      Controls.Add(webLinkLabel);
      Controls.Add(copyrightLabel);
      Controls.Add(versionLabel);
      Controls.Add(sdkVersionLabel);
      Controls.Add(productNameLabel);
      Controls.Add(supportLabel);
      Controls.Add(webLabel);
      Controls.Add(separatorLabel);
      Controls.Add(logoPictureBox);
      Controls.Add(okButton);
      Controls.Add(subscriptionHeaderLabel);
      Controls.Add(subscriptionStatusLabel);
      Controls.Add(subscriptionRenewalHyperLabel);
      Controls.Add(extendButton);
      Font = new Font("Tahoma", (float )(8.25));
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = string.Concat(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.AboutTitlePrefix), TalreLio.CodeItRight.Gui.Utils.RefactorDialogUtility.GetOfficialName());
      licenseGroupBox.ResumeLayout(false);
      ResumeLayout(false);
    }
    /// <summary>
    /// The OK button is also the form's AcceptButton and CancelButton, so Enter and Escape end up
    /// here as well.
    /// </summary>
    private void  OnOkButtonClick(object sender, EventArgs e)
    {
      Close();
    }
    /// <summary>
    /// Opens the link label's own text through the shell; a failure is only logged and the user
    /// sees nothing.
    /// </summary>
    private void  OnWebLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        ProcessStartInfo processStartInfo = new ProcessStartInfo();
        processStartInfo.UseShellExecute = true;
        processStartInfo.FileName = ((LinkLabel)sender).Text;
        processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
        Process process = Process.Start(processStartInfo);
      }
      catch (System.Exception ex)
      {
        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        handledExceptionService.LogExceptionHandler(ex);
      }
    }
    /// <summary>
    /// Prepends a prefix to the label text before starting it. A Win32Exception, which the shell
    /// raises when it cannot start the target, is logged and also shown in a message box; any other
    /// exception is only logged.
    /// </summary>
    private void  OnSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        ProcessStartInfo processStartInfo = new ProcessStartInfo();
        processStartInfo.UseShellExecute = true;
        processStartInfo.FileName = string.Concat(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SupportLinkPrefix), ((LinkLabel)sender).Text);
        processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
        Process process = Process.Start(processStartInfo);
      }
      catch (System.ComponentModel.Win32Exception ex)
      {
        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        handledExceptionService.LogExceptionHandler(ex);
        System.Windows.Forms.DialogResult dialogResult = MessageBox.Show(this, VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SupportLinkErrorMessage), TalreLio.CodeItRight.Gui.Utils.RefactorDialogUtility.GetOfficialName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      catch (System.Exception ex)
      {
        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        handledExceptionService.LogExceptionHandler(ex);
      }
    }
    private void  OnCheckForUpdatesClick(object sender, EventArgs e)
    {
      try
      {
        ProcessStartInfo processStartInfo = new ProcessStartInfo();
        processStartInfo.UseShellExecute = true;
        // The target is the Tag set in InitializeComponent, not the button caption.
        processStartInfo.FileName = ((Control)sender).Tag.ToString();
        processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
        Process process = Process.Start(processStartInfo);
      }
      catch (System.Exception ex)
      {
        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        handledExceptionService.LogExceptionHandler(ex);
      }
    }
    /// <summary>
    /// The dialog's result is ignored. Afterwards, the About form closes only if
    /// ConfigurationCache.CanConnect returns without throwing; a FileNotFoundException leaves the
    /// form open without any message, and other exceptions are reported.
    /// </summary>
    private void  OnEnterSerialClick(object sender, EventArgs e)
    {
      using (RefactorDialog dialog = new RefactorDialog())
      {
        DialogResult dialogResult = dialog.ShowDialog(this);
        try
        {
          ConfigurationCache.CanConnect();
          Close();
        }
        catch (FileNotFoundException)
        {
        }
        catch (Exception ex)
        {
          IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
          handledExceptionService.HandledExceptionHandler(ex);
        }
      }
    }
    private void  OnExtendClick(object sender, EventArgs e)
    {
      try
      {
        ProcessStartInfo processStartInfo = new ProcessStartInfo();
        processStartInfo.UseShellExecute = true;
        // The Tag was formatted in InitializeComponent with the serial code read at that time.
        processStartInfo.FileName = ((Control)sender).Tag.ToString();
        processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
        Process process = Process.Start(processStartInfo);
      }
      catch (System.Exception ex)
      {
        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        handledExceptionService.LogExceptionHandler(ex);
      }
    }
    private void  OnTimerTick(object sender, EventArgs e)
    {
      // Stopping first keeps the one-second interval from firing again while the request is being
      // set up.
      subscriptionTimer.Stop();
      RequestSubscriptionExpirationDate();
    }
    /// <summary>
    /// Does nothing unless the mode is Subscription and IsAdmin returns true. The group box loses
    /// its Bottom anchor so it does not stretch when the form is made taller. The logo is swapped
    /// for a taller image, and the status label is placed 4 pixels below the header. The timer is
    /// started whether or not a cached date is shown.
    /// </summary>
    private void  SetupSubscriptionInfo()
    {
      if (licenseMode == LicenseMode.Subscription) {
        if (!TalreLio.Core.Constants.Property.IsAdmin())
          return ;
        licenseGroupBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                    | AnchorStyles.Right)));
        subscriptionHeaderLabel.Visible = true;
        subscriptionStatusLabel.Visible = true;
        subscriptionRenewalHyperLabel.Visible = true;
        extendButton.Visible = true;
        int dPI = TalreLio.Core.Win32.GuiHelper.GetDPI();
        if (dPI > 96) {
          ClientSize = new Size(529, 375);
          okButton.Location = new Point(450, 340);
          separatorLabel.Location = new Point(6, 330);
          enterSerialButton.Location = new Point(6, 340);
          extendButton.Location = new Point(450, 270);
        }
        else {
          ClientSize = new Size(470, 367);
          okButton.Location = new Point(390, 332);
          separatorLabel.Location = new Point(6, 322);
          enterSerialButton.Location = new Point(6, 332);
        }
        ResourceManager resources2 = new ResourceManager(typeof(AboutForm));
        logoPictureBox.Image = ((Image)(resources2.GetObject("pictureBox1.Image2")));
        logoPictureBox.Size = new Size(logoPictureBox.Width, 307);
        subscriptionStatusLabel.Location = new Point(subscriptionStatusLabel.Left, subscriptionHeaderLabel.Top + subscriptionHeaderLabel.Height + 4);
        // The value read here is the one that ShowSubscriptionExpirationDate writes with
        // DateTime.ToString. A value that fails to parse leaves the status label blank and red
        // until the reply arrives.
        string stringRegistryValue = TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue("SubscriptionExpirationDate", string.Empty);
        if (stringRegistryValue != null && stringRegistryValue.Length > 0) {
          DateTime dateTime = DateTime.MinValue;
          if (TryParseStoredDate(stringRegistryValue, out dateTime))
            ShowExpirationDate(dateTime);
        }
        else {
          subscriptionStatusLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.CheckingSubscriptionText);
          subscriptionStatusLabel.ForeColor = SystemColors.ControlText;
        }
        subscriptionTimer.Start();
      }
    }
    /// <summary>
    /// Application.DoEvents lets pending UI messages, such as painting, run before the request is
    /// built. The log line replaces the serial code with asterisks, while the request itself
    /// carries productId, the trimmed serial and a value from NativeMethods computed over the first
    /// two, joined by bars and sent as UTF-8 bytes. The proxy object is passed as the async state
    /// so the callback can end the call.
    /// </summary>
    private void  RequestSubscriptionExpirationDate()
    {
      Application.DoEvents();
      string productId = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.ProductId);
      string text = TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SerialCodeKey), string.Empty);
      if (text == null || text.Trim().Length == 0) {
        text = TalreLio.Core.Utils.RegistryAccess.GetGlobalStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SerialCodeKey), string.Empty);
      }
      IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
      TalreLio.CodeItRight.WS.Subscriptions.Subscriptions ws;
      string[] logParts = new string[5];
      logParts[0] = "Run WS BeginGetSubscriptionExpirationDate with params: \"";
      logParts[1] = productId;
      logParts[2] = "|";
      logParts[3] = "***";
      logParts[4] = "\"";
      handledExceptionService.LogHandler(string.Concat(logParts));
      ws = new TalreLio.CodeItRight.WS.Subscriptions.Subscriptions();
      ws.Proxy = TalreLio.Core.Utils.ProxyHelper.GetProxy();
      Encoding encoding = Encoding.UTF8;
      string[] requestParts = new string[5];
      requestParts[0] = productId;
      requestParts[1] = "|";
      requestParts[2] = text.Trim();
      requestParts[3] = "|";
      requestParts[4] = NativeMethods.GetNativeLastMessage(string.Concat(productId, "|", text.Trim()));
      IAsyncResult iAsyncResult = ws.BeginGetSubscriptionExpirationDate(encoding.GetBytes(string.Concat(requestParts)), OnSubscriptionExpirationDateReceived, ws);
    }
    /// <summary>
    /// Runs on the thread that completes the asynchronous call, not on the UI thread. When the call
    /// throws, the exception is logged and null is passed on so the status falls back to the
    /// unknown message.
    /// </summary>
    private void  OnSubscriptionExpirationDateReceived(IAsyncResult result)
    {
      if (result != null) {
        if (result.IsCompleted) {
          TalreLio.CodeItRight.WS.Subscriptions.Subscriptions proxyObject = result.AsyncState as TalreLio.CodeItRight.WS.Subscriptions.Subscriptions;
          proxyObject.Proxy = TalreLio.Core.Utils.ProxyHelper.GetProxy();
          if (proxyObject != null) {
            try
            {
              string text = proxyObject.EndCheckSubscription(result);
              ExpirationDateCallback callback = new ExpirationDateCallback(ShowSubscriptionExpirationDate);
              callback.Invoke(text);
            }
            catch (System.Exception exception)
            {
              IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
              handledExceptionService.LogExceptionHandler(exception);
              ShowSubscriptionExpirationDate(null);
            }
          }
        }
      }
    }
    /// <summary>
    /// When called off the UI thread, it calls itself again through Invoke and waits for that call
    /// to finish. Only a non-empty reply in the exact yyyyMMdd format counts as a date; anything
    /// else shows the unknown message. A parsed date is cached in the registry in current-culture
    /// text, which TryParseStoredDate reads back the next time the form opens.
    /// </summary>
    private void  ShowSubscriptionExpirationDate(string date)
    {
      if (InvokeRequired) {
        AboutForm form = this;
        ExpirationDateCallback callback = new ExpirationDateCallback(ShowSubscriptionExpirationDate);
        object[] invokeArgs = new object[1];
        invokeArgs[0] = date;
        object invokeResult = form.Invoke(callback, invokeArgs);
        return ;
      }
      bool flag = false;
      if (date != null) {
        if (date.Length > 0) {
          DateTime dateTime;
          if (TryParseServiceDate(date ,out dateTime)) {
            flag = true;
            ShowExpirationDate(dateTime);
            TalreLio.Core.Utils.RegistryAccess.SetStringRegistryValue("SubscriptionExpirationDate", dateTime.ToString());
          }
        }
      }
      if (!flag) {
        ShowSubscriptionUnknown();
      }
    }
    /// <summary>
    /// Turning off AutoSize gives the label a fixed box so that the longer message wraps; at high
    /// DPI the renewal label is moved down to clear the taller box.
    /// </summary>
    private void  ShowSubscriptionUnknown()
    {
      subscriptionStatusLabel.AutoSize = false;
      int dPI = TalreLio.Core.Win32.GuiHelper.GetDPI();
      if (dPI > 96) {
        subscriptionStatusLabel.Size = new Size(335, 38);
        subscriptionRenewalHyperLabel.Location = new Point(107, 305);
      }
      else 
      {
        subscriptionStatusLabel.Size = new Size(275, 32);
      }
      subscriptionStatusLabel.Text = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SubscriptionUnknownMessage);
      subscriptionStatusLabel.ForeColor = Color.Red;
    }
    private void  ShowExpirationDate(DateTime date)
    {
      // The comparison is strict and includes the time of day. A parsed date carries midnight, so
      // on the expiry day itself the status already reads as expired.
      if (date > DateTime.Now) {
        subscriptionStatusLabel.Text = string.Concat(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SubscriptionActivePrefix), date.ToShortDateString());
        subscriptionStatusLabel.ForeColor = SystemColors.ControlText;
      }
      else 
      {
        subscriptionStatusLabel.Text = string.Concat(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SubscriptionExpiredPrefix), date.ToShortDateString());
        subscriptionStatusLabel.ForeColor = Color.Red;
      }
    }
    /// <summary>
    /// Parses with the current culture, to match the DateTime.ToString text written in
    /// ShowSubscriptionExpirationDate; any exception gives false and leaves dateTime at MinValue.
    /// </summary>
    private bool  TryParseStoredDate(string date, out DateTime dateTime)
    {
      dateTime = DateTime.MinValue;
      try
      {
        dateTime = DateTime.Parse(date, CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None);
        return true;
      }
      catch (System.Exception)
      {
      }
      return false;
    }
    private bool  TryParseServiceDate(string date, out DateTime dateTime)
    {
      dateTime = DateTime.MinValue;
      try
      {
        // Accepts only the eight-digit year, month, day form; any other shape throws and gives
        // false.
        dateTime = DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None);
        return true;
      }
      catch (System.Exception)
      {
      }
      return false;
    }
    /// <summary>
    /// Shared by the direct call in OnSubscriptionExpirationDateReceived and by the Invoke
    /// marshalling in ShowSubscriptionExpirationDate.
    /// </summary>
    private delegate void  ExpirationDateCallback(string date);
    private enum LicenseMode
    {
      None,
      Trial,
      Subscription
    }
  }
}
