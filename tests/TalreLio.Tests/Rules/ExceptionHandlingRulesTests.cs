using Moq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The exception handling rules of TalreLio.CodeItRight.Rules.ExceptionHandling.dll on the statements of a method.
    [Collection("ServiceManager")]
    public class ExceptionHandlingRulesTests
    {
        // A statement of kind <type> at line 6 of Sample.Worker.Run; a catch declares a local of type <caught>.
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.IElementInfo Statement(RuleHarness harness, StatementType type, string caught = null)
        {
            var worker = RuleHarness.Type<IClass>("Sample", "Worker");
            var method = RuleHarness.Member<IMethod>(worker.Object, "Run", MemberModifiers.Public, 4);
            method.SetupGet(m => m.Parameters).Returns(new ParameterCollection());
            method.SetupGet(m => m.ReturnType).Returns(RuleHarness.ReturnType("System.Void"));
            var statement = new Mock<IStatement> { DefaultValue = DefaultValue.Mock };
            statement.SetupGet(s => s.StatementType).Returns(type);
            statement.SetupGet(s => s.Member).Returns(method.Object);
            statement.SetupGet(s => s.Parent).Returns((IStatement)null);
            statement.SetupGet(s => s.Region).Returns(Mock.Of<IRegion>(r => r.StartLine == 6 && r.EndLine == 6));
            statement.SetupGet(s => s.Expressions).Returns(new ExpressionCollection());
            var body = new StatementCollection();
            body.Add(statement.Object);
            method.SetupGet(m => m.Block).Returns(Mock.Of<IBlock>(b => b.Statements == body));
            var variables = new VariableCollection();
            if (caught != null)
            {
                var local = new Mock<IVariable> { DefaultValue = DefaultValue.Mock };
                local.SetupGet(v => v.Statement).Returns(statement.Object);
                var returnType = new Mock<IReturnType>();
                returnType.Setup(r => r.FindType(It.IsAny<ITypeDeclaration>(), It.IsAny<IMember>(), It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>()))
                    .Returns(RuleHarness.Type<IClass>("System", caught).Object);
                local.As<IReturnTypeContent>().SetupGet(v => v.ReturnType).Returns(returnType.Object);
                variables.Add(local.Object);
            }
            method.SetupGet(m => m.Variables).Returns(variables);
            harness.Declare(worker, method.Object);
            return CodeElementInfoFactory.GetStatementElementInfo(statement.Object);
        }

        [Fact]
        public void CatchingAListedExceptionIsReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.ExceptionHandling"))
            {
                // EX00002 and EX00004 are not in the build (see the part's excluded list).
                IRule doNotCatch = harness.Rule("EX00001");
                IRule doNotRaise = harness.Rule("EX00003");
                Assert.NotNull(doNotRaise);

                // The listed exception types are the rule's setting.
                doNotCatch.GetType().GetProperty("Exceptions").SetValue(doNotCatch, "System.Exception; System.SystemException", null);
                Assert.True(doNotCatch.Check(Statement(harness, StatementType.Catch, "Exception")));
                Assert.Equal("6", doNotCatch.LineNumber);
                Assert.Contains("System.Exception", doNotCatch.ViolationDescription);
                Assert.False(doNotCatch.Check(Statement(harness, StatementType.Catch, "IOException")));
                Assert.False(doNotCatch.Check(Statement(harness, StatementType.Throw)));

                // A throw that creates no exception (a rethrow) is not reported.
                Assert.False(doNotRaise.Check(Statement(harness, StatementType.Throw)));
            }
        }
    }
}
