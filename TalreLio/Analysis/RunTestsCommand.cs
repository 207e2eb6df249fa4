/*
 * Handles command id 8728 by either handing off to the unit-test runner command or showing an
 * about dialog, chosen by a stored property.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using System.Runtime.InteropServices;

namespace Analysis
{
	internal sealed class RunTestsCommand : GridRuleHandlerBase
	{
		internal const string AnalysisCompletedName = "AnalysisCompleted";
		
		public RunTestsCommand()
		{
			windowHandleValue = 8728u;
		}
		
		public override OLECMDF CommandStatus()
		{
			{ return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED; }
		}
		
		public override void ProcessMessage(IntPtr variantIn, IntPtr variantOut)
		{
			// A VARIANT argument whose string form equals AnalysisCompleted ends the call without
			// any action.
			if (variantIn != IntPtr.Zero) {
				object argument = Marshal.GetObjectForNativeVariant(variantIn);
				if (argument.ToString() == AnalysisCompletedName) {
					return;
				}
			}

		    var propService = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
			// When the RunUnitTesting property is true (default false), the same VARIANT pointers
			// go to a new RunUnitTestsCommand.
			var runConsoleTool = propService.GetProperty("RunUnitTesting", false);
			if (runConsoleTool)
			{
			    var consoleToolForm = new RunUnitTestsCommand();
			    consoleToolForm.ProcessMessage(variantIn, variantOut);
			    return;
			}

			// Otherwise the dialog is shown modally and disposed afterwards; its result is not
			// used.
			using (var aboutForm = new AboutForm2())
			{
				var dialogResult = aboutForm.ShowDialog(ApplicationWrapper());
			}
		}
	}
}
