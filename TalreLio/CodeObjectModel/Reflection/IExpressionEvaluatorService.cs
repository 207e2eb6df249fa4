using TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Resolves identifiers and finds references in the model.
    /// </summary>
    public interface IExpressionEvaluatorService
    {
        /// <summary>
        /// Gets the expression which references specified field or variable.
        /// </summary>
        /// <param name="fieldOrVariable">The field or variable.</param>
        ExpressionCollection FindReferences(IReturnTypeContent fieldOrVariable);

        /// <summary>
        /// Gets the definition of language element (IClassInterface, IEnum, IMethod, IVariable, etc.),
        /// represented by specified identifier.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="expression">The expression.</param>
        object ResolveIdentifierDefinition(IIdentifier identifier, IExpression expression);
    }
}
