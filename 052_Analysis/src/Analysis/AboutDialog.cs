using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeItRight.Gui.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;

namespace Analysis
{
	/// <summary>
	/// Pressing Escape or OK dismisses the form, because buttonOk is the CancelButton and carries
	/// DialogResult.OK.
	/// </summary>
	internal sealed class AboutDialog : Form
	{
		private Label labelProductName;

		private Label labelVersion;

		private Label labelCopyright;

		private Label labelHomepage;

		private Label labelSupport;

		private LinkLabel linkLabelHomepage;

		private LinkLabel linkLabelSupport;

		private Label labelSeparator;

		private GroupBox groupBoxApi;

		private Label labelStatus;

		private PictureBox pictureBoxLogo;

		private ToolTip toolTip;

		private IContainer components;

		private UltraButton buttonVersionInfo;

		private UltraButton buttonOk;

		private Label labelApiInfo;

		private UltraButton buttonLicense;

		public AboutDialog()
		{
			// This call must come first, because the lines after it set Text on labels that it
			// creates.
			InitializeComponent();
			string text = VersionInfo.BuildVersionString();
			labelVersion.Text = string.Format(ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodeItRightLocalization.License), text);
			try
			{
				// CheckReady runs before the cached count is read. If this block fails, the status
				// text is not set, so the label keeps the empty string it was given in
				// InitializeComponent.
				OptionStore.CheckReady();
				int num = OptionStore.ReadCachedCount();
				Label label = labelStatus;
				object[] args = new object[1]
				{
					num.ToString(CultureInfo.CurrentCulture)
				};
				label.Text = string.Format(CultureInfo.CurrentCulture, ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodeItRightLocalization.Version), args);
			}
			catch (FileNotFoundException)
			{
				// On a FileNotFoundException the label moves up from (12,20) to (12,24) and shows
				// the not-found message in bold in place of the count.
				labelStatus.Location = new Point(12, 24);
				labelStatus.Text = ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodeItRightLocalization.VersionErrorNotFound);
				labelStatus.Font = new Font(labelStatus.Font.FontFamily, labelStatus.Font.Size, FontStyle.Bold);
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
			}
			// Above 96 DPI, the client area grows from 445 to 507 wide and the API label from 296
			// to 320 wide. Both keep their original heights.
			if (GuiHelper.GetDPI() > 96)
			{
				base.ClientSize = new Size(507, 292);
				labelApiInfo.Size = new Size(320, 52);
			}
		}

		private void InitializeComponent()
		{
			components = new Container();
			ResourceManager resources = new ResourceManager(typeof(AboutForm2));
			buttonOk = new UltraButton();
			labelProductName = new Label();
			labelVersion = new Label();
			labelCopyright = new Label();
			labelHomepage = new Label();
			labelSupport = new Label();
			linkLabelHomepage = new LinkLabel();
			linkLabelSupport = new LinkLabel();
			labelSeparator = new Label();
			groupBoxApi = new GroupBox();
			labelApiInfo = new Label();
			labelStatus = new Label();
			pictureBoxLogo = new PictureBox();
			toolTip = new ToolTip(components);
			buttonVersionInfo = new UltraButton();
			buttonLicense = new UltraButton();
			this.groupBoxApi.SuspendLayout();
			base.SuspendLayout();
			this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOk.DialogResult = DialogResult.OK;
			this.buttonOk.Location = new Point(364, 260);
			this.buttonOk.Size = new Size(74, 25);
			this.buttonOk.TabIndex = 3;
			this.buttonOk.Text = resources.GetString("buttonOk.Text");
			this.buttonOk.Click += buttonOk_Click;
			this.labelProductName.AutoSize = true;
			this.labelProductName.Location = new Point(108, 12);
			this.labelProductName.Size = new Size(163, 17);
			this.labelProductName.TabIndex = 6;
			this.labelProductName.Text = RefactorDialogUtility.GetOfficialName();
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new Point(108, 29);
			this.labelVersion.Size = new Size(201, 17);
			this.labelVersion.TabIndex = 7;
			this.labelCopyright.AutoSize = true;
			this.labelCopyright.Location = new Point(108, 46);
			this.labelCopyright.Size = new Size(259, 17);
			this.labelCopyright.TabIndex = 8;
			object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), inherit: false);
			this.labelCopyright.Text = ((AssemblyCopyrightAttribute)customAttributes[0]).Copyright;
			this.labelHomepage.AutoSize = true;
			this.labelHomepage.Location = new Point(108, 85);
			this.labelHomepage.Size = new Size(60, 17);
			this.labelHomepage.TabIndex = 9;
			this.labelHomepage.Text = ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodeItRightLocalization.Homepage);
			this.labelSupport.AutoSize = true;
			this.labelSupport.Location = new Point(108, 102);
			this.labelSupport.Size = new Size(59, 17);
			this.labelSupport.TabIndex = 10;
			this.labelSupport.Text = ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodeItRightLocalization.Support);
			this.linkLabelHomepage.AutoSize = true;
			this.linkLabelHomepage.Location = new Point(166, 85);
			this.linkLabelHomepage.Size = new Size(179, 17);
			this.linkLabelHomepage.TabIndex = 4;
			this.linkLabelHomepage.TabStop = true;
			this.toolTip.SetToolTip(this.linkLabelHomepage, "http://www.talrelio.com/");
			this.linkLabelHomepage.Text = "http://www.talrelio.com/";
			this.linkLabelHomepage.LinkClicked += linkLabelHomepage_LinkClicked;
			this.linkLabelSupport.AutoSize = true;
			this.linkLabelSupport.Location = new Point(166, 102);
			this.linkLabelSupport.Size = new Size(162, 17);
			this.linkLabelSupport.TabIndex = 5;
			this.linkLabelSupport.TabStop = true;
			this.toolTip.SetToolTip(this.linkLabelSupport, ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodeItRightLocalization.ForumPageOpenTooltip));
			this.linkLabelSupport.Text = "http://support.talrelio.com";
			this.linkLabelSupport.LinkClicked += linkLabelSupport_LinkClicked;
			this.labelSeparator.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.labelSeparator.BorderStyle = BorderStyle.Fixed3D;
			this.labelSeparator.Location = new Point(6, 247);
			this.labelSeparator.Size = new Size(432, 2);
			this.labelSeparator.TabIndex = 18;
			this.groupBoxApi.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			this.groupBoxApi.Controls.Add(this.labelApiInfo);
			this.groupBoxApi.Controls.Add(this.labelStatus);
			this.groupBoxApi.Location = new Point(108, 130);
			this.groupBoxApi.Size = new Size(331, 108);
			this.groupBoxApi.TabIndex = 21;
			this.groupBoxApi.TabStop = false;
			this.groupBoxApi.Text = string.Format("{0} API", "CodeIt.Right");
			this.labelApiInfo.Location = new Point(12, 54);
			this.labelApiInfo.Size = new Size(296, 52);
			this.labelApiInfo.TabIndex = 24;
			this.labelApiInfo.Text = ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodeItRightLocalization.ApiInfos);
			this.labelStatus.Location = new Point(12, 20);
			this.labelStatus.Size = new Size(296, 32);
			this.labelStatus.TabIndex = 23;
			this.labelStatus.Text = string.Empty;
			this.pictureBoxLogo.Image = (Image)resources.GetObject("pictureBox1.Image");
			this.pictureBoxLogo.Location = new Point(6, 6);
			this.pictureBoxLogo.Size = new Size(95, 232);
			this.pictureBoxLogo.SizeMode = PictureBoxSizeMode.Zoom;
			this.pictureBoxLogo.TabIndex = 5;
			this.pictureBoxLogo.TabStop = false;
			this.buttonVersionInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonVersionInfo.Location = new Point(6, 260);
			this.buttonVersionInfo.Size = new Size(104, 25);
			this.buttonVersionInfo.TabIndex = 1;
			this.buttonVersionInfo.Text = ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodeItRightLocalization.VersionInfo);
			this.buttonVersionInfo.Tag = ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodeItRightLocalization.VersionInfoTooltip);
			this.buttonVersionInfo.Click += buttonVersionInfo_Click;
			this.buttonLicense.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonLicense.Location = new Point(118, 260);
			this.buttonLicense.Size = new Size(86, 25);
			this.buttonLicense.TabIndex = 2;
			this.buttonLicense.Text = ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodeItRightLocalization.License);
			this.buttonLicense.Click += buttonLicense_Click;
			base.CancelButton = this.buttonOk;
			base.ClientSize = new Size(445, 292);
			base.Controls.AddRange(new Control[13]
			{
				this.buttonLicense,
				this.buttonVersionInfo,
				this.groupBoxApi,
				this.linkLabelSupport,
				this.linkLabelHomepage,
				this.labelCopyright,
				this.labelVersion,
				this.labelProductName,
				this.labelSupport,
				this.labelHomepage,
				this.labelSeparator,
				this.pictureBoxLogo,
				this.buttonOk
			});
			base.Font = new Font("Tahoma", 8.25f);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MinimizeBox = false;
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			base.Text = RefactorDialogUtility.GetOfficialName();
			this.groupBoxApi.ResumeLayout(performLayout: false);
			base.ResumeLayout(performLayout: false);
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		private void linkLabelHomepage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				processStartInfo.UseShellExecute = true;
				// The link's own visible text is the shell target. With UseShellExecute the shell
				// picks the handler, and any failure is only logged.
				processStartInfo.FileName = ((LinkLabel)sender).Text;
				processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
				ProcessStartInfo startInfo = processStartInfo;
				Process.Start(startInfo);
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(ex);
			}
		}

		private void linkLabelSupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				processStartInfo.UseShellExecute = true;
				// The target is the product name, then a space, then the link text.
				processStartInfo.FileName = RefactorDialogUtility.GetProductName() + " " + ((LinkLabel)sender).Text;
				processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
				ProcessStartInfo startInfo = processStartInfo;
				Process.Start(startInfo);
			}
			catch (Win32Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(ex);
				MessageBox.Show(this, ConfigurationManager.GetInstance().LocalizationResourceManager.GetString(ResourcesCodePilotError.ErrorLinkOpen), RefactorDialogUtility.GetOfficialName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			catch (Exception ex2)
			{
				IHandledExceptionService handledExceptionService2 = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService2.LogExceptionHandler(ex2);
			}
		}

		private void buttonVersionInfo_Click(object sender, EventArgs e)
		{
			try
			{
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				processStartInfo.UseShellExecute = true;
				// Tag was set in InitializeComponent to a localized string, and that string is
				// what gets opened.
				processStartInfo.FileName = ((Control)sender).Tag.ToString();
				processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
				ProcessStartInfo startInfo = processStartInfo;
				Process.Start(startInfo);
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(ex);
			}
		}

		private void buttonLicense_Click(object sender, EventArgs e)
		{
			RefactorDialog dialog = new RefactorDialog();
			try
			{
				dialog.ShowDialog(this);
				try
				{
					// If CanConnect returns normally, the about box closes. A
					// FileNotFoundException keeps it open silently, and other errors go to the
					// handler while the box stays open.
					ConfigurationCache.CanConnect();
					base.Close();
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
			finally
			{
				// The finally block disposes the license dialog even if ShowDialog throws.
				if (dialog != null)
				{
					dialog.Dispose();
				}
			}
		}
	}
}
