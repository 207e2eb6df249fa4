/*
 * Visual Studio menu commands, each a subclass that sets its command identifier in its
 * constructor, reports its menu state through CommandFlags and does its work in HandleCommand. One
 * command opens the solution options dialog for the rule configuration file, guarded by a named
 * mutex so that only one Visual Studio process shows it at a time. Three commands hand a web
 * address to the shell so that its registered handler, normally the default browser, opens it. The
 * preview command toggles a stored boolean setting shown as a checked menu item, and also maps the
 * caret position to a type declaration in a compilation unit.
 */
namespace DocumentationMaintenance {
	using System;
	using System.IO;
	using System.Diagnostics;
	using Microsoft.VisualStudio.OLE.Interop;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;
	using TalreLio.GhostDoc;

	#region Additional Command Classes
	internal class RuleConfigurationCommand : AddinAbstractCommand
	{
		/// <summary>
		/// Mutex held only while the dialog is open; it and ownsMutex are set and cleared within
		/// each ShowConfigurationDialog call.
		/// </summary>
		private System.Threading.Mutex configurationMutex;
		private bool ownsMutex;

		public RuleConfigurationCommand() {
			this.commandId = 0x2042;
		}

		#region Command Members

		public override OLECMDF CommandFlags() {
			{ return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED; }
		}

		public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut) {
			this.ShowConfigurationDialog(this.ApplicationObject, OptionType.Normal);
		}

		public void ShowConfigurationDialog(EnvDTE._DTE dte, OptionType option) {
			// The mutex name is the full type name, so every process running this command contends
			// for the same named mutex; ownsMutex comes back true only when this call created it
			// and so received initial ownership.
			this.configurationMutex = new System.Threading.Mutex(true, GetType().FullName, out this.ownsMutex);
			// Another process already has the dialog open, so the handle is closed without a
			// release and a warning is shown instead.
			if (!this.ownsMutex) {
				this.configurationMutex.Close();
				this.configurationMutex = null;
				((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
						string.Concat("The configuration dialog is already open for", Environment.NewLine, "a different instance of Visual Studio"));
				return;
			}
			try {
				IPackageService service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
				if (service != null)
					if (service.ServiceProvider != null) {
						RuleConfigurationFile configFile = ((VsPackage)(service.Package)).RuleConfigurationFile;
						if (configFile != null) {
							// Automatic refresh is paused so the file is not reloaded while the
							// dialog edits its configuration; it is turned back on once the modal
							// dialog returns.
							configFile.AutomaticRefreshEnabled = false;

							RuleConfiguration currentConfig = configFile.Configuration;
							using (SolutionOptionsPage dlg = new SolutionOptionsPage(configFile, currentConfig, option))
								dlg.ShowDialog(this.GetWinWrapper());

							configFile.AutomaticRefreshEnabled = true;
						}
					}
			}
			finally {
				// Runs even when the package service, its provider or the configuration file is
				// missing, so an acquired mutex is released and closed on each of those paths.
				if (this.ownsMutex) {
					this.configurationMutex.ReleaseMutex();
					this.ownsMutex = false;
				}
				this.configurationMutex.Close();
				this.configurationMutex = null;
			}
		}

		#endregion
	}

	internal class SupportLinkCommand : AddinAbstractCommand
	{
		public SupportLinkCommand() {
			this.commandId = 0x2039;
		}

		#region Command Members

		public override OLECMDF CommandFlags() {
			{ return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED; }
		}

		/// <summary>
		/// Shell execute lets the system pick the program for the address; a failure to start it is
		/// logged and not rethrown, so the command does not propagate an exception to the IDE.
		/// </summary>
		public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut) {
			try {
				ProcessStartInfo si = new ProcessStartInfo();

				si.UseShellExecute = true;
				si.FileName = "https://vendor.example/fwlink/docs/support";
				si.WindowStyle = ProcessWindowStyle.Normal;

				Process browser = Process.Start(si);
			}
			catch (Exception ex) {
				TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}

		#endregion
	}

	internal class ReleaseNotesCommand : AddinAbstractCommand
	{
		public ReleaseNotesCommand() {
			this.commandId = 0x2038;
		}

		#region Command Members

		public override OLECMDF CommandFlags() {
			{ return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED; }
		}

		/// <summary>
		/// Same behaviour as the support command, with a different address.
		/// </summary>
		public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut) {
			try {
				ProcessStartInfo si = new ProcessStartInfo();

				si.UseShellExecute = true;
				si.FileName = "https://vendor.example/fwlink/docs/release-notes";
				si.WindowStyle = ProcessWindowStyle.Normal;

				Process browser = Process.Start(si);
			}
			catch (Exception ex) {
				TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}

		#endregion
	}

