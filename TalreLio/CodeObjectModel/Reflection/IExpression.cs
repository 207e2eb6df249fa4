using System;
using System.IO;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.Statements;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.TypeParameters;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.StatementBody;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Node in the expression tree; it can be cloned and serialized.
    /// </summary>
    public interface IExpression : IScope, ICloneable
    {
        IProjectFile ProjectFile { get; }

        object Parent { get; set; }
        
        /// <summary>
        /// Gets or sets the anonymous method.
        /// </summary>
        /// <value>The anonymous method.</value>
        IAnonymousMethod AnonymousMethod { get; set; }

        IdentifierCollection Identifiers { get; }

        ICompilationUnit Unit { get; }

        ExpressionCollection InnerExpressions { get; }

        ExpressionType ExpressionType { get; set; }

        /// <summary>
        /// Modifier such as ref or out when the expression is an argument.
        /// </summary>
        ParameterModifier ArgumentModifier { get; }

        /// <summary>
        /// Evaluated or literal value, when there is one.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Inferred type of the expression.
        /// </summary>
        IReturnType ReturnType { get; set; }

        /// <summary>
        /// Cyclomatic complexity of this expression.
        /// </summary>
        int CC { get; }
		
		/// <summary>
		/// Clear, Cleanup and PartialCleanup release state to differing degrees.
		/// </summary>
		void Clear();

        void Cleanup();

        void PartialCleanup();

        void Serialize(BinaryWriter writer);

        /// <summary>
        /// Searches for first inner (child) expression by specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        IExpression FindByType(ExpressionType type);
        
        /// <summary>
        /// Searches for first inner (child) expression by specified type in all child expressions.
        /// </summary>
        /// <param name="type">The type.</param>
        IExpression FindByTypeInAllExpressions(ExpressionType type);

        /// <summary>
        /// Searches for first parent expression by specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        IExpression FindByTypeFromParent(ExpressionType type);

        /// <summary>
        /// Searches for the specified expression.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <param name="expressionEnumerator">The expression enumerator.</param>
        IExpression SearchForExpression(IStatement statement, ExpressionEnumeratorDelegate expressionEnumerator);

        /// <summary>
        /// Gets the type of the parent, regardless of whether the parent expression is in property, method, operator, indexer, event, or nested type declaration).
        /// </summary>
        /// <value>The type of the parent.</value>
        IType ParentType { get; }

        /// <summary>
        /// Gets the parent method, regardless of whether the parent expression is in property, method, operator, indexer, or event declaration).
        /// </summary>
        /// <value>The parent method.</value>
        IMember ParentMember { get; }

        /// <summary>
        /// Gets the parent types declaration, regardless of whether the parent expression is in namespace or type declaration).
        /// </summary>
        /// <value>The parent types declaration.</value>
        ITypeDeclaration ParentTypeDeclaration { get; }

        /// <summary>
        /// Gets the parent block (method or using).
        /// </summary>
        /// <value>The parent block (method or using).</value>
        IBlock ParentBlock { get; }

        /// <summary>
        /// Calculates the cyclomatic complexity for current expression.
        /// </summary>
        int CalculateCC();

        /// <summary>
        /// Gets the field or variable to which was value of expression assigned.
        /// </summary>
        IReturnTypeContent GetAssignedFieldOrVariable();
    }
}
