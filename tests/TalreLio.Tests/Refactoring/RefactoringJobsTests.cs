using System;
using System.Collections;
using System.IO;
using System.Linq;
using Moq;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Commands;
using TalreLio.Refactoring.Services;
using TalreLio.Tests.Rules;
using Xunit;

namespace TalreLio.Tests.Refactoring
{
    // A C# file parsed as a project file (RuleHarness), searched and resolved as the refactorings and the
    // analyser's corrections do (RefactoringWrapper), and edited in the Visual Studio stand-in (a DTE over files).
    [Collection("ServiceManager")]
    public partial class RefactoringJobsTests : IDisposable
    {
        private const string Source = "namespace Sample\n{\n    public class Helper\n    {\n        public int this[int i] { get { return i; } }\n    }\n\n"
            + "    public class Widget\n    {\n        private int count;\n\n        public int Size\n        {\n            get { return count; }\n            set { count = value; }\n        }\n\n"
            + "        public int Add(int step)\n        {\n            int total = count + step * 10;\n            Helper helper = new Helper();\n"
            + "            total = total + Twice(step) + helper[1];\n            count = total;\n            return Size;\n        }\n\n"
            + "        private int Twice(int x)\n        {\n            return x * 2;\n        }\n\n        private void Broken()\n        {\n            missing = 1;\n        }\n\n"
            + "        private int Pair()\n        {\n            return Put(2, 1) + Put(3, 4);\n        }\n\n        private int Put(int a, int b)\n        {\n            return a * b;\n        }\n    }\n}\n";

        private readonly RuleHarness harness = new RuleHarness("TalreLio.CodeItRight.Rules.Usage", true);
        private readonly IParserService parser;
        private readonly IProjectFile file;
        private readonly IClassInterface helper, widget;
        private readonly IMethod add;
        private VisualStudio.StandIn.StandInDte dte;
        private readonly OptimizeFor optimization;

        public RefactoringJobsTests()
        {
            ServiceManager.Services.AddService(new ExpressionEvaluatorService());
            parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // The speed setting (the program's choice for a large solution; the stored default "Performance" is
            // no member and reads as None): parsed bodies stay in memory, only the Memory option frees them.
            optimization = parser.Optimization;
            parser.Optimization = OptimizeFor.Speed;
            IProjectFile parsed;
            ICompilationUnit unit = harness.Parse("Widget.cs", Source, ProjectLanguage.CSharp, out parsed);
            file = parsed;
            helper = (IClassInterface)unit.TypesTable[0];
            widget = (IClassInterface)unit.TypesTable[1];
            add = Member(widget.Methods, "Add");
        }

        public void Dispose()
        {
            parser.Optimization = optimization; // the option is saved with the user's settings
            harness.Dispose();
        }

        private static IMethod Member(MethodCollection methods, string name)
        {
            return Enumerable.Range(0, methods.Count).Select(i => methods[i]).Single(m => m.Name == name);
        }

        // The identifier of that name on that line, with the expression holding it.
        private IIdentifier Find(string name, int line, out IExpression holder)
        {
            IProperty size = widget.Properties[0];
            var found = Enumerable.Range(0, widget.Methods.Count).SelectMany(m => Expressions(widget.Methods[m].Block.Statements))
                .Concat(Expressions(size.GetBlock.Statements)).Concat(Expressions(size.SetBlock.Statements))
                .SelectMany(e => Enumerable.Range(0, e.Identifiers.Count).Select(i => new { e, id = e.Identifiers[i] }))
                .First(x => x.id.Name == name && x.id.Region.StartLine == line);
            holder = found.e;
            return found.id;
        }

        private static System.Collections.Generic.IEnumerable<IExpression> Expressions(StatementCollection statements)
        {
            for (int i = 0; i < statements.Count; i++)
            {
                foreach (IExpression e in Enumerable.Range(0, statements[i].Expressions.Count).SelectMany(j => Tree(statements[i].Expressions[j])).Concat(Expressions(statements[i].Statements)))
                {
                    yield return e;
                }
            }
        }

        private static System.Collections.Generic.IEnumerable<IExpression> Tree(IExpression e)
        {
            return new[] { e }.Concat(Enumerable.Range(0, e.InnerExpressions.Count).SelectMany(i => Tree(e.InnerExpressions[i])));
        }

