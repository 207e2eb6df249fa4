using System.Linq;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Globalization rules of TalreLio.CodeItRight.Rules.Globalization.dll on the statements and
    // methods of a parsed C# file of a project that references the interop types.
    [Collection("ServiceManager")]
    public class GlobalizationRulesTests
    {
        // Members (line 7 on) of class Worker: a breaking one, then a keeping one.
        private static string C(string members)
        {
            return "using System;\nusing System.Globalization;\nnamespace Sample\n{\n    public class Worker\n    {\n" + members + "    }\n}\n";
        }

        // Rule, source (a breaking and a keeping case), what is reported, settings beyond Scopes=All.
        private static readonly string[][] Cases =
        {
            new[] { "GL00001", C("        public string Run(int n) { return string.Format(\"{0}\", n); }\n        public string Keep(int n) { return string.Format(CultureInfo.InvariantCulture, \"{0}\", n); }\n"), "GL00001 Expression 7", "TypeName=System.IFormatProvider" },
            new[] { "GL00002", C("        public bool Run(string a) { return a.StartsWith(\"x\"); }\n        public bool Keep(string a) { return a.StartsWith(\"x\", StringComparison.Ordinal); }\n"), "GL00002 Expression 7" },
            new[] { "GL00004", C("        public string Run(string a) { return a.ToLowerInvariant(); }\n        public string Keep(string a) { return a.ToUpperInvariant(); }\n"), "GL00004 Expression 7" },
            new[] { "GL00006", C("        public bool Run(string a) { return a.StartsWith(\"x\", StringComparison.InvariantCulture); }\n        public bool Keep(string a) { return a.StartsWith(\"x\", StringComparison.Ordinal); }\n"), "GL00006 Expression 7" },
            new[] { "GL00005", "namespace Sample\n{\n    public class Paths\n    {\n        public string Folder()\n        {\n            return \"Program Files\";\n        }\n        public string Other()\n        {\n            return \"Reports\";\n        }\n    }\n}\n", "GL00005 Statement 7" },
            new[] { "GL00007", "using System;\nusing System.Runtime.InteropServices;\nnamespace Sample\n{\n    public class Native\n    {\n        [DllImport(\"user32.dll\", CharSet = CharSet.Ansi)]\n        public static extern int MessageBox(string text);\n        [DllImport(\"user32.dll\", CharSet = CharSet.Unicode)]\n        public static extern int MessageBoxW(string text);\n    }\n}\n", "GL00007 MessageBox 8" },
        };

        [Fact]
        public void EachRuleReportsItsBreakingCaseAndNotItsKeepingOne()
        {
            foreach (string[] c in Cases)
            {
                var found = Run(c[0], c[1], c.Length > 3 ? c[3] : "");
                Assert.Equal(c[0] + ": " + c[2], c[0] + ": " + string.Join(", ", found));
            }
            Assert.Equal("Member Folder hard-codes a locale-specific string.", Run("GL00005", Cases[4][1]).Single().Description.Trim());
            Assert.Equal("P/Invoke method MessageBox does not specify marshaling for string parameter text.", Run("GL00007", Cases[5][1]).Single().Description.Trim());
            Assert.Equal("Call to System.String.Format does not pass a System.IFormatProvider.", Run("GL00001", Cases[0][1], Cases[0][3]).Single().Description.Trim());
            // TypeName picks the overloads looked for: String.Format takes no CultureInfo.
            Assert.Empty(Run("GL00001", Cases[0][1], "TypeName=System.Globalization.CultureInfo"));
        }

        // Scopes=All: the rules' own scopes cover no member modifier (as the default profile gives them).
        private static System.Collections.Generic.List<RuleHarness.Violation> Run(string id, string source, string settings = "")
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Globalization", true))
            {
                harness.Reference(typeof(object), typeof(int), typeof(string), typeof(System.Runtime.InteropServices.DllImportAttribute), typeof(System.Runtime.InteropServices.CharSet), typeof(System.StringComparison), typeof(System.Globalization.CultureInfo), typeof(System.IFormatProvider), typeof(bool));
                Assert.NotNull(harness.Rule("GL00003"));
                Assert.NotNull(harness.Rule("GL00008"));
                return harness.Violations(harness.Rule(id, "Scopes=All " + settings), "Sample.cs", source);
            }
        }
    }
}
