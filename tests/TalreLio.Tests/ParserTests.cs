using System.IO;
using System.Linq;
using System.Text;
using Moq;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Parser.Services;
using Xunit;

namespace TalreLio.Tests
{
    // Each language's file goes through ParserService.ParseFile, as the solution loader hands files
    // to it, and the compilation unit that comes back is checked against the source.
    [Collection("ServiceManager")]
    public class ParserTests : System.IDisposable
    {
        private readonly ParserService service;
        private readonly System.Collections.Generic.List<string> logged = new System.Collections.Generic.List<string>();

        public ParserTests()
        {
            var log = new Mock<IHandledExceptionService>();
            log.Setup(l => l.LogExceptionHandler(It.IsAny<string>())).Callback<string>(logged.Add);
            log.Setup(l => l.LogExceptionHandler(It.IsAny<System.Exception>())).Callback<System.Exception>(e => logged.Add(e.Message));
            ServiceManager.Services.AddService(log.As<IService>().Object);
            var projects = new Mock<IProjectService>();
            projects.SetupGet(p => p.AspNetSupportedExtensions).Returns(new System.Collections.Hashtable { { ".aspx", null } });
            projects.SetupGet(p => p.JavascriptSupportedExtensions).Returns(new System.Collections.Hashtable { { ".js", null } });
            projects.SetupGet(p => p.TypeScriptSupportedExtensions).Returns(new System.Collections.Hashtable { { ".ts", null } });
            ServiceManager.Services.AddService(projects.As<IService>().Object);
            service = new ParserService();
            ServiceManager.Services.AddService(service);
            ServiceManager.Services.InitializeServices();
        }

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
        }

        private static IProjectFile File(string name, string text)
        {
            var project = new Mock<IProject> { DefaultValue = DefaultValue.Mock };
            project.SetupGet(p => p.Name).Returns("Sample");
            project.SetupGet(p => p.RootNamespace).Returns(string.Empty);
            project.SetupGet(p => p.Language).Returns(ProjectLanguage.CSharp);
            var file = new Mock<IProjectFile> { DefaultValue = DefaultValue.Mock };
            file.SetupAllProperties();
            file.SetupProperty(f => f.FullName, Path.Combine(Path.GetTempPath(), name));
            file.SetupGet(f => f.Key).Returns(name);
            file.SetupGet(f => f.Name).Returns(name);
            file.SetupProperty(f => f.Project, project.Object);
            file.Setup(f => f.GetText()).Returns(text);
            file.Setup(f => f.GetText(It.IsAny<StringBuilder>())).Callback<StringBuilder>(sb => { sb.Length = 0; sb.Append(text); });
            return file.Object;
        }

        // The model's collections index by position but do not enumerate.
        private static T[] Items<T>(object collection)
        {
            System.Type type = collection.GetType();
            int count = (int)type.GetProperty("Count").GetValue(collection, null);
            var item = type.GetProperties().First(p => p.Name == "Item" && p.GetIndexParameters().Single().ParameterType == typeof(int));
            return Enumerable.Range(0, count).Select(i => (T)item.GetValue(collection, new object[] { i })).ToArray();
        }

        private static string Data(string name)
        {
            return System.IO.File.ReadAllText(Path.Combine("Data", "Parsers", name));
        }

        [Fact]
        public void CSharpFileGivesItsTypesAndMembers()
        {
            ICompilationUnit unit = service.ParseFile(File("Widget.cs", Data("Widget.cs.txt"))).CompilationUnit;

            var widget = (IClassInterface)Items<IClassBase>(unit.TypesTable).Single(t => t.FullyQualifiedName == "Sample.Widget");
            Assert.True(widget.IsPublic);
            Assert.Equal("count", Items<IField>(widget.Fields).Single().Name);
            Assert.Equal("Name", Items<IProperty>(widget.Properties).Single().Name);
            IMethod get = Items<IMethod>(widget.Methods).Single();
            Assert.Equal("Get`1", get.Name);
            Assert.Equal("T", Items<IClassBase>(get.TypeParameters).Single().Name);
            Assert.Equal("value", Items<IParameter>(get.Parameters).Single().Name);
            Assert.Contains(Items<IClassBase>(unit.TypesTable), t => t.FullyQualifiedName == "Sample.Color");
            Assert.Equal("Fields", Items<IPPRegion>(unit.PPRegions).Single().Name);
            Assert.NotEqual(0, unit.MiscComments.Count);
        }

