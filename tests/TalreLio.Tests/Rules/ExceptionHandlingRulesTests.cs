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
        // A statement of kind <type> in Sample.Worker.Run, with no local variable and no expression.
        private static TalreLio.CodeItRight.Sdk.Core.Reflection.IElementInfo Statement(StatementType type)
        {
            var worker = RuleHarness.Type<IClass>("Sample", "Worker");
            var method = RuleHarness.Member<IMethod>(worker.Object, "Run", MemberModifiers.Public, 4);
            method.SetupGet(m => m.Variables).Returns(new VariableCollection());
            var statement = new Mock<IStatement> { DefaultValue = DefaultValue.Mock };
            statement.SetupGet(s => s.StatementType).Returns(type);
            statement.SetupGet(s => s.Member).Returns(method.Object);
            statement.SetupGet(s => s.Expressions).Returns(new ExpressionCollection());
            return CodeElementInfoFactory.GetStatementElementInfo(statement.Object);
        }

        [Fact]
        public void StatementsThatCatchOrThrowNoListedExceptionAreNotReported()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.ExceptionHandling"))
            {
                // EX00002 and EX00004 are not in the build (see the part's excluded list).
                IRule doNotCatch = harness.Rule("EX00001");
                IRule doNotRaise = harness.Rule("EX00003");
                Assert.NotNull(doNotRaise);

                // The listed exception types are the rule's setting.
                doNotCatch.GetType().GetProperty("Exceptions").SetValue(doNotCatch, "System.Exception; System.SystemException", null);
                Assert.False(doNotCatch.Check(Statement(StatementType.Catch)));
                Assert.False(doNotCatch.Check(Statement(StatementType.Throw)));
                Assert.False(doNotRaise.Check(Statement(StatementType.Throw)));
                Assert.False(doNotRaise.Check(Statement(StatementType.Catch)));
            }
        }
    }
}
