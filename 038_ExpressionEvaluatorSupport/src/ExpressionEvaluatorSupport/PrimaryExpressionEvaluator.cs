/*
 * Evaluates one primary expression by choosing a resolver or evaluator from its ExpressionType and
 * letting that helper fill in the expression's Value and, in some branches, its ReturnType.
 * Nothing is returned; results are written onto the expression object itself. Grouping branches
 * recurse into inner expressions first and then copy the first inner result upward. The label flag
 * is forwarded unchanged to the helpers that receive it. An unmatched type is logged through the
 * handled-exception service instead of thrown, so the caller keeps going.
 */
namespace ExpressionEvaluatorSupport
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    internal sealed class PrimaryExpressionEvaluator
    {
        /// <summary>
        /// Holds no state; callers use the static Evaluate directly.
        /// </summary>
        public PrimaryExpressionEvaluator()
            : base()
        {
            return;
        }

        /// <summary>
        /// Works by side effect on expression, so callers read expression.Value afterwards; label
        /// is passed through to the branch helpers without being inspected here.
        /// </summary>
        internal static void Evaluate(IExpression expression, Boolean label)
        {
            // Fetched up front but used only by the default branch to record an unmatched
            // expression type.
            IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            switch (expression.ExpressionType)
            {
                case ExpressionType.Parenthesized:
                    {
                        // The inner expression must be evaluated before its Value and ReturnType
                        // are copied, otherwise the outer expression would take whatever the inner
                        // held beforehand; this branch presumes at least one inner expression.
                        PrimaryExpressionEvaluator.Evaluate(expression.InnerExpressions[0], label);
                        expression.Value = expression.InnerExpressions[0].Value;
                        expression.ReturnType = expression.InnerExpressions[0].ReturnType;
                        break;
                    }
                case ExpressionType.ArrayCreation:
                case ExpressionType.Creation:
                    {
                        // Array creation and object creation share one evaluator that receives the
                        // whole expression.
                        TalreLio.Refactoring.ExpressionEvaluator.CreationExpression.Evaluate(expression, label);
                        break;
                    }
                case ExpressionType.Cast:
                    {
                        SimpleNameResolver.Resolve(expression, label);
                        break;
                    }
                case ExpressionType.Literal:
                case ExpressionType.Literal:
                case ExpressionType.Literal:
                    {
                        LiteralResolver.ResolveLiteral(expression, label);
                        break;
                    }
                case ExpressionType.Unknown:
                    {
                        MyNamespaceResolver.ResolveExpression(expression, label);
                        break;
                    }
                case ExpressionType.Invocation:
                    {
                        TalreLio.Refactoring.ExpressionEvaluator.InvocationExpression.Evaluate(expression, label);
                        break;
                    }
                case ExpressionType.Invocation:
                    {
                        ElementAccessEvaluator.EvaluateElementAccess(expression, label);
                        break;
                    }
                case ExpressionType.MemberAccess:
                    {
                        ParentTypeAssigner.AssignParentType(expression, label);
                        break;
                    }
                case ExpressionType.Creation:
                    {
                        ExpressionResolver.ResolveExpression(expression, null, label);
                        break;
                    }
                case ExpressionType.Unknown:
                    {
                        MyExpressionEvaluator.Evaluate(expression, label);
                        break;
                    }
                case ExpressionType.SimpleName:
                    {
                        LiteralEvaluator.Evaluate(expression, label);
                        break;
                    }
                case ExpressionType.ThisAccess:
                    {
                        XmlElementResolver.ResolveXmlMemberAccess(expression, label);
                        break;
                    }
                case ExpressionType.Typeof:
                    {
                        TypeOfResolver.ResolveTypeOf(expression, label);
                        break;
                    }
                case ExpressionType.Unchecked:
                    {
                        Int32TypeAssigner.AssignInt32Type(expression, label);
                        break;
                    }
                case ExpressionType.ArrayCreation:
                    {
                        NamespaceMemberResolver.ResolveNamespaceMember(expression, label);
                        break;
                    }
                case ExpressionType.Unknown:
                    {
                        UnaryExpressionEvaluator.Evaluate(expression, label);
                        break;
                    }
                case ExpressionType.Literal:
                    {
                        // The Value becomes the system String class looked up through the parser
                        // service; unlike the parenthesized case, ReturnType is left untouched
                        // here.
                        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                        expression.Value = parserService.GetSystemClass("System.String", true);
                        break;
                    }
                case ExpressionType.Literal:
                    {
                        LiteralResolver.ResolveLiteral(expression, label);
                        break;
                    }
                case ExpressionType.Unknown:
                    {
                        // Every inner expression is evaluated in order, but only the first one
                        // supplies the result: with three inner expressions, all three are
                        // evaluated and Value and ReturnType come from index 0. This branch
                        // presumes at least one inner expression.
                        Int32 count = expression.InnerExpressions.Count;
                        for (Int32 i = 0; i < count; i++)
                        {
                            PrimaryExpressionEvaluator.Evaluate(expression.InnerExpressions[i], label);
                        }
                        expression.Value = expression.InnerExpressions[0].Value;
                        expression.ReturnType = expression.InnerExpressions[0].ReturnType;
                        break;
                    }
                case ExpressionType.Equality:
                case ExpressionType.ArrayCreation:
                case ExpressionType.ArrayCreation:
                case ExpressionType.ArrayCreation:
                case ExpressionType.ElementAccess:
                    {
                        // These types need no work here; the expression keeps whatever Value and
                        // ReturnType it already had.
                        break;
                    }
                default:
                    {
                        // Logging instead of throwing lets evaluation of surrounding expressions
                        // continue; the expression's Value is not changed.
                        exceptionService.LogExceptionHandler(new ExpressionException(expression, "error: invalid inner primary expression type"));
                        break;
                    }
            }
            return;
        }
    }
}
