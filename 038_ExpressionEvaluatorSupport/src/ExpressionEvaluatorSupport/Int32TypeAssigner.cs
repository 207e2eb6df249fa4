/*
 * Sets an expression's value to the System.Int32 type, found by searching from the namespace of
 * the parent type's declaration in the expression's project file.
 */
namespace ExpressionEvaluatorSupport
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;

    /// <summary>
    /// Assigns the <c>System.Int32</c> type to an expression.
    /// </summary>
    internal sealed class Int32TypeAssigner
    {
        private const string ConstSystemInt32 = "System.Int32";

        public Int32TypeAssigner()
        {
        }

        internal static void AssignInt32Type(IExpression expression, bool ignoreCase)
        {
            // The parent type's declaration is picked by the full name of the expression's project
            // file.
            ITypeDeclaration typeDeclaration = expression.ParentType.TypeDeclarations[expression.ProjectFile.FullName];
            expression.Value = typeDeclaration.NamespaceDeclaration.SearchType(ConstSystemInt32, true, ignoreCase, true);

            return;
        }
    }
}
