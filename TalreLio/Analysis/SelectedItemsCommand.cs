/*
 * Command that removes the rows currently selected in the violation grid. Its status comes from
 * the grid service: no flags when the service is missing or the view has solution scope, enabled
 * when the selected item is a rule, a project item or a file item, and only supported (greyed) for
 * any other selection. Running it collects the bound object of each selected row and passes the
 * whole batch to the grid service in one call.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using System.Windows.Forms;
using OLE = Microsoft.VisualStudio.OLE.Interop;

namespace Analysis {
	internal sealed class SelectedItemsCommand : GridRuleHandlerBase {
		public SelectedItemsCommand() {
			windowHandleValue = 8752u;
		}
		public override OLE.OLECMDF CommandStatus() {
			ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if (violationViewGridService != null) {
				if (violationViewGridService.IsSolutionScope()) {
					// Zero sets neither the supported nor the enabled flag, so the command is not
					// offered at all in solution scope.
					return 0;
				} else {
					object obj = violationViewGridService.SelectedItem;
					IRule aru = obj as IRule;
					if (aru != null) {
						return OLE.OLECMDF.OLECMDF_ENABLED|OLE.OLECMDF.OLECMDF_SUPPORTED;
					}
					ProjectCollection.ProjectItem projectItem = obj as ProjectCollection.ProjectItem;
					if (projectItem != null) {
						return OLE.OLECMDF.OLECMDF_ENABLED|OLE.OLECMDF.OLECMDF_SUPPORTED;
					}
					FileCollection.FileItem fileItem = obj as FileCollection.FileItem;
					if (fileItem != null) {
						return OLE.OLECMDF.OLECMDF_ENABLED|OLE.OLECMDF.OLECMDF_SUPPORTED;
					}
					return OLE.OLECMDF.OLECMDF_SUPPORTED;
				}
			}
			return 0;
		}
		public override void ProcessMessage(IntPtr vaIn, IntPtr vaOut) {
			// Pending window messages are processed first, so queued UI input is handled before
			// the selection is read.
			Application.DoEvents();
			try {
				ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				if (violationViewGridService != null) {
					if (violationViewGridService.CurrentView() != null && violationViewGridService.CurrentView().DisplayLayout != null) {
						Infragistics.Win.UltraWinGrid.Selected selected = violationViewGridService.CurrentView().Selected;
						if (selected != null) {

							Infragistics.Win.UltraWinGrid.SelectedRowsCollection rows = selected.Rows;
							if (rows != null) {
								// ListObject is the data object bound to each row. Collecting them
								// first means RemoveItems is called once with an array rather than
								// once per row; for 3 selected rows, items holds their 3 bound
								// objects in the order of the selection collection.
								int n = rows.Count;
								if (n > 0) {
									object[] items = new object[n];
									for (int i = 0; i < n; i++) {
										items[i] = rows[i].ListObject;
									}
									violationViewGridService.RemoveItems(items);
								}
							}
						}
					}
				}
			} catch (System.InsufficientMemoryException) {
				throw;
			} catch (System.OutOfMemoryException) {
				throw;
			} catch (Exception ex) {
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.HandledExceptionHandler(ex);
			}
		}
	}
}
