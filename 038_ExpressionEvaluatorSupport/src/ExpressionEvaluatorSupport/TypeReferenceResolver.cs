/*
 * Looks up the class named by the expression's identifiers in the namespace of the parent type's
 * declaration for this project file, retrying with a fully qualified name for an IClassInterface
 * parent, and stores the result, possibly null, in Value.
 */
namespace ExpressionEvaluatorSupport
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;

    internal sealed class TypeReferenceResolver
    {
        public TypeReferenceResolver()
            : base()
        {
            return;
        }

        internal static void Evaluate(IExpression expression, Boolean label)
        {
            // Bad shapes throw here rather than being logged.
            if (expression.InnerExpressions.Count != 1)
            {
                throw new ExpressionException(expression, "error: invalid invocation expression");
            }
            IType project = expression.ParentType;
            ITypeDeclaration typeDeclaration = project.TypeDeclarations[expression.ProjectFile.FullName];
            String label_2 = String.Empty;
            // Also requires at least one identifier to form the name.
            if ((expression.Identifiers.Count == 0) || (expression.InnerExpressions.Count != 1))
            {
                throw new ExpressionException(expression, "error: invalid cast expression");
            }
            label_2 = OmegaHolder.JoinIdentifiers(expression.Identifiers);
            IClassBase classBase = null;
            INamespaceDeclaration namespaceDeclaration_0 = typeDeclaration.NamespaceDeclaration;
            classBase = namespaceDeclaration_0.SearchNamespaceMember(label_2, label, false);
            // Fallback only when the name as written matched nothing.
            if ((classBase == null) && (project != null) && (project is IClassInterface))
            {
                String label_3 = expression.Unit.GetFullQualifiedMemberName((project as IClassInterface), label_2);
                classBase = namespaceDeclaration_0.SearchNamespaceMember(label_3, label, false);
            }
            // Null when neither search found a member.
            expression.Value = classBase;
            return;
        }
    }
}
