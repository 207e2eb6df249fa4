using System.Drawing;
using System.Windows.Forms;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Options page of the macros $(True), $(False) and $(Null): the text each stands for in a
    /// generated comment (the configuration's TrueAsText, FalseAsText and NullAsText). Refresh
    /// writes the boxes back into the configuration, as the other pages of the dialog do.
    /// </summary>
    internal class MacrosSettingsControl : UserControl, IDescribable
    {
        private const string TitleText = "Macros";

        private RuleConfiguration configuration;
        private ComboBox trueAsTextComboBox;
        private ComboBox falseAsTextComboBox;
        private ComboBox nullAsTextComboBox;

        public MacrosSettingsControl(OptionsDialog dialog, RuleConfiguration configuration)
        {
            this.configuration = configuration;
            InitializeComponent();
            LoadSettings(configuration);
            // Reloads the boxes whenever the dialog reports a configuration change (an import).
            dialog.ConfigurationChanged += new RuleConfigurationAction(LoadSettings);
        }

        public string Description2()
        {
            return TitleText;
        }

        /// <summary>
        /// Hides Control.Refresh, as the other pages do: it saves the boxes into the configuration.
        /// </summary>
        public new void Refresh()
        {
            configuration.Options.TrueAsText = trueAsTextComboBox.Text;
            configuration.Options.FalseAsText = falseAsTextComboBox.Text;
            configuration.Options.NullAsText = nullAsTextComboBox.Text;
        }

        private void LoadSettings(RuleConfiguration ruleConfiguration)
        {
            configuration = ruleConfiguration;
            trueAsTextComboBox.Text = ruleConfiguration.Options.TrueAsText;
            falseAsTextComboBox.Text = ruleConfiguration.Options.FalseAsText;
            nullAsTextComboBox.Text = ruleConfiguration.Options.NullAsText;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            trueAsTextComboBox = AddRow("$(True)  =", "TrueAsTextComboBox", 18, "true");
            falseAsTextComboBox = AddRow("$(False)  =", "FalseAsTextComboBox", 46, "false");
            nullAsTextComboBox = AddRow("$(Null)  =", "NullAsTextComboBox", 74, "null");
            Dock = DockStyle.Fill;
            Font = new Font("Tahoma", 8.25F);
            Name = "MacrosSettingsControl";
            Size = new Size(424, 280);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6F, 13F);
            ResumeLayout(false);
        }

        private ComboBox AddRow(string caption, string name, int top, string word)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(18, top + 3), AutoSize = true });
            ComboBox box = new ComboBox { Name = name, Location = new Point(90, top), Size = new Size(200, 21) };
            box.Items.AddRange(new object[] { "<c>" + word + "</c>", "<see langword=\"" + word + "\" />", "\"" + word + "\"", word });
            Controls.Add(box);
            return box;
        }
    }
}
