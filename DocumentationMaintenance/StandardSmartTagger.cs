/*
 * Supplies Visual Studio smart tags for misspelled words in one text view. GetTags places each
 * spelling entry recorded for the view's file onto the current snapshot and keeps those that
 * overlap the requested spans. For each kept entry, GetSmartTagActions builds rename, dictionary
 * and ignore actions. ScheduleTagsChanged, RaiseTagsChanged and RefreshTags each ask the editor to
 * re-query tags over the whole snapshot and skip views that are closed or mid-layout.
 * ScheduleTagsChanged raises its event through the user interface invoker service. Dispose clears
 * the view reference, after which those three methods raise nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Spelling;

namespace DocumentationMaintenance
{
	internal class StandardSmartTagger :
        ITagger<SpellingSmartTag>,
        System.IDisposable
	{
		private ITextView textView;
		private ITextBuffer textBuffer;
		private bool disposed;

		public StandardSmartTagger(ITextView view, ITextBuffer buffer)
		{
			textBuffer = buffer;
			textView = view;
		}

		public event EventHandler<SnapshotSpanEventArgs> TagsChanged;

		public ITextView TextView
		{
			get { return textView; }
		}

		public IEnumerable<ITagSpan<SpellingSmartTag>> GetTags(NormalizedSnapshotSpanCollection spans)
		{
			// Tags come only when the handled-exception service is registered and the
			// EnableSpellChecking property, which defaults to false, is true; otherwise the
			// enumeration yields nothing.
			var exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(
				typeof(IHandledExceptionService));
			if (exceptionService == null)
				yield break;

			bool enableSpelling = ((IPropertyService)ServiceManager.Services.GetService(
				typeof(IPropertyService))).GetProperty("EnableSpellChecking", false);
			if (!enableSpelling)
				yield break;

			// Each misspelled word of this view's file, where its line marker has it now.
			var snapshot = textView.TextSnapshot;
			foreach (AdornmentEntry entry in SpellingFileAdornment.GetEntriesForFile(GetFilePath(textView)))
			{
				var span = new SnapshotSpan(
					snapshot.GetLineFromLineNumber(entry.GetStartLine()).Start.Add(entry.GetStartIndex()),
					snapshot.GetLineFromLineNumber(entry.GetEndLine()).Start.Add(entry.GetEndIndex()));
				// Entries outside the requested spans are skipped, so the editor gets tags only
				// for the region it asked about.
				if (!spans.IntersectsWith(new NormalizedSnapshotSpanCollection(span)))
					continue;
				var actionSets = GetSmartTagActions(span, entry);
				// A null result means the entry has no Word or WordElement, and no tag is yielded
				// for it.
				if (actionSets != null)
					yield return new TagSpan<SpellingSmartTag>(span, new SpellingSmartTag(actionSets));
			}
		}

		private ReadOnlyCollection<SmartTagActionSet> GetSmartTagActions(SnapshotSpan span, AdornmentEntry entry)
		{
			var actionSets = new List<SmartTagActionSet>();
			var actions = new List<ISmartTagAction>();
			// Edge-inclusive tracking lets every action follow the word through later edits,
			// including text typed at its edges.
			var trackingSpan = span.Snapshot.CreateTrackingSpan(
				span,
				SpanTrackingMode.EdgeInclusive);
			var codeFile = GetFilePath(
				textView);

			var word = entry.Word;
			if (word == null)
				return null;
			var element = entry.WordElement;
			if (element == null)
				return null;

			var exceptionService = ServiceManager.Services.GetService(
				typeof(IHandledExceptionService)) as IHandledExceptionService;
			var propertyService = (IPropertyService)ServiceManager.Services.GetService(
				typeof(IPropertyService));

			var maxSuggestions = propertyService.GetProperty(
				"MaximumNumberOfSuggestions", 10);
			var suggestionCounter = 0;
			var alternatives = word.GetAlternateSpellings(element);
			if (alternatives != null)
			{
				foreach (var alternative in alternatives)
				{
					// The counter is compared before it increments, so counter values 0 through
					// maxSuggestions pass; with the default of 10, up to 11 alternatives become
					// rename actions.
					if (suggestionCounter++ > maxSuggestions)
						break;

					actions.Add(new RenameToAction(
						textView,
						trackingSpan,
						entry.WordElement,
						alternative));
				}
				// A rename action with no chosen alternative follows the suggestions, and it is
				// added only when an alternatives collection exists.
				actions.Add(new RenameToAction(
					textView,
					trackingSpan,
					entry.WordElement));
			}
			// The dictionary and ignore actions are added whether or not any suggestions were
			// found.
			actions.Add(new AddToUserDictionaryAction(
				textView,
				trackingSpan,
				entry.WordElement));
			actions.Add(new AddToSolutionDictionaryAction(
				textView,
				trackingSpan,
				entry.WordElement));

			actions.Add(new IgnoreFileSmartTagAction(
				textView,
				trackingSpan,
				codeFile));
			actions.Add(new IgnoreExtensionSmartTagAction(
				textView,
				trackingSpan,
				codeFile));


			// Every action goes into a single set, so the tag always offers exactly one action
			// set.
			var actionSet = new SmartTagActionSet(actions.AsReadOnly());
			actionSets.Add(actionSet);
			return actionSets.AsReadOnly();
		}

		private bool ContainsSpace(string text)
		{
			if (text.IndexOf(' ') >= 0)
				return true;
			return false;
		}

		private void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs args)
		{
			try
			{
				// An exception from the view or the event handlers is logged here instead of
				// escaping into the editor's layout handling.
				if (TextView.IsClosed ||
					TextView.InLayout)
					return;
				ScheduleTagsChanged();
			}
			catch (Exception e)
			{
				UnhandledExceptionManager.LogExceptionHandler(
					"StandardSmartTagger->TextView_LayoutChanged", e);
			}
		}

		internal void ScheduleTagsChanged()
		{
			if (textView != null)
			{
				if (textView.IsClosed ||
					textView.InLayout)
					return;

				var snapshot = textView.TextSnapshot;
				// The span runs from 0 to the snapshot length, so every tag in the view is
				// re-queried.
				var snapshotSpan = new SnapshotSpan(
					snapshot, new Span(0, snapshot.Length));

				// Copying the delegate to a local keeps it from becoming null if a subscriber
				// detaches between the check and the call.
				var handler = TagsChanged;
				if (handler != null)
				{
					var userInterfaceService = ServiceManager.Services.GetService(
						typeof(UserInterfaceInvokerService)) as UserInterfaceInvokerService;
					if (userInterfaceService != null)
					{
						// The invoker runs at once and passes the raise to InvokeOnUserInterface;
						// without that service, no event is raised.
						new MethodInvoker(() => userInterfaceService.InvokeOnUserInterface(new UserInvocationHandler(() =>
						{
							try
							{
								handler(this, new SnapshotSpanEventArgs(snapshotSpan));
							}
							catch (Exception e)
							{
								UnhandledExceptionManager.LogExceptionHandler(
									"StandardSmartTagger->OnTagsChanged", e);
							}
						}))).Invoke();
					}
				}
			}
		}

		/// <summary>
		/// Raises the event synchronously on the calling thread and logs any exception instead of
		/// rethrowing it.
		/// </summary>
		internal void RaiseTagsChanged(IDictionary<Word, ICollection<WordElement>> words)
		{
			try
			{
				if (textView != null)
				{
					if (textView.IsClosed ||
						textView.InLayout)
						return;

					var snapshot = textView.TextSnapshot;
					var snapshotSpan = new SnapshotSpan(snapshot, new Span(
						0, snapshot.Length));
					var handler = TagsChanged;
					if (handler != null)
						handler(
							this, new SnapshotSpanEventArgs(snapshotSpan));
				}
			}
			catch (Exception e)
			{
                UnhandledExceptionManager.LogExceptionHandler(
                    "StandardSmartTagger->OnTagsChanged(words)", e);
			}
		}

		/// <summary>
		/// Works like RaiseTagsChanged, except that exceptions from handlers reach the caller.
		/// </summary>
		public void RefreshTags()
		{
			if (textView != null)
			{
				if (textView.IsClosed ||
					textView.InLayout)
					return;

				var snapshot = textView.TextSnapshot;
				var snapshotSpan = new SnapshotSpan(snapshot, new Span(
					0, snapshot.Length));
				var handler = TagsChanged;
				if (handler != null)
					handler(
						this, new SnapshotSpanEventArgs(snapshotSpan));
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the view reference is released; the buffer field is left as it is.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					textView = null;
				}
				disposed = true;
			}
		}

		/// <summary>
		/// Returns the document's file path, or an empty string when the view is null, its document
		/// buffer has no ITextDocument property, or that document or its TextBuffer is null.
		/// </summary>
		internal static string GetFilePath(ITextView view)
		{
			ITextDocument textDocument;
			if (view == null)
			{
				return String.Empty;
			}
			if (!view.TextDataModel.DocumentBuffer.Properties.TryGetProperty<ITextDocument>(typeof(ITextDocument), out textDocument))
			{
				return String.Empty;
			}
			if (textDocument == null)
			{
				return String.Empty;
			}
			if (textDocument.TextBuffer == null)
			{
				return String.Empty;
			}
			return textDocument.FilePath;
		}

		/// <summary>
		/// Returns null when fileName is null or no project service is registered; otherwise it
		/// returns the service's lookup result.
		/// </summary>
		private ProjectFileCollection GetProjectFiles(string fileName)
		{
			ProjectFileCollection projectFiles;
			projectFiles = null;
			if (fileName != null)
			{
				IProjectService projectService;
				projectService =
					ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
				if (projectService != null)
				{
					projectFiles = projectService.GetProjectFilesByFileName(fileName);
				}
			}
			return projectFiles;
		}
	}
}
