/*
 * Shows the options dialog for the rule configuration file of the loaded package. A named mutex
 * guards it so that only one such dialog is open across processes. The dialog edits a copy of the
 * file's configuration, and the copy is written back and saved only when the user confirms with
 * OK. The mutex and its ownership flag are kept in fields so the finally block can release and
 * close them on every exit from the guarded section.
 */
namespace DocumentationMaintenance
{
    using EnvDTE;
    using Microsoft.VisualStudio.OLE.Interop;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.GhostDoc;
    using System;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Implementation of the configuration command.
    /// </summary>
    internal class ConfigurationDialogCommand : AddinAbstractCommand
    {
        /// <summary>
        /// Handle to the named mutex held while the dialog is shown; the finally block resets it to
        /// null.
        /// </summary>
        private Mutex mutex;

        /// <summary>
        /// True only while this instance owns the mutex, which tells the finally block that
        /// ReleaseMutex must be called.
        /// </summary>
        private bool isMutexCreated;

        #region Contructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationDialogCommand"/> class.
        /// </summary>
        public ConfigurationDialogCommand()
        {
            this.commandId = 8193;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the status of command registered.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            {
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
            }
        }

        /// <summary>
        /// Executes the command definition.
        /// </summary>
        /// <param name="pvaIn">The input arguments.</param>
        /// <param name="pvaOut">The command output.</param>
        public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
        {
            this.ShowOptions(this.ApplicationObject, OptionType.Own);
        }

        /// <summary>
        /// Shows the options dialog.
        /// </summary>
        /// <param name="application">The <see cref="_DTE"/> that should be used.</param>
        /// <param name="dialogSelection">The <see cref="OptionType"/> that should be preselected.</param>
        public void ShowOptions(_DTE application, OptionType dialogSelection)
        {
            // Requests initial ownership under the class name. Ownership is granted only if this
            // call creates the mutex, so a false isMutexCreated means another holder exists, and
            // the handle is closed without releasing.
            this.mutex = new Mutex(
                true,
                this.GetType().Name,
                out this.isMutexCreated);
            if (!this.isMutexCreated)
            {
                this.mutex.Close();
                this.mutex = null;

                GrowlMessageService messageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                messageService.ShowWarningMessage(
                    String.Concat("The configuration dialog is already open for", Environment.NewLine, "a different instance of Visual Studio"));
                return;
            }

            // If the package service, its provider or the rule file is missing, no dialog is shown
            // and the finally block only frees the mutex.
            try
            {

                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null)
                {
                    if (packageService.ServiceProvider != null)
                    {
                        RuleConfigurationFile ruleFile = ((VsPackage)packageService.Package).RuleConfigurationFile;
                        if (ruleFile != null)
                        {
                            // Called with false before the dialog and again with true after it
                            // closes, bracketing the edit of the rule file.
                            FileFunctions.ClearReadOnlyFile(ruleFile, false);

                            RuleConfiguration ruleConfiguration = new RuleConfiguration();
                            // The dialog works on this copy, so cancelling leaves
                            // ruleFile.Configuration untouched.
                            ruleConfiguration.CopyFrom(ruleFile.Configuration);

                            using (OptionsDialog form = new OptionsDialog(ruleFile, ruleConfiguration, dialogSelection))
                            {
                                DialogResult result = form.ShowDialog(this.GetWinWrapper());
                                if (result == DialogResult.OK)
                                {
                                    // A new instance replaces the file's configuration instead of
                                    // reusing the object the dialog started from.
                                    ruleFile.Configuration = new RuleConfiguration();

                                    ruleFile.Configuration.CopyFrom(ruleConfiguration);

                                    ruleFile.Save();
                                }
                            }
                            FileFunctions.ClearReadOnlyFile(ruleFile, true);
                        }
                    }
                }
            }
            finally
            {
                // ReleaseMutex is called only when the mutex is owned and before Close, because
                // releasing a mutex the thread does not own throws.
                if (this.isMutexCreated)
                {
                    this.mutex.ReleaseMutex();
                    this.isMutexCreated = false;
                }

                if (this.mutex != null)
                {
                    this.mutex.Close();
                    this.mutex = null;
                }
            }
        }

        #endregion
    }
}
