using System.Linq;
using Moq;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The XAML rules of TalreLio.CodeItRight.Rules.Xaml.dll on parsed .xaml files.
    [Collection("ServiceManager")]
    public class XamlRulesTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private static string Window(string buttons)
        {
            return "<Window x:Class=\"Sample.Window1\" xmlns=\"" + Presentation + "\"\n        xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">\n    <Grid>\n" + buttons + "    </Grid>\n</Window>";
        }

        // The object and member the rule looks for are its settings, as a profile gives them.
        private static IRule Rule(RuleHarness harness, string id, string member)
        {
            IRule rule = harness.Rule(id);
            foreach (var setting in new[] { new[] { "XamlObjectName", "Button" }, new[] { "XamlMemberName", member }, new[] { "XamlObjectNamespaces", Presentation } })
            {
                rule.GetType().GetProperty(setting[0]).SetValue(rule, setting[1], null);
            }
            return rule;
        }

        [Fact]
        public void EachRuleReportsTheTagThatBreaksIt()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Xaml", true))
            {
                // Lines 4 and 5: the first button breaks the rule, the second keeps it.
                string missing = Window("        <Button x:Name=\"okButton\" />\n        <Button x:Name=\"cancelButton\" Content=\"Cancel\" />\n");
                string empty = Window("        <Button x:Name=\"okButton\" Content=\"\" />\n        <Button x:Name=\"cancelButton\" Content=\"Cancel\" />\n");
                string twice = Window("        <Button x:Name=\"okButton\" Content=\"OK\">\n            <Button.Content>Again</Button.Content>\n        </Button>\n        <Button x:Name=\"cancelButton\" Content=\"Cancel\" />\n");
                string broken = Window("        <Button x:Name=\"okButton\" Content=\"OK\">\n");

                var found = harness.Violations(Rule(harness, "XA00001", "Content"), "Missing.xaml", missing);
                Assert.Equal(new[] { "XA00001 Missing.xaml 4" }, found.Select(v => v.ToString()));
                Assert.Equal("In file 'Missing.xaml' the object 'Button' does not contain the member 'Content'.", found[0].Description);
                // Another member setting: both buttons have a name.
                Assert.Empty(harness.Violations(Rule(harness, "XA00001", "Name"), "Missing.xaml", missing));
                Assert.Equal(new[] { "XA00002 Empty.xaml 4" }, harness.Violations(Rule(harness, "XA00002", "Content"), "Empty.xaml", empty).Select(v => v.ToString()));
                // An empty member element after a member whose content is nested is found too.
                string nested = Window("        <Button x:Name=\"okButton\">\n            <Button.Content>\n                <TextBlock Text=\"OK\" />\n            </Button.Content>\n            <Button.ToolTip></Button.ToolTip>\n        </Button>\n");
                Assert.Equal(new[] { "XA00002 Nested.xaml 8" }, harness.Violations(Rule(harness, "XA00002", "ToolTip"), "Nested.xaml", nested).Select(v => v.ToString()));
                Assert.Equal(new[] { "XA00005 Twice.xaml 5" }, harness.Violations("XA00005", "Twice.xaml", twice).Select(v => v.ToString()));
                Assert.Empty(harness.Violations("XA00005", "Missing.xaml", missing));

                // A file that is not well-formed is reported as the file; a well-formed one is not.
                found = harness.Violations("XA00003", "Broken.xaml", broken);
                Assert.Equal(new[] { "XA00003 Broken.xaml 0" }, found.Select(v => v.ToString()));
                Assert.StartsWith("The XAML in file 'Broken.xaml' is not well-formed: ", found[0].Description);
                Assert.Empty(harness.Violations("XA00003", "Twice.xaml", twice));
            }
        }

        // Parsing gives the file its line count and, among those lines, the empty ones (line 4 here).
        [Fact]
        public void ParsingCountsTheLinesOfTheFile()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Xaml", true))
            {
                IProjectFile file;
                harness.Parse("Counted.xaml", Window("\n        <Button x:Name=\"okButton\" />\n"), ProjectLanguage.CSharp, out file);

                Mock.Get(file).VerifySet(f => f.Lines = 7);
                Mock.Get(file).VerifySet(f => f.EmptyLines = 1);
            }
        }

        // An attribute's value region covers the value between its quotes: on line 1,
        // <Window x:Class="Sample.Window1" has the value at columns 18 to 31.
        [Fact]
        public void AnAttributeValueRegionCoversTheValue()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Xaml", true))
            {
                IProjectFile file;
                IRegion region = harness.Parse("Window1.xaml", Window(string.Empty), ProjectLanguage.CSharp, out file).ServerTags[0].Attributes[0].ValueRegion;

                Assert.Equal(new[] { 1, 18, 1, 31 }, new[] { region.StartLine, region.StartColumn, region.EndLine, region.EndColumn });
            }
        }
    }
}
