using System.IO;
using System.Linq;
using System.Xml.Linq;
using Analysis;
using TalreLio.CodeItRight.AddInCommands;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // RunCommandLine behind its gates for /solution with /project and for an unknown /profile.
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

        // /profile:NoSuchProfile with the property file of an earlier run that left its user profile active.
        [Fact]
        public void AnUnknownProfileRunsOnTheBuiltInProfile()
        {
            // The property file of the earlier run, kept in the test's folder (the code writes only a file that exists).
            string properties = Path.Combine(folder, "Properties.xml");
            Directory.CreateDirectory(folder);
            File.WriteAllText(properties, string.Empty);
            Open();
            ServiceManager.Services.UnloadAllServices();
            XDocument saved = XDocument.Load(properties);
            saved.Descendants("Property").Single(p => p.Element("Name").Value == "ActiveProfile").Element("Value").Value = "[User] Mine";
            saved.Descendants("Property").Single(p => p.Element("Name").Value == "ActiveProfileIndex").Element("Value").Value = "1";
            saved.Save(properties);

            new TalreLio.CodeItRight.VsPackage().Initialize(Path.Combine(folder, "Sample.sln"), "NoSuchProfile", null, properties);
            var profiles = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
            Assert.Equal("[Built-in] Microsoft Guidelines", profiles.CurrentProfile.DisplayName);
            var result = RunCommandDispatcher.Default.Analyze(new AnalyzeFromCommandLineCommand(), null, null, null, null, null, null, 0, null, null).Cast<IRule>().ToList();
            Assert.Contains(result, r => r.ID == "GE00007");
        }
    }
}
