using System.Linq;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Design rules of TalreLio.CodeItRight.Rules.Design.dll on the types of a parsed C# file of a
    // project that references the framework types the rules look for.
    [Collection("ServiceManager")]
    public class DesignRulesTests
    {
        private static string Code(string types)
        {
            return "using System;\nnamespace Sample\n{\n" + types + "}\n";
        }

        // Rule, settings, source (a breaking and a keeping type), what is reported.
        // Scopes=All where the rule's own scopes cover no type or member modifier (as the default profile gives them).
        private static readonly string[][] Cases =
        {
            new[] { "DE00001", "Scopes=All", Code("    public abstract class Shape\n    {\n        public Shape() { }\n    }\n    public abstract class Figure\n    {\n        protected Figure() { }\n    }\n"), "DE00001 Shape 6" },
            new[] { "DE00002", "Scopes=All", Code("    public sealed class Final\n    {\n        protected void Reset() { }\n    }\n    public sealed class Open\n    {\n        public void Reset() { }\n    }\n"), "DE00002 Final 6" },
            new[] { "DE00003", "Scopes=All", Code("    public class Money\n    {\n        public static bool operator ==(Money a, Money b) { return true; }\n        public static bool operator !=(Money a, Money b) { return false; }\n    }\n    public class Price\n    {\n        public override bool Equals(object o) { return true; }\n        public static bool operator ==(Price a, Price b) { return true; }\n        public static bool operator !=(Price a, Price b) { return false; }\n    }\n"), "DE00003 Money 6" },
            new[] { "DE00004", "Scopes=All", Code("    public enum Small : byte { One }\n    public enum Plain { One }\n"), "DE00004 Small 4" },
            new[] { "DE00005", "Scopes=All", Code("    public class Handle : IDisposable\n    {\n        ~Handle() { }\n        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }\n        protected virtual void Dispose(bool disposing) { }\n    }\n    public class Keeper : IDisposable\n    {\n        ~Keeper() { Dispose(false); }\n        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }\n        protected virtual void Dispose(bool disposing) { }\n    }\n"), "DE00005 Handle 6" },
            new[] { "DE00006", "Scopes=All", Code("    public class Handle : IDisposable\n    {\n        public void Dispose() { }\n        protected virtual void Dispose(bool disposing) { }\n    }\n    public class Keeper : IDisposable\n    {\n        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }\n        protected virtual void Dispose(bool disposing) { }\n    }\n"), "DE00006 Handle 6" },
            new[] { "DE00007", "AttributeToCheck=System.CLSCompliantAttribute", Code("    public class Widget { }\n    public class Gadget { }\n"), "DE00007 Sample 0" },
            new[] { "DE00007", "AttributeToCheck=System.CLSCompliantAttribute", "[assembly: System.CLSCompliant(true)]\n" + Code("    public class Widget { }\n    public class Gadget { }\n"), "" },
            new[] { "DE00009", "Scopes=All", Code("    public class Outer\n    {\n        public class Inner { }\n        private class Hidden { }\n    }\n"), "DE00009 Inner 6" },
            new[] { "DE00010", "Scopes=All", Code("    public class Tools\n    {\n        private Tools() { }\n        public static void Run() { }\n    }\n    public sealed class Helpers\n    {\n        private Helpers() { }\n        public static void Run() { }\n    }\n"), "DE00010 Tools 4" },
            new[] { "DE00011", "Scopes=All", Code("    public class Tools\n    {\n        public Tools() { }\n        public static void Run() { }\n    }\n    public class Helpers\n    {\n        public Helpers() { }\n        public void Run() { }\n    }\n"), "DE00011 Tools 4" },
            // DE00011 also reports a static holder whose constructor is protected, or whose static member is.
            new[] { "DE00011", "Scopes=All", Code("    public class Tools\n    {\n        protected Tools() { }\n        public static void Run() { }\n    }\n    public class Helpers\n    {\n        public Helpers() { }\n        protected static void Run() { }\n    }\n"), "DE00011 Tools 4, DE00011 Helpers 9" },
            new[] { "DE00012", "Scopes=All", Code("    public class Owner\n    {\n        private System.IO.StreamReader reader;\n    }\n    public class Keeper : IDisposable\n    {\n        private System.IO.StreamReader reader;\n        public void Dispose() { }\n    }\n"), "DE00012 Owner 6" },
            new[] { "DE00013", "Scopes=All", Code("    public class Owner\n    {\n        private IntPtr handle;\n    }\n    public class Keeper : IDisposable\n    {\n        private IntPtr handle;\n        public void Dispose() { }\n    }\n"), "DE00013 Owner 6" },
            new[] { "DE00014", "Scopes=All", Code("    public class Widget\n    {\n        public int Count;\n        private int total;\n    }\n"), "DE00014 Count 6" },
            new[] { "DE00015", "Scopes=All", Code("    public class Shape { }\n    public class Square : Shape { }\n    public class Parent\n    {\n        public void Put(Square value) { }\n    }\n    public class Child : Parent\n    {\n        public void Put(Shape value) { }\n        public void Take(Shape value) { }\n    }\n"), "DE00015 Put 12" },
            new[] { "DE00016", "", Code("    public class Widget { }\n"), "DE00016 Sample 0" },
            new[] { "DE00017", "Scopes=All", Code("    public abstract class Shape { }\n    public abstract class Figure { }\n    public class Square : Figure { }\n"), "DE00017 Shape 4" },
            new[] { "DE00018", "Scopes=All", Code("    public interface IShape { }\n    public interface IFigure { }\n    public class Square : IFigure { }\n"), "DE00018 IShape 4" },
            new[] { "DE00019", "Scopes=All", Code("    public class Widget { }\n"), "DE00019 Sample 0" },
            new[] { "DE00021", "", "[assembly: System.CLSCompliant(true)]\n" + Code("    public class Widget { }\n"), "DE00021 Sample 1" },
            new[] { "DE00020", "Scopes=All", Code("    public interface IShape { void Draw(); }\n    public class Square : IShape\n    {\n        void IShape.Draw() { }\n    }\n    public sealed class Circle : IShape\n    {\n        void IShape.Draw() { }\n    }\n"), "DE00020 Draw 7" },
        };

        [Fact]
        public void EachRuleReportsItsBreakingTypeAndNotItsKeepingOne()
        {
            foreach (string[] c in Cases)
            {
                var found = Run(c[0], c[1], c[2]);
                Assert.Equal(c[0] + " " + c[1] + ": " + c[3], c[0] + " " + c[1] + ": " + string.Join(", ", found));
            }
            // The assembly attributes of DE00021 belong in AssemblyInfo.cs: there they are kept.
            Assert.Empty(Run("DE00019", "Scopes=All", Code("    public class Widget { }\n"), "AssemblyInfo.cs"));
            Assert.Empty(Run("DE00021", "", "[assembly: System.CLSCompliant(true)]\n" + Code("    public class Widget { }\n"), "AssemblyInfo.cs"));
            Assert.Equal("Type Sample.Final is sealed and declares protected members.", Run("DE00002", "Scopes=All", Cases[1][2]).Single().Description.Trim());
        }

        private static System.Collections.Generic.List<RuleHarness.Violation> Run(string id, string settings, string source, string file = "Sample.cs")
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Design", true))
            {
                // The project holds the parsed file (AssemblyInfo.cs keeps DE00019).
                var files = new TalreLio.CodeObjectModel.Reflection.ProjectFileListDictionary();
                files.Add(file, RuleHarness.File(file), false);
                harness.Project.SetupGet(p => p.ProjectFiles).Returns(files);
                harness.Reference(typeof(object), typeof(void), typeof(int), typeof(byte), typeof(string), typeof(System.IDisposable), typeof(System.IntPtr), typeof(System.CLSCompliantAttribute), typeof(System.IO.StreamReader), typeof(bool), typeof(System.GC));
                return harness.Violations(harness.Rule(id, settings), file, source);
            }
        }
    }
}
