/*
 * Keeps the spelling adornments of one editor view in step with the pending words that the shared
 * SpellingAdornmentManager holds for the view's file. When the manager reports a change, an update
 * is posted to the UI thread. That update adds an adornment for each pending entry not yet tracked
 * in addedEntries. When the manager clears a word, the matching adornment is removed. Layout
 * changes restart a 50 ms render timer whose tick redraws every adornment, and closing the view
 * stops the timers, detaches the constructor's handlers, disposes the tags, empties the layer and
 * raises the spelling-changed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

using TalreLio.Spelling;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Manages the spelling adornments shown in the text view of a file.
	/// </summary>
	internal class SpellingFileAdornment : IDisposable
	{
		#region Private variables

		/// <summary>
		/// Holds the Text view.
		/// </summary>
		private IWpfTextView textView;

		/// <summary>
		/// Path of the document, captured once at construction; it is empty when the buffer carries
		/// no ITextDocument, it keys the PendingWords lookup, and it is passed as the sender of the
		/// spelling-changed event.
		/// </summary>
		private string filePath;

		/// <summary>
		/// Holds the Adornment layer.
		/// </summary>
		private IAdornmentLayer adornmentLayer;

		/// <summary>
		/// Debounces redraws: every layout change restarts it, so Timer_Tick runs only after 50 ms
		/// pass with no further layout change.
		/// </summary>
		private System.Windows.Forms.Timer renderTimer;

		/// <summary>
		/// Restarted on each layout change with a 2000 ms interval; its tick does nothing but stop
		/// it.
		/// </summary>
		private System.Windows.Forms.Timer idleTimer;

		private SpellingAdornmentManager adornmentManager;

		private IOutliningManagerService outliningManagerService;

		/// <summary>
		/// Only stored and returned through SetActiveEntry and GetActiveEntry; nothing else in this
		/// class reads it.
		/// </summary>
		private AdornmentEntry activeEntry;

		/// <summary>
		/// Entries that already have an adornment on the layer; UpdateAdornments checks it to avoid
		/// duplicates, and the removal paths drop entries from it so a later update can add them
		/// again.
		/// </summary>
		private List<AdornmentEntry> addedEntries = new List<AdornmentEntry>();

		private EventHandler spellingChanged;
		#endregion

		#region Constructor
		/// <param name="view"></param>
		/// <param name="manager"></param>
		/// <param name="outliningService"></param>
		public SpellingFileAdornment(IWpfTextView view, SpellingAdornmentManager manager,
			IOutliningManagerService outliningService)
		{
			// GetDocumentPath checks each part of the view's document chain for null, so the path
			// can be read before any field is set.
			filePath = GetDocumentPath(view);
			TextView = view;
			outliningManagerService = outliningService;
			renderTimer = new System.Windows.Forms.Timer();
			renderTimer.Enabled = false;
			renderTimer.Interval = 50;
			renderTimer.Tick += new EventHandler(Timer_Tick);
			idleTimer = new System.Windows.Forms.Timer();
			idleTimer.Enabled = false;
			idleTimer.Interval = 2000;
			idleTimer.Tick += new EventHandler(IdleTimer_Tick);
			AdornmentLayer = view.GetAdornmentLayer(LayerName);
			view.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(TextView_LayoutChanged);
			view.Closed += new EventHandler(TextView_Closed);
			adornmentManager = manager;
			// These subscriptions are undone in TextView_Closed; until then the manager's
			// delegates keep this object reachable.
			adornmentManager.AdornmentsChanged += new SpellingAdornmentManager.AdornmentsChangedHandler(SpellingAdornmentManager_AdornmentsChanged);
			adornmentManager.WordCleared += new SpellingAdornmentManager.WordClearedHandler(SpellingAdornmentManager_WordRemoved);
		}
		#endregion

		#region Properties
		internal IWpfTextView TextView
		{
			get { return this.textView; }
			private set { this.textView = value; }
		}


		internal const string LayerName = "SpellingAdornment";
		internal IAdornmentLayer AdornmentLayer
		{
			get { return adornmentLayer; }
			private set { adornmentLayer = value; }
		}

		#endregion

		#region Events
		/// <summary>
		/// Lock-free add: the handler is combined onto a snapshot and published with
		/// CompareExchange; if another thread changed the field in between, CompareExchange returns
		/// the newer value and the loop retries from it, so no concurrent subscription is lost.
		/// </summary>
		public void AddSpellingChanged(EventHandler value)
		{
			EventHandler current = spellingChanged;
			EventHandler previous;
			do
			{
				previous = current;
				EventHandler combined = (EventHandler)System.Delegate.Combine(previous, value);
				current = System.Threading.Interlocked.CompareExchange(ref spellingChanged, combined, previous);
			} while (current != previous);
		}

		/// <summary>
		/// Same retry loop as AddSpellingChanged but with Delegate.Remove; removing a handler that
		/// is not subscribed leaves the list unchanged.
		/// </summary>
		public void RemoveSpellingChanged(EventHandler value)
		{
			EventHandler current = spellingChanged;
			EventHandler previous;
			do
			{
				previous = current;
				EventHandler combined = (EventHandler)System.Delegate.Remove(previous, value);
				current = System.Threading.Interlocked.CompareExchange(ref spellingChanged, combined, previous);
			} while (current != previous);
		}
		#endregion
		internal AdornmentEntry GetActiveEntry()
		{
			return activeEntry;
		}

		internal void SetActiveEntry(AdornmentEntry entry)
		{
			this.activeEntry = entry;
		}

		public string GetFilePath()
		{
			return filePath;
		}

		#region Events  
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextView_Closed(object sender, EventArgs e)
		{
			try
			{
				// Timers are stopped and disposed first so that no tick redraws tags while the
				// layer is being cleared.
				renderTimer.Enabled = false;
				idleTimer.Enabled = false;
				renderTimer.Dispose();
				idleTimer.Dispose();
				TextView.LayoutChanged -= new EventHandler<TextViewLayoutChangedEventArgs>(TextView_LayoutChanged);
				TextView.Closed -= new EventHandler(TextView_Closed);
				adornmentManager.AdornmentsChanged -= new SpellingAdornmentManager.AdornmentsChangedHandler(SpellingAdornmentManager_AdornmentsChanged);
				adornmentManager.WordCleared -= new SpellingAdornmentManager.WordClearedHandler(SpellingAdornmentManager_WordRemoved);
				// Tags are disposed while the elements can still be reached through the layer;
				// RemoveAllAdornments afterwards leaves nothing to enumerate.
				foreach (IAdornmentLayerElement element in AdornmentLayer.Elements)
				{
					SpellingWordInfo t = element.Tag as SpellingWordInfo;
					if (t != null)
					{
						t.Dispose();
					}
				}
				AdornmentLayer.RemoveAllAdornments();
				OnSpellingChanged();
			}
			catch (System.Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("SpellingFileAdornment->TextView_Closed", ex);
			}
		}

		/// <summary>
		/// Defers to RequestUpdateAdornments, which posts the work to the UI thread instead of
		/// running it here.
		/// </summary>
		private void SpellingAdornmentManager_AdornmentsChanged(object sender, EventArgs e)
		{
			RequestUpdateAdornments();
		}

		/// <param name="entry"></param>
		private void SpellingAdornmentManager_WordRemoved(AdornmentEntry entry)
		{
			try
			{

				// Walks the elements backwards and stops at the first one whose word element
				// matches, so only one adornment is removed per call; the direct cast expects
				// every element's tag to be a SpellingWordInfo.
				for (int i = AdornmentLayer.Elements.Count - 1; i >= 0; i--)
				{
					SpellingWordInfo tag = (SpellingWordInfo)AdornmentLayer.Elements[i].Tag;
					if (tag.GetWordElement() == entry.WordElement)
					{
						UserInterfaceInvokerService intService = ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService)) as UserInterfaceInvokerService;
						if (intService != null)
						{
							// The removal runs through the UI invoker; if that service is not
							// registered, the adornment stays on the layer even though the entry
							// is still dropped from addedEntries.
							intService.InvokeOnUserInterface(delegate { AdornmentLayer.RemoveAdornmentsByTag(tag); });
						}
						addedEntries.Remove(entry);
						break;
					}
				}
			}
			catch (System.Exception e)
			{
				UnhandledExceptionManager.LogExceptionHandler("SpellingFileAdornment->SpellingAdornmentManager_WordRemoved: ", e);
			}
		}



		#endregion

		#region Timer events
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void IdleTimer_Tick(object sender, EventArgs e)
		{
			// Nothing else reacts to this tick; it only ends the idle countdown.
			idleTimer.Stop();
		}
		#endregion

		#region Timer events

		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Timer_Tick(object sender, EventArgs e)
		{
			try
			{
				// Stopping first makes each tick one-shot until the next layout change starts the
				// timer again.
				renderTimer.Stop();
				for (int i = 0; i < AdornmentLayer.Elements.Count; i++)
				{
					// Every element is cleared and re-rendered against the view's current layout,
					// not only the elements on changed lines.
					SpellingWordInfo t = (SpellingWordInfo)AdornmentLayer.Elements[i].Tag;
					t.ClearCanvas();
					t.Render(TextView);
				}
			}
			catch (System.Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("SpellingFileAdornment->Timer_Tick", ex);
			}
		}


		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextView_LayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
		{
			try
			{
				// Layout events that arrive while a layout is in progress or after the view has
				// closed are ignored.
				if (TextView.IsClosed || TextView.InLayout)
				{
					return;
				}

				// Stopping and then starting resets the countdown: layout changes at 0, 30 and 60
				// ms produce a single tick near 110 ms.
				if (renderTimer.Enabled == true)
				{
					renderTimer.Stop();
				}
				renderTimer.Start();
				if (idleTimer.Enabled == true)
				{
					idleTimer.Stop();
				}
				idleTimer.Start();
			}
			catch (System.Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("SpellingFileAdornment->TextView_LayoutChanged", ex);
			}

		}

		#endregion

		private void RequestUpdateAdornments()
		{
			UserInterfaceInvokerService intService = ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService)) as UserInterfaceInvokerService;
			if (intService != null)
			{
				// Asynchronous, so this returns before UpdateAdornments runs; nothing happens if
				// the invoker service is not registered.
				intService.InvokeOnUserInterfaceAsynch(new UserInvocationHandler(UpdateAdornments));
			}
		}

		/// <param name="entry"></param>
		/// <returns></returns>
		private bool IsAdded(AdornmentEntry entry)
		{
			// List.IndexOf compares with the entry type's default equality.
			return (addedEntries.IndexOf(entry) >= 0);
		}

		private void RemoveAdornmentElement(IAdornmentLayerElement element)
		{
			AdornmentLayer.RemoveAdornment(element.Adornment);
			SpellingWordInfo tag = element.Tag as SpellingWordInfo;
			if (tag != null)
			{
				// The entry is identified through the tag's Word, so a later update can add this
				// entry again.
				addedEntries.Remove(tag.Word);
			}
		}

		internal static List<AdornmentEntry> GetEntriesForFile(string path)
		{
			// A path with no pending words yields a fresh empty list, so this method never returns
			// null.
			if (SpellingAdornmentManager.Instance().PendingWords.ContainsKey(path))
			{
				return SpellingAdornmentManager.Instance().PendingWords[path];
			}
			return new List<AdornmentEntry>();
		}

		private void AddAdornment(AdornmentEntry entry)
		{
			SpellingWordInfo tag = new SpellingWordInfo(TextView, entry, outliningManagerService, this);
			// The same SpellingWordInfo serves as the element's tag and supplies its visual; later
			// lookups rely on this to map layer elements back to entries.
			bool added = AdornmentLayer.AddAdornment(AdornmentPositioningBehavior.TextRelative, null, tag, tag.GetVisualElement(), null);
			addedEntries.Add(entry);
			// Drawn at once rather than waiting for the next render tick.
			tag.Render(TextView);
		}

		/// <summary>
		/// Returns the path of the document shown in the view.
		/// </summary>
		/// <param name="view"></param>
		/// <returns></returns>
		internal static string GetDocumentPath(IWpfTextView view)
		{
			Microsoft.VisualStudio.Text.ITextDocument documentView;
			// A missing view, data model, buffer or property bag, or no ITextDocument property,
			// yields an empty string.
			if (view == null || view.TextDataModel == null ||
				 view.TextDataModel.DocumentBuffer == null ||
				 view.TextDataModel.DocumentBuffer.Properties == null ||
				 !view.TextDataModel.DocumentBuffer.Properties.TryGetProperty<Microsoft.VisualStudio.Text.ITextDocument>(typeof(Microsoft.VisualStudio.Text.ITextDocument), out documentView))
			{
				return string.Empty;
			}

			if (documentView == null || documentView.FilePath == null)
			{
				return string.Empty;
			}
			return documentView.FilePath;
		}

		/// <summary>
		/// Returns the text view of the file.
		/// </summary>
		/// <returns>The text view for the file, or null if the file is not open.</returns>
		internal IVsTextView GetVsTextView()
		{
			IVsTextView viewAdapter;

			IVsUIHierarchy uiHIerarchy;
			uint itemID;
			IVsWindowFrame windowFrame;

			// The DTE object from the global service is cast to the OLE service provider so that
			// it can be wrapped for IsDocumentOpen.
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)(EnvDTE80.DTE2)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SDTE));
			// Guid.Empty matches the document in any logical view; a file that is not open gives
			// null.
			if (Microsoft.VisualStudio.Shell.VsShellUtilities.IsDocumentOpen(new Microsoft.VisualStudio.Shell.ServiceProvider(serviceProvider), filePath,
							Guid.Empty, out uiHIerarchy, out itemID, out windowFrame))
			{
				viewAdapter = Microsoft.VisualStudio.Shell.VsShellUtilities.GetTextView(windowFrame);
				return viewAdapter;
			}
			return null;
		}
		#region Events  
		private void OnSpellingChanged()
		{
			if (spellingChanged != null)
			{
				// The file path, not this object, is passed as the sender.
				spellingChanged(filePath, EventArgs.Empty);
			}
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Empty; the cleanup happens in TextView_Closed when the view closes.
		/// </summary>
		public void Dispose()
		{
		}
		#endregion

		#region word tagger events

		private void UpdateAdornments()
		{
			try
			{
				if (adornmentManager != null)
				{

					List<AdornmentEntry> entries = GetEntriesForFile(filePath);
					if (entries != null)
					{
						// The count is fixed before the loop starts, so entries appended to the
						// list while it runs are left for the next update.
						for (int count = entries.Count, i = 0; i < count; i++)
						{
							AdornmentEntry s = entries[i];
							if (!IsAdded(s))
							{
								AddAdornment(s);
							}
						}
					}
				}
			}
			catch (System.Exception e)
			{
				UnhandledExceptionManager.LogExceptionHandler("SpellingFileAdornment->UpdateAdornments", e);
			}
		}


		#endregion
	}
}
