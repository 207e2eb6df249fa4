namespace ExpressionEvaluatorSupport
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    /// <summary>
    /// Sends each primary expression to the handler for its kind and leaves the result in the
    /// expression's Value and, for some kinds, its ReturnType.
    /// </summary>
    internal sealed class PrimaryExpressionEvaluator
    {
        public PrimaryExpressionEvaluator()
            : base()
        {
            return;
        }

        internal static void Evaluate(IExpression expression, Boolean label)
        {
            // Fetched before the switch but used only by the default branch, which logs unknown
            // kinds instead of throwing, so one bad node does not stop evaluation of the rest.
            IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            switch (expression.ExpressionType)
            {
                // A parenthesized expression takes on whatever its single inner expression
                // evaluates to; it assumes at least one inner expression, otherwise the index
                // throws.
                case ExpressionType.Parenthesized:
                    {
                        // The inner expression must be evaluated first, because its Value and
                        // ReturnType are copied straight after.
                        PrimaryExpressionEvaluator.Evaluate(expression.InnerExpressions[0], label);
                        expression.Value = expression.InnerExpressions[0].Value;
                        expression.ReturnType = expression.InnerExpressions[0].ReturnType;
                        break;
                    }
                case ExpressionType.ArrayCreation:
                case ExpressionType.Creation:
                    {
                        TalreLio.Refactoring.ExpressionEvaluator.CreationExpression.Evaluate(expression, label);
                        break;
                    }
                case ExpressionType.CAST_EXPR:
                    {
                        SimpleNameResolver.Resolve(expression, label);
                        break;
                    }
                case ExpressionType.CHAR_LITERAL:
                case ExpressionType.HEX_LITERAL:
                case ExpressionType.REGULAR_LITERAL:
                    {
                        ParenthesizedExpressionEvaluator.Evaluate(expression, label);
                        break;
                    }
                case ExpressionType.DOUBLE_COLON_PRIM_EXPR:
                    {
                        MyNamespaceResolver.ResolveExpression(expression, label);
                        break;
                    }
                case ExpressionType.INVOCATION_EXPR:
                    {
                        TalreLio.Refactoring.ExpressionEvaluator.InvocationExpression.Evaluate(expression, label);
                        break;
                    }
                case ExpressionType.INVOCATION_EXPR_PRIM_EXPR:
                    {
                        ElementAccessEvaluator.EvaluateElementAccess(expression, label);
                        break;
                    }
                case ExpressionType.MEMBER_ACCESS_PRIM_EXPR:
                    {
                        ParentTypeAssigner.AssignParentType(expression, label);
                        break;
                    }
                case ExpressionType.NEW_PRIM_EXPR:
                    {
                        ExpressionResolver.ResolveExpression(expression, null, label);
                        break;
                    }
                case ExpressionType.POINTER_ACCESS_PRIM_EXPR:
                    {
                        MyExpressionEvaluator.Evaluate(expression, label);
                        break;
                    }
                case ExpressionType.SIMPLE_NAME_PRIM_EXPR:
                    {
                        LiteralEvaluator.Evaluate(expression, label);
                        break;
                    }
                case ExpressionType.THIS_PRIM_EXPR:
                    {
                        XmlElementResolver.ResolveXmlMemberAccess(expression, label);
                        break;
                    }
                case ExpressionType.TYPEOF_PRIM_EXPR:
                    {
                        TypeOfResolver.ResolveTypeOf(expression, label);
                        break;
                    }
                case ExpressionType.UNCHECKED_PRIM_EXPR:
                    {
                        Int32TypeAssigner.AssignInt32Type(expression, label);
                        break;
                    }
                case ExpressionType.PRIM_ARRAY_CREATION_EXPR:
                    {
                        NamespaceMemberResolver.ResolveNamespaceMember(expression, label);
                        break;
                    }
                case ExpressionType.POINTER_MEMBER_ACCESS_PRIM_EXPR:
                    {
                        UnaryExpressionEvaluator.Evaluate(expression, label);
                        break;
                    }
                // Only Value is set here; ReturnType is left as it was.
                case ExpressionType.STRING_LITERAL:
                    {
                        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                        // The second argument is passed as true on every call made from this
                        // method.
                        expression.Value = parserService.GetSystemClass("System.String", true);
                        break;
                    }
                case ExpressionType.BOOLEAN_LITERAL:
                    {
                        LiteralResolver.ResolveLiteral(expression, label);
                        break;
                    }
                // Every inner expression is evaluated so nested parts get their values, but only
                // the first one gives the result. An empty list throws at the index after the
                // loop.
                case ExpressionType.ELVIS_PRIM_EXPR:
                    {
                        Int32 count = expression.InnerExpressions.Count;
                        for (Int32 i = 0; i < count; i++)
                        {
                            PrimaryExpressionEvaluator.Evaluate(expression.InnerExpressions[i], label);
                        }
                        expression.Value = expression.InnerExpressions[0].Value;
                        expression.ReturnType = expression.InnerExpressions[0].ReturnType;
                        break;
                    }
                // These kinds are accepted and deliberately left unresolved, so they neither reach
                // a handler nor get logged as invalid.
                case ExpressionType.BOOLEAN_EXPR:
                case ExpressionType.PRIM_PTR_ARRAY_CREATION_EXPR:
                case ExpressionType.SYSTEM_COLLECTION_CREATION_EXPR:
                case ExpressionType.NO_ARRAY_CREATION_EXPR_PRIM_EXPR:
                case ExpressionType.ARRAY_EXPR:
                    {
                        break;
                    }
                // Any kind not listed above is reported through the exception service, and the
                // expression keeps whatever Value it already had.
                default:
                    {
                        exceptionService.LogExceptionHandler(new ExpressionException(expression, "error: invalid inner primary expression type"));
                        break;
                    }
            }
            return;
        }
    }
}