        // The kinds of an expression tree, parent before children.
        private static System.Collections.Generic.IEnumerable<ExpressionType> Kinds(IExpression e)
        {
            return new[] { e.ExpressionType }.Concat(Items<IExpression>(e.InnerExpressions).SelectMany(Kinds));
        }

        [Fact]
        public void CSharpExpressionsGetTheKindsTheRulesRead()
        {
            string source = "class A\n{\n    async void M(A b, object o)\n    {\n        b.Run(1);\n        var c = new A();\n"
                + "        bool e = b == c;\n        var t = (A)o;\n        var n = b.All[0] ?? typeof(A);\n        var k = checked(1 + 2);\n        await b.Wait();\n    }\n}\n";
            ICompilationUnit unit = service.ParseFile(File("A.cs", source)).CompilationUnit;

            IMethod m = Items<IMethod>(Items<IClassInterface>(unit.TypesTable).Single().Methods).Single();
            var trees = Items<IStatement>(((IBlockContent)m.Block).Statements).Where(s => s.Expressions != null && s.Expressions.Count > 0).Select(s => Kinds(s.Expressions[0]).ToArray()).ToArray();
            ExpressionType E = ExpressionType.Expression, U = ExpressionType.Unary, P = ExpressionType.Primary, N = ExpressionType.SimpleName;
            // b.Run(1): an expression statement as any other (and as Visual Basic builds it); the call wraps
            // its target, the member access Run of b, and its argument list.
            Assert.Equal(new[] { E, U, P, ExpressionType.Invocation, P, ExpressionType.MemberAccess, P, N, ExpressionType.ArgumentList, ExpressionType.Argument, E, U, P, ExpressionType.Literal }, trees[0]);
            Assert.Equal(new[] { E, U, P, ExpressionType.Creation, ExpressionType.ArgumentList }, trees[1]);
            Assert.Equal(new[] { E, ExpressionType.Equality, U, P, N, ExpressionType.Unknown, U, P, N }, trees[2]);
            Assert.Equal(new[] { E, U, ExpressionType.Cast, U, P, N }, trees[3]);
            Assert.Equal(ExpressionType.ElementAccess, trees[4][3]);
            Assert.Contains(ExpressionType.Typeof, trees[4]);
            Assert.Equal(new[] { E, U, P, ExpressionType.Checked, U, P, ExpressionType.Literal, U, P, ExpressionType.Literal }, trees[5]);
            Assert.Equal(new[] { ExpressionType.Await, U, P, ExpressionType.Invocation }, trees[6].Take(4).ToArray());
        }

        [Fact]
        public void VisualBasicFileGivesItsTypesAndMembers()
        {
            ICompilationUnit unit = service.ParseFile(File("Gadget.vb", Data("Gadget.vb.txt"))).CompilationUnit;

            var gadget = (IClassInterface)Items<IClassBase>(unit.TypesTable).Single(t => t.FullyQualifiedName == "Sample.Gadget");
            Assert.Equal("total", Items<IField>(gadget.Fields).Single().Name);
            Assert.Equal("Label", Items<IProperty>(gadget.Properties).Single().Name);
            IMethod add = Items<IMethod>(gadget.Methods).Single();
            Assert.Equal("Add", add.Name);
            Assert.True(add.IsPublic);
            Assert.Equal("amount", Items<IParameter>(add.Parameters).Single().Name);
        }

        // A Visual Basic initializer: the one expression of the single variable the statement declares.
        private static IExpression Initializer(IStatement statement)
        {
            return ((IInitExpression)Items<object>(statement.Variables).Single()).InitExpression;
        }

