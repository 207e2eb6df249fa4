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
    public class RefactoringJobsTests : IDisposable
    {
        private const string Source = "namespace Sample\n{\n    public class Helper\n    {\n        public int this[int i] { get { return i; } }\n    }\n\n"
            + "    public class Widget\n    {\n        private int count;\n\n        public int Size\n        {\n            get { return count; }\n            set { count = value; }\n        }\n\n"
            + "        public int Add(int step)\n        {\n            int total = count + step * 10;\n            Helper helper = new Helper();\n"
            + "            total = total + Twice(step) + helper[1];\n            count = total;\n            return Size;\n        }\n\n"
            + "        private int Twice(int x)\n        {\n            return x * 2;\n        }\n\n        private void Broken()\n        {\n            missing = 1;\n        }\n    }\n}\n";

        private readonly RuleHarness harness = new RuleHarness("TalreLio.CodeItRight.Rules.Usage", true);
        private readonly IParserService parser;
        private readonly IProjectFile file;
        private readonly IClassInterface helper, widget;
        private readonly IMethod add;
        private VisualStudio.StandIn.StandInDte dte;

        public RefactoringJobsTests()
        {
            ServiceManager.Services.AddService(new ExpressionEvaluatorService());
            parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // The parsed bodies stay in memory (the performance option); the searches free the others.
            parser.Optimization = OptimizeFor.Memory;
            IProjectFile parsed;
            ICompilationUnit unit = harness.Parse("Widget.cs", Source, ProjectLanguage.CSharp, out parsed);
            file = parsed;
            helper = (IClassInterface)unit.TypesTable[0];
            widget = (IClassInterface)unit.TypesTable[1];
            add = Member(widget.Methods, "Add");
        }

        public void Dispose()
        {
            harness.Dispose();
        }

        private static T Member<T>(T[] members, string name) where T : IClassContent
        {
            return members.Single(m => m.Name == name);
        }

        private static IMethod Member(MethodCollection methods, string name)
        {
            return Member(Enumerable.Range(0, methods.Count).Select(i => methods[i]).ToArray(), name);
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
            // A name nothing declares gives the resolver's own result, no definition.
            Assert.Empty(Assert.IsType<ArrayList>(Resolve("missing", 34)));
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
            Assert.Equal(new[] { 5 }, Lines(indexer.ProjectFileMemberRegions));
            Assert.Equal(new[] { 20, 22, 23 }, Lines(local.ProjectFileRegions));
            Assert.Equal(new[] { 20 }, Lines(literals.ProjectFileSortedRegions));
            Assert.Equal(new[] { 10, 14, 15, 20, 23 }, Lines(field.ProjectFileSortedRegions));
            Assert.Equal("total", inOut.NewMethodParameters[0].Name);
            Assert.Equal(1, inOut.NewMethodParameters.Count);
        }
    }
}
