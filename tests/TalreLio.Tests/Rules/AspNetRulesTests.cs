using System.IO;
using Moq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The ASP.NET rules of TalreLio.CodeItRight.Rules.AspNet.dll on a web project and its web.config.
    [Collection("ServiceManager")]
    public class AspNetRulesTests
    {
        // The open solution holds the web project Site, whose folder has this web.config.
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectInfo Site(string webConfig)
        {
            string dir = Path.Combine(Path.GetTempPath(), "AspNetRulesTests");
            Directory.CreateDirectory(dir);
            System.IO.File.WriteAllText(Path.Combine(dir, "web.config"), webConfig);
            var project = new Mock<IProject> { DefaultValue = DefaultValue.Mock };
            project.SetupGet(p => p.Name).Returns("Site");
            project.SetupGet(p => p.FileName).Returns(Path.Combine(dir, "Site.csproj"));
            project.SetupGet(p => p.IsAspProject).Returns(true);
            var solution = Mock.Of<ISolution>(s => s.GetProjectByProjectName("Site") == project.Object && s.GetProjectByProjectFileName(project.Object.FileName) == project.Object);
            Mock.Get((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).SetupGet(p => p.CurrentOpenSolution).Returns(solution);
            return CodeElementInfoFactory.GetProjectInfo(project.Object);
        }

        private static string Compilation(string debug)
        {
            return "<configuration><system.web><compilation " + debug + " /></system.web></configuration>";
        }

        [Fact]
        public void DebugCompilationInWebConfigIsReportedAsTheSettingsSay()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.AspNet"))
            {
                // AN00002, 3, 5 are not in the build (see the part's excluded list); AN00008, 9 are abstract bases.
                foreach (string id in new[] { "AN00001", "AN00004", "AN00006", "AN00007", "AN00010", "AN00011", "AN00012", "AN00013", "AN00014", "AN00015", "AN00016", "AN00017", "AN00018", "AN00019", "AN00020", "AN00021", "AN00022", "AN00023", "AN00024", "AN00025", "AN00026", "AN00027", "AN00028", "AN00029", "AN00030", "AN00031", "AN00032", "AN00033", "AN00034", "AN00035" })
                {
                    Assert.NotNull(harness.Rule(id));
                }

                // The rule's settings, as a rule set file gives them.
                IRule rule = harness.Rule("AN00018");
                foreach (var setting in new[] { new[] { "AttributeXPath", "/configuration/system.web/compilation" }, new[] { "AttributeToCheck", "debug" }, new[] { "AttributeExpectedValues", "false" }, new[] { "AttributeDefaultValue", "false" } })
                {
                    rule.GetType().GetProperty(setting[0]).SetValue(rule, setting[1], null);
                }

                Assert.True(rule.Check(Site(Compilation("debug=\"true\""))));
                Assert.Equal("The setting breaks the rule 'Compilation debug should be disabled in web.config'.", rule.ViolationDescription);
                Assert.False(rule.Check(Site(Compilation("debug=\"false\""))));
                Assert.False(rule.Check(Site(Compilation(""))));

                // With a default of true, a web.config that leaves debug out is reported too.
                rule.GetType().GetProperty("AttributeDefaultValue").SetValue(rule, "true", null);
                Assert.True(rule.Check(Site(Compilation(""))));
            }
        }
    }
}