        [Fact]
        public void VisualBasicBangAfterACallAndXmlEmbeddedExpressionOnItsOwnLineParseWithoutErrors()
        {
            string source = "Class B\n    Sub M(rows As Object, i As Integer, x As Integer)\n        Dim v = rows(i)!Name\n"
                + "        Dim d = <a><%= x\n %></a>\n        Dim k = 1\n    End Sub\nEnd Class\n";
            ICompilationUnit unit = service.ParseFile(File("B.vb", source)).CompilationUnit;

            Assert.Empty(logged);
            IMethod m = Items<IMethod>(Items<IClassInterface>(unit.TypesTable).Single().Methods).Single();
            IStatement[] statements = Items<IStatement>(((IBlockContent)m.Block).Statements);
            Assert.Equal(3, statements.Length);
            // rows(i)!Name: the bang's key belongs to the call, not to its argument i.
            Assert.Equal("Name", Items<IIdentifier>(Initializer(statements[0]).Identifiers).Single(id => id.Type == IdentifierType.DictionaryKey).Name);
            Assert.Equal(ExpressionType.XmlLiteral, Initializer(statements[1]).InnerExpressions[0].InnerExpressions[0].InnerExpressions[0].ExpressionType);
        }

        // VB's \ and C#'s >> (which the lexer splits into two tokens) get their own method names.
        [Theory]
        [InlineData("D.vb", "Class D\n    Public Shared Operator \\(a As D, b As D) As D\n        Return a\n    End Operator\n"
            + "    Public Shared Operator /(a As D, b As D) As D\n        Return a\n    End Operator\nEnd Class\n", "op_IntegerDivision", "op_Division")]
        [InlineData("D.cs", "class D\n{\n    public static D operator >>(D a, int n) { return a; }\n    public static bool operator >(D a, D b) { return true; }\n}\n", "op_RightShift", "op_GreaterThan")]
        public void OperatorsGetTheirOwnMethodNames(string name, string source, string first, string second)
        {
            ICompilationUnit unit = service.ParseFile(File(name, source)).CompilationUnit;

            var d = Items<IClassInterface>(unit.TypesTable).Single();
            Assert.Equal(new[] { first, second }, Items<IOperator>(d.Operators).Select(o => o.OperatorName));
        }

        // An interface holds System.Object once among its base types, ahead of the bases it declares.
        [Fact]
        public void InterfaceHoldsObjectOnceAmongItsBaseTypes()
        {
            foreach (var file in new[] { File("I.cs", "interface I\n{\n}\ninterface J : I\n{\n}\n"), File("I.vb", "Interface I\nEnd Interface\nInterface J\n    Inherits I\nEnd Interface\n") })
            {
                IClassInterface[] types = Items<IClassInterface>(service.ParseFile(file).CompilationUnit.TypesTable);
                Assert.Equal(new[] { "System.Object" }, Items<IReturnType>(types.Single(t => t.Name == "I").BaseTypes).Select(b => b.FullyQualifiedName));
                Assert.Equal(2, types.Single(t => t.Name == "J").BaseTypes.Count);
            }
        }

        // #if with != keeps the code when the two symbols differ.
        [Fact]
        public void PreprocessorInequalityKeepsTheCodeBetweenItsLines()
        {
            string source = "#define A\nclass D\n{\n#if A != B\n    int Kept;\n#endif\n}\n";
            ICompilationUnit unit = service.ParseFile(File("D.cs", source)).CompilationUnit;

            Assert.Equal("Kept", Items<IField>(Items<IClassInterface>(unit.TypesTable).Single().Fields).Single().Name);
        }

        [Fact]
        public void XamlFileGivesItsClassAndNamedElements()
        {
            ICompilationUnit unit = service.ParseFile(File("MainWindow.xaml", Data("MainWindow.xaml.txt"))).CompilationUnit;

            var window = Items<IClassBase>(unit.TypesTable).Single(t => t.FullyQualifiedName == "Sample.MainWindow");
            Assert.True(window.IsPartial);
            ITag[] tags = Items<ITag>(unit.ServerTags);
            Assert.Equal(new[] { "Window", "Grid", "Button" }, tags.Where(g => g.Type != TagType.CloseTag).Select(g => g.Name));
            ITag button = tags.Single(g => g.Name == "Button");
            Assert.Equal(TagType.EmptyTag, button.Type);
            Assert.Equal("okButton", button.Attributes["Name"].Value);
        }

