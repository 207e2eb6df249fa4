using System.IO;
using System.Linq;
using Analysis;
using TalreLio.CodeItRight.AddInCommands;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using Xunit;

namespace TalreLio.Tests
{
    // RunCommandLine behind its gates for /solution with /project.
    public partial class EngineTests
    {
        // /solution:Sample.sln /project:A/A.csproj, first alone, then with an excluded rule and a severity threshold.
        [Fact]
        public void AProjectOfTheSolutionIsReportedWithTheExclusionsAndThreshold()
        {
            Open();
            string project = Path.Combine(folder, "A", "A.csproj");
            var violations = RunCommandDispatcher.Default.Analyze(new AnalyzeFromCommandLineCommand(), project, null, null, null, null, null, 0, null, null).Cast<IRule>().ToList();
            Assert.Contains(violations, r => r.ID == "GE00007" && r.GetFullFileName().EndsWith("Bad.cs"));
            Assert.DoesNotContain(violations, r => r.GetFullFileName().EndsWith("Clean.cs"));

            int threshold = violations.Max(r => (int)r.Severity);
            IRule top = violations.First(r => (int)r.Severity == threshold);
            var excluded = new RulesCollection();
            excluded.Add(top);
            var filtered = RunCommandDispatcher.Default.Analyze(new AnalyzeFromCommandLineCommand(), project, null, excluded, null, null, null, threshold, null, null).Cast<IRule>().ToList();
            Assert.NotEmpty(filtered);
            Assert.All(filtered, r => Assert.True((int)r.Severity >= threshold && r.ID != top.ID));
        }
    }
}
