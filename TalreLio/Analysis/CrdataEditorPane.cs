/*
 * Hosts an AnalyzeFilesPanel as a Visual Studio document editor for ".crdata" files, acting as
 * both the window pane and the document data the shell persists. Load records the path, starts a
 * one-shot timer that later loads excludes, options and the violation report through
 * PageCacheLoader, subscribes to file-change events and tells the running document table that the
 * data was reloaded. Save writes excludes through the same loader, pausing the file-change
 * subscription around the write. External edits start a second timer whose tick asks the user
 * whether to reload. The pane also owns the undo-manager link and exposes helpers that count undo
 * units and undo to a chosen depth.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Timers;
using System.Threading;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Win32;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
	/// <summary>
	/// Editor pane for analysis data files.
	/// </summary>
	internal sealed class CrdataEditorPane : System.Windows.Forms.UserControl, IVsPersistDocData2, 
		IPersistFileFormat, IVsWindowPane, IVsDocDataFileChangeControl, IVsFileChangeEvents, 
		IVsLinkedUndoClient
	{
		/// <summary>
		/// Zero is the "no subscription" value for m_dwItemID, so stopping is skipped while the
		/// cookie still equals this.
		/// </summary>
		const uint VSITEMID_CHANGE = 0;
		#region Member Variables & Properties

		private const string m_cstrMainExtension = ".crdata";

		private const char NEWLINE = '\n';

		Microsoft.VisualStudio.OLE.Interop.IServiceProvider m_objSite;
		Microsoft.VisualStudio.OLE.Interop.IOleUndoManager m_objUndoManager;
		IVsLinkCapableUndoManager m_vsUndoManager;
		/// <summary>
		/// One-shot, 500 ms loader: Load enables it and the Elapsed handler disables it first, so
		/// each Load causes one deferred load.
		/// </summary>
		System.Timers.Timer m_objCrdataLoaderTimer;
		string m_strCrdataPathName;
		/// <summary>
		/// Cleared by InitNew, Load and a successful save; IsDirty also reports dirty while grid
		/// refresh is suppressed.
		/// </summary>
		bool m_fDirty;
		AnalyzeFilesPanel m_objEditor;
		/// <summary>
		/// Nesting counter from IgnoreFileChanges; FilesChanged does nothing while it is non-zero.
		/// </summary>
		int m_nIgnoreFileChanges;
		/// <summary>
		/// Cookie returned by AdviseFileChange, needed to unadvise later.
		/// </summary>
		uint m_dwItemID;
		/// <summary>
		/// True only while the reload message box is open, so FilesChanged does not queue a second
		/// prompt meanwhile.
		/// </summary>
		bool m_fReloadPrompt;
		/// <summary>
		/// Running document table, fetched on first use in SubNotifyDocChanged and then reused.
		/// </summary>
		IVsRunningDocumentTable m_dot;
		System.ComponentModel.Container components = null;
		/// <summary>
		/// Delays the reload prompt: FilesChanged starts it and the Tick handler shows the
		/// question.
		/// </summary>
		System.Windows.Forms.Timer m_objFileChangedTimer;

		#endregion

		#region API

		/// <summary>
		/// Returns zero when the calling thread has no active window, which the tick handler uses
		/// to wait until the IDE is in front.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.Dll", ExactSpelling=true)]
		static extern int GetActiveWindow();

		#endregion

		#region Constructor

		public CrdataEditorPane()
		{
			// Sets the flags and the cookie sentinel before the designer code creates the timers
			// and the panel.
			InitMemberVariables();

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Refreshes the solution view, if the grid service and view exist, when a new pane is
			// created.
			ViolationViewGridService gsrv = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if(gsrv != null)
			{
				if(gsrv.SolutionView() != null)
				{
					gsrv.SolutionView().Refresh();
				}
			}

			ThemeService tsrv = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			// Dispose removes this handler so the service does not keep the disposed pane alive.
			if(tsrv != null) tsrv.ThemeChanged += new EventHandler(ThemeService_ThemeChanged);

			// Applies the current theme colours once; later changes arrive through ThemeChanged.
			SubApplyTheme();
		}
		#endregion

		#region Interop

		public string GetFilePath()
		{
			return m_strCrdataPathName;
		}

		public Microsoft.VisualStudio.OLE.Interop.IOleUndoManager GetUndoManager()
		{
			return m_objUndoManager;
		}

		#endregion

		#region InitMemberVariables
		private void InitMemberVariables()
		{
			m_fReloadPrompt = false;
			m_dwItemID = 0;
			m_nIgnoreFileChanges = 0;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				// Drops the file-change subscription before the components go away; this is a
				// no-op when the cookie is still zero.
				SubStartListeningForFileChanges(false);

				if(components != null)
				{
					components.Dispose();
				}

				ThemeService tsrv = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
				if(tsrv != null)
				{
					// Removing a freshly created delegate works because delegates compare equal by
					// target and method.
					tsrv.ThemeChanged -= new EventHandler(ThemeService_ThemeChanged);
				}
			}
			
			base.Dispose( disposing );
		}
		#endregion

		#region SubInitControls

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_objFileChangedTimer = new System.Windows.Forms.Timer(this.components);
			this.m_objEditor = new AnalyzeFilesPanel();
			this.m_objCrdataLoaderTimer = new System.Timers.Timer();
			this.m_objEditor.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_objEditor
			// 
			this.m_objEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.m_objEditor.Location = new System.Drawing.Point(8, 8);
			this.m_objEditor.Name = "_editor";
			this.m_objEditor.Size = new System.Drawing.Size(136, 136);
			this.m_objEditor.TabIndex = 0;
			// 
			// m_objFileChangedTimer
			// 
			this.m_objFileChangedTimer.Tick += new System.EventHandler(this.m_objFileChangedTimer_Tick);
			// 
			// m_objCrdataLoaderTimer
			// 
			this.m_objCrdataLoaderTimer.Enabled = false;
			this.m_objCrdataLoaderTimer.Interval = 500;
			this.m_objCrdataLoaderTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.CrdataLoaderTimer_Elapsed);
			// 
			// CrdataEditorPane
			// 
			this.Controls.Add(this.m_objEditor);
			this.Name = "EditorPane";
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.m_objEditor.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private void m_objFileChangedTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				// While another application is active, the timer keeps ticking every 500 ms, so
				// the prompt waits until the user returns.
				if (GetActiveWindow() != 0)
				{
					try
					{
						// The flag is set and the timer stopped before the modal box so that
						// FilesChanged events during the prompt are ignored.
						m_fReloadPrompt = true;
						m_objFileChangedTimer.Stop();
						m_objFileChangedTimer.Enabled = false;
						string strMsg = String.Concat(m_strCrdataPathName, "\n\nThis file has changed outside the editor. Do you wish to reload it?");
						string strCaption = "Microsoft Development Environment";
						DialogResult res =
							MessageBox.Show(this, strMsg, strCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

						if (res == DialogResult.Yes)
						{
                    // Yes reloads through Load(null), which keeps the current path.
                    this.ReloadDocData(0);
						}
					}
					finally
					{
						m_fReloadPrompt = false;
					}
				}
			}
			catch (Exception)
			{
			}
		}
		#region ReadFile
		/// <summary>
		/// Loads the Editor File
		/// </summary>
		private void CrdataLoaderTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
          // Elapsed runs on a thread-pool thread; disabling at once makes the timer fire just once
          // per Load.
          m_objCrdataLoaderTimer.Enabled = false;
      try
			{
				PageCacheLoader pmsrv =
					  (PageCacheLoader)ServiceManager.Services.GetService(
					typeof(PageCacheLoader));

				// Excludes load only when no document load is in progress and the loader is idle,
				// while options and the report load every time.
				if (!RunningDocumentMonitor.IsDocumentLoading())
				{
					if (!pmsrv.IsLoading)
					{
						pmsrv.LoadExcludes(m_strCrdataPathName);
					}
				}

				if (m_objEditor != null)
				{
					m_objEditor.LoadAnalyzeOptions();
				}
						 
				// The report load below runs at lowest priority on this pool thread.
				Thread.CurrentThread.Priority = ThreadPriority.Lowest;
				
				pmsrv.LoadViolationReport(m_strCrdataPathName);
			}
						  
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("CrdataLoaderTimer_Elapsed: ",ex);
			}

		}
		#endregion

		#region IVsWindowPane Members

		int IVsWindowPane.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider oSP)
		{
			// Every later GetService call queries this provider, so the shell must set the site
			// before the pane window is created or a file is loaded.
			m_objSite = oSP;
			return 0;
		}

		int IVsWindowPane.TranslateAccelerator(Microsoft.VisualStudio.OLE.Interop.MSG[] lpmsg)
		{
			// Returning 1 (S_FALSE) tells the shell the pane did not translate the keystroke.
			return 1;
		}

		int IVsWindowPane.SaveViewState(Microsoft.VisualStudio.OLE.Interop.IStream pStream)
		{
			return 0;
		}

		int IVsWindowPane.LoadViewState(Microsoft.VisualStudio.OLE.Interop.IStream pStream)
		{
			return 0;
		}

		int IVsWindowPane.GetDefaultSize(Microsoft.VisualStudio.OLE.Interop.SIZE[] pSize)
		{
			// Only the first element is filled, with the control's current size; an empty array is
			// left alone.
			if (pSize.Length >= 1)
			{
				pSize[0].cx = this.Size.Width;
				pSize[0].cy = this.Size.Height;
			}
			return 0;
		}

		int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd)
		{
			IntPtr hwndThis = this.Handle;
			// Reparents this control under the shell's window and returns its own handle as the
			// pane window.
			NativeMethods.SetParent(hwndThis, hwndParent);
			hwnd = this.Handle;

			try
			{
				// Width is cx - x and height cy - y; for example x = 10, cx = 410 gives 400
				// pixels. Sizing failures are ignored.
				this.Size = new System.Drawing.Size(cx - x, cy - y);
			}
			catch
			{
			}

			// The undo manager comes from the site, is enabled, then queried for its link-capable
			// form so this pane can register as a linked undo client; ClosePane undoes the
			// registration.
			m_objUndoManager = (Microsoft.VisualStudio.OLE.Interop.IOleUndoManager)GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IOleUndoManager));
			m_objUndoManager.Enable(1);

			m_vsUndoManager = GetVsUndoManager(m_objUndoManager);
			int hr = m_vsUndoManager.AdviseLinkedUndoClient(this);

			return 0;
		}

		int IVsWindowPane.ClosePane()
		{
			// Unregisters from linked undo before dropping the manager and disposing the pane, the
			// reverse of CreatePaneWindow.
			int hr = m_vsUndoManager.UnadviseLinkedUndoClient();

			m_objUndoManager = null;

			Dispose(true);

			return 0;
		}
		#endregion

		#region IPersist Members
		int Microsoft.VisualStudio.OLE.Interop.IPersist.GetClassID(out System.Guid pClassID)
		{
pClassID = VersionInfo.ComponentIds.ComGuidHost;
			return 0;
		}


		#endregion

		#region IPersistFileFormat Members
		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.SaveCompleted(string pszFilename)
		{
			// This is called in response to Save, SaveAs, SaveACopyAs if
			// we return S_OK from IVsPersistDocData.SaveDocData 
			return 0;
		}



		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.GetCurFile(out string ppszFilename, out uint pnFormatIndex)
		{
			pnFormatIndex = 0;
			ppszFilename = this.m_strCrdataPathName;
			return 0;
		}

		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.InitNew(uint nFormatIndex)
		{
			// Only format index 0 exists, matching GetCurFile and the single entry in
			// GetFormatList; any other index returns an error HRESULT.
			if (nFormatIndex != 0)
			{
				return unchecked((int)0x80070057);
			}
			m_fDirty = false;
			return 0;
		}

		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.GetClassID(out System.Guid pClassID)
		{
			return ((Microsoft.VisualStudio.OLE.Interop.IPersist)this).GetClassID(out pClassID);
		}

		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.GetFormatList(out string ppszFormatList)
		{
			// {0} is the extension and {1} a newline, giving a description line, a "*.crdata"
			// pattern line and a closing empty line.
			string fileFilterString = string.Format("CodeIt.Right Data (*{0}){1}*{0}{1}{1}", m_cstrMainExtension, NEWLINE);
			ppszFormatList = fileFilterString;
			return 0;
		}

    int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.Load(string pszFilename, uint grfMode, int fReadOnly)
    {
      // A null name means a reload of the current document, which needs a path remembered from an
      // earlier Load.
      if (pszFilename == null)
      {
        // Shell open case
        if (m_strCrdataPathName == null || m_strCrdataPathName.Length == 0)
        {
          return unchecked((int)0x80070057);
        }
      }

      // remember whether or not this is an "Untitled" document
      bool fUntitled = false;
      if (pszFilename == null)
      {
        fUntitled = true;
      }

      IVsUIShell vsUIShell = (IVsUIShell)GetService(typeof(SVsUIShell));
      if (vsUIShell != null)
      {
        vsUIShell.SetWaitCursor();
      }

      if (!fUntitled)
      {
        m_strCrdataPathName = pszFilename;
      }

      // Data is not read here: the loader timer does it 500 ms later on another thread, so Load
      // returns before the report is loaded.
      m_objCrdataLoaderTimer.Enabled = true;
      m_fDirty = false;

      if (!fUntitled)
      {
        // A reload keeps the subscription it already has; only a named load adds one.
        SubStartListeningForFileChanges(true);
      }

      // Tells the running document table the data was reloaded so other views refresh.
      SubNotifyDocChanged(fUntitled);

      return 0;
    }

		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.IsDirty(out int pfIsDirty)
		{
			ViolationViewGridService srv = (ViolationViewGridService)ServiceManager.Services.GetService(
				typeof(ViolationViewGridService));

			// Suppressed grid refresh counts as dirty, so the shell will offer to save even when
			// m_fDirty is false.
			if (m_fDirty || (srv != null && srv.IsRefreshSuppressed))
			{
				pfIsDirty = 1;
			}
			else
			{
				pfIsDirty = 0;
			}

			return 0;
		}

		int Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat.Save(string pszFilename, int fRemember, uint nFormatIndex)
		{
			// Unsubscribes during the write so this pane's own save does not trigger the reload
			// prompt; every path below subscribes again before returning.
			SubStartListeningForFileChanges(false);

			PageCacheLoader pmsrv =
				(PageCacheLoader)ServiceManager.Services.
				GetService(typeof(PageCacheLoader));

			// save to the current file
			if (pszFilename == null || pszFilename == m_strCrdataPathName)
			{
				try
				{
					// A save failure leaves the dirty flag set and returns the error HRESULT.
					pmsrv.SaveExcludes(m_strCrdataPathName);
				}
				catch (Exception ex)
				{
					// On failure the subscription is restored, m_fDirty stays set and the
					// exception's HRESULT goes back to the shell.
					SubStartListeningForFileChanges(true);
					return Marshal.GetHRForException(ex);
				}

				m_fDirty = false;
			}
			else
			{
				// we encountered a Save As where we are changing to a new filename on disk
				if (fRemember != 0)
				{
					// The path changes before the write, so the subscription restarted at the end
					// watches the new file.
					m_strCrdataPathName = pszFilename;

					try
					{
						pmsrv.SaveExcludes(m_strCrdataPathName);
					}
					catch (Exception)
					{
					}

					m_fDirty = false;
				}
				else
				{
					// save a copy to the new file
					try
					{
						// Save-a-copy leaves the path and the dirty flag unchanged.
						pmsrv.SaveExcludes(pszFilename);
					}
					catch (Exception)
					{
					}
				}
			}
			SubStartListeningForFileChanges(true);
			return 0;
		}
		#endregion

		#region IVsDocDataFileChangeControl

		int Microsoft.VisualStudio.Shell.Interop.IVsDocDataFileChangeControl.IgnoreFileChanges(int fIgnore)
		{
			// Calls nest: two ignores need two un-ignores before events count again, and extra
			// un-ignores cannot push the counter below zero.
			if (fIgnore != 0)
				m_nIgnoreFileChanges++;
			else if (m_nIgnoreFileChanges > 0)
				m_nIgnoreFileChanges--;

			return 0;
		}
		#endregion

		#region IVsFileChangeEvents Members

		int Microsoft.VisualStudio.Shell.Interop.IVsFileChangeEvents.DirectoryChanged(string pszDirectory)
		{
			return 0;
		}

		int Microsoft.VisualStudio.Shell.Interop.IVsFileChangeEvents.FilesChanged(uint cChanges, string[] rgpszFile, uint[] rggrfChange)
		{
			if (cChanges == 0)
			{
				// A call with zero changes returns an error HRESULT.
				return unchecked((int)0x8000FFFF);
			}

			if (m_nIgnoreFileChanges != 0)
			{
				return 0;
			}

			for (int i = 0; i < cChanges; i++)
			{
				// is the changed file our file?
				if (m_strCrdataPathName.ToLower() == rgpszFile[i].ToLower())
				{
					// does it have the changed bit set in the mask?
					uint mask = (uint)(_VSFILECHANGEFLAGS.VSFILECHG_Time | _VSFILECHANGEFLAGS.VSFILECHG_Size);
					// Only time or size changes, the same flags used when subscribing, start the
					// prompt.
					if ((rggrfChange[i] & mask) != 0)
					{
						// a reload prompt is already pending or showing
						if (m_objFileChangedTimer.Enabled || m_fReloadPrompt)
						{
							return 0;
						}

						// Restarting the 500 ms timer lets a burst of change events end in a
						// single prompt when it ticks.
						m_objFileChangedTimer.Interval = 500;
						m_objFileChangedTimer.Enabled = true;
						m_objFileChangedTimer.Start();
					}
				}
			}

			return 0;

		}
		#endregion

		#region IVsPersistDocData/IVsPersistDocData2 Members
		// This method is called by the shell when the user asks to save this file, for example through the save menuitem or exiting
		public int IsDocDataDirty(out int pfDirty)
		{
			return ((IPersistFileFormat)this).IsDirty(out pfDirty);
		}
		public int SaveDocData(Microsoft.VisualStudio.Shell.Interop.VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
		{
			// initialize output params
			pbstrMkDocumentNew = null;
			pfSaveCanceled = 0;
			int hr = 0;

			// Save and Save Copy As first ask QuerySaveFile whether the file may be written; Save
			// As and silent save skip that query.
			switch (dwSave)
			{
				case VSSAVEFLAGS.VSSAVE_Save:
				case VSSAVEFLAGS.VSSAVE_SaveCopyAs:
					IVsQueryEditQuerySave2 queryEditSave = (IVsQueryEditQuerySave2)GetService(typeof(SVsQueryEditQuerySave));
					uint querySaveResult;

					hr = queryEditSave.QuerySaveFile(m_strCrdataPathName, 0, null, out querySaveResult);

					if (ErrorHandler.Failed(hr))
					{
						return hr;
					}

					// Now we know result of the save query
					switch ((tagVSQuerySaveResult)querySaveResult)
					{
						case tagVSQuerySaveResult.QSR_NoSave_Cancel:
							// Tell Shell to cancel operations 
							pfSaveCanceled = ~0;
							break;
						case tagVSQuerySaveResult.QSR_NoSave_Continue:
							break;
						case tagVSQuerySaveResult.QSR_SaveOK:
							IVsUIShell uiShell = (IVsUIShell)GetService(typeof(SVsUIShell));
							hr = uiShell.SaveDocDataToFile(dwSave, this, m_strCrdataPathName, out pbstrMkDocumentNew, out pfSaveCanceled);
							break;
						case tagVSQuerySaveResult.QSR_ForceSaveAs:
							// do not display save changes dialog since user has already been through it (perhaps through the QueryEditQuerySave interface)
							IVsUIShell uiShell2 = (IVsUIShell)GetService(typeof(SVsUIShell));
							// Forced Save As runs the shell save with the SaveAs flag instead of
							// the requested one.
							hr = uiShell2.SaveDocDataToFile(VSSAVEFLAGS.VSSAVE_SaveAs, this, m_strCrdataPathName, out pbstrMkDocumentNew, out pfSaveCanceled);
							break;
						default:
							return Microsoft.VisualStudio.VSConstants.E_UNEXPECTED;
					}
					break;
				case VSSAVEFLAGS.VSSAVE_SaveAs:
				case VSSAVEFLAGS.VSSAVE_SilentSave:
					// The check is case-sensitive, so "a.CRDATA" becomes "a.CRDATA.crdata". The
					// pane's stored path is changed before the shell save runs.
					if (!m_strCrdataPathName.EndsWith(m_cstrMainExtension))
					{
						m_strCrdataPathName += m_cstrMainExtension;
					}

					IVsUIShell uiShell3 = (IVsUIShell)GetService(typeof(SVsUIShell));
					hr = uiShell3.SaveDocDataToFile(dwSave, this, m_strCrdataPathName, out pbstrMkDocumentNew, out pfSaveCanceled);
					break;

				default:
					return Microsoft.VisualStudio.VSConstants.E_UNEXPECTED;
			}
			return hr;
		}
		public int LoadDocData(string pszMkDocument)
		{
			// Shell loads go through IPersistFileFormat.Load with mode 0 and not read-only.
			return ((IPersistFileFormat)this).Load(pszMkDocument, 0, 0);
		}


		public int SetUntitledDocPath(string pszDocDataPath)
		{
			// The suggested untitled path is not stored; only the dirty flag is reset.
			return ((IPersistFileFormat)this).InitNew(0);
		}

		public int GetGuidEditorType(out System.Guid pClassID)
		{
			return ((Microsoft.VisualStudio.OLE.Interop.IPersist)this).GetClassID(out pClassID);
		}

		public int Close()
		{
			// Refreshes every violation view and releases the grid service's resources before the
			// inner panel is disposed; the pane itself is disposed in ClosePane.
			if (m_objEditor != null)
			{
                ViolationViewGridService esrv = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if(esrv != null)
                {
                    esrv.RefreshAllViews();
                    esrv.ReleaseResources();
                }
				m_objEditor.Dispose();
			}

			return 0;
		}

		int Microsoft.VisualStudio.Shell.Interop.IVsPersistDocData2.IsDocDataReadOnly(out int pfReadOnly)
		{
			pfReadOnly = 0;
			return 0;
		}

		public int IsDocDataReloadable(out int pfReloadable)
		{
			// Reporting reloadable lets the shell call ReloadDocData, which reuses the stored
			// path.
			pfReloadable = 1;
			return 0;
		}

		public int RenameDocData(uint grfAttribs, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
		{
			// nothing to do
			return 0;
		}

		public int ReloadDocData(uint grfFlags)
		{
			// don't need to exception protect here - let it fall out to the caller
			return ((IPersistFileFormat)this).Load(null, grfFlags, 0);
		}

		public int OnRegisterDocData(uint docCookie, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierNew, uint itemidNew)
		{
			// nothing to do
			return 0;
		}

        int Microsoft.VisualStudio.Shell.Interop.IVsPersistDocData2.SetDocDataReadOnly(int fReadOnly)
		{
			// nothing to do
			return 0;
		}

		int Microsoft.VisualStudio.Shell.Interop.IVsPersistDocData2.SetDocDataDirty(int fDirty)
		{
			// nothing to do
			return 0;
		}

		#endregion

		#region IVsLinkedUndoClient Members
		int IVsLinkedUndoClient.OnInterveningUnitBlockingLinkedUndo()
		{
			return 0;
		}
		#endregion

		#region GetUndoUnitCount
		internal int GetUndoUnitCount()
		{
			// Counts undoable units by fetching them one at a time until Next returns anything but
			// S_OK or fetches none; with no manager or no enumerator the result is 0.
			int count = 0;
			int hr = 0;
			if (m_objUndoManager != null)
			{
				Microsoft.VisualStudio.OLE.Interop.IEnumOleUndoUnits ppEnum = null;
				
				try
				{
					m_objUndoManager.EnumUndoable(out ppEnum);
				}
				catch (Exception ex)
				{
					TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("GetUndoUnitCount",ex);
				}
                
				if (ppEnum != null)
				{
					try
					{
						hr = ppEnum.Reset();
						try
						{
							// A failed Reset is logged and the count still goes ahead.
							NativeMethods.ThrowIfFailed(hr);
						}
						catch (Exception ex)
						{
							IHandledExceptionService hesrv = (IHandledExceptionService)
								ServiceManager.Services.GetService(typeof(IHandledExceptionService));
							hesrv.LogExceptionHandler(ex);
						}
						Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit[] rgUndoUnits = new Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit[1];
						uint pceltFetched = 0;
						for (hr = ppEnum.Next(1, rgUndoUnits, out pceltFetched); (hr == Microsoft.VisualStudio.VSConstants.S_OK) && (pceltFetched == 1); hr = ppEnum.Next(1, rgUndoUnits, out pceltFetched))
						{
							count++;
						}
					}
					finally
					{
						
						// The enumerator is released in finally so an exception while counting
						// does not leak it.
						MemoryUtil.ReleaseComObject<Microsoft.VisualStudio.OLE.Interop.IEnumOleUndoUnits>(ref ppEnum);
					}
				}
			}
			return count;
		}
		#endregion

		#region UndoUnits
		/// <summary>
		/// Resets the enumerator, skips depth units and undoes to the next one, so depth 0 targets
		/// the first unit enumerated and depth 2 the third.
		/// </summary>
		internal void UndoUnits(int depth)
		{
			int hr = 0;
			if (m_objUndoManager != null)
			{
				Microsoft.VisualStudio.OLE.Interop.IEnumOleUndoUnits ppEnum = null;

				try
				{
					m_objUndoManager.EnumUndoable(out ppEnum);
				}
				catch (Exception ex)
				{
					TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("UndoAll",ex);
				}
                
				if (ppEnum != null)
				{
					hr = ppEnum.Reset();
					{
						try
						{
                NativeMethods.ThrowIfFailed(hr);
						}
						catch (Exception ex)
						{
							IHandledExceptionService hesrv = (IHandledExceptionService)
								ServiceManager.Services.GetService(typeof(IHandledExceptionService));
							hesrv.LogExceptionHandler(ex);
						}
					}
					// Skip failures are only logged; the Next check below decides whether anything
					// is undone.
					hr = ppEnum.Skip((uint)depth);
					{
						try
						{
                NativeMethods.ThrowIfFailed(hr);
						}
						catch (Exception ex)
						{
							IHandledExceptionService hesrv = (IHandledExceptionService)
								ServiceManager.Services.GetService(typeof(IHandledExceptionService));
							hesrv.LogExceptionHandler(ex);
						}
					}

					Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit[] rgUndoUnits = new Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit[1];
					uint pceltFetched = 0;
					hr = ppEnum.Next(1, rgUndoUnits, out pceltFetched);
					try
					{
                NativeMethods.ThrowIfFailed(hr);
					}
					catch (Exception ex)
					{
						IHandledExceptionService hesrv = (IHandledExceptionService)
							ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						hesrv.LogExceptionHandler(ex);
					}

					// UndoTo runs only when exactly one unit was fetched; that unit is released
					// right after, and the enumerator in every case.
					if (hr == Microsoft.VisualStudio.VSConstants.S_OK && pceltFetched == 1)
					{
						Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit undoUnit = rgUndoUnits[0];
						m_objUndoManager.UndoTo(undoUnit);
						MemoryUtil.ReleaseComObject<Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit>(ref undoUnit);
					}
					MemoryUtil.ReleaseComObject<Microsoft.VisualStudio.OLE.Interop.IEnumOleUndoUnits>(ref ppEnum);
				}
			}
		}
		#endregion

		#region InProc Helpers

		#region GetVsUndoManager
		private static IVsLinkCapableUndoManager GetVsUndoManager(Microsoft.VisualStudio.OLE.Interop.IOleUndoManager undoManager)
		{
			// GetIUnknownForObject and QueryInterface each add a reference to a raw pointer; the
			// finally block releases both, and the returned wrapper keeps its own reference.
			System.IntPtr pIOleUndoManager = Marshal.GetIUnknownForObject(undoManager);
			System.Guid IID_IVsLinkCapableUndoManager = typeof(IVsLinkCapableUndoManager).GUID;
			IntPtr pVsLinkCapableUndoManager = System.IntPtr.Zero;
			try
			{
				int hr = Marshal.QueryInterface(pIOleUndoManager, ref IID_IVsLinkCapableUndoManager, out pVsLinkCapableUndoManager);
				IVsLinkCapableUndoManager vsLinkCapableUndoManager = (IVsLinkCapableUndoManager)Marshal.GetObjectForIUnknown(pVsLinkCapableUndoManager);
				if (ErrorHandler.Failed(hr))
				{
					Marshal.ThrowExceptionForHR(hr);
				}
				return vsLinkCapableUndoManager;
			}
			finally
			{
				int refCount = Marshal.Release(pIOleUndoManager);
				int refCount2 = Marshal.Release(pVsLinkCapableUndoManager);
			}
		}
		#endregion

		#region GetService
		private object GetService(Type type)
		{
			// Queries the site with the type's GUID as the service and a fixed interface GUID,
			// then wraps the returned pointer; a failed HRESULT becomes a COMException naming the
			// type, which callers do not catch.
			System.Guid guidService = type.GUID;
			System.Guid guidInterface = NativeMethods.ClassGuid03;
			System.IntPtr pService = System.IntPtr.Zero;
			int hr = m_objSite.QueryService(ref guidService,
				ref guidInterface,
				out pService);
			if (ErrorHandler.Failed(hr))
			{
				throw new COMException(String.Format("Failed to get Service: {0}",type.FullName),hr);
			}
			return Marshal.GetObjectForIUnknown(pService);
		}
		#endregion

		#region SubNotifyDocChanged
		private void SubNotifyDocChanged(bool fUntitled)
		{
			if (m_dot == null)
			{
				m_dot = (IVsRunningDocumentTable)GetService(typeof(SVsRunningDocumentTable));
			}

			// find the cookie for our document
			uint cookie;
			IVsHierarchy pHier;
			uint itemid;
			IntPtr unkData;
			// Finds the document by path under a read lock to get its cookie, raises the reloaded
			// notification, then unlocks. Each failing step is only logged and the next one still
			// runs.
			int hr = m_dot.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_ReadLock,
				m_strCrdataPathName,
				out pHier,
				out itemid,
				out unkData,
				out cookie);
			try
			{
                NativeMethods.ThrowIfFailed(hr);
			}
			catch (Exception ex)
			{
				IHandledExceptionService hesrv = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				hesrv.LogExceptionHandler(ex);
			}


			// fire the events
			hr = m_dot.NotifyDocumentChanged(cookie,
				(uint)__VSRDTATTRIB.RDTA_DocDataReloaded);
			try
			{
                NativeMethods.ThrowIfFailed(hr);
			}
			catch (Exception ex)
			{
				IHandledExceptionService hesrv = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				hesrv.LogExceptionHandler(ex);
			}


			hr = m_dot.UnlockDocument((uint)_VSRDTFLAGS.RDT_ReadLock, cookie);
			try
			{
                NativeMethods.ThrowIfFailed(hr);
			}
			catch (Exception ex)
			{
				IHandledExceptionService hesrv = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				hesrv.LogExceptionHandler(ex);
			}

		}
		#endregion

		#region SubStartListeningForFileChanges

		/// <summary>
		/// Registers this document for monitoring by the shell
		/// </summary>
		private void SubStartListeningForFileChanges(bool fStart)
		{
			// The file-change service is fetched on every call, including stop, so the site must
			// still be set.
			IVsFileChangeEx fileChangeSrv = (IVsFileChangeEx)GetService(typeof(SVsFileChangeEx));

			int hr = 0;

			// if we are stopping our listening to file changes, then there must
			// exist a valid file change cookie
			if (!fStart)
			{
				// Stopping without an active cookie does nothing.
				if(m_dwItemID == VSITEMID_CHANGE)
					return;

				hr = fileChangeSrv.UnadviseFileChange(m_dwItemID);
				// The cookie is cleared before checking the result, so a failed unadvise is logged
				// and not retried.
				m_dwItemID = VSITEMID_CHANGE;
				try
				{
                    NativeMethods.ThrowIfFailed(hr);
				}
				catch (Exception ex)
				{
					IHandledExceptionService hesrv = (IHandledExceptionService)
						ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					hesrv.LogExceptionHandler(ex);
				}
				return;
			}

			_VSFILECHANGEFLAGS changeFlags = _VSFILECHANGEFLAGS.VSFILECHG_Time | _VSFILECHANGEFLAGS.VSFILECHG_Size;
			// Starting writes a new cookie into m_dwItemID; Save and Dispose call stop first so
			// the old one is released.
			hr = fileChangeSrv.AdviseFileChange(m_strCrdataPathName, (uint) changeFlags, this, out m_dwItemID);
			try
			{
                NativeMethods.ThrowIfFailed(hr);
			}
			catch (Exception ex)
			{
				IHandledExceptionService hesrv = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				hesrv.LogExceptionHandler(ex);
			}
		}
		#endregion

		#region ThemeService_ThemeChanged
		private void ThemeService_ThemeChanged(object sender, EventArgs e)
		{
			SubApplyTheme();
		}

		/// <summary>
		/// Applies the environment background and plain-text colours to this control; without the
		/// theme service the colours are left unchanged.
		/// </summary>
		private void SubApplyTheme()
		{
			ThemeService tsrv = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if (tsrv == null) return;
			this.BackColor = tsrv.GetEnvBackColor();
			this.ForeColor = tsrv.GetPlainTextForeColor();
		}
		#endregion

		#endregion
	}
}
