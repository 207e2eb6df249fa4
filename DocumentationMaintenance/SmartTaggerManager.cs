/*
 * Keeps one smart tagger per open document in a single shared instance, keyed by the document's
 * file path. CreateViewTagger builds a tagger for a view, replacing and disposing any earlier
 * tagger for the same path. The RefreshTagger overloads find a tagger by path and ask it to update
 * its tags, and DisposeAllTaggers empties the map. Every access to the map uses Monitor.TryEnter
 * on a static lock, and a call that cannot take the lock at once skips its work instead of
 * waiting.
 */
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Spelling;
using System.Collections.Generic;
using System.Threading;

namespace DocumentationMaintenance
{
  internal class SmartTaggerManager
  {
    private Dictionary<string, object> taggers = new Dictionary<string, object>();
    private static SmartTaggerManager instance = new SmartTaggerManager();
    private static object syncRoot = new object();

    public static SmartTaggerManager Instance => SmartTaggerManager.instance;

    public ITagger<T> CreateViewTagger<T>(ITextView viewPortFactory, ITextBuffer buffer) where T : ITag
    {
      string forTextView = SmartTaggerManager.GetDocumentPath(viewPortFactory);
      UnhandledExceptionManager.LogHandler(string.Format("StandardSmartTaggerManager->AddTextView for '{0}'", forTextView));
      StandardSmartTagger standardSmartTagger = new StandardSmartTagger(viewPortFactory, buffer);
      // If the lock is busy, the new tagger is still returned but not stored. Later refreshes by
      // path will not reach it, and no earlier tagger is disposed.
      if (Monitor.TryEnter(SmartTaggerManager.syncRoot))
      {
        try
        {
          if (this.taggers.ContainsKey(forTextView))
          {
            ((StandardSmartTagger) this.taggers[forTextView]).Dispose();
            this.taggers.Remove(forTextView);
          }
          this.taggers[forTextView] = standardSmartTagger;
        }
        finally
        {
          Monitor.Exit(SmartTaggerManager.syncRoot);
        }
      }
      // The as cast yields null if the tagger does not fit the requested tag type T.
      return (object) standardSmartTagger as ITagger<T>;
    }

    public void DisposeAllTaggers()
    {
      if (!Monitor.TryEnter(SmartTaggerManager.syncRoot))
        return;
      try
      {
        foreach (StandardSmartTagger standardSmartTagger in this.taggers.Values)
          standardSmartTagger.Dispose();
        this.taggers.Clear();
      }
      finally
      {
        Monitor.Exit(SmartTaggerManager.syncRoot);
      }
    }

    public void RefreshTagger(string fileName)
    {
      if (!Monitor.TryEnter(SmartTaggerManager.syncRoot))
        return;
      try
      {
        // The key must match the path exactly, since the dictionary uses the default
        // case-sensitive string comparison.
        if (!this.taggers.ContainsKey(fileName))
          return;
        StandardSmartTagger standardSmartTagger = this.taggers[fileName] as StandardSmartTagger;
        if (standardSmartTagger == null)
          return;
        standardSmartTagger.ScheduleTagsChanged();
      }
      finally
      {
        Monitor.Exit(SmartTaggerManager.syncRoot);
      }
    }

    public void RefreshTagger(string fileName, IDictionary<Word, ICollection<WordElement>> wordErrors)
    {
      if (!Monitor.TryEnter(SmartTaggerManager.syncRoot))
        return;
      try
      {
        if (!this.taggers.ContainsKey(fileName))
          return;
        StandardSmartTagger standardSmartTagger = this.taggers[fileName] as StandardSmartTagger;
        if (standardSmartTagger == null)
          return;
        standardSmartTagger.RaiseTagsChanged(wordErrors);
      }
      finally
      {
        Monitor.Exit(SmartTaggerManager.syncRoot);
      }
    }

    internal static string GetDocumentPath(ITextView viewPortFactory)
    {
      ITextDocument property;
      // A view with no buffer, no properties or no attached text document yields an empty string.
      // Such views then share the empty key, and each new one replaces the last.
      if (viewPortFactory == null || viewPortFactory.TextBuffer == null || (viewPortFactory.TextBuffer.Properties == null || !viewPortFactory.TextBuffer.Properties.TryGetProperty<ITextDocument>(typeof (ITextDocument), out property)))
        return string.Empty;
      if (property == null || property.FilePath == null)
        return string.Empty;
      return property.FilePath;
    }
  }
}