	internal class TutorialsCommand : AddinAbstractCommand
	{
		public TutorialsCommand() {
			this.commandId = 0x2035;
		}

		#region Command Members

		public override OLECMDF CommandFlags() {
			{ return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED; }
		}

		/// <summary>
		/// Same behaviour as the support command, with a different address.
		/// </summary>
		public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut) {
			try {
				ProcessStartInfo si = new ProcessStartInfo();

				si.UseShellExecute = true;
				si.FileName = "http://vendor.example/docs/tutorials.aspx";
				si.WindowStyle = ProcessWindowStyle.Normal;

				Process browser = Process.Start(si);
			}
			catch (Exception ex) {
				TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}

		#endregion
	}

	internal class RealtimePreviewCommand : ActiveCodeDocument
	{
		public RealtimePreviewCommand() {
			this.commandId = 0x2032;
		}

		#region Command Members

		/// <summary>
		/// With no open solution, or no project service, the item is shown but disabled; otherwise
		/// it is enabled and drawn checked (latched) when the RealtimePreview setting is true.
		/// </summary>
		public override OLECMDF CommandFlags() {
			{
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				if (projectService != null)
					if (projectService.CurrentOpenSolution != null) {
						IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
						bool realtimePreview = service.GetProperty(
								"RealtimePreview", BinaryDataUtility.OptionKeys.SettingsLoaded);
						if (realtimePreview)
							return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_LATCHED;
						else
							return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
					}
				return OLECMDF.OLECMDF_SUPPORTED;
			}
		}

		public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut) {
			try {
				// A FileNotFoundException from the readiness check shows the about dialog and
				// cancels the toggle; any other exception is only logged and the toggle still
				// proceeds.
				LookupTables.IsReady();
			}
			catch (FileNotFoundException) {
				using (AboutDialog dlg = new AboutDialog())
					dlg.ShowDialog(this.GetWinWrapper());
				return;
			}
			catch (Exception ex) {
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}
			try {
				IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				bool realtimePreview = propService.GetProperty(
						"RealtimePreview", BinaryDataUtility.OptionKeys.SettingsLoaded);
				// The setting is stored as the string form of the negated value and then read
				// back, so the open documents are refreshed only when preview has just been
				// switched on.
				propService.SetProperty("RealtimePreview", (!realtimePreview).ToString());
				if (propService.GetProperty("RealtimePreview", BinaryDataUtility.OptionKeys.SettingsLoaded))
					RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(true, false);
			}
			catch (Exception ex) {
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}
		}

		internal object GetDescriptor() {
			string error;
			// The error text is discarded; ObjectUnderCursor is returned as the lookup left it.
			GetObjectUnderCursor(false, out error);
			// we don't want to display errors

			return ObjectUnderCursor;
		}

		/// <summary>
		/// Starts with requestedElement set to the unit. When the cursor line and column are both
		/// non-negative, the first type declaration in table order whose region contains the cursor
		/// (IsInsideRegion non-negative) is chosen and the method returns at once. Otherwise each
		/// examined declaration with a region overwrites the fallback, so the last one wins: with
		/// types A, B and C all outside the cursor, C is chosen. A negative cursor line or column
		/// leaves the unit selected.
		/// </summary>
		internal void SelectTypeDeclaration(ICompilationUnit unit, ref object requestedElement) {
			object declaration = null;
			requestedElement = unit;
			if (CursorLine >= 0 && CursorColumn >= 0) {
				ClassBaseCollection types = unit.TypesTable;
				if (types != null) {
					int c = types.Count;
					for (int index = 0; index < c; index++) {
						IClassBase type = types[index];
						ITypeDeclaration typeDeclaration = GetTypeDeclaration(type);
						if (typeDeclaration != null)
							if (typeDeclaration.Region != null) {
								int result = typeDeclaration.Region.IsInsideRegion(CursorColumn, CursorLine);
								if (result >= 0) {
									requestedElement = typeDeclaration;
									return;
								}
								else
									if (result < 0) declaration = typeDeclaration;
							}
					}
					if (declaration != null)
						requestedElement = declaration;
				}
			}
		}

		/// <summary>
		/// Takes the declaration of the type that belongs to the current project file, indexed by
		/// that file's FullName; returns null when the type is null or has no declarations.
		/// </summary>
		private ITypeDeclaration GetTypeDeclaration(IClassBase type) {
			if (type != null)
				if (type.TypeDeclarations != null)
					if (type.TypeDeclarations.Count > 0)
						return type.TypeDeclarations[CurrentProjectFile.FullName];
			return null;
		}

		#endregion
	}
	#endregion
}
