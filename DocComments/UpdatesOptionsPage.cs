using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace DocComments
{
    /// <summary>
    /// The Updates page of the options: whether and how often the package checks for a new
    /// version (the CheckNewVersion and CheckUpdateFrequency properties the update check reads).
    /// </summary>
    internal class UpdatesOptionsPage : UserControl, ILabeled
    {
        private readonly CheckBox checkVersionCheckBox = new CheckBox { Text = "Check for a new version", AutoSize = true, Dock = DockStyle.Top };
        private readonly ComboBox frequencyComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };

        public UpdatesOptionsPage()
        {
            frequencyComboBox.Items.AddRange(new object[] { "Every Day", "Every Week", "Every Month" });
            Controls.Add(frequencyComboBox);
            Controls.Add(checkVersionCheckBox);
            IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            if (service != null)
            {
                checkVersionCheckBox.Checked = service.GetProperty("CheckNewVersion", true);
                frequencyComboBox.SelectedIndex = frequencyComboBox.FindStringExact(service.GetProperty("CheckUpdateFrequency", "Every Week"));
            }
        }

        public string GetLabel()
        {
            return "Updates";
        }

        public override void Refresh()
        {
            IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            if (service != null)
            {
                service.SetProperty("CheckNewVersion", checkVersionCheckBox.Checked.ToString());
                if (frequencyComboBox.SelectedItem != null)
                {
                    service.SetProperty("CheckUpdateFrequency", frequencyComboBox.SelectedItem.ToString());
                }
            }
            base.Refresh();
        }
    }
}
