/*
 * A WinForms options panel for proxy settings. The user picks either automatic proxy detection or
 * a manual host and port, with optional credentials. Values are loaded from the property service
 * on construction and written back when Refresh is called. Enabled states cascade: the automatic
 * radio button disables the group box, and the group box together with the authentication check
 * box decide whether the credential fields are editable. The Test button downloads a file through
 * a proxy built from the current, unsaved field values and reports the result.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.Core;
using Utils = TalreLio.Core.Utils;
using TalreLio.GhostDoc.Gui;
using TalreLio.CodeItRight.Gui;

namespace DocumentationMaintenance
{
    internal class ProxySettingsPanel : UserControl, IDescribable
    {
        private const string ConfigGroup = "Proxy";
        private System.Windows.Forms.RadioButton DetectProxyAutomaticallyRadioButton;
        private System.Windows.Forms.RadioButton DetectProxyManuallyRadioButton;
        private System.Windows.Forms.GroupBox ProxyGroupBox;
        private System.Windows.Forms.Label HostLabel;
        private FlatTextBox HostTextBox;
        private FlatTextBox PortTextBox;
        private System.Windows.Forms.Label PortLabel;
        private System.Windows.Forms.CheckBox ProxyCheckBox;
        private FlatTextBox UserNameTextBox;
        private System.Windows.Forms.Label UserNameLabel;
        private FlatTextBox PasswordTextBox;
        private System.Windows.Forms.Label PasswordLabel;
        private System.Windows.Forms.Label InfoLabel;
        private UltraButton TestButton;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Create a new ProxySettingsPanel.
        /// </summary>
        public ProxySettingsPanel()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it fills the controls and calls the
            // handlers that InitializeComponent wires up.
            LoadSettings();
        }
        /// <summary>
        /// Gets the panel's configuration group (option node path).
        /// </summary>
        public string Description2()
        {
            {
                return ProxySettingsPanel.ConfigGroup;
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The managed container is released only on an explicit Dispose; a finalizer call
            // passes false and skips it.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.DetectProxyAutomaticallyRadioButton = new System.Windows.Forms.RadioButton();
            this.DetectProxyManuallyRadioButton = new System.Windows.Forms.RadioButton();
            this.ProxyGroupBox = new System.Windows.Forms.GroupBox();
            this.PasswordTextBox = new FlatTextBox();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.UserNameTextBox = new FlatTextBox();
            this.UserNameLabel = new System.Windows.Forms.Label();
            this.ProxyCheckBox = new System.Windows.Forms.CheckBox();
            this.PortTextBox = new FlatTextBox();
            this.PortLabel = new System.Windows.Forms.Label();
            this.HostTextBox = new FlatTextBox();
            this.HostLabel = new System.Windows.Forms.Label();
            this.InfoLabel = new System.Windows.Forms.Label();
            this.TestButton = new Infragistics.Win.Misc.UltraButton();
            this.ProxyGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // DetectProxyAutomaticallyRadioButton
            // 
            this.DetectProxyAutomaticallyRadioButton.Location = new System.Drawing.Point(18, 16);
            this.DetectProxyAutomaticallyRadioButton.Name = "DetectProxyAutomaticallyRadioButton";
            this.DetectProxyAutomaticallyRadioButton.Size = new System.Drawing.Size(370, 22);
            this.DetectProxyAutomaticallyRadioButton.TabIndex = 4;
            this.DetectProxyAutomaticallyRadioButton.Text = "Detect proxy &automatically";
            this.DetectProxyAutomaticallyRadioButton.CheckedChanged += new System.EventHandler(this.DetectProxyRadioButton_CheckedChanged);
            // 
            // DetectProxyManuallyRadioButton
            // 
            this.DetectProxyManuallyRadioButton.Location = new System.Drawing.Point(18, 44);
            this.DetectProxyManuallyRadioButton.Name = "DetectProxyManuallyRadioButton";
            this.DetectProxyManuallyRadioButton.Size = new System.Drawing.Size(370, 22);
            this.DetectProxyManuallyRadioButton.TabIndex = 5;
            this.DetectProxyManuallyRadioButton.Text = "Use the &following proxy:";
            this.DetectProxyManuallyRadioButton.CheckedChanged += new System.EventHandler(this.DetectProxyRadioButton_CheckedChanged);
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
            this.ProxyGroupBox.Location = new System.Drawing.Point(18, 72);
            this.ProxyGroupBox.Name = "ProxyGroupBox";
            this.ProxyGroupBox.Size = new System.Drawing.Size(362, 140);
            this.ProxyGroupBox.TabIndex = 6;
            this.ProxyGroupBox.TabStop = false;
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.Location = new System.Drawing.Point(72, 104);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.Size = new System.Drawing.Size(278, 22);
            this.PasswordTextBox.TabIndex = 8;
            this.PasswordTextBox.TextBox.PasswordChar = '*';
            this.PasswordTextBox.TextBox.Text = "";
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.Location = new System.Drawing.Point(8, 108);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(55, 21);
            this.PasswordLabel.TabIndex = 7;
            this.PasswordLabel.Text = "Password:";
            // 
            // UserNameTextBox
            // 
            this.UserNameTextBox.Location = new System.Drawing.Point(72, 75);
            this.UserNameTextBox.Name = "UserNameTextBox";
            this.UserNameTextBox.Size = new System.Drawing.Size(278, 22);
            this.UserNameTextBox.TabIndex = 6;
            this.UserNameTextBox.TextBox.Text = "";
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.AutoSize = true;
            this.UserNameLabel.Location = new System.Drawing.Point(8, 80);
            this.UserNameLabel.Name = "UserNameLabel";
            this.UserNameLabel.Size = new System.Drawing.Size(58, 21);
            this.UserNameLabel.TabIndex = 5;
            this.UserNameLabel.Text = "Username:";
            // 
            // ProxyCheckBox
            // 
            this.ProxyCheckBox.Location = new System.Drawing.Point(10, 47);
            this.ProxyCheckBox.Name = "ProxyCheckBox";
            this.ProxyCheckBox.Size = new System.Drawing.Size(340, 22);
            this.ProxyCheckBox.TabIndex = 4;
            this.ProxyCheckBox.Text = "&Proxy requires Authentication";
            this.ProxyCheckBox.CheckedChanged += new System.EventHandler(this.ProxyCheckBox_Changed);
            // 
            // PortTextBox
            // 
            this.PortTextBox.Location = new System.Drawing.Point(294, 18);
            this.PortTextBox.Name = "PortTextBox";
            this.PortTextBox.Size = new System.Drawing.Size(56, 22);
            this.PortTextBox.TabIndex = 3;
            this.PortTextBox.TextBox.Text = "";
            // 
            // PortLabel
            // 
            this.PortLabel.AutoSize = true;
            this.PortLabel.Location = new System.Drawing.Point(260, 20);
            this.PortLabel.Name = "PortLabel";
            this.PortLabel.Size = new System.Drawing.Size(28, 22);
            this.PortLabel.TabIndex = 2;
            this.PortLabel.Text = "P&ort:";
            // 
            // HostTextBox
            // 
            this.HostTextBox.Location = new System.Drawing.Point(56, 18);
            this.HostTextBox.Name = "HostTextBox";
            this.HostTextBox.Size = new System.Drawing.Size(194, 22);
            this.HostTextBox.TabIndex = 1;
            this.HostTextBox.TextBox.Text = "";
            // 
            // HostLabel
            // 
            this.HostLabel.AutoSize = true;
            this.HostLabel.Location = new System.Drawing.Point(8, 20);
            this.HostLabel.Name = "HostLabel";
            this.HostLabel.Size = new System.Drawing.Size(31, 22);
            this.HostLabel.TabIndex = 0;
            this.HostLabel.Text = "&Host:";
            // 
            // InfoLabel
            // 
            this.InfoLabel.Location = new System.Drawing.Point(18, 250);
            this.InfoLabel.Name = "InfoLabel";
            this.InfoLabel.Size = new System.Drawing.Size(358, 40);
            this.InfoLabel.TabIndex = 7;
            this.InfoLabel.Text = "Internet connection (and proxy settings) are used when checking for updates. No o" +
                "ther information is transmitted over the internet.";
            // 
            // TestButton
            // 
            this.TestButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.TestButton.Location = new System.Drawing.Point(18, 220);
            this.TestButton.Name = "TestButton";
            this.TestButton.Size = new System.Drawing.Size(94, 25);
            this.TestButton.TabIndex = 8;
            this.TestButton.Text = "&Test...";
            this.TestButton.Click += new System.EventHandler(this.TestButton_Click);
            // 
            // ProxySettingsPanel
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                    this.TestButton,
                    this.InfoLabel,
                    this.ProxyGroupBox,
                    this.DetectProxyManuallyRadioButton,
                    this.DetectProxyAutomaticallyRadioButton});
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "ProxySettingsPanel";
            this.Size = new System.Drawing.Size(424, 280);
            this.Resize += new System.EventHandler(this.ProxySettingsForm_Resize);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ProxyGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        private void ProxySettingsForm_Resize(object sender, System.EventArgs e)
        {
            // The group box stretches to the client's right edge with no right margin. For
            // example, a client width of 424 with Left 18 gives a width of 406.
            this.ProxyGroupBox.Width = this.ClientSize.Width - this.ProxyGroupBox.Left;
            this.HostTextBox.Left = this.HostLabel.Left +
                this.HostLabel.Width + Utils.ControlScale.DPI(5);
            this.PortLabel.Left = this.HostTextBox.Right +
                Utils.ControlScale.DPI(10);
            this.PortTextBox.Left = this.PortLabel.Right +
                Utils.ControlScale.DPI(5);
            // Both credential text boxes start past the wider of the two labels, so they share one
            // left edge. For example, label widths 58 and 55 give 58 plus the scaled gap.
            int labelX = Math.Max(this.UserNameLabel.Width, this.PasswordLabel.Width);
            this.UserNameTextBox.Left = this.UserNameLabel.Left +
                labelX + Utils.ControlScale.DPI(5);
            // The credential boxes end at the port box's right edge, so all rows in the group line
            // up on the right.
            this.UserNameTextBox.Width = this.PortTextBox.Right - this.UserNameTextBox.Left;
            this.PasswordTextBox.Left = this.PasswordLabel.Left +
                labelX + Utils.ControlScale.DPI(5);
            this.PasswordTextBox.Width = this.PortTextBox.Right - this.PasswordTextBox.Left;
        }
        private void DetectProxyRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            this.HostTextBox.Enabled = this.PortTextBox.Enabled =
                !(this.DetectProxyAutomaticallyRadioButton.Checked);
            // Disabling the group box also disables the credential fields by containment.
            this.ProxyGroupBox.Enabled = !(this.DetectProxyAutomaticallyRadioButton.Checked);
            // The credential fields depend on the group box's enabled state, so they are
            // re-evaluated whenever the radio choice changes.
            this.ProxyCheckBox_Changed(this, System.EventArgs.Empty);
        }
        private void ProxyCheckBox_Changed(object sender, System.EventArgs e)
        {
            // The credential fields are editable only when the box is checked and the group box is
            // enabled. Checking the box while automatic detection is selected still leaves them
            // disabled.
            if (this.ProxyCheckBox.Checked)
            {
                this.PasswordLabel.Enabled = this.PasswordTextBox.Enabled = this.UserNameLabel.Enabled =
                    this.UserNameTextBox.Enabled = this.ProxyGroupBox.Enabled;
            }
            else
            {
                this.PasswordLabel.Enabled = this.PasswordTextBox.Enabled = this.UserNameLabel.Enabled =
                    this.UserNameTextBox.Enabled = false;
            }
        }
        private void TestButton_Click(object sender, System.EventArgs e)
        {
            // GetTempFileName already creates a zero-byte file, so its mere existence cannot
            // signal a successful download.
            string tempFilename = Path.GetTempFileName();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                DownloadFile("https://ws.example/ProxyTest/proxytest.zip", tempFilename);
                // A download that completes but writes nothing falls through to the failure
                // message.
                if (File.Exists(tempFilename) && new FileInfo(tempFilename).Length > 0)
                {
                    MessageBox.Show(this, "Success! Your internet settings are correct.",
                        this.FindForm().Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The return skips the failure message, but the finally block still restores
                    // the cursor and deletes the temp file.
                    return;
                }
            }
            catch (System.Exception ex)
            {
                ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                    TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                // A failed delete is ignored so that cleanup can never replace the result message
                // with an error.
                try { File.Delete(tempFilename); }
                catch { }
            }
            MessageBox.Show(this, "Failure! Your internet settings are incorrect.",
                this.FindForm().Text,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        /// <summary>
        /// This hides Control.Refresh with new rather than overriding it, so a call made through a
        /// Control reference does not save the settings. Boolean settings are stored as their
        /// ToString text.
        /// </summary>
        public new void Refresh()
        {
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));
            propertyService.SetUnifiedProperty("DetectProxy", this.DetectProxyAutomaticallyRadioButton.Checked.ToString());
            propertyService.SetUnifiedProperty("ProxyHost", this.HostTextBox.TextBox.Text);
            propertyService.SetUnifiedProperty("ProxyPort", this.PortTextBox.TextBox.Text);
            propertyService.SetUnifiedProperty("ProxyRequiresAuthentication", this.ProxyCheckBox.Checked.ToString());
            propertyService.SetUnifiedProperty("ProxyUserName", this.UserNameTextBox.TextBox.Text);
            // The password uses the same extra true argument that LoadSettings reads it with.
            propertyService.SetUnifiedProperty("ProxyPassword", this.PasswordTextBox.TextBox.Text, true);
        }
        private void LoadSettings()
        {
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));
            // When no value is stored, the default of true selects automatic detection.
            if (propertyService.GetUnifiedProperty("DetectProxy", true))
            {
                this.DetectProxyAutomaticallyRadioButton.Checked = true;
            }
            else
            {
                this.DetectProxyManuallyRadioButton.Checked = true;
            }
            // The handler is called directly so that enabled states match the loaded choice
            // without relying on a CheckedChanged event. It must run before the credential update,
            // which reads the group box state.
            this.DetectProxyRadioButton_CheckedChanged(this, System.EventArgs.Empty);
            this.HostTextBox.TextBox.Text = propertyService.GetUnifiedProperty("ProxyHost", string.Empty);
            this.PortTextBox.TextBox.Text = propertyService.GetUnifiedProperty("ProxyPort", string.Empty);
            this.ProxyCheckBox.Checked = propertyService.GetUnifiedProperty("ProxyRequiresAuthentication",
                false);
            // Setting Checked to false on an unchecked box raises no event, so the handler is
            // called explicitly to disable the credential fields.
            this.ProxyCheckBox_Changed(this, System.EventArgs.Empty);
            this.UserNameTextBox.TextBox.Text = propertyService.GetUnifiedProperty("ProxyUserName", string.Empty);
            this.PasswordTextBox.TextBox.Text = propertyService.GetUnifiedProperty(
                "ProxyPassword", string.Empty, true);
        }
        /// <summary>
        /// Exceptions from the request or the copy propagate to TestButton_Click, which treats them
        /// as failure.
        /// </summary>
        private void DownloadFile(string url, string tempFilename)
        {
            HttpWebRequest request = HttpWebRequest.Create(url) as HttpWebRequest;
            // The proxy is built from the current field values, so the test checks unsaved edits.
            request.Proxy = Utils.ProxyHelper.GetProxy(
                this.DetectProxyAutomaticallyRadioButton.Checked,
                this.HostTextBox.TextBox.Text, this.PortTextBox.TextBox.Text,
                this.ProxyCheckBox.Checked, this.UserNameTextBox.TextBox.Text,
                this.PasswordTextBox.TextBox.Text);
            request.Method = "GET";
            request.KeepAlive = true;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            Stream input = response.GetResponseStream();
            // FileMode.Create truncates and reuses the empty temp file rather than creating a new
            // path.
            FileStream output = File.Open(tempFilename, FileMode.Create, FileAccess.Write);
            try
            {
                byte[] buffer = new byte[1024];
                int bytes = 0;
                // The response is copied in 1024-byte chunks until Read returns 0 at end of
                // stream.
                while ((bytes = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, bytes);
                }
                output.Close();
                input.Close();
                response.Close();
            }
            finally
            {
                // The output file is disposed even when a read or write throws, so that the
                // caller's File.Delete can remove it.
                if (output != null)
                {
                    output.Dispose();
                }
            }
        }
    }
}
