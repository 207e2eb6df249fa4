/*
 * Adds the word of the active spelling adornment entry in the peeked document to the user
 * dictionary, as a menu command. CommandFlags and HandleCommand each find that word through
 * CurrentWordUnderMouse, which locates the document with DocumentLocator and reads the active
 * entry of that file's SpellingFileAdornment. AddWordToDictionary then updates the spell kernel,
 * removes the word's adornment, clears a matching active entry, empties the spelling workers'
 * cache and refreshes open documents, in that order.
 */
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Spelling;
using System;
using System.Globalization;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Adds the misspelled word under the mouse to the user dictionary.
    /// </summary>
    internal class AddToUserDictionaryCommand : AddinAbstractCommand
    {
        /// <summary>
        /// Composite format for the menu caption; {0} receives WordElement.Word, so the word teh
        /// gives Add 'teh' to User Dictionary.
        /// </summary>
        public const string AddToDictionaryFormat = "Add '{0}' to User Dictionary";

        /// <summary>
        /// Initializes a new instance of the <see cref="AddToUserDictionaryCommand"/> class.
        /// </summary>
        public AddToUserDictionaryCommand()
        {
            // Stores the command identifier in the base class's commandId field.
            this.commandId = 10241u;
        }

        /// <summary>
        /// Queries, if the command implementation is to be enabled or disabled.
        /// </summary>
        /// <returns>
        /// A flag, that describes the output of the command handler
        /// part of a Command.
        /// </returns>
        public override OLECMDF CommandFlags()
        {
            {
                try
                {
                    // Called on every status query, so the caption always reflects the active
                    // entry at the time the menu is shown.
                    WordElement word = this.CurrentWordUnderMouse(this.ApplicationObject);

                    // With no word the caption is left as it was, but the command is still
                    // reported enabled below.
                    if (word != null)
                    {
                        WindowHelper2.UpdateMenuCommandText(this.windowHandle, string.Format(CultureInfo.CurrentCulture, AddToDictionaryFormat, word.Word));
                    }

                    return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                }
                catch (Exception exception)
                {
                    // A failure in the lookup or caption update is logged, and the command then
                    // falls through to supported but not enabled.
                    UnhandledExceptionManager.LogExceptionHandler("AddToUserDictionaryCommandImplementation->QueryStatus: ", exception);
                }

                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        /// <summary>
        /// Executes a command implementation.
        /// </summary>
        /// <param name="nCmdexecopt">Describes how the object should execute the command.</param>
        /// <param name="pvaOut">Pointer to VARIANTARG structure receiving output arguments.</param>
        public override void HandleCommand(IntPtr nCmdexecopt, IntPtr pvaOut)
        {
            // The word is looked up again here rather than kept from CommandFlags, so the active
            // entry at execution time is used; null means nothing is added.
            WordElement word = this.CurrentWordUnderMouse(this.ApplicationObject);

            if (word != null)
            {
                this.AddWordToDictionary(word);
            }
        }

        public void AddWordToDictionary(WordElement element)
        {
            // All steps share one try: a null element or a missing SourceLine throws, is logged
            // through IHandledExceptionService and skips the remaining steps.
            try
            {
                ((SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService))).SpellKernel.AddToUserDictionary(element.Word);

                SpellingAdornmentManager.Instance().ClearSpellingWord(element);

                // Adornments are keyed by the source file's full name, the same key
                // CurrentWordUnderMouse looks up.
                if (SpellingAdornmentManager.Instance().FileAdornments.ContainsKey(element.SourceLine.SourceFile.FullName))
                {
                    SpellingFileAdornment entry = SpellingAdornmentManager.Instance().FileAdornments[element.SourceLine.SourceFile.FullName];

                    if (entry != null)
                    {
                        if (entry.GetActiveEntry() != null)
                        {
                            if (entry.GetActiveEntry().WordElement == element)
                            {
                                // The active entry is cleared only when it still refers to this
                                // element, so an entry already moved to another word is kept.
                                entry.SetActiveEntry(null);
                            }
                        }
                    }
                }

                // Emptied before the refresh below, so the refresh does not start from results
                // cached before the word was added.
                SpellingWorkersPool.GetInstance().ClearCache();

                RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(true, true);
            }
            catch (Exception exception)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Returns the WordElement of the active entry in the peeked document's spelling adornment,
        /// or null when there is no document, no adornment for its full name, or no active entry.
        /// </summary>
        private WordElement CurrentWordUnderMouse(_DTE dte)
        {
            WordElement wordElement = null;

            string sourceFile = string.Empty;

            // Any failure locating the document is swallowed; sourceFile stays empty and the
            // method returns null.
            try
            {
                Document document = DocumentLocator.FindPeekDocument(dte);

                if (document != null )
                {
                    sourceFile = document.FullName;
                }
            }
            catch (Exception)
            {
            }

            // FullName may itself be null; both null and empty skip the adornment lookup.
            if (sourceFile != null)
            {
                if (sourceFile.Length > 0)
                {
                    if (SpellingAdornmentManager.Instance().FileAdornments.ContainsKey(sourceFile))
                    {
                        SpellingFileAdornment entry = SpellingAdornmentManager.Instance().FileAdornments[sourceFile];

                        if (entry != null)
                        {
                            if (entry.GetActiveEntry() != null)
                            {
                                wordElement = entry.GetActiveEntry().WordElement;
                            }
                        }
                    }
                }
            }

            return wordElement;
        }
    }
}
