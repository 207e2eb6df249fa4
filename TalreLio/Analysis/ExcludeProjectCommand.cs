/*
 * Drives a menu command that excludes the project of the selected rule violation from the active
 * list. CommandStatus is polled for the menu state: it reads the violation grid service, hides the
 * command outside solution scope, and enables it with a project-specific caption only when the
 * active row resolves to a rule with a project name. ProcessMessage acts on that same active row:
 * it may ask for confirmation and a note, as two stored properties decide, then hands the rule and
 * note to the grid service. Failures other than memory exhaustion go to the handled-exception
 * service.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

using Infragistics.Win.UltraWinGrid;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Gui;

using Microsoft.VisualStudio.OLE.Interop;

namespace Analysis
{
	/// <summary>
	/// This class handles the Exclude project command	
	/// </summary>
	sealed internal class ExcludeProjectCommand : GridRuleHandlerBase
	{
		#region Private members

		#region Constants

		/// <summary>
		/// Defines the maximum length of the item text.
		/// </summary>
		private const int MaxTextLength = 50;

		#endregion Constants

		#endregion Private members

		#region Constructors

		public ExcludeProjectCommand() : base()
		{
			windowHandleValue = 8775u;
		}

		#endregion Constructors

		#region Public methods

		#region Overridden parent methods

		/// <summary>
		/// Query the status of a command.
		/// </summary>
		public override OLECMDF CommandStatus()
		{
			ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if (gridService != null)
			{
				if (!gridService.IsSolutionScope())
				{
					// Returning no flags at all means the command is neither supported nor enabled
					// outside solution scope.
					return 0;
				}

				if (gridService.SolutionView() != null)
				{
					if (gridService.SelectedRules() != null)
					{
						if (gridService.SelectedRules().Count > 1)
						{
							// With several rules selected the item is shown but disabled, and this
							// return comes before any SetCommandText, so the caption keeps
							// whatever text it last had.
							return OLECMDF.OLECMDF_SUPPORTED;
						}
					}

					UltraGridRow row = gridService.SolutionView().ActiveRow;
					if (row != null)
					{
						IRule rule = ResolveRuleFromRow(row);
						if (rule != null)
						{
							string projectName = rule.Project;
							if (projectName != null)
							{
								if (projectName.Length > 0)
								{
									// The project name is passed through CompactPath with
									// MaxTextLength (50). The ampersand marks P as the access key.
									NativeMethods.SetCommandText(objectHandleValue, String.Format(CultureInfo.CurrentCulture, "Exclude &Project '{0}'",
									                                    NativeMethods.CompactPath(projectName, MaxTextLength)));
								    return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
								}
							}
						}
					}
				}
			}

            // Reached when the service, view, active row or rule is missing, or the project name
            // is null or empty: the caption is generic and the item is disabled.
            NativeMethods.SetCommandText(objectHandleValue, "Exclude &Project");
			return OLECMDF.OLECMDF_SUPPORTED;
		}

		/// <summary>
		/// Execute a command.
		/// </summary>
		/// <param name="menuCaption">
		/// A specifier of what to do.
		/// </param>
		/// <param name="inValue">
		/// From OLECMDEXECOPT. What data is available to the command, if data is passed.
		/// </param>
		public override void ProcessMessage(IntPtr menuCaption, IntPtr inValue)
		{
			Application.DoEvents();

			try
			{
				ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				if (gridService != null)
				{
					if (gridService.SolutionView() != null)
					{
						// Only the active row is used, even if several rules are selected.
						UltraGridRow row = gridService.SolutionView().ActiveRow;
						if (row != null)
						{
							IRule rule = ResolveRuleFromRow(row);
							if (rule != null)
							{
								IPropertyService propsService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

								// ask the user to confirm the exclusion
								bool showWarning = propsService.GetProperty("ShowExcludeProjectWarning", true);
								// The prompt defaults to on when the property has never been
								// stored.
								if (showWarning)
								{
									bool setShowWarning;
									DialogResult messageResult = MessageBoxHelper.ShowCustomMessageBox("Are you sure you want to exclude selected project from the active list?", MessageBoxIcon.Question, 42, out setShowWarning);			
									// Clearing the checkbox stores false before the answer is
									// checked, so the prompt stays off even if the user then
									// declines.
									if (!setShowWarning)
									{
										// save the current value
										propsService.SetProperty("ShowExcludeProjectWarning", false.ToString());
									}
									// Any answer other than Yes cancels without excluding
									// anything.
									if (messageResult != DialogResult.Yes)
									{
										return;
									}
								}

								// if rule will be excluded, then add an exclude rule note.
								Note newExcludeNote = null;
								bool requireComments = propsService.GetProperty("RequireExcludeComments", false);
								if (requireComments)
								{
									using (AddExcludeNoteForm excludeNoteForm = new AddExcludeNoteForm())
									{
										// Cancelling the note dialog aborts the exclusion as well.
										if (excludeNoteForm.ShowDialog(ApplicationWrapper()) != DialogResult.OK)
										{
											return;
										}

										string excludeText = excludeNoteForm.NoteText;
										newExcludeNote = new Note(excludeText);
									}
								}
								else
								{
									// make the note anyway
									newExcludeNote = new Note(String.Empty);
								}


								// The note is never null here; its text is empty when comments are
								// not required.
								gridService.ExcludeProjectRule(rule, newExcludeNote);
							}
						}
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				// Memory exceptions are rethrown so that the general handler below does not
				// swallow them.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exception)
			{
				// Every other exception is reported through this service instead of propagating
				// out of the command.
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(exception);
			}
		}

		#endregion Overridden parent methods

		#endregion Public methods
	}
}
