/*
 * Presents and edits the program's proxy settings in an options panel titled "Proxy". The
 * constructor builds the controls, fetches the property service and fills the controls from stored
 * values; the two CheckedChanged handlers then keep the host, port and credential fields enabled
 * only when they apply. Values go back to the store only when Refresh is called. The Test button
 * downloads a file through a proxy built from the values currently typed in the controls, not the
 * stored ones, and reports success or failure.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace Support
{
    /// <summary>
    /// Contains UI implementations for proxy settings.
    /// </summary>
    sealed class ProxySettingsPanel : UserControl, ITitled
    {
        # region Private Fields

        private const string EnterpriseProxyCategory = "Proxy";
        /// <summary>
        /// Property store used by LoadSettings and Refresh; it is fetched in the constructor before
        /// LoadSettings runs.
        /// </summary>
        private IPropertyService properties;

        private RadioButton DetectProxyAutomaticallyRadioButton;
        private RadioButton DetectProxyManuallyRadioButton;
        private GroupBox ProxyGroupBox;
        private Label HostLabel;
        private FlatTextBox HostTextBox;
        private FlatTextBox PortTextBox;
        private Label PortLabel;
        private CheckBox ProxyCheckBox;
        private FlatTextBox UserNameTextBox;
        private Label UserNameLabel;
        private FlatTextBox PasswordTextBox;
        private Label PasswordLabel;
        private Label InfoLabel;
        private UltraButton TestButton;
        private Container components;

        # endregion

        #region Public Properties

        /// <summary>
        /// Option panel title
        /// </summary>
        public String Title
        {
            get { return EnterpriseProxyCategory; }
        }

        #endregion

        # region Constructors

        /// <summary>
        /// ProxySettingsPanel constructor
        /// </summary>
        public ProxySettingsPanel()
        {
            // Controls must exist before LoadSettings writes into them, and the property service
            // must be fetched before LoadSettings reads from it.
            InitializeComponent();

            properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

            LoadSettings();
        }

        # endregion

        #region Protected Functions

        /// <summary>
        /// the clean up
        /// </summary>
		protected override void Dispose(bool disposing)
		{
			// Contained components are released only on an explicit Dispose, not from a finalizer.
			if (disposing) 
			{
				if (this.components != null) 
				{
					this.components.Dispose();
				}
			}
            
			base.Dispose(disposing);
		}

        #endregion

        #region Designer Generated Code

        /// <summary>
        /// Both radio buttons share the panel as parent, so WinForms keeps them mutually exclusive,
        /// and both feed one handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.DetectProxyAutomaticallyRadioButton = new RadioButton();
            this.DetectProxyManuallyRadioButton = new RadioButton();
            this.ProxyGroupBox = new GroupBox();
            this.PasswordTextBox = new FlatTextBox();
            this.PasswordLabel = new Label();
            this.UserNameTextBox = new FlatTextBox();
            this.UserNameLabel = new Label();
            this.ProxyCheckBox = new CheckBox();
            this.PortTextBox = new FlatTextBox();
            this.PortLabel = new Label();
            this.HostTextBox = new FlatTextBox();
            this.HostLabel = new Label();
            this.InfoLabel = new Label();
            this.TestButton = new UltraButton();
            this.ProxyGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // DetectProxyAutomaticallyRadioButton
            // 
            this.DetectProxyAutomaticallyRadioButton.Location = new Point(18, 16);
            this.DetectProxyAutomaticallyRadioButton.Name = "DetectProxyAutomaticallyRadioButton";
            this.DetectProxyAutomaticallyRadioButton.Size = new Size(370, 22);
            this.DetectProxyAutomaticallyRadioButton.TabIndex = 4;
            this.DetectProxyAutomaticallyRadioButton.Text = "Detect proxy &automatically";
            this.DetectProxyAutomaticallyRadioButton.CheckedChanged += new EventHandler(this.DetectProxyAutomaticallyRadioButtonCheckedChangedEventHandler);
            // 
            // DetectProxyManuallyRadioButton
            // 
            this.DetectProxyManuallyRadioButton.Location = new Point(18, 44);
            this.DetectProxyManuallyRadioButton.Name = "DetectProxyManuallyRadioButton";
            this.DetectProxyManuallyRadioButton.Size = new Size(370, 22);
            this.DetectProxyManuallyRadioButton.TabIndex = 5;
            this.DetectProxyManuallyRadioButton.Text = "Use the &following proxy:";
            this.DetectProxyManuallyRadioButton.CheckedChanged += new EventHandler(this.DetectProxyAutomaticallyRadioButtonCheckedChangedEventHandler);
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.Location = new Point(72, 104);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.Size = new Size(278, 22);
            this.PasswordTextBox.TabIndex = 8;
            this.PasswordTextBox.TextBox.PasswordChar = '*';
            this.PasswordTextBox.TextBox.Text = "";
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.Location = new Point(8, 108);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new Size(55, 21);
            this.PasswordLabel.TabIndex = 7;
            this.PasswordLabel.Text = "Password:";
            // 
            // UserNameTextBox
            // 
            this.UserNameTextBox.Location = new Point(72, 75);
            this.UserNameTextBox.Name = "UserNameTextBox";
            this.UserNameTextBox.Size = new Size(278, 22);
            this.UserNameTextBox.TabIndex = 6;
            this.UserNameTextBox.TextBox.Text = "";
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.AutoSize = true;
            this.UserNameLabel.Location = new Point(8, 80);
            this.UserNameLabel.Name = "UserNameLabel";
            this.UserNameLabel.Size = new Size(58, 21);
            this.UserNameLabel.TabIndex = 5;
            this.UserNameLabel.Text = "Username:";
            // 
            // ProxyCheckBox
            // 
            this.ProxyCheckBox.Location = new Point(10, 47);
            this.ProxyCheckBox.Name = "ProxyCheckBox";
            this.ProxyCheckBox.Size = new Size(340, 22);
            this.ProxyCheckBox.TabIndex = 4;
            this.ProxyCheckBox.Text = "&Proxy requires Authentication";
            this.ProxyCheckBox.CheckedChanged += new EventHandler(this.ProxyCheckBoxCheckedChangedEventHandler);
            // 
            // PortTextBox
            // 
            this.PortTextBox.Location = new Point(294, 18);
            this.PortTextBox.Name = "PortTextBox";
            this.PortTextBox.Size = new Size(56, 22);
            this.PortTextBox.TabIndex = 3;
            this.PortTextBox.TextBox.Text = "";
            // 
            // PortLabel
            // 
            this.PortLabel.AutoSize = true;
            this.PortLabel.Location = new Point(260, 20);
            this.PortLabel.Name = "PortLabel";
            this.PortLabel.Size = new Size(28, 22);
            this.PortLabel.TabIndex = 2;
            this.PortLabel.Text = "P&ort:";
            // 
            // HostTextBox
            // 
            this.HostTextBox.Location = new Point(56, 18);
            this.HostTextBox.Name = "HostTextBox";
            this.HostTextBox.Size = new Size(194, 22);
            this.HostTextBox.TabIndex = 1;
            this.HostTextBox.TextBox.Text = "";
            // 
            // HostLabel
            // 
            this.HostLabel.AutoSize = true;
            this.HostLabel.Location = new Point(8, 20);
            this.HostLabel.Name = "HostLabel";
            this.HostLabel.Size = new Size(31, 22);
            this.HostLabel.TabIndex = 0;
            this.HostLabel.Text = "&Host:";
            // 
            // InfoLabel
            // 
            this.InfoLabel.Location = new Point(18, 250);
            this.InfoLabel.Name = "InfoLabel";
            this.InfoLabel.Size = new Size(358, 40);
            this.InfoLabel.TabIndex = 7;
            this.InfoLabel.Text = "Internet connection (and proxy settings) are used when checking for updates. No other information is transmitted over the internet.";
            // 
            // TestButton
            // 
            this.TestButton.Location = new Point(18, 220);
            this.TestButton.Appearance = new Infragistics.Win.Appearance();
            this.TestButton.Name = "TestButton";
            this.TestButton.Size = new Size(94, 25);
            this.TestButton.TabIndex = 8;
            this.TestButton.Text = "&Test...";
            this.TestButton.Click += new EventHandler(this.TestButtonClickEventHandler);
            // 
            // ProxyGroupBox
            // 
            this.ProxyGroupBox.Controls.Add(this.PasswordTextBox);
            this.ProxyGroupBox.Controls.Add(this.PasswordLabel);
            this.ProxyGroupBox.Controls.Add(this.UserNameTextBox);
            this.ProxyGroupBox.Controls.Add(this.UserNameLabel);
            this.ProxyGroupBox.Controls.Add(this.ProxyCheckBox);
            this.ProxyGroupBox.Controls.Add(this.PortTextBox);
            this.ProxyGroupBox.Controls.Add(this.PortLabel);
            this.ProxyGroupBox.Controls.Add(this.HostTextBox);
            this.ProxyGroupBox.Controls.Add(this.HostLabel);
            this.ProxyGroupBox.Location = new Point(18, 72);
            this.ProxyGroupBox.Name = "ProxyGroupBox";
            this.ProxyGroupBox.Size = new Size(362, 140);
            this.ProxyGroupBox.TabIndex = 6;
            this.ProxyGroupBox.TabStop = false;
            // 
            // ProxySettingsPanel
            // 
            this.Controls.Add(this.TestButton);
            this.Controls.Add(this.InfoLabel);
            this.Controls.Add(this.ProxyGroupBox);
            this.Controls.Add(this.DetectProxyManuallyRadioButton);
            this.Controls.Add(this.DetectProxyAutomaticallyRadioButton);
            this.Dock = DockStyle.Fill;
            this.Font = new Font("Tahoma", 8.25f);
            this.Name = "ProxySettingsPanel";
            this.Size = new Size(424, 280);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.ProxyGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Initialize the Host and Port controls if Detect HTTP Proxy is selected
        /// </summary>
        private void DetectProxyAutomaticallyRadioButtonCheckedChangedEventHandler(Object sender, EventArgs e)
        {
            // Automatic detection disables the whole manual group; the field assignments make the
            // rule explicit for host and port.
            ProxyGroupBox.Enabled = HostTextBox.Enabled = PortTextBox.Enabled =
                !DetectProxyAutomaticallyRadioButton.Checked;

            // Credential state depends on the group's Enabled value, so it has to be recomputed
            // after every mode change.
            ProxyCheckBoxCheckedChangedEventHandler(this, EventArgs.Empty);
		}

        /// <summary>
        /// Enable User Name And Password Controls
        /// </summary>
        private void ProxyCheckBoxCheckedChangedEventHandler(Object sender, EventArgs e)
        {
            if (ProxyCheckBox.Checked)
            {
                // With the box ticked, the credential fields follow the group box, so they stay
                // disabled in automatic mode even though the box itself is ticked.
                UserNameTextBox.Enabled = UserNameLabel.Enabled = PasswordTextBox.Enabled =
                    PasswordLabel.Enabled = ProxyGroupBox.Enabled;
            }
            else
            {
                UserNameTextBox.Enabled = UserNameLabel.Enabled = PasswordTextBox.Enabled =
                    PasswordLabel.Enabled = false;
            }
        }

        /// <summary>
        /// This handles the Test button click.  Downloads a file from a server and checks
        /// that it was received.  If all goes well, the settings are correct.
        /// </summary>
        private void TestButtonClickEventHandler(Object sender, EventArgs e)
        {
            // get the temp file path
            String temp = Path.GetTempFileName();

            // GetTempFileName has already created an empty file, so File.Exists alone proves
            // nothing; only a length above zero counts as a successful download.
            try
            {
                // change the cursor
                Cursor.Current = Cursors.WaitCursor;

                // test the settings
                DownloadFile("https://ws.vendor.example/ProxyTest/proxytest.zip", temp);

                // the downloaded file holds data only if the http request succeeded
                if (File.Exists(temp))
                {
#pragma warning disable S2259 // Null pointers should not be dereferenced
                    FileInfo info = new FileInfo(temp);
#pragma warning restore S2259 // Null pointers should not be dereferenced
                    if (info.Length > 0)
                    {
                        MessageBox.Show(this, "Success! Your internet settings are correct.", 
                            FindForm().Text,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // The return still runs the finally block, so the temp file is deleted and
                        // the cursor restored before the failure message is skipped.
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any network or file error is logged here, and control then falls through to the
                // failure message below.
                IHandledExceptionService handlerService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handlerService.LogExceptionHandler(ex);
            }
            finally
            {
                // restore the cursor
                Cursor.Current = Cursors.Default;

                // clean up the temp file
                try
                {
                    // A failed delete is ignored, so cleanup problems never replace the test
                    // result.
                    File.Delete(temp);
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch { }
            }
            
            // failure if we reach this point
            MessageBox.Show(this, "Failure! Your internet settings are incorrect.",
                FindForm().Text,
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Save the settings.
        /// </summary>
        public new void Refresh()
        {
            // Booleans are stored as "True" or "False" via ToString; LoadSettings reads
            // DetectProxy and ProxyRequiresAuthentication back as booleans.
            properties.SetUnifiedProperty("DetectProxy", DetectProxyAutomaticallyRadioButton.Checked.ToString());
            properties.SetUnifiedProperty("ProxyHost", HostTextBox.TextBox.Text);
            properties.SetUnifiedProperty("ProxyPort", PortTextBox.TextBox.Text);
            properties.SetUnifiedProperty("ProxyRequiresAuthentication", ProxyCheckBox.Checked.ToString());
            properties.SetUnifiedProperty("ProxyUserName", UserNameTextBox.TextBox.Text);
            // The password is the only value written with the extra true argument, and
            // LoadSettings reads it back the same way.
            properties.SetUnifiedProperty("ProxyPassword", PasswordTextBox.TextBox.Text, true);
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Load settings from the settings store
        /// </summary>
        private void LoadSettings()
        {
            // load all of the values
            Boolean detect = properties.GetUnifiedProperty("DetectProxy", true);
            // Both radio buttons start unchecked, so one of these assignments always changes state
            // and raises CheckedChanged.
            if (detect)
            {
                DetectProxyAutomaticallyRadioButton.Checked = true;
            }
            else
            {
                DetectProxyManuallyRadioButton.Checked = true;
            }

            // Called directly as well, so the enabled state is set no matter which events fired
            // before this point.
            DetectProxyAutomaticallyRadioButtonCheckedChangedEventHandler(this, EventArgs.Empty);

            HostTextBox.TextBox.Text = properties.GetUnifiedProperty("ProxyHost", String.Empty);
            PortTextBox.TextBox.Text = properties.GetUnifiedProperty("ProxyPort", String.Empty);
            // If the stored value is false, the box is already unchecked, no CheckedChanged event
            // is raised, and the credential fields would keep their initial state without the call
            // below.
            ProxyCheckBox.Checked = properties.GetUnifiedProperty("ProxyRequiresAuthentication", false);

            ProxyCheckBoxCheckedChangedEventHandler(this, EventArgs.Empty);

            UserNameTextBox.TextBox.Text = properties.GetUnifiedProperty("ProxyUserName", String.Empty);
            PasswordTextBox.TextBox.Text = properties.GetUnifiedProperty("ProxyPassword", String.Empty, true);
        }

        /// <summary>
        /// Downloads a file
        /// </summary>
        /// <param name="fileName">The file to download</param>
        /// <param name="output">Where to write it</param>
        private void DownloadFile(String fileName, String output)
        {
#pragma warning disable S2083 // I/O function calls should not be vulnerable to path injection attacks
            // The address is fixed in the caller; the cast yields an HttpWebRequest for http and
            // https addresses.
            HttpWebRequest request = (WebRequest.Create(fileName) as HttpWebRequest);
#pragma warning restore S2083 // I/O function calls should not be vulnerable to path injection attacks
#pragma warning disable S2259 // Null pointers should not be dereferenced
            // The proxy is built from the unsaved control values, so a test checks what the user
            // has typed before saving.
            request.Proxy = ProxyHelper.GetProxy(DetectProxyAutomaticallyRadioButton.Checked, HostTextBox.TextBox.Text,
                PortTextBox.TextBox.Text, ProxyCheckBox.Checked, UserNameTextBox.TextBox.Text, PasswordTextBox.TextBox.Text);
#pragma warning restore S2259 // Null pointers should not be dereferenced

            request.Method = "GET";
            request.KeepAlive = true;

            // GetResponse throws on an HTTP error status, before any output file is opened, so the
            // caller's temp file stays empty.
            HttpWebResponse response = (request.GetResponse() as HttpWebResponse);
            Stream responseStream = response.GetResponseStream();
            // FileMode.Create truncates the empty temp file created by the caller and writes the
            // response into it.
            FileStream stream = new FileStream(output, FileMode.Create, FileAccess.Write);

            try
            {
                byte[] buffer = new byte[1024];
                int read = 0;

                // Read returns 0 only at the end of the response, so a 2,500-byte body is written
                // in three passes of 1024, 1024 and 452 bytes.
                while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, read);
                }

                stream.Flush();
                responseStream.Close();
                response.Close();
            }
            finally
            {
                if(stream != null)
                {
                    stream.Close();
                }
            }
        }

        #endregion
    }
}
