/*
 * Resolves the right-hand identifier of a member access expression against whatever its left-hand
 * side evaluated to, and writes the result into the expression's Value and ReturnType and into the
 * identifier's Definition. ResolveExpression evaluates the left side and records any explicit type
 * arguments. It then runs ProcessExpressionResult once per candidate, when the left side produced
 * a list of ExpressionResult, or once on the plain value. ProcessExpressionResult tries the
 * namespace, type, method, query variable and property handlers in that order, and most of them
 * end in EvaluateMemberDefinition, which does the lookup, merges extension methods and specializes
 * generics. A static stack guards against re-entrant resolution, and static fields carry the type
 * arguments and the last resolved member between these methods until Reset clears them.
 */
using System;
using System.Collections;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;
using TalreLio.Refactoring.Utils;

namespace ExpressionEvaluatorSupport
{
    /// <summary>
    /// Resolves member access expressions, including members of the Visual Basic My namespace.
    /// </summary>
    internal sealed class MyNamespaceResolver
    {
        /// <summary>
        /// Fully qualified class names handed to GetSystemClass with the caller's case sensitivity:
        /// the fallback for My.Application, and the targets for My.Computer and My.User.
        /// </summary>
        const string microsoftVisualBasicApplicationServicesWindowsFormsApplicationBase = "Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase";
        const string microsoftVisualBasicDevicesComputer = "Microsoft.VisualBasic.Devices.Computer";
        const string microsoftVisualBasicApplicationServicesUser = "Microsoft.VisualBasic.ApplicationServices.User";
        /// <summary>
        /// Switch labels for EvaluateNamespace. They are lower case because the identifier is
        /// lowered with the invariant culture before the switch, so a label containing a capital
        /// letter would never match.
        /// </summary>
        const string application = "application";
        const string computer = "computer";
        const string forms = "forms";
        const string resources = "resources";
        const string settings = "settings";
        const string user = "user";
        const string webServices = "webservices";

        /// <summary>
        /// Last member resolved by EvaluateMemberDefinition. Every ResolveExpression call clears it
        /// first, so after a call it is null unless that call reached a single IMember result. It
        /// is static and therefore shared by every caller.
        /// </summary>
        static IMember previousResult = null;
        /// <summary>
        /// Explicit type arguments taken from the second inner expression of the access being
        /// resolved. ResolveExpression sets it, and EvaluateMemberDefinition reads it to filter and
        /// specialize overloads. It is null when that inner expression did not evaluate to a
        /// ReturnTypeCollection.
        /// </summary>
        static ReturnTypeCollection previousGenericArguments;

        /// <summary>
        /// Expressions currently being resolved, with the most recent on top. ResolveExpression
        /// pushes on entry and pops in its finally block, and reads the contents to stop a third
        /// nested resolution of the same expression.
        /// </summary>
        static Stack expressions = new Stack(); // test for circular dependencies

        /// <summary>
        /// Member recorded by the most recent ResolveExpression call. It must be read right after
        /// that call, because the next call clears it.
        /// </summary>
        internal static IMember ResolvedMember
        {
            get
            {
                return previousResult;
            }
        }

        public MyNamespaceResolver()
        {
        }

