using System.IO;
using TalreLio.GhostDoc;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // Document File (8201) behind its gate on a class with a constructor: the shipped constructor template names the
        // constructor by its type (its metadata name is .ctor).
        [Fact]
        public void DocumentFileNamesTheConstructorByItsType()
        {
            File.WriteAllText(Path.Combine(dir, "Calc.cs"), "namespace Demo\n{\n    public class Calc\n    {\n        public Calc(int start)\n        {\n        }\n    }\n}\n");
            object selection, command = BehindGate(8201, 5, out selection);
            Assert.True((bool)Call(command, null, "GetObjectUnderCursor", false, null));
            Call(command, null, "ExecuteWithoutCodeDOM", selection, UnderCursor(), CodeLanguage.CSharp);
            Assert.Contains("        /// <summary>The Calc constructor.</summary>\n        /// <param name=\"start\">The start.</param>\n        public Calc(int start)", Saved());
        }
    }
}
