namespace ExpressionEvaluatorSupport
{
    using TalreLio.CodeObjectModel.Reflection;

    /// <summary>
    /// Resolves an expression against its parent type and falls back to the parent type itself when nothing was found.
    /// </summary>
    internal sealed class ParentTypeAssigner
    {
        public ParentTypeAssigner()
        {
        }

        internal static void AssignParentType(IExpression expression, bool ignoreCase)
        {
            IType parentType = expression.ParentType;
            ExpressionResolver.ResolveExpression(expression, parentType, ignoreCase);

            // A failed resolve leaves Value null, and then the parent type itself becomes the
            // result.
            if (expression.Value == null)
            {
                expression.Value = parentType;
            }
        }
    }
}
