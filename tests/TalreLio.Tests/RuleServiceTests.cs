using System;
using System.IO;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    // The rule service loads the rules of the rule assemblies in the Rules folder beside the
    // program, as the analysis does before it runs.
    public class RuleServiceTests
    {
        [Fact]
        public void LoadsTheRulesOfTheRuleAssembliesInTheRulesFolder()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "out", "TalreLio.dll")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            string rules = Path.Combine(FileUtilityService.InstalledAppPath, "Rules");
            Directory.CreateDirectory(rules);
            File.Copy(Path.Combine(dir, "out", "TalreLio.CodeItRight.Rules.General.dll"),
                Path.Combine(rules, "TalreLio.CodeItRight.Rules.General.dll"), true);

            RuleService service = new RuleService();
            service.InitializeService();

            Assert.Equal(rules, service.RulesDirectory.TrimEnd(Path.DirectorySeparatorChar));
            Assert.NotNull(service.FindRuleByRuleID("GE00010"));
        }
    }
}
