using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.StyleCop
{
    public partial class StyleCopPluginTests
    {
        // A checked file's spacing violations, each on a line of its own, corrected through their rules in the IDE's
        // open document at the columns the checker gives: the saved file compiles and a second analysis no longer
        // reports them.
        [Fact]
        public void SpacingViolationsOfACheckedFileAreCorrectedInTheOpenDocument()
        {
            IProjectFile file = Open("namespace A\n{\n    public class B\n    {\n        public int Twice(int x)\n        {\n"
                + "            int y = x ;\n"
                + "            //twice the value\n"
                + "            int[] values = new int[] {x, x };\n"
                + "            y = values[0] +values[1];\n"
                + "            y = Twice(y );\n"
                + "            int  z = y;\n"
                + "            return z;\n        }\n    }\n}\n");
            string[] ids = { "SA1002", "SA1005", "SA1012", "SA1003", "SA1009", "SA1025" };
            var rules = Analyze().Where(r => ids.Contains(r.ID)).ToList();
            Assert.Equal(ids, rules.Select(r => r.ID));
            var dte = OpenInIde(file);
            foreach (IRule rule in rules)
                Assert.True(rule.Correct(0), rule.ID);
            dte.Documents.SaveAll();

            string text = File.ReadAllText(file.FullName);
            var options = new CompilerParameters(new[] { "System.dll" }, Path.Combine(folder, "A.dll"));
            Assert.Empty(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, text).Errors.Cast<CompilerError>().Where(e => !e.IsWarning));
            Assert.Contains("            int[] values = new int[] { x, x };\n            y = values[0] + values[1];\n", text);
            Assert.Empty(Analyze().Where(r => ids.Contains(r.ID)).Select(r => r.ID + " " + r.LineNumber));
        }
    }
}
