/*
 * Shows a dialog that checks for a newer release, or presents one already found, and lets the user
 * download it, skip it or be reminded later. The first constructor defers the check to a one-shot
 * timer whose Tick handler calls the web service asynchronously. It then pumps messages until
 * pu_CheckVersionCompleted sets updateCheckFinished, and parses the returned XML into newVersion.
 * The second constructor receives the update directly. Both paths navigate the browser to
 * about:blank, and WebBrowser_DocumentCompleted then writes the release details and enables the
 * action buttons. ThereAreNoUpdates instead turns the dialog into a close-only notice.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Workspace.Controls;
using TalreLio.Core;
using TalreLio.Update.WebReferences;
using System.Xml;
using App.Singletons;

namespace TalreLio.Update.Gui
{
	public sealed class ProductUpdateForm : XPStyleForm
	{
		/// <summary>
		/// Text that ThereAreNoUpdates puts in the new-version label.
		/// </summary>
		private const string NoUpdates = "There are no updates available.";
		private Panel bottomPanel;
        private System.Windows.Forms.Button downloadButton;
        private Button skipThisVersionButton;
        private Button cancelButton;
        private Button remindLaterButton;
        private Label bottomDividerLabel;
        private ToolTip toolTip;
        private BorderedWebBrowser webBrowser;
        private Label whatsNewLabel;
        private Label currentVersionLabel;
        private Label newVersionLabel;
        private Label currentVersionInfoLabel;
        private Label newVersionInfoLabel;
        private Label productLabel;
        private PictureBox productPictureBox;
		private LoadingCircle loadingCircle1;
        private Timer updateCheckAsyncTimer;
        private Panel webBrowserTopPanel;
        private System.Windows.Forms.CheckBox dontCheckForUpdatesCheckBox;

        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Pipe-separated string. Its first segment is shown as the current version and compared
		/// against the offered one, and the whole string is sent to the service as bytes.
		/// </summary>
		private string wsParameters;
		/// <summary>
		/// Set by pu_CheckVersionCompleted and polled by the Tick loop; it is never reset, so each
		/// form performs at most one check.
		/// </summary>
		private bool updateCheckFinished;
        /// <summary>
        /// Filled by the second constructor or by the completion handler; only its UpdateXml is
        /// parsed, in the Tick handler.
        /// </summary>
        private Update.WebReferences.Update webRefUpdate;
        /// <summary>
        /// The update on offer. DocumentCompleted writes its UpdateDetails and the Download button
        /// reads its DownloadUrl, so it must be set before either runs.
        /// </summary>
        private NewVersionUpdate newVersion;
        /// <summary>
        /// Set just before each navigation to about:blank so DocumentCompleted performs a single
        /// complete refresh and then clears it.
        /// </summary>
        private bool navigateToEmptyPage;

		/// <summary>
		/// Starts in a waiting state, with the spinner running and every action button disabled,
		/// and leaves the network check to the timer so the constructor returns quickly.
		/// </summary>
		public ProductUpdateForm(string wsParameters, System.Drawing.Icon appIcon, bool dontCheckForUpdates)
		{
			this.wsParameters = wsParameters;
			InitializeComponent();

			if (appIcon != null)
			{
				Icon = appIcon;
			}
			
			webBrowser.Visible = false;

			// For example, "1.2.3|abc" yields "1.2.3"; a string with no '|' is used whole.
			string date = wsParameters.Split('|')[0];
			Text = Constants.ApplicationShortName + " - " + Text;
			productLabel.Text = Constants.ApplicationShortName + " Update";
			currentVersionInfoLabel.Text = date;
			newVersionInfoLabel.Visible = false;
			loadingCircle1.Active = true;

			downloadButton.Enabled = false;
			skipThisVersionButton.Enabled = false;
			remindLaterButton.Enabled = false;
            webBrowserTopPanel.Visible = true;
            webBrowser.Visible = false;
            dontCheckForUpdatesCheckBox.Checked = dontCheckForUpdates;

			// Fires after 100 ms; the Tick handler disables and unhooks it, so the check runs
			// once.
			updateCheckAsyncTimer = new Timer();
			updateCheckAsyncTimer.Tick += new EventHandler(UpdateCheckAsyncTimer_Tick);
			updateCheckAsyncTimer.Enabled = true;
			updateCheckAsyncTimer.Interval = 100;

            Application.DoEvents();
        }

		/// <summary>
		/// Used when the update is already known: no timer and no service call. The update argument
		/// must not be null because its VersionNumber is read below.
		/// </summary>
		public ProductUpdateForm(string wsParameters, NewVersionUpdate update, TalreLio.Update.WebReferences.Update updateData, 
            System.Drawing.Icon appIcon)
		{
			this.wsParameters = wsParameters;

			this.newVersion = update;
            this.webRefUpdate = updateData;

			InitializeComponent();

			if (appIcon != null)
			{
				Icon = appIcon;
			}

			string date = wsParameters.Split('|')[0];
			Text = Constants.ApplicationShortName + " - " + Text;
			productLabel.Text = Constants.ApplicationShortName + " Update";
			currentVersionInfoLabel.Text = date;
			webBrowserTopPanel.Visible = true;
			webBrowser.Visible = false;

			newVersionInfoLabel.Text = update.VersionNumber;
			loadingCircle1.Active = true;
			downloadButton.Enabled = false;
			skipThisVersionButton.Enabled = false;
			remindLaterButton.Enabled = false;

            // Only this path rescales the spinner for the display DPI.
            ScaleLoadingCircle();
            
            Application.DoEvents();

            try
            {
                // if webBrowser is not initialized then showed internet controls can crash the whole application
                navigateToEmptyPage = true;
                webBrowser.Navigate("about:blank");
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("ProductUpdateForm->ctor", ex);
            }
		}

        /// <summary>
        /// Read by the caller after the dialog closes; the checkbox only becomes visible once
        /// release details are shown.
        /// </summary>
        public bool DontCheckForUpdates
        {
            get { return dontCheckForUpdatesCheckBox.Checked; }
        }

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProductUpdateForm));
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.remindLaterButton = new System.Windows.Forms.Button();
			this.bottomDividerLabel = new System.Windows.Forms.Label();
			this.downloadButton = new System.Windows.Forms.Button();
			this.skipThisVersionButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.webBrowser = new BorderedWebBrowser();
			this.whatsNewLabel = new System.Windows.Forms.Label();
			this.currentVersionLabel = new System.Windows.Forms.Label();
			this.newVersionLabel = new System.Windows.Forms.Label();
			this.currentVersionInfoLabel = new System.Windows.Forms.Label();
			this.newVersionInfoLabel = new System.Windows.Forms.Label();
			this.productLabel = new System.Windows.Forms.Label();
			this.productPictureBox = new System.Windows.Forms.PictureBox();
			this.loadingCircle1 = new LoadingCircle();
			this.webBrowserTopPanel = new System.Windows.Forms.Panel();
            this.dontCheckForUpdatesCheckBox = new System.Windows.Forms.CheckBox();
			this.bottomPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.productPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// bottomPanel
			// 
			this.bottomPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.bottomPanel.Controls.Add(this.remindLaterButton);
			this.bottomPanel.Controls.Add(this.bottomDividerLabel);
			this.bottomPanel.Controls.Add(this.downloadButton);
			this.bottomPanel.Controls.Add(this.skipThisVersionButton);
			this.bottomPanel.Controls.Add(this.cancelButton);
            this.bottomPanel.Controls.Add(this.dontCheckForUpdatesCheckBox);
			this.bottomPanel.Location = new System.Drawing.Point(8, 372);
			this.bottomPanel.Name = "BottomPanel";
			this.bottomPanel.Size = new System.Drawing.Size(496, 56);
			this.bottomPanel.TabIndex = 0;
            this.dontCheckForUpdatesCheckBox.AutoSize = true;
            this.dontCheckForUpdatesCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom| System.Windows.Forms.AnchorStyles.Left)));
            this.dontCheckForUpdatesCheckBox.Location = new System.Drawing.Point(2, 13);
            this.dontCheckForUpdatesCheckBox.Name = "DontCheckForNewVersion";
            this.dontCheckForUpdatesCheckBox.Size = new System.Drawing.Size(175, 25);
            this.dontCheckForUpdatesCheckBox.TabIndex = 6;
            this.dontCheckForUpdatesCheckBox.Text = "Never check for updates";
            this.dontCheckForUpdatesCheckBox.Visible = false;
			// 
			// remindLaterButton
			// 
			this.remindLaterButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.remindLaterButton.Location = new System.Drawing.Point(391, 16);
			this.remindLaterButton.Name = "RemindLaterButton";
			this.remindLaterButton.Size = new System.Drawing.Size(105, 25);
			this.remindLaterButton.TabIndex = 23;
			this.remindLaterButton.Text = "&Remind Me Later";
			this.remindLaterButton.Click += new EventHandler(RemindLaterButton_Click);			
			// 
			// bottomDividerLabel
			// 
			this.bottomDividerLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.bottomDividerLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.bottomDividerLabel.Location = new System.Drawing.Point(0, 0);
			this.bottomDividerLabel.Name = "BottomDivider";
			this.bottomDividerLabel.Size = new System.Drawing.Size(496, 1);
			this.bottomDividerLabel.TabIndex = 24;
			// 
			// downloadButton
			// 
			this.downloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.downloadButton.Location = new System.Drawing.Point(189, 16);
			this.downloadButton.Name = "DownloadButton";
			this.downloadButton.Size = new System.Drawing.Size(80, 25);
			this.downloadButton.TabIndex = 7;
			this.downloadButton.Text = "&Download";
			this.downloadButton.Click += new EventHandler(DownloadButton_Click);
            // 
			// skipThisVersionButton
			// 
			this.skipThisVersionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.skipThisVersionButton.Location = new System.Drawing.Point(271, 16);
			this.skipThisVersionButton.Name = "SkipThisVersionButton";
			this.skipThisVersionButton.Size = new System.Drawing.Size(118, 25);
			this.skipThisVersionButton.TabIndex = 8;
			this.skipThisVersionButton.Text = "&Skip This Version";
			this.skipThisVersionButton.Click += new EventHandler(SkipThisVersionButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(0, 16);
			this.cancelButton.Name = "CanclButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 25);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			// 
			// webBrowser
			// 
			this.webBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.webBrowser.Location = new System.Drawing.Point(10, 133);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "WebBrowser";
			this.webBrowser.Size = new System.Drawing.Size(494, 227);
			this.webBrowser.TabIndex = 5;
			this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.WebBrowser_DocumentCompleted);
			// 
			// WhatsNewLabel
			// 
			this.whatsNewLabel.AutoSize = true;
			this.whatsNewLabel.Location = new System.Drawing.Point(9, 108);
			this.whatsNewLabel.Name = "WhatsNewLabel";
			this.whatsNewLabel.Size = new System.Drawing.Size(136, 13);
			this.whatsNewLabel.TabIndex = 4;
			this.whatsNewLabel.Text = "&What\'s New in this Version:";
			// 
			// CurrentVersionLabel
			// 
			this.currentVersionLabel.AutoSize = true;
			this.currentVersionLabel.Location = new System.Drawing.Point(9, 45);
			this.currentVersionLabel.Name = "CurrentVersionLabel";
			this.currentVersionLabel.Size = new System.Drawing.Size(81, 13);
			this.currentVersionLabel.TabIndex = 2;
			this.currentVersionLabel.Text = "&Current version:";
			// 
			// NewVersionLabel
			// 
			this.newVersionLabel.AutoSize = true;
			this.newVersionLabel.Location = new System.Drawing.Point(9, 69);
			this.newVersionLabel.Name = "NewVersionLabel";
			this.newVersionLabel.Size = new System.Drawing.Size(70, 13);
			this.newVersionLabel.TabIndex = 3;
			this.newVersionLabel.Text = "&New Version:";
			// 
			// CurrentVersionInfoLabel
			// 
			this.currentVersionInfoLabel.AutoSize = true;
			this.currentVersionInfoLabel.Location = new System.Drawing.Point(117, 45);
			this.currentVersionInfoLabel.Name = "CurrentVersionInfoLabel";
			this.currentVersionInfoLabel.Size = new System.Drawing.Size(0, 13);
			this.currentVersionInfoLabel.TabIndex = 5;
			// 
			// NewVersionInfoLabel
			// 
			this.newVersionInfoLabel.AutoSize = true;
			this.newVersionInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.newVersionInfoLabel.Location = new System.Drawing.Point(116, 69);
			this.newVersionInfoLabel.Name = "NewVersionInfoLabel";
			this.newVersionInfoLabel.Size = new System.Drawing.Size(0, 13);
			this.newVersionInfoLabel.TabIndex = 6;
			// 
			// ProductLabel
			// 
			this.productLabel.AutoSize = true;
			this.productLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.productLabel.Location = new System.Drawing.Point(9, 14);
			this.productLabel.Name = "ProductLabel";
			this.productLabel.Size = new System.Drawing.Size(131, 16);
			this.productLabel.TabIndex = 1;
			this.productLabel.Text = "GhostDoc Update";
			// 
			// productPictureBox
			// 
			this.productPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("ProductPictureBox.Image")));
			this.productPictureBox.Location = new System.Drawing.Point(408, 14);
			this.productPictureBox.Name = "ProductPictureBox";
			this.productPictureBox.Size = new System.Drawing.Size(96, 96);
			this.productPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.productPictureBox.TabIndex = 7;
			this.productPictureBox.TabStop = false;
			// 
			// loadingCircle1
			// 
			this.loadingCircle1.Active = false;
			this.loadingCircle1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(117)))), ((int)(((byte)(151)))), ((int)(((byte)(70)))));
			this.loadingCircle1.InnerCircleRadius = 5;
			this.loadingCircle1.Location = new System.Drawing.Point(107, 60);
			this.loadingCircle1.Name = "loadingCircleMacOSX";
			this.loadingCircle1.NumberSpoke = 12;
			this.loadingCircle1.OuterCircleRadius = 11;
			this.loadingCircle1.RotationSpeed = 80;
            this.loadingCircle1.Size = new System.Drawing.Size(45, 32);
			this.loadingCircle1.SpokeThickness = 2;
			this.loadingCircle1.StylePreset = LoadingCircle.StylePresets.MacOSX;
			this.loadingCircle1.TabIndex = 8;
			this.loadingCircle1.Text = "loadingCircle1";
			// 
			// webBrowserTopPanel
			// 
			this.webBrowserTopPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.webBrowserTopPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.webBrowserTopPanel.Enabled = false;
			this.webBrowserTopPanel.Location = new System.Drawing.Point(10, 133);
			this.webBrowserTopPanel.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowserTopPanel.Name = "WebBrowserPanel";
			this.webBrowserTopPanel.Size = new System.Drawing.Size(494, 227);
			this.webBrowserTopPanel.TabIndex = 5;
			// 
			// ProductUpdateForm
			// 
			this.AcceptButton = this.downloadButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(514, 428);
			this.Controls.Add(this.productPictureBox);
			this.Controls.Add(this.productLabel);
			this.Controls.Add(this.newVersionInfoLabel);
			this.Controls.Add(this.currentVersionInfoLabel);
			this.Controls.Add(this.newVersionLabel);
			this.Controls.Add(this.currentVersionLabel);
			this.Controls.Add(this.whatsNewLabel);
			this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.webBrowserTopPanel);
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.loadingCircle1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProductUpdateForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Software Update";
            this.Layout += new System.Windows.Forms.LayoutEventHandler(ProductUpdateForm_Layout);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.bottomPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.productPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
        }

        /// <summary>
        /// Keeps the picture right-aligned with the browser when the form bounds change. For
        /// example, Left 10 + Width 494 − picture width 96 gives X 408, the designer position.
        /// </summary>
        private void ProductUpdateForm_Layout(object sender, LayoutEventArgs e)
        {
            if (e.AffectedProperty == "Bounds")
            {
                this.productPictureBox.Location = new Point(this.webBrowser.Left + this.webBrowser.Width - this.productPictureBox.Width, this.productPictureBox.Location.Y);
            }
        }

		/// <summary>
		/// Launches the URL through the shell only when it is an absolute http or https address;
		/// anything else is just logged. The dialog closes with OK even if the launch failed.
		/// </summary>
		private void DownloadButton_Click(object sender, EventArgs e)
		{
            try
			{
				Uri downloadUri;
				if (Uri.TryCreate(newVersion.DownloadUrl, UriKind.Absolute, out downloadUri)
					&& (downloadUri.Scheme == Uri.UriSchemeHttp || downloadUri.Scheme == Uri.UriSchemeHttps))
				{
					ProcessStartInfo startInfo = new ProcessStartInfo();
					startInfo.UseShellExecute = true;
					startInfo.FileName = downloadUri.AbsoluteUri;
					startInfo.WindowStyle = ProcessWindowStyle.Normal;
					Process.Start(startInfo);
				}
				else
				{
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogHandler(
						"Download URL is not a web address: \"" + newVersion.DownloadUrl + "\"");
				}
            }
			catch (Exception ex)
			{
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}

			DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Also serves as the Close button after ThereAreNoUpdates relabels it.
		/// </summary>
		private void RemindLaterButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Stores the offered version under "SkipVersion" when one is known; a registry failure is
		/// logged and the dialog still closes with Cancel.
		/// </summary>
		private void SkipThisVersionButton_Click(object sender, EventArgs e)
		{
			if (newVersion != null)
			{
				if (newVersion.VersionNumber != null)
				{
					// save skipped VersionNumber to registry
					try
					{
						RegistryAccess.SetStringRegistryValue("SkipVersion", newVersion.VersionNumber);
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler("ProductUpdateForm->SkipThisVersionButton_Click: ", ex);
					}
				}
			}

			DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void UpdateCheckAsyncTimer_Tick(object sender, EventArgs e)
		{
            try
			{
				// Disabling and unhooking the timer first keeps a later tick from starting a
				// second check while this handler pumps messages.
				updateCheckAsyncTimer.Enabled = false;

				// stop timer calling this function repeatedly.
				updateCheckAsyncTimer.Tick -= new EventHandler(UpdateCheckAsyncTimer_Tick);
				updateCheckAsyncTimer = null;
				Application.DoEvents();
				
				IHandledExceptionService handledExceptionService =
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService)));

				string date = wsParameters.Split('|')[0];

				try
				{
					WebReferences.ProductUpdate pu = new WebReferences.ProductUpdate();
					pu.Proxy = ProxyHelper.GetProxy();
					pu.CheckVersionCompleted += new CheckVersionCompletedEventHandler(pu_CheckVersionCompleted);
					// Sends wsParameters encoded as UTF-16 together with the running assembly's
					// name.
					pu.CheckVersionAsync(System.Text.Encoding.Unicode.GetBytes(wsParameters), System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);

					// DoEvents lets the completion event and user clicks run; the Cancel button
					// sets DialogResult to Cancel, which ends the wait early.
					while (!updateCheckFinished)
					{
						Application.DoEvents();

						if (this.DialogResult == DialogResult.Cancel)
						{
							StopCheckProcess();
							this.Close();
							return;
						}
					}

					StopCheckProcess();
				}
				catch (Exception ex)
				{
					handledExceptionService.LogHandler(
						"Finish without updating because of error during getting information from WS: " + ex.ToString());
					StopCheckProcess();
					return;
				}

				// Stays empty if writing fails, so the File.Exists check below skips parsing.
				string tempUpdateFilePath = string.Empty;
				string updateFileContent = null;

				if (webRefUpdate != null)
				{
					updateFileContent = webRefUpdate.UpdateXml;

				}

				try
				{
					if ((updateFileContent == null) || (updateFileContent.Length == 0))
					{
						ThereAreNoUpdates();
						handledExceptionService.LogHandler("Finished without updating. WS returned empty content.");
                        return;
					}

					tempUpdateFilePath = System.IO.Path.GetTempFileName();
					FileUtilityService.SaveContentToFile(tempUpdateFilePath, updateFileContent);

					handledExceptionService.LogHandler("Saved update file content to file: \"" + tempUpdateFilePath + "\"");
				}
				catch (Exception ex)
				{
					handledExceptionService.LogExceptionHandler(ex);
					handledExceptionService.LogHandler("Finish UpdateRulesCommand without updating because of error during run update rules process.");
				}

				if (System.IO.File.Exists(tempUpdateFilePath))
				{
					string xml;
					FileUtilityService.GetContentFromFile(tempUpdateFilePath, out xml);

					if (xml == null)
					{
						handledExceptionService.LogHandler("UpdateCheck xml = null");
					}

					if (xml != null)
					{
						handledExceptionService.LogHandler("UpdateCheck xml = " + xml);
						// Strips surrounding quotes, e.g. "\"<ProductUpdate/>\"" becomes
						// "<ProductUpdate/>".
						xml = xml.Trim(new char[] { '\"' });

						try
						{
							XmlDocument xmlDoc = new XmlDocument();
							// With no resolver, external entities and DTDs referenced by the
							// returned XML are not fetched.
							xmlDoc.XmlResolver = null;
							xmlDoc.LoadXml(xml);

							if (xmlDoc.DocumentElement != null)
							{
								XmlNode commonRuleMapXmlNode = xmlDoc.SelectSingleNode(@"/ProductUpdate");
								if (commonRuleMapXmlNode != null)
								{
									NewVersionUpdate newUpdateVersion = new NewVersionUpdate(commonRuleMapXmlNode);

									// Only a result of 1 is treated as newer; any other value ends
									// with the no-updates state.
									if (newUpdateVersion.CompareVersions(date) != 1)
									{
										ThereAreNoUpdates();
										handledExceptionService.LogHandler(
											"Finished without updating. WS returned the same build version."
											);
										return;
									}
                                    
                                    newVersion = newUpdateVersion;
							        newVersionInfoLabel.Text = newUpdateVersion.VersionNumber;
									// Setting the flag before navigating lets DocumentCompleted
									// fill the page and refresh once.
									navigateToEmptyPage = true;
									webBrowser.Navigate("about:blank");
								}

                                // Also covers XML without a /ProductUpdate node, which leaves
                                // newVersion null on this path.
                                if (this.newVersion == null || this.newVersion.DownloadUrl == null || this.newVersion.DownloadUrl.Trim().Length == 0)
                                {
                                    ThereAreNoUpdates();
                                    return;
                                }
							}
						}
						catch (XmlException)
						{
							if (xml != null)
							{
								handledExceptionService.LogHandler("XmlException xml = \"" + xml + "\"");
							}

							ThereAreNoUpdates();
						}
						catch (Exception ex)
						{
							handledExceptionService.LogExceptionHandler(ex);
							ThereAreNoUpdates();
						}
						finally
						{
							// Runs on every exit from the try, including the early return above,
							// so the temp file is always removed.
							try
							{
								System.IO.File.Delete(tempUpdateFilePath);
							}
							catch (Exception ex)
							{
								handledExceptionService.LogExceptionHandler(ex);
							}

							handledExceptionService.LogHandler("UpdateCheck finished.");
						}
					}
				}

				StopCheckProcess();
            }
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler("ProductUpdateForm->Timer", ex);
			}
		}

		/// <summary>
		/// Keeps the result only when the call was neither cancelled nor failed. The flag is set in
		/// every case so the waiting loop in the Tick handler ends.
		/// </summary>
		void pu_CheckVersionCompleted(object sender, CheckVersionCompletedEventArgs e)
		{
            try
			{
				if (e != null)
				{
					if (!e.Cancelled)
					{
						if (e.Error == null)
						{
							try
							{
								webRefUpdate = e.Result;

							}
							catch (Exception ex)
							{
								((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
							}
						}
					}
				}

				updateCheckFinished = true;
            }
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler("ProductUpdateForm->CheckVersionCompleted", ex);
			}
		}

		/// <summary>
		/// Reacts only to about:blank. It writes the release details, swaps the placeholder panel
		/// for the browser, hides the spinner and enables the download, skip and remind buttons.
		/// </summary>
		private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
            try
			{
                if (e.Url.ToString() == "about:blank")
                {
                    webBrowser.Document.Write(newVersion.UpdateDetails);
                    Application.DoEvents();

                    // Display webBrowser
                    webBrowserTopPanel.Visible = false;
                    webBrowser.Visible = true;
                    newVersionInfoLabel.Visible = true;

                    // stop progress controle
                    loadingCircle1.Active = false;
                    loadingCircle1.Visible = false;
                    // Moving the button off-screen instead of hiding it keeps it visible and
                    // enabled, so it can still act as the form's CancelButton.
                    cancelButton.Location = new System.Drawing.Point(-1000, -1000);

                    // activate okButton
                    downloadButton.Enabled = true;
                    skipThisVersionButton.Enabled = true;
                    remindLaterButton.Enabled = true;
                    dontCheckForUpdatesCheckBox.Visible = true;
                    Application.DoEvents();

                    webBrowser.Document.Write(newVersion.UpdateDetails);

                    Application.DoEvents();

                    // The flag is cleared before refreshing so a later completion of the same page
                    // does not refresh again.
                    if (navigateToEmptyPage)
                    {
                        navigateToEmptyPage = false;
                        webBrowser.Refresh(WebBrowserRefreshOption.Completely);
                    }
                }
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler("ProductUpdateForm->WebBrowser_DocumentCompleted", ex);
			}
		}
		
		private void StopCheckProcess()
		{
			loadingCircle1.Active = false;
			loadingCircle1.Visible = false;
		}

		/// <summary>
		/// Turns the dialog into a notice: only the relabelled remind button remains usable.
		/// </summary>
		private void ThereAreNoUpdates()
		{
			newVersionInfoLabel.Visible = true;
			cancelButton.Location = new System.Drawing.Point(-1000, -1000);
            downloadButton.Visible = false;
            skipThisVersionButton.Visible = false;
            dontCheckForUpdatesCheckBox.Visible = false;
			remindLaterButton.Text = "&Close";
            remindLaterButton.Enabled = true;

			loadingCircle1.Visible = false;
			newVersionInfoLabel.Text = NoUpdates;
		}

        /// <summary>
        /// Scales the designer radius of 11 to the current DPI.
        /// </summary>
        private void ScaleLoadingCircle()
        {
            loadingCircle1.OuterCircleRadius = ControlScale.DPI(11);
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

        private sealed class BorderedWebBrowser : WebBrowser
        {
            public BorderedWebBrowser()
            {
            }

            protected override CreateParams CreateParams
            {
                get 
                {
                    CreateParams cp = base.CreateParams;

                    // Adds the bit 0x800000 to the extended window style while keeping every bit
                    // the base class set.
                    cp.ExStyle = cp.ExStyle | 0x800000;

                    return cp;
                }
            }
        }
    }
}
