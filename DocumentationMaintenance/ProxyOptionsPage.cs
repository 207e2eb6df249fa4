/*
 * Loads documentation options and proxy and update settings into the page's controls each time the
 * page is activated, and writes them back when it is deactivated. OnActivate fills the controls
 * from the Options object and the property service while mInit is true, so the change handlers it
 * triggers do not report content changes; after that, each handler calls OnContentChanged and
 * keeps dependent controls enabled or disabled. OnDeactivate copies the configuration file and
 * reloads the package configuration only when the folder path has changed, then stores the options
 * and the proxy and update properties. The page can also test the proxy values by downloading a
 * file, and bind a hotkey to the document command through EnvDTE. Options and EnvDTE must be set
 * by the host before the page is used.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
	internal partial class ProxyOptionsPage : RtfHelpPage
	{
        private const string SupportMailTo = "mailto:support@vendor.example";

		#region Instance Variables

        private System.Windows.Forms.Button c_btnEditCustomText;
        /// <summary>
        /// Holds the custom template text; it is validated on every edit and again in OnValidate.
        /// </summary>
        private TalreLio.GhostDoc.Gui.PlainTextBox c_txtCustomText;
        private System.Windows.Forms.Label c_lblTrueAsText;
        private System.Windows.Forms.GroupBox c_grpCustomText;
		/// <summary>
		/// Holds current options instance for the page.
		/// </summary>
		private TalreLio.GhostDoc.Options mOptions = null;

		// True if the page is being initialized, false otherwise.
		private bool mInit;

        // Validator.
        private TemplateStringSettingValidator mCustomTextValidator = new TemplateStringSettingValidator();

        #endregion

		#region Constructors

		/// <summary>
		/// Creates a new ProxyOptionsPage instance.
		/// </summary>
		public ProxyOptionsPage()
		{
		    // Must run first, because every following line uses controls that InitializeComponent
		    // creates.
		    InitializeComponent();

            // CodeBase is a URI, so it is converted through Uri.LocalPath before the directory of
            // the help file is taken from it.
            string helpDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string helpPath = Path.Combine(helpDir, "LorvoLor.chm");
			
            // The hotkey list is a DropDownList, so the first item is selected here; otherwise
            // c_cmbHotkey.Text would be empty when Assign is clicked.
            this.c_cmbHotkey.SelectedIndex = 0;
			this.c_hlpOptions.HelpNamespace = helpPath;
			this.c_hlpOptions.SetHelpNavigator( this, HelpNavigator.Topic );
			
			// Scales the error icon to 16 logical pixels, adjusted for the screen DPI, so it
			// matches the scaled controls.
			c_errOptions.Icon = TalreLio.Core.Utils.ControlScale.ResizeIcon(c_errOptions.Icon, new Size(TalreLio.Core.Utils.ControlScale.DPI(16), TalreLio.Core.Utils.ControlScale.DPI(16)));
		}

		#endregion

		#region Private Static Readonly Fields

		/// <summary>
		/// Page header text for dialogs used in the page.
		/// </summary>
		private static readonly string PageHeaderText = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;

		#endregion

		#region EnvDTE Connection

		/// <summary>
		/// Automation object supplied by the host; the hotkey assignment and the shell lookup in
		/// OnDeactivate both depend on it.
		/// </summary>
		private EnvDTE._DTE m_EnvDTE = null;

		public EnvDTE._DTE EnvDTE
		{
			set
			{
				this.m_EnvDTE = value;
			}
			get
			{
				return m_EnvDTE;
			}
		}

		#endregion

		#region Visual Controls Reference

		/// <summary>
		/// Holds initialized controls reference.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.HelpProvider c_hlpOptions;
        private System.Windows.Forms.GroupBox c_grpUpdate;
        private System.Windows.Forms.Panel _dividerPanel;
        private System.Windows.Forms.Panel _macrosUpdatePanel;
        private System.Windows.Forms.ComboBox c_cmbNullAsText;
        private System.Windows.Forms.ComboBox c_cmbFalseAsText;
        private System.Windows.Forms.Label c_lblFalseAsText;
        private System.Windows.Forms.Label c_lblNullAsText;
        private System.Windows.Forms.ComboBox c_cmbTrueAsText;
        private System.Windows.Forms.GroupBox c_grpConfigurationPath;
        private System.Windows.Forms.ErrorProvider c_errOptions;
        private System.Windows.Forms.GroupBox c_grpShortcut;
        private System.Windows.Forms.GroupBox c_grpMacros;
        private System.Windows.Forms.GroupBox c_grpMisc;
        private System.Windows.Forms.CheckBox c_chkKeepSingleLine;
        private System.Windows.Forms.Button c_btnAssign;
        private System.Windows.Forms.ComboBox c_cmbHotkey;
        private System.Windows.Forms.Label c_lblHotkey;
        private System.Windows.Forms.TextBox c_txtConfigurationFolderPath;
        private System.Windows.Forms.Button c_btnBrowse;
        private System.Windows.Forms.FolderBrowserDialog c_fbdBrowseFolder;
        private System.Windows.Forms.GroupBox c_grpProxy;
        private System.Windows.Forms.RadioButton c_rdoDetectProxy;
        private System.Windows.Forms.RadioButton c_rdoCustomProxy;
        private System.Windows.Forms.Label c_lblHost;
        private System.Windows.Forms.TextBox c_txtHostAddress;
        private System.Windows.Forms.Label c_lblPort;
        private System.Windows.Forms.TextBox c_txtPort;
        private System.Windows.Forms.CheckBox c_chkProxy;
        private System.Windows.Forms.Label c_lblUsername;
        private System.Windows.Forms.TextBox c_txtUsername;
        private System.Windows.Forms.Label c_lblPassword;
        private System.Windows.Forms.TextBox c_txtPassword;
        private System.Windows.Forms.Button c_btnTest;
        private System.Windows.Forms.Label c_lblInfo;
        private System.Windows.Forms.GroupBox c_grpProxyMethods;
        private System.Windows.Forms.NumericUpDown c_numMaxLineChars;
        private System.Windows.Forms.Label c_lblChars;
        private System.Windows.Forms.CheckBox c_chkCheckUpdatesOnStartup;
        private System.Windows.Forms.ComboBox c_cmbCheckUpdates;
        private System.Windows.Forms.Label c_lblCheckUpdates;
        private System.Windows.Forms.Button c_btnUpdateNow;

		#endregion

		#region Page Implementation

        /// <summary>
        /// The components container owns the ErrorProvider, so disposing the container releases it
        /// together with the page.
        /// </summary>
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

		/// <summary>
		/// Refills every control from stored values on each activation, so edits that were never
		/// saved are discarded.
		/// </summary>
		protected override void OnActivate()
        {
		    base.OnActivate();
            // Clears any earlier error marker; setting the custom text below raises TextChanged,
            // which validates the text again.
            this.c_errOptions.SetError(c_txtCustomText, String.Empty);

			if (this.mOptions != null)
			{
			    // While true, the handlers raised by the assignments below skip OnContentChanged,
			    // so loading the page does not mark it as changed.
			    mInit = true;

			    TalreLio.GhostDoc.Options options = this.mOptions;
				this.c_cmbTrueAsText.Text = options.TrueAsText;
				this.c_cmbFalseAsText.Text = options.FalseAsText;
				this.c_cmbNullAsText.Text = options.NullAsText;
			    this.c_txtCustomText.Text = options.InitialCommentCustomText;
			    this.c_chkKeepSingleLine.Checked = options.SingleLine;
				// NumericUpDown throws if the stored value lies outside 0 to 1000, the range set
				// in the designer.
				this.c_numMaxLineChars.Value = options.MaxLineChars;
				this.c_txtConfigurationFolderPath.Text = options.ConfigurationFolderPath;
				IPropertyService propertySvc = ( IPropertyService ) ServiceManager.Services.GetService( typeof( IPropertyService ) );
				// The default of true means that when no setting is stored, the proxy is detected
				// automatically.
				if( propertySvc.GetProperty("DetectProxy", true) )
					c_rdoDetectProxy.Checked = true;
				else
					c_rdoCustomProxy.Checked = true;
				// Called directly because setting a radio button that is already checked raises no
				// CheckedChanged, and the proxy fields would then keep a stale enabled state.
				EnableDisableCustomProxy(
                    this, 
                    EventArgs.Empty
                    );
                c_txtHostAddress.Text = propertySvc.GetProperty("ProxyHost", string.Empty );
				c_txtPort.Text = propertySvc.GetProperty("ProxyPort", string.Empty );
				c_chkProxy.Checked = propertySvc.GetProperty("ProxyRequiresAuthentication", false );
                // Called for the same reason: an unchanged Checked value raises no event to
                // refresh the credential fields.
                Authentication_CheckedChanged(
                    this,
                    EventArgs.Empty
                    );
                c_txtUsername.Text = propertySvc.GetProperty("ProxyUserName", string.Empty );
                // The password is stored encrypted; this decrypting read pairs with
                // SetCryptedProperty in OnDeactivate.
                c_txtPassword.Text = propertySvc.GetDecryptedProperty("ProxyPassword", string.Empty);
				// FindStringExact returns -1 for text that matches none of the three items, which
				// leaves the combo box with no selection; with the default "Every Week" the index
				// is 0.
				this.c_cmbCheckUpdates.SelectedIndex = c_cmbCheckUpdates.FindStringExact(propertySvc.GetProperty("CheckUpdateFrequency", "Every Week"));
				// This raises CheckedChanged, which enables or disables the Check Now button to
				// match.
				this.c_chkCheckUpdatesOnStartup.Checked = propertySvc.GetProperty("CheckNewVersion", true);

			    mInit = false;
			}
        }
		
		/// <summary>
		/// Saves page settings to options object.
		/// </summary>
		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			if (mOptions != null)
			{
				// The comparison ignores case, so "C:\Cfg" and "c:\cfg" count as the same folder
				// and nothing is copied or reloaded.
				if (String.Compare(mOptions.ConfigurationFolderPath, c_txtConfigurationFolderPath.Text, StringComparison.CurrentCultureIgnoreCase) != 0)
				{
					string path;
					IVsPackage vsPackage;
					
					// Throw exception if specified folder does not exist.
					if (!Directory.Exists(c_txtConfigurationFolderPath.Text))
					{
						// After the message, the exception ends this method, so none of the
						// settings below are saved.
						MessageBox.Show( this, "The specified directory for configuration file does not exist.", "LorvoLor Pro Options", MessageBoxButtons.OK, MessageBoxIcon.Stop );
						throw (new ApplicationException());
					}

					// Obtain folder where configuration file is saved.
					path = c_txtConfigurationFolderPath.Text;
					if (!Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
					}

					// Try to copy configuration to specified folder.
					try
					{
						// The third argument, true, overwrites any Configuration.gdc already in
						// the target folder.
						File.Copy(ConfigurationUtilityService.GetConfigurationFilePath(), Path.Combine(path, "Configuration.gdc"), true);
					}
					catch( Exception ex )
					{
						MessageBox.Show( this, "Exception occurred while copying configuration file: \n" + ex.ToString(), "LorvoLor Pro Options", MessageBoxButtons.OK, MessageBoxIcon.Stop );
						// As above, a failed copy leaves the folder path and all later settings
						// unsaved.
						throw( new ApplicationException() );
					}

					// Update configuration folder path.
                    mOptions.ConfigurationFolderPath = c_txtConfigurationFolderPath.Text;
					
					// Update configuration path in package.
					vsPackage = null;

					// Gets the shell service through the COM service provider of the DTE object,
					// using the GetService helpers below.
					IVsShell ks_vsShell = ( IVsShell ) GetService( m_EnvDTE, typeof( IVsShell ) );
					Guid ks_packageGuid = new Guid("f646ea44-feb2-4168-802a-80c9b64bb8bb");

					// Success is judged only by whether a package object comes back.
					int hr = ks_vsShell.LoadPackage( ref ks_packageGuid, out vsPackage );

					if( vsPackage != null )
					{
						// A package of any other type skips the configuration reload.
						VsPackage fi_package = vsPackage as VsPackage;

						if( fi_package != null )
                        {
							IPackageService packageService = ( IPackageService ) ServiceManager.Services.GetService( typeof( IPackageService ) );

                            if (packageService != null)
                            {
                                if (packageService.ServiceProvider != null)
                                {
                                    ((VsPackage)packageService.Package).RuleConfigurationFile.FilePath = Path.Combine(path, "Configuration.gdc");
                                    // Reloads the rules from the copy in the new folder, whose
                                    // path was set on the line above.
                                    fi_package.LoadConfiguration();
                                }
                            }
						}
					}
				}
				
				// Update options with new settings.
				mOptions.TrueAsText = c_cmbTrueAsText.Text;
				mOptions.FalseAsText = c_cmbFalseAsText.Text;
				mOptions.NullAsText = c_cmbNullAsText.Text;
				mOptions.InitialCommentCustomText = c_txtCustomText.Text;
			    mOptions.SingleLine = c_chkKeepSingleLine.Checked;
				// The cast from decimal cannot overflow, because the control limits the value to 0
				// to 1000.
				mOptions.MaxLineChars = (int) c_numMaxLineChars.Value;
			}
			// Proxy and update properties are saved even when mOptions is null.
			IPropertyService propertySvc = ( IPropertyService ) ServiceManager.Services.GetService( typeof( IPropertyService ) );
			// Booleans are stored as the text "True" or "False".
			propertySvc.SetProperty( "DetectProxy", c_rdoDetectProxy.Checked.ToString() );
			propertySvc.SetProperty( "ProxyHost", c_txtHostAddress.Text );
			propertySvc.SetProperty( "ProxyPort", c_txtPort.Text );
			propertySvc.SetProperty( "ProxyRequiresAuthentication", c_chkProxy.Checked.ToString() );
			propertySvc.SetProperty( "ProxyUserName", c_txtUsername.Text );
			propertySvc.SetCryptedProperty( "ProxyPassword", c_txtPassword.Text );
			propertySvc.SetProperty( "CheckNewVersion", c_chkCheckUpdatesOnStartup.Checked.ToString() );
			// Stores the visible item text, so FindStringExact in OnActivate can match it on the
			// next activation.
			propertySvc.SetProperty( "CheckUpdateFrequency", c_cmbCheckUpdates.GetItemText( c_cmbCheckUpdates.SelectedItem ) );
		}

		/// <summary>
		/// Validate custom text.
		/// </summary>
		/// <returns>
		/// Validation result describing whether page settings are valid.
		/// </returns>
		protected override ValidationResult OnValidate()
		{
            // Uses the same validator as the live check in c_txtCustomText_TextChanged, so the
            // page cannot pass validation with text that shows an error marker.
            SettingValidationResult result = mCustomTextValidator.Validate(c_txtCustomText.Text);
			
			if (!result.ValidationSuccessful)
			{
				return new ValidationResult(false, result.Message);
			}
				
			return ValidationResult.Valid;
		}
        
		#endregion

		#region Event Handlers

	    /// <summary>
	    /// Handles both radio buttons; only the Detect button's state is read, and the proxy fields
	    /// are enabled only when the custom proxy is chosen.
	    /// </summary>
	    private void EnableDisableCustomProxy( object sender, EventArgs e )
	    {
	        bool newState = !c_rdoDetectProxy.Checked;

            // The Enabled value of c_grpProxyMethods also serves as the flag that
            // Authentication_CheckedChanged reads.
            c_grpProxyMethods.Enabled =
	        c_txtHostAddress.Enabled =
	        c_txtPort.Enabled =
	        c_chkProxy.Enabled = newState;

            // Refreshes the credential fields, which depend on both this state and the
            // authentication check box.
            Authentication_CheckedChanged(this, EventArgs.Empty);
	    }

        /// <summary>
        /// Credentials are editable only when authentication is checked and a custom proxy is used:
        /// custom plus checked enables them, while automatic detection plus checked still disables
        /// them.
        /// </summary>
        private void Authentication_CheckedChanged(object sender, System.EventArgs e)
        {
            if (c_chkProxy.Checked)
            {
                c_lblUsername.Enabled =
                c_lblPassword.Enabled =
                c_txtUsername.Enabled =
                c_txtPassword.Enabled = c_grpProxyMethods.Enabled;
            }
            else
            {
                c_lblUsername.Enabled =
                c_lblPassword.Enabled =
                c_txtUsername.Enabled =
                c_txtPassword.Enabled = false;
            }

            if (!mInit)
            {
                OnContentChanged(e);
            }
        }

		/// <summary>
		/// Tests the values currently in the controls, saved or not; any exception is logged, and
		/// the failure message follows.
		/// </summary>
		private void TestButton_Click(object sender, System.EventArgs e)
		{
            // GetTempFileName creates an empty file, so success also needs a non-zero length and
            // not just an existing file.
            string tempFilePath = Path.GetTempFileName();

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                GetFileFromWeb(@"https://ws.vendor.example/ProxyTest/proxytest.zip", tempFilePath);

                if (File.Exists(tempFilePath))
                {
                    if (new FileInfo(tempFilePath).Length > 0)
                    {
                        DialogResult result = MessageBox.Show(this, "Success! Your internet settings are correct.", this.TopLevelControl.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        // Skips the failure message; the finally block still restores the cursor
                        // and deletes the file.
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                TalreLio.GhostDoc.Logging.WriteError("TestButton_Click", ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;

                try
                {
                    // A failed delete is ignored, so that cleanup cannot hide the test result.
                    File.Delete(tempFilePath);
                }
                catch
                { }
            }

            DialogResult failureResult = MessageBox.Show(this, "Failure! Your internet settings are incorrect.", this.TopLevelControl.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Despite its name, this handles the update check box and the frequency combo box: Check
        /// Now is enabled only while the check box is checked.
        /// </summary>
        private void c_btnUpdateNow_Click(object sender, System.EventArgs e)
        {
            this.c_btnUpdateNow.Enabled = c_chkCheckUpdatesOnStartup.Checked;
            if ( !mInit )
                OnContentChanged( e );
        }

        /// <summary>
        /// Runs the update command through the host's application object, and does nothing when the
        /// service is missing.
        /// </summary>
        private void c_btnCheckUpdates_Click(object sender, System.EventArgs e)
        {
            IAmbienceAddInService addInSvc = ( IAmbienceAddInService ) ServiceManager.Services.GetService( typeof( IAmbienceAddInService ) );
            if( addInSvc != null )
            {
                addInSvc.ApplicationObject.ExecuteCommand( "Tools.TalreLio.LorvoLor.CheckForUpdates", "" );
            }
        }

        /// <summary>
        /// Shared by the macro combo boxes and the proxy text boxes, so they only mark the page as
        /// changed outside loading.
        /// </summary>
        private void Setting_Changed(object sender, System.EventArgs e)
        {
            if (!mInit)
            {
                OnContentChanged(e);
            }
        }

        /// <summary>
        /// Setting the text box from the dialog raises TextChanged, which validates the text and
        /// marks the page as changed.
        /// </summary>
        private void c_btnEditCustomText_Click(object sender, System.EventArgs e)
        {
            TemplateStringEditorDialog editor = new TemplateStringEditorDialog();
            editor.TemplateText = c_txtCustomText.Text;
            editor.RuleArgsType = typeof(EnvironmentArgs);
            if (editor.ShowDialog() == DialogResult.OK)
            {
                c_txtCustomText.Text = editor.TemplateText;
            }
        }

        private void c_txtConfigurationFolderPath_TextChanged(object sender, System.EventArgs e)
        {
            if (!mInit)
            {
                OnContentChanged(e);
            }
        }

        /// <summary>
        /// The error is cleared first, so text that has become valid loses its marker; invalid text
        /// gets the validator's message.
        /// </summary>
        private void c_txtCustomText_TextChanged(object sender, System.EventArgs e)
        {
            if (!mInit)
            {
                OnContentChanged(e);
            }

			c_errOptions.SetError( c_txtCustomText, String.Empty );
           
			SettingValidationResult result = mCustomTextValidator.Validate(c_txtCustomText.Text);

            if (!result.ValidationSuccessful)
            {
                c_errOptions.SetError(c_txtCustomText, result.Message);
            }        
        }

        private void c_lblAuthenticationInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the help file at the topic keyword registered for this page.
            Help.ShowHelp(this, c_hlpOptions.HelpNamespace, HelpNavigator.Topic, c_hlpOptions.GetHelpKeyword(this));
        }

        private void c_chkKeepSingleLine_CheckedChanged(object sender, System.EventArgs e)
        {
            // The character limit is editable only while single-line mode is checked.
            c_numMaxLineChars.Enabled = c_chkKeepSingleLine.Checked;
            
            if (!mInit)
            {
                OnContentChanged(e);
            }
        }

        private void c_numMaxLineChars_ValueChanged(object sender, System.EventArgs e)
        {
            if (!mInit) OnContentChanged(e);
        }

        /// <summary>
        /// Places the number box and its label just right of the auto-sized check box; for example,
        /// a check box at X 8 with width 159 puts the number box at 172 and, with width 39, the
        /// label at 216.
        /// </summary>
        private void ProxyOptionsPage_Load(object sender, EventArgs e)
        {
            this.c_numMaxLineChars.Location = new Point(
                this.c_chkKeepSingleLine.Location.X + this.c_chkKeepSingleLine.Width + 5,
                this.c_numMaxLineChars.Location.Y);
            this.c_lblChars.Location = new Point(
                this.c_numMaxLineChars.Location.X + this.c_numMaxLineChars.Width + 5,
                this.c_lblChars.Location.Y);
        }

        /// <summary>
        /// The dialog starts at the typed folder when it exists, otherwise at the saved path, so
        /// mOptions must be set before Browse is used.
        /// </summary>
        private void c_btnBrowse_Click(object sender, System.EventArgs e)
        {
			if ((c_txtConfigurationFolderPath.Text.Length > 0) && (Directory.Exists(c_txtConfigurationFolderPath.Text)))
            {
				c_fbdBrowseFolder.SelectedPath = c_txtConfigurationFolderPath.Text;
            }
			else
            {
				c_fbdBrowseFolder.SelectedPath = mOptions.ConfigurationFolderPath;
            }
			c_fbdBrowseFolder.Description = "Please select configuration folder path:";

			if (c_fbdBrowseFolder.ShowDialog() == DialogResult.OK)
			{
				// Only an existing folder is accepted; copying the configuration waits until
				// OnDeactivate.
				if (Directory.Exists(c_fbdBrowseFolder.SelectedPath))	
				{
					c_txtConfigurationFolderPath.Text = c_fbdBrowseFolder.SelectedPath;
				}
			}
        }

        private void c_btnAssign_Click( object sender, System.EventArgs e )
        {
            // Without DTE no binding can be made, so the fallback message is shown instead.
            if( m_EnvDTE != null )
            {
                bool result = AssignHotkey();
            }
            else
            {
                ShowHotkeyAssignmentFixMessage();
            }
        }

        private void ShowHotkeyAssignmentFixMessage()
        {
            DialogResult result = MessageBox.Show(this,
                "The key binding could not be created automatically." + Environment.NewLine + Environment.NewLine + "The following page will guide you on how to continue.", PageHeaderText, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Both controls are disabled so assignment is not tried again from this page instance.
            c_btnAssign.Enabled = false;
            c_cmbHotkey.Enabled = false;
        }

        private void HandleException( Exception exc )
        {
            DialogResult result = MessageBox.Show(this,
                "Unexpected error while creating the key binding:" + Environment.NewLine +
                exc.ToString(), PageHeaderText, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // As in the fallback message, the controls are disabled after an error is shown.
            c_btnAssign.Enabled = false;
            c_cmbHotkey.Enabled = false;
        }

        /// <summary>
        /// Assigns the selected hotkey to the document command.
        /// </summary>
        /// <returns>True if keybinding creation was successful, otherwise false.</returns>
        private bool AssignHotkey()
        {
            EnvDTE.Command cd = null;
            try
            {
                cd = TalreLio.Core.Wrappers.DTEWrapper.GetCommands( m_EnvDTE ).Item( "Tools.TalreLio.LorvoLor.DocumentThis", -1 );
                
                // Determine the localised name of the Text Editor keyboard scope.
                string scope = null;

                // The localized name of the Text Editor scope is taken from an existing binding of
                // Edit.DeleteBackwards.
                foreach( EnvDTE.Command cmd in TalreLio.Core.Wrappers.DTEWrapper.GetCommands( m_EnvDTE ) )
                {
                    if( cmd.Name == "Edit.DeleteBackwards" )
                    {
                        object[] bindings = (object[]) cmd.Bindings;
                        // An empty binding list throws an ApplicationException, which is handled
                        // by the catch below that shows the error dialog.
                        if( bindings.Length == 0 )
                        {
                            throw new ApplicationException( "Couldn't determine the localized name for the \"Text Editor\" keyboard scope." +
                                Environment.NewLine + "Please report this message by sending an email to support@vendor.example" );
                        }
                        string name = (string) bindings[0];
                        // Bindings have the form "Scope::Keys", so "Text Editor::Bksp" gives "Text
                        // Editor"; a binding without "::" makes Substring throw
                        // ArgumentOutOfRangeException, which the ArgumentException catch handles.
                        scope = name.Substring( 0, name.IndexOf("::") );
                        break;
                    }
                }
               
                // When the command or the scope is not found, no binding is written, yet the
                // method still reaches the success path below.
                if (cd != null)
                {
                    // Create the key binding by adding it to the command.
                    if (!String.IsNullOrEmpty(scope))
                    {
                        // Produces a binding such as "Text Editor::Ctrl+Shift+D" from the selected
                        // hotkey.
                        cd.Bindings = scope + "::" + c_cmbHotkey.Text;
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                TalreLio.GhostDoc.Logging.WriteWarning(string.Format("COM exception thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}", e, Environment.NewLine, e.StackTrace));
                // COM failures show the guidance message rather than exception details.
                ShowHotkeyAssignmentFixMessage();
				return false;
            }
            catch (System.ArgumentException ex)
            {
                TalreLio.GhostDoc.Logging.WriteWarning(string.Format("ArgumentException thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}", ex, Environment.NewLine, ex.StackTrace));
                HandleException(ex);
				return false;
            }
            catch (System.ApplicationException exc)
            {
                TalreLio.GhostDoc.Logging.WriteWarning(string.Format("ApplicationException thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}", exc, Environment.NewLine, exc.StackTrace));
                HandleException(exc);
				return false;
            }
            catch( Exception exc )
            {
                TalreLio.GhostDoc.Logging.WriteWarning(string.Format("\"{0}\" exception thrown in AssignHotkeyDialog: {1}{2}Stack trace: {3}",exc.GetType().Name, exc, Environment.NewLine, exc.StackTrace ));
				HandleException( exc );
				return false;
            }

            // Disabled after success as well, so the binding is made once per page instance.
            c_btnAssign.Enabled = false;
            c_cmbHotkey.Enabled = false;
			return true;
        }
		#endregion

		#region Private Methods

        /// <summary>
        /// Builds the proxy from the current control values and writes the response to the file in
        /// 1024-byte chunks, creating or truncating it; errors such as a WebException from
        /// GetResponse reach TestButton_Click.
        /// </summary>
        private void GetFileFromWeb(string url, string destFilePath)
        {
            HttpWebRequest req;

			req = WebRequest.Create( url ) as HttpWebRequest;
            req.Proxy = ProxyHelper2.GetProxy( c_rdoDetectProxy.Checked,
					c_txtHostAddress.Text,
					c_txtPort.Text,
					c_chkProxy.Checked,
					c_txtUsername.Text,
					c_txtPassword.Text
					);
            req.Method = "GET";
            req.AllowAutoRedirect = true;
            HttpWebResponse resp = req.GetResponse() as HttpWebResponse;
            Stream response = resp.GetResponseStream();
            using (FileStream msSend = File.Open(destFilePath, FileMode.Create, FileAccess.Write))
            {
                byte[] dataSize = new byte[1024];
                int count = 0;
				while( ( count = response.Read( dataSize, 0, dataSize.Length ) ) > 0 )
				{
					msSend.Write( dataSize, 0, count );
				}
                msSend.Close();
                response.Close();
                resp.Close();
            }
        }

        private object GetService(object target, Type serviceType)
        {
            // The GUID of the interface type is used as the service identifier.
            return GetService(target, serviceType.GUID);
        }

        private object GetService(object target, Guid serviceGuid)
        {
            object service = null;
            IntPtr serviceIntPtr;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)target;
            var guidService = serviceGuid;
            // The service GUID is also passed as the requested interface ID.
            Guid guidIUnknown = guidService;

            int hr = sp.QueryService(ref guidService, ref guidIUnknown, out serviceIntPtr);

			if( hr != 0 )
            {
                // A failing HRESULT is turned into the matching .NET exception.
                Marshal.ThrowExceptionForHR(hr);
            }
            else if (serviceIntPtr != IntPtr.Zero)
            {
                service = Marshal.GetObjectForIUnknown(serviceIntPtr);
                // The runtime wrapper holds its own reference, so the raw pointer from
                // QueryService is released here.
                Marshal.Release(serviceIntPtr);
            }

            // Null when QueryService succeeds but returns a zero pointer.
            return service;
        }

		#endregion

		#region PropertyPage Collaboration

		/// <summary>
		/// Gets or sets Options to initialize page values.
		/// </summary>
		public TalreLio.GhostDoc.Options Options
		{
			get { return this.mOptions; }
			// Must be set before activation; while it is null, OnActivate loads nothing and
			// OnDeactivate saves only the proxy and update properties.
			set { this.mOptions = value; }
		}

		#endregion
	}
}
