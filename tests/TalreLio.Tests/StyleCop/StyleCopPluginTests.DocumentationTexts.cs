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
        // A checked file's undocumented return value, property value and empty summary, each corrected through its
        // rule in the IDE's open document: the template fills them with the documentation rules' texts and keeps the
        // summary already written; the saved file compiles and a second analysis no longer reports them.
        [Fact]
        public void MissingDocumentationTextsOfACheckedFileAreFilledInTheOpenDocument()
        {
            IProjectFile file = Open("namespace A\n{\n    /// <summary>A shelf.</summary>\n    public class B\n    {\n"
                + "        /// <summary>Labels the shelf.</summary>\n        /// <param name=\"width\">The width.</param>\n"
                + "        public string Label(int width) { return \"B\"; }\n\n"
                + "        /// <summary>Gets the width.</summary>\n        public int Width { get { return 1; } }\n\n"
                + "        /// <summary>\n        /// </summary>\n        public void Clear() { }\n    }\n}\n");
            string[] ids = { "SA1615", "SA1609", "SA1606" };
            var rules = Analyze().Where(r => ids.Contains(r.ID)).ToList();
            Assert.Equal(ids, rules.Select(r => r.ID));
            var dte = OpenInIde(file);
            foreach (IRule rule in rules)
                Assert.True(rule.Correct(0), rule.ID);
            dte.Documents.SaveAll();

            string text = File.ReadAllText(file.FullName);
            var options = new CompilerParameters(new[] { "System.dll" }, Path.Combine(folder, "A.dll"));
            Assert.Empty(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, text).Errors.Cast<CompilerError>().Where(e => !e.IsWarning));
            Assert.Contains("        /// <summary>Labels the shelf.</summary>\n        /// <param name=\"width\">The width.</param>\n        /// <returns>", text);
            Assert.Contains("        /// <summary>Gets the width.</summary>\n        /// <value>The width.</value>\n", text);
            Assert.Contains("        /// <summary>Clears this instance.</summary>\n        public void Clear()", text);
            Assert.Empty(Analyze().Where(r => ids.Contains(r.ID)).Select(r => r.ID + " " + r.LineNumber));
        }
    }
}
