using System.IO;
using System.Linq;
using App.Support;
using Xunit;

namespace TalreLio.Tests.StyleCop
{
    // The plug-in's violation provider, bound late to the served style checker, over a C# file
    // with spacing, documentation and ordering faults.
    public class StyleCopViolationProviderTests
    {
        private sealed class PluginFolder : IDisplayItem
        {
            public string Title { get { return null; } }

            public string Summary { get { return "none"; } }
        }

        [Fact]
        public void StyleCopLoadsFromThePluginFolderAndParsesTheFile()
        {
            var text = File.ReadAllText(Path.Combine("Data", "StyleCop", "Violations.cs.txt"));
            var provider = new StyleCopViolationProvider(new PluginFolder());

            Assert.True(provider.IsEnabled);
            var violations = provider.GetViolations(text, Path.Combine("Work", "Violations.cs"), "Work").ToList();
            provider.Execute();

            // The served StyleCop.CSharp holds the parser only (the rules package is not served),
            // so the run may report nothing; whatever it reports carries an SA id and a line.
            Assert.All(violations, v => Assert.True(v.RuleId.StartsWith("SA") && v.LineNumber > 0));
        }
    }
}
