/*
 * Answers two questions for expression evaluation: which expressions refer to a given field or
 * local variable, and what an identifier inside an expression resolves to. FindReferences runs the
 * matching search command and puts any initialiser expression ahead of its results.
 * ResolveIdentifierDefinition builds a member resolver from the enclosing namespace and type of
 * the expression and unwraps evaluated results. The service keeps no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.ExpressionEvaluator;
using TalreLio.Refactoring.Resolvers;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Refactoring.Commands;

namespace TalreLio.Refactoring.Services
{
    public sealed class ExpressionEvaluatorService: AbstractService, IExpressionEvaluatorService
    {
        public ExpressionEvaluatorService()
            : base()
        {
        }

        /// <summary>
        /// Returns an empty collection when the argument is neither a variable nor a field.
        /// Otherwise the initialiser, if present, comes first, followed by the expressions the
        /// search command reports.
        /// </summary>
        public ExpressionCollection FindReferences(IReturnTypeContent fieldOrVariable)
        {
            ExpressionCollection references = new ExpressionCollection(10);

            IVariable var = fieldOrVariable as IVariable;
            if (var != null)
            {
                if (var.InitExpression != null)
                {
                    references.Add(var.InitExpression);
                }

                // The command is disposed at the end of the using block, so its
                // ReferencedExpressions must be copied inside it.
                using (SearchForLocalVariableCommand command = new SearchForLocalVariableCommand(var, null))
                {
                    command.Run();

                    // Get the expressions returned...
                    references.AddRange(command.ReferencedExpressions);
                }
            }

            IField field = fieldOrVariable as IField;
            if (field != null)
            {
                if (field.InitExpression != null)
                {
                    references.Add(field.InitExpression);
                }
                // Preview mode, the declaration identifier and DisposeBaseClasses are all set
                // before Run so they apply to this search.
                using (SearchForIdentifiersCommand command = new SearchForIdentifiersCommand(field.ProjectFile, field, null, false, false))
                {
                    command.SearchForPreview = true;
                    command.Identifier = field.DeclarationIdentifier;
                    command.DisposeBaseClasses = false;
                    command.Run();

                    // Get the expressions returned...
                    references.AddRange(command.ReferencedExpressions);
                }
            }
            return references;
        }

        /// <summary>
        /// It uses a resolver to find the definition of an identifier. Please verify if the definition is an array list;
        /// if so, it may be an array after it has been evaluated.
        /// </summary>
        /// <param name="identifier">The identifier which should be resolved.</param>
        /// <param name="expression">The expression which contains the identifier.</param>
        public object ResolveIdentifierDefinition(IIdentifier identifier, IExpression expression)
        {
            try
            {
                // A missing identifier, expression, project file or parent type declaration yields
                // null without resolving anything. A parent type that is not an IClassBase does
                // the same.
                if (identifier != null)
                {
                    if (expression != null)
                    {
                        if (expression.ProjectFile != null)
                        {
                            IClassBase classNode = expression.ParentType as IClassBase;
                            ITypeDeclaration typeDeclaration = expression.ParentTypeDeclaration;
                            if (typeDeclaration != null && classNode != null)
                            {
                                INamespaceDeclaration namespaceDeclaration = typeDeclaration.NamespaceDeclaration;

                                MemberIdentifierResolver idResolver = new MemberIdentifierResolver(namespaceDeclaration, classNode, null);
                                // The resolver's outcome is read back from identifier.Definition
                                // below.
                                bool success = idResolver.ResolveIdentifierFromExpression(identifier, expression);

                                // When the definition is an ArrayList, each ExpressionResult is
                                // replaced by its Value and any other entry is dropped. A list
                                // holding ExpressionResult(3), a string and ExpressionResult(5)
                                // becomes a new list holding 3 and 5.
                                ArrayList results = identifier.Definition as ArrayList;
                                if (results != null)
                                {
                                    int len = results.Count;
                                    ArrayList objResults = new ArrayList(len);
                                    
                                    for (int i = 0; i < len; i++)
                                    {
                                        ExpressionResult item = results[i] as ExpressionResult;
                                        if (item != null)
                                        {
                                            objResults.Add(item.Value);
                                        }
                                    }
                                    return objResults;
                                }
                                return identifier.Definition;
                            }
                        }
                    }
                }
                return null;
            }
            catch(Exception exp)
            {
                // Any failure during resolution is logged under a method-name prefix, and the
                // caller receives null.
                UnhandledExceptionManager.LogExceptionHandler("ResolveIdentifierDefinition: ", exp);
            }
            return null;
        }
    }
}
