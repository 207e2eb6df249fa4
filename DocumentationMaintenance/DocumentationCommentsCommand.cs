/*
 * Shared base for commands that expand or collapse every documentation comment in the active
 * editor. CommandFlags enables the command only when a document window with an active document is
 * focused. SetCommentsVisibility checks the environment and the lookup tables, maps the document's
 * language name to a CodeLanguage and rejects anything other than C#, C++ or Basic. It then finds
 * the outlining manager for the current project file's WPF view and expands or collapses over the
 * whole buffer. IsValidCollapsible decides which outlining regions count as documentation
 * comments, and GetOutliningManager resolves the manager and view through the package's services.
 */
namespace DocumentationMaintenance
{
    using EnvDTE;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.Text.Outlining;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using Microsoft.VisualStudio.ComponentModelHost;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Editor;
    using TalreLio.Core.Wrappers;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.GhostDoc;
    using TalreLio.CodeObjectModel.Reflection;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Base class of the commands that show or hide all documentation comments.
    /// </summary>
    internal class DocumentationCommentsCommand : ActiveCodeDocument
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentationCommentsCommand"/> class.
        /// </summary>
        public DocumentationCommentsCommand()
        {
        }

        /// <summary>
        /// Gets the status of the command.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            {
                // Each failed check reports supported but not enabled, which greys out the command
                // without hiding it.
                try
                {
                    if (this.ApplicationObject == null)
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }

