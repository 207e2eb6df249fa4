/*
 * Handles an XML member access by evaluating its first inner expression and then setting its value
 * to the XElement system class from the parser service. An access with no inner expressions is
 * logged as an ExpressionException instead, and Value is left unset.
 */
namespace ExpressionEvaluatorSupport
{
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    internal sealed class XmlElementResolver
    {
        internal static void ResolveXmlMemberAccess(IExpression expression, bool option)
        {
            if (expression.InnerExpressions.Count == 0)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(new ExpressionException(expression, "error: invalid xml member access expression"));
            }
            else
            {
                // Only the first inner expression is evaluated, and its result does not affect the
                // value assigned below.
                PrimaryExpressionEvaluator.Evaluate(expression.InnerExpressions[0], option);
                IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                expression.Value = service.GetSystemClass("System.Xml.Linq.XElement", option);
            }
        }
    }
}
