using System.Linq;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Globalization rules of TalreLio.CodeItRight.Rules.Globalization.dll on the statements and
    // methods of a parsed C# file of a project that references the interop types.
    [Collection("ServiceManager")]
    public class GlobalizationRulesTests
    {
        // Rule, source (a breaking and a keeping case), what is reported.
        private static readonly string[][] Cases =
        {
            new[] { "GL00005", "namespace Sample\n{\n    public class Paths\n    {\n        public string Folder()\n        {\n            return \"Program Files\";\n        }\n        public string Other()\n        {\n            return \"Reports\";\n        }\n    }\n}\n", "GL00005 Statement 7" },
            new[] { "GL00007", "using System;\nusing System.Runtime.InteropServices;\nnamespace Sample\n{\n    public class Native\n    {\n        [DllImport(\"user32.dll\", CharSet = CharSet.Ansi)]\n        public static extern int MessageBox(string text);\n        [DllImport(\"user32.dll\", CharSet = CharSet.Unicode)]\n        public static extern int MessageBoxW(string text);\n    }\n}\n", "GL00007 MessageBox 8" },
        };

        [Fact]
        public void EachRuleReportsItsBreakingCaseAndNotItsKeepingOne()
        {
            foreach (string[] c in Cases)
            {
                var found = Run(c[0], c[1]);
                Assert.Equal(c[0] + ": " + c[2], c[0] + ": " + string.Join(", ", found));
            }
            Assert.Equal("Member Folder hard-codes a locale-specific string.", Run("GL00005", Cases[0][1]).Single().Description.Trim());
            Assert.Equal("P/Invoke method MessageBox does not specify marshaling for string parameter text.", Run("GL00007", Cases[1][1]).Single().Description.Trim());
        }

        // Scopes=All: the rules' own scopes cover no member modifier (as the default profile gives them).
        private static System.Collections.Generic.List<RuleHarness.Violation> Run(string id, string source)
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Globalization", true))
            {
                harness.Reference(typeof(object), typeof(int), typeof(string), typeof(System.Runtime.InteropServices.DllImportAttribute), typeof(System.Runtime.InteropServices.CharSet));
                Assert.NotNull(harness.Rule("GL00003"));
                Assert.NotNull(harness.Rule("GL00008"));
                return harness.Violations(harness.Rule(id, "Scopes=All"), "Sample.cs", source);
            }
        }
    }
}
