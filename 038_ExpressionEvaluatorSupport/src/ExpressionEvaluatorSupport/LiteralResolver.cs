/*
 * Finds the literal record that belongs to an expression and stores its converted value in the
 * expression's Value. GetContainingScope climbs past enclosing expressions to the first
 * non-expression parent and maps it to a scope. If that scope is a member, the member's literal
 * list is searched. Otherwise the expression's unit literals are searched. In both cases the first
 * literal whose Expression is this same object is used.
 */
namespace ExpressionEvaluatorSupport
{
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    internal sealed class LiteralResolver
    {
        internal static void ResolveLiteral(IExpression expression, bool option)
        {
            IMember member = GetContainingScope(expression) as IMember;
            ILiteral literal = null;
            if (member != null)
            {
                LiteralCollection literals = member.Literals;
                int count = literals.Count;
                int i = 0;
                while (i < count)
                {
                    // The match is by reference on interface types, so only this exact expression
                    // object matches. A later duplicate entry is never reached.
                    if (literals[i].Expression == expression)
                    {
                        literal = literals[i];
                        break;
                    }
                    i++;
                }
            }
            else
            {
                // This branch is reached when the scope is null, a unit or a non-member parent. It
                // searches expression.Unit directly rather than the scope object.
                LiteralCollection unitLiterals = expression.Unit.Literals;
                int count = unitLiterals.Count;
                int j = 0;
                while (j < count)
                {
                    if (unitLiterals[j].Expression == expression)
                    {
                        literal = unitLiterals[j];
                        break;
                    }
                    j++;
                }
            }
            // When no literal matches, Value keeps whatever it held before.
            if (literal != null)
            {
                expression.Value = literal.ConvertToType();
            }
        }

        private static object GetContainingScope(IExpression expression)
        {
            object parent = expression.Parent;
            // For example, a literal inside a sum that is an argument of a call climbs through
            // both expressions to the statement holding the call.
            while (parent is IExpression)
            {
                parent = (parent as IExpression).Parent;
            }
            IStatement statement = parent as IStatement;
            if (statement != null)
            {
                // Every statement is also a block (IStatement extends IBlock), so this cast holds.
                return ((IBlock)statement).Member;
            }
            IMemberChild child = parent as IMemberChild;
            if (child != null)
            {
                return child.Parent;
            }
            INamespaceDeclaration declaration = parent as INamespaceDeclaration;
            if (declaration != null)
            {
                return declaration.Unit;
            }
            // This is also reached when the expression has no parent.
            return null;
        }
    }
}
