using System.Windows.Forms;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// The Macros page of the options: how true, false and null are written in a comment, and
    /// the custom text of a new comment (the configuration's Options).
    /// </summary>
    internal class OptionsPage3 : UserControl, ILabeled
    {
        private readonly Options options;
        private readonly TextBox trueTextBox = new TextBox();
        private readonly TextBox falseTextBox = new TextBox();
        private readonly TextBox nullTextBox = new TextBox();
        private readonly TextBox customTextBox = new TextBox();

        public OptionsPage3(OptionsForm parent, RuleConfiguration configuration)
        {
            options = configuration.Options;
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            AddRow(table, "True represented as:", trueTextBox, options.TrueAsText);
            AddRow(table, "False represented as:", falseTextBox, options.FalseAsText);
            AddRow(table, "Null represented as:", nullTextBox, options.NullAsText);
            AddRow(table, "Custom text:", customTextBox, options.InitialCommentCustomText);
            Controls.Add(table);
            // An import changes the configuration in place: the boxes show its values again, so OK keeps them.
            parent.AddConfigurationChanged(changed => ShowOptions());
        }

        private void ShowOptions()
        {
            trueTextBox.Text = options.TrueAsText;
            falseTextBox.Text = options.FalseAsText;
            nullTextBox.Text = options.NullAsText;
            customTextBox.Text = options.InitialCommentCustomText;
        }

        private static void AddRow(TableLayoutPanel table, string label, TextBox box, string value)
        {
            box.Text = value;
            box.Dock = DockStyle.Fill;
            table.Controls.Add(new Label { Text = label, AutoSize = true });
            table.Controls.Add(box);
        }

        public string GetLabel()
        {
            return "Macros";
        }

        public override void Refresh()
        {
            options.TrueAsText = trueTextBox.Text;
            options.FalseAsText = falseTextBox.Text;
            options.NullAsText = nullTextBox.Text;
            options.InitialCommentCustomText = customTextBox.Text;
            base.Refresh();
        }
    }
}
