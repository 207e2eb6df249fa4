/*
 * Infers the type of a lambda or anonymous-method expression from where it appears, and fills in
 * the types of its untyped parameters. InferExpressionReturnType looks for the nearest enclosing
 * invocation or creation. For an invocation it takes the called method's parameter at the lambda's
 * argument position; when there is no invocation or creation it falls back to the declared type of
 * an enclosing local variable. UpdateLambdaParameters then refines that delegate type, evaluating
 * the lambda body when needed to fill the delegate's result slot. A static stack shared by all
 * calls records the expressions being inferred, so re-entry through ExpressionEvaluator.Evaluate
 * is cut short.
 */
using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluation
{
    /// <summary>
    /// Exception that carries the type and identifier name a lookup concerned, alongside the
    /// message; both are stored as passed and may be null.
    /// </summary>
    internal sealed class TypeLookupException : System.Exception
    {
        private IType type;
        private string identifierName;
        public TypeLookupException(IType type, string identifierName, string message) : base(message)
        {
            this.type = type;
            this.identifierName = identifierName;
        }
        public IType GetTargetType()
        {
            return this.type;
        }
        public string GetIdentifierName()
        {
            return this.identifierName;
        }
    }
    /// <summary>
    /// Same payload as TypeLookupException, but its ToString also prints the type and identifier
    /// name.
    /// </summary>
    internal sealed class ResolutionFailureException : System.Exception
    {
        private IType type;
        private string identifierName;
        public ResolutionFailureException(IType type, string identifierName, string message) : base(message)
        {
            this.type = type;
            this.identifierName = identifierName;
        }
        public IType GetTargetType()
        {
            return this.type;
        }
        public string GetIdentifierName()
        {
            return this.identifierName;
        }
        /// <summary>
        /// A null type or identifier name prints as empty text, so a message with no type ends in
        /// ", type: , identifierName: x".
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + ", type: " + 
                (this.type == null ? string.Empty : this.type.FullyQualifiedName) + 
                ", identifierName: " + (this.identifierName == null ? string.Empty : this.identifierName);
        }
    }
    /// <summary>
    /// Holds no instance state; every call works through the one static stack below.
    /// </summary>
    internal sealed class ReturnTypeInferrer
    {
        /// <summary>
        /// Expressions whose inference is in progress, innermost on top. As a plain static field it
        /// lives across top-level calls and is emptied only by the pops in the finally block or by
        /// ClearEvaluationStack.
        /// </summary>
        private static Stack evaluatedExpressions = new Stack();
        /// <summary>
        /// Results are written into expression.Value and expression.ReturnType, and nothing is
        /// written when no type is found. ignoreAccessibilityRules is passed to every lookup, and
        /// skipLambda skips re-evaluating the invocation, using whatever InvocationExpression last
        /// recorded.
        /// </summary>
        internal static void InferExpressionReturnType(IExpression expression, bool ignoreAccessibilityRules, bool skipLambda)
        {
            IExpression evaluatedExpression = (evaluatedExpressions != null && evaluatedExpressions.Count > 0) 
                ? evaluatedExpressions.Peek() as IExpression : null;
            // Re-entry returns early when the expression already appears below the top of the
            // stack: a direct re-entry gets one nested pass and the next one is cut off, and a
            // re-entry through another expression is cut off at once.
            if (evaluatedExpression != null)
            {
                // Stack.ToArray lists the top first, so slot 0 is the current top and the scan
                // below starts at 1.
                object[] evaluatedExpressionsList = evaluatedExpressions.ToArray();
                if (evaluatedExpressionsList != null && evaluatedExpressionsList.Length > 1)
                {
                    for (int i = 1; i < evaluatedExpressionsList.Length; i++)
                    {
                        IExpression e = evaluatedExpressionsList[i] as IExpression;
                        if (e != null && e == expression)
                            return;
                    }
                }
            }
            // The push comes before the try so that the finally block pops this entry even on the
            // early returns inside.
            evaluatedExpressions.Push(expression);
            try
            {
                IExpression exp = expression;
                IAnonymousMethod anonymousMethod = exp.AnonymousMethod;
                // Creation expressions also stop this search but are not handled below, so a
                // lambda whose nearest such ancestor is a creation gets no type, and the
                // local-variable fallback is not tried either.
                IExpression invoExpression = GetParentInvocationExpression(expression);
                if (invoExpression != null)
                {
                    if (invoExpression.ExpressionType == ExpressionType.Invocation)
                    {
                        // These are static results from the most recent invocation evaluation;
                        // with skipLambda set they come from an earlier evaluation, not from this
                        // invocation.
                        IMethod method = InvocationExpression.EvaluatedMethod;
                        ParameterCollection parameters = InvocationExpression.GetCurrentParameters();
                        if (!skipLambda)
                        {
                            // Evaluating the invocation can call back into this method for the
                            // same lambda; the stack check above bounds that recursion.
                            ExpressionEvaluator.Evaluate(invoExpression, ignoreAccessibilityRules);
                            method = InvocationExpression.EvaluatedMethod;
                            parameters = InvocationExpression.GetCurrentParameters();
                        }
                        if (method != null)
                        {
                            // Position of the lambda among the written arguments, or -1 when it is
                            // not directly inside an argument list.
                            int index = GetExpressionIndex(method, expression);
                            if (index >= 0)
                            {
                                // Inner expression 1 of the invocation is taken as its argument
                                // list.
                                IExpression argumentsExpression = invoExpression.InnerExpressions[1];
                                int count = argumentsExpression.InnerExpressions.Count;
                                // With one more parameter than written arguments, the receiver
                                // fills parameter 0. For example, source.Select(x => x.Id) has 1
                                // argument and 2 parameters, so index 0 becomes 1, the selector.
                                if (method.IsExtension)
                                {
                                    if (parameters.Count == count + 1)
                                        index = index + 1;
                                }
                                if (index < parameters.Count)
                                {
                                    IParameter parameter = parameters[index];
                                    IReturnType genericType = parameter.ReturnType;
                                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                                    // Substitutes the generic arguments the parser service
                                    // recorded for this invocation into the parameter type; for
                                    // example, Func<TSource, TResult> becomes Func<Customer,
                                    // TResult> once TSource is known.
                                    IReturnType returnType = genericType.UpdateWithGenericArguments(method.Parent as IClassInterface, 
                                        method, method.Parent.TypeDeclarations[method.ProjectFile.FullName], 
                                        null, parserService.MethodGenericArguments[invoExpression], ignoreAccessibilityRules);
                                    if (returnType != null)
                                        returnType = UpdateLambdaParameters(returnType, anonymousMethod, ignoreAccessibilityRules);
                                    // A null here leaves the expression untouched.
                                    if (returnType == null)
                                        return;
                                    IType parentType = expression.ParentType;
                                    ITypeDeclaration decl = parentType.TypeDeclarations[expression.ProjectFile.FullName];
                                    // Here the type is resolved in the context of the called
                                    // method; the fallback branch below resolves in the context of
                                    // the anonymous method.
                                    expression.Value = returnType.FindType(decl, method, ignoreAccessibilityRules, false);
                                    expression.ReturnType = returnType;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Fallback for a lambda assigned in a declaration such as Func<int, int> f = x
                    // => x * 2, which takes the variable's declared type.
                    IReturnType returnType = FindReturnType(expression);
                    if (returnType != null)
                    {
                        returnType = UpdateLambdaParameters(returnType, anonymousMethod, ignoreAccessibilityRules);
                        IType parentType = expression.ParentType;
                        ITypeDeclaration decl = parentType.TypeDeclarations[expression.ProjectFile.FullName];
                        expression.Value = returnType.FindType(decl, anonymousMethod, ignoreAccessibilityRules, false);
                        expression.ReturnType = returnType;
                    }
                }
            }
            finally
            {
                // The count check keeps the pop from failing if ClearEvaluationStack emptied the
                // stack during the nested work.
                if (evaluatedExpressions.Count > 0)
                    evaluatedExpressions.Pop();
            }
        }
        /// <summary>
        /// After this, no expression counts as in progress, so the next inference starts without
        /// any re-entry cut-off.
        /// </summary>
        internal static void ClearEvaluationStack()
        {
            evaluatedExpressions.Clear();
        }
        /// <summary>
        /// Walks up through expression parents only: it returns the type of the first local
        /// variable met as a parent, and null once a parent is neither an expression nor a local
        /// variable.
        /// </summary>
        private static IReturnType FindReturnType(IExpression expression)
        {
            IExpression exp = expression;
            for (; exp != null && exp.Parent != null; exp = exp.Parent as IExpression)
            {
                if (exp.Parent is ILocalVariable)
                    return ((ILocalVariable)exp.Parent).ReturnType;
            }
            return null;
        }
        /// <summary>
        /// Returns the same returnType object. Changes go into the lambda's parameter types and, in
        /// place, into the generic arguments of methodArgument, which is returnType itself or its
        /// single generic argument. A null anonymousMethod leaves everything unchanged.
        /// </summary>
        private static IReturnType UpdateLambdaParameters(IReturnType returnType, IAnonymousMethod anonymousMethod, bool ignoreAccessibilityRules)
        {
            if (anonymousMethod != null)
            {
                ParameterCollection lambdaParameters = anonymousMethod.Parameters;
                IReturnType methodArgument = returnType;
                // Starts true, so the body is still evaluated when no delegate type or invoke
                // method is found.
                bool updateReturnType = true;
                if (anonymousMethod.Parent != null && anonymousMethod.Parent.TypeDeclarations != null && 
                    anonymousMethod.Parent.TypeDeclarations.Count > 0)
                {
                    ITypeDeclaration decl = anonymousMethod.Parent.TypeDeclarations[anonymousMethod.Unit.ProjectFile.FullName];
                    // On success FindType also points methodArgument at the delegate-typed return
                    // type.
                    IType type = FindType(decl, returnType, anonymousMethod, ignoreAccessibilityRules, ref methodArgument);
                    if (type != null)
                    {
                        IMethod typeMethod = FindInvokeMethod(type);
                        if (typeMethod != null)
                        {
                            ParameterCollection typeParameters = typeMethod.Parameters;
                            if (typeParameters != null)
                            {
                                int typeParametersCount = typeParameters.Count;
                                // Parameter types are assigned only when the counts match; a
                                // two-parameter lambda against a one-parameter delegate keeps its
                                // parameters as written.
                                if (typeParametersCount == lambdaParameters.Count)
                                {
                                    for (int i = 0; i < typeParametersCount; i++)
                                    {
                                        IReturnType lambdaParameterReturnType = lambdaParameters[i].ReturnType;
                                        // A parameter counts as untyped when it has no type, no
                                        // type name, or the name "var".
                                        bool performAssignment = lambdaParameterReturnType == null 
                                            || lambdaParameterReturnType.FullyQualifiedName == null 
                                            || lambdaParameterReturnType.FullyQualifiedName == "var";
                                        if (!performAssignment)
                                        {
                                            IType type2 = lambdaParameterReturnType.FindType(decl, anonymousMethod, 
                                                ignoreAccessibilityRules, false);
                                            // A written type that cannot be resolved, or that
                                            // resolves to a generic type parameter, is replaced as
                                            // well.
                                            performAssignment = type2 == null || type2 is ITypeParameter;
                                        }
                                        if (performAssignment)
                                        {
                                            // The delegate's invoke parameter type with the
                                            // delegate's generic arguments substituted; with
                                            // Func<Customer, TResult>, invoke parameter T becomes
                                            // Customer.
                                            lambdaParameters[i].ReturnType = typeParameters[i].ReturnType.UpdateWithGenericArguments(
                                                typeMethod.Parent as IClassInterface, typeMethod, decl,
                                                methodArgument.GenericArguments, null, ignoreAccessibilityRules);
                                        }
                                    }
                                }
                            }
                            // The delegate's output type after substitution. If it still holds a
                            // type parameter, such as an unresolved TResult, the body must be
                            // evaluated to find it.
                            IReturnType newOutputReturnType = typeMethod.ReturnType.UpdateWithGenericArguments(
                                typeMethod.Parent as IClassInterface, typeMethod, decl, 
                                methodArgument.GenericArguments, null, ignoreAccessibilityRules);
                            // A null output type leaves updateReturnType true.
                            if (newOutputReturnType != null)
                                updateReturnType = ContainsTypeParameter(newOutputReturnType, decl, anonymousMethod, ignoreAccessibilityRules);
                        }
                    }
                }
                if (updateReturnType)
                {
                    if (anonymousMethod.Block != null && anonymousMethod.Block.Statements != null && anonymousMethod.Block.Statements.Count > 0)
                    {
                        IExpression exp = GetExpressionFromStatements(anonymousMethod.Block.Statements);
                        if (exp != null)
                        {
                            // This runs after the parameters above have been typed, so lookups in
                            // the body such as x.Id can resolve against them.
                            ExpressionEvaluator.Evaluate(exp, ignoreAccessibilityRules);
                            if (methodArgument != null)
                            {
                                if (methodArgument.GenericArguments != null)
                                {
                                    if (methodArgument.GenericArguments.Count > 0)
                                    {
                                        IReturnType rt = exp.ReturnType;
                                        // When Value is a non-empty ArrayList, the first
                                        // ExpressionResult is set up with Set() and its return
                                        // type replaces exp.ReturnType.
                                        IList arrayList = exp.Value as System.Collections.ArrayList;
                                        if (arrayList != null)
                                        {
                                            if (arrayList.Count > 0)
                                            {
                                                ExpressionResult expressionResult = arrayList[0] as ExpressionResult;
                                                expressionResult.Set();
                                                rt = expressionResult.ReturnType;
                                            }
                                        }
                                        // The last generic argument is taken as the delegate's
                                        // result slot: a body x.Id of type int turns
                                        // Func<Customer, TResult> into Func<Customer, int>.
                                        methodArgument.GenericArguments[methodArgument.GenericArguments.Count - 1] = rt;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return returnType;
        }
        /// <summary>
        /// True when the type cannot be resolved or is a type parameter, or when any generic
        /// argument contains one at any depth; for example, IEnumerable&lt;TResult&gt; is true
        /// because TResult is a type parameter.
        /// </summary>
        private static bool ContainsTypeParameter(IReturnType returnType, ITypeDeclaration decl, 
            IAnonymousMethod anonymousMethod, bool ignoreAccessibilityRules)
        {
            IType type = returnType.FindType(decl, anonymousMethod, ignoreAccessibilityRules, false);
            bool isTypeParameterType = type == null || type is ITypeParameter;
            if (!isTypeParameterType)
            {
                ReturnTypeCollection args = returnType.GenericArguments;
                if (args != null)
                {
                    int count = args.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IReturnType arg = args[i];
                        if (ContainsTypeParameter(arg, decl, anonymousMethod, ignoreAccessibilityRules))
                            return true;
                    }
                }
            }
            return isTypeParameterType;
        }
        /// <summary>
        /// Accepts the type itself when it is a delegate, or else its single generic argument when
        /// that is one, as in a wrapper like Expression&lt;Func&lt;T, bool&gt;&gt;; only one level
        /// is unwrapped. On null, methodArgument is left as it was.
        /// </summary>
        private static IType FindType(ITypeDeclaration decl, IReturnType returnType, IAnonymousMethod anonymousMethod, 
            bool ignoreAccessibilityRules, ref IReturnType methodArgument)
        {
            IType type = returnType.FindType(decl, anonymousMethod, ignoreAccessibilityRules, false);
            // && binds tighter than ||, so this reads as: a delegate, or a system class whose kind
            // is delegate.
            if (type is IDelegate || type is ISystemClass && ((ISystemClass)type).ClassType == ClassType.Delegate)
            {
                methodArgument = returnType;
                return type;
            }
            if (returnType != null && returnType.GenericArguments != null && returnType.GenericArguments.Count == 1)
            {
                type = returnType.GenericArguments[0].FindType(decl, anonymousMethod, ignoreAccessibilityRules, false);
                if (type is IDelegate || type is ISystemClass && ((ISystemClass)type).ClassType == ClassType.Delegate)
                {
                    methodArgument = returnType.GenericArguments[0];
                    return type;
                }
            }
            return null;
        }
        /// <summary>
        /// For a system class of delegate kind, its only method is taken as the invoke method; a
        /// class with any other method count yields null.
        /// </summary>
        private static IMethod FindInvokeMethod(IType type)
        {
            IDelegate d = type as IDelegate;
            if (d != null)
                return d.InvokeMethod;
            else
            {
                ISystemClass c = type as ISystemClass;
                if (c != null)
                {
                    if (c.ClassType == ClassType.Delegate)
                    {
                        if (c.Methods.Count == 1)
                            return c.Methods[0];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the expression that gives the body's result, or null.
        /// </summary>
        private static IExpression GetExpressionFromStatements(StatementCollection statements)
        {
            if (statements != null)
            {
                int count = statements.Count;
                // A body of one statement with exactly one expression is an expression-bodied
                // lambda, such as x => x.Id, and that expression is the result.
                if (count == 1)
                {
                    if (statements[0].Expressions != null)
                    {
                        if (statements[0].Expressions.Count == 1)
                            return statements[0].Expressions[0];
                    }
                }
                // Otherwise the search is depth-first in statement order, and the first return
                // statement with an expression wins. In if (a) { return 1; } return 2; the nested
                // return 1 is found before the later return 2.
                for (int j = 0; j < count; j++)
                {
                    IStatement statement = statements[j];
                    if (statement.StatementType == StatementType.Return)
                    {
                        if (statement.Expressions != null)
                        {
                            if (statement.Expressions.Count > 0)
                                return statement.Expressions[0];
                        }
                    }
                    if (statement.Statements != null)
                    {
                        if (statement.Statements.Count > 0)
                        {
                            IExpression exp = GetExpressionFromStatements(statement.Statements);
                            if (exp != null)
                                return exp;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Walks up to the enclosing anonymous-method expression and returns its position in the
        /// parent argument list, or -1 when there is no such expression or the parent is not an
        /// argument list.
        /// </summary>
        private static int GetExpressionIndex(IMethod method, IExpression expression)
        {
            IExpression pexpression = expression;
            for (; pexpression != null && 
                pexpression.ExpressionType != ExpressionType.AnonymousMethod; pexpression = pexpression.Parent as IExpression) {}
            if (pexpression != null)
            {
                IExpression argumentsExpression = pexpression.Parent as IExpression;
                if (argumentsExpression.ExpressionType == ExpressionType.ArgumentList)
                {
                    // IndexOf yields -1 when the expression is not among the list's entries.
                    int index = argumentsExpression.InnerExpressions.IndexOf(pexpression);
                    return index;
                }
            }
            return -1;
        }
        /// <summary>
        /// The search starts at the parent, so the expression itself never counts, and it returns
        /// null when no invocation or creation encloses it.
        /// </summary>
        private static IExpression GetParentInvocationExpression(IExpression expression)
        {
            IExpression invocationExpression = expression.Parent as IExpression;
            for (; invocationExpression != null &&
                (invocationExpression.ExpressionType != ExpressionType.Invocation && 
                    invocationExpression.ExpressionType != ExpressionType.Creation); 
                invocationExpression = invocationExpression.Parent as IExpression) { }
            return invocationExpression;
        }
    }
}
