using System.Collections;
using System.IO;
using Moq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;
using Sdk = TalreLio.CodeItRight.Sdk.Commands;

namespace TalreLio.Tests.Refactoring
{
    // The rule SDK's own save commands (the corrections rules run through the info wrappers) on the file open in the IDE stand-in.
    public partial class RefactoringJobsTests
    {
        private string Saved()
        {
            dte.Documents.SaveAll();
            return File.ReadAllText(file.FullName);
        }

        // Two overloads with the same parameter count and modifiers, neither an explicit interface implementation.
        [Fact]
        public void GetMethodFindsTheOverloadItDescribes()
        {
            IProjectFile overloads;
            ICompilationUnit unit = harness.Parse("Overloads.cs", "namespace Sample\n{\n    public class Pair\n    {\n        public void Put(int a)\n        {\n        }\n\n"
                + "        public void Put(string a)\n        {\n        }\n    }\n}\n", ProjectLanguage.CSharp, out overloads);
            MethodCollection methods = ((IClassInterface)unit.TypesTable[0]).Methods;

            Assert.Same(methods[1], CodeElementFactory.GetMethod(CodeElementInfoFactory.GetMethodInfo(methods[1])));
        }

        [Fact]
        public void AddCommentsSwapsAnIndentedMarkerOfTheOtherLanguage()
        {
            OpenInIde();
            using (var command = new Sdk.SaveAddCommentsCommand(Member(widget.Methods, "Twice"), file, "    ''' <summary>Doubles x.</summary>", null, true))
            {
                command.Run();
            }

            string text = Saved();
            Assert.Contains("/// <summary>Doubles x.</summary>", text);
            Assert.DoesNotContain("'''", text);
        }

        // InsertCodeBlockAfter (the globalization rules' correction) on the expression "Twice" of "Twice(step)".
        [Fact]
        public void AddExpressionCodeAfterInsertsBehindTheExpression()
        {
            OpenInIde();
            IExpression holder;
            Find("Twice", 22, out holder);
            using (var command = new Sdk.SaveAddExpressionCodeCommand(holder, " /* after */", true, false))
            {
                command.Run();
            }

            Assert.Contains("Twice /* after */(step)", Saved());
        }

        // A StyleCop header whose copyright tag opens on the file's first line is replaced, not added again.
        [Fact]
        public void StyleCopFileHeaderReplacesTheExistingHeader()
        {
            string header = "// <copyright file=\"Widget.cs\" company=\"Old\">\n// Old.\n// </copyright>\n";
            IProjectFile parsed;
            harness.Parse("Widget.cs", header + Source, ProjectLanguage.CSharp, out parsed);
            OpenInIde();
            using (var command = new Sdk.SaveAddFileHeaderCommand(parsed, "<copyright file=\"Widget.cs\" company=\"New\">\nNew.\n</copyright>", true))
            {
                command.Run();
            }

            string text = Saved();
            Assert.Contains("company=\"New\"", text);
            Assert.DoesNotContain("company=\"Old\"", text);
        }

        // InsertCodeBlockBeforeStatement of a property (PropertyBaseInfo) on its setter's statement.
        [Fact]
        public void AddMemberCodeInsertsIntoAProperty()
        {
            OpenInIde();
            IProperty size = widget.Properties[0];
            using (var command = new Sdk.SaveAddMemberCodeCommand(size, "count = 0; ", null, size.SetBlock.Statements[0], null, false, false, false))
            {
                command.Run();
            }

            Assert.Contains("count = 0; count = value;", Saved());
        }

        // The project's root namespace "Sam" is the start of "Sample.Tools" but no namespace of it.
        [Fact]
        public void MoveTypeKeepsANamespaceThatOnlyBeginsWithTheRootNamespace()
        {
            OpenInIde();
            harness.Project.SetupGet(p => p.RootNamespace).Returns("Sam");
            Hashtable table;
            ProjectFileSortedRegionsDictionary types = RefactoringWrapper.RunSearchForTypeCommand(file, helper, null, true, out table, false);
            using (var command = new Sdk.SaveMoveTypeCommand(file, "Sample.Tools", string.Empty, helper, types, table))
            {
                command.Run();
            }

            string text = Saved();
            Assert.Contains("namespace Sample.Tools", text);
            Assert.DoesNotContain("namespace ple.Tools", text);
        }

        // Moved to a new file that the project never lists (adding it gives no item): the job stops waiting for the file,
        // which holds the type. Past 30 lookups of the file the lookup throws, so a job that waits on ends the test.
        [Fact]
        public void MoveTypeToANewFileStopsWaitingForAFileTheProjectNeverLists()
        {
            OpenInIde();
            string newFile = Path.Combine(Path.GetDirectoryName(file.FullName), "Helper.cs");
            harness.Project.SetupGet(p => p.Imports).Returns(new CustomStringCollection()); // a C# project imports nothing
            int lookups = 0;
            harness.Projects.Setup(p => p.GetProjectFileByFileName(It.IsAny<string>(), newFile)).Returns(() => ++lookups <= 30 ? null : throw new System.TimeoutException("still waiting for the new file"));
            Hashtable table;
            ProjectFileSortedRegionsDictionary types = RefactoringWrapper.RunSearchForTypeCommand(file, helper, null, true, out table, false);
            using (var command = new Sdk.SaveMoveTypeCommand(file, "Sample.Tools", newFile, helper, types, table))
            {
                command.Run();
            }

            Assert.Contains("class Helper", File.ReadAllText(newFile));
        }
    }
}
