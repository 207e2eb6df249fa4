/*
 * Resolves a single identifier inside an expression to what it names: a local variable, a
 * parameter, the implicit Visual Basic setter 'value', a member of the enclosing or an outer type,
 * a module member or type, or a nested, sibling or namespace-level type or namespace.
 * ResolveSimpleName is the entry point. It validates the expression shape and evaluates an
 * optional inner expression as a generic argument list, keeping that list in a static field that
 * the member lookup later reads. It then tries each lookup in a fixed order, and the first one
 * that succeeds writes the identifier's Definition and the expression's Value and ends the search.
 * The static fields are shared by every call, and the last definition stays readable until the
 * next resolution or ClearCache.
 */
using System;
using System.Collections;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluation
{
    /// <summary>
    /// Resolves simple name expressions.
    /// </summary>
    internal sealed class SimpleNameResolver
    {
        /// <summary>
        /// Generic arguments of the name being resolved, taken from its single inner expression.
        /// HandleQuickResults reads this to skip overloads with too few type parameters and to
        /// specialize method return types. Because it is static it is shared by every call;
        /// ResolveSimpleName replaces it on each call, and it may become null when the inner
        /// expression's value is not a ReturnTypeCollection.
        /// </summary>
        private static ReturnTypeCollection _tempGenArgs;
        /// <summary>
        /// Identifier definition left by the most recent ResolveSimpleName, written in its finally
        /// block so it is set on every exit from the lookup phase, including exceptions thrown by a
        /// lookup step.
        /// </summary>
        private static object _tempDEF;

        /// <summary>Returns the definition found by the last simple name resolution.</summary>
        internal static object GetLastDefinition()
        {
            // Yields null after ClearCache or when the last resolution threw during its structure
            // checks or declarations, because the field is cleared before those run and only set
            // again in the finally block.
            return _tempDEF;
        }

        /// <summary>Resolves a simple name expression and stores its definition and value on it.</summary>
        /// <param name="exp">The expression to evaluate.</param>
        /// <param name="ignoreCase">Whether or not to ignore case during evaluation.</param>
        internal static void ResolveSimpleName(IExpression exp, bool ignoreCase)
        {
            // Cleared before any check so that an exception from the validation below does not
            // leave the previous call's definition visible through GetLastDefinition.
            _tempDEF = null;

            #region Check Expression Structure
            /*
             * SIMPLE NAME:
             * IExpression [1].
             *  - ProjectFile
             *  - Identifiers : IIdentifier [1].
             *                          - ProjectFile
             *                          - Name
             * Sometimes it could contain a single IExpression with multiple arguments.
             */
            if (exp == null)
                throw new ExpressionException(exp, "error: invalid simple name expression: expression is null");

            if (exp.Identifiers == null)
                throw new ExpressionException(exp, "error: invalid simple name expression: expression identifiers is null");

            // At most one inner expression is accepted; when present, it is evaluated below and
            // its value is treated as the list of generic arguments that follow the name.
            if (exp.InnerExpressions.Count > 1)
                throw new ExpressionException(exp, "error: invalid simple name expression: expression inner expressions more than 1");

            // Rejects both an empty identifier list and one with several entries, so LastItem
            // below is the only identifier.
            if (exp.Identifiers.Count != 1)
                throw new ExpressionException(exp, "error: invalid simple name expression: expression identifiers more than 1");
            #endregion

            #region Declarations
            IIdentifier iden = exp.Identifiers.LastItem;
            string name = iden.Name;
            IType thisType = exp.ParentType;
            // The enclosing type's declaration is looked up by the expression's file name, because
            // a type can have declarations in several files. The result can be null; the module
            // lookups further down are skipped in that case.
            ITypeDeclaration thisTypeDeclaration = thisType.TypeDeclarations[exp.ProjectFile.FullName];
            IMember thisMember = exp.ParentMember;

            // Reset for every call so that type arguments from an earlier resolution cannot filter
            // this one's method overloads.
            _tempGenArgs = new ReturnTypeCollection();
            #endregion

            if (exp.InnerExpressions.Count == 1)
            {
                // The inner expression must be evaluated before its Value is read, since
                // evaluation is what fills in the argument collection.
                ExpressionEvaluator.Evaluate(exp.InnerExpressions[0], ignoreCase);
                _tempGenArgs = exp.InnerExpressions[0].Value as ReturnTypeCollection;

                // The explicit generic arguments are recorded for the nearest enclosing
                // invocation, but only when the parser service has no non-empty list for it yet,
                // so an existing entry is never overwritten.
                IExpression targetMethodExp = exp.FindByTypeFromParent(ExpressionType.Invocation);
                if (targetMethodExp != null && _tempGenArgs != null && _tempGenArgs.Count > 0)
                {
                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    if (parserService.MethodGenericArguments[targetMethodExp] == null || parserService.MethodGenericArguments[targetMethodExp].Count == 0)
                        parserService.MethodGenericArguments[targetMethodExp] = _tempGenArgs;
                }
            }
            // Every return inside this block passes through the finally, so whichever step ends
            // the search, its Definition is what GetLastDefinition will report.
            try
            {
                #region Check the type named by an enclosing variable declaration
                // Tried before any scope lookup, so a member reached through a type named higher
                // up in the invocation chain wins over a local or parameter with the same name.
                if (GetFromPossibleAssembly(exp, iden, name, thisMember, ignoreCase))
                    return;
                #endregion

                #region Check if it is a delegate inside an anonymous method
                // Inside an anonymous method, its own locals and parameters are searched first
                // (the two helpers also walk outward through enclosing anonymous methods).
                // thisMember is then replaced by the containing member, so the general lookups
                // below and HandleQuickResults work against that member rather than the anonymous
                // method.
                IAnonymousMethod thisAnonymousMethod = thisMember as IAnonymousMethod;
                if (thisAnonymousMethod != null)
                {
                    //check local variables first
                    if (TryResolveVariable(exp, iden, name, thisMember, ignoreCase))
                        return;

                    if (TryResolveParameterOrProperty(exp, iden, name, thisMember, ignoreCase))
                        return;

                    //thisMember is a code member, we can use this member to search local variables and parameters
                    thisMember = thisAnonymousMethod.ParentMember;
                }
                #endregion

                //look for local variables
                if (TryResolveVariable(exp, iden, name, thisMember, ignoreCase))
                    return;

                //look for parameters
                if (TryResolveParameterOrProperty(exp, iden, name, thisMember, ignoreCase))
                    return;

                // From here on the same list object is both the identifier's Definition and the
                // expression's Value. HandleQuickResults overwrites both when it finds a member,
                // while the module and type steps append to this list, so anything they add is
                // visible through both without reassignment.
                ArrayList expResults = new ArrayList();
                iden.Definition = (exp.Value = expResults);

                // Members of the enclosing type, of imported types in Visual Basic, and of outer
                // types are checked before module members and types, so a class member hides a
                // module member with the same name.
                if (HandleQuickResults(expResults, thisTypeDeclaration, exp, iden, name, thisType, thisMember, ignoreCase))
                    return;

                // Module lookups go through the namespace declaration of this file's type
                // declaration, so they only run when one exists; otherwise control goes straight
                // to the type search.
                if (thisTypeDeclaration != null)
                {
                    // A module member is tried before a module type; when it matches, the type
                    // search is skipped entirely.
                    if (UpdateResultsWithModuleMember(expResults, thisTypeDeclaration, exp, iden, name, ignoreCase))
                    {
                        // With exactly one result in the list, CheckResultAfterUpdate calls Set on
                        // it.
                        CheckResultAfterUpdate(expResults);
                        return;
                    }

                    if (UpdateResultsWithModuleType(expResults, thisTypeDeclaration, exp, iden, name, ignoreCase))
                    {
                        CheckResultAfterUpdate(expResults);
                        return;
                    }
                }

                // Last resort: every matching nested type, sibling type, namespace and
                // namespace-level type is appended, so the list can end with zero, one or several
                // results. When it is empty, Definition and Value remain the empty list.
                CollectTypeMatches(expResults, thisType, exp, iden, ignoreCase);
                CheckResultAfterUpdate(expResults);
            }
            finally
            {
                // Copied even when a lookup step throws, provided the identifier was obtained
                // before the try block.
                _tempDEF = iden.Definition;
            }
        }

        /// <summary>
        /// Drops both pieces of static state. It does not touch the Definition or Value already
        /// written to expression nodes.
        /// </summary>
        internal static void ClearCache()
        {
            _tempGenArgs = null;
            _tempDEF = null;
        }

        /// <summary>
        /// Walks up to the nearest enclosing Invocation, then requires that invocation's parent and
        /// that parent's parent to both be of ExpressionType Unknown. The identifiers of that
        /// second ancestor are taken as a type name, and the simple name is looked up as a member
        /// of that type. It returns true, with Definition and Value set to the member, only when
        /// both the type and the member are found.
        /// </summary>
        private static bool GetFromPossibleAssembly(IExpression exp, IIdentifier iden, string name, IMember thisMember, bool ignoreCase)
        {
            IExpression pExpression = exp.Parent as IExpression;
            // Stops at the first Invocation ancestor, or when the chain reaches a parent that is
            // not an expression, which leaves pExpression null and the method returning false.
            while (pExpression != null)
            {
                if (pExpression.ExpressionType == ExpressionType.Invocation)
                    break;

                pExpression = pExpression.Parent as IExpression;
            }

            if (pExpression != null)
            {
                if (pExpression.ExpressionType == ExpressionType.Invocation)
                {
                    pExpression = pExpression.Parent as IExpression;
                    if (pExpression != null)
                    {
                        if (pExpression.ExpressionType == ExpressionType.Unknown)
                        {
                            pExpression = pExpression.Parent as IExpression;
                            if (pExpression != null)
                            {
                                if (pExpression.ExpressionType == ExpressionType.Unknown ||
                                    pExpression.ExpressionType == ExpressionType.Unknown)
                                {
                                    // The whole identifier list of the outer expression is turned
                                    // into text and used as the type name for both searches below.
                                    string typeName = pExpression.Identifiers.ToString();
                                    IType t = pExpression.ParentType;
                                    IClassInterface parentTypeInterface = t as IClassInterface;
                                    ITypeDeclaration tDecl = t.TypeDeclarations[pExpression.ProjectFile.FullName];
                                    IType foundType = null;
                                    if (parentTypeInterface != null)
                                    {
                                        // Types nested in the enclosing type are searched first.
                                        // If such a type is found but lacks the member, the search
                                        // does not stop; it continues with the namespace search
                                        // below.
                                        foundType = parentTypeInterface.SearchInnerType(typeName, ignoreCase);
                                        if (foundType != null)
                                        {
                                            object foundMem = MemberResolver.FindMember(foundType, name, ignoreCase);  // note that the second argument is 'name', not 'typeName'
                                            if (foundMem != null)
                                            {
                                                iden.Definition = foundMem;
                                                exp.Value = foundMem;
                                                return true;
                                            }
                                        }
                                    }
                                    // else continue, maybe found in TypeDeclarations
                                    foundType = tDecl.NamespaceDeclaration.SearchType(typeName, true, ignoreCase, true);
                                    if (foundType != null)
                                    {
                                        object foundMem = MemberResolver.FindMember(foundType, name, ignoreCase);  // note that the second argument is 'name', not 'typeName'
                                        if (foundMem != null)
                                        {
                                            iden.Definition = foundMem;
                                            exp.Value = foundMem;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Appends candidate results for a name that may denote a type or namespace. When the
        /// expression has one inner expression, the name gets a backtick arity suffix from the
        /// count of that inner expression's own inner expressions: "List" with two type arguments
        /// becomes "List`2", and an empty argument list gives "List`0". Matches are added in order:
        /// nested type, sibling type in the parent type, namespace, namespace-level type.
        /// </summary>
        internal static void CollectTypeMatches(ArrayList expResults, IType thisType, IExpression exp, IIdentifier iden, bool ignoreCase)
        {
            string name = iden.Name;
            if (exp.InnerExpressions != null)
            {
                if (exp.InnerExpressions.Count == 1)
                {
                    IExpression innerMethodExp = exp.InnerExpressions[0];
                    if (innerMethodExp != null)
                    {
                        if (innerMethodExp.InnerExpressions != null)
                            name = name + "`" + innerMethodExp.InnerExpressions.Count.ToString();
                    }
                }
            }

            IClassInterface thisTypeInterface = thisType as IClassInterface;
            if (thisTypeInterface != null)
            {
                IType innerType = thisTypeInterface.SearchInnerType(name, ignoreCase);
                if (innerType != null)
                    expResults.Add(new ExpressionResult(exp, iden, innerType));
            }

            // Sibling types are those nested in the same parent type as thisType; both the nested
            // and the sibling match can be added for one name.
            if (thisType.Parent != null)
            {
                IClassInterface parentTypeInterface = thisType.Parent as IClassInterface;
                if (parentTypeInterface != null)
                {
                    IType siblingType = parentTypeInterface.SearchInnerType(name, ignoreCase);
                    if (siblingType != null)
                        expResults.Add(new ExpressionResult(exp, iden, siblingType));
                }
            }

            // Without a declaration for this file there is no namespace context, so the namespace
            // and namespace-member searches are skipped and only the nested and sibling results
            // remain.
            ITypeDeclaration ntd = thisType.TypeDeclarations[exp.ProjectFile.FullName];
            if (ntd == null)
                return;
            INamespace foundNamespace = ntd.NamespaceDeclaration.SearchNamespace(name, ignoreCase);
            if (foundNamespace != null)
                expResults.Add(new ExpressionResult(exp, iden, foundNamespace));

            IType namespaceMember = ntd.NamespaceDeclaration.SearchNamespaceMember(name, ignoreCase, false);
            if (namespaceMember != null)
                expResults.Add(new ExpressionResult(exp, iden, namespaceMember));
        }

        /// <summary>
        /// Finds a local variable for the name. A parameter generated from a local variable
        /// resolves to that variable; otherwise a local variable is built for the name. If neither
        /// a parameter nor a variable is found inside an anonymous method, the search goes outward
        /// through each enclosing anonymous method and finally into the parent member of the
        /// starting anonymous method. It returns true whenever a variable is found, even when its
        /// type cannot be worked out.
        /// </summary>
        internal static bool TryResolveVariable(IExpression exp, IIdentifier iden, string name, IMember thisMember, bool ignoreCase)
        {
            ILocalVariable localVariable = null;
            IParameter localParameter = ExpressionLookup.FindParameter(name, exp, thisMember, ignoreCase);
            if (localParameter != null && localParameter.GeneratedFrom != null)
                localVariable = localParameter.GeneratedFrom;
            else
                localVariable = ExpressionLookup.CreateLocalVariable(exp, name, thisMember, ignoreCase);

            // A found parameter without a generating variable suppresses the anonymous-method
            // walk, so the name is then left for TryResolveParameterOrProperty.
            if (localParameter == null && localVariable == null)
            {
                IAnonymousMethod anonymousMethod = thisMember as IAnonymousMethod;
                if (anonymousMethod != null)
                {
                    localVariable = ExpressionLookup.CreateLocalVariable(exp, name, anonymousMethod, ignoreCase);
                    if (localVariable == null)
                    {
                        // Each step searches the parent of the current anonymous method, then
                        // moves outward. The loop ends at the outermost anonymous method or at the
                        // first hit.
                        for (; anonymousMethod.ParentAnonymousMethod != null; anonymousMethod = anonymousMethod.ParentAnonymousMethod)
                        {
                            localVariable = ExpressionLookup.CreateLocalVariable(exp, name, anonymousMethod.ParentAnonymousMethod, ignoreCase);
                            if (localVariable != null)
                                break;
                        }

                        if (localVariable == null)
                            localVariable = ExpressionLookup.CreateLocalVariable(exp, name, ((IAnonymousMethod)thisMember).ParentMember, ignoreCase);
                    }
                }
            }

            if (localVariable != null)
            {
                iden.Definition = localVariable;  // make sure expressions can still use identifiers to get the local variable
                // The variable's parent is its member, and that member's parent is the declaring
                // type, whose declaration for the member's file supplies the context for resolving
                // the type name.
                IType localParentType = localVariable.Parent.Parent;
                if (localParentType != null && localParentType.TypeDeclarations != null && localParentType.TypeDeclarations.Count > 0)
                {
                    ITypeDeclaration localParentTypeDecln = localParentType.TypeDeclarations[localVariable.Parent.ProjectFile.FullName];
                    IReturnType localReturnType = localVariable.ReturnType;
                    if (localReturnType != null)
                    {
                        // A missing or "var" type name marks an implicitly typed variable. Its
                        // type comes from its initializer or its query source, and that path
                        // returns true on every outcome.
                        if (localReturnType.FullyQualifiedName == null || localReturnType.FullyQualifiedName == "var")
                            return ResolveImplicitlyTypedVariable(localParentTypeDecln, localVariable, exp, iden, name, thisMember, ignoreCase);

                        // now we know the return type, find the type
                        exp.Value = localReturnType.FindType(localParentTypeDecln, localVariable.Parent, ignoreCase, true);
                        exp.ReturnType = localReturnType;
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resolves the name as a parameter, searching the member first and then, inside an
        /// anonymous method, each enclosing anonymous method and the starting method's parent
        /// member. Failing that, it checks for the implicit 'value' of a Visual Basic property
        /// setter. A found parameter returns true even when its type stays unresolved.
        /// </summary>
        internal static bool TryResolveParameterOrProperty(IExpression exp, IIdentifier iden, string name, IMember thisMember, bool ignoreCase)
        {
            IParameter localParameter = ExpressionLookup.FindParameter(name, exp, thisMember, ignoreCase);
            if (localParameter == null)
            {
                IAnonymousMethod anonymousMethod = thisMember as IAnonymousMethod;
                if (anonymousMethod != null)
                {
                    for (; anonymousMethod.ParentAnonymousMethod != null; anonymousMethod = anonymousMethod.ParentAnonymousMethod)
                    {
                        localParameter = ExpressionLookup.FindParameter(name, exp, anonymousMethod.ParentAnonymousMethod, ignoreCase);
                        if (localParameter != null)
                            break;
                    }

                    if (localParameter == null)
                        localParameter = ExpressionLookup.FindParameter(name, exp, ((IAnonymousMethod)thisMember).ParentMember, ignoreCase);
                }
            }

            if (localParameter != null)
            {
                iden.Definition = localParameter;  // make sure expressions can still use identifiers to get the local variable
                if (localParameter.Parent.Parent != null && localParameter.Parent.Parent.TypeDeclarations != null && localParameter.Parent.Parent.TypeDeclarations.Count > 0)
                {
                    ITypeDeclaration localParentTypeDecln = localParameter.Parent.Parent.TypeDeclarations[localParameter.Parent.ProjectFile.FullName];
                    if (localParameter.ReturnType != null)
                    {
                        IAnonymousMethod ownerMethod = thisMember as IAnonymousMethod;
                        if (ownerMethod != null)
                        {
                            // An untyped parameter of an anonymous method takes its type from the
                            // delegate. For example, with a delegate type whose generic arguments
                            // are A, B and C, the parameter at index 1 gets B. When the delegate
                            // type has no generic arguments, or too few, the parameter type comes
                            // from the delegate's Invoke method instead.
                            if (localParameter.ReturnType.FullyQualifiedName == null || localParameter.ReturnType.FullyQualifiedName == "var")
                            {
                                // the parameter type comes from the delegate the anonymous method is passed as
                                IExpression parentExp = ownerMethod.ParentExpression;
                                ExpressionEvaluator.Evaluate(parentExp, ignoreCase);
                                IReturnType parentReturnType = parentExp.ReturnType;
                                // Both the generic-argument and the Invoke-method routes require
                                // the parent expression's return type to have a generic argument
                                // list; without one, control falls through to the declared
                                // parameter type.
                                if (parentReturnType != null && parentReturnType.GenericArguments != null)
                                {
                                    // The index is taken in the owning anonymous method's own
                                    // parameter list. A parameter found in an outer anonymous
                                    // method gives -1, so both branches are skipped and the
                                    // declared type below is used.
                                    int paramIndex = ownerMethod.Parameters.IndexOf(localParameter);
                                    IReturnType delegateType = FindDelegateReturnType(localParentTypeDecln, thisMember, parentReturnType, ignoreCase);
                                    if (paramIndex >= 0 && delegateType != null)
                                    {
                                        if (delegateType.GenericArguments != null && paramIndex < delegateType.GenericArguments.Count)
                                        {
                                            IReturnType argType = delegateType.GenericArguments[paramIndex];
                                            if (argType != null)
                                            {
                                                exp.Value = argType.FindType(localParentTypeDecln, ownerMethod, ignoreCase, true);
                                                exp.ReturnType = argType;
                                                return true;
                                            }
                                        }
                                        else if (parentExp.Value is IDelegate)
                                        {
                                            IMethod invokeMethod = ((IDelegate)parentExp.Value).InvokeMethod;
                                            if (invokeMethod != null && invokeMethod.Parameters != null && paramIndex < invokeMethod.Parameters.Count)
                                            {
                                                IReturnType invokeParamType = invokeMethod.Parameters[paramIndex].ReturnType;
                                                if (invokeParamType != null)
                                                {
                                                    exp.Value = invokeParamType.FindType(localParentTypeDecln, invokeMethod, ignoreCase, true);
                                                    exp.ReturnType = invokeParamType;
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // now we know the return type, find the type
                        exp.Value = localParameter.ReturnType.FindType(localParentTypeDecln, localParameter.Parent, ignoreCase, true);
                        exp.ReturnType = localParameter.ReturnType;
                    }
                }
                return true;
            }

            IProperty property = thisMember as IProperty;
            // Only for Visual Basic, and only when no parameter matched, the name is tested
            // against the setter's implicit 'value' parameter.
            if (property != null && exp.Unit.Project.Language == ProjectLanguage.VisualBasic)
            {
                // implicit 'value' parameter of a property setter
                if ((property.Parameters == null || property.Parameters.Count == 0) && exp.Region != null && property.SetterRegion != null)
                {
                    if (property.SetterRegion.IsInsideRegion(exp.Region))
                    {
                        // The length test is a quick rejection before the case-insensitive
                        // comparison, so 'Value' and 'VALUE' also match.
                        if (iden.Name.Length == "value".Length && String.Compare(iden.Name, "value", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            ITypeDeclaration propertyDecl = property.Parent.TypeDeclarations[property.ProjectFile.FullName];
                            if (property.ReturnType != null)
                            {
                                exp.Value = property.ReturnType.FindType(propertyDecl, property, ignoreCase, true);
                                exp.ReturnType = property.ReturnType;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the first delegate type in a return type, depth-first. The type itself is returned
        /// if it resolves to an IDelegate or to a system class whose ClassType is Delegate.
        /// Otherwise its generic arguments are searched left to right, recursing into each. For a
        /// type with arguments X and D where only D is a delegate, D is returned. It returns null
        /// when no delegate is found.
        /// </summary>
        private static IReturnType FindDelegateReturnType(ITypeDeclaration tDecl, IMember member, IReturnType returnType, bool ignoreCase)
        {
            if (returnType != null)
            {
                IType foundType = returnType.FindType(tDecl, member, ignoreCase, false);
                if (foundType is IDelegate)
                    return returnType;

                ISystemClass systemClass = foundType as ISystemClass;
                if (systemClass != null && systemClass.ClassType == ClassType.Delegate)
                    return returnType;

                if (returnType.GenericArguments != null)
                {
                    for (int count = returnType.GenericArguments.Count, i = 0; i < count; i++)
                    {
                        IReturnType result = FindDelegateReturnType(tDecl, member, returnType.GenericArguments[i], ignoreCase);
                        if (result != null)
                            return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks the name up as a member and stores the result. The search starts with the
        /// enclosing type, then, in Visual Basic only, the types brought in by imports in list
        /// order, then the chain of outer types. The kind of object found decides how Definition
        /// and Value are filled. It returns true for any match, including empty collections, and
        /// false only when nothing was found.
        /// </summary>
        private static bool HandleQuickResults(ArrayList expResults, ITypeDeclaration thisTypeDeclaration, IExpression exp, IIdentifier iden, string name, IType thisType, IMember thisMember, bool ignoreCase)
        {
            object foundMember = MemberResolver.FindMember(thisType, name, ignoreCase);

            if (foundMember == null)
            {
                if (exp.ProjectFile.Project.Language == ProjectLanguage.VisualBasic && thisTypeDeclaration != null)
                {
                    ClassBaseCollection imports = thisTypeDeclaration.NamespaceDeclaration.GetTypesFromImports();
                    if (imports != null && imports.Count > 0)
                    {
                        int limit = imports.Count;
                        for (int i = 0; i < limit; ++i)
                        {
                            IClassBase import = imports[i];
                            foundMember = MemberResolver.FindMember(import, name, ignoreCase);
                            if (foundMember != null)
                                break;
                        }
                    }
                }
            }

            // A match that is the current member itself and is a field is dropped, so the search
            // continues in the outer types.
            if (foundMember != null && foundMember == thisMember && foundMember is IField)
                foundMember = null;

            if (foundMember == null)
            {
                IClassBase cb = thisType as IClassBase;
                if (cb != null)
                {
                    // Climbs the chain of enclosing types one level per pass. It stops at the
                    // first type that has the member, at a type with no parent, or at a parent
                    // that is not an IClassBase.
                    IType parentType = cb.Parent;
                    while (parentType != null)
                    {
                        parentType = cb.Parent;
                        if (parentType != null)
                        {
                            foundMember = MemberResolver.FindMember(parentType, name, ignoreCase);
                            if (foundMember != null)
                                break;

                            cb = parentType as IClassBase;
                            if (cb == null)
                                break;
                        }
                    }
                }
            }

            if (foundMember != null)
            {
                // A method collection is only expanded into separate results for C#. For other
                // languages, or an empty group, the collection itself falls through to the code
                // after this dispatch.
                if (foundMember is MethodCollection)
                {
                    // In C#, name refers to a method group, not an actual single method
                    MethodCollection methodGroup = foundMember as MethodCollection;

                    if (exp.ProjectFile != null && exp.ProjectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        // c#
                        if (methodGroup.Count > 0)
                        {
                            // add each method to the expression results since it is a method group
                            ArrayList newExpResults = new ArrayList(methodGroup.Count);

                            for (int i = 0; i < methodGroup.Count; i++)
                            {
                                IMethod method = methodGroup[i];

                                // Overloads declaring fewer type parameters than the explicit
                                // argument count are skipped: with two type arguments, a method
                                // with one type parameter is left out. If every overload is
                                // skipped, Definition and Value become an empty list and the
                                // method still returns true.
                                if (_tempGenArgs != null && method.TypeParameters != null &&
                                    _tempGenArgs.Count > method.TypeParameters.Count)
                                    continue;

                                // Meeting a constructor ends the loop at once: the name is taken
                                // as its declaring type, and any overloads already collected are
                                // discarded.
                                if (method != null && method.IsConstructor)
                                {
                                    //special case - non-declared constructor, default constructor? maybe...
                                    iden.Definition = method.Parent;
                                    exp.Value = method.Parent;
                                    return true;  // don't add the constructor to search results unless we did get the declaration
                                }

                                // Each method's return type is specialized with the explicit
                                // generic arguments, so results carry a type with those arguments
                                // applied.
                                IReturnType localReturn = method.ReturnType;
                                if (localReturn != null)
                                    localReturn = localReturn.UpdateWithGenericArguments(
                                        method.Parent as IClassInterface, method,
                                        thisTypeDeclaration, null, _tempGenArgs, ignoreCase);

                                ExpressionResult result = new ExpressionResult(exp,
                                                                                exp.Identifiers.LastItem,
                                                                                method, method,
                                                                                localReturn);
                                newExpResults.Add(result);
                            }

                            // now copy this arraylist to the expression results
                            iden.Definition = (exp.Value = newExpResults);

                            return true;
                        }
                    }
                }
                else if (foundMember is PropertyCollection)
                {
                    // Only the first property or indexer in the collection is used. An empty
                    // collection still returns true, leaving Definition and Value as the empty
                    // list assigned before this call.
                    PropertyCollection propCollection = (PropertyCollection) foundMember;
                    if (propCollection.Count > 0)
                    {
                        iden.Definition = propCollection[0];
                        exp.Value = iden.Definition;
                    }
                    return true;
                }
                else if (foundMember is IndexerCollection)
                {
                    IndexerCollection indexerCollection = (IndexerCollection) foundMember;
                    if (indexerCollection.Count > 0)
                    {
                        iden.Definition = indexerCollection[0];
                        exp.Value = iden.Definition;
                    }
                    return true;
                }
                else if (foundMember is FieldCollection || foundMember is ConstantCollection ||
                         foundMember is EventCollection || foundMember is OperatorCollection)
                {
                    // check this file first
                    string exprFileUrl = exp.ProjectFile.FullName;

                    FieldCollection fieldColl = foundMember as FieldCollection;
                    if (fieldColl != null)
                    {
                        int limit = fieldColl.Count;
                        for (int i = 0; i < limit; ++i)
                        {
                            IField currentField = fieldColl[i];
                            if (currentField.ProjectFile != null && String.Equals(currentField.ProjectFile.FullName, exprFileUrl))
                            {
                                foundMember = currentField;
                                break;
                            }
                        }
                    }

                    ConstantCollection constColl = foundMember as ConstantCollection;
                    if (constColl != null)
                    {
                        int limit = constColl.Count;
                        for (int i = 0; i < limit; ++i)
                        {
                            IConstant currentConst = constColl[i];
                            if (currentConst.ProjectFile != null && String.Equals(currentConst.ProjectFile.FullName, exprFileUrl))
                            {
                                foundMember = currentConst;
                                break;
                            }
                        }
                    }

                    EventCollection eventColl = foundMember as EventCollection;
                    if (eventColl != null)
                    {
                        int limit = eventColl.Count;
                        for (int i = 0; i < limit; ++i)
                        {
                            IEvent currentEvent = eventColl[i];
                            if (currentEvent.ProjectFile != null && String.Equals(currentEvent.ProjectFile.FullName, exprFileUrl))
                            {
                                foundMember = currentEvent;
                                break;
                            }
                        }
                    }

                    OperatorCollection operColl = foundMember as OperatorCollection;
                    if (operColl != null)
                    {
                        int limit = operColl.Count;
                        for (int i = 0; i < limit; ++i)
                        {
                            IOperator currentOperator = operColl[i];
                            if (currentOperator.ProjectFile != null && String.Equals(currentOperator.ProjectFile.FullName, exprFileUrl))
                            {
                                foundMember = currentOperator;
                                break;
                            }
                        }
                    }
                }

                // convert to IMember if possible
                if (foundMember is IMember)
                {
                    IMember member = foundMember as IMember;
                    iden.Definition = member;

                    if (member.Parent != null && member.Parent.TypeDeclarations != null)
                    {
                        ITypeDeclaration tDecl = member.Parent.TypeDeclarations[member.ProjectFile.FullName];

                        if (member.ReturnType != null)
                        {
                            exp.Value = member.ReturnType.FindType(tDecl, member, ignoreCase, true);
                            exp.ReturnType = member.ReturnType;
                        }
                    }

                    return true;
                }
                else
                {
                    // catch all!
                    iden.Definition = foundMember;
                    exp.Value = foundMember;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Searches module members reachable from the file's namespace declaration. A match becomes
        /// a single result carrying the member and its type, resolved through the member's
        /// declaring type in the member's own file.
        /// </summary>
        private static bool UpdateResultsWithModuleMember(ArrayList expResults, ITypeDeclaration ntd, IExpression exp, IIdentifier iden, string name, bool ignoreCase)
        {
            IMember m = ntd.NamespaceDeclaration.SearchModuleMember(name, ignoreCase, false);
            if (m != null)
            {
                ExpressionResult newRes = new ExpressionResult(exp, iden, m);

                ITypeDeclaration mDecl = m.Parent.TypeDeclarations[m.ProjectFile.FullName];
                newRes.Value = m.ReturnType.FindType(mDecl, m, ignoreCase, true);
                newRes.ReturnType = m.ReturnType;

                expResults.Add(newRes);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Searches module types with the same backtick arity suffix as CollectTypeMatches, so a
        /// name with two type arguments looks for the "`2" form.
        /// </summary>
        private static bool UpdateResultsWithModuleType(ArrayList expResults, ITypeDeclaration ntd, IExpression exp, IIdentifier iden, string name, bool ignoreCase)
        {
            if (exp.InnerExpressions != null)
            {
                if (exp.InnerExpressions.Count == 1)
                {
                    IExpression innerMethodExp = exp.InnerExpressions[0];
                    if (innerMethodExp != null)
                    {
                        if (innerMethodExp.InnerExpressions != null)
                            name = name + "`" + innerMethodExp.InnerExpressions.Count.ToString();
                    }
                }
            }

            IType t = ntd.NamespaceDeclaration.SearchModuleType(name, ignoreCase, false);
            if (t != null)
            {
                ExpressionResult newRes = new ExpressionResult(exp, iden, t);
                expResults.Add(newRes);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only an unambiguous single result gets Set; an empty list or several candidates are left
        /// as they are.
        /// </summary>
        private static void CheckResultAfterUpdate(ArrayList results)
        {
            if (results.Count == 1)
            {
                ExpressionResult r = (ExpressionResult)results[0];
                r.Set();
            }
        }

        /// <summary>
        /// Infers the type of an implicitly typed local variable and returns true on every path. An
        /// initializer wins: it is evaluated and its Value and ReturnType are copied. A query
        /// variable instead gets the element type of its source sequence. Otherwise the variable's
        /// own return type is resolved.
        /// </summary>
        private static bool ResolveImplicitlyTypedVariable(ITypeDeclaration tDecl, ILocalVariable localVariable, IExpression exp, IIdentifier iden, string name, IMember thisMember, bool ignoreCase)
        {
            IExpression initExp = localVariable.InitExpression;
            if (initExp != null)
            {
                ExpressionEvaluator.Evaluate(initExp, ignoreCase);
                exp.Value = initExp.Value;
                exp.ReturnType = initExp.ReturnType;
                return true;
            }

            IVariable variable = localVariable as IVariable;
            if (variable != null)
            {
                IExpression queryExp = variable.QueryExpression;
                if (queryExp != null)
                {
                    // When the query source evaluates to a list of results, the first one is Set
                    // and used. Its value gives the source type either directly or, for a member,
                    // through that member's return type.
                    ExpressionEvaluator.Evaluate(queryExp, ignoreCase);
                    IType sourceType = queryExp.Value as IType;
                    IReturnType sourceReturnType = queryExp.ReturnType;
                    ArrayList sourceResults = queryExp.Value as ArrayList;
                    if (sourceResults != null && sourceResults.Count > 0)
                    {
                        ExpressionResult firstResult = sourceResults[0] as ExpressionResult;
                        firstResult.Set();
                        sourceType = firstResult.Value as IType;
                        if (sourceType == null)
                        {
                            IMember sourceMember = firstResult.Value as IMember;
                            if (sourceMember != null && sourceMember.ReturnType != null && sourceMember.ProjectFile != null &&
                                sourceMember.Parent != null && sourceMember.Parent.TypeDeclarations != null && sourceMember.Parent.TypeDeclarations.Count > 0)
                            {
                                ITypeDeclaration memberDecl = sourceMember.Parent.TypeDeclarations[sourceMember.ProjectFile.FullName];
                                if (memberDecl != null)
                                    sourceType = sourceMember.ReturnType.FindType(memberDecl, sourceMember, ignoreCase, false);
                            }
                        }
                        sourceReturnType = firstResult.ReturnType;
                    }

                    if (sourceType != null)
                    {
                        // Element type by source kind: IEnumerable`1 gives its first generic
                        // argument, non-generic IEnumerable gives System.Object, an array drops
                        // one dimension, and anything else is resolved through GetEnumerator and
                        // Current. If none applies, Value and ReturnType stay unchanged.
                        if (sourceType.FullyQualifiedName == "System.Collections.Generic.IEnumerable`1")
                        {
                            if (sourceReturnType != null && sourceReturnType.GenericArguments != null && sourceReturnType.GenericArguments.Count > 0)
                            {
                                exp.ReturnType = sourceReturnType.GenericArguments[0];
                                if (exp.ReturnType != null)
                                    exp.Value = exp.ReturnType.FindType(tDecl, thisMember, ignoreCase, false);
                            }
                        }
                        else if (sourceType.FullyQualifiedName == "System.Collections.IEnumerable")
                        {
                            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                            exp.Value = parserService.GetSystemClass("System.Object", true);
                        }
                        else if (sourceReturnType != null)
                        {
                            if (sourceReturnType.ArrayCount > 0)
                            {
                                // the element type of an array has one dimension less
                                exp.ReturnType = (IReturnType)sourceReturnType.Clone();
                                exp.ReturnType.SetArrayDimensions(new int[exp.ReturnType.ArrayCount - 1]);
                                exp.Value = exp.ReturnType.FindType(tDecl, thisMember, ignoreCase, false);
                            }
                            else
                            {
                                ResolveEnumeratedElementType(tDecl, exp, sourceReturnType, thisMember, ignoreCase);
                            }
                        }
                    }
                    return true;
                }
            }

            // Reached when there is neither an initializer nor a query source: the variable's
            // declared return type is resolved in the context of its parent member.
            exp.Value = ((IReturnTypeContent)localVariable).ReturnType.FindType(tDecl, ((IMemberChild)localVariable).Parent, ignoreCase, true);
            exp.ReturnType = localVariable.ReturnType;
            return true;
        }

        /// <summary>
        /// Finds the element type of a sequence through its GetEnumerator methods. For each
        /// overload whose return type has a Current property, one result is added. Its type comes
        /// from the source's single generic argument, from the argument at the position
        /// GetCreateQueryArgPosition reports, or from Current's own type. The results list replaces
        /// exp.Value, even when it is empty.
        /// </summary>
        private static void ResolveEnumeratedElementType(ITypeDeclaration tDecl, IExpression exp, IReturnType sourceReturnType, IMember thisMember, bool ignoreCase)
        {
            if (sourceReturnType != null)
            {
                IType sourceType = sourceReturnType.FindType(tDecl, thisMember, ignoreCase, false);
                if (sourceType != null)
                {
                    MethodCollection enumeratorMethods = MemberResolver.FindMember(sourceType, "GetEnumerator", ignoreCase) as MethodCollection;
                    if (enumeratorMethods != null && enumeratorMethods.Count > 0)
                    {
                        int limit = enumeratorMethods.Count;
                        ArrayList results = new ArrayList(limit);
                        for (int i = 0; i < limit; i++)
                        {
                            IMethod enumeratorMethod = enumeratorMethods[i];
                            if (enumeratorMethod.ReturnType != null)
                            {
                                object elementType = enumeratorMethod.ReturnType.FindType(tDecl, thisMember, ignoreCase, false);
                                IType enumeratorType = elementType as IType;
                                if (enumeratorType != null)
                                {
                                    IProperty currentProperty = MemberResolver.FindMember(enumeratorType, "Current", ignoreCase) as IProperty;
                                    if (currentProperty != null)
                                    {
                                        IReturnType elementReturnType = null;
                                        if (sourceReturnType.GenericArguments != null && sourceReturnType.GenericArguments.Count == 1)
                                        {
                                            elementReturnType = sourceReturnType.GenericArguments[0];
                                        }
                                        else
                                        {
                                            // With several generic arguments, the position maps
                                            // the IEnumerable parameter back to this type. For
                                            // example, with arguments K and V and position 1, the
                                            // element type is V.
                                            int pos = GetCreateQueryArgPosition(enumeratorMethod, sourceType as IClassInterface, ignoreCase);
                                            if (pos >= 0 && sourceReturnType.GenericArguments.Count > pos)
                                            {
                                                elementReturnType = sourceReturnType.GenericArguments[pos];
                                            }
                                            else
                                            {
                                                // look in the base types
                                                IClassInterface sourceInterface = sourceType as IClassInterface;
                                                if (sourceInterface != null && sourceInterface.BaseTypes != null && sourceInterface.TypeDeclarations != null)
                                                {
                                                    ReturnTypeCollection baseTypes = sourceInterface.BaseTypes;
                                                    for (int count = baseTypes.Count, j = 0; j < count; j++)
                                                    {
                                                        // Recurses into each base type with the same
                                                        // expression. The first recursion that leaves
                                                        // exp.Value non-null ends the whole search,
                                                        // discarding the results gathered so far.
                                                        ResolveEnumeratedElementType(tDecl, exp, baseTypes[j], thisMember, ignoreCase);
                                                        if (exp.Value != null)
                                                            return;
                                                    }
                                                }
                                            }
                                        }

                                        if (elementReturnType != null)
                                            elementType = elementReturnType.FindType(tDecl, enumeratorMethod, ignoreCase, false);
                                        else if (currentProperty.ReturnType != null)
                                        {
                                            elementReturnType = currentProperty.ReturnType;
                                            elementType = elementReturnType.FindType(tDecl, currentProperty, ignoreCase, false);
                                        }

                                        ExpressionResult result = new ExpressionResult(exp, exp.Identifiers.LastItem, elementType, elementType, elementReturnType);
                                        results.Add(result);
                                    }
                                }
                            }
                        }
                        exp.Value = results;
                    }
                }
            }
        }

        /// <summary>
        /// Returns which of a type's generic parameters is the element type of the IEnumerable`1 it
        /// implements, or -1. Direct base types are tried first, with each base resolved against
        /// every declaration of the type. Then each base is recursed into, and the position found
        /// there is mapped back through the argument names. For a class C with parameters K and V
        /// deriving from Base of V, where Base of T implements IEnumerable of T, the recursion
        /// yields 0, Base's argument 0 is named V, and V is at 1, so 1 is returned.
        /// </summary>
        private static int GetCreateQueryArgPosition(IMethod method, IClassInterface implementedType, bool ignoreCase)
        {
            if (implementedType != null)
            {
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                IClassInterface ienum2int = parserService.GetSystemClass("System.Collections.Generic.IEnumerable`1", true);
                ClassBaseCollection classParams = implementedType.TypeParameters;

                ReturnTypeCollection implements = implementedType.BaseTypes;
                if (implements != null)
                {
                    TypeDeclarationListDictionary typeDechs = implementedType.TypeDeclarations;
                    if (typeDechs != null)
                    {
                        int countDeclns = typeDechs.Count;
                        int count = implements.Count;

                        for (int i = 0; i < count; i++)
                        {
                            IReturnType implement = implements[i];

                            IType foundType = null;
                            for (int j = 0; j < countDeclns; j++)
                            {
                                // Each declaration of the type is tried until one resolves the
                                // base reference to the IEnumerable`1 system class.
                                foundType = implement.FindType(typeDechs[j], method, ignoreCase, false);

                                if (foundType != null && foundType == ienum2int)
                                    break;
                            }

                            if (foundType != null && foundType == ienum2int)
                            {
                                // found IEnumerable<>
                                if (implement.GenericArguments != null)
                                {
                                    if (implement.GenericArguments.Count == 1)
                                    {
                                        IReturnType genericArg = implement.GenericArguments[0];
                                        if (genericArg != null)
                                        {
                                            // A position of -1 means the argument is not marked as
                                            // a generic parameter, so it is matched by name
                                            // against the type's parameters. If no name matches,
                                            // the -1 is returned as is.
                                            if (genericArg.GenericParameterPosition == -1 && classParams != null)
                                            {
                                                // i need to search the generic parameters
                                                for (int j = classParams.Count, k = 0; k < j; k++)
                                                {
                                                    if (String.Compare(classParams[k].Name, genericArg.Name,  ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0)
                                                        return k;
                                                }
                                            }
                                        }

                                        return genericArg.GenericParameterPosition;
                                    }
                                }
                            }
                        }

                        // else keep recursing the tree
                        for (int i = 0; i < count; i++)
                        {
                            IReturnType implement = implements[i];

                            IClassInterface foundType = null;
                            for (int j = 0; j < countDeclns; j++)
                            {
                                foundType = implement.FindType(typeDechs[j], method, ignoreCase, false) as IClassInterface;

                                if (foundType != null)
                                    break;
                            }

                            // Positions from the recursion refer to the base type's parameters.
                            // The base reference's argument at that position is looked up by name
                            // among this type's parameters; without a name match, the base
                            // position is returned unchanged.
                            if (foundType != null)
                            {
                                int tempResult = GetCreateQueryArgPosition(method, foundType, ignoreCase);
                                if (tempResult >= 0)
                                {
                                    // When the base reference has no generic arguments or this
                                    // type has no parameters, the result is not used and the next
                                    // base type is tried.
                                    if (implement.GenericArguments != null && classParams != null)
                                    {
                                        IReturnType atArg = implement.GenericArguments[tempResult];
                                        string toFind = atArg.Name;
                                        // now find the position of this generic argument in the outer type's generic parameters
                                        for (int j = classParams.Count, k = 0; k < j; k++)
                                        {
                                            if (String.Compare(toFind, classParams[k].Name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0)
                                                return k;
                                        }

                                        return tempResult;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return -1;
        }
    }
}
