/*
 * Decides whether a newer setup build, newer rule assemblies or newer rule profiles are available,
 * either from a shared network folder or from a subscription web service, and reports the result
 * through the update wizard. PrepareData arms a one-shot timer so the page is painted before
 * CheckTimer_Tick does the slow work. That handler picks the source from the wizard's mode and the
 * admin/shared-folder settings, stores what it finds on the wizard and calls ForceNextScreen, or
 * leaves the page in a no-updates state with only Finish enabled. The web service is called
 * asynchronously, and its callbacks hand the result back through wizard.SubscriptionUpdate and the
 * checkCompleted flag. TryCheckForUpdates makes the same decisions without any UI and returns its
 * findings through ref parameters.
 */
namespace RuleUpdates
{
    internal sealed class CheckForUpdatesPage : SubscriptionPage
    {
        /// <summary>
        /// Shown on checkingLabel by every path that ends without an update, always together with
        /// disabling Cancel and enabling Finish.
        /// </summary>
        private const string NoUpdatesMessage = "There are no updates available.";
        private const string SubscriptionExpiredMessage = "Your Software Assurance subscription expired.";
        /// <summary>
        /// File-name glob for setup executables in the shared Setup folder; every match contains "
        /// v" and ends in ".exe", and the version parsing in the shared-folder checks relies on
        /// both.
        /// </summary>
        private const string SetupFilePattern = "CodeIt.Right Enterprise * v*.*.*.exe";
        /// <summary>
        /// Marker searched for in setup file names; the version text starts two characters after
        /// it, which is why the parsers add 2 to its index.
        /// </summary>
        private const string VersionPrefix = " v";
        private const string ExeExtension = ".exe";
        /// <summary>
        /// Used both to find rule assemblies in a shared rule folder and to detect leftover files
        /// in the updates path that mark an unfinished previous update.
        /// </summary>
        private const string AssemblyFilePattern = "*.dll";
        /// <summary>
        /// Shows the progress text and, at the end, either the no-updates message or the
        /// pending-update notice; its right edge positions dotLabel.
        /// </summary>
        private System.Windows.Forms.Label checkingLabel;
        /// <summary>
        /// Hidden until ShowSubscriptionInfo reports the subscription state under the no-updates
        /// message; red by default, switched to normal text color for a valid subscription.
        /// </summary>
        private System.Windows.Forms.Label subscriptionInfoLabel;
        private System.Windows.Forms.LinkLabel subscriptionInfoLinkLabel;
        /// <summary>
        /// Sits to the right of checkingLabel, is repositioned on every panel layout and is cleared
        /// once the web service check returns.
        /// </summary>
        private System.Windows.Forms.Label dotLabel;
        /// <summary>
        /// Created on each PrepareData call and dropped on its first tick, so it serves only to
        /// defer the check until the page has been shown.
        /// </summary>
        private System.Windows.Forms.Timer checkTimer;
        /// <summary>
        /// Set to true by either web service callback once the asynchronous call has finished,
        /// whether it succeeded or not; CheckTimer_Tick loops on it while pumping messages.
        /// </summary>
        private bool checkCompleted;
        /// <summary>
        /// Animated image drawn under checkingLabel by CenterPanel_Paint while isWaiting is true.
        /// </summary>
        private System.Drawing.Bitmap waitImage;
        /// <summary>
        /// Guards StartWaiting and StopWaiting so repeated calls do not register the animation
        /// twice, and tells the paint and frame handlers whether to draw.
        /// </summary>
        private bool isWaiting;

        public CheckForUpdatesPage()
        {
            InitializeComponent();
            // The caption is set after InitializeComponent because the base page's CenterPanel
            // must already hold the controls.
            base.PageCaption = "Check for Updates";
            // Loaded here so the image exists before PrepareData can start the animation.
            waitImage = Resources2.pleasewait;
        }

        /// <summary>
        /// Static, so it keeps the last response text that failed to parse as XML across all
        /// instances and across the static TryCheckForUpdates path; each new failure overwrites it.
        /// </summary>
        private static string lastInvalidXml = string.Empty;
        /// <summary>
        /// Builds the controls in code and wires the panel's Layout, Paint and Resize handlers; the
        /// link label starts at the same location as subscriptionInfoLabel and is later moved below
        /// it by CenterPanel_Resize.
        /// </summary>
        private void InitializeComponent()
        {
            checkingLabel = new System.Windows.Forms.Label();
            subscriptionInfoLabel = new System.Windows.Forms.Label();
            subscriptionInfoLinkLabel = new System.Windows.Forms.LinkLabel();
            dotLabel = new System.Windows.Forms.Label();
            base.CenterPanel.SuspendLayout();
            checkingLabel.AutoSize = true;
            checkingLabel.Font = new System.Drawing.Font("Tahoma", 8.25f);
            checkingLabel.Location = new System.Drawing.Point(13, 25);
            checkingLabel.Name = "CheckingForUpdateLabel";
            checkingLabel.Size = new System.Drawing.Size(325, 17);
            checkingLabel.TabIndex = 1;
            checkingLabel.Text = "Checking for updates...";
            subscriptionInfoLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold);
            subscriptionInfoLabel.ForeColor = System.Drawing.Color.Red;
            subscriptionInfoLabel.Location = new System.Drawing.Point(13, 60);
            subscriptionInfoLabel.Name = "SubscriptionInfoLabel";
            subscriptionInfoLabel.Size = new System.Drawing.Size(400, 48);
            subscriptionInfoLabel.TabIndex = 2;
            subscriptionInfoLabel.Text = "";
            subscriptionInfoLabel.Visible = false;
            subscriptionInfoLinkLabel.Location = new System.Drawing.Point(13, 60);
            subscriptionInfoLinkLabel.Name = "SubscriptionInfoLinkLabel";
            subscriptionInfoLinkLabel.Size = new System.Drawing.Size(325, 17);
            subscriptionInfoLinkLabel.TabIndex = 3;
            subscriptionInfoLinkLabel.Tag = "http://vendor.example/codeit.right/subscriptioninfo.aspx";
            subscriptionInfoLinkLabel.Visible = false;
            subscriptionInfoLinkLabel.Text = "&Learn more >>";
            subscriptionInfoLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(SubscriptionInfoLinkLabel_LinkClicked);
            dotLabel.AutoSize = false;
            dotLabel.Font = new System.Drawing.Font("Courier New", 10f);
            dotLabel.Location = new System.Drawing.Point(checkingLabel.Left + checkingLabel.Width, 26);
            dotLabel.Name = "DotLabel";
            dotLabel.Size = new System.Drawing.Size(225, 17);
            dotLabel.TabIndex = 3;
            dotLabel.Text = "";
            base.CenterPanel.Controls.Add(checkingLabel);
            base.CenterPanel.Controls.Add(subscriptionInfoLabel);
            base.CenterPanel.Controls.Add(subscriptionInfoLinkLabel);
            base.CenterPanel.Controls.Add(dotLabel);
            base.CenterPanel.Location = new System.Drawing.Point(175, 0);
            base.CenterPanel.Size = new System.Drawing.Size(445, 394);
            base.CenterPanel.Layout += new System.Windows.Forms.LayoutEventHandler(CenterPanel_Layout);
            base.CenterPanel.Paint += new System.Windows.Forms.PaintEventHandler(CenterPanel_Paint);
            base.CenterPanel.Resize += new System.EventHandler(CenterPanel_Resize);
            this.Name = "CheckForUpdatesPage";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.CenterPanel.ResumeLayout(false);
        }

