/*
 * Returns the type, member or block that encloses an expression, and the assignment expression
 * linked to an identifier, by reading these from the code model objects directly.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;

    public sealed class ExpressionCommonProxy
    {
        private ExpressionCommonProxy()
        { }

        public static IType GetExpressionType(IExpression expression)
        {
            return expression.ParentType;
        }

        public static IMember GetExpressionMember(IExpression expression)
        {
            return expression.ParentMember;
        }

        public static IBlock GetExpressionBlock(IExpression expression)
        {
            return expression.ParentBlock;
        }

        public static IExpression GetAssignmentExpressionFromIdentifier(IIdentifier identifier)
        {
            return identifier.GetAssignmentExpression();
        }
    }
}
