using System.IO;
using System.Linq;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.StyleCop
{
    public partial class StyleCopPluginTests
    {
        // The one violation of the rule a checked file gives, corrected in the IDE's open document; the saved file's lines.
        private string[] CorrectChecked(string source, string id)
        {
            IProjectFile file = Open(source);
            IRule rule = Analyze().Single(r => r.ID == id);
            var dte = OpenInIde(file);
            Assert.True(rule.Correct(0), id);
            dte.Documents.SaveAll();
            return File.ReadAllLines(file.FullName);
        }

        // SA1504 on a one-line get accessor beside a multi-line set accessor: the get accessor's brackets and body
        // each go on a line of their own, and a second analysis no longer reports it.
        [Fact]
        public void AOneLineAccessorIsExpandedOverLinesOfItsOwn()
        {
            string[] lines = CorrectChecked("namespace A\n{\n    public class B\n    {\n        private int f;\n\n        public int F\n        {\n"
                + "            get { return f; }\n            set\n            {\n                f = value;\n            }\n        }\n    }\n}\n", "SA1504");
            Assert.Equal(new[] { "            get", "            {", "                return f;", "            }", "            set" }, lines.Skip(8).Take(5).Select(l => l.TrimEnd()));
            Assert.DoesNotContain(Analyze(), r => r.ID == "SA1504");
        }

        // SA1108 on a comment in a set accessor beside a get accessor, whose statement the correction does not find:
        // the correction fails and the comment stays where it was.
        [Fact]
        public void AnEmbeddedCommentWhoseStatementIsNotFoundStaysInTheFile()
        {
            IProjectFile file = Open("namespace A\n{\n    public class B\n    {\n        private int f;\n\n        public int F\n        {\n"
                + "            get\n            {\n                return f;\n            }\n\n            set\n            {\n"
                + "                if (value > 0) // positive\n                {\n                    f = value;\n                }\n            }\n        }\n    }\n}\n");
            IRule rule = Analyze().Single(r => r.ID == "SA1108");
            var dte = OpenInIde(file);
            Assert.Throws<TalreLio.CodeItRight.Sdk.Core.Exceptions.CirCorrectException>(() => rule.Correct(0));
            dte.Documents.SaveAll();
            Assert.Equal("                if (value > 0) // positive", File.ReadAllLines(file.FullName)[15]);
        }

        // SA1108 on a comment after an if statement's condition: the comment goes on a line of its own above the
        // statement, indented as it is.
        [Fact]
        public void AnEmbeddedCommentIsMovedAboveItsStatement()
        {
            string[] lines = CorrectChecked("namespace A\n{\n    public class B\n    {\n        public void M(bool x)\n        {\n"
                + "            if (x) // why\n            {\n                M(x);\n            }\n        }\n    }\n}\n", "SA1108");
            Assert.Equal(new[] { "            // why", "            if (x)", "            {" }, lines.Skip(6).Take(3).Select(l => l.TrimEnd()));
        }

        // SA1116 on a declaration whose first parameter is on the line of its opening parenthesis: the parameter goes
        // on the next line, a level deeper than the declaration, and a second analysis no longer reports it.
        [Fact]
        public void TheFirstOfSplitParametersIsMovedToTheLineAfterTheDeclaration()
        {
            string[] lines = CorrectChecked("namespace A\n{\n    public class B\n    {\n        public void M(int a,\n            int b)\n        {\n        }\n    }\n}\n", "SA1116");
            Assert.Equal(new[] { "        public void M(", "            int a,", "            int b)", "        {" }, lines.Skip(4).Take(4));
            Assert.DoesNotContain(Analyze(), r => r.ID == "SA1116");
        }
    }
}