                    if (DTEWrapper.GetActiveWindow(this.ApplicationObject).Type != vsWindowType.vsWindowTypeDocument)
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }

                    // An exception from GetActiveDocument is treated the same as a null document.
                    try
                    {
                        if (DTEWrapper.GetActiveDocument(this.ApplicationObject) == null)
                        {
                            return OLECMDF.OLECMDF_SUPPORTED;
                        }
                    }
                    catch (Exception)
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                }
                catch (Exception exception)
                {
                    // After logging, control falls through to the supported-and-enabled result
                    // below.
                    UnhandledExceptionManager.LogExceptionHandler("ShowHideAllDocumentationComments -> QueryStatus error: ", exception);
                }

                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
            }
        }

        /// <summary>
        /// Expands or collapses all documentation comments of the active document.
        /// </summary>
        /// <param name="show"><c>true</c> to expand the comments; <c>false</c> to collapse them.</param>
        public void SetCommentsVisibility(bool show)
        {
            // Default span; it is replaced by a full-buffer span before any outlining call.
            SnapshotSpan span = new SnapshotSpan();

            UnhandledExceptionManager.LogHandler("ShowHideAllDocumentationComments->Run...");
            if (this.ApplicationObject == null)
            {
                UnhandledExceptionManager.LogHandler("ShowHideAllDocumentationComments->Run: Application is null");
                GrowlMessageService service = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                service.ShowWarningMessage("Environment Integration error - Application object is not accessible.");
                return;
            }
            if (DTEWrapper.GetActiveWindow(this.ApplicationObject) == null)
            {
                UnhandledExceptionManager.LogHandler("ShowHideAllDocumentationComments->Run: Application ActiveWindow is null");
                GrowlMessageService service2 = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                service2.ShowWarningMessage("Environment Integration error - ActiveWindow object is not accessible.");
                return;
            }

            // A false result ends the method here without a further message.
            if (!this.ValidateActiveDocument(this.ApplicationObject))
            {
                return;
            }

            try
            {
                // A FileNotFoundException shows the about dialog and stops; any other exception is
                // only logged, and the method continues.
                LookupTables.IsReady();
            }
            catch (FileNotFoundException)
            {
                AboutDialog form = new AboutDialog();
                using (form)
                {
                    DialogResult result = form.ShowDialog(this.GetWinWrapper());
                }

                return;
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("ShowHideAllDocumentationComments", exception);
            }


            Document document = DocumentLocator.FindPeekDocument(this.ApplicationObject);
            // Placeholder value; every branch below either assigns a real language or returns.
            CodeLanguage documentLanguage = 0;
            string documentLanguageName = document.Language;
            if (String.Equals(documentLanguageName, CSharpLanguageName))
            {
                documentLanguage = CodeLanguage.CSharp;
            }
            else if (String.Equals(documentLanguageName, CppLanguageName))
            {
                documentLanguage = CodeLanguage.CPlusPlus;
            }
            else if (String.Equals(documentLanguageName, BasicLanguageName))
            {
                documentLanguage = CodeLanguage.Basic;
            }
            else
            {
                // Unrecognized languages that IsScriptLanguage accepts become GeneralMarkup, which
                // the next check rejects with a warning; all other languages return silently.
                if (this.IsScriptLanguage(document, document.Language))
                {
                    documentLanguage = CodeLanguage.GeneralMarkup;
                }
                else
                {
                    return;
                }
            }

            // Only the three languages whose documentation comments start with /// or ''' go on;
            // GeneralMarkup gets the warning.
            if ((documentLanguage != CodeLanguage.CSharp) &&
                (documentLanguage != CodeLanguage.Basic) &&
                (documentLanguage != CodeLanguage.CPlusPlus))
            {
                UnhandledExceptionManager.LogHandler("ShowHideAllDocumentationComments->Run: Javascript not supported.");
                GrowlMessageService service = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                service.ShowWarningMessage("Environment Integration error - Javascript or markup are not supported.");
                return;
            }

            string errorMessage;
            bool savedFile = this.GetObjectUnderCursor(true, out errorMessage);

            // Outlining changes only when a current project file is known; otherwise the method
            // ends without a message.
            if (ActiveCodeDocument.CurrentProjectFile != null)
            {
                IWpfTextView textView;
                IOutliningManager manager = GetOutliningManager(ActiveCodeDocument.CurrentProjectFile, out textView);

                // Both are needed: the manager belongs to the view, and the view's snapshot gives
                // the span.
                if ((manager != null) && (textView != null))
                {
                    ITextSnapshot textSnapshot = textView.TextSnapshot;
                    // Covers the whole buffer, from position 0 to the snapshot length, so every
                    // region in the document is considered.
                    span = new SnapshotSpan(textView.TextSnapshot, 0, textView.TextSnapshot.Length);
                    // ExpandAll filters regions that are already collapsed, and CollapseAll
                    // filters collapsible ones. Both use the same IsValidCollapsible test, since
                    // ICollapsed is also an ICollapsible.
                    if (show)
                    {
                        IEnumerable<ICollapsible> collapsibles = manager.ExpandAll(span, delegate(ICollapsed item) { return this.IsValidCollapsible(item, documentLanguage); });
                    }
                    else
                    {
                        IEnumerable<ICollapsed> collapseds = manager.CollapseAll(span, delegate(ICollapsible item) { return this.IsValidCollapsible(item, documentLanguage); });
                    }
                }
            }
        }

        /// <summary>
        /// Treats a region as a documentation comment when its text, after leading whitespace,
        /// starts with ''' for Basic or /// for the other languages. For example, "   ///
        /// &lt;summary&gt;" passes for C#, while "// note" and a bare "///" do not, because "///"
        /// has length 3 and is not over 3.
        /// </summary>
        private bool IsValidCollapsible(ICollapsible collapsible, CodeLanguage language)
        {
            // Basic is checked on CollapsedForm and the other languages on CollapsedHintForm; a
            // value that is not a string becomes null and fails.
            string content = (language == CodeLanguage.Basic) ? collapsible.CollapsedForm as string : collapsible.CollapsedHintForm as string;
            if (!String.IsNullOrEmpty(content))
            {
                if (content.Length > 3)
                {
                    if (language == CodeLanguage.Basic)
                    {
                        // An empty char array makes TrimStart remove whitespace characters.
                        return content.TrimStart(new char[0]).StartsWith("'''");
                    }
                    else
                    {
                        return content.TrimStart(new char[0]).StartsWith("///");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the <see cref="IOutliningManager"/> object for the view of a project file.
        /// </summary>
        /// <param name="documentProjectFile">The project file shown in the view.</param>
        /// <param name="textView">The text view of the project file.</param>
        /// <returns>The <see cref="IOutliningManager"/> object.</returns>
        private static IOutliningManager GetOutliningManager(IProjectFile documentProjectFile, out IWpfTextView textView)
        {
            // Cleared first so that every early null return also leaves the out view null.
            textView = null;
            IPackageService service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (service != null)
            {
                if (service.ServiceProvider != null)
                {
                    IComponentModel model = service.GetService(typeof(SComponentModel)) as IComponentModel;
                    if (model != null)
                    {
                        var manager = model.GetService<IOutliningManagerService>();
                        if (manager != null)
                        {
                            var editor = model.GetService<IVsEditorAdaptersFactoryService>();
                            if (editor != null)
                            {
                                // First candidate: the view found by the file's path.
                                IVsTextView txtView = DocumentLocator.FindTextViewByPath(documentProjectFile.FullName);
                                if (txtView != null)
                                {
                                    textView = editor.GetWpfTextView(txtView);
                                }

                                // When the DTE is available, the view found by path is replaced by
                                // the peek document's WPF view, but only when that document's full
                                // name equals the project file's, compared case-insensitively. For
                                // example, Foo.cs and FOO.CS match. A different or missing peek
                                // document leaves no view.
                                _DTE app = service.GetService(typeof(SDTE)) as _DTE;
                                if (app != null)
                                {
                                    IWpfTextView ivtView = null;
                                    Document activeDoc = DocumentLocator.FindPeekDocument(app, out txtView, out ivtView);
                                    if (activeDoc != null)
                                    {
                                        if (String.Compare(activeDoc.FullName, documentProjectFile.FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
                                        {
                                            textView = ivtView;
                                        }
                                        else
                                        {
                                            textView = null;
                                        }
                                    }
                                    else
                                    {
                                        textView = null;
                                    }
                                }

                                // A manager is requested only when a view was found; otherwise
                                // null is returned together with a null view.
                                if (textView != null)
                                {
                                    return manager.GetOutliningManager(textView);
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
