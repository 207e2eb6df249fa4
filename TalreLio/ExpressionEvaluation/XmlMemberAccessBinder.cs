/*
 * Binds an XML member access expression to the system class for System.Xml.Linq.XElement after
 * evaluating its first inner expression through the dispatcher.
 */
namespace ExpressionEvaluation {
    internal sealed class XmlMemberAccessBinder {
        internal static void BindXmlMemberAccess(TalreLio.CodeObjectModel.Reflection.IExpression expression, bool option) {
            // An access with no inner expression is reported through the handled-exception service
            // and returned from unbound, with Value untouched.
            if (expression.InnerExpressions.Count == 0) {
                TalreLio.CodeObjectModel.Reflection.IHandledExceptionService exceptionService;
                exceptionService = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                exceptionService.LogExceptionHandler(new ExpressionException(expression, "error: invalid xml member access expression"));
                return;
            }
            // Its result is not read here; the type assigned below is the same whatever the inner
            // expression evaluates to.
            ExpressionDispatcher.Evaluate(expression.InnerExpressions[0], option);
            TalreLio.CodeObjectModel.Reflection.IParserService parserService;
            parserService = (TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
            expression.Value = parserService.GetSystemClass("System.Xml.Linq.XElement", option);
        }
    }
}