        private object Resolve(string name, int line)
        {
            IExpression holder;
            IIdentifier identifier = Find(name, line, out holder);
            return ((IExpressionEvaluatorService)ServiceManager.Services.GetService(typeof(IExpressionEvaluatorService))).ResolveIdentifierDefinition(identifier, holder);
        }

        private static int[] Lines(ProjectFileSortedRegionsDictionary found)
        {
            return Enumerable.Range(0, found.Count).SelectMany(f => Enumerable.Range(0, found[f].SortedRegions.Count).Select(r => found[f].SortedRegions[r].StartLine)).Distinct().OrderBy(l => l).ToArray();
        }

        private static int[] Lines(ProjectFileMemberRegionsListDictionary found)
        {
            return Enumerable.Range(0, found.Count).SelectMany(f => Enumerable.Range(0, found[f].MemberRegions.Count).SelectMany(m => Enumerable.Range(0, found[f].MemberRegions[m].Count).Select(r => found[f].MemberRegions[m][r].StartLine))).Distinct().OrderBy(l => l).ToArray();
        }

        [Fact]
        public void ResolveIdentifierDefinitionFindsTheDeclaration()
        {
            Assert.Same(((IRoutine)add).Variables[0], Resolve("total", 22));
            Assert.Same(widget.Fields[0], Resolve("count", 20));
            Assert.Same(Member(widget.Methods, "Twice"), Resolve("Twice", 22));
            Assert.Same(helper, Resolve("Helper", 21));
            Assert.Same(add.Parameters[0], Resolve("step", 22));
            // A name nothing declares gives the resolver's own result, no definition.
            Assert.Empty(Assert.IsType<ArrayList>(Resolve("missing", 34)));
        }

        [Fact]
        public void ANameOfTheOutermostTypeResolvesInATypeNestedTwoDeep()
        {
            IProjectFile nest;
            ICompilationUnit unit = harness.Parse("Nest.cs", "class Outer\n{\n    static int x;\n    class Mid\n    {\n        class Inner\n        {\n            int M() { return x; }\n        }\n    }\n}\n", ProjectLanguage.CSharp, out nest);
            var types = Enumerable.Range(0, unit.TypesTable.Count).Select(i => (IClassInterface)unit.TypesTable[i]).ToArray();
            IExpression use = Expressions(types.Single(t => t.Name == "Inner").Methods[0].Block.Statements).First(e => e.Identifiers.Count == 1 && e.Identifiers[0].Name == "x");
            var service = (IExpressionEvaluatorService)ServiceManager.Services.GetService(typeof(IExpressionEvaluatorService));
            Assert.Same(types.Single(t => t.Name == "Outer").Fields[0], service.ResolveIdentifierDefinition(use.Identifiers[0], use));
        }

        // A call with a plain argument does not resolve to the overload that takes that argument as out.
        [Fact]
        public void ACallResolvesToTheOverloadWithoutOutForAPlainArgument()
        {
            IProjectFile calls;
            ICompilationUnit unit = harness.Parse("Calls.cs", "class Calls\n{\n    int Run(int x) { return M(x, \"s\"); }\n    int M(out int a, string b) { a = 0; return 0; }\n    int M(int a, string b) { return a; }\n}\n", ProjectLanguage.CSharp, out calls);
            var type = (IClassInterface)unit.TypesTable[0];
            IExpression use = Expressions(type.Methods[0].Block.Statements).First(e => e.Identifiers.Count == 1 && e.Identifiers[0].Name == "M");
            var service = (IExpressionEvaluatorService)ServiceManager.Services.GetService(typeof(IExpressionEvaluatorService));
            Assert.Same(type.Methods[2], service.ResolveIdentifierDefinition(use.Identifiers[0], use));
        }

        // A member search asked to take in the overloads finds the call of the other overload as well.
        [Fact]
        public void AMemberSearchWithOverloadsFindsTheCallOfTheOtherOverload()
        {
            IProjectFile calls;
            ICompilationUnit unit = harness.Parse("Calls.cs", "class Calls\n{\n    int Run(int x) { return M(x, \"s\"); }\n    int M(out int a, string b) { a = 0; return 0; }\n    int M(int a, string b) { return a; }\n}\n", ProjectLanguage.CSharp, out calls);
            var type = (IClassInterface)unit.TypesTable[0];
            bool refOut;

            ProjectFileSortedRegionsDictionary found = RefactoringWrapper.RunSearchForMemberCommand(type.Methods[1], null, true, true, false, out refOut);

            Assert.Equal(new[] { 3, 4 }, Lines(found));
        }

