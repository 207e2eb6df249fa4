/*
 * Handles toolbar and tab events for the analysis tab: before an AnalysisSettings popup drops down
 * it checks matching columns, a shown popup's control is activated, and on close the settings are
 * applied only when the stored analysisSettings reports a true Result.
 */
using System;
using Infragistics.Win.UltraWinToolbars;

namespace Singletons
{
	internal sealed partial class AnalysisTabView : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// While this field is null, closing the settings popup applies nothing.
		/// </summary>
		private AnalysisSettings analysisSettings;

		private void HandleDropdownClosed(object sender, ToolDropdownEventArgs e)
		{
			var popupTool = e.Tool as PopupControlContainerTool;

			if (popupTool != null && popupTool.Control != null)
			{
				if (popupTool.Control is AnalysisSettings && analysisSettings != null)
				{
					// Result is read from the field, not from the popup's own control.
					if (analysisSettings.Result)
					{
						ApplyAnalysisSettings();
					}
				}
			}
		}

		private void HandleBeforeDropdown(object sender, BeforeToolDropdownEventArgs e)
		{
			var popupTool = e.Tool as PopupControlContainerTool;

			if (popupTool != null && popupTool.Control != null)
			{
				if (popupTool.Control is AnalysisSettings)
				{
					((AnalysisSettings)popupTool.Control).CheckMatchingColumns();
				}
			}
		}

		private void HandleDropdownShown(object sender, ToolDropdownEventArgs e)
		{
			var popupTool = e.Tool as PopupControlContainerTool;

			if (popupTool != null)
			{
				// Runs even when Control is null, unlike the other popup handlers.
				SharedMast2.Activate(popupTool.Control, true);
			}
		}

		private void HandleToolClick(object sender, ToolClickEventArgs e)
		{
		}

		private void HandleSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
		{
			ShowSelectedTab(sender, System.EventArgs.Empty);
		}
	}
}
