/*
 * Opens the source file of the rule violation selected in the violations grid and moves the caret
 * to its recorded start position. CommandStatus hides the command when the grid service is missing
 * or the excluded-rules view is active, and otherwise enables it only for a usable selection.
 * ProcessMessage applies the same selection test and passes the rule to ExecuteRule, which
 * resolves the location and calls OpenFileAndSelectLocation.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis
{
	internal sealed class GoToRuleCommand : GridRuleHandlerBase
	{
		public GoToRuleCommand()
		{
			windowHandleValue = 8720;
		}

		public override OLECMDF CommandStatus()
		{
			{
				var gridService = ServiceManager.Services.GetService<ViolationViewGridService>();
				if (gridService != null)
				{
					// In the excluded-rules view the command is neither supported nor enabled.
					if (gridService.CurrentScope() == ViolationViewGridService.ViewScope.ExcludedRules)
						return 0;

					RulesCollection selectedRules = gridService.SelectedRules();
					if (selectedRules != null && selectedRules.Count == 1)
						return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;

					if (gridService.SelectedRule() != null)
						return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;

					// A grid with no usable selection leaves the command supported but not
					// enabled.
					return OLECMDF.OLECMDF_SUPPORTED;
				}
				return 0;
			}
		}

		public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
		{
			var gridService = ServiceManager.Services.GetService<ViolationViewGridService>();
			if (gridService != null)
			{
				RulesCollection selectedRules = gridService.SelectedRules();
				// A selection of exactly one rule takes priority. With zero or several selected
				// rules, the command falls back to SelectedRule when it is non-null.
				if (selectedRules != null && selectedRules.Count == 1)
				{
					ExecuteRule(selectedRules[0]);
					return;
				}

				if (gridService.SelectedRule() != null)
					ExecuteRule(gridService.SelectedRule());
			}
		}

		internal static void ExecuteRule(IRule rule)
		{
			IProjectFileInfo fileInfo = null;
			IRegionInfo regionInfo = null;
			try
			{
				// Deserialize loads the rule's data before its location is resolved. The finally
				// block runs Cleanup even if resolution throws.
				rule.Deserialize();
				rule.ResolveElementLocation(out fileInfo, out regionInfo);
				if (fileInfo != null)
				{
					OpenFileAndSelectLocation(fileInfo.FullName,
						regionInfo != null ? regionInfo.StartLine : -1,
						regionInfo != null ? regionInfo.StartColumn : -1);
				}
			}
			finally
			{
				rule.Cleanup();
			}
		}

		internal static void OpenFileAndSelectLocation(string fileName, int line, int column)
		{
			var addInService = ServiceManager.Services.GetService<IAmbienceAddInService>();
			// Nothing happens when opening the file returns null.
			if (addInService.OpenFileInActiveDocument(fileName) != null)
			{
				EnvDTE.TextSelection selection = null;
				EnvDTE.Document document = null;
				try
				{
					// Reading the active document can throw. Any failure leaves document null and
					// skips positioning.
					document = addInService.ApplicationObject.ActiveDocument;
				}
				catch
				{
				}

				if (document != null)
				{
					selection = (EnvDTE.TextSelection)document.Selection;
					if (line >= 0 && column >= 0)
					{
						try
						{
							selection.MoveToLineAndOffset(line, column, false);
						}
						catch (ArgumentException)
						{
							try
							{
								selection.MoveToLineAndOffset(line, 1, false);
							}
							catch (ArgumentException)
							{
							}
							catch (COMException)
							{
							}
						}
						catch (COMException)
						{
						}
					}
					else
					{
						try
						{
							selection.MoveToLineAndOffset(1, 1, false);
						}
						catch (ArgumentException)
						{
						}
						catch (COMException)
						{
						}
					}

					EnvDTE.TextPoint activePoint = selection.ActivePoint;
					try
					{
						// Centres the caret in the view. Failures are ignored because the file is
						// already open.
						activePoint.TryToShow(EnvDTE.vsPaneShowHow.vsPaneShowCentered, null);
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