        [Fact]
        public void FindReferencesListsEachUseOfAFieldAndOfAVariable()
        {
            var service = (IExpressionEvaluatorService)ServiceManager.Services.GetService(typeof(IExpressionEvaluatorService));
            ExpressionCollection fieldUses = service.FindReferences(widget.Fields[0]);
            ExpressionCollection variableUses = service.FindReferences((IReturnTypeContent)((IRoutine)add).Variables[0]);

            Assert.Equal(new[] { 14, 15, 20, 23 }, Enumerable.Range(0, fieldUses.Count).Select(i => fieldUses[i].Region.StartLine).OrderBy(l => l));
            // The initializer first, then each use.
            Assert.Equal(new[] { 20, 22, 22, 23 }, Enumerable.Range(0, variableUses.Count).Select(i => variableUses[i].Region.StartLine));
        }

        [Fact]
        public void SearchCommandsReturnWhatTheyName()
        {
            IMethod twice = Member(widget.Methods, "Twice");
            var type = new SearchForTypeCommand(file, helper, null);
            var method = new SearchForMethodCommand(twice, null);
            var indexer = new SearchForIndexerCommand(helper.Indexers[0], null);
            var local = new SearchForLocalVariableCommand((ILocalVariable)((IRoutine)add).Variables[0], null);
            var literals = new SearchForLiteralsCommand(file, add.Literals[0], null, true);
            var field = new SearchForIdentifiersCommand(file, widget.Fields[0], null);
            // Extracting "count = total;" needs total as a parameter.
            var inOut = new SearchForInOutParameterCommand(add, add.Block.Statements[3].Region, null);
            foreach (AbstractCommand command in new AbstractCommand[] { type, method, indexer, local, literals, field, inOut })
            {
                command.Run();
            }

            Assert.Equal(new[] { 3, 21 }, Lines(type.ProjectFileRegions));
            Assert.Equal(new[] { 22, 27 }, Lines(method.ProjectFileMemberRegions));
            Assert.Equal(new[] { 5, 22 }, Lines(indexer.ProjectFileMemberRegions));
            Assert.Equal(new[] { 20, 22, 23 }, Lines(local.ProjectFileRegions));
            Assert.Equal(new[] { 20 }, Lines(literals.ProjectFileSortedRegions));
            Assert.Equal(new[] { 10, 14, 15, 20, 23 }, Lines(field.ProjectFileSortedRegions));
            Assert.Equal("total", inOut.NewMethodParameters[0].Name);
            Assert.Equal(1, inOut.NewMethodParameters.Count);
        }

        // The file open in the Visual Studio stand-in, with the services a correction runs with in the IDE.
        private void OpenInIde()
        {
            string dir = Path.GetDirectoryName(file.FullName);
            System.IO.File.WriteAllText(Path.Combine(dir, "Sample.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\" />");
            System.IO.File.WriteAllText(Path.Combine(dir, "Sample.sln"), "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Sample\", \"Sample.csproj\", \"{3F2504E0-4F89-11D3-9A0C-0305E82C3301}\"\nEndProject\n");
            dte = new VisualStudio.StandIn.StandInDte();
            dte.Solution.Open(Path.Combine(dir, "Sample.sln"));
            dte.Documents.Open(file.FullName, "Text", false);
            ServiceManager.Services.AddService(new AmbienceAddInService(dte, null));
            var package = new Mock<ICustomServiceProvider>();
            package.Setup(p => p.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsRunningDocumentTable))).Returns(new Mock<Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable>().Object);
            ServiceManager.Services.AddService(new PackageService(package.Object));
            ServiceManager.Services.AddService(new OutputViewService(true));
            ServiceManager.Services.AddService(new Mock<IBackupService>().As<IService>().Object);
            ServiceManager.Services.AddService(new UndoContextService());
            var properties = new PropertyService(Path.Combine(dir, "properties.xml"));
            ServiceManager.Services.AddService(properties);
            // As under the program's unit testing: no task list entries.
            ((IPropertyService)properties).SetProperty("RunUnitTesting", "True");
        }

