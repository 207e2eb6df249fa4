using System.IO;
using System.Linq;
using Analysis;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // The built-in profiles (TalreLio.CodeItRight.Rules.Default.dll) as the command line's analysis reads them.
    public partial class EngineTests
    {
        // An ASP.NET project (a page's code file) whose web.config turns compilation debug on, and a clean C# file, run
        // with the default profile as VsPackage.Initialize sets it.
        [Fact]
        public void TheDefaultProfileChecksWebConfigAndLeavesCleanCodeAlone()
        {
            InstallRules();
            Project("Web", "Default.aspx.cs", "namespace Web\n{\n    public partial class Default : System.Web.UI.Page\n    {\n    }\n}\n");
            File.WriteAllText(Path.Combine(folder, "Web", "web.config"), "<?xml version=\"1.0\"?>\n<configuration>\n  <system.web>\n    <compilation debug=\"true\" />\n  </system.web>\n</configuration>\n");
            Project("Calc", "Adder.cs", "namespace Calc\n{\n    public class Adder\n    {\n        private int total;\n\n        public int Add(int value)\n        {\n            total += value;\n            return total;\n        }\n    }\n}\n");
            string solution = Path.Combine(folder, "Site.sln");
            File.WriteAllText(solution, "Microsoft Visual Studio Solution File, Format Version 12.00\n"
                + "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Web\", \"Web/Web.csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0A03}\"\nEndProject\n"
                + "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Calc\", \"Calc/Calc.csproj\", \"{6D1F1E51-0B8A-4C47-9B51-2E1D7A0B0A04}\"\nEndProject\n");
            new TalreLio.CodeItRight.VsPackage().Initialize(solution, null, null, Path.Combine(folder, "Properties.xml"));
            ISolution opened = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            var violations = ((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).RunAnalysis(opened, true, new AnalyzeService.AnalysisOptions()).Cast<IRule>().ToList();

            // The web.config rule reports the web project, and the project-level rules still run on it.
            var web = violations.Where(r => (r.Element as IProjectInfo)?.Name == "Web").ToList();
            Assert.Equal("The setting breaks the rule 'Compilation debug should be disabled in web.config'.", web.Single(r => r.ID == "AN00018").ViolationDescription);
            Assert.Contains(web, r => r.ID == "DE00007");
            // The rules whose check relies on a modifier do not report the clean file.
            Assert.DoesNotContain(violations, r => new[] { "IN00005", "NA00026", "PE00004", "PE00008" }.Contains(r.ID));
        }

        // The Instant Review profile (RulesProfile.InstantReviewResource) among the profiles the profile service loads, under
        // the name the Instant Review setting gives by default.
        [Fact]
        public void TheInstantReviewProfileLoadsWithItsNameAndRules()
        {
            Open();
            var profiles = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
            RulesProfile review = profiles.Profiles[RulesProfile.BuiltInInstantReviewName];
            Assert.Equal("TalreLio Instant Review Profile", review.Name);
            var rules = profiles.GetProfileRuleInstances(review.DisplayName).Cast<IRule>().ToList();
            Assert.Contains(rules, r => r.ID == "IN00005" && r.Scopes == RuleScopes.Extern);
            Assert.DoesNotContain(rules, r => r.ID == "AN00018");
            Assert.True(profiles.GetProfileLanguages(review).HasFlag(Languages.CSharp));
        }
    }
}
