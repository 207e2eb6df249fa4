/*
 * Command handlers for a rule-violation grid and its review tools, each one a GridRuleHandlerBase
 * that sets its command id in the constructor, reports its menu state from CommandStatus and does
 * its work in ProcessMessage. Services are fetched from ServiceManager.Services on every call, so
 * handlers keep no service state between calls. Two handlers turn the per-file parse flag on or
 * off for the selected grid rows. Two others start instant review by queuing work that a
 * background delegate hands to the UI thread, and the last rebuilds the solution grid's rows from
 * a copy of its bound rules.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Gui;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using System.Windows.Forms;
using TalreLio.CodeItRight.RuleDesigner;
using TalreLio.Core.ExceptionHandling;
using Constants = TalreLio.Core.Constants;

namespace Analysis
{
	/// <summary>
	/// Offered only when at least one selected file is not yet marked for parsing.
	/// </summary>
	sealed class EnableSelectedRowsCommand : GridRuleHandlerBase
	{
		public EnableSelectedRowsCommand ()
		{
			// Each handler here assigns its own distinct windowHandleValue.
			windowHandleValue = 8788u;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override OLECMDF CommandStatus()
		{
			ViolationViewGridService service = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if (service != null)
			{
				// Returning 0 sets no flags at all, so the command is neither supported nor shown
				// while the grid is at solution scope.
				if (service.IsSolutionScope())
				{
					return 0;
				}

				var files = service.SelectedFiles();
				if (files != null)
				{
					// Enabled at the first file whose Parse is not exactly "Yes", using a
					// case-sensitive compare, so "yes" or null also counts. For example, files Yes
					// then No become enabled on the second. When the list is null, empty or all
					// "Yes", the loop falls through to invisible.
					for (int num = files.Count, i = 0; i < num; i++)
					{
						var item = files[i];
						if (item.Parse != "Yes")
						{
							return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
						}
					}
				}

				return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
			}

			// With no grid service the command reports no flags.
			return 0;
		}

		/// <summary>
		/// Enables parsing of the selected files.
		/// </summary>
		/// <param name="input">The input argument.</param>
		/// <param name="output">The output argument.</param>
		public override void ProcessMessage(IntPtr input, IntPtr output)
		{
			// Pending window messages are pumped before the grid selection is read.
			Application.DoEvents();

			try
			{
				ViolationViewGridService service = (
					ViolationViewGridService)ServiceManager.Services.GetService(
						typeof(ViolationViewGridService));

				if (service != null)
				{
					if (service.CurrentView() != null)
					{
						// An active cell is required, so when none is active, selected rows are
						// left untouched.
						if (service.CurrentView().ActiveCell != null)
						{
							Selected selected = service.CurrentView().Selected;

							if (selected != null)
							{
								SelectedRowsCollection rows = selected.Rows;
								if (rows != null)
								{
									int num = rows.Count;
									if (num > 0)
									{
										// Collects each selected row's bound ListObject in
										// selection order so the service can update all of them in
										// one call.
										var objArray = new object[num];
										for (int i = 0; i < num; i++)
										{
											objArray[i] = rows[i].ListObject;
										}

										service.SetItemsParse(
											objArray, true);
									}
								}
							}
						}
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				// Memory exceptions propagate; every other exception goes to the handled-exception
				// service and stops there.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exception)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(
					typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(exception);
			}
		}
	}

	/// <summary>
	/// Mirror of the enable handler: offered only when at least one selected file is already marked
	/// for parsing.
	/// </summary>
	sealed class DisableSelectedRowsCommand : GridRuleHandlerBase
	{
		public DisableSelectedRowsCommand ()
		{
			windowHandleValue = 8787u;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override OLECMDF CommandStatus()
		{
			ViolationViewGridService service = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if (service != null)
			{
				if (service.IsSolutionScope())
				{
					return 0;
				}
				var files = service.SelectedFiles();
				if (files != null)
				{
					for (int num = files.Count, i = 0; i < num; i++)
					{
						var item = files[i];
						// Unlike the enable handler, this matches only the exact value "Yes".
						if (item.Parse == "Yes")
						{
							return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
						}
					}
				}

				return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
			}

			return 0;
		}

		/// <summary>
		/// Disables parsing of the selected files.
		/// </summary>
		/// <param name="input">The input argument.</param>
		/// <param name="output">The output argument.</param>
		public override void ProcessMessage(IntPtr input, IntPtr output)
		{
			Application.DoEvents();

			try
			{
				ViolationViewGridService service = (
					ViolationViewGridService)ServiceManager.Services.GetService(
						typeof(ViolationViewGridService));

				if (service != null)
				{
					if (service.CurrentView() != null)
					{
						if (service.CurrentView().ActiveCell != null)
						{
							Selected selected = service.CurrentView().Selected;

							if (selected != null)
							{
								SelectedRowsCollection rows = selected.Rows;
								if (rows != null)
								{
									int num = rows.Count;
									if (num > 0)
									{
										var objArray = new object[num];
										for (int i = 0; i < num; i++)
										{
											objArray[i] = rows[i].ListObject;
										}

										// The same row collection as the enable handler, but the
										// flag passed is false.
										service.SetItemsParse(
											objArray, false);
									}
								}
							}
						}
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exception)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(
					typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(exception);
			}
		}
	}

	sealed class MergeProfilesCommand : GridRuleHandlerBase
	{
		public MergeProfilesCommand ()
		{
			windowHandleValue = 8786u;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override OLECMDF CommandStatus()
		{
			var service = (CommandRegistryService)ServiceManager.Services.GetService(
				typeof(CommandRegistryService));

			// Looks up another registered command by id; while it reports that it is correcting,
			// this command stays visible but disabled.
			var id = 8738u;
			var command = service.FindCommand(
				id) as CorrectAllCommand;

			if (command != null)
			{
				if (command.IsCorrecting())
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
			}

			// Non-admin users never see the merge command.
			if (!Constants.Property.IsAdmin())
			{
				return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
			}

			var packageService = (IPackageService)ServiceManager.Services.GetService(
				typeof(IPackageService));

			if (packageService != null)
			{
				var shellService = (IVsSolution)packageService.GetService(
					typeof(IVsSolution));

				// Only when the boolean solution property is true and the integer property is
				// positive does analysis state matter: disabled while analyzing, enabled
				// otherwise, and no flags if the analyze service is missing.
				if (SolutionPropertyReader.GetSolutionBoolProperty(shellService))
				{
					if (SolutionPropertyReader.GetSolutionIntProperty(shellService) > 0)
					{
						var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(
							typeof(AnalyzeService));

						if (analyzeService != null)
						{
							if (analyzeService.IsAnalyzing)
							{
								return OLECMDF.OLECMDF_SUPPORTED;
							}
							return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
						}
						return 0;
					}
				}
				// If either solution property check fails, the command is enabled without
				// consulting the analyze service.
				return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
			}

			// Without the package service the command is supported but disabled.
			return OLECMDF.OLECMDF_SUPPORTED;
		}

		public override void ProcessMessage(IntPtr input, IntPtr output)
		{
			var handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(
				typeof(IHandledExceptionService));

			var profileService = (ProfileService)ServiceManager.Services.GetService(
				typeof(ProfileService));

			// Records whether the handler was subscribed, so the outer finally only unsubscribes
			// what was added.
			bool isProfileSavedHandlerAttached = false;

			try
			{
				if (profileService != null)
				{
					if (profileService.CurrentProfile != null)
					{
						isProfileSavedHandlerAttached = true;

						// Subscribed before the modal dialog opens, so saves made from the dialog
						// reach ProfileSavedHandler; the outer finally removes it even if the
						// dialog throws.
						profileService.ProfileSaved += ProfileSavedHandler;

						var newMergeProfilesForm = new MergeProfilesForm(profileService.CurrentProfile.DisplayName);
						try
						{
							if (!newMergeProfilesForm.IsDisposed)
							{
								DialogResult result = newMergeProfilesForm.ShowDialog(
									ApplicationWrapper());
							}
							else
							{
								handledExceptionService.LogHandler(
									"MergeProfilesForm was disposed unexpectedly.");
							}
						}
						finally
						{
							// The form is disposed whether ShowDialog returns normally or throws.
							if (newMergeProfilesForm != null)
							{
								newMergeProfilesForm.Dispose();
							}
						}
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exception)
			{
				handledExceptionService.HandledExceptionHandler(exception);
			}
			finally
			{
				if (isProfileSavedHandlerAttached && (profileService != null))
				{
					profileService.ProfileSaved -= ProfileSavedHandler;
				}
			}
		}

		private void ProfileSavedHandler(RulesProfile sender)
		{
			var propertyService = (IPropertyService)ServiceManager.Services.GetService(
					typeof(IPropertyService));

			// Reads the configured instant review profile name, falling back to the built-in name
			// when the property is unset.
			var profileName = propertyService.GetProperty(
				"InstantReviewProfile",
				"[Built-in] TalreLio Instant Review Profile");

			if (sender != null)
			{
				// Case-insensitive compare in the current culture; saves of any other profile are
				// ignored.
				if (String.Compare(sender.DisplayName, profileName, StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					var uis = (UserInterfaceInvokerService)ServiceManager.Services.GetService(
						typeof(UserInterfaceInvokerService));

					// The delegate runs through BeginInvoke on a thread-pool thread and asks the
					// invoker service to run StartReview on the UI thread. The handler returns
					// without waiting, and review errors are only logged.
					var ic = new UiInvocationDelegate(delegate()
					{
						uis.InvokeOnUserInterface(
							delegate()
							{
								try
								{
									RunningDocumentMonitor.GetInstance().StartReview(false);
								}
								catch (Exception exception)
								{
									UnhandledExceptionManager.LogExceptionHandler(exception);
								}
							});
					});

					ic.BeginInvoke(null, null);
				}
			}
		}
	}

	sealed class InstantReviewCommand : GridRuleHandlerBase
	{
		public InstantReviewCommand ()
		{
			windowHandleValue = 8792u;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override OLECMDF CommandStatus()
		{
			var service = (CommandRegistryService)ServiceManager.Services.GetService(
				typeof(CommandRegistryService));

			var id = 8738u;
			var command = service.FindCommand(
				id) as CorrectAllCommand;

			if (command != null)
			{
				// Same correction check as the merge command: visible but disabled while
				// correcting.
				if (command.IsCorrecting())
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
			}

			var packageService = (IPackageService)ServiceManager.Services.GetService(
				typeof(IPackageService));

			if (packageService != null)
			{
				var shellService = (IVsSolution)packageService.GetService(
					typeof(IVsSolution));

				if (SolutionPropertyReader.GetSolutionBoolProperty(shellService))
				{
					if (SolutionPropertyReader.GetSolutionIntProperty(shellService) > 0)
					{
						var projectService = (IProjectService)ServiceManager.Services.GetService(
							typeof(IProjectService));

						// A missing project service or an empty solution leaves the command
						// disabled.
						if (projectService == null || !projectService.HasProjects)
						{
							return OLECMDF.OLECMDF_SUPPORTED;
						}

						var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(
							typeof(AnalyzeService));

						if (analyzeService != null)
						{
							if (analyzeService.IsAnalyzing)
							{
								return OLECMDF.OLECMDF_SUPPORTED;
							}

							// All three must hold: instant review turned on, the monitor able to
							// review, and the worker pool idle.
							if (RunningDocumentMonitor.IsInstantReviewEnabled() &&
								RunningDocumentMonitor.CanReview() &&
								!InstantReviewWorkersPool.Instance.IsRunning)
							{
								return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
							}

							return OLECMDF.OLECMDF_SUPPORTED;
						}

						return 0;
					}
				}
				// Unlike the merge command, failing the solution property checks hides this
				// command.
				return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
			}
			return OLECMDF.OLECMDF_SUPPORTED;
		}

		public override void ProcessMessage(IntPtr input, IntPtr output)
		{
			var ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(
				typeof(IAmbienceAddInService));

			if (ambienceService != null)
			{
				_DTE app = ambienceService.ApplicationObject;

				if (app != null)
				{
					try
					{
						// Nothing is queued unless a document is active when the command runs.
						if (app.ActiveDocument != null)
						{
							var uis = (UserInterfaceInvokerService)ServiceManager.Services.GetService(
								typeof(UserInterfaceInvokerService));

							var ic = new UiInvocationDelegate(delegate()
							{
								uis.InvokeOnUserInterface(
									delegate()
									{
										try
										{
											// ActiveDocument is read again inside the UI delegate,
											// so the file queued is whichever document is active
											// when the delegate runs. The file is added before
											// ProcessQueue, so that pass includes it.
											InstantReviewWorkersPool.Instance.AddFile(
												app.ActiveDocument.FullName, false, true);

											InstantReviewWorkersPool.Instance.ProcessQueue();
										}
										catch (Exception exception)
										{
											UnhandledExceptionManager.LogExceptionHandler(exception);
										}
									});
							});

							ic.BeginInvoke(null, null);
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}

	sealed class ClearRulesCommand2 : GridRuleHandlerBase
	{
		public ClearRulesCommand2 ()
		{
			windowHandleValue = 8803u;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override OLECMDF CommandStatus()
		{
			// Always reported as supported and enabled, with no state checks.
			return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
		}

		public override void ProcessMessage(IntPtr input, IntPtr output)
		{
			var service = (ViolationViewGridService)ServiceManager.Services.GetService(
				typeof(ViolationViewGridService));

			if (service != null)
			{
				// Works on the solution-level grid only; if it is null, nothing happens.
				UltraGrid dataGrid = service.SolutionView();
				if (dataGrid != null)
				{
					Cursor.Current = Cursors.WaitCursor;

					// BeginUpdate plus LockWindowUpdate keep the grid from repainting while its
					// rows are rebuilt; both are released in the finally.
					dataGrid.BeginUpdate();
					bool hasFocus = NativeMethods.LockWindowUpdate(
						dataGrid.Handle);

					// Saved grid settings are cleared before the rows are rebuilt.
					try
					{
						((RuleGridBase)dataGrid).ClearSavedSettings();

						RulesCollection rules = dataGrid.DataSource as RulesCollection;
						if (rules != null)
						{
							// The copy is taken before Clear so the rules survive after the bound
							// collection is emptied.
							var copy = new RulesCollection(rules);
							rules.Clear();
							// Lets the grid process the emptied data source before events are
							// suppressed and the copied rules are handed back through
							// SetViolations.
							Application.DoEvents();

							((RuleGridBase)dataGrid).SetSuppressEvents(true);
							((RuleGridBase)dataGrid).SetViolations(copy);
						}
					}
					finally
					{
						((RuleGridBase)dataGrid).SetSuppressEvents(false);
						// Runs even if the rebuild throws: event suppression is turned off,
						// updating ends, a zero handle releases the window lock and the default
						// cursor is restored.
						dataGrid.EndUpdate(false);

						bool flag = NativeMethods.LockWindowUpdate(
							new IntPtr(0));
						Cursor.Current = Cursors.Default;
					}
				}
			}
		}
	}
}
