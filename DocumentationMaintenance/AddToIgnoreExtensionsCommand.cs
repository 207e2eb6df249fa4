/*
 * Supplies an editor command that adds the current document to the spell checker's ignored
 * extensions. CommandFlags relabels the menu item with the document's extension and reports the
 * command enabled. HandleCommand reads the same document and passes its path to
 * AddExtensionToIgnoreList, which updates the spell kernel and clears that file's spelling marks.
 * Both methods get the document from GetSelectedFileName.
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
    class AddToIgnoreExtensionsCommand : AddinAbstractCommand
    {
        /// <summary>
        /// Format pattern for the menu label: for src\Readme.txt, Path.GetExtension yields ".txt"
        /// and the label reads Ignore '.txt' extension.
        /// </summary>
        public const string AddToIgnoreExtensionsMessage = "Ignore '{0}' extension";

        public AddToIgnoreExtensionsCommand()
        {
            // Sets the inherited command id; the three commands here use 10242, 10243 and 10244.
            commandId = 10244u;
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
                            AddToIgnoreExtensionsMessage,
                            Path.GetExtension(selectedFile)));
                    }
                    return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(
                                                                            "AddToIgnoreExtensionsCommandImplementation->QueryStatus: ", ex);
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
                // The full document path, not just its extension, is what gets passed on.
                AddExtensionToIgnoreList(selectedFileName);
            }
        }

        /// <summary>
        /// Adds the extension of the specified file to ignore extensions.
        /// </summary>
        /// <param name="fileExtension">The file whose extension to ignore.</param>
        public void AddExtensionToIgnoreList(string fileExtension)
        {
            try
            {
                var spellCheckerService = (SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));
                // The kernel receives the path as given. If this call or the service lookup
                // throws, the adornment clearing is skipped and the exception is logged below.
                spellCheckerService.SpellKernel.AddToIgnoreExtension(fileExtension);

                // clear the spelling words of the file
                SpellingAdornmentManager.Instance().ClearSpellingWordsInFile(fileExtension);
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
            string fileExtension = string.Empty;
            try
            {
                // Any exception while locating the document is swallowed, and the empty string is
                // returned.
                var document = DocumentLocator.FindPeekDocument(application);

                if (document != null)
                {
                    fileExtension = document.FullName;
                }
            }
            catch (Exception)
            {
            }

            return fileExtension;
        }
    }
}
