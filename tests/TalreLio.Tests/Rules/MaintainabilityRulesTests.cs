using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Maintainability rules of TalreLio.CodeItRight.Rules.Maintainability.dll on C# files the parser parsed.
    [Collection("ServiceManager")]
    public class MaintainabilityRulesTests
    {
        private const string Branches = "namespace Sample\n{\n    public class Worker\n    {\n        public int Run(int a)\n        {\n            if (a == 1) return 1;\n            if (a == 2) return 2;\n            return 0;\n        }\n    }\n}\n";
        private const string Deep = "namespace Sample\n{\n    public class A { }\n    public class B : A { }\n    public class C : B { }\n    public class D : C { }\n    public class E : D { }\n    public class F : E { }\n    public class G : F { }\n}\n";

        // Rule, settings (the profile's; Scopes=All as the rules' own scopes hold no modifier), source, what is reported.
        private static readonly string[][] Cases =
        {
            new[] { "MA00001", "Scopes=All MaxCyclomaticComplexity=5", Branches, "MA00001 Run 5" },
            new[] { "MA00001", "Scopes=All MaxCyclomaticComplexity=6", Branches, "" },
            new[] { "MA00002", "Scopes=All", Deep, "MA00002 G 9" },
            new[] { "MA00002", "Scopes=All", Deep.Substring(0, 69) + "}\n", "" },
        };

        [Fact]
        public void EachRuleReportsItsBreakingFileAndNotItsKeepingOne()
        {
            foreach (string[] c in Cases)
            {
                var found = RuleHarness.Run("TalreLio.CodeItRight.Rules.Maintainability", c[0], c[1], "Sample.cs", c[2]);
                Assert.Equal(c[0] + " " + c[1] + ": " + c[3], c[0] + " " + c[1] + ": " + string.Join(", ", found));
            }
            Assert.Equal("The type G has a depth of inheritance of 6, which is more than allowed.", RuleHarness.Run("TalreLio.CodeItRight.Rules.Maintainability", "MA00002", "Scopes=All", "Sample.cs", Deep)[0].Description.Trim());
        }
    }
}
