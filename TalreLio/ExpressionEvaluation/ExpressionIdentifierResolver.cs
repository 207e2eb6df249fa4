/*
 * Decides whether an identifier found inside an expression refers to the searched object, which
 * the code treats as a method. Type and namespace identifiers go straight to base type resolution.
 * Any other identifier first has an enclosing expression evaluated, and is then matched with the
 * base IsSearchedIdentifier. ResolveIdentifier alone always answers false, so matches come only
 * through the expression path. Any exception is logged and reported as no match.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;
using TalreLio.Refactoring.Resolvers;

namespace ExpressionEvaluation
{
    internal sealed class ExpressionIdentifierResolver : IdentifierResolver
    {
        public ExpressionIdentifierResolver(INamespaceDeclaration namespaceDeclaration,
            IClassBase currentType, object searchedObject)
        {
            _currentType = currentType;
            _currentTypeNamespaceDeclaration = namespaceDeclaration;
            _searchedObject = searchedObject;
        }

        public override bool ResolveIdentifier(IIdentifier identifier)
        {
            return false;
        }

        public override bool ResolveIdentifierFromExpression(IIdentifier identifier, IExpression expression)
        {
            // sets definition to null, because SearchTypeIdentifiersCommand
            // -> ResolveIdentifierCommand is not resolving an identifier
            // if the definiton is not null
            identifier.Definition = null;

            try
            {
                // Definition has already been cleared above, so a null expression leaves the
                // identifier unresolved and unmatched.
                if (expression == null)
                {
                    return false;
                }

                // if this identifier is a type: 'System.Windows.Forms.Control.Dispose()'
                if (identifier is ITypeIdentifier)
                {
                    // identifier type must be a type or namespace
                    if (((identifier.Type & IdentifierType.Type) == IdentifierType.Type) ||
                    ((identifier.Type & IdentifierType.Namespace) == IdentifierType.Namespace))
                    {
                        return ResolveTypeIdentifier(identifier);
                    }
                }
                // Case sensitivity comes from the expression's own project rather than from the
                // constructor, and is passed to the evaluator.
                bool isCaseSensitive = expression.ProjectFile.Project.CaseSensitive;

                IExpression parent = expression.Parent as IExpression;
                IExpression grandParent = null;
                if (parent != null)
                {
                    grandParent = parent.Parent as IExpression;
                    // The searched object is cast to IMethod here, so any other object throws, and
                    // the catch below logs it and returns false. Ordinary methods climb to the
                    // nearest Variable ancestor and constructors to the nearest Type ancestor.
                    // Both climbs stop at a compilation unit or namespace.
                    if (!((IMethod)_searchedObject).IsConstructor)
                    {
                        // After the climb, parent is the direct child of the stopping ancestor, or
                        // the topmost expression if no stopping ancestor was found, so the whole
                        // enclosing subtree is evaluated at once.
                        while (grandParent != null && grandParent.ExpressionType != ExpressionType.Variable &&
                            grandParent.ExpressionType != ExpressionType.CompilationUnit &&
                            grandParent.ExpressionType != ExpressionType.Namespace)
                        {
                            parent = grandParent;
                            grandParent = parent.Parent as IExpression;
                        }
                    }
                    else
                    {
                        while (grandParent != null && grandParent.ExpressionType != ExpressionType.Type &&
                            grandParent.ExpressionType != ExpressionType.CompilationUnit &&
                            grandParent.ExpressionType != ExpressionType.Namespace)
                        {
                            parent = grandParent;
                            grandParent = parent.Parent as IExpression;
                        }
                    }

                    // evaluating expression
                    ExpressionEvaluator.Evaluate(parent, isCaseSensitive);
                }
                else
                {
                    // evaluating expression
                    ExpressionEvaluator.Evaluate(expression, isCaseSensitive);
                }

                if (grandParent != null)
                {
                    // Only the method branch can stop on a Variable ancestor, since the
                    // constructor loop climbs past Variable nodes. When it does, the match is
                    // tested against that variable expression instead of the identifier alone.
                    if (grandParent.ExpressionType == ExpressionType.Variable)
                    {
                        return IsSearchedIdentifier(grandParent, identifier, _searchedObject, true);
                    }
                }
                return IsSearchedIdentifier(identifier, _searchedObject, true);
            }
            catch (Exception ex)
            {
                IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.LogExceptionHandler(ex);
            }
            return false;
        }
    }
}