        [Theory]
        [InlineData("rename", "private int amount;|get { return amount; }|amount = total;|!count")]
        [InlineData("encapsulate field", "return count;|get { return Count; }|Count = total;|!count = total;")]
        [InlineData("move type", "namespace Sample.Tools|!namespace Sample\n")]
        [InlineData("move type to a new file", "!class Helper|using Sample.Tools;\nnamespace Sample\n|>using Sample;\nnamespace Sample.Tools|>public int this[int i]")]
        [InlineData("property to method", "int GetSize()|void SetSize(int value)|return GetSize();|!int Size")]
        [InlineData("extract method", "Store(total);|        private void Store(int total)\n        {\n            count = total;\n        }")]
        [InlineData("introduce constant", "Ten = 10;|step * Ten;|!* 10")]
        public void SaveCommandChangesTheFile(string refactoring, string expected)
        {
            OpenInIde();
            string newFile = Path.Combine(Path.GetDirectoryName(file.FullName), "Helper.cs");
            IField count = widget.Fields[0];
            IProperty size = widget.Properties[0];
            bool refOut;
            Hashtable table;
            AbstractCommand command = null;
            switch (refactoring)
            {
                case "rename":
                    var identifiers = new SearchForIdentifiersCommand(file, count, null);
                    identifiers.Run();
                    command = new SaveIdentifiersCommand(identifiers.ProjectFileSortedRegions, "amount");
                    break;
                case "encapsulate field":
                    IVirtualProperty property = parser.CreateVirtualProperty(file, widget, MemberModifiers.Public, count.ReturnType, "Count", 4);
                    command = new SaveEncapsulatedFieldCommand(count, property, true, RefactoringWrapper.RunSearchForMemberCommand(count, null, false, true, true, out refOut));
                    break;
                case "move type to a new file":
                    // The project holds the new file once the job has added it.
                    var added = new Mock<IProjectFile> { DefaultValue = DefaultValue.Mock };
                    added.SetupGet(f => f.FullName).Returns(newFile);
                    added.SetupGet(f => f.Key).Returns("Sample::" + newFile);
                    added.SetupGet(f => f.Project).Returns(file.Project);
                    added.Setup(f => f.GetText(It.IsAny<System.Text.StringBuilder>())).Callback<System.Text.StringBuilder>(sb => sb.Clear().Append(System.IO.File.ReadAllText(newFile)));
                    harness.Project.SetupGet(p => p.FileName).Returns(Path.Combine(Path.GetDirectoryName(newFile), "Sample.csproj"));
                    harness.Project.SetupGet(p => p.Imports).Returns(new CustomStringCollection()); // a C# project imports nothing
                    harness.Projects.Setup(p => p.AddProjectItemFromFile(file.Project, newFile, true)).Callback(() => harness.Projects.Setup(p => p.GetProjectFileByFileName(It.IsAny<string>(), newFile)).Returns(added.Object))
                        .Returns(() => new ProjectService().AddProjectItemFromFile(file.Project, newFile, true));
                    goto case "move type";
                case "move type":
                    ProjectFileSortedRegionsDictionary types = RefactoringWrapper.RunSearchForTypeCommand(file, helper, null, true, out table, false);
                    command = new SaveMoveTypeCommand(file, "Sample.Tools", refactoring == "move type" ? string.Empty : newFile, helper, types, table);
                    break;
                case "property to method":
                    var value = new ParameterCollection(1);
                    value.Add(parser.CreateVirtualParameter(null, size.ReturnType, 0, "value"));
                    IMethod get = parser.CreateVirtualMethod(file, null, widget, MemberModifiers.Public, size.ReturnType, "GetSize", size.DeclarationParameters);
                    IMethod set = parser.CreateVirtualMethod(file, null, widget, MemberModifiers.Public, parser.CreateVirtualReturnType("System.Void", new int[0], 0), "SetSize", value);
                    command = new SavePropertyToMethodCommand(get, set, size, RefactoringWrapper.RunSearchForMemberCommand(size, out table), table);
                    break;
                case "extract method":
                    command = ExtractStore();
                    break;
                case "introduce constant":
                    var literals = new SearchForLiteralsCommand(file, add.Literals[0], null, true);
                    literals.Run();
                    IConstant ten = parser.CreateVirtualConstant(file, MemberModifiers.Private, "Ten", add.Literals[0]);
                    command = new SaveIntroduceConstantCommand(literals.ProjectFileSortedRegions, ten, widget, file);
                    break;
            }

            command.Run();
            dte.Documents.SaveAll();

            // Parts marked > are in the new file.
            string text = System.IO.File.ReadAllText(file.FullName), moved = System.IO.File.Exists(newFile) ? System.IO.File.ReadAllText(newFile) : string.Empty;
            Assert.All(expected.Split('|'), part => Assert.True(part.StartsWith("!") ? !text.Contains(part.Substring(1)) : part.StartsWith(">") ? moved.Contains(part.Substring(1)) : text.Contains(part), part));
        }

