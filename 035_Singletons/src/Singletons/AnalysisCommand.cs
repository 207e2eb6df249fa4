/*
 * Command 8728 takes one of four paths in order. It returns at once when the input variant reads
 * as the completion event name. With only Control held it opens a settings form. When the property
 * service's RunUnitTesting flag is set it hands off to a unit-test command. Otherwise it shows a
 * results dialog modally. Its status never changes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Input;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Singletons {
    internal sealed class AnalysisCommand : CommandStatusHandler {
        internal const string AnalysisCompletedEventName = "AnalysisCompleted";
        public AnalysisCommand() {
            CommandId = 8728u;
        }
        public override OLECMDF GetStatus() {
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }
        public override void Execute(System.IntPtr pvaIn, System.IntPtr pvaOut) {
            if (pvaIn != IntPtr.Zero) {
                // The input pointer is read as a native VARIANT and turned into a string, and a
                // match with the completion event name makes Execute return without showing
                // anything.
                object dataContext = Marshal.GetObjectForNativeVariant(pvaIn);
                if (string.Equals(Convert.ToString(dataContext), AnalysisCompletedEventName)) {
                    return;
                }
            }
            // This is an equality test, not a flag test, so Control pressed together with Shift or
            // Alt falls through to the later branches.
            if (Keyboard.Modifiers == ModifierKeys.Control) {
                UISettingsForm settingsForm = new UISettingsForm();
                // Show is modeless, so Execute returns while the settings form stays open.
                settingsForm.Show(GetOwnerWindow());
                return;
            }
            IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            bool unitTesting = ps.GetProperty("RunUnitTesting", false);
            if (unitTesting == true) {
                UnitTestCommand unitTestCommand = new UnitTestCommand();
                // The same pvaIn and pvaOut are passed on, so the unit-test command gets the
                // caller's original arguments.
                unitTestCommand.Execute(pvaIn, pvaOut);
                return;
            }
            ResultsDialog resultsDialog = new ResultsDialog();
            try {
                DialogResult result = resultsDialog.ShowDialog(GetOwnerWindow());
            } finally {
                // The dialog is disposed in finally even when ShowDialog throws, and its result is
                // not read.
                if (resultsDialog != null) {
                    resultsDialog.Dispose();
                }
            }
        }
    }
}
