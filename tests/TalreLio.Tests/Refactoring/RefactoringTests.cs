using System;
using System.Linq;
using Moq;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Commands;
using ActiproSoftware.SyntaxEditor;
using Xunit;

namespace TalreLio.Tests.Refactoring
{
    // The literal search's case rule and the editor preview of a rename, on code model objects given
    // as mocks (RefactoringJobsTests runs the jobs on a parsed file).
    public class RefactoringTests : IDisposable
    {
        public RefactoringTests()
        {
            ServiceManager.Services.AddService(new HandledExceptionService());
        }

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
        }

        private static IRegion Region(int line)
        {
            Mock<IRegion> region = new Mock<IRegion>();
            region.SetupGet(r => r.StartLine).Returns(line);
            region.Setup(r => r.CompareTo(It.IsAny<object>())).Returns((object o) => line - ((IRegion)o).StartLine);
            return region.Object;
        }

        private static IRegion Region(int line, int startColumn, int endColumn)
        {
            Mock<IRegion> region = new Mock<IRegion>();
            region.SetupAllProperties();
            region.Object.StartLine = region.Object.EndLine = line;
            region.Object.StartColumn = startColumn;
            region.Object.EndColumn = endColumn;
            region.Setup(r => r.CompareTo(It.IsAny<object>())).Returns((object o) => region.Object.StartColumn - ((IRegion)o).StartColumn);
            region.Setup(r => r.Clone()).Returns(() => Region(line, region.Object.StartColumn, region.Object.EndColumn));
            return region.Object;
        }

        private static IProjectFile File(bool caseSensitive)
        {
            Mock<IProject> project = new Mock<IProject>();
            project.SetupGet(p => p.CaseSensitive).Returns(caseSensitive);
            Mock<IProjectFile> file = new Mock<IProjectFile>();
            file.SetupGet(f => f.Project).Returns(project.Object);
            file.SetupGet(f => f.FullName).Returns("Sample.cs");
            return file.Object;
        }

        private static ILiteral Literal(string value, int line, IMember parent)
        {
            Mock<ILiteral> literal = new Mock<ILiteral>();
            literal.SetupGet(l => l.Value).Returns(value);
            literal.SetupGet(l => l.Region).Returns(Region(line));
            literal.SetupGet(l => l.Parent).Returns(parent);
            return literal.Object;
        }

        // class C { string F = "abc"; void M() { Use("abc"); Use("ABC"); Use("xyz"); } }
        private static ILiteral SearchedLiteralIn(bool caseSensitive, out IProjectFile projectFile)
        {
            projectFile = File(caseSensitive);
            Mock<IClassInterface> type = new Mock<IClassInterface>();
            Mock<IField> field = new Mock<IField>();
            Mock<IMethod> method = new Mock<IMethod>();
            foreach (Mock<IMember> member in new Mock<IMember>[] { field.As<IMember>(), method.As<IMember>() })
            {
                member.SetupGet(m => m.Parent).Returns(type.Object);
                member.SetupGet(m => m.ProjectFile).Returns(projectFile);
            }

            LiteralCollection fieldLiterals = new LiteralCollection();
            fieldLiterals.Add(Literal("abc", 1, field.Object));
            LiteralCollection methodLiterals = new LiteralCollection();
            ILiteral searched = Literal("abc", 2, method.Object);
            methodLiterals.Add(searched);
            methodLiterals.Add(Literal("ABC", 3, method.Object));
            methodLiterals.Add(Literal("xyz", 4, method.Object));
            field.SetupGet(f => f.Literals).Returns(fieldLiterals);
            method.SetupGet(m => m.Literals).Returns(methodLiterals);

            FieldCollection fields = new FieldCollection();
            fields.Add(field.Object);
            MethodCollection methods = new MethodCollection();
            methods.Add(method.Object);
            type.SetupGet(t => t.Fields).Returns(fields);
            type.SetupGet(t => t.Methods).Returns(methods);
            type.SetupGet(t => t.Constants).Returns(new ConstantCollection());
            type.SetupGet(t => t.Properties).Returns(new PropertyCollection());
            type.SetupGet(t => t.Operators).Returns(new OperatorCollection());
            type.SetupGet(t => t.Events).Returns(new EventCollection());
            type.SetupGet(t => t.Indexers).Returns(new IndexerCollection());
            return searched;
        }

        private static int[] FoundLines(bool caseSensitive)
        {
            IProjectFile projectFile;
            ILiteral searched = SearchedLiteralIn(caseSensitive, out projectFile);
            SearchForLiteralsCommand command = new SearchForLiteralsCommand(projectFile, searched, null, true);
            command.Run();

            RegionCollection regions = command.ProjectFileSortedRegions["Sample.cs"].SortedRegions;
            int[] lines = new int[regions.Count];
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = regions[i].StartLine;
            }
            Array.Sort(lines);
            return lines;
        }

        [Fact]
        public void SearchForLiteralsFindsEveryEqualLiteralOfTheType()
        {
            Assert.Equal(new[] { 1, 2 }, FoundLines(true));
        }

        [Fact]
        public void SearchForLiteralsIgnoresCaseInACaseInsensitiveProject()
        {
            Assert.Equal(new[] { 1, 2, 3 }, FoundLines(false));
        }

        [Fact]
        public void RenameIdentifiersChangesEveryUseInTheEditorDocument()
        {
            IProjectFile projectFile = File(true);
            RegionCollection regions = new RegionCollection();
            regions.Add(Region(1, 1, 4));
            regions.Add(Region(1, 7, 10));
            ProjectFileSortedRegionsDictionary found = new ProjectFileSortedRegionsDictionary();
            found.Add("Sample.cs", new ProjectFileSortedRegions(projectFile, regions));
            SyntaxEditor editor = new SyntaxEditor();
            editor.Document.Text = "abc = abc + 1;";

            // The preview shows the same regions highlighted; they follow the renamed text.
            RegionListDictionary highlighted = new RegionListDictionary();
            highlighted.AddRange(regions);

            new SaveIdentifiersCommand(found, "total").RunForPreview(editor.Document, projectFile, highlighted);

            Assert.Equal("total = total + 1;", editor.Document.Text);
        }

        // Inside B.X.N (derived from B) the name X.N is that class itself, which the search finds through the base B after
        // the namespace's X.N: the current type then stands alone as the definition.
        [Fact]
        public void ATypeNameOfTheCurrentTypeResolvesToItAloneAfterOtherCandidates()
        {
            using (var harness = new TalreLio.Tests.Rules.RuleHarness("TalreLio.CodeItRight.Rules.Usage", true))
            {
                IProjectFile parsed;
                ICompilationUnit unit = harness.Parse("Nested.cs", "namespace X\n{\n    class N\n    {\n    }\n}\n\nnamespace Sample\n{\n    class B\n    {\n        class X\n        {\n            class N : B\n            {\n                X.N next;\n            }\n        }\n    }\n}\n", ProjectLanguage.CSharp, out parsed);
                IClassInterface nested = Enumerable.Range(0, unit.TypesTable.Count).Select(i => (IClassInterface)unit.TypesTable[i]).Single(t => t.Name == "B").InnerClasses[0].InnerClasses[0];
                IIdentifier name = nested.Fields[0].ReturnType.DeclarationIdentifiers[1];
                RefactoringWrapper.ResolveTypeIdentifier(name, nested.TypeDeclarations[parsed.FullName].NamespaceDeclaration, nested, nested);
                ClassBaseCollection found = (ClassBaseCollection)name.Definition;
                Assert.Equal(1, found.Count);
                Assert.Same(nested, found[0]);
            }
        }
    }
}
