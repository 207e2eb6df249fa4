/*
 * Supplies an editor command that adds the word under the active spelling mark to the solution
 * dictionary. GetSelectedWord takes the peek document's path and looks it up in the
 * SpellingAdornmentManager's per-file adornments. It returns the active entry's word, or null.
 * CommandFlags uses that word to relabel the menu item. HandleCommand passes the word to
 * AddWordToSolutionDictionary, which updates the spell kernel, removes the word's marks, drops the
 * active entry if it is this word, clears cached results and refreshes open documents.
 */
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Spelling;
using System;
using System.Globalization;
using System.IO;

namespace DocumentationMaintenance
{
    class AddToSolutionDictionaryCommand : AddinAbstractCommand
    {
        public const string AddToSolutionDictionaryMessage = "Add '{0}' to Solution Dictionary";

        public AddToSolutionDictionaryCommand()
        {
            commandId = 10242u;
        }

        public override OLECMDF CommandFlags()
        {
            {
                try
                {
                    var selectedWord = GetSelectedWord(ApplicationObject);

                    if (selectedWord != null)
                    {
                        // When there is no active word, the label is left as it was, yet the
                        // command still reports enabled.
                        WindowHelper2.UpdateMenuCommandText(windowHandle, String.Format(
                            CultureInfo.CurrentCulture,
                            AddToSolutionDictionaryMessage,
                            selectedWord.Word));
                    }

                    return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(
                        "AddToSolutionDictionaryCommandImplementation->QueryStatus: ", ex);
                }

                // Reached only after an exception was logged, so the command is supported but
                // disabled.
                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
        {
            WordElement selectedWord = GetSelectedWord(ApplicationObject);

            if (selectedWord != null)
            {
                AddWordToSolutionDictionary(selectedWord);
            }
        }

        /// <summary>
        /// Adds the specified word to the solution dictionary.
        /// </summary>
        /// <param name="wordElement">The <see cref="WordElement"/> element that should be added.</param>
        public void AddWordToSolutionDictionary(WordElement wordElement)
        {
            try
            {
                var spellCheckerService = (SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));
                // Only the word text is stored; the element's source file is used below to find
                // its adornments.
                spellCheckerService.SpellKernel.AddToSolutionDictionary(wordElement.Word);

                // remove the added word from the spelling adornments
                SpellingAdornmentManager.Instance().ClearSpellingWord(wordElement);

                // The source file name is normalized with Path.GetFullPath before both the key
                // check and the indexing, so the two use the same key.
                if (SpellingAdornmentManager.Instance().FileAdornments.ContainsKey(Path.GetFullPath(wordElement.SourceLine.SourceFile.FullName)))
                {
                    var fileAdornment = SpellingAdornmentManager.Instance().FileAdornments[Path.GetFullPath(wordElement.SourceLine.SourceFile.FullName)];
                    // The active entry is cleared only when it holds this exact WordElement object
                    // (ReferenceEquals), not merely an equal word. A different entry the user is
                    // viewing stays active.
                    if (fileAdornment != null
                        && fileAdornment.GetActiveEntry() != null
                        && ReferenceEquals(fileAdornment.GetActiveEntry().WordElement, wordElement))
                    {
                        fileAdornment.SetActiveEntry(null);
                    }
                }

                // clear cached spelling results
                SpellingWorkersPool.GetInstance().ClearCache();

                // refresh all opened documents
                RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(true, true);
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
        }

        private WordElement GetSelectedWord(EnvDTE._DTE application)
        {
            WordElement wordElement = null;
            string documentPath = string.Empty;

            try
            {
                var document = DocumentLocator.FindPeekDocument(application);

                if (document != null)
                {
                    documentPath = document.FullName;
                }
            }
            catch (Exception)
            {
            }

            // The path is empty when no document was found or its lookup threw; then no adornment
            // lookup is made and null is returned.
            if (documentPath != null
                && documentPath.Length > 0)
            {
                // A missing key, a null adornment or no active entry all leave the result null.
                if (SpellingAdornmentManager.Instance().FileAdornments.ContainsKey(documentPath))
                {
                    var fileAdornment = SpellingAdornmentManager.Instance().FileAdornments[documentPath];
                    if (fileAdornment != null
                        && fileAdornment.GetActiveEntry() != null)
                    {
                        wordElement = fileAdornment.GetActiveEntry().WordElement;
                    }
                }
            }

            return wordElement;
        }
    }
}
