/*
 * Supplies an editor command that adds the current document to the spell checker's ignored files.
 * CommandFlags relabels the menu item with the document's file name and reports the command
 * enabled. HandleCommand reads the same document and passes its full path to AddFileToIgnoreList,
 * which updates the spell kernel and clears that file's spelling marks. Both methods get the
 * document from GetSelectedFileName.
 */
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System;
using System.Globalization;
using System.IO;

namespace DocumentationMaintenance
{
    class AddToIgnoreFilesCommand : AddinAbstractCommand
    {
        /// <summary>
        /// Format pattern for the menu label: for src\Readme.txt, Path.GetFileName yields
        /// Readme.txt and the label reads Ignore 'Readme.txt' file.
        /// </summary>
        public const string AddToIgnoreFilesMessage = "Ignore '{0}' file";

        public AddToIgnoreFilesCommand()
        {
            // Sets the inherited command id, distinct from the extension and dictionary commands.
            commandId = 10243u;
        }

        public override OLECMDF CommandFlags()
        {
            {
                try
                {
                    string selectedFile = GetSelectedFileName(ApplicationObject);

                    if (selectedFile != null)
                    {
                        WindowHelper2.SetCommandText(windowHandle, string.Format(
                            CultureInfo.CurrentCulture,
                            AddToIgnoreFilesMessage,
                            Path.GetFileName(selectedFile)));
                    }
                    return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(
                                                                            "AddToIgnoreFilesCommandImplementation->QueryStatus: ", ex);
                }
                // Reached only after an exception was logged, so the command stays visible but
                // disabled.
                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
        {
            var selectedFileName = GetSelectedFileName(ApplicationObject);

            if (selectedFileName != null)
            {
                AddFileToIgnoreList(selectedFileName);
            }
        }

        /// <summary>
        /// Adds the specified file to ignore file.
        /// </summary>
        /// <param name="fileName">The file to ignore.</param>
        public void AddFileToIgnoreList(string fileName)
        {
            try
            {
                var spellCheckerService = (SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));
                // If this call or the service lookup throws, the adornment clearing is skipped and
                // the exception is logged below.
                spellCheckerService.SpellKernel.AddToIgnoreFile(fileName);

                // clear the spelling words of the file
                SpellingAdornmentManager.Instance().ClearSpellingWordsInFile(fileName);
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
        }

        private string GetSelectedFileName(EnvDTE._DTE application)
        {
            // Starts empty, so a missing document or a failed lookup gives an empty string rather
            // than null.
            string fileName = string.Empty;
            try
            {
                // Any exception while locating the document is swallowed, and the empty string is
                // returned.
                var document = DocumentLocator.FindPeekDocument(application);

                if (document != null)
                {
                    fileName = document.FullName;
                }
            }
            catch (Exception)
            {
            }

            return fileName;
        }
    }
}