        // A file with "\r\n" line ends: each tag's offset counts both characters of every line end before it.
        [Fact]
        public void XamlOffsetsFollowTheFilesOwnLineEnds()
        {
            string text = Data("MainWindow.xaml.txt").Replace("\r\n", "\n");
            System.Func<string, int> offset = s => Items<ITag>(service.ParseFile(File("W" + s.Length + ".xaml", s)).CompilationUnit.ServerTags).Single(g => g.Name == "Button").Region.StartOffset;

            Assert.Equal(offset(text) + 4, offset(text.Replace("\n", "\r\n")));
        }

        [Fact]
        public void AspNetPageGivesItsClassCodeScriptAndControls()
        {
            // A C# web project's files are parsed for C# and ASP.NET (markup tags only with Html).
            ICompilationUnit unit = service.ParseFile(File("Default.aspx", Data("Default.aspx.txt")), Languages.CSharp | Languages.AspNet).CompilationUnit;

            var page = (IClassInterface)Items<IClassBase>(unit.TypesTable).Single(t => t.FullyQualifiedName == "ASP.default");
            Assert.Equal("greeting", Items<IField>(page.Fields).Single().Name);
            Assert.Equal("asp:Label", Items<ITag>(unit.ServerTags).Single().Name);
            IMethod[] methods = Items<IMethod>(page.Methods);
            IMethod title = methods.Single(m => m.Name == "Title");
            Assert.True(title.IsProtected);
            IMethod body = methods.Single(m => m != title);
            IStatement code = Items<IStatement>(((IBlockContent)body.Block).Statements).First();
            Assert.Equal(StatementType.VariableDeclaration, ((IBlock)code).StatementType);
            Assert.Equal(1, unit.AspNetComments.Count);
        }

        // A stray closing brace in a server script ends its members instead of looping on it.
        [Fact]
        public void AspNetScriptWithAStrayClosingBraceEndsTheParse()
        {
            string page = "<%@ Page Language=\"C#\" %>\n<script runat=\"server\">\n    protected string Title() { return \"Home\"; }\n}\n</script>\n";
            var parse = System.Threading.Tasks.Task.Run(() => service.ParseFile(File("Stray.aspx", page), Languages.CSharp | Languages.AspNet).CompilationUnit);

            Assert.True(parse.Wait(System.TimeSpan.FromSeconds(30)), "the parse does not end");
            Assert.Contains(Items<IMethod>(((IClassInterface)Items<IClassBase>(parse.Result.TypesTable).Single(t => t.FullyQualifiedName == "ASP.stray")).Methods), m => m.Name == "Title");
        }

        [Fact]
        public void JavaScriptFileGivesItsFunctionsAndGlobals()
        {
            IProjectFile file = File("app.js", "// Counts up.\nvar total = 1;\nfunction add(step, by) {\n    var next = total + step * by;\n    return next;\n}\n");
            service.ParseFile(file, Languages.JavaScript);

            IScriptFunction add = file.Script.Functions.Single();
            Assert.Equal("add", add.Name);
            Assert.Equal(new[] { "step", "by" }, add.Parameters.Select(p => p.Name));
            Assert.Equal("next", add.Variables.Single().Name);
            Assert.Equal("total", file.Script.Variables.Single().Name);
        }

        // An if statement holds its then branch first and its else branch second, as the C# parser gives them.
        [Fact]
        public void JavaScriptIfStatementKeepsItsThenBranchBeforeItsElse()
        {
            IProjectFile file = File("branch.js", "function f(a) {\n    if (a)\n        a = 1;\n    else\n        a = 2;\n}\n");
            service.ParseFile(file, Languages.JavaScript);

            IScriptStatement test = file.Script.Functions.Single().Statements[0];
            Assert.Equal(ScriptStatementType.If, test.StatementType);
            Assert.Equal(new[] { 3, 5 }, test.Statements.Select(s => s.Region.StartLine));
        }

        [Fact]
        public void JavaScriptSyntaxErrorKeepsWhatParsedAroundIt()
        {
            IProjectFile file = File("broken.js", "var a = 1;\nvar = ;\nvar b = { k: [1, 2] };\n");
            service.ParseFile(file, Languages.JavaScript);

            Assert.Equal(new[] { "a", "b" }, file.Script.Variables.Select(v => v.Name));
        }

