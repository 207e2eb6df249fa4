/*
 * Listens to Visual Studio running document table events and drives delayed code-model work
 * through timers. Initialize subscribes this object, reads the intervals, and builds one
 * non-repeating review timer whose handler resets the code model and then restarts it;
 * Uninitialize reverses this. When a document window is first shown, or when RefreshOpenDocuments
 * runs, SetTimer attaches a spelling marker and keeps a per-path timer in documentTimers, which
 * flags that path in the code model when it fires and is then discarded. When the last edit lock
 * on a document is released, its project files are removed from the code model and passed to the
 * report and maintenance tool windows. Debugging, an unavailable undo, or disabled features stop
 * this work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Singleton, so all timers and the event cookie live on the one instance created by the static
	/// field.
	/// </summary>
	internal class RunningDocumentTablesEventHandler : IVsRunningDocTableEvents
	{
		/// <summary>
		/// Zero means not advised; Uninitialize skips unadvising while the cookie holds this value.
		/// </summary>
		private const uint NoCookie = 0u;

		/// <summary>
		/// Only RefreshOpenDocuments reads this flag; the other entry points ignore it.
		/// </summary>
		private bool suspended;

		private uint eventsCookie;

		/// <summary>
		/// Null before Initialize and after Uninitialize.
		/// </summary>
		private System.Timers.Timer reviewTimer;

		/// <summary>
		/// Intervals are in milliseconds. SetTimer also compares its interval argument to this
		/// value to choose between starting the document timer and queueing a flag reset.
		/// </summary>
		private int documentOpenInterval = 1000;

		internal int codeChangeInterval = 2000;

		private int instantReviewInterval = 1000;

		/// <summary>
		/// Keyed by document path, ignoring case, so two spellings of one path share a timer. The
		/// dictionary object itself is the lock; SetTimer and OnDocumentTimerElapsed only try to
		/// take it and skip their work if it is busy, while ClearTimers waits for it.
		/// </summary>
		private Dictionary<string, NamedTimer> documentTimers = new Dictionary<string, NamedTimer>(StringComparer.OrdinalIgnoreCase);

		private static RunningDocumentTablesEventHandler instance = new RunningDocumentTablesEventHandler();

		private RunningDocumentTablesEventHandler()
		{
		}

		public static RunningDocumentTablesEventHandler Instance
		{
			get { return instance; }
		}

		internal void IsSuspended(bool value)
		{
			suspended = value;
		}

		public void Initialize(IVsRunningDocumentTable runningDocumentTable)
		{
			try
			{
				eventsCookie = NoCookie;
				// The cookie returned here is what Uninitialize needs to unadvise. A failing
				// HRESULT is only logged, so the intervals and review timer are still set up.
				int hr = runningDocumentTable.AdviseRunningDocTableEvents(this, out eventsCookie);
				try
				{
					Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(hr);
				}
				catch (Exception e)
				{
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(e);
				}
				IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				if (propertyService != null)
				{
					// The defaults passed here match the field initializers, so a missing property
					// leaves the same values.
					codeChangeInterval = propertyService.GetProperty("CodeChangeTimerInterval", 2000);
					instantReviewInterval = propertyService.GetProperty("InstantReviewTimerInterval", 1000);
					documentOpenInterval = propertyService.GetProperty("DocumentOpenTimerInterval", 1000);
				}
				reviewTimer = new System.Timers.Timer();
				// With AutoReset off the timer fires once per Start; OnReviewTimerElapsed restarts
				// it in its finally block, giving a repeating cycle of interval plus handler time
				// until something stops it.
				reviewTimer.AutoReset = false;
				reviewTimer.Interval = instantReviewInterval;
				reviewTimer.Elapsed += OnReviewTimerElapsed;
			}
			catch (Exception e)
			{
				UnhandledExceptionManager.GenericExceptionHandler(e);
			}
		}

		public void Uninitialize(IVsRunningDocumentTable runningDocumentTable)
		{
			try
			{
				// If the events were never advised or were already unadvised, nothing is done,
				// including disposing the review timer.
				if (runningDocumentTable != null && eventsCookie != NoCookie)
				{
					int hr = runningDocumentTable.UnadviseRunningDocTableEvents(eventsCookie);
					// Cleared before the HRESULT is checked so a repeated call does not try to
					// unadvise the same cookie again.
					eventsCookie = NoCookie;
					try
					{
						Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(hr);
					}
					catch (Exception e)
					{
						((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(e);
					}
					if (reviewTimer != null)
					{
						// Unhooking and disposing are guarded separately so the field is still set
						// to null even if either step throws.
						try
						{
							try
							{
								reviewTimer.Elapsed -= OnReviewTimerElapsed;
							}
							catch (Exception)
							{
							}
						}
						finally
						{
							try
							{
								reviewTimer.Dispose();
							}
							catch (Exception)
							{
							}
							reviewTimer = null;
						}
					}
				}
			}
			catch (Exception e)
			{
				UnhandledExceptionManager.GenericExceptionHandler(e);
			}
		}

		/// <summary>
		/// The events below up to OnBeforeDocumentWindowShow are ignored and report success.
		/// </summary>
		int IVsRunningDocTableEvents.OnAfterAttributeChange(uint docCookie, uint grfAttribs)
		{
			return 0;
		}

		int IVsRunningDocTableEvents.OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
		{
			return 0;
		}

		int IVsRunningDocTableEvents.OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
		{
			return 0;
		}

		int IVsRunningDocTableEvents.OnAfterSave(uint docCookie)
		{
			return 0;
		}

		int IVsRunningDocTableEvents.OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
		{
			// Only a valid cookie on the first show outside a debugging session schedules work;
			// later shows of the same window do nothing.
			if (docCookie > 0u && fFirstShow > 0 && !DebuggerModeListener.GetInstance().IsDebugging())
			{
				try
				{
					bool firstShow = false;
					if (fFirstShow > 0)
					{
						firstShow = true;
					}
					string documentPath = null;
					try
					{
						// The returned file collection is ignored; only the path is used. If the
						// lookup throws, the path stays null and the method returns early.
						DocumentLocator.GetProjectFilesByCookie(docCookie, out documentPath);
					}
					catch (Exception e)
					{
						UnhandledExceptionManager.LogExceptionHandler(e);
					}
					if (documentPath == null)
					{
						return 0;
					}
					if (firstShow)
					{
						try
						{
							// Using documentOpenInterval makes SetTimer queue a flag reset for the
							// path rather than start the document timer.
							SetTimer(documentPath, documentOpenInterval);
						}
						catch (Exception e)
						{
							UnhandledExceptionManager.LogExceptionHandler(e);
						}
					}
				}
				catch (Exception e)
				{
					UnhandledExceptionManager.LogExceptionHandler(e);
				}
			}
			return 0;
		}

		int IVsRunningDocTableEvents.OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
		{
			// Reacts only when an edit lock is released and none remain, for example an edit-lock
			// release with zero edit locks remaining passes, while one remaining is ignored.
			if ((dwRDTLockType & (uint)_VSRDTFLAGS.RDT_EditLock) == (uint)_VSRDTFLAGS.RDT_EditLock && dwEditLocksRemaining == 0u)
			{
				try
				{
					// Without a window frame, nothing happens and the document's files stay in the
					// code model.
					IVsWindowFrame frame = DocumentLocator.FindWindowFrame(docCookie);
					if (frame != null)
					{
						IVsTextView textView = DocumentLocator.GetTextViewFromFrame(frame);
						if (textView != null)
						{
							SpellingMarkerService markerService = (SpellingMarkerService)ServiceManager.Services.GetService(typeof(SpellingMarkerService));
							if (markerService != null)
							{
								// The view is handed to the marker service before the document
								// goes away.
								markerService.SetTextLinesForView(textView);
							}
						}
						// Runs whether or not a text view was found.
						RemoveClosedDocumentFiles(docCookie);
					}
				}
				catch (Exception e)
				{
					UnhandledExceptionManager.LogExceptionHandler(e);
				}
			}
			return 0;
		}

		/// <summary>
		/// Only stops the review timer; it stays usable and Start can start it again.
		/// </summary>
		public void DisposeTimer()
		{
			if (reviewTimer != null && reviewTimer.Enabled)
			{
				reviewTimer.Stop();
			}
		}

		public void Start()
		{
			try
			{
				// Called only for its exception: a FileNotFoundException aborts the start, while
				// other exceptions propagate to the caller.
				MachineIdentity.IsOfflineMode();
			}
			catch (System.IO.FileNotFoundException)
			{
				return;
			}
			// At least one feature must be both available and enabled. For example, if spell
			// checking is available but disabled, maintenance cannot run, and XML comment services
			// are available with preview on, the third group passes and startup continues.
			if ((!SpellCheckerService.CanSpellCheck() || !SpellCheckerService.IsSpellCheckingEnabled()) && (!DocumentationMaintenanceService.CanRunMaintenance() || !DocumentationMaintenanceService.IsEditorHintEnabled()) && (!XmlCommentService.AreServicesAvailable() || !XmlCommentService.IsRealtimePreviewEnabled()))
			{
				return;
			}
			if (DebuggerModeListener.GetInstance().IsDebugging())
			{
				return;
			}
			// Before Initialize or after Uninitialize there is no timer and the call does nothing.
			if (reviewTimer != null)
			{
				if (!reviewTimer.Enabled)
				{
					reviewTimer.Start();
				}
			}
		}

		public void RefreshOpenDocuments(bool checkEnvironment, bool includeMarkedViews)
		{
			if (suspended)
			{
				return;
			}
			// Timers are cleared before any check, so every early return below leaves all timers
			// stopped, including the review timer.
			ClearTimers();
			if (checkEnvironment)
			{
				try
				{
					MachineIdentity.IsOfflineMode();
				}
				catch (System.IO.FileNotFoundException)
				{
					return;
				}
			}
			// Unlike Start, only the enabled settings are checked here, not availability.
			if (!SpellCheckerService.IsSpellCheckingEnabled() && !DocumentationMaintenanceService.IsEditorHintEnabled() && !XmlCommentService.IsRealtimePreviewEnabled())
			{
				return;
			}
			if (DebuggerModeListener.GetInstance().IsDebugging())
			{
				return;
			}
			try
			{
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (ambienceAddInService != null)
				{
					_DTE applicationObject = ambienceAddInService.ApplicationObject;
					if (applicationObject != null)
					{
						try
						{
							if (DTEWrapper.GetActiveDocument(applicationObject) != null)
							{
								// The active document gets its timer first; the loop below skips
								// it.
								SetTimer(DTEWrapper.GetActiveDocument(applicationObject).FullName, documentOpenInterval);
							}
						}
						catch (Exception e)
						{
							UnhandledExceptionManager.LogExceptionHandler(e);
						}
						SpellingMarkerService markerService = (SpellingMarkerService)ServiceManager.Services.GetService(typeof(SpellingMarkerService));
						if (includeMarkedViews && markerService != null)
						{
							// Iterates a copy of the watchers, because SetTimer calls
							// AddMarkerForView on the same service inside the loop.
							foreach (TextLinesWatcher watcher in markerService.GetMarkersByView().Values.ToList())
							{
								try
								{
									string fileName = watcher.GetFileName();
									if (fileName != null)
									{
										// The length test is a cheap filter before the
										// case-insensitive comparison against the active
										// document's path.
										if (DTEWrapper.GetActiveDocument(applicationObject) != null && fileName.Length == DTEWrapper.GetActiveDocument(applicationObject).FullName.Length && string.Compare(fileName, DTEWrapper.GetActiveDocument(applicationObject).FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
										{
											continue;
										}
										SetTimer(fileName, documentOpenInterval);
									}
								}
								catch (Exception e)
								{
									UnhandledExceptionManager.LogExceptionHandler(e);
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				UnhandledExceptionManager.LogExceptionHandler(e);
			}
			finally
			{
				// Restarts the review timer even after an exception, though not after the early
				// returns above.
				reviewTimer.Start();
			}
		}

		internal void SetTimer(string documentPath, int interval)
		{
			if (DebuggerModeListener.GetInstance().IsDebugging())
			{
				return;
			}
			// When undo is unavailable, every timer is stopped and discarded, including the review
			// timer.
			if (!CodeModelFacade.GetInstance().CanUndo())
			{
				ClearTimers();
				return;
			}
			AttachSpellingMarker(documentPath);
			UnhandledExceptionManager.LogHandler("RunningDocumentTablesEventHandler->SetTimer for \"" + documentPath + "\"");
			NamedTimer timer = null;
			// If another thread holds the lock, no timer is created or restarted and the failure
			// is only logged; the flag-reset branch below still runs.
			if (System.Threading.Monitor.TryEnter(documentTimers))
			{
				try
				{
					// An existing timer is stopped and keeps the interval it was created with. For
					// example, SetTimer(path, 1000) with documentOpenInterval 1000 creates an
					// unstarted timer; a later SetTimer(path, 2000) restarts that same timer,
					// still at 1000 ms.
					if (documentTimers.ContainsKey(documentPath))
					{
						timer = documentTimers[documentPath];
						timer.Stop();
					}
					else if (interval > 0)
					{
						timer = new NamedTimer(documentPath);
						timer.Interval = interval;
						timer.Elapsed += OnDocumentTimerElapsed;
						documentTimers[documentPath] = timer;
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(documentTimers);
				}
			}
			else
			{
				UnhandledExceptionManager.LogHandler("SetTimer->_docTimer lock failed.");
			}
			// If the configured code-change interval equals documentOpenInterval, calls using it
			// also take this branch and never start a timer.
			if (interval == documentOpenInterval)
			{
				new FastInvokeDelegate(delegate
				{
					try
					{
						// Clears the flag for the path and resets the code model; errors inside
						// the delegate are logged rather than thrown.
						CodeModelFacade.GetInstance().SetFlag(documentPath, false);
						CodeModelFacade.GetInstance().Reset();
					}
					catch (Exception e)
					{
						UnhandledExceptionManager.LogExceptionHandler(e);
					}
				}).BeginInvokeFast(null, null);
			}
			else if (timer != null)
			{
				timer.Start();
			}
			UnhandledExceptionManager.LogHandler("SetTimer: finished.");
		}

		/// <summary>
		/// Stops, unhooks and disposes every document timer, then empties the dictionary. The
		/// review timer is only stopped so that Start or RefreshOpenDocuments can restart it.
		/// </summary>
		internal void ClearTimers()
		{
			if (documentTimers != null)
			{
				lock (documentTimers)
				{
					if (documentTimers != null)
					{
						foreach (NamedTimer timer in documentTimers.Values)
						{
							timer.Stop();
							try
							{
								timer.Elapsed -= OnDocumentTimerElapsed;
							}
							catch (Exception)
							{
							}
							finally
							{
								try
								{
									timer.Dispose();
								}
								catch (Exception)
								{
								}
							}
						}
						documentTimers.Clear();
					}
				}
			}
			if (reviewTimer != null)
			{
				lock (reviewTimer)
				{
					try
					{
						if (reviewTimer != null)
						{
							reviewTimer.Stop();
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Runs on each review tick: the model reset happens with the timer stopped, and the
		/// finally block restarts it even if the reset fails.
		/// </summary>
		private void OnReviewTimerElapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				if (reviewTimer != null)
				{
					reviewTimer.Stop();
				}
				CodeModelFacade.GetInstance().Reset();
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				if (handledExceptionService != null)
				{
					handledExceptionService.LogExceptionHandler(ex);
				}
			}
			finally
			{
				if (reviewTimer != null)
				{
					reviewTimer.Start();
				}
			}
		}

		/// <summary>
		/// Each document timer fires once: the finally block removes and disposes it even on the
		/// early returns, so a document skipped because the model was not ready or debugging was on
		/// gets no flag until SetTimer is called again.
		/// </summary>
		private void OnDocumentTimerElapsed(object sender, ElapsedEventArgs e)
		{
			NamedTimer timer = sender as NamedTimer;
			try
			{
				if (timer != null)
				{
					timer.Stop();
				}
				if (!CodeModelFacade.GetInstance().IsReady())
				{
					return;
				}
				if (DebuggerModeListener.GetInstance().IsDebugging())
				{
					return;
				}
				if (!CodeModelFacade.GetInstance().CanUndo())
				{
					ClearTimers();
					return;
				}
				// The flag uses the timer's name, which is also the key used for removal below.
				CodeModelFacade.GetInstance().SetFlag(timer.Name, true);
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				if (handledExceptionService != null)
				{
					handledExceptionService.LogExceptionHandler(ex);
				}
			}
			finally
			{
				if (timer != null)
				{
					// Removal uses TryEnter, like SetTimer, so a busy lock skips the dictionary
					// update.
					if (System.Threading.Monitor.TryEnter(documentTimers))
					{
						try
						{
							if (documentTimers.ContainsKey(timer.Name))
							{
								documentTimers.Remove(timer.Name);
							}
						}
						finally
						{
							System.Threading.Monitor.Exit(documentTimers);
						}
					}
					timer.Dispose();
				}
			}
		}

		/// <summary>
		/// The text view is looked up through the user interface invoker, then registered with the
		/// marker service. The method returns false on every path.
		/// </summary>
		private bool AttachSpellingMarker(string documentPath)
		{
			SpellingMarkerService markerService = (SpellingMarkerService)ServiceManager.Services.GetService(typeof(SpellingMarkerService));
			if (markerService != null && documentPath != null)
			{
				IVsTextView textView = null;
				((UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService))).InvokeOnUserInterface(new UserInvocationHandler(delegate
				{
					textView = FindTextViewByPath(documentPath);
				}));
				if (textView != null)
				{
					markerService.AddMarkerForView(documentPath, textView);
				}
			}
			return false;
		}

		/// <summary>
		/// Finds the document without taking a lock on it and returns the text view of its open
		/// window, or null if no document or window is found.
		/// </summary>
		private static IVsTextView FindTextViewByPath(string documentPath)
		{
			IVsHierarchy hierarchy;
			uint itemId;
			IntPtr docData;
			uint cookie;
			IVsRunningDocumentTable runningDocumentTable = (IVsRunningDocumentTable)((IPackageService)ServiceManager.Services.GetService(typeof(IPackageService))).GetService(typeof(SVsRunningDocumentTable));
			runningDocumentTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, documentPath, out hierarchy, out itemId, out docData, out cookie);
			if (docData != IntPtr.Zero)
			{
				// The returned document data pointer carries a COM reference that is released here
				// because it is not used.
				System.Runtime.InteropServices.Marshal.Release(docData);
			}
			// A nonzero item id is taken as the document having been found.
			if (itemId > 0u)
			{
				IVsWindowFrame frame = DocumentLocator.FindWindowFrame(cookie);
				if (frame != null)
				{
					return DocumentLocator.GetTextViewFromFrame(frame);
				}
			}
			return null;
		}

		/// <summary>
		/// Tool windows are looked up without being created, so closed windows stay closed and are
		/// simply skipped.
		/// </summary>
		private void RemoveClosedDocumentFiles(uint docCookie)
		{
			SpellingReportWindow reportWindow = null;
			DocumentationMaintenancePane maintenancePane = null;
			IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			if (packageService != null)
			{
				// The service provider is cast to the package type to reach FindToolWindow.
				TalreLio.GhostDoc.VsPackage package = (TalreLio.GhostDoc.VsPackage)packageService.ServiceProvider;
				reportWindow = package.FindToolWindow(typeof(SpellingReportWindow), 0, false) as SpellingReportWindow;
				maintenancePane = package.FindToolWindow(typeof(DocumentationMaintenancePane), 0, false) as DocumentationMaintenancePane;
			}
			string documentPath;
			ProjectFileCollection files = DocumentLocator.GetProjectFilesByCookie(docCookie, out documentPath);
			if (files != null)
			{
				int count = files.Count;
				// Each project file behind the cookie is removed from the code model, and its full
				// name is passed to whichever of the two windows exist.
				for (int i = 0; i < count; i++)
				{
					IProjectFile file = files[i];
					CodeModelFacade.GetInstance().RemoveFile(file);
					if (reportWindow != null)
					{
						reportWindow.SetReportText(file.FullName);
					}
					if (maintenancePane != null)
					{
						maintenancePane.ApplyFilter(file.FullName);
					}
				}
			}
		}
	}
}
