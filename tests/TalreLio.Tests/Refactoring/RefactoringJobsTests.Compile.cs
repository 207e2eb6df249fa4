using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Xunit;

namespace TalreLio.Tests.Refactoring
{
    public partial class RefactoringJobsTests
    {
        // Extract method in a file without "using System;": the new method's parameter is written with the language's
        // keyword (int), so the saved file compiles as before (its one error is the source's own undeclared "missing").
        [Fact]
        public void ExtractMethodLeavesAFileThatCompilesWithoutUsingSystem()
        {
            OpenInIde();
            ExtractStore().Run();
            dte.Documents.SaveAll();

            string text = File.ReadAllText(file.FullName);
            var options = new CompilerParameters(new[] { "System.dll" }, Path.Combine(Path.GetDirectoryName(file.FullName), "Widget.dll"));
            CompilerResults result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, text);
            Assert.Contains("private void Store(int total)", text);
            Assert.Contains("missing", Assert.Single(result.Errors.Cast<CompilerError>().Where(e => !e.IsWarning)).ErrorText);
        }
    }
}