        // Move type within its file, of the refactoring and of the rules (ITypeInfo.Move): neither the type's own
        // name where it stands now nor a nested type's member naming the type itself refuses the move.
        [Theory]
        [InlineData(false, "Node")]
        [InlineData(true, "Node")]
        [InlineData(true, "Outer")]
        public void MoveTypeInItsFileMovesANestedTypeThatNamesItself(bool rules, string name)
        {
            IProjectFile nest;
            ICompilationUnit unit = harness.Parse("Widget.cs", "namespace Sample\n{\n    public class Outer\n    {\n        public class Node\n        {\n            public Node Next;\n        }\n    }\n}\n", ProjectLanguage.CSharp, out nest);
            OpenInIde();
            var type = Enumerable.Range(0, unit.TypesTable.Count).Select(i => (IClassInterface)unit.TypesTable[i]).Single(t => t.Name == name);
            Hashtable table;
            if (rules)
            {
                TalreLio.CodeItRight.Sdk.CodeElementInfoFactory.GetTypeInfo(type).Move(null, "Sample.Tools");
            }
            else
            {
                new SaveMoveTypeCommand(nest, "Sample.Tools", string.Empty, type, RefactoringWrapper.RunSearchForTypeCommand(nest, type, null, true, out table, false), table).Run();
            }

            string text = Saved();
            Assert.True(text.Contains("namespace Sample.Tools"), text);
        }

        // The rules' Encapsulate Field (IFieldInfo.EncapsulateField) under a new name: the field's uses call the property.
        [Fact]
        public void EncapsulateFieldOfTheRulesRenamesTheUsesToTheProperty()
        {
            OpenInIde();
            harness.Project.SetupGet(p => p.CaseSensitive).Returns(true); // a C# project tells count and Count apart
            var count = (TalreLio.CodeItRight.Sdk.Core.Reflection.IFieldInfo)TalreLio.CodeItRight.Sdk.CodeElementInfoFactory.GetFieldInfo(widget.Fields[0]);
            count.EncapsulateField("count", "Count", TalreLio.CodeItRight.Sdk.Core.Reflection.MemberInfoModifiers.Public, false, true);

            string text = Saved();
            Assert.All(new[] { "get { return Count; }", "Count = total;" }, part => Assert.True(text.Contains(part), text));
            Assert.DoesNotContain("count = total;", text);
        }

        // Encapsulate Field of a middle declarator whose previous one ends on an earlier line: only "count, " goes.
        [Fact]
        public void EncapsulateFieldOfAMiddleDeclaratorKeepsItsNeighbours()
        {
            IProjectFile row;
            ICompilationUnit unit = harness.Parse("Widget.cs", "namespace Sample\n{\n    public class Row\n    {\n        public int first,\n            count, last;\n    }\n}\n", ProjectLanguage.CSharp, out row);
            OpenInIde();
            var type = (IClassInterface)unit.TypesTable[0];
            IField count = type.Fields[1];
            bool refOut;
            IVirtualProperty property = parser.CreateVirtualProperty(row, type, MemberModifiers.Public, count.ReturnType, "Count", 4);
            new SaveEncapsulatedFieldCommand(count, property, true, RefactoringWrapper.RunSearchForMemberCommand(count, null, false, true, true, out refOut)).Run();

            string text = Saved();
            Assert.True(text.Contains("public int first,\n            last;"), text);
        }

