using System.Linq;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Interoperability rules of TalreLio.CodeItRight.Rules.Interoperability.dll on parsed C# sources.
    [Collection("ServiceManager")]
    public class InteroperabilityRulesTests
    {
        // An assembly hidden from COM whose types <A> and <B> are shown to it.
        private static string ComVisible(string a, string b)
        {
            return "using System.Runtime.InteropServices;\n[assembly: ComVisible(false)]\nnamespace Sample {\n[ComVisible(true)]\n" + a + "\n[ComVisible(true)]\n" + b + " }";
        }

        // Each source holds an element that breaks the rule and one that keeps it: only the first is reported.
        private static readonly string[][] Cases =
        {
            new[] { "IN00001", ComVisible("public class Wide { public void Take(System.Int64 value) { } }", "public class Narrow { public void Take(int value) { } }"), "IN00001 Wide 5" },
            new[] { "IN00002", ComVisible("public class Closed { public Closed(int value) { } }", "public class Open { public Open() { } public Open(int value) { } }"), "IN00002 Closed 5" },
            new[] { "IN00003", ComVisible("public struct Point {\n    private int x;\n    public int Y; }", "public class Plain { }"), "IN00003 x 6" },
            new[] { "IN00004", ComVisible("public class Tools {\n    public static void Run() { }\n    [ComVisible(false)] public static void Hidden() { } }", "public class Plain { }"), "IN00004 Run 6" },
            new[] { "IN00005", "using System.Runtime.InteropServices;\nnamespace Sample {\npublic class Native {\n    [DllImport(\"user32.dll\")] public static extern void Beep();\n    [DllImport(\"user32.dll\")] private static extern void Hidden(); } }", "IN00005 Beep 4" },
            new[] { "IN00005", "using System.Runtime.InteropServices;\nnamespace Sample {\npublic class Native {\n    [DllImport(\"user32.dll\")] public static extern void Beep();\n    public static void Run() { } } }", "IN00005 Beep 4" },
        };

        [Fact]
        public void EachRuleReportsTheElementThatBreaksIt()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Interoperability", true))
            {
                foreach (string id in new[] { "IN00001", "IN00002", "IN00003", "IN00004", "IN00005" })
                {
                    Assert.NotNull(harness.Rule(id));
                }
                harness.Reference(typeof(System.Runtime.InteropServices.ComVisibleAttribute), typeof(System.Runtime.InteropServices.DllImportAttribute), typeof(long));

                var descriptions = new System.Collections.Generic.Dictionary<string, string>();
                foreach (string[] c in Cases)
                {
                    IRule rule = harness.Rule(c[0]);
                    rule.Scopes = RuleScopes.All; // as a profile that checks every element gives it
                    var found = harness.Violations(rule, c[0] + ".cs", c[1]);
                    Assert.Equal(new[] { c[2] }, found.Select(v => v.ToString()));
                    descriptions[c[0]] = found[0].Description;
                }
                Assert.Equal("The P/Invoke method 'Beep' of 'Native' is visible outside its assembly; make it private or internal.", descriptions["IN00005"]);
            }
        }
    }
}