        // The TypeScript service reads its compiler from the IDE's install folder (here the tests' own folder).
        private ITypeScriptCompilationUnit ParseTypeScript(string source)
        {
            using (Microsoft.Win32.RegistryKey vs = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\VisualStudio\8.0"))
            {
                vs.SetValue("InstallDir", System.AppDomain.CurrentDomain.BaseDirectory);
            }
            ServiceManager.Services.AddService(new TypeScriptService());
            return (ITypeScriptCompilationUnit)service.ParseFile(File("Counter.ts", source), Languages.TypeScript).CompilationUnit;
        }

        [Fact]
        public void TypeScriptFileGivesItsClassAndMembers()
        {
            // The syntax tree comes from the node server TypeScriptService runs (see TypeScriptServiceTests).
            string source = "class Counter {\n    private count: number;\n    add(step: number): void { }\n}\n";

            var unit = ParseTypeScript(source);

            ITypeScriptType counter = Items<ITypeScriptType>(unit.Types).Single();
            Assert.Equal("Counter", counter.Name);
            Assert.Equal(new[] { "count", "add" }, Items<ITypeScriptMember>(counter.Members).Select(m => m.Name));
        }

        // A function after a blank line starts on its own line, not on the blank one.
        [Fact]
        public void TypeScriptFunctionAfterABlankLineStartsOnItsLine()
        {
            string source = "class Counter {\n    add(step: number): void { }\n}\n\nfunction twice(a: number) { }\n";

            var unit = ParseTypeScript(source);

            Assert.Equal(5, ((IScope)Items<ITypeScriptMember>(unit.Functions).Single()).Region.StartLine);
        }

        // A doc comment whose text holds ampersands and quotes gives well-formed XML, and the text
        // reads back as written.
        [Fact]
        public void TypeScriptDocCommentTextIsWellFormedXml()
        {
            string source = "/**\n * Counts a&b, \"up\".\n * @param step R&D step\n */\nfunction add(step: number): void { }\n";

            var unit = ParseTypeScript(source);

            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(Items<IComment>(unit.Comments).Single().Text);
            Assert.Equal("Counts a&b, \"up\".", doc.SelectSingleNode("/doc/summary").InnerText.Trim());
            Assert.Equal("R&D step", doc.SelectSingleNode("/doc/param[@name='step']").InnerText.Trim());
        }

        // Pointer stars after a C# type are kept in the type's pointer level.
        [Fact]
        public void CSharpPointerFieldsKeepTheirPointerLevel()
        {
            ICompilationUnit unit = service.ParseFile(File("P.cs", "unsafe class P\n{\n    int* one;\n    int** two;\n}\n")).CompilationUnit;

            var p = Items<IClassInterface>(unit.TypesTable).Single();
            Assert.Equal(new[] { 1, 2 }, Items<IField>(p.Fields).Select(f => f.ReturnType.PointerNestingLevel));
        }

        // The line break after an octal literal or after a "!" type character still ends its line.
        [Fact]
        public void VisualBasicLineBreaksAfterOctalLiteralsAndTypeCharactersAreKept()
        {
            string source = "Public Class C\n    Private a As Integer = &O17\n    Private b As Single = d!\n    Private e As Integer\nEnd Class\n";
            ICompilationUnit unit = service.ParseFile(File("C.vb", source)).CompilationUnit;

            var c = Items<IClassInterface>(unit.TypesTable).Single();
            Assert.Equal(new[] { 2, 3, 4 }, Items<IField>(c.Fields).Select(f => ((IScope)f).Region.StartLine));
        }

        // A Next that names the counters of two nested For loops closes both, so the statement after
        // it belongs to the method again.
        [Fact]
        public void VisualBasicNextNamingTwoCountersClosesBothLoops()
        {
            string source = "Class C\n    Function M() As Integer\n        Dim t As Integer = 0\n        For i As Integer = 1 To 2\n"
                + "            For j As Integer = 1 To 2\n                t += j\n            Next j, i\n        Return t\n    End Function\nEnd Class\n";
            ICompilationUnit unit = service.ParseFile(File("C.vb", source)).CompilationUnit;

            Assert.Empty(logged);
            IMethod m = Items<IMethod>(Items<IClassInterface>(unit.TypesTable).Single().Methods).Single();
            IStatement[] statements = Items<IStatement>(((IBlockContent)m.Block).Statements);
            Assert.Equal(new[] { StatementType.VariableDeclaration, StatementType.For, StatementType.Return }, statements.Select(s => s.StatementType).ToArray());
            Assert.Equal(StatementType.For, Items<IStatement>(statements[1].Statements).Last().StatementType);
            Assert.Equal(7, statements[1].EndRegion.StartLine);
        }

        [Fact]
        public void VisualBasicShiftWithoutSpacesKeepsItsRightOperand()
        {
            string source = "Public Class S\n    Private a As Integer = 1<<2\n    Private b As Integer\nEnd Class\n";
            ICompilationUnit unit = service.ParseFile(File("S.vb", source)).CompilationUnit;

            Assert.Empty(logged);
            var s = Items<IClassInterface>(unit.TypesTable).Single();
            Assert.Equal(new[] { 2, 3 }, Items<IField>(s.Fields).Select(f => ((IScope)f).Region.StartLine));
        }

        // A for or using header that declares its variable and a lambda of two parameters, each followed by another member.
        [Fact]
        public void HeadersThatDeclareTheirVariableAndTwoParameterLambdasKeepTheMembersAfterThem()
        {
            string source = "class A\n{\n    int Sum(int n) { int t = 0; for (int i = 0; i < n; i++) { t += i; } return t; }\n    int First;\n"
                + "    string Read() { using (var r = new System.IO.StringReader(\"a\")) { return r.ReadToEnd(); } }\n    int Second;\n"
                + "    int Add() { System.Func<int, int, int> g = (a, b) => a + b; return g(1, 2); }\n    int Third;\n}\n";
            ICompilationUnit unit = service.ParseFile(File("A.cs", source)).CompilationUnit;

            Assert.Empty(logged);
            var a = Items<IClassInterface>(unit.TypesTable).Single();
            Assert.Equal(new[] { "First", "Second", "Third" }, Items<IField>(a.Fields).Select(f => f.Name));
            Assert.Equal(new[] { "Sum", "Read", "Add" }, Items<IMethod>(a.Methods).Select(m => m.Name));
        }

        // A Visual Basic type whose member line starts with a type keyword: the keyword is stepped
        // over, so the parse ends with the parser's error instead of looping on that token.
        [Fact]
        public void VisualBasicTypeKeywordAtAMemberStartEndsTheParse()
        {
            foreach (string kind in new[] { "Module", "Class", "Structure", "Interface" })
            {
                logged.Clear();
                string source = "Namespace Sample\n    Public " + kind + " Tool\n        Integer\n    End " + kind + "\nEnd Namespace\n";
                System.Threading.Tasks.Task<ICompilationUnit> parse = System.Threading.Tasks.Task.Run(() => service.ParseFile(File("Tool.vb", source)).CompilationUnit);

                Assert.True(parse.Wait(System.TimeSpan.FromSeconds(30)), kind + ": the parse does not end");
                Assert.Contains(Items<IClassBase>(parse.Result.TypesTable), t => t.FullyQualifiedName == "Sample.Tool");
                Assert.Contains(logged, m => m.EndsWith("member expected"));
            }
        }

        // A MustOverride property is readable unless WriteOnly; the help build's overload file names
        // always change, also for a name ending in or starting with its only underscore.
        [Fact]
        public void VisualBasicMustOverridePropertyReadsAndOverloadFileNamesChange()
        {
            string source = "MustInherit Class P\n    Public MustOverride Property A As Integer\n    Public MustOverride WriteOnly Property B As Integer\n"
                + "    Sub Run_()\n    End Sub\nEnd Class\n";
            var p = Items<IClassInterface>(service.ParseFile(File("P.vb", source)).CompilationUnit.TypesTable).Single();

            Assert.Equal(new[] { true, false }, Items<IProperty>(p.Properties).Select(q => q.CanGet));
            var run = (CodeParsing.ReflectionMemberBase)Items<IMethod>(p.Methods).Single();
            Assert.Equal(new[] { "Run__1", "_2_1", "Run_3" }, new[] { "Run_", "_2", "Run_2" }.Select(run.MakeUniqueFileName));
        }

        // A method compared with itself when its file has no project: the case rule is read once,
        // with or without a project, and the comparison gives 0.
        [Fact]
        public void MethodOfAFileWithoutAProjectComparesWithoutACrash()
        {
            IProjectFile file = File("A.cs", "class A\n{\n    int M(int a) { return a; }\n}\n");
            ICompilationUnit unit = service.ParseFile(file).CompilationUnit;
            IMethod m = Items<IMethod>(Items<IClassInterface>(unit.TypesTable).Single().Methods).Single();
            file.Project = null;

            Assert.Equal(0, ((System.IComparable)m).CompareTo(m));
        }

        // A case label with a negated pattern and a deconstruction statement: the pattern's
        // operand is parsed before the colon, and the deconstruction takes its own semicolon, so
        // no empty statement follows it.
        [Fact]
        public void NegatedCasePatternAndDeconstructionKeepTheirStatements()
        {
            string source = "class A\n{\n    int M(object o)\n    {\n        switch (o) { case not null: break; }\n"
                + "        (int a, string b) = (1, \"b\");\n        int c = a;\n        return c;\n    }\n}\n";
            ICompilationUnit unit = service.ParseFile(File("A.cs", source)).CompilationUnit;

            Assert.Empty(logged);
            IMethod m = Items<IMethod>(Items<IClassInterface>(unit.TypesTable).Single().Methods).Single();
            Assert.Equal(new[] { StatementType.Switch, StatementType.VariableDeclaration, StatementType.VariableDeclaration, StatementType.Return },
                Items<IStatement>(((IBlockContent)m.Block).Statements).Select(s => s.StatementType).ToArray());
        }

        // The C# lexer gives a char literal's token its character, plain or escaped, not the closing quote.
        [Fact]
        public void CSharpCharLiteralTokensHoldTheirCharacter()
        {
            var lexer = new CodeParsing.PreprocessingLexer(new CodeParsing.StringTextReader("'x' '\\n'"));

            Assert.Equal(new object[] { 'x', '\n' }, new[] { lexer.Next().Value, lexer.Next().Value });
        }

        // #If with Or keeps the code when either side is true, also when the other side is an
        // undefined symbol; And drops it when either side is false or undefined.
        [Fact]
        public void VisualBasicPreprocessorOrAndAndCountUndefinedSymbolsAsFalse()
        {
            string source = "#Const A = True\n#Const F = False\nClass D\n#If U Or A Then\n    Private Kept1 As Integer\n#End If\n"
                + "#If F Or A Then\n    Private Kept2 As Integer\n#End If\n#If A And U Then\n    Private Dropped1 As Integer\n#End If\n"
                + "#If A And F Then\n    Private Dropped2 As Integer\n#End If\nEnd Class\n";
            ICompilationUnit unit = service.ParseFile(File("D.vb", source)).CompilationUnit;

            Assert.Equal(new[] { "Kept1", "Kept2" }, Items<IField>(Items<IClassInterface>(unit.TypesTable).Single().Fields).Select(f => f.Name));
        }

        // A tuple type is System.ValueTuple with one generic argument per element.
        [Fact]
        public void CSharpTupleTypeKeepsItsElementsAsArguments()
        {
            ICompilationUnit unit = service.ParseFile(File("T.cs", "class T\n{\n    (int, string name) pair;\n}\n")).CompilationUnit;

            IReturnType type = Items<IField>(Items<IClassInterface>(unit.TypesTable).Single().Fields).Single().ReturnType;
            Assert.Equal("System.ValueTuple", type.FullyQualifiedName);
            Assert.Equal(new[] { "System.Int32", "System.String" }, Items<IReturnType>(type.GenericArguments).Select(a => a.FullyQualifiedName));
        }

        [Fact]
        public void SyntaxErrorGivesTheParsersErrorNotACrash()
        {
            ICompilationUnit unit = service.ParseFile(File("Broken.cs", "namespace Broken { class A { void M( { } }")).CompilationUnit;

            Assert.True((bool)unit.GetType().GetProperty("ErrorsDuringCompile").GetValue(unit, null));
            Assert.Contains(logged, m => m.StartsWith("error:"));
        }
    }
}
