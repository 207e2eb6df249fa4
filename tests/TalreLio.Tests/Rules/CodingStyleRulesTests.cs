using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Coding Style rules of TalreLio.CodeItRight.Rules.CodingStyle.dll on C# files the parser parsed.
    [Collection("ServiceManager")]
    public class CodingStyleRulesTests
    {
        // The body (line 7 on) of method Run of class Worker.
        private static string M(string body) { return "namespace Sample\n{\n    public class Worker\n    {\n        public void Run(int a)\n        {\n" + body + "        }\n    }\n}\n"; }

        // Rule, source, what is reported.
        private static readonly string[][] Cases =
        {
            new[] { "CS00001", M("            int b = 1; int c = 2;\n"), "CS00001 Statement 7" },
            new[] { "CS00001", M("            int b = 1;\n            int c = 2;\n"), "" },
            new[] { "CS00002", M("            if (a == 1) a = 2;\n"), "CS00002 Statement 7" },
            new[] { "CS00002", M("            if (a == 1)\n            {\n                a = 2;\n            }\n"), "" },
            new[] { "CS00001", M("            int b = 1 +\n                2; int c = 2;\n"), "CS00001 Statement 8" },
        };

        [Fact]
        public void EachRuleReportsItsBreakingFileAndNotItsKeepingOne()
        {
            foreach (string[] c in Cases)
            {
                var found = RuleHarness.Run("TalreLio.CodeItRight.Rules.CodingStyle", c[0], "", "Sample.cs", c[1]);
                Assert.Equal(c[0] + ": " + c[2], c[0] + ": " + string.Join(", ", found));
            }
            Assert.Equal("The method Run has an if statement on a single line.", RuleHarness.Run("TalreLio.CodeItRight.Rules.CodingStyle", "CS00002", "", "Sample.cs", Cases[2][1])[0].Description.Trim());
        }
    }
}
