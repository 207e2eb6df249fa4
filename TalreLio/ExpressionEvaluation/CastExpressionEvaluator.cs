/*
 * Resolves the type named by a cast expression. It requires exactly one operand and at least one
 * identifier, takes the identifiers' text as the type name, and looks it up in the namespace
 * declaration that the parent type has for the current project file. If that finds nothing and the
 * parent is an IClassInterface, it retries with the name qualified against that type. The result,
 * or null, is stored as the expression's value.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
    internal sealed class CastExpressionEvaluator
    {
        internal static void EvaluateCast(IExpression expression, bool only_declaration)
        {
            ExpressionCollection inner_expressions = expression.InnerExpressions;
            if (inner_expressions.Count != 1)
            {
                throw new ExpressionException(expression, "error: invalid invocation expression");
            }

            IType type = expression.ParentType;
            ITypeDeclaration unit = type.TypeDeclarations[ expression.ProjectFile.FullName ];

            string type_name = string.Empty;

            if (expression.Identifiers.Count == 0 || expression.InnerExpressions.Count != 1)
            {
                throw new ExpressionException(expression, "error: invalid cast expression");
            }

            type_name = expression.Identifiers.ToString();

            IClassBase referenced_type = null;

            INamespaceDeclaration namespaces = unit.NamespaceDeclaration;

            // The first lookup uses the name exactly as written, so names that are already
            // qualified or imported resolve here.
            referenced_type = namespaces.SearchNamespaceMember(type_name, only_declaration, false);
            if (referenced_type == null && type != null && type is IClassInterface)
            {

                string member_name = expression.Unit.GetFullQualifiedMemberName(type as IClassInterface, type_name);
                referenced_type = namespaces.SearchNamespaceMember(member_name, only_declaration, false);
            }

            // Value stays null when both lookups fail; no error is raised.
            expression.Value = referenced_type;
        }
    }
}
