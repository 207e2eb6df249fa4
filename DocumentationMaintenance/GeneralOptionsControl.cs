/*
 * Options panel that creates two checkboxes, then fills them from solution settings.
 */
using System.Windows.Forms;

namespace DocumentationMaintenance
{
	internal partial class GeneralOptionsControl : UserControl, IDescribable
	{
		public GeneralOptionsControl()
		{
			InitializeComponent();
			// Must follow InitializeComponent, which creates the checkboxes this sets.
			InitializeSettings();
		}

		public string Description2()
		{
			{ return PanelName; }
		}
	}
}
