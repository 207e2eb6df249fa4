/*
 * Controls the label and enabled state of a batch check command on the violation grid. When run,
 * it asks ViolationViewGridService to end its solution update. CommandStatus hides the command
 * unless the AllowBatchCorrectionAction property is set. It then picks a label from the grid's
 * active row and enables the command only when the matching grid service check passes for that row
 * or selection.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight.Sdk.Core.Collections;

namespace Analysis
{
	/// <summary>
	/// This class handles check all command.
	/// </summary>
	internal sealed class CheckAllCommand : GridRuleHandlerBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CheckAllCommand"/> class.
		/// </summary>
		public CheckAllCommand()
		{
			base.windowHandleValue = 8773u;
		}

		#region Overrides

		#region Command Methods

		/// <summary>
		/// This method checks if this command can be executed and returns the command status.
		/// </summary>
		/// <returns>The command OLECMDF status.</returns>
		public override OLECMDF CommandStatus()
		{
			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			// GetProperty is given false as its default, so an unset property hides the command.
			if (!propertyService.GetProperty("AllowBatchCorrectionAction", false))
				return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;

			// This is the default label, replaced below when the active row narrows the scope.
			// Labels are set before the enable check, so a disabled command still shows the
			// narrowed text.
			NativeMethods.SetCommandText(base.objectHandleValue, "Check All");
			if (base.HasOpenProjects())
			{
				ViolationViewGridService codeContext = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				if (codeContext != null)
				{
					// Outside solution scope the result carries no OLECMDF flags at all, unlike
					// the SUPPORTED-only result at the end.
					if (!codeContext.IsSolutionScope())
						return 0;

					if (codeContext.SolutionView() != null)
					{
						UltraGridGroupByRow ultraGridGroupByRow = codeContext.SolutionView().ActiveRow as UltraGridGroupByRow;
						if (ultraGridGroupByRow != null)
						{
							// The group caption decides the case: File uses CanCorrectGroup and
							// Project uses CanExcludeGroup. Any other grouping keeps the default
							// label and stays disabled.
							if (String.Equals(ultraGridGroupByRow.Column.Header.Caption, "File"))
							{
								NativeMethods.SetCommandText(base.objectHandleValue, "Check All (In File)");
								if (codeContext.CanCorrectGroup(ultraGridGroupByRow))
								{
									return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
								}
							}
							else if (String.Equals(ultraGridGroupByRow.Column.Header.Caption, "Project"))
							{
								NativeMethods.SetCommandText(base.objectHandleValue, "Check All (In Project)");
								if (codeContext.CanExcludeGroup(ultraGridGroupByRow))
								{
									return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
								}
							}
						}
						else
						{
							// An active row that is not a group row, or no active row, falls back
							// to the rule selection. A null or empty selection keeps the default
							// label.
							RulesCollection allRules = codeContext.SelectedRules();
							if (allRules != null)
							{
								if (allRules.Count > 0)
								{
									NativeMethods.SetCommandText(base.objectHandleValue, "Check Selected");
									if (codeContext.HasCorrectableSelection())
									{
										return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
									}
								}
							}
						}
					}
				}
			}

			return OLECMDF.OLECMDF_SUPPORTED;
		}

		/// <summary>
		/// This method is called to execute the command.
		/// </summary>
		/// <param name="inputArg">The input argument.</param>
		/// <param name="outputArg">The output argument.</param>
		public override void ProcessMessage(IntPtr inputArg, IntPtr outputArg)
		{
			try
			{
				ViolationViewGridService codeContext = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				if (codeContext != null)
				{
					codeContext.EndSolutionUpdate();
				}
			}
			catch (InsufficientMemoryException)
			{
				// Memory exhaustion is rethrown, while every other exception goes to the handled
				// exception service and is not rethrown.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(exc);
			}
		}

		#endregion

		#endregion
	}
}