        // The rules' property to methods (IPropertyInfo.ConvertToMethods) on a read-only property (a struct's readonly one,
        // Widget.cs parsed anew with it): the Get method is neither readonly nor virtual.
        [Fact]
        public void ConvertToMethodsOfAReadOnlyPropertyGivesAPlainGetMethod()
        {
            IProjectFile shape;
            ICompilationUnit unit = harness.Parse("Widget.cs", "namespace Sample\n{\n    public struct Shape\n    {\n        public readonly int[] Items { get { return null; } }\n    }\n}\n", ProjectLanguage.CSharp, out shape);
            OpenInIde();
            var items = (TalreLio.CodeItRight.Sdk.Core.Reflection.IPropertyInfo)TalreLio.CodeItRight.Sdk.CodeElementInfoFactory.GetPropertyInfo(((IClassInterface)unit.TypesTable[0]).Properties[0]);
            items.ConvertToMethods();
            dte.Documents.SaveAll();

            string text = System.IO.File.ReadAllText(shape.FullName);
            Assert.True(text.Contains("public int[] GetItems()"), text);
        }

        // Extract method of "count = total;" (Add's fourth statement) into Store(total).
        private AbstractCommand ExtractStore()
        {
            IRegion selected = add.Block.Statements[3].Region;
            var inOut = new SearchForInOutParameterCommand(add, selected, null);
            inOut.Run();
            var parameters = new ParameterCollection();
            parameters.Add((IParameter)inOut.NewMethodParameters[0]);
            IMethod store = parser.CreateVirtualMethod(file, null, widget, MemberModifiers.Private, null, "Store", parameters);
            return new SaveExtractMethodCommand(add, store, selected, inOut.NewMethodVariables, inOut.NewParentMemberVariables, null, false, false);
        }

        [Fact]
        public void MethodToPropertyLeavesAClassThatParsesWithTheProperty()
        {
            OpenInIde();
            IMethod pair = Member(widget.Methods, "Pair");
            IVirtualProperty both = parser.CreateVirtualProperty(file, widget, MemberModifiers.Private, pair.ReturnType, "Both", 4);
            Hashtable identifiers;
            new SaveMethodToPropertyCommand(pair, both, RefactoringWrapper.RunSearchForMemberCommand(pair, out identifiers), new Hashtable(), identifiers).Run();
            dte.Documents.SaveAll();

            string text = System.IO.File.ReadAllText(file.FullName);
            IProjectFile saved;
            ICompilationUnit unit = harness.Parse("Widget.cs", text, ProjectLanguage.CSharp, out saved);
            var type = (IClassInterface)unit.TypesTable[1];
            Assert.False(unit.ErrorsDuringCompile, text);
            Assert.Equal(new[] { "Size", "Both" }, Enumerable.Range(0, type.Properties.Count).Select(i => type.Properties[i].Name));
            Assert.DoesNotContain("Pair", Enumerable.Range(0, type.Methods.Count).Select(i => type.Methods[i].Name));
            Assert.Contains("return Put(2, 1) + Put(3, 4);", text);
        }

        // A void method of one parameter becomes a setter: its body reads value for the parameter.
        [Fact]
        public void MethodToPropertyWritesValueForTheParameterOfASetter()
        {
            IProjectFile box;
            ICompilationUnit unit = harness.Parse("Widget.cs", "namespace Sample\n{\n    public class Box\n    {\n        private int count;\n\n        public void Store(int total)\n        {\n            count = total;\n        }\n    }\n}\n", ProjectLanguage.CSharp, out box);
            OpenInIde();
            var type = (IClassInterface)unit.TypesTable[0];
            IMethod store = type.Methods[0];
            IVirtualProperty stored = parser.CreateVirtualProperty(box, type, MemberModifiers.Public, store.Parameters[0].ReturnType, "Stored", 2);
            Hashtable identifiers;
            new SaveMethodToPropertyCommand(store, stored, RefactoringWrapper.RunSearchForMemberCommand(store, out identifiers), new Hashtable(), identifiers).Run();

            string text = Saved();
            Assert.True(text.Contains("count = value;"), text);
        }
    }
}