        /// <summary>
        /// Resolves one member access expression in place. It requires exactly one identifier and
        /// at most two inner expressions: the left side at index 0 and an optional type argument
        /// list at index 1. When the left side has several candidates, Value becomes an ArrayList
        /// of ExpressionResult and ReturnType becomes null.
        /// </summary>
        internal static void ResolveExpression(IExpression expression, bool caseSensitive)
        {
            IExpression parentExpression;
            // Stack.Peek throws on an empty stack, so the count is checked first. The top entry is
            // the expression whose resolution led to this nested call, if there is one.
            if (expressions != null && expressions.Count > 0)
            {
                parentExpression = expressions.Peek() as IExpression;
            }
            else
            {
                parentExpression = null;
            }
            // Re-entry guard. Stack.ToArray lists items from the top down, so index 0 is the
            // current top. If this expression is on top and also appears deeper, it is already
            // being resolved twice. Example: with the stack [e, a, e] from top down and e arriving
            // again, index 2 matches and the call returns. With [e, a], the call goes on and
            // pushes e a second time.
            if (parentExpression != null && parentExpression == expression)
            {
                Object[] expressionList = expressions.ToArray();
                if (expressionList != null && expressionList.Length > 1)
                {
                    for (int i = 1; i < expressionList.Length; i++)
                    {
                        if (expressionList[i] is IExpression expressionContent &&
                            expressionContent == expression)
                        {
                            // Returning here, before the try, means nothing was pushed, so no pop
                            // is needed.
                            return;
                        }
                    }
                }
            }
            // Pushed just before the try so that the finally block pops exactly this entry on
            // every later exit, including early returns and exceptions.
            expressions.Push(expression);
            try
            {
                // Cleared first so that ResolvedMember never reports a member from an earlier
                // expression.
                previousResult = null;
                //test for invalid member access expressions
                if (expression.InnerExpressions.Count > 2 ||
                    expression.Identifiers.Count != 1)
                {
                    // An invalid shape is logged through the handled exception service rather than
                    // thrown. The expression keeps whatever Value it had, and the finally block
                    // still pops it.
                    IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledException.LogExceptionHandler(new ExpressionException(
                        expression,
                        "error: invalid member access expression"));
                    return;
                }
                // Declaration of the enclosing type in the expression's own file. Its namespace
                // declaration is the scope for the namespace, module and extension method searches
                // that follow.
                ITypeDeclaration expressionTypeDeclaration = expression.ParentType.TypeDeclarations[expression.ProjectFile.FullName];
                INamespaceDeclaration namespaceDeclaration =
                    expressionTypeDeclaration.NamespaceDeclaration;
                // Only the last identifier is used; the shape check above guarantees there is
                // exactly one.
                IExpression previous = expression.InnerExpressions[0];
                IIdentifier lastIdentifier = expression.Identifiers.LastItem;
                string identifier = lastIdentifier.Name;
                // The left side is evaluated first, because its Value and ReturnType decide which
                // handler in ProcessExpressionResult applies.
                PrimaryExpressionEvaluator.Evaluate(previous, caseSensitive);
                Object previousValue = previous.Value;
                IReturnType previousReturnType = previous.ReturnType;
                // Reset to an empty collection on each call, so type arguments from an earlier
                // expression do not carry over into this one.
                previousGenericArguments = new ReturnTypeCollection();
                if (expression.InnerExpressions.Count == 2)
                {
                    // The second inner expression holds the type argument list. If its value is
                    // not a ReturnTypeCollection, the field becomes null, and the overload filter
                    // in EvaluateMemberDefinition then applies no type argument limit.
                    ExpressionEvaluator.Evaluate(expression.InnerExpressions[1], caseSensitive);
                    previousGenericArguments = expression.InnerExpressions[1].Value as ReturnTypeCollection;
                    // Explicit type arguments are recorded on the nearest enclosing invocation in
                    // the parser's MethodGenericArguments. This happens only when nothing
                    // non-empty is stored there yet, so the first non-empty list wins.
                    IExpression parentInvocationExpression = expression.FindByTypeFromParent(ExpressionType.Invocation);
                    if (parentInvocationExpression != null &&
                        previousGenericArguments != null)
                    {
                        if (previousGenericArguments.Count > 0)
                        {
                            IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                            if (parser.MethodGenericArguments[parentInvocationExpression] == null ||
                                parser.MethodGenericArguments[parentInvocationExpression].Count == 0)
                            {
                                parser.MethodGenericArguments[parentInvocationExpression] = previousGenericArguments;
                            }
                        }
                    }
                }
                // When the left side resolved to several candidates, each ExpressionResult is
                // resolved on its own and the outcomes are flattened into a single list.
                ArrayList arrayListResult = previousValue as ArrayList;
                if (arrayListResult != null)
                {
                    ArrayList newResult = new ArrayList();
                    for (int i = 0, count = arrayListResult.Count;
                        i < count; i++)
                    {
                        ExpressionResult result = arrayListResult[i] as ExpressionResult;
                        // Set is called before the try and Restore in the finally, so every
                        // candidate that was set is restored even if its resolution throws.
                        result?.Set();
                        try
                        {
                            if (result != null)
                            {
                                // Cleared for each candidate so that a value left over from the
                                // previous candidate is not taken as this candidate's result.
                                expression.Value = null;
                                expression.ReturnType = null;
                                if (ProcessExpressionResult(
                                    result,
                                    namespaceDeclaration,
                                    expressionTypeDeclaration,
                                    previous,
                                    result.Value,
                                    result.ReturnType,
                                    expression,
                                    lastIdentifier,
                                    identifier,
                                    caseSensitive))
                                {
                                    // A candidate that produced a list, such as overloads or
                                    // extension methods, contributes all of its entries, and
                                    // continue skips the single-result wrap below. Example: one
                                    // candidate giving a list of 3 and another giving a type
                                    // produce 4 entries.
                                    if (expression.Value != null)
                                    {
                                        if (expression.Value is ArrayList)
                                        {
                                            ArrayList sr = (ArrayList)expression.Value;
                                            newResult.AddRange(sr);
                                            continue;
                                        }
                                    }
                                    if (expression.Value != null)
                                    {
                                        // A single result is wrapped together with the
                                        // identifier's current Definition and the candidate's
                                        // Value and ReturnType.
                                        ExpressionResult ExpressionResult = new ExpressionResult(expression, lastIdentifier, lastIdentifier.Definition, expression.Value, expression.ReturnType);
                                        newResult.Add(ExpressionResult);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            result?.Restore();
                        }
                    }
                    // ReturnType is null for a list because the entries may have different types.
                    // If no candidate produced anything, control falls through, and the ArrayList
                    // itself is passed as the left value to ProcessExpressionResult below.
                    if (newResult != null)
                    {
                        if (newResult.Count > 0)
                        {
                            expression.Value = newResult;
                            expression.ReturnType = null;
                            return;
                        }
                    }
                }
                // Plain resolution against the left side's value, with no candidate
                // ExpressionResult.
                bool flag = ProcessExpressionResult(
                    null,
                    namespaceDeclaration,
                    expressionTypeDeclaration,
                    previous,
                    previousValue,
                    previousReturnType,
                    expression,
                    lastIdentifier,
                    identifier,
                    caseSensitive);
            }
            finally
            {
                // Count is checked because Stack.Pop throws on an empty stack, which happens if
                // Reset ran during the resolution.
                if (expressions.Count > 0)
                {
                    expressions.Pop();
                }
            }
        }

        /// <summary>
        /// Clears the recursion stack and both static fields. Because they are static, state from
        /// one resolution stays visible to later calls until this method runs.
        /// </summary>
        internal static void Reset()
        {
            expressions.Clear();
            previousResult = null;
            previousGenericArguments = null;
        }

        /// <summary>
        /// Tries the handlers in a fixed order and stops at the first one that claims the left
        /// side's value. The order matters: a local variable from a query reaches
        /// EvaluateVariableWithQuery before EvaluateProperty, which accepts any ILocalVariable.
        /// Returns false when no handler matches, and exp is then left as the caller set it.
        /// </summary>
        static bool ProcessExpressionResult(
            ExpressionResult expressionResult,
            INamespaceDeclaration namespaceDeclaration,
            ITypeDeclaration expressionTypeDeclaration,
            IExpression previous,
            Object previousValue,
            IReturnType previousReturnType,
            IExpression expression,
            IIdentifier lastIdentifier,
            string identifier,
            bool caseSensitive)
        {
            if (EvaluateNamespace(namespaceDeclaration, previousValue, expression, lastIdentifier, identifier, caseSensitive))
            {
                return true;
            }
            if (EvaluateType(expressionResult, previousValue, previousReturnType, previous, expression, identifier, caseSensitive))
            {
                return true;
            }
            if (EvaluateMethodCollection(expressionResult, expressionTypeDeclaration, previousValue, previousReturnType, previous, expression, identifier, caseSensitive))
            {
                return true;
            }
            if (EvaluateVariableWithQuery(expressionResult, expressionTypeDeclaration, previousValue, previousReturnType, previous, expression, lastIdentifier, identifier, caseSensitive))
            {
                return true;
            }
            if (EvaluateProperty(expressionResult, expressionTypeDeclaration, previousValue, previousReturnType, previous, expression, identifier, caseSensitive))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up identifier on type and stores the outcome on exp. The outcome can be a type, an
        /// indexer, a list of ExpressionResult for overloads or extension methods, or the type
        /// named by a member's return type. Steps run in this order: property-chain re-resolution,
        /// plain lookup, System.Array fallback, extension methods, groups, enum members, single
        /// members, mixed lists, and finally nested types of the left side. Most steps return as
        /// soon as they store a result.
        /// </summary>
        static void EvaluateMemberDefinition(
            ExpressionResult expressionResult,
            IType type,
            string identifier,
            IExpression exp,
            Object previousValue,
            IReturnType previousReturnType,
            IExpression previous,
            bool caseSensitive)
        {
            // Nothing can be looked up without a type, so exp is left as it was.
            if (type == null)
            {
                return;
            }
            Object mem = null;
            IExpression innerExpression = null;
            IIdentifier innerExpressionIdentifier = null;
            // Takes the left side's own first inner expression, which is the a in a.b when
            // resolving a.b.c. This handles chains that pass through a property.
            if (previous != null)
            {
                if (previous.InnerExpressions != null)
                {
                    if (previous.InnerExpressions.Count > 0)
                    {
                        innerExpression = previous.InnerExpressions[0] as IExpression;
                    }
                }
            }
            if (innerExpression != null &&
                innerExpression.ExpressionType.Equals(ExpressionType.MemberAccess))
            {
                if (innerExpression.Identifiers != null)
                {
                    if (innerExpression.Identifiers.Count > 0)
                    {
                        innerExpressionIdentifier = innerExpression.Identifiers[0];
                        if (innerExpressionIdentifier != null)
                        {
                            if (innerExpressionIdentifier.Definition != null)
                            {
                                // When that first identifier is defined as a property, the lookup
                                // uses the four-argument overload with true as its third argument,
                                // and the inner expression may be re-resolved below.
                                if (innerExpressionIdentifier.Definition is IPropertyBase)
                                {
                                    mem = MemberLookupHelper.LookupMember(type, identifier, true, caseSensitive);
                                    if (mem != null)
                                    {
                                        IExpression parentMemberAccessExpression = null;
                                        // For a method group, the invocation two levels above exp
                                        // is evaluated with its inner expressions at index 0 and
                                        // 1. This lets the overload choice settle before the chain
                                        // is re-resolved.
                                        if (mem is MethodCollection)
                                        {
                                            if (exp.Parent != null)
                                            {
                                                if (exp.Parent is IExpression)
                                                {
                                                    parentMemberAccessExpression = ((IExpression)exp.Parent).Parent as IExpression;
                                                    if (parentMemberAccessExpression != null)
                                                    {
                                                        if (parentMemberAccessExpression.InnerExpressions != null)
                                                        {
                                                            if (parentMemberAccessExpression.InnerExpressions.Count > 1)
                                                            {
                                                                bool isOK = InvocationExpression.TryEvaluateMethod(expressionResult, parentMemberAccessExpression, parentMemberAccessExpression.InnerExpressions[0],
                                                                       (MethodCollection)mem, parentMemberAccessExpression.InnerExpressions[1], caseSensitive, false);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // && binds tighter than ||, so this branch runs when the
                                        // parent invocation got a value, or when mem is neither a
                                        // method group nor an event. It collects type candidates
                                        // for the inner identifier again, then copies the inner
                                        // expression's Value and ReturnType up to previous and
                                        // into the local copies used by the rest of this method.
                                        if (parentMemberAccessExpression != null &&
                                            parentMemberAccessExpression.Value != null ||
                                            !(mem is MethodCollection) &&
                                            !(mem is IEvent))
                                        {
                                            IType innerExpressionIdentifierType = innerExpression.ParentType;
                                            SimpleNameResolver.CollectTypeCandidates(new ArrayList(), innerExpressionIdentifierType, innerExpression, innerExpressionIdentifier, caseSensitive);
                                            innerExpressionIdentifier.Definition = innerExpression.Value;
                                            previousValue = previous.Value = innerExpression.Value;
                                            previousReturnType = previous.ReturnType = innerExpression.ReturnType;
                                        }
                                        else
                                        {
                                            // Dropping mem sends the identifier to the ordinary
                                            // lookup below.
                                            mem = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (mem == null)
            {
                // Ordinary lookup. If a case-sensitive lookup fails inside a constructor whose
                // region starts at line -1 and column -1, it is retried with false in the argument
                // position where caseSensitive is passed here.
                mem = MemberLookupHelper.LookupMember(type, identifier, caseSensitive);
                if (mem == null &&
                    caseSensitive &&
                    exp != null)
                {
                    IMethod parentMethod = exp.ParentMember as IMethod;
                    if (parentMethod != null)
                    {
                        if (parentMethod.IsConstructor)
                        {
                            if (parentMethod.Region != null)
                            {
                                if (parentMethod.Region.StartLine == -1)
                                {
                                    if (parentMethod.Region.StartColumn == -1)
                                    {
                                        mem = MemberLookupHelper.LookupMember(type, identifier, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // When a static member is reached through a type, and the member's project file has a
            // project, the left side's first identifier is defined as that type.
            if (mem != null &&
                previousValue is IType &&
                mem is IMember)
            {
                if (((IMember)mem).IsStatic &&
                    innerExpression != null &&
                    innerExpressionIdentifier != null)
                {
                    if (((IMember)mem).ProjectFile != null)
                    {
                        if (((IMember)mem).ProjectFile.Project != null)
                        {
                            innerExpressionIdentifier.Definition = previousValue;
                        }
                    }
                }
            }
            // Members not found on an array are looked up on System.Array. For example, Length on
            // a value whose ReturnType has ArrayCount 1 is found on System.Array.
            if (mem == null &&
                previous != null &&
                previousReturnType != null)
            {
                if (previousReturnType.ArrayCount > 0)
                {
                    mem = MemberLookupHelper.LookupMember(((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetSystemClass("System.Array", caseSensitive), identifier, caseSensitive);
                }
            }
            // The scope for the extension method search and for generic specialization is the
            // declaration that contains exp, in exp's file, not the type being searched.
            IType expressionType = exp.ParentType;
            ITypeDeclaration expressionTypeDeclaration = expressionType.TypeDeclarations[exp.ProjectFile.FullName];
            // && binds tighter than ||, so extension methods are searched when nothing was found,
            // when a non-method member was found, or when a method group was found. A single
            // IMethod skips the search.
            if (mem == null ||
                mem is IMember &&
                !(mem is IMethod) ||
                mem is MethodCollection)
            {
                INamespaceDeclaration namespaceDeclaration = expressionTypeDeclaration.NamespaceDeclaration;
                MethodCollection extensionMethodTarget = MemberLookupHelper.FindExtensionMethods(type, namespaceDeclaration, identifier, caseSensitive) as MethodCollection;
                if (extensionMethodTarget != null)
                {
                    if (extensionMethodTarget.Count > 0)
                    {
                        // Instance overloads are appended to the extension list so that both sets
                        // are offered together. AddRange adds them to the collection returned by
                        // FindExtensionMethods.
                        if (mem is MethodCollection)
                        {
                            extensionMethodTarget.AddRange((MethodCollection)mem);
                        }
                        int extensionMethodTargetCount = extensionMethodTarget.Count;
                        // The capacity leaves room for one extra entry when mem was found.
                        // Example: 2 extension methods plus a group of 3 instance overloads give 5
                        // method entries.
                        ArrayList allMethodCollection = new ArrayList(mem != null ? extensionMethodTargetCount + 1 : extensionMethodTargetCount);
                        // A non-method member with the same name is placed first in the list. Its
                        // return type is specialized with the left side's generic arguments but
                        // without the explicit type arguments.
                        if (mem is IMember memberAsIMember)
                        {
                            IReturnType memberAsIMemberReturnType = memberAsIMember.ReturnType;
                            ExpressionResult memExpressionResult = new ExpressionResult(
                                exp,
                                exp.Identifiers.LastItem,
                                memberAsIMember,
                                memberAsIMember,
                                memberAsIMemberReturnType.UpdateWithGenericArguments(expressionType as IClassInterface, (IMethod)null, expressionTypeDeclaration, previousReturnType?.GenericArguments, null, caseSensitive)
                                );
                            allMethodCollection.Add(memExpressionResult);
                        }
                        for (int i = 0; i < extensionMethodTargetCount; i++)
                        {
                            IMethod method = extensionMethodTarget[i];
                            // Each method's return type goes through UpdateWithGenericArguments
                            // with the left side's generic arguments and with
                            // previousGenericArguments.
                            IReturnType methodReturnType = method.ReturnType.UpdateWithGenericArguments(
                                expressionType as IClassInterface,
                                method,
                                expressionTypeDeclaration,
                                previousReturnType?.GenericArguments,
                                previousGenericArguments,
                                caseSensitive);
                            ParameterCollection methodParameters = null;
                            // Parameters are specialized only when the left side has generic
                            // arguments. The work is done on clones of the collection and of each
                            // parameter, and otherwise null is passed on.
                            if (previousReturnType != null &&
                                previousReturnType.GenericArguments != null &&
                                previousReturnType.GenericArguments.Count > 0)
                            {
                                methodParameters = method.Parameters;
                                if (methodParameters != null)
                                {
                                    methodParameters = (ParameterCollection)methodParameters.Clone();
                                    for (int pi = methodParameters.Count, pic = 0; pic < pi; pic++)
                                    {
                                        IParameter parameter = (IParameter)methodParameters[pic].Clone();
                                        parameter.ReturnType = parameter.ReturnType.UpdateWithGenericArguments(
                                            method.Parent as IClassInterface,
                                            method,
                                            expressionTypeDeclaration,
                                            previousReturnType?.GenericArguments,
                                            previousGenericArguments,
                                            caseSensitive);
                                        methodParameters[pic] = parameter;
                                    }
                                }
                            }
                            ExpressionResult methodExpressionResult = new ExpressionResult(
                                exp,
                                exp.Identifiers.LastItem,
                                method,
                                method,
                                methodReturnType,
                                methodParameters
                                );
                            allMethodCollection.Add(methodExpressionResult);
                        }
                        // The identifier and the expression get the same list, so both show every
                        // candidate.
                        exp.Identifiers.LastItem.Definition = exp.Value = allMethodCollection;
                    }
                }
                // Once any extension method has been found, the method ends here, and the group
                // and member handling below is not reached.
                if (extensionMethodTarget != null)
                {
                    if (extensionMethodTarget.Count > 0)
                    {
                        return;
                    }
                }
            }
            // The found member becomes the identifier's definition before its kind is examined;
            // later steps may replace that definition.
            if (mem != null)
            {
                if (exp != null)
                {
                    if (exp.Identifiers != null)
                    {
                        if (exp.Identifiers.Count > 0)
                        {
                            exp.Identifiers.LastItem.Definition = mem;
                        }
                    }
                }
                // Types, indexers, and method or indexer groups become exp.Value themselves, and
                // groups are then expanded into ExpressionResult lists.
                if (
                    (mem is IType ||
                    mem is IIndexer ||
                    mem is MethodCollection ||
                    mem is IndexerCollection))
                {
                    if (exp != null)
                    {
                        exp.Value = mem;
                    }
                    MethodCollection methodCollection = mem as MethodCollection;
                    if (methodCollection != null)
                    {
                        if (methodCollection.Count > 0)
                        {
                            ArrayList extensionMethodList = new ArrayList(methodCollection.Count);
                            for (int i = 0, count = methodCollection.Count;
                                i < count; i++)
                            {
                                IMethod member = methodCollection[i];
                                // Overloads with fewer type parameters than the number of explicit
                                // type arguments are skipped. Example: two type arguments drop an
                                // overload with one type parameter but keep one with two.
                                if (previousGenericArguments != null && member.TypeParameters != null && previousGenericArguments.Count > member.TypeParameters.Count) 
                                {
                                    continue;
                                }
                                IReturnType returnType = member.ReturnType;
                                if (returnType != null)
                                {
                                    returnType = returnType.UpdateWithGenericArguments(
                                        member.Parent as IClassInterface,
                                        member,
                                        expressionTypeDeclaration,
                                        previousReturnType?.GenericArguments,
                                        previousGenericArguments,
                                        caseSensitive);
                                }

                                ParameterCollection pc = null; ;
                                if (previousReturnType != null &&
                                    previousReturnType.GenericArguments != null &&
                                    previousReturnType.GenericArguments.Count > 0)
                                {
                                    pc = member.Parameters;
                                    if (pc != null)
                                    {
                                        pc = (ParameterCollection)pc.Clone();
                                        for (int pi = pc.Count, pic = 0; pic < pi; pic++)
                                        {
                                            IParameter parameter = (IParameter)pc[pic].Clone();
                                            parameter.ReturnType = parameter.ReturnType.UpdateWithGenericArguments(
                                                member.Parent as IClassInterface,
                                                member,
                                                expressionTypeDeclaration,
                                                previousReturnType?.GenericArguments,
                                                previousGenericArguments,
                                                caseSensitive);
                                            pc[pic] = parameter;
                                        }
                                    }
                                }
                                // Each kept overload is wrapped with its own specialized return
                                // type and parameters. The parameters are null when the left side
                                // has no generic arguments.
                                ExpressionResult result = new ExpressionResult(exp, exp.Identifiers.LastItem, member, member, returnType, pc);
                                extensionMethodList.Add(result);
                            }
                            // Assigned even when every overload was skipped, so exp.Value can be
                            // an empty list.
                            exp.Identifiers.LastItem.Definition = exp.Value = extensionMethodList;
                            return;
                        }
                    }
                    // Indexer groups are expanded in the same way, but with no method passed for
                    // specialization and without specializing parameters.
                    IndexerCollection indexerCollection = mem as IndexerCollection;
                    if (indexerCollection != null)
                    {
                        if (indexerCollection.Count > 0)
                        {
                            ArrayList extensionIndexerList = new ArrayList(indexerCollection.Count);
                            for (int i = 0, count = indexerCollection.Count;
                                i < count; i++)
                            {
                                IIndexer member = indexerCollection[i];
                                IReturnType returnType = member.ReturnType;
                                if (returnType != null)
                                {
                                    returnType = returnType.UpdateWithGenericArguments(
                                         member.Parent as IClassInterface,
                                         (IMethod)null,
                                         expressionTypeDeclaration,
                                         previousReturnType?.GenericArguments,
                                         previousGenericArguments,
                                         caseSensitive);
                                }

                                ExpressionResult result = new ExpressionResult(exp, exp.Identifiers.LastItem, member, member, returnType);
                                extensionIndexerList.Add(result);
                            }
                            exp.Identifiers.LastItem.Definition = exp.Value = extensionIndexerList;
                            return;
                        }
                    }
                    // Reached for a type, a single indexer or an empty group. An existing
                    // ReturnType is passed through InvocationExpression.ResolveGenericReturnType
                    // and replaced by its output.
                    IMember fakeMethod = null;
                    if (exp.ReturnType != null)
                    {
                        IClassBase xReturnTypeClass = null;
                        IReturnType xReturnType = null;
                        InvocationExpression.ResolveGenericReturnType(exp, fakeMethod, caseSensitive, out xReturnTypeClass, out xReturnType);
                        exp.ReturnType = xReturnType;
                    }
                    return;
                }
                // Groups of properties, fields, constants, events and operators are reduced to
                // their first element, which then goes through the enum and member handling below.
                PropertyCollection readablePropertyCollection = mem as PropertyCollection;
                if (readablePropertyCollection != null)
                {
                    if (readablePropertyCollection.Count > 0)
                    {
                        mem = readablePropertyCollection[0];
                    }
                }
                FieldCollection fieldCollection = mem as FieldCollection;
                if (fieldCollection != null)
                {
                    if (fieldCollection.Count > 0)
                    {
                        mem = fieldCollection[0];
                    }
                }
                ConstantCollection constantCollection = mem as ConstantCollection;
                if (constantCollection != null)
                {
                    if (constantCollection.Count > 0)
                    {
                        mem = constantCollection[0];
                    }
                }
                EventCollection eventCollection = mem as EventCollection;
                if (eventCollection != null)
                {
                    if (eventCollection.Count > 0)
                    {
                        mem = eventCollection[0];
                    }
                }
                OperatorCollection operatorCollection = mem as OperatorCollection;
                if (operatorCollection != null)
                {
                    if (operatorCollection.Count > 0)
                    {
                        mem = operatorCollection[0];
                    }
                }
                ITypeDeclaration memberTypeDeclaration = null;
                // An enum member's value is the type named by its return type. That type is found
                // in the enum's declaration for the member's file, or in exp's declaration when
                // that one is missing.
                IEnumMember enumMember = mem as IEnumMember;
                if (enumMember != null)
                {
                    if (enumMember.Parent != null)
                    {
                        if (enumMember.Parent.TypeDeclarations != null)
                        {
                            memberTypeDeclaration = enumMember.Parent.TypeDeclarations[enumMember.ProjectFile.FullName];
                        }
                    }
                    if (memberTypeDeclaration == null)
                    {
                        memberTypeDeclaration = exp.ParentTypeDeclaration;
                    }
                    if (enumMember.ReturnType != null)
                    {
                        exp.Value = enumMember.ReturnType.FindType(memberTypeDeclaration, (IMember)null, caseSensitive, true);
                    }
                    exp.ReturnType = enumMember.ReturnType;
                    return;
                }
                IMember memberIMember = mem as IMember;
                if (memberIMember != null)
                {
                    // Records the member so that ResolvedMember can report it after
                    // ResolveExpression returns.
                    previousResult = memberIMember;
                    if (memberIMember.Parent != null)
                    {
                        if (memberIMember.Parent.TypeDeclarations != null)
                        {
                            if (memberIMember.ProjectFile != null)
                            {
                                memberTypeDeclaration = memberIMember.Parent.TypeDeclarations[memberIMember.ProjectFile.FullName];
                            }
                        }
                    }
                    // Falls back to exp's declaration when the member's own declaration for its
                    // file cannot be found, for example when the member has no project file.
                    if (memberTypeDeclaration == null)
                    {
                        memberTypeDeclaration = exp.ParentTypeDeclaration;
                    }
                    // A virtual property with an owner is resolved through that owner. The
                    // identifier is defined as the owner, then the query-variable and property
                    // handlers run with the owner as the left value and no return type.
                    // EvaluateProperty calls back into this method with the type the owner names.
                    if (memberIMember is IVirtualProperty memberAsIVirtualProperty)
                    {
                        if (memberAsIVirtualProperty.Owner != null)
                        {
                            if (exp != null)
                            {
                                if (exp.Identifiers != null)
                                {
                                    if (exp.Identifiers.Count > 0)
                                    {
                                        exp.Identifiers.LastItem.Definition = memberAsIVirtualProperty.Owner;
                                    }
                                }
                            }
                            if (EvaluateVariableWithQuery(expressionResult, expressionTypeDeclaration, memberAsIVirtualProperty.Owner, null, previous, exp, exp.Identifiers.LastItem, identifier, caseSensitive))
                            {
                                return;
                            }
                            if (EvaluateProperty(expressionResult, expressionTypeDeclaration, memberAsIVirtualProperty.Owner, null, previous, exp, identifier, caseSensitive))
                            {
                                return;
                            }
                        }
                    }

                    // Value becomes the type the member's return type names, and ReturnType is
                    // specialized with the left side's arguments and the explicit type arguments.
                    // Without a return type, ReturnType becomes null and Value is not changed.
                    if (memberIMember.ReturnType != null)
                    {
                        exp.Value = memberIMember.ReturnType.FindType(memberTypeDeclaration, memberIMember, caseSensitive, true);
                        exp.ReturnType = memberIMember.ReturnType.UpdateWithGenericArguments(
                            type as IClassInterface,
                            mem as IMethod,
                            expressionTypeDeclaration,
                            previousReturnType?.GenericArguments,
                            previousGenericArguments,
                            caseSensitive
                            );
                    }
                    else
                    {
                        exp.ReturnType = memberIMember.ReturnType;
                    }
                    return;
                }
                // For a mixed list, the first constant or field found becomes Value at once.
                // Otherwise every property is gathered into a PropertyCollection that becomes
                // Value, and that collection may be empty.
                ArrayList memberArrayList = mem as ArrayList;
                if (memberArrayList != null)
                {
                    int count = memberArrayList.Count;
                    readablePropertyCollection = new PropertyCollection(count);
                    for (int i = 0;
                        i < count; i++)
                    {
                        if (memberArrayList[i] is IMethod)
                        {
                        }
                        else if (memberArrayList[i] is IConstant ||
                            memberArrayList[i] is IField)
                        {
                            exp.Value = memberArrayList[i];
                            return;
                        }
                        else if (memberArrayList[i] is IProperty)
                        {
                            readablePropertyCollection.Add(memberArrayList[i] as IProperty);
                        }
                    }
                    exp.Value = readablePropertyCollection;
                    return;
                }
                // Any other kind of found member leaves exp.Value unchanged.
                return;
            }
            // No member was found, so a nested type of the left side's class or interface is
            // tried. Value and the identifier's Definition are set even when the search returns
            // null.
            if (previous != null &&
                previousValue is IClassInterface)
            {
                exp.Value = ((IClassInterface)previousValue).SearchInnerType(identifier, caseSensitive);
                if (exp.Identifiers != null)
                {
                    if (exp.Identifiers.Count > 0)
                    {
                        exp.Identifiers.LastItem.Definition = exp.Value;
                        if (exp.Value != null)
                        {
                            // When a nested type is reached through a member, such as a.B where a
                            // is a field, the member's identifier is redefined as the type its
                            // return type names. That type is resolved with the case sensitivity
                            // of the member's own project.
                            if (exp.Value is IType &&
                                innerExpression != null)
                            {
                                if (innerExpression.ExpressionType.Equals(ExpressionType.MemberAccess))
                                {
                                    if (innerExpression.Identifiers != null)
                                    {
                                        if (innerExpression.Identifiers.Count > 0)
                                        {
                                            innerExpressionIdentifier = innerExpression.Identifiers[0];
                                            if (innerExpressionIdentifier != null)
                                            {
                                                if (innerExpressionIdentifier.Definition != null)
                                                {
                                                    IMember innerExpressionIdentifierMember = innerExpressionIdentifier.Definition as IMember;
                                                    if (innerExpressionIdentifierMember != null)
                                                    {
                                                        if (innerExpressionIdentifierMember.ReturnType != null)
                                                        {
                                                            if (innerExpressionIdentifierMember.Parent != null)
                                                            {
                                                                if (innerExpressionIdentifierMember.Parent.TypeDeclarations != null)
                                                                {
                                                                    if (innerExpressionIdentifierMember.Parent.TypeDeclarations.Count > 0)
                                                                    {
                                                                        if (innerExpressionIdentifierMember.ProjectFile != null)
                                                                        {
                                                                            if (innerExpressionIdentifierMember.ProjectFile.Project != null)
                                                                            {
                                                                                ITypeDeclaration innerExpressionIdentifierMemberTypeDeclaration = innerExpressionIdentifierMember.Parent.TypeDeclarations[innerExpressionIdentifierMember.ProjectFile.FullName];
                                                                                if (innerExpressionIdentifierMemberTypeDeclaration != null)
                                                                                {
                                                                                    innerExpressionIdentifier.Definition = innerExpressionIdentifierMember.ReturnType.FindType(innerExpressionIdentifierMemberTypeDeclaration, innerExpressionIdentifierMember, innerExpressionIdentifierMember.ProjectFile.Project.CaseSensitive, false);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a left side that is a namespace. It tries, in order: a module member of that
        /// namespace, the special My members, a child namespace, a namespace member, a module
        /// member in scope, and then a type. The first hit is stored on exp and on the last
        /// identifier, and true is returned. False means the left side was not a namespace or
        /// nothing matched.
        /// </summary>
        static bool EvaluateNamespace(
            INamespaceDeclaration namespaceDeclaration,
            Object previousValue,
            IExpression exp,
            IIdentifier lastIdentifier,
            string identifier,
            bool caseSensitive)
        {
            INamespace namespaceValue = previousValue as INamespace;
            if (namespaceValue != null)
            {
                object typeResult = namespaceValue.SearchModuleMember(identifier, caseSensitive);
                if (typeResult != null)
                {
                    exp.Identifiers.LastItem.Definition = typeResult;
                    exp.Value = typeResult;
                    return true;
                }
                // The My namespace is matched without regard to case by lowering its name with the
                // invariant culture. Each listed member returns true even if its lookup gives
                // null, so no later handler is tried. Any other member falls through to the
                // general searches.
                if (String.Equals(namespaceValue.Name.ToLower(CultureInfo.InvariantCulture), "my"))
                {
                    IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    string memberName = identifier.ToLower(CultureInfo.InvariantCulture);
                    switch (memberName)
                    {
                        case application:
                            // My.Application prefers a project type named My.MyApplication and
                            // falls back to the WindowsFormsApplicationBase system class.
                            lastIdentifier.Definition = exp.Value = namespaceDeclaration.SearchType("My.MyApplication", true, caseSensitive, false);
                            if (exp.Value == null)
                            {
                                lastIdentifier.Definition = exp.Value = parser.GetSystemClass(microsoftVisualBasicApplicationServicesWindowsFormsApplicationBase, caseSensitive);
                            }
                            return true;
                        case computer:
                            lastIdentifier.Definition = exp.Value = parser.GetSystemClass(microsoftVisualBasicDevicesComputer, caseSensitive);
                            return true;
                        case user:
                            lastIdentifier.Definition = exp.Value = parser.GetSystemClass(microsoftVisualBasicApplicationServicesUser, caseSensitive);
                            return true;
                        case resources:
                        case settings:
                            // Uses the identifier as written, so My.Resources searches for the
                            // namespace My.Resources with the caller's case sensitivity.
                            lastIdentifier.Definition = exp.Value = namespaceDeclaration.SearchNamespace("My." + identifier, caseSensitive);
                            return true;
                        case forms:
                        case webServices:
                            // Forms and WebServices both resolve to the project's root namespace.
                            lastIdentifier.Definition = exp.Value = parser.GetNamespace(exp.ProjectFile.Project.RootNamespace, (IProject)null, caseSensitive);
                            return true;
                    }
                }
                // Example: namespace System.Collections with identifier Generic gives
                // System.Collections.Generic. That name is tried as a namespace, then as a
                // namespace member, then as a type, while the module member search in between uses
                // the bare identifier.
                string fullyQualifiedName = namespaceValue.FullyQualifiedName + "." + identifier;
                object namespaceFQ = namespaceDeclaration.SearchNamespace(fullyQualifiedName, caseSensitive);
                if (namespaceFQ != null)
                {
                    exp.Identifiers.LastItem.Definition = namespaceFQ;
                    lastIdentifier.Definition = exp.Value = namespaceFQ;
                    return true;
                }
                namespaceFQ = namespaceDeclaration.SearchNamespaceMember(fullyQualifiedName, caseSensitive, false);
                if (namespaceFQ != null)
                {
                    exp.Identifiers.LastItem.Definition = namespaceFQ;
                    lastIdentifier.Definition = exp.Value = namespaceFQ;
                    return true;
                }
                namespaceFQ = namespaceDeclaration.SearchModuleMember(identifier, caseSensitive, false);
                if (namespaceFQ != null)
                {
                    exp.Identifiers.LastItem.Definition = namespaceFQ;
                    lastIdentifier.Definition = exp.Value = namespaceFQ;
                    return true;
                }
                namespaceFQ = namespaceDeclaration.SearchType(fullyQualifiedName, false, caseSensitive, false);
                if (namespaceFQ != null)
                {
                    exp.Identifiers.LastItem.Definition = namespaceFQ;
                    lastIdentifier.Definition = exp.Value = namespaceFQ;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles a type on the left side. Once the value is an IType, it returns true whether or
        /// not the member is found.
        /// </summary>
        static bool EvaluateType(
            ExpressionResult expressionResult,
            Object previousValue,
            IReturnType previousReturnType,
            IExpression previous,
            IExpression exp,
            string identifier,
            bool caseSensitive)
        {
            IType typeResult = previousValue as IType;
            if (typeResult != null)
            {
                // For an array, members are looked up on System.Array, which is requested
                // case-sensitively here. typeResult still holds the type first passed in, so the
                // type parameter check below applies to that type.
                if (previousReturnType != null)
                {
                    if (previousReturnType.ArrayCount > 0)
                    {
                        previousValue = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetSystemClass("System.Array", true);
                    }
                }
                // A type parameter is replaced by the type its return type resolves to in exp's
                // declaration; if that fails, the previous value is kept.
                if (typeResult is ITypeParameter &&
                    previousReturnType != null)
                {
                    ITypeDeclaration exptd = exp.ParentType.TypeDeclarations[exp.ProjectFile.FullName];
                    object oldValue = previousValue;
                    previousValue = previousReturnType.FindType(exptd, (IMember)null, caseSensitive, false);
                    if (previousValue == null)
                    {
                        previousValue = oldValue;
                    }
                }
                EvaluateMemberDefinition(expressionResult, previousValue as IType, identifier, exp, previousValue, previousReturnType, previous, caseSensitive);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles a method group or a single method on the left side by looking up the identifier
        /// on what calling it yields. A constructor yields its declaring type, as for the Foo in
        /// New Foo().Bar; any other method yields the type named by its return type.
        /// </summary>
        static bool EvaluateMethodCollection(
            ExpressionResult expressionResult,
            ITypeDeclaration expressionTypeDeclaration,
            Object previousValue,
            IReturnType previousReturnType,
            IExpression previous,
            IExpression exp,
            string identifier,
            bool caseSensitive)
        {
            MethodCollection methodCollectionPreviousValue = previousValue as MethodCollection;
            if (methodCollectionPreviousValue != null)
            {
                if (methodCollectionPreviousValue.Count == 1)
                {
                    // A single method gives the type directly, without overload resolution.
                    IMethod currentMethod = methodCollectionPreviousValue[0];
                    if (currentMethod.IsConstructor)
                    {
                        IType type = ((IMember)currentMethod).Parent;
                        EvaluateMemberDefinition(expressionResult, type, identifier, exp, previousValue, previousReturnType, previous, caseSensitive);
                    }
                    else
                    {
                        IType type = ((IReturnTypeContent)currentMethod).ReturnType.FindType(expressionTypeDeclaration, currentMethod, caseSensitive, true);
                        EvaluateMemberDefinition(expressionResult, type, identifier, exp, previousValue, previousReturnType, previous, caseSensitive);
                    }
                }
                else if (methodCollectionPreviousValue.Count > 1)
                {
                    // two or more methods, reevaluate arguments
                    bool areArgumentsOK = InvocationExpression.TryEvaluateMethod(null, previous, previous, methodCollectionPreviousValue, null, caseSensitive);
                    // Overload resolution updates previous, so its new Value and ReturnType are
                    // read back and handed to EvaluateType, which does nothing more if they are
                    // not a type. A group with no methods is still claimed, with no lookup at all.
                    previousValue = previous.Value;
                    previousReturnType = previous.ReturnType;
                    EvaluateType(expressionResult, previousValue, previousReturnType, previous, exp, identifier, caseSensitive);
                }
                return true;
            }
            IMethod methodPreviousValue = previousValue as IMethod;
            if (methodPreviousValue != null)
            {
                if (methodPreviousValue.IsConstructor)
                {
                    IType type = ((IMember)methodPreviousValue).Parent;
                    EvaluateMemberDefinition(expressionResult, type, identifier, exp, previousValue, previousReturnType, previous, caseSensitive);
                }
                else
                {
                    IType type = ((IReturnTypeContent)methodPreviousValue).ReturnType.FindType(expressionTypeDeclaration, methodPreviousValue, caseSensitive, true);
                    EvaluateMemberDefinition(expressionResult, type, identifier, exp, previousValue, previousReturnType, previous, caseSensitive);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles a member access on a local variable declared by a From query statement. If the
        /// identifier names a variable with a query expression among the namespace types, or if the
        /// local itself has a query expression, the identifier is resolved as a local variable of
        /// the enclosing member. True is then returned whatever that resolution reports.
        /// </summary>
        static bool EvaluateVariableWithQuery(
            ExpressionResult expressionResult,
            ITypeDeclaration expressionTypeDeclaration,
            Object previousValue,
            IReturnType previousReturnType,
            IExpression previous,
            IExpression exp,
            IIdentifier lastIdentifier,
            string identifier,
            bool caseSensitive)
        {
            ILocalVariable lvPreviousValue = previousValue as ILocalVariable;
            if (lvPreviousValue != null)
            {
                if (lvPreviousValue.Statement != null)
                {
                    if (lvPreviousValue.Statement.StatementType == StatementType.FromQuery)
                    {
                        IMember lvParent = exp.ParentMember;
                        IVariable anyTypeMember = ExpressionTypeFinder.GetAnyTypeMemberFromAllNamespaceTypes(exp, identifier, lvParent, caseSensitive) as IVariable;
                        if (anyTypeMember != null)
                        {
                            if (anyTypeMember.QueryExpression != null)
                            {
                                bool isOK = SimpleNameResolver.TryResolveLocalVariable(exp, exp.Identifiers.LastItem, identifier, lvParent, caseSensitive);
                                return true;
                            }
                        }
                        IVariable lvVariableInfo = lvPreviousValue as IVariable;
                        if (lvVariableInfo != null)
                        {
                            if (lvVariableInfo.QueryExpression != null)
                            {
                                bool isOK = SimpleNameResolver.TryResolveLocalVariable(exp, exp.Identifiers.LastItem, identifier, lvParent, caseSensitive);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handles a property or local variable on the left side by looking up the identifier on
        /// the type its return type names, resolved with no member context. Returns true even when
        /// that type is null, because EvaluateMemberDefinition then leaves exp unchanged.
        /// </summary>
        static bool EvaluateProperty(
            ExpressionResult expressionResult,
            ITypeDeclaration expressionTypeDeclaration,
            Object previousValue,
            IReturnType previousReturnType,
            IExpression previous,
            IExpression exp,
            string identifier,
            bool caseSensitive)
        {
            if (previousValue is IPropertyBase ||
                previousValue is ILocalVariable)
            {
                IType type = ((IReturnTypeContent)previousValue).ReturnType.FindType(expressionTypeDeclaration, (IMember)null, caseSensitive, true);
                EvaluateMemberDefinition(expressionResult, type, identifier, exp, previousValue, previousReturnType, previous, caseSensitive);
                return true;
            }
            return false;
        }

        static MethodCollection FindExtensionMethods(MethodCollection methods, IClassInterface classType, ITypeDeclaration td, bool caseSensitive)
        {
            MethodCollection extensions = new MethodCollection();
            if (classType != null)
            {
                if (methods != null)
                {
                    int methodCount = methods.Count;
                    if (methodCount == 0)
                    {
                        return extensions;
                    }
                    if (methodCount == 1)
                    {
                        return methods;
                    }
                    for (int i = 0;
                        i < methodCount; i++)
                    {
                        IMethod method = methods[i];
                        ParameterCollection paramCollection = method.Parameters;
                        if (paramCollection != null)
                        {
                            if (paramCollection.Count > 0)
                            {
                                IReturnType returnType = paramCollection[0].ReturnType;
                                if (returnType != null)
                                {
                                    IClassInterface extensionSubject = returnType.FindType(td, method, caseSensitive, false) as IClassInterface;
                                    if (extensionSubject != null)
                                    {
                                        ClassHelper ch = new ClassHelper();
                                        try
                                        {
                                            if (ch.IsInheritedFrom(classType, extensionSubject))
                                            {
                                                extensions.Add(method);
                                            }
                                        }
                                        finally
                                        {
                                            if (ch != null)
                                            {
                                                ch.Dispose();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return extensions;
        }

        static IReturnType GetGenericMethodInvocationTypeFromArgumentTypes(IMethod method, IExpression e, bool caseSensitive)
        {
            IReturnType returnType = (IReturnType)method.ReturnType.Clone();
            string returnTypeName = returnType.Name;
            if (returnTypeName != null)
            {
                if (returnTypeName.Length > 0)
                {
                    if (returnTypeName.LastIndexOf('`') > 0)
                    {
                        if (e.InnerExpressions != null)
                        {
                            ReturnTypeCollection genericArguments = returnType.GenericArguments;
                            if (genericArguments != null)
                            {
                                int genericArgumentCount = genericArguments.Count;
                                int innerExpressionCount = e.InnerExpressions.Count;
                                for (int i = 0;
                                    i < genericArgumentCount; i++)
                                {
                                    IReturnType genericArgument = genericArguments[i];
                                    for (int ie = 0; ie < innerExpressionCount; ie++)
                                    {
                                        InnerExpressionEvaluator.EvaluateInnerExpressions(e.InnerExpressions[ie], caseSensitive);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return returnType;
        }
    }
}