        /// <summary>
        /// Runs when the page becomes current. Next stays disabled so the user cannot move on until
        /// the check itself forces the next screen, and in mode 'r' the page first refuses to
        /// continue if a previous update is still waiting to be installed.
        /// </summary>
        public override void PrepareData()
        {
            UpdateWizardWindow wizard = base.ParentForm as UpdateWizardWindow;
            if (wizard != null)
            {
                wizard.LaterButtonVisible = false;
                wizard.FinishButtonVisible = false;
                wizard.NextButtonEnabled = false;
            }

            // Only mode 'r' looks for leftover assemblies; when some are found the page ends at
            // once with Finish as the only way out, and no timer is started.
            if (wizard.Mode == 'r')
            {
                if (IsPreviousUpdatePending())
                {
                    wizard.CancelButtonEnabled = false;
                    wizard.FinishButtonEnabled = true;
                    // AutoSize is turned off and the height fixed at 34 pixels so that the
                    // two-line message, split by its newline, fits on the label.
                    checkingLabel.AutoSize = false;
                    checkingLabel.Height = 34;
                    checkingLabel.Text = "Installing previous rule update was not completed.\nPlease close all instances of Visual Studio and try again.";
                    UpdateCheckProgram.LogMessage("Finish without updating because previous update was not finished.");
                    return;
                }
            }

            // The animation starts before the timer so that the wait image is visible during the
            // 100 ms before CheckTimer_Tick begins its blocking work.
            StartWaiting();
            checkTimer = new System.Windows.Forms.Timer();
            checkTimer.Tick += new System.EventHandler(CheckTimer_Tick);
            checkTimer.Enabled = true;
            checkTimer.Interval = 100;
            // Pumps pending messages so the page and the first animation frame are painted before
            // control returns to the wizard.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Always accepts the page; moving forward is controlled by ForceNextScreen and by the
        /// button states set during the check.
        /// </summary>
        public override bool ValidateData()
        {
            return true;
        }

        /// <summary>
        /// Keeps the link label directly under the subscription label whenever that label is
        /// visible. For example, a label at Y=60 with height 48 puts the link at Y=108.
        /// ShowSubscriptionInfo calls this directly after changing the text.
        /// </summary>
        private void CenterPanel_Resize(object sender, System.EventArgs e)
        {
            if (subscriptionInfoLabel.Visible)
            {
                System.Windows.Forms.LinkLabel linkLabel = subscriptionInfoLinkLabel;
                System.Drawing.Point location = subscriptionInfoLabel.Location;
                linkLabel.Top = location.Y + subscriptionInfoLabel.Height;
            }
        }

        /// <summary>
        /// Opens the target stored in the sender's Tag through the shell, so the system's default
        /// handler for that kind of target is used.
        /// </summary>
        private void SubscriptionInfoLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName = (string)((System.Windows.Forms.LinkLabel)sender).Tag;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (System.Exception ex)
            {
                // A failure to launch is only logged through the registered handled-exception
                // service; the page stays as it is.
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                exceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Runs on every layout pass so that the dot label follows the right edge of checkingLabel
        /// as its auto-sized width changes with new text.
        /// </summary>
        private void CenterPanel_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
            dotLabel.Location = new System.Drawing.Point(checkingLabel.Left + checkingLabel.Width, 24);
        }

        /// <summary>
        /// Performs the actual check on the UI thread after the timer's first tick, choosing
        /// between the shared-folder route and the web service route, then interpreting the web
        /// service response for the current mode.
        /// </summary>
        private void CheckTimer_Tick(object sender, System.EventArgs e)
        {
            string xml = null;
            // Disabling and unhooking the timer first makes this handler run once only, even
            // though the work below pumps messages and would otherwise let further ticks re-enter
            // it.
            checkTimer.Enabled = false;
            checkTimer.Tick -= new System.EventHandler(CheckTimer_Tick);
            checkTimer = null;
            System.Windows.Forms.Application.DoEvents();
            UpdateWizardWindow wizard = base.ParentForm as UpdateWizardWindow;
            if (wizard != null)
            {
                // WizardTitle carries the pipe-separated parameter string: parts[0] is the
                // installed version, parts[1] names the shared rule folder, and parts[2] to
                // parts[4] are sent to the web service.
                string parameters = wizard.WizardTitle;
                string installedVersion = string.Empty;
                try
                {
                    // The form is kept so the waiting loop can watch its DialogResult for a
                    // cancel.
                    System.Windows.Forms.Form form = FindForm();
                    // The shared folder replaces the web service when the user is not an admin or
                    // when syncing from the shared folder is configured; in mode 'c' that means
                    // looking for a newer setup file there.
                    if (wizard.Mode == 'c')
                    {
                        if (!TalreLio.Core.Constants.Property.IsAdmin() || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder())
                        {
                            CheckSharedFolderForNewVersion(wizard, parameters, installedVersion);
                            StopWaiting();
                            return;
                        }
                    }

                    // In mode 'r' the shared-folder route compares profiles and rule assemblies on
                    // disk. If either list is non-empty, both lists are handed to the wizard, even
                    // when one of them is empty.
                    if (wizard.Mode == 'r')
                    {
                        if (!TalreLio.Core.Constants.Property.IsAdmin() || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder())
                        {
                            System.Collections.ArrayList profiles = GetSharedFolderProfiles();
                            System.Collections.ArrayList rules = GetSharedFolderRuleAssemblies(wizard, parameters);
                            if (rules.Count == 0)
                            {
                                if (profiles.Count == 0)
                                {
                                    wizard.CancelButtonEnabled = false;
                                    wizard.FinishButtonEnabled = true;
                                    checkingLabel.Text = NoUpdatesMessage;
                                    StopWaiting();
                                    return;
                                }
                            }

                            wizard.PendingRules = rules;
                            wizard.PendingProfiles = profiles;
                            wizard.ForceNextScreen();
                            StopWaiting();
                            return;
                        }
                    }

                    // Web service route. For example, parameters "A|B|C|D|E" give installedVersion
                    // "A" and send "C|D|E" for the new-version check, while the rule check below
                    // sends "B|C|D|E". The service object is passed as the async state so the
                    // callback can end the call on it.
                    if (wizard.Mode == 'c')
                    {
                        System.AsyncCallback newVersionCallback = new System.AsyncCallback(OnNewVersionCheckCompleted);
                        TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions service = new TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions();
                        service.Proxy = TalreLio.Core.Utils.ProxyHelper.GetProxy();
                        string[] parts = parameters.Split('|');
                        installedVersion = parts[0];
                        parameters = string.Concat(new string[] { parts[2], "|", parts[3], "|", parts[4] });
                        service.BeginCheckNewVersionUpdate(System.Text.Encoding.UTF8.GetBytes(parameters), newVersionCallback, service);
                    }
                    else
                    {
                        System.AsyncCallback ruleCallback = new System.AsyncCallback(OnRuleSubscriptionCheckCompleted);
                        TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions service = new TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions();
                        service.Proxy = TalreLio.Core.Utils.ProxyHelper.GetProxy();
                        string[] parts = parameters.Split('|');
                        parameters = string.Concat(new string[] { parts[1], "|", parts[2], "|", parts[3], "|", parts[4] });
                        service.BeginCheckRuleSubscriptionUpdate(System.Text.Encoding.UTF8.GetBytes(parameters), ruleCallback, service);
                    }

                    // Pumps messages until a callback sets checkCompleted, keeping the page
                    // responsive. If the user cancels in the meantime, the form is closed and the
                    // result of the pending call is not used here.
                    while (!checkCompleted)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        if (form.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                        {
                            StopWaiting();
                            form.Close();
                            return;
                        }
                    }

                    StopWaiting();
                }
                catch (System.Exception ex)
                {
                    // Any failure while setting up the call or waiting for it ends the check with
                    // only a log entry; the buttons keep the states PrepareData gave them.
                    UpdateCheckProgram.LogMessage(string.Concat("Finish without updating because of error during getting information from WS: ", ex.Message));
                    StopWaiting();
                    return;
                }

                // From here on, the response is read from wizard.SubscriptionUpdate as filled in
                // by the callbacks; it stays null if ending the call failed or the form is not an
                // UpdateWizardWindow.
                dotLabel.Text = string.Empty;
                string tempFile = string.Empty;
                string updateXml = null;
                TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Update update = wizard.SubscriptionUpdate;
                if (update != null)
                {
                    updateXml = update.UpdateXml;
                }

                try
                {
                    // A missing or empty response is treated as no updates, and the subscription
                    // state may be shown below the message.
                    if (updateXml == null || updateXml.Length == 0)
                    {
                        wizard.CancelButtonEnabled = false;
                        wizard.FinishButtonEnabled = true;
                        checkingLabel.Text = NoUpdatesMessage;
                        ShowSubscriptionInfo();
                        UpdateCheckProgram.LogMessage("Finished without updating. WS returned empty content.");
                        return;
                    }

                    // The response is written to a temporary file and read back before parsing. If
                    // writing fails, tempFile stays empty, File.Exists returns false and the
                    // method falls through to StopWaiting.
                    tempFile = System.IO.Path.GetTempFileName();
                    TalreLio.Core.Services.FileUtilityService.SaveContentToFile(tempFile, updateXml);
                    UpdateCheckProgram.LogMessage("Saved update file content to file: \"" + System.IO.Path.GetFileName(tempFile) + "\"");
                }
                catch (System.Exception ex)
                {
                    UpdateCheckProgram.LogException(ex);
                    UpdateCheckProgram.LogMessage("Finish UpdateRulesCommand without updating because of error during run update rules process.");
                }

                if (System.IO.File.Exists(tempFile))
                {
                    TalreLio.Core.Services.FileUtilityService.GetContentFromFile(tempFile, out xml);
                    if (xml == null)
                    {
                        UpdateCheckProgram.LogMessage("UpdateCheck xml = null");
                    }

                    if (xml != null)
                    {
                        UpdateCheckProgram.LogMessage("UpdateCheck xml = " + xml);
                        // Double quotes around the text, if present, are stripped before parsing.
                        xml = xml.Trim('"');
                        try
                        {
                            // XmlResolver is null so that loading cannot pull in external entities
                            // or DTDs.
                            System.Xml.XmlDocument document = new System.Xml.XmlDocument { XmlResolver = null };
                            document.LoadXml(xml);
                            if (document.DocumentElement != null)
                            {
                                // Mode 'r' expects a /CirRuleUpdate document and mode 'c' a
                                // /CirUpdate document; any other mode leaves the page unchanged.
                                char mode = wizard.Mode;
                                if (mode != 'c')
                                {
                                    if (mode == 'r')
                                    {
                                        System.Xml.XmlNodeList assemblyNodes = document.SelectNodes("/CirRuleUpdate/Assemblies/Assembly");
                                        if (assemblyNodes != null)
                                        {
                                            // Only the entries that differ from the installed
                                            // files survive; when none do, the page ends with the
                                            // no-updates message but without the subscription
                                            // line.
                                            System.Collections.ArrayList updatedAssemblies = GetUpdatedAssemblies(assemblyNodes);
                                            if (updatedAssemblies.Count == 0)
                                            {
                                                wizard.CancelButtonEnabled = false;
                                                wizard.FinishButtonEnabled = true;
                                                checkingLabel.Text = NoUpdatesMessage;
                                                return;
                                            }

                                            System.Xml.XmlNode ruleUpdateNode = document.SelectSingleNode("/CirRuleUpdate");
                                            if (ruleUpdateNode != null)
                                            {
                                                // The whole /CirRuleUpdate node is handed to
                                                // NewRuleUpdate, next to the filtered list of
                                                // assemblies.
                                                wizard.NewRuleUpdate = new TalreLio.CodeItRight.Sdk.Core.UpdateCheck.NewRuleUpdate(ruleUpdateNode);
                                            }

                                            wizard.PendingRules = updatedAssemblies;
                                            wizard.ForceNextScreen();
                                        }
                                    }
                                }
                                else
                                {
                                    string newVersionText = string.Empty;
                                    System.Xml.XmlNode versionNode = document.SelectSingleNode("/CirUpdate");
                                    if (versionNode != null)
                                    {
                                        VersionInfo versionInfo = new VersionInfo(versionNode);
                                        // The offered build counts as new only when CompareVersion
                                        // returns exactly 1; equal and older versions both end
                                        // with the no-updates message.
                                        if (versionInfo.CompareVersion(installedVersion) != 1)
                                        {
                                            wizard.CancelButtonEnabled = false;
                                            wizard.FinishButtonEnabled = true;
                                            checkingLabel.Text = NoUpdatesMessage;
                                            ShowSubscriptionInfo();
                                            UpdateCheckProgram.LogMessage("Finished without updating. WS returned the same build version.");
                                            return;
                                        }

                                        // The parsed version is handed to the wizard, which moves
                                        // on; the check ends here without deleting the temp file
                                        // until the finally block runs.
                                        wizard.UpdateInfo = versionInfo;
                                        wizard.ForceNextScreen();
                                        return;
                                    }

                                    // newVersionText is never assigned after it is set to empty,
                                    // so this branch runs whenever the response has no /CirUpdate
                                    // root.
                                    if (newVersionText.Length == 0)
                                    {
                                        wizard.CancelButtonEnabled = false;
                                        wizard.FinishButtonEnabled = true;
                                        checkingLabel.Text = NoUpdatesMessage;
                                        ShowSubscriptionInfo();
                                        return;
                                    }
                                }
                            }
                        }
                        catch (System.Xml.XmlException)
                        {
                            // A response that is not well-formed XML is remembered and logged,
                            // then handled the same way as an empty response.
                            lastInvalidXml = xml;
                            if (xml != null)
                            {
                                UpdateCheckProgram.LogMessage("XmlException xml = \"" + xml + "\"");
                            }

                            wizard.CancelButtonEnabled = false;
                            wizard.FinishButtonEnabled = true;
                            checkingLabel.Text = NoUpdatesMessage;
                            ShowSubscriptionInfo();
                        }
                        catch (System.Exception ex)
                        {
                            // Any other failure while interpreting the response is logged and also
                            // ends in the no-updates state.
                            UpdateCheckProgram.LogException(ex);
                            wizard.CancelButtonEnabled = false;
                            wizard.FinishButtonEnabled = true;
                            checkingLabel.Text = NoUpdatesMessage;
                            ShowSubscriptionInfo();
                        }
                        finally
                        {
                            try
                            {
                                // The temporary file is deleted whatever happened while parsing; a
                                // failed delete is logged and does not prevent the final log
                                // entry.
                                System.IO.File.Delete(tempFile);
                            }
                            catch (System.Exception ex)
                            {
                                UpdateCheckProgram.LogException(ex);
                            }

                            UpdateCheckProgram.LogMessage("UpdateCheck finished.");
                        }
                    }
                }
            }

            // Reached by the paths that did not return earlier; StopWaiting does nothing when
            // waiting has already stopped, so a second call is harmless.
            StopWaiting();
        }

        /// <summary>
        /// Completion callback for BeginCheckNewVersionUpdate. It ends the call on the service
        /// instance passed as async state and stores the returned update on the wizard; an
        /// exception from ending the call is logged and leaves SubscriptionUpdate as it was.
        /// </summary>
        private void OnNewVersionCheckCompleted(System.IAsyncResult result)
        {
            if (result != null)
            {
                if (result.IsCompleted)
                {
                    TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions service = result.AsyncState as TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions;
                    service.Proxy = TalreLio.Core.Utils.ProxyHelper.GetProxy();
                    if (service != null)
                    {
                        try
                        {
                            UpdateWizardWindow wizard = base.ParentForm as UpdateWizardWindow;
                            if (wizard != null)
                            {
                                wizard.SubscriptionUpdate = service.EndCheckNewVersionUpdate(result);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            UpdateCheckProgram.LogException(ex);
                        }
                    }

                    // Set whether or not the call succeeded, so that the waiting loop in
                    // CheckTimer_Tick always ends once the call has completed.
                    checkCompleted = true;
                }
            }
        }

        /// <summary>
        /// Same pattern as OnNewVersionCheckCompleted, but ends the rule subscription call; both
        /// callbacks write the same wizard property and the same completion flag.
        /// </summary>
        private void OnRuleSubscriptionCheckCompleted(System.IAsyncResult result)
        {
            if (result != null)
            {
                if (result.IsCompleted)
                {
                    TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions service = result.AsyncState as TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions;
                    service.Proxy = TalreLio.Core.Utils.ProxyHelper.GetProxy();
                    if (service != null)
                    {
                        try
                        {
                            UpdateWizardWindow wizard = base.ParentForm as UpdateWizardWindow;
                            if (wizard != null)
                            {
                                wizard.SubscriptionUpdate = service.EndCheckRuleSubscriptionUpdate(result);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            UpdateCheckProgram.LogException(ex);
                        }
                    }

                    checkCompleted = true;
                }
            }
        }

        /// <summary>
        /// Looks up the file of the given name in the PrivateAssemblies folder under the IDE path
        /// and returns the full name that RemoteLoader reports for it. Returns null when the name
        /// would resolve outside that folder, when no such file exists, or when the lookup throws;
        /// GetUpdatedAssemblies treats null as not installed and therefore as different.
        /// </summary>
        private static string GetInstalledAssemblyFullName(string fileName)
        {
            try
            {
                string privateAssembliesPath = System.IO.Path.Combine(UpdateCheckProgram.GetIdePath(), "PrivateAssemblies");
                string assemblyPath = System.IO.Path.Combine(privateAssembliesPath, fileName);
                // The containment check comes first, so a name such as "..\x.dll" never reaches
                // the file lookup.
                if (IsPathInsideFolder(privateAssembliesPath, fileName) && System.IO.File.Exists(assemblyPath))
                {
                    string fullName = string.Empty;
                    TalreLio.References.RemoteLoader loader = new TalreLio.References.RemoteLoader();
                    fullName = loader.GetAssemblyFullName(assemblyPath, TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogFileName);
                    return fullName;
                }
            }
            catch (System.Exception ex)
            {
                UpdateCheckProgram.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Builds a collection of the profile files in the application's Profiles folder, each
        /// paired with the name stored inside it. Returns null rather than an empty collection when
        /// the folder is missing; files whose name cannot be read are left out.
        /// </summary>
        private static TalreLio.CodeItRight.UpdateCheck.ProfileUpdateCollection GetInstalledProfiles()
        {
            string applicationDirectory = TalreLio.Core.Constants.ApplicationDirectory;
            string profilesDirectory = System.IO.Path.Combine(applicationDirectory, "Profiles");
            if (!TalreLio.Core.Services.FileUtilityService.DirectoryExists(profilesDirectory))
            {
                return null;
            }

            TalreLio.CodeItRight.UpdateCheck.ProfileUpdateCollection profiles = new TalreLio.CodeItRight.UpdateCheck.ProfileUpdateCollection();
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(profilesDirectory);
            System.IO.FileInfo[] files = directory.GetFiles("*.profile.xml");
            for (int count = files.Length, index = 0; index < count; index++)
            {
                System.IO.FileInfo file = files[index];
                string profileName = GetProfileName(file.FullName);
                if (profileName != null)
                {
                    profiles.Add(new TalreLio.CodeItRight.UpdateCheck.ProfileUpdate(file.FullName, profileName));
                }
            }

            return profiles;
        }

        /// <summary>
        /// Returns the Name attribute of the root RulesProfile element of the given file, or null
        /// when the path is null, the file is missing, the root element has another name, or
        /// loading fails. A root without a Name attribute throws inside the try, so it also yields
        /// null after logging.
        /// </summary>
        private static string GetProfileName(string path)
        {
            if (path != null)
            {
                if (System.IO.File.Exists(path))
                {
                    try
                    {
                        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                        document.Load(path);
                        if (document != null)
                        {
                            System.Xml.XmlNode profileNode = document.SelectSingleNode("/TalreLio.CodeItRight.RulesEngine.RulesProfile");
                            if (profileNode != null)
                            {
                                return profileNode.Attributes["Name"].Value;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        UpdateCheckProgram.LogException(ex);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reduces the Assembly entries of a rule update response to those that differ from what is
        /// installed. Entries whose File attribute resolves outside the Help folder are skipped. An
        /// entry with an empty Name and a Checksum property is compared by MD5 against the file in
        /// Help; any other entry is compared by assembly full name against PrivateAssemblies. A
        /// missing File, Name, CacheName or Size attribute throws, and both callers catch that.
        /// </summary>
        private static System.Collections.ArrayList GetUpdatedAssemblies(System.Xml.XmlNodeList assemblyNodes)
        {
            System.Collections.ArrayList updatedAssemblies = new System.Collections.ArrayList();
            string helpPath = System.IO.Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath, "Help");
            for (int count = assemblyNodes.Count, index = 0; index < count; index++)
            {
                System.Xml.XmlNode node = assemblyNodes[index];
                string file = node.Attributes["File"].Value;
                if (!IsPathInsideFolder(helpPath, file))
                {
                    // The bad file name is logged and the entry dropped, so one bad entry does not
                    // stop the remaining ones.
                    UpdateCheckProgram.LogMessage("Skipped update entry with invalid file name: \"" + file + "\"");
                    continue;
                }

                string name = node.Attributes["Name"].Value;
                string cacheName = node.Attributes["CacheName"].Value;
                string size = node.Attributes["Size"].Value;
                string properties = string.Empty;
                if (node.Attributes["Properties"] != null)
                {
                    properties = node.Attributes["Properties"].Value;
                }

                // Checksum case. For example, Properties "Checksum=ABC" splits into "Checksum" and
                // "ABC". A different key skips the entry entirely, a checksum equal to the
                // installed one (ignoring case) skips it as unchanged, and a differing checksum or
                // a missing local file adds it.
                if (name.Length == 0)
                {
                    if (properties.Length > 0)
                    {
                        string[] property = properties.Split('=');
                        if (property == null)
                        {
                            continue;
                        }

                        if (string.Compare(property[0], "Checksum", true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                        {
                            continue;
                        }

                        string checksum = property[1];
                        if (System.IO.File.Exists(System.IO.Path.Combine(helpPath, file)))
                        {
                            // The local file in Help is hashed with GetFileChecksum; if hashing
                            // fails it returns an empty string, which compares as different and so
                            // adds the entry.
                            string installedChecksum = GetFileChecksum(System.IO.Path.Combine(helpPath, file));
                            if (string.Compare(checksum, installedChecksum, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                continue;
                            }

                            updatedAssemblies.Add(new TalreLio.CodeItRight.Sdk.Core.UpdateCheck.RuleAssemblyInformation(file, name, cacheName, size));
                            continue;
                        }

                        updatedAssemblies.Add(new TalreLio.CodeItRight.Sdk.Core.UpdateCheck.RuleAssemblyInformation(file, name, cacheName, size));
                        continue;
                    }
                }

                // Entries with a Name, and entries with an empty Name and no Properties, arrive
                // here. When the name differs from the installed full name (ignoring case), or
                // nothing is installed and the lookup returns null, the entry is added.
                string installedName = GetInstalledAssemblyFullName(file);
                if (string.Compare(name, installedName, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    updatedAssemblies.Add(new TalreLio.CodeItRight.Sdk.Core.UpdateCheck.RuleAssemblyInformation(file, name, cacheName, size));
                }
            }

            return updatedAssemblies;
        }

        /// <summary>
        /// Tells whether fileName, combined with folder and normalised, stays within folder. The
        /// folder gets exactly one trailing separator, so a sibling such as "Help2" does not pass
        /// as inside "Help". Example: folder "C:\App\Help" with "..\x.dll" normalises to
        /// "C:\App\x.dll", which does not start with "C:\App\Help\", so the result is false. A
        /// rooted fileName replaces the folder in Path.Combine and is rejected unless it points
        /// inside. Case is ignored; null or empty names give false.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            string fullFolder = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, fileName));
            return fullPath.StartsWith(fullFolder, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the MD5 of the whole file as lowercase hex, built byte by byte with the "x"
        /// format, which adds no padding: byte 0x0A contributes "a" and 0xFF contributes "ff". Only
        /// a checksum written the same way can match it. Any failure, including the file being in
        /// use, since it is opened with FileShare.None, is logged and yields an empty string.
        /// </summary>
        private static string GetFileChecksum(string path)
        {
            try
            {
                System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                try
                {
                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                    // The whole file is read into one buffer sized to the stream length before
                    // hashing.
                    byte[] content = new byte[stream.Length];
                    reader.Read(content, 0, content.Length);
                    System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] hash = md5.ComputeHash(content);
                    reader.Close();
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    if (hash != null)
                    {
                        int length = hash.Length;
                        for (int index = 0; index < length; index++)
                        {
                            builder.Append(hash[index].ToString("x"));
                        }
                    }

                    return builder.ToString();
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }
            }
            catch (System.Exception ex)
            {
                UpdateCheckProgram.LogException(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// A previous update counts as pending when the updates folder from UpdateCheckProgram
        /// exists and still holds at least one .dll file; a null path or a missing folder means
        /// nothing is pending.
        /// </summary>
        private static bool IsPreviousUpdatePending()
        {
            string updatesPath = UpdateCheckProgram.GetUpdatesPath();
            if (updatesPath != null)
            {
                if (System.IO.Directory.Exists(updatesPath))
                {
                    System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(updatesPath);
                    System.IO.FileInfo[] files = directory.GetFiles(AssemblyFilePattern);
                    if (files != null && files.Length > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Starts the frame animation of the wait image and marks the page as waiting; the repaint
        /// and the message pump let the first frame appear at once.
        /// </summary>
        public void StartWaiting()
        {
            if (!isWaiting)
            {
                System.Drawing.ImageAnimator.Animate(waitImage, new System.EventHandler(OnWaitImageFrameChanged));
                isWaiting = true;
                base.CenterPanel.Invalidate();
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Clears the waiting flag and repaints, which removes the wait image because
        /// CenterPanel_Paint draws it only while waiting; OnWaitImageFrameChanged ignores further
        /// frames once the flag is clear.
        /// </summary>
        public void StopWaiting()
        {
            if (isWaiting)
            {
                isWaiting = false;
                base.CenterPanel.Invalidate();
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Raised by ImageAnimator on each frame change; it advances the frame and repaints only
        /// while waiting. Exceptions are ignored so a failure here never propagates into the
        /// animator's callback.
        /// </summary>
        private void OnWaitImageFrameChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (isWaiting)
                {
                    System.Drawing.ImageAnimator.UpdateFrames();
                    base.CenterPanel.Invalidate();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Draws the current frame 4 pixels below checkingLabel while waiting; drawing errors are
        /// ignored so the rest of the panel still paints.
        /// </summary>
        private void CenterPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                if (isWaiting)
                {
                    e.Graphics.DrawImage(waitImage, new System.Drawing.Point(checkingLabel.Left, checkingLabel.Top + checkingLabel.Height + 4));
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs the whole check without UI and reports through the ref parameters and the return
        /// value: true when a newer setup, changed rules or profiles, or a changed shared
        /// dictionary was found. Parameters use the same pipe layout as WizardTitle. The
        /// shared-folder route applies under the same admin/sync condition as the wizard page;
        /// otherwise the web service is asked first for a new version and then for rule updates.
        /// </summary>
        internal static bool TryCheckForUpdates(string parameters, ref System.Collections.ArrayList rules, ref System.Collections.ArrayList profiles, ref VersionInfo versionInfo, ref TalreLio.CodeItRight.Sdk.Core.UpdateCheck.NewRuleUpdate newRuleUpdate, ref TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Update update)
        {
            string xml = null;
            string updateXml = string.Empty;
            string installedVersion = string.Empty;
            if (!TalreLio.Core.Constants.Property.IsAdmin() || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder())
            {
                // Unlike the wizard page, this route checks for a pending previous update in every
                // case, then tries a new setup version, then profiles and rules, then the shared
                // dictionary, and stops at the first hit.
                if (IsPreviousUpdatePending())
                {
                    return false;
                }

                string[] parts = parameters.Split('|');
                installedVersion = parts[0];
                if (TryGetSharedFolderNewVersion(parameters, installedVersion, ref versionInfo))
                {
                    return true;
                }

                if (TryGetSharedFolderProfilesAndRules(parameters, ref rules, ref profiles))
                {
                    return true;
                }

                if (HasSharedDictionaryChanged())
                {
                    return true;
                }

                return false;
            }

            try
            {
                string[] parts = parameters.Split('|');
                installedVersion = parts[0];
                // The parameters are passed through TrimWsParameters before logging, so the log
                // does not carry the raw string.
                UpdateCheckProgram.LogMessage("Run WS CheckNewVersion with params: " + UpdateCheckProgram.TrimWsParameters(parameters));
                TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions service = new TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions();
                service.Proxy = TalreLio.Core.Utils.ProxyHelper.GetProxy();
                System.Text.Encoding encoding = System.Text.Encoding.UTF8;
                // The new-version request sends parts[2] to parts[4]; its response becomes the out
                // update, which the rule request below replaces when no newer version is offered.
                update = service.CheckNewVersionUpdate(encoding.GetBytes(string.Concat(new string[] { parts[2], "|", parts[3], "|", parts[4] })));
                if (update != null)
                {
                    updateXml = update.UpdateXml;
                }
            }
            catch (System.Exception ex)
            {
                UpdateCheckProgram.LogMessage("Finish without updating because of error during getting information from WS: " + ex.Message);
                return false;
            }

            // The rule subscription is asked only when the new-version response does not describe
            // a build newer than installedVersion; a failure in either call ends the check with
            // false.
            if (!IsNewVersionGreaterThanExisting(installedVersion, updateXml))
            {
                try
                {
                    string[] parts = parameters.Split('|');
                    UpdateCheckProgram.LogMessage("Run WS CheckSubscription with params: " + UpdateCheckProgram.TrimWsParameters(parameters));
                    TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions service = new TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Subscriptions();
                    service.Proxy = TalreLio.Core.Utils.ProxyHelper.GetProxy();
                    System.Text.Encoding encoding = System.Text.Encoding.UTF8;
                    update = service.CheckRuleSubscriptionUpdate(encoding.GetBytes(string.Concat(new string[] { parts[1], "|", parts[2], "|", parts[3], "|", parts[4] })));
                    if (update != null)
                    {
                        updateXml = update.UpdateXml;
                    }
                }
                catch (System.Exception ex)
                {
                    UpdateCheckProgram.LogMessage("Finish without updating because of error during getting information from WS: " + ex.Message);
                    return false;
                }
            }

            string tempFile = string.Empty;
            try
            {
                if (updateXml == null || updateXml.Length == 0)
                {
                    UpdateCheckProgram.LogMessage("Finished without updating. WS returned empty content.");
                    return false;
                }

                // Same temporary-file round trip as the wizard page; if saving fails, tempFile
                // stays empty and the method returns false.
                tempFile = System.IO.Path.GetTempFileName();
                TalreLio.Core.Services.FileUtilityService.SaveContentToFile(tempFile, updateXml);
                UpdateCheckProgram.LogMessage("Save update file content to file: \"" + tempFile + "\"");
            }
            catch (System.Exception ex)
            {
                UpdateCheckProgram.LogException(ex);
                UpdateCheckProgram.LogMessage("Finish without updating because of error during running update rules.");
            }

            if (System.IO.File.Exists(tempFile))
            {
                TalreLio.Core.Services.FileUtilityService.GetContentFromFile(tempFile, out xml);
                if (xml == null)
                {
                    UpdateCheckProgram.LogMessage("UpdateCheck xml = null");
                }

                if (xml != null)
                {
                    UpdateCheckProgram.LogMessage("UpdateCheck xml = " + xml);
                    xml = xml.Trim('"');
                    try
                    {
                        UpdateCheckProgram.LogMessage("Loading xml content...");
                        System.Xml.XmlDocument document = new System.Xml.XmlDocument { XmlResolver = null };
                        document.LoadXml(xml);
                        if (document.DocumentElement != null)
                        {
                            UpdateCheckProgram.LogMessage("Loaded xml content successfully.");
                            // A /CirUpdate root is returned as a version update as it stands; no
                            // second version comparison is made here.
                            System.Xml.XmlNode versionNode = document.SelectSingleNode("/CirUpdate");
                            if (versionNode != null)
                            {
                                versionInfo = new VersionInfo(versionNode);
                                return true;
                            }

                            System.Xml.XmlNodeList assemblyNodes = document.SelectNodes("/CirRuleUpdate/Assemblies/Assembly");
                            if (assemblyNodes != null)
                            {
                                // For a rule response, true is returned only when at least one
                                // assembly differs from the installed one; rules is replaced by
                                // the filtered list even when it turns out empty.
                                rules = GetUpdatedAssemblies(assemblyNodes);
                                if (rules.Count == 0)
                                {
                                    return false;
                                }

                                System.Xml.XmlNode ruleUpdateNode = document.SelectSingleNode("/CirRuleUpdate");
                                if (ruleUpdateNode != null)
                                {
                                    newRuleUpdate = new TalreLio.CodeItRight.Sdk.Core.UpdateCheck.NewRuleUpdate(ruleUpdateNode);
                                }

                                return true;
                            }
                        }
                    }
                    catch (System.Xml.XmlException)
                    {
                        // Parse failures are recorded in lastInvalidXml and logged; the method
                        // then returns false after the temporary file has been deleted.
                        lastInvalidXml = xml;
                        if (xml != null)
                        {
                            UpdateCheckProgram.LogMessage("xml = \"" + xml + "\"");
                        }
                    }
                    catch (System.Exception ex)
                    {
                        UpdateCheckProgram.LogException(ex);
                    }
                    finally
                    {
                        try
                        {
                            System.IO.File.Delete(tempFile);
                        }
                        catch (System.Exception ex)
                        {
                            UpdateCheckProgram.LogException(ex);
                        }

                        UpdateCheckProgram.LogMessage("UpdateCheck finished.");
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Parses updateXml and returns true only when it has a /CirUpdate root whose version
        /// compares as exactly 1 against installedVersion. Malformed or empty XML, a different
        /// root, or any other exception give false, so a rule response or a failed call sends the
        /// caller on to the rule subscription check.
        /// </summary>
        private static bool IsNewVersionGreaterThanExisting(string installedVersion, string updateXml)
        {
            try
            {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument { XmlResolver = null };
                document.LoadXml(updateXml);
                if (document.DocumentElement != null)
                {
                    System.Xml.XmlNode versionNode = document.SelectSingleNode("/CirUpdate");
                    if (versionNode != null)
                    {
                        VersionInfo versionInfo = new VersionInfo(versionNode);
                        return versionInfo.CompareVersion(installedVersion) == 1;
                    }
                }
            }
            catch (System.Xml.XmlException)
            {
                lastInvalidXml = updateXml;
                if (updateXml != null)
                {
                    UpdateCheckProgram.LogMessage("IsNewVersionGreaterThenExistingOne xmlResult = \"" + updateXml + "\"");
                }
            }
            catch (System.Exception ex)
            {
                UpdateCheckProgram.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Adds a line under the no-updates message about the subscription in the web service
        /// response; it does nothing on the shared-folder route, where no response was fetched. It
        /// distinguishes an expiration after the response's current date, an expiration of
        /// DateTime.MinValue, any other earlier expiration, and no response at all.
        /// </summary>
        private void ShowSubscriptionInfo()
        {
            if (!TalreLio.Core.Constants.Property.IsAdmin() || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder())
            {
                return;
            }

            UpdateWizardWindow wizard = base.ParentForm as UpdateWizardWindow;
            if (wizard != null)
            {
                TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Update update = wizard.SubscriptionUpdate;
                if (update != null)
                {
                    System.DateTime currentDate = update.CurrentDate;
                    System.DateTime expirationDate = update.ExpirationDate;
                    // Both dates come from the response, so the comparison does not depend on the
                    // local clock. A valid subscription is mentioned, in normal text color, only
                    // when AreUpdatesAvailable is false.
                    if (expirationDate > currentDate)
                    {
                        if (!UpdateCheckProgram.AreUpdatesAvailable())
                        {
                            subscriptionInfoLabel.ForeColor = System.Drawing.SystemColors.ControlText;
                            subscriptionInfoLabel.Visible = true;
                            subscriptionInfoLinkLabel.Visible = false;
                            subscriptionInfoLabel.Text = "Your Software Assurance and Support subscription is good through " + expirationDate.ToShortDateString();
                            CenterPanel_Resize(this, System.EventArgs.Empty);
                        }
                    }
                    else
                    {
                        subscriptionInfoLabel.Visible = true;
                        subscriptionInfoLinkLabel.Visible = true;
                        // DateTime.MinValue is handled apart from a real expiry date: the link is
                        // hidden and the missing-subscription text is set only when no updates are
                        // available. Any other past date shows the expiry date in red with the
                        // link visible.
                        if (expirationDate == System.DateTime.MinValue)
                        {
                            subscriptionInfoLinkLabel.Visible = false;
                            if (!UpdateCheckProgram.AreUpdatesAvailable())
                            {
                                subscriptionInfoLabel.Text = MissingSubscriptionMessage;
                            }
                        }
                        else
                        {
                            subscriptionInfoLabel.Text = "Your Software Assurance and Support subscription expired on " + expirationDate.ToShortDateString();
                        }

                        CenterPanel_Resize(this, System.EventArgs.Empty);
                    }
                }
                else if (!UpdateCheckProgram.AreUpdatesAvailable())
                {
                    subscriptionInfoLabel.Visible = true;
                    if (!UpdateCheckProgram.AreUpdatesAvailable())
                    {
                        subscriptionInfoLabel.Text = MissingSubscriptionMessage;
                    }

                    CenterPanel_Resize(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Wizard-page form of the shared-folder new-version check. It looks in
        /// SharedFolder\Updates\Setup for setup files whose embedded version is newer than
        /// parts[0]; the first one in directory listing order becomes wizard.UpdateInfo and the
        /// wizard moves on. Any other outcome, including a missing folder at any level, ends in the
        /// no-updates state. installedVersion is overwritten from parameters, so the value passed
        /// in is not used.
        /// </summary>
        private void CheckSharedFolderForNewVersion(UpdateWizardWindow wizard, string parameters, string installedVersion)
        {
            string folder = TalreLio.Core.Constants.Folder.SharedFolder;
            if (folder != null)
            {
                if (folder.Length > 0)
                {
                    if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                    {
                        string[] parts = parameters.Split('|');
                        installedVersion = parts[0];
                        folder = System.IO.Path.Combine(folder, "Updates");
                        if (!TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                        {
                            // Creates the Updates folder when it is missing; the Setup folder
                            // below it is never created here, so its absence is only logged.
                            System.IO.Directory.CreateDirectory(folder);
                        }

                        folder = System.IO.Path.Combine(folder, "Setup");
                        if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                        {
                            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(folder);
                            System.IO.FileInfo[] files = directory.GetFiles(SetupFilePattern);
                            for (int count = files.Length, index = 0; index < count; index++)
                            {
                                System.IO.FileInfo file = files[index];
                                string fileName = file.Name;
                                // Example: "Setup v2.1.0.exe" has " v" at index 5, so versionStart
                                // is 7 and ".exe" is found at 12, and the substring of length 5 is
                                // "2.1.0".
                                int versionStart = fileName.IndexOf(VersionPrefix) + 2;
                                int versionEnd = fileName.IndexOf(ExeExtension);
                                if (versionStart > 0 && versionEnd > 0 && versionEnd > versionStart)
                                {
                                    string version = fileName.Substring(versionStart, versionEnd - versionStart);
                                    // CompareVersions(installed, candidate) returning -1 is the
                                    // only result that selects the candidate; the search stops at
                                    // the first such file, not at the highest version.
                                    if (UpdateCheckProgram.CompareVersions(installedVersion, version) == -1)
                                    {
                                        wizard.UpdateInfo = new VersionInfo(file.FullName, version, "");
                                        wizard.ForceNextScreen();
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Every missing level logs the same message with the path reached so
                            // far, then falls through to the no-updates state below.
                            UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because loading \"{0}\" directory doesn't exist", new object[] { folder }));
                        }
                    }
                    else
                    {
                        UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because loading \"{0}\" directory doesn't exist", new object[] { folder }));
                    }
                }
                else
                {
                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because loading \"{0}\" directory doesn't exist", new object[] { folder }));
                }
            }
            else
            {
                UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because loading \"{0}\" directory doesn't exist", new object[] { folder }));
            }

            wizard.CancelButtonEnabled = false;
            wizard.FinishButtonEnabled = true;
            checkingLabel.Text = NoUpdatesMessage;
            ShowSubscriptionInfo();
        }

        /// <summary>
        /// Static counterpart of CheckSharedFolderForNewVersion used by TryCheckForUpdates: same
        /// folder walk, parsing and comparison, but the newer setup file is returned through
        /// versionInfo with true instead of driving the wizard.
        /// </summary>
        private static bool TryGetSharedFolderNewVersion(string parameters, string installedVersion, ref VersionInfo versionInfo)
        {
            string folder = TalreLio.Core.Constants.Folder.SharedFolder;
            if (folder != null)
            {
                if (folder.Length > 0)
                {
                    if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                    {
                        string[] parts = parameters.Split('|');
                        installedVersion = parts[0];
                        folder = System.IO.Path.Combine(folder, "Updates");
                        if (!TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                        {
                            System.IO.Directory.CreateDirectory(folder);
                        }

                        folder = System.IO.Path.Combine(folder, "Setup");
                        if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                        {
                            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(folder);
                            System.IO.FileInfo[] files = directory.GetFiles(SetupFilePattern);
                            for (int count = files.Length, index = 0; index < count; index++)
                            {
                                System.IO.FileInfo file = files[index];
                                string fileName = file.Name;
                                int versionStart = fileName.IndexOf(VersionPrefix) + 2;
                                int versionEnd = fileName.IndexOf(ExeExtension);
                                if (versionStart > 0 && versionEnd > 0 && versionEnd > versionStart)
                                {
                                    string version = fileName.Substring(versionStart, versionEnd - versionStart);
                                    if (UpdateCheckProgram.CompareVersions(installedVersion, version) == -1)
                                    {
                                        versionInfo = new VersionInfo(file.FullName, version, "");
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because loading \"{0}\" directory doesn't exist", new object[] { folder }));
                        }
                    }
                    else
                    {
                        UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because loading \"{0}\" directory doesn't exist", new object[] { folder }));
                    }
                }
                else
                {
                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because loading \"{0}\" directory doesn't exist", new object[] { folder }));
                }
            }
            else
            {
                UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because loading \"{0}\" directory doesn't exist", new object[] { folder }));
            }

            return false;
        }

        /// <summary>
        /// Collects the profile files in SharedFolder\Updates that are either absent from the local
        /// profiles directory or newer there by last write time; an equal or older shared copy is
        /// ignored. Missing folders are not logged and simply give an empty list.
        /// </summary>
        private System.Collections.ArrayList GetSharedFolderProfiles()
        {
            System.Collections.ArrayList profiles = new System.Collections.ArrayList();
            string folder = TalreLio.Core.Constants.Folder.SharedFolder;
            if (folder != null)
            {
                if (folder.Length > 0)
                {
                    if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                    {
                        folder = System.IO.Path.Combine(folder, "Updates");
                        if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                        {
                            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(folder);
                            System.IO.FileInfo[] files = directory.GetFiles("*.profile.xml");
                            TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.RulesEngine.Services.IProfileService));
                            for (int count = files.Length, index = 0; index < count; index++)
                            {
                                System.IO.FileInfo file = files[index];
                                string existingProfile = System.IO.Path.Combine(TalreLio.CodeItRight.RulesEngine.Services.ProfileService.ProfilesDirectory, file.Name);
                                if (System.IO.File.Exists(existingProfile))
                                {
                                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfiles->existing profile \"{0}\", last writeTime: {1}", new object[] { existingProfile, System.IO.File.GetLastWriteTime(existingProfile).ToString() }));
                                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfiles->update profile \"{0}\", last writeTime: {1}", new object[] { file.FullName, file.LastWriteTime.ToString() }));
                                    // Example: a local copy last written at 10:00 and a shared
                                    // copy at 10:05 make the shared one an update; if both show
                                    // 10:05 it is skipped.
                                    if (System.IO.File.GetLastWriteTime(existingProfile) < file.LastWriteTime)
                                    {
                                        UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfiles->update profile \"{0}\"", new object[] { existingProfile }));
                                        profiles.Add(new TalreLio.CodeItRight.RulesEngine.RulesProfile(file.FullName));
                                    }
                                }
                                else
                                {
                                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfiles->new update profile \"{0}\"", new object[] { file.FullName }));
                                    profiles.Add(new TalreLio.CodeItRight.RulesEngine.RulesProfile(file.FullName));
                                }
                            }
                        }
                    }
                }
            }

            return profiles;
        }

        /// <summary>
        /// Lists the rule assemblies in SharedFolder\Updates\&lt;parts[1]&gt; that
        /// CompareAssemblyVersions ranks ahead of the same-named file in the rule service's
        /// RulesDirectory. The Updates folder is not created here; any missing level is logged and
        /// gives an empty list.
        /// </summary>
        private System.Collections.ArrayList GetSharedFolderRuleAssemblies(UpdateWizardWindow wizard, string parameters)
        {
            TalreLio.CodeItRight.RulesEngine.Services.IRuleService ruleService = (TalreLio.CodeItRight.RulesEngine.Services.IRuleService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.RulesEngine.Services.IRuleService));
            string rulesDirectory = ruleService.RulesDirectory;
            System.Collections.ArrayList assemblies = new System.Collections.ArrayList();
            string folder = TalreLio.Core.Constants.Folder.SharedFolder;
            if (folder != null)
            {
                if (folder.Length > 0)
                {
                    if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                    {
                        string[] parts = parameters.Split('|');
                        string ruleFolderName = parts[1];
                        folder = System.IO.Path.Combine(folder, "Updates");
                        if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                        {
                            folder = System.IO.Path.Combine(folder, ruleFolderName);
                            if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                            {
                                System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(folder);
                                System.IO.FileInfo[] files = directory.GetFiles(AssemblyFilePattern);
                                for (int count = files.Length, index = 0; index < count; index++)
                                {
                                    System.IO.FileInfo file = files[index];
                                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEERuleUpdate->comparing \"{0}\" and \"{1}\" assemblies", new object[] { System.IO.Path.Combine(rulesDirectory, file.Name), file.FullName }));
                                    // -1 is the only result that selects the shared file; every
                                    // other result keeps the installed assembly.
                                    int comparison = UpdateCheckProgram.CompareAssemblyVersions(System.IO.Path.Combine(rulesDirectory, file.Name), file.FullName, true);
                                    if (comparison == -1)
                                    {
                                        UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEERuleUpdate->assembly \"{0}\" will be updated", new object[] { System.IO.Path.Combine(rulesDirectory, file.Name) }));
                                        // Entries from the shared folder carry the full source
                                        // path and the bare file name.
                                        assemblies.Add(new TalreLio.CodeItRight.Sdk.Core.UpdateCheck.RuleAssemblyInformation(file.FullName, System.IO.Path.GetFileName(file.FullName)));
                                    }
                                    else
                                    {
                                        UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEERuleUpdate->assembly \"{0}\" will NOT be updated", new object[] { System.IO.Path.Combine(rulesDirectory, file.Name) }));
                                    }
                                }
                            }
                            else
                            {
                                UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because rule's \"{0}\" directory doesn't exist", new object[] { folder }));
                            }
                        }
                        else
                        {
                            UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because rule's \"{0}\" directory doesn't exist", new object[] { folder }));
                        }
                    }
                    else
                    {
                        UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because rule's \"{0}\" directory doesn't exist", new object[] { folder }));
                    }
                }
                else
                {
                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because rule's \"{0}\" directory doesn't exist", new object[] { folder }));
                }
            }
            else
            {
                UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because rule's \"{0}\" directory doesn't exist", new object[] { folder }));
            }

            return assemblies;
        }

        /// <summary>
        /// Reports a change when Shared.dic exists in the shared folder and the local shared
        /// dictionary is missing or differs in size or last write time. Content is not compared: a
        /// copy with the same length and timestamp counts as unchanged, and any timestamp
        /// difference, older or newer, counts as changed. No shared folder or no Shared.dic means
        /// no change.
        /// </summary>
        internal static bool HasSharedDictionaryChanged()
        {
            string folder = TalreLio.Core.Constants.Folder.SharedFolder;
            if (folder != null)
            {
                if (folder.Length > 0)
                {
                    if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                    {
                        System.IO.FileInfo sharedDictionary = new System.IO.FileInfo(System.IO.Path.Combine(folder, "Shared.dic"));
                        if (sharedDictionary.Exists)
                        {
                            System.IO.FileInfo localDictionary = new System.IO.FileInfo(TalreLio.CodeItRight.Sdk.Core.Constants.SharedDictionary);
                            if (!localDictionary.Exists)
                            {
                                return true;
                            }

                            if (sharedDictionary.Length != localDictionary.Length)
                            {
                                return true;
                            }

                            if (sharedDictionary.LastWriteTime != localDictionary.LastWriteTime)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Silent combination of GetSharedFolderProfiles and GetSharedFolderRuleAssemblies: both
        /// ref lists are replaced with new ones, filled from SharedFolder\Updates and its parts[1]
        /// subfolder by the same rules, and true is returned when either list is non-empty.
        /// </summary>
        private static bool TryGetSharedFolderProfilesAndRules(string parameters, ref System.Collections.ArrayList rules, ref System.Collections.ArrayList profiles)
        {
            TalreLio.CodeItRight.RulesEngine.Services.IRuleService ruleService = (TalreLio.CodeItRight.RulesEngine.Services.IRuleService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.RulesEngine.Services.IRuleService));
            string rulesDirectory = ruleService.RulesDirectory;
            rules = new System.Collections.ArrayList();
            profiles = new System.Collections.ArrayList();
            string folder = TalreLio.Core.Constants.Folder.SharedFolder;
            if (folder != null)
            {
                if (folder.Length > 0)
                {
                    if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                    {
                        string[] parts = parameters.Split('|');
                        string ruleFolderName = parts[1];
                        folder = System.IO.Path.Combine(folder, "Updates");
                        if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                        {
                            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(folder);
                            System.IO.FileInfo[] files = directory.GetFiles("*.profile.xml");
                            TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.RulesEngine.Services.IProfileService));
                            int count = files.Length;
                            for (int index = 0; index < count; index++)
                            {
                                System.IO.FileInfo file = files[index];
                                string existingProfile = System.IO.Path.Combine(TalreLio.CodeItRight.RulesEngine.Services.ProfileService.ProfilesDirectory, file.Name);
                                if (System.IO.File.Exists(existingProfile))
                                {
                                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfilesAndRuleUpdateSilent->existing profile \"{0}\", last writeTime: {1}", new object[] { existingProfile, System.IO.File.GetLastWriteTime(existingProfile).ToString() }));
                                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfilesAndRuleUpdateSilent->update profile \"{0}\", last writeTime: {1}", new object[] { file.FullName, file.LastWriteTime.ToString() }));
                                    if (System.IO.File.GetLastWriteTime(existingProfile) < file.LastWriteTime)
                                    {
                                        UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfilesAndRuleUpdateSilent->update profile \"{0}\"", new object[] { existingProfile }));
                                        profiles.Add(new TalreLio.CodeItRight.RulesEngine.RulesProfile(file.FullName));
                                    }
                                }
                                else
                                {
                                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfilesAndRuleUpdateSilent->new update profile \"{0}\"", new object[] { file.FullName }));
                                    profiles.Add(new TalreLio.CodeItRight.RulesEngine.RulesProfile(file.FullName));
                                }
                            }

                            // The rule subfolder is looked up only after the profiles have been
                            // collected; a missing rule subfolder is not logged here and leaves
                            // rules empty.
                            folder = System.IO.Path.Combine(folder, ruleFolderName);
                            if (TalreLio.Core.Services.FileUtilityService.DirectoryExists(folder))
                            {
                                System.IO.DirectoryInfo ruleDirectory = new System.IO.DirectoryInfo(folder);
                                files = ruleDirectory.GetFiles(AssemblyFilePattern);
                                count = files.Length;
                                for (int index = 0; index < count; index++)
                                {
                                    System.IO.FileInfo file = files[index];
                                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfilesAndRuleUpdateSilent->comparing \"{0}\" and \"{1}\" assemblies", new object[] { System.IO.Path.Combine(rulesDirectory, file.Name), file.FullName }));
                                    if (UpdateCheckProgram.CompareAssemblyVersions(System.IO.Path.Combine(rulesDirectory, file.Name), file.FullName, true) == -1)
                                    {
                                        UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfilesAndRuleUpdateSilent->assembly \"{0}\" will be updated", new object[] { System.IO.Path.Combine(rulesDirectory, file.Name) }));
                                        rules.Add(new TalreLio.CodeItRight.Sdk.Core.UpdateCheck.RuleAssemblyInformation(file.FullName, System.IO.Path.GetFileName(file.FullName)));
                                    }
                                    else
                                    {
                                        UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ProcessEEProfilesAndRuleUpdateSilent->assembly \"{0}\" will NOT be updated", new object[] { System.IO.Path.Combine(rulesDirectory, file.Name) }));
                                    }
                                }
                            }
                        }
                        else
                        {
                            UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because rule's \"{0}\" directory doesn't exist", new object[] { folder }));
                        }
                    }
                    else
                    {
                        UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because rule's \"{0}\" directory doesn't exist", new object[] { folder }));
                    }
                }
                else
                {
                    UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because rule's \"{0}\" directory doesn't exist", new object[] { folder }));
                }
            }
            else
            {
                UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish without updating because rule's \"{0}\" directory doesn't exist", new object[] { folder }));
            }

            // Both lists empty means nothing to do; otherwise the counts are logged and the caller
            // receives both lists.
            if (rules.Count == 0)
            {
                if (profiles.Count == 0)
                {
                    return false;
                }
            }

            UpdateCheckProgram.LogMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Finish with updating assemblies: {0}, profiles: {1}", new object[] { rules.Count, profiles.Count }));
            return true;
        }
    }
}
