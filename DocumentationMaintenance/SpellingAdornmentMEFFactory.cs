/*
 * MEF exports this listener for document-role views with "text" content, so the editor calls
 * TextViewCreated for those views. The method logs the call and passes the view, together with the
 * imported outlining service, to the shared SpellingAdornmentManager.
 */
using System.ComponentModel.Composition;

using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Utilities;

using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    [Export(typeof(IWpfTextViewCreationListener))]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    [ContentType("text")]
    internal class SpellingAdornmentMEFFactory : IWpfTextViewCreationListener 
    {
        private IOutliningManagerService outliningManagerService;

        /// <summary>
        /// MEF fills this import when it composes the part.
        /// </summary>
        [Import]
        public IOutliningManagerService OutliningManagerService
        {
            get { return outliningManagerService; }
            set { outliningManagerService = value; }
        }

        [Export]
        [Name("SpellingAdornment")]
        [Order(Before = PredefinedAdornmentLayers.Text, After = PredefinedAdornmentLayers.Selection)]
        public AdornmentLayerDefinition SpellingAdornmentLayer;

        public void TextViewCreated(IWpfTextView textView)
        {
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("SpellingAdornmentMEFFactory->TextViewCreated");
            try
            {
                // Null views are skipped, and exceptions from the manager are logged so they do
                // not reach the editor.
                if (textView != null)
                {
                    SpellingAdornmentManager.Instance().AddTextView(textView, OutliningManagerService);
                }
            }
            catch (System.Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SpellingAdornmentMEFFactory->TextViewCreated", ex);
            }
        }
    }
}
