#region Using directives

using System;

using TalreLio.CodeObjectModel.Reflection;

#endregion

namespace ExpressionEvaluatorSupport
{
	/// <summary>
    /// Resolver for typeof expressions.
	/// </summary>
	internal sealed class TypeOfResolver
	{
		#region Fields and Properties

		/// <summary>
		/// typeof always yields System.Type, whatever its operand is.
		/// </summary>
		private const string pssType = "System.Type";
		#endregion Fields and Properties
		#region Methods

		#region Public methods

        /// <summary>
        /// Resolves the specified typeof expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="searchForward">if set to <c>true</c> then search forward.</param>
		internal static void ResolveTypeOf(IExpression expression,bool searchForward)
		{
			// The type is searched from the namespace of the expression's declaration in the
			// current project file, so System.Type must be reachable from there.
			ITypeDeclaration tdc = expression.ParentType.TypeDeclarations[expression.ProjectFile.FullName];
            expression.Value = tdc.NamespaceDeclaration.SearchType(pssType, true, searchForward, true);
		}

		#endregion Public methods

		#endregion Methods
	}
}
