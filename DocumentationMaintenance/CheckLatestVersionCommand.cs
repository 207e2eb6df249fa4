/*
 * Runs a product update check on request. It gathers the current product version, a framework
 * string and a language string, and joins them with a transformed value into one feedback string.
 * That string goes to ProductUpdate.Run under a machine-wide named mutex, so only one update check
 * runs at a time. Settings are read and written through IPropertyService, and progress and
 * failures are logged through IHandledExceptionService. The pre-release choice round-trips through
 * the CheckNewVersion property, and LastUpdateDate is stored only when the caller asks for it and
 * the check did not end early.
 */
using System.Windows.Forms;
namespace DocumentationMaintenance
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using EnvDTE;
    using Microsoft.VisualStudio.OLE.Interop;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.GhostDoc;
    using TalreLio.Update;
    using System.Threading;

    /// <summary>
    /// Implementation of the check latest version command.
    /// </summary>
    internal class CheckLatestVersionCommand : AddinAbstractCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckLatestVersionCommand"/> class.
        /// </summary>
        public CheckLatestVersionCommand()
        {
            this.commandId = 8211;
        }

        /// <summary>
        /// Gets the status of command registered.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            {
                // Always reported as supported and enabled, so the command is available whatever
                // the editor state.
                return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        /// <summary>
        /// Executes the action of the command.
        /// </summary>
        /// <param name="pvaIn">The input arguments.</param>
        /// <param name="pvaOut">The command output.</param>
        public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
        {
            // Passing false means a manual check does not record LastUpdateDate.
            CheckForUpdates(this.ApplicationObject, false);
        }

        /// <summary>
        /// Checks whether a newer version of the product is available.
        /// </summary>
        /// <param name="application">The <see cref="_DTE"/> that should used.</param>
        /// <param name="saveLastUpdateDate">Whether the date of this check should be stored.</param>
        public void CheckForUpdates(_DTE application, bool saveLastUpdateDate)
        {
            // Processes pending window messages so the UI can repaint before the blocking check
            // begins.
            Application.DoEvents();

            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            IHandledExceptionService eventService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            eventService.LogHandler("Start CheckLatestVersionCommand...");
            // Default language string, used unless a later step replaces it.
            string selectedLanguage = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob001);
            try
            {
                // A FileNotFoundException from this block is swallowed and the check goes on with
                // the default language string; any other exception is logged and ends the method
                // before any update check.
                LookupTables.IsReady();
                if (LookupTables.GetActive())
                {
                    selectedLanguage = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob001);
                }
                else
                {
                    string value = propertyService.GetProperty(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob036), String.Empty);
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception exception)
            {
                eventService.LogHandler("Finish CheckLatestVersionCommand without updating, because the error during ShowHelp.");
                eventService.HandledExceptionHandler(exception);
                return;
            }

            try
            {
                string currentGhostDocVersion = TalreLio.GhostDoc.Platform.GhostDoc.VersionText; // get the current version of GhostDoc
                string currentFrameworkVersion = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob050);

                // The format is Version|Framework|Language|T, where T is WindowHelper2.Transform
                // applied to "Framework|Language". For example, version 5, framework F and
                // language L give "5|F|L|" followed by Transform("F|L").
                string userFeedback = String.Concat(currentGhostDocVersion, "|", currentFrameworkVersion, "|", selectedLanguage.ToString(), "|", WindowHelper2.Transform(String.Concat(currentFrameworkVersion, "|", selectedLanguage.ToString())));

                // get image for update controls (current image of GhostDoc due to its title)
                Icon icoUpdate = VsPackage.IconResource400;

                bool isMutexCreated = false;
                Mutex mutex = null;

                try
                {
                    // Named mutexes are visible across processes, so a second process running this
                    // check finds the name taken, gets isMutexCreated false and reports the
                    // conflict instead of starting another update. The mutex is not owned; only
                    // its existence is used.
                    mutex = new Mutex(false, String.Concat("210965DC-D421-4b5d-9AE7-092FEA1BB024_", TalreLio.Core.Constants.ApplicationShortName), out isMutexCreated);
                    if (!isMutexCreated)
                    {
                        GrowlMessageService messageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                        messageService.ShowErrorMessage(String.Concat("Another instance of application that update ", TalreLio.Core.Constants.ApplicationShortName, " version is running."));
                        // The finally block still closes the handle, and LastUpdateDate is not
                        // written on this path.
                        return;
                    }

                    // The stored CheckNewVersion flag is the inverse of isPreRelease: a stored
                    // true gives isPreRelease false. Run may change the ref value, which is
                    // negated back before saving.
                    bool isPreRelease = !Convert.ToBoolean(propertyService.GetProperty("CheckNewVersion", true));
                    ProductUpdate.Run(userFeedback, this.GetWinWrapper(), icoUpdate, saveLastUpdateDate, ref isPreRelease);
                    propertyService.SetProperty("CheckNewVersion", Convert.ToString(!isPreRelease));
                }
                finally
                {
                    if (mutex != null)
                    {
                        mutex.Close();
                    }
                }
            }
            catch (Win32Exception)
            {
                // A cancelled update is logged but not returned from, so execution continues to
                // the LastUpdateDate step and the success log below.
                eventService.LogHandler("Finish CheckLatestVersionCommand without updating, because is was cancelled.");
            }
            catch (Exception exception)
            {
                // Any other failure returns early and leaves LastUpdateDate unchanged.
                eventService.LogExceptionHandler(exception);
                eventService.LogHandler("Finish CheckLatestVersionCommand without updating, because the error during get information from WS.");
                return;
            }

            if (saveLastUpdateDate)
            {
                // Stored in the current culture's general short date and time format ("g").
                propertyService.SetProperty("LastUpdateDate", DateTime.Now.ToString("g"));
            }

            eventService.LogHandler("Finish CheckLatestVersionCommand successfully.");
        }
    }
}
