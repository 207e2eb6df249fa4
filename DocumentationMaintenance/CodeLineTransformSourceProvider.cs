/*
 * Exports a MEF provider of line transform sources for C# and Basic document views. Each source is
 * paired with one DocumentationAdornment per text buffer, kept as a buffer property.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Utilities;

namespace DocumentationMaintenance
{
    [Export(typeof(ILineTransformSourceProvider))]
    [ContentType("CSharp")]
    [ContentType("Basic")]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    class CodeLineTransformSourceProvider : ILineTransformSourceProvider
    {
        [Import]
        public IOutliningManagerService OutliningManagerService { get; set; }

        ILineTransformSource ILineTransformSourceProvider.Create(IWpfTextView textView)
        {
            // The factory runs only when the buffer does not yet hold this property, so later
            // views of the buffer reuse the first adornment.
            var gdEditor = textView.TextBuffer.Properties.GetOrCreateSingletonProperty(
                () => new DocumentationAdornment(textView, AdornmentManager.Instance(), this.OutliningManagerService));

            return new CodeLineTransformSource(textView, gdEditor);
        }
    }
}
