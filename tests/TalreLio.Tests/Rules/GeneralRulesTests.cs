using System.Linq;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The General rules of TalreLio.CodeItRight.Rules.General.dll on files the parser parsed, as
    // files of a project with the settings each row gives.
    [Collection("ServiceManager")]
    public class GeneralRulesTests
    {
        private const string Vb = "Namespace Sample\n    Public Class Widget\n    End Class\nEnd Namespace\n";
        private const string Widget = "namespace Sample\n{\n    public class Widget { }\n}\n";
        private const string Members = "namespace Sample\n{\n    /// <summary>A widget.</summary>\n    public class Widget\n    {\n        public void Run() { }\n        /// <summary>Stops.</summary>\n        public void Stop() { }\n    }\n}\n";

        // Rule, settings (the profile's; "project:" ones the project file's), file, source, what is reported.
        // Scopes=All where the rule's own scopes cover no type or member modifier (as the default profile gives them).
        private static readonly string[][] Cases =
        {
            new[] { "GE00001", "project:OptionCompare=Text", "Sample.vb", Vb, "GE00001 Sample 0" },
            new[] { "GE00001", "project:OptionCompare=Binary", "Sample.vb", Vb, "" },
            new[] { "GE00002", "project:OptionExplicit=Off", "Sample.vb", Vb, "GE00002 Sample 0" },
            new[] { "GE00002", "project:OptionExplicit=On", "Sample.vb", Vb, "" },
            new[] { "GE00003", "project:OptionStrict=Off", "Sample.vb", Vb, "GE00003 Sample 0" },
            new[] { "GE00003", "project:OptionStrict=On", "Sample.vb", Vb, "" },
            new[] { "GE00005", "Scopes=All EnforceCheckingAllProjects=True", "Widget.cs", Members, "GE00005 Run 6" },
            new[] { "GE00005", "Scopes=All", "Widget.cs", Members, "" },
            new[] { "GE00006", "", "Widget.cs", Widget.Replace("{ }\n", "{ }\n    public class Gadget { }\n"), "GE00006 Widget.cs 0" },
            new[] { "GE00006", "", "Widget.cs", Widget, "" },
            new[] { "GE00007", "", "Gadget.cs", Widget, "GE00007 Gadget.cs 0" },
            new[] { "GE00007", "", "Widget.cs", Widget, "" },
            new[] { "GE00008", "FileNameCase=Pascal", "widget.cs", Widget, "GE00008 widget.cs 0" },
            new[] { "GE00008", "FileNameCase=Camel", "widget.cs", Widget, "" },
            new[] { "GE00009", "project:TreatWarningsAsErrors=false", "Widget.cs", Widget, "GE00009 Sample 0" },
            new[] { "GE00009", "project:TreatWarningsAsErrors=true", "Widget.cs", Widget, "" },
            new[] { "GE00010", "project:WarningLevel=3", "Widget.cs", Widget, "GE00010 Sample 0" },
            new[] { "GE00010", "project:WarningLevel=4", "Widget.cs", Widget, "" },
            new[] { "GE00011", "", "Widget.cs", "// Widget.cs\n" + Widget, "GE00011 Widget.cs 0" },
            new[] { "GE00011", "", "Widget.cs", "// Widget.cs\n// Sample\n// A widget.\n" + Widget, "" },
        };

        [Fact]
        public void EachRuleReportsItsBreakingFileAndNotItsKeepingOne()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.General"))
            {
                // GE00004 (IDE designer settings) checks the environment, not a file.
                Assert.NotNull(harness.Rule("GE00004"));
            }
            foreach (string[] c in Cases)
            {
                var found = RuleHarness.Run("TalreLio.CodeItRight.Rules.General", c[0], c[1], c[2], c[3]);
                Assert.Equal(c[0] + " " + c[1] + ": " + c[4], c[0] + " " + c[1] + ": " + string.Join(", ", found));
            }
            Assert.Equal("Project Sample has a warning level below 4.", RuleHarness.Run("TalreLio.CodeItRight.Rules.General", "GE00010", "project:WarningLevel=3", "Widget.cs", Widget).Single().Description.Trim());
            Assert.Equal("Source file name widget.cs is not pascal cased.", RuleHarness.Run("TalreLio.CodeItRight.Rules.General", "GE00008", "FileNameCase=Pascal", "widget.cs", Widget).Single().Description.Trim());
        }
    }
}
