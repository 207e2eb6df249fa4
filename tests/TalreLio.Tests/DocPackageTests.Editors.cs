using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.MetaInfo;
using TalreLio.LorvoLor.Rules;
using Xunit;

namespace TalreLio.Tests
{
    public partial class DocPackageTests
    {
        // The rules page's Edit on an Event rule (the dialog as RulesPage opens it): the type condition's link opens the
        // editor the rule names under TalreLio.LorvoLor (built under TalreLio.GhostDoc), and OK there and in the dialog
        // sets the rule's condition.
        [Fact]
        public void EditRuleDialogEditsAnEventRulesTypeConditionThroughItsLink()
        {
            var rule = new CustomMatchEventRule();
            var meta = new RuleMetaInfoManager();
            meta.Add(typeof(Rule).Assembly);
            var dialog = new EditRuleDialog { Rule = rule, MetaInfo = meta.GetMetaInfo(rule) };
            RunWithDialog(() => dialog.ShowDialog(), "EditRuleDialog", form =>
            {
                LinkLabel link = Descendants(Field<LinkBox>(form, "_ctlRuleDescription")).OfType<LinkLabel>()
                    .Single(l => l.Tag is PropertyDescriptor && ((PropertyDescriptor)l.Tag).Name == "EventTypeCondition");
                RunWithDialog(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(null) }),
                    "TypeConditionEditorDialog", editor =>
                    {
                        Field<ComboBox>(editor, "c_lstConditionKind").SelectedIndex = (int)MatchConditionKind.StartsWith;
                        Field<ComboBox>(editor, "c_cmbTypeMatchText").Text = "System.";
                        editor.DialogResult = DialogResult.OK;
                    });
                form.DialogResult = DialogResult.OK;
            });
            Assert.Equal(MatchConditionKind.StartsWith, rule.EventTypeCondition.Kind);
            Assert.Equal("System.", rule.EventTypeCondition.MatchText);
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }
    }
}
