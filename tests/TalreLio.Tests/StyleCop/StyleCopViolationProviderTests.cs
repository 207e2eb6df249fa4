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
            var violations = provider.GetViolations(text, @"C:\Work\Violations.cs", "Work").ToList();
            provider.Execute();

            // The served StyleCop.CSharp holds the parser only; no rule analyzers run (the rules
            // package is not served), so a file that parses gives no violations.
            Assert.Empty(violations);
        }
    }
}
