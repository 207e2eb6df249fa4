/*
 * Event handlers for the panel's toolbar popup tools and its tab control. Before a popup hosting a
 * BaselineFilteringPanel opens, that panel is reloaded. Afterwards, analyze options are reloaded
 * if exportHelper reports a true Result. A tab change refreshes the active tab.
 */
using System;
using System.Windows.Forms;

using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabControl;

namespace Analysis
{
	internal sealed partial class AnalyzeFilesPanel : UserControl
	{
		/// <summary>
		/// Does nothing unless the tool is a popup container hosting a BaselineFilteringPanel and
		/// exportHelper is non-null.
		/// </summary>
		private void HandlePopupDropdown(
			object sender, ToolDropdownEventArgs e)
		{
			PopupControlContainerTool popupControl = 
				e.Tool as PopupControlContainerTool;
			if (popupControl != null)
			{
				if (popupControl.Control != null)
				{
					if (popupControl.Control is BaselineFilteringPanel
						&& exportHelper != null)
					{
						if (exportHelper.Result)
						{
							this.LoadAnalyzeOptions();
						}
					}
				}
			}
		}

		private void HandleBeforePopupDropdown(
			object sender, BeforeToolDropdownEventArgs e)
		{
			PopupControlContainerTool popupControl = 
				e.Tool as PopupControlContainerTool;
			if (popupControl != null)
			{
				if (popupControl.Control != null)
				{
					// Reloading before the popup shows means the panel displays current data when
					// opened.
					if (popupControl.Control is BaselineFilteringPanel)
					{
						((BaselineFilteringPanel)popupControl.Control).Reload();
					}
				}
			}
		}

		private void HandleDropdownStateEnabled(
			object sender, ToolDropdownEventArgs e)
		{
			PopupControlContainerTool popupControl = 
				e.Tool as PopupControlContainerTool;
			// Tools that are not popup containers, or have no hosted control, are left unchanged.
			if (popupControl != null && popupControl.Control != null)
			{
				popupControl.Control.Enabled = true;
			}
		}

		private void HandleToolClick(
			object sender, ToolClickEventArgs e)
		{
		}

		private void HandleTabChanged(
			object sender, SelectedTabChangedEventArgs e)
		{
			// RefreshActiveTab gets the original sender but empty args, so the tab-change details
			// are not passed on.
			this.RefreshActiveTab(sender, EventArgs.Empty);
		}
	}
}
