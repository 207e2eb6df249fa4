/*
 * Exported through MEF as a view tagger provider for smart tags on any text content, ordered
 * before the default providers, and passes each request to the shared SmartTaggerManager.
 */
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;
using TalreLio.Core.ExceptionHandling;
using System;
using System.ComponentModel.Composition;

namespace DocumentationMaintenance
{
  [Export(typeof (IViewTaggerProvider))]
  [TagType(typeof (SmartTag))]
  [Order(Before = "default")]
  [ContentType("text")]
  internal class SmartTaggerProvider : IViewTaggerProvider
  {
    public ITagger<T> CreateTagger<T>(ITextView textView, ITextBuffer buffer) where T : ITag
    {
      try
      {
        // Only the view's own top buffer gets a tagger; requests for any other buffer in the view
        // receive null.
        if (buffer == null || textView == null || buffer != textView.TextBuffer)
          return null;
        return SmartTaggerManager.Instance.CreateViewTagger<T>(textView, buffer);
      }
      catch (Exception ex)
      {
        // Any exception is logged and swallowed, and the caller receives null.
        UnhandledExceptionManager.LogExceptionHandler("StandardSmartTaggerProvider->CreateTagger", ex);
      }
      return null;
    }
  }
}
