/*
 * An installer class in which each member does no work of its own: it calls a Run or HasValue
 * delegate on a type in the DocumentationMaintenance namespace and passes along its own arguments.
 * The instance members also pass this installer, so the delegates act on the same object. Install
 * and Uninstall are the entry points the installer framework calls, and the constructor sets up
 * components the same way.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;


namespace TalreLio.GhostDoc.Package
{
    /// <summary>
    /// This attribute lets installer tools such as InstallUtil find and run the class.
    /// </summary>
    [RunInstaller(true)]
    public class UpdateInstaller : Installer
    {
        private IContainer components;

        public UpdateInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Performs the installation of GhostDoc
        /// </summary>
        /// <param name="parameters">Installation parameters</param>
        public override void Install(IDictionary parameters)
        {
            // The parameters dictionary goes on unchanged, and the override does not call
            // base.Install itself.
            global::DocumentationMaintenance.InstallStep.Run.Invoke(this, parameters);
        }

        public override void Uninstall(IDictionary parameters)
        {
            global::DocumentationMaintenance.UninstallStep.Run.Invoke(this, parameters);
        }

        private void ReconfigureConfigurationDirectory(IDictionary savedState, string targetDir, bool needPrompt)
        {
            global::DocumentationMaintenance.ConfigurationDirectoryReconfigurer.Run.Invoke(this, savedState, targetDir, needPrompt);
        }

        private void InitializeConfiguration(IDictionary savedState, string targetDir)
        {
            global::DocumentationMaintenance.InstallerConfigurationWriter.Run.Invoke(this, savedState, targetDir);
        }

        private static void MoveCustomConfigurations(string customConfigDir, string backupDir)
        {
            // Being static, this is one of two helpers that send no installer instance, only the
            // two directory paths.
            global::DocumentationMaintenance.CustomConfigurationsMover.Run.Invoke(customConfigDir, backupDir);
        }

        private void UpdateCustomConfigurations(IDictionary savedState, string targetDir, string backupDirBase, string configurationDir)
        {
            global::DocumentationMaintenance.CustomConfigurationsBackup.Run.Invoke(this, savedState, targetDir, backupDirBase, configurationDir);
        }

        private void DisableRemovedPlugins(IDictionary parameters)
        {
            global::DocumentationMaintenance.RemovedPluginsDisabler.Run.Invoke(this, parameters);
        }

        private bool CheckSavedState(IDictionary savedState, string name)
        {
            // The result is whatever boolean the delegate returns for the given name.
            return global::DocumentationMaintenance.SavedStateCheck.HasValue.Invoke(this, savedState, name);
        }

        internal static void InitializeStatics()
        {
            global::DocumentationMaintenance.InstallerStatics.Run.Invoke();
        }

        protected override void Dispose(bool disposing)
        {
            // The override does not call base.Dispose itself and passes the disposing flag on
            // unchanged.
            global::DocumentationMaintenance.InstallerDisposal.Run.Invoke(this, disposing);
        }

        private void InitializeComponent()
        {
            global::DocumentationMaintenance.InstallerComponentsInitializer.Run.Invoke(this);
        }
    }
}
