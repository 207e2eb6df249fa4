using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Performance rules of TalreLio.CodeItRight.Rules.Performance.dll on C# files the parser parsed.
    [Collection("ServiceManager")]
    public class PerformanceRulesTests
    {
        // Types (line 3 on) in namespace Sample; members (line 5 on) of class Worker.
        private static string N(string types) { return "namespace Sample\n{\n" + types + "}\n"; }
        private static string C(string members) { return N("    public class Worker\n    {\n" + members + "    }\n"); }

        // Members (line 3 on) of class Worker in a Visual Basic file, after the types given.
        private static string Vb(string members, string head = "") { return "Namespace Sample\n" + head + "    Public Class Worker\n" + members + "    End Class\nEnd Namespace\n"; }

        private const string Helper = "    Public Class Helper\n        Private owner As New Worker()\n    End Class\n";

        // Rule, settings (the profile's; Scopes=All where the rule's own scopes hold no modifier), source, what is reported.
        private static readonly string[][] Cases =
        {
            new[] { "PE00005", "Scopes=All", C("        public int[] Items { get { return null; } }\n"), "PE00005 Items 5" },
            new[] { "PE00005", "Scopes=All", C("        public int Items { get { return 0; } }\n"), "" },
            new[] { "PE00006", "Scopes=All", C("        ~Worker()\n        {\n        }\n"), "PE00006 ~Worker 5" },
            new[] { "PE00006", "Scopes=All", C("        ~Worker()\n        {\n            System.Console.WriteLine();\n        }\n"), "" },
            new[] { "PE00007", "Scopes=All", N("    public class MarkAttribute : System.Attribute { }\n"), "PE00007 MarkAttribute 3" },
            new[] { "PE00007", "Scopes=All", N("    public sealed class MarkAttribute : System.Attribute { }\n"), "" },
            new[] { "PE00009", "Scopes=All", C("        private static readonly int Size = 10;\n"), "PE00009 Size 5" },
            new[] { "PE00009", "Scopes=All", C("        private const int Size = 10;\n"), "" },
            new[] { "PE00003", "Scopes=All", C("        public int Run() { int x = 1; return 2; }\n        public int Keep() { int y = 1; return y; }\n"), "PE00003 Run 5" },
            new[] { "PE00010", "Scopes=All", C("        private int count = 0;\n        private int total = 1;\n"), "PE00010 count 5" },
            new[] { "PE00010", "Scopes=All", Vb("        Private count As Integer = 0\n"), "PE00010 count 3" },
            new[] { "PE00010", "Scopes=All", Vb("        Private count As Integer = 1\n"), "" },
            new[] { "PE00010", "Scopes=All", C("        private double ratio = 0x0f;\n"), "" },
            new[] { "PE00010", "Scopes=All", Vb("        Private ratio As Double = &H0D\n"), "" },
            new[] { "PE00001", "Scopes=All", N("    public class Worker : System.IDisposable\n    {\n        public void Dispose() { }\n        ~Worker() { }\n    }\n    public class Keep : System.IDisposable\n    {\n        public void Dispose() { System.GC.SuppressFinalize(this); }\n        ~Keep() { }\n    }\n"), "PE00001 Worker 5" },
            new[] { "PE00011", "Scopes=All", C("        public bool Run(string a) { return a.Equals(\"\"); }\n        public bool Keep(string a) { return a.Length == 0; }\n"), "PE00011 Expression 5" },
            new[] { "PE00012", "", N("    public class Helper\n    {\n        private Worker owner = new Worker();\n    }\n    public class Worker { }\n"), "PE00012 Helper 3" },
            new[] { "PE00012", "", Vb("", Helper), "PE00012 Helper 2" },
            new[] { "PE00012", "", Vb("        Private helper As New Helper()\n", Helper), "" },
            new[] { "PE00002", "Scopes=All", N("    public struct Point\n    {\n        public int X;\n    }\n    public class Shape { }\n    public struct Size\n    {\n        public override bool Equals(object o) { return false; }\n        public override int GetHashCode() { return 0; }\n        public static bool operator ==(Size a, Size b) { return true; }\n        public static bool operator !=(Size a, Size b) { return false; }\n    }\n"), "PE00002 Point 3" },
            new[] { "PE00008", "Scopes=Internal", N("    internal class Unused { }\n    internal class Used { }\n    public class Worker\n    {\n        private Used used = new Used();\n    }\n"), "PE00008 Unused 3" },
            new[] { "PE00004", "Scopes=Private", C("        private void Unused() { }\n        private void Used() { }\n        public void Run() { Used(); }\n"), "PE00004 Unused 5" },
        };

        private static System.Collections.Generic.List<RuleHarness.Violation> Found(string id, string settings, string source)
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Performance", true))
            {
                harness.Reference(typeof(object), typeof(int), typeof(System.Attribute), typeof(System.IDisposable), typeof(System.GC));
                bool vb = !source.StartsWith("namespace");
                return harness.Violations(harness.Rule(id, settings), vb ? "Sample.vb" : "Sample.cs", source, vb ? TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic : TalreLio.CodeObjectModel.Reflection.ProjectLanguage.CSharp);
            }
        }

        [Fact]
        public void EachRuleReportsItsBreakingFileAndNotItsKeepingOne()
        {
            foreach (string[] c in Cases)
            {
                Assert.Equal(c[0] + " " + c[1] + ": " + c[3], c[0] + " " + c[1] + ": " + string.Join(", ", Found(c[0], c[1], c[2])));
            }
            Assert.Equal("The finalizer of Worker is empty.", Found(Cases[2][0], Cases[2][1], Cases[2][2])[0].Description.Trim());
        }
    }
}
