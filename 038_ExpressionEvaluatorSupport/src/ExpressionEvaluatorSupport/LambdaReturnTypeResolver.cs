/*
 * Infers the types for a lambda or anonymous method expression from where it is used: the
 * parameter it is passed to in an enclosing invocation, or else the declared type of the local
 * variable it initializes. ResolveExpressionReturnType finds that context and substitutes generic
 * arguments. ApplyDelegateSignature then locates the delegate type, copies its Invoke parameter
 * types onto untyped lambda parameters and, when the delegate's result is still unresolved,
 * evaluates the lambda's return expression to fill in the last generic argument. The results are
 * written to the expression's Value and ReturnType. A static stack of in-progress expressions
 * stops the same expression from being resolved again further down the same call chain.
 */
namespace ExpressionEvaluatorSupport
{

internal sealed class LambdaReturnTypeResolver
{

public LambdaReturnTypeResolver()
{}

/// <summary>
/// Expressions whose resolution has started but not finished, most recent on top; shared by all
/// callers because it is static, and pushed and popped around each ResolveExpressionReturnType
/// call.
/// </summary>
private static System.Collections.Stack s_pendingExpressions = new System.Collections.Stack();

internal static void ResolveExpressionReturnType
(
TalreLio.CodeObjectModel.Reflection.IExpression expression, bool deep, bool invocationEvaluated)
{

TalreLio.CodeObjectModel.Reflection.IExpression top;
// The null test covers a stack emptied or unset elsewhere; with nothing pending there is nothing
// to compare against.
if (s_pendingExpressions == null || s_pendingExpressions.Count <= 0)
{
top = null;
} else
{
top = s_pendingExpressions.Peek() as TalreLio.CodeObjectModel.Reflection.IExpression;
}
TalreLio.CodeObjectModel.Reflection.IExpression current = top;
if (current != null)
{
// ToArray lists entries from the top down, so index 0 is the top entry.
object[] pending = s_pendingExpressions.ToArray();
if (pending != null && pending.Length > 1)
{
// Index 0 is the top, so the search for an earlier entry starts at 1.
for (int index = 1; index < pending.Length; index++)
{
TalreLio.CodeObjectModel.Reflection.IExpression other = pending[index] as TalreLio.CodeObjectModel.Reflection.IExpression;
// Reference equality is used, so only the identical expression object counts as already pending;
// in that case the call returns without pushing or changing anything.
if (other != null && (object)other == (object)expression)
{
return ;
}

}
} //: if obj!= null
} //: if obj != null
s_pendingExpressions.Push(expression);
try
{
TalreLio.CodeObjectModel.Reflection.IExpression lambdaExpression = expression;
// An ExpressionEvaluatorOper wraps the lambda, and its first inner expression is the one that
// carries the anonymous method.
if (expression.ExpressionType == TalreLio.CodeObjectModel.Reflection.ExpressionType.ExpressionEvaluatorOper)
{
lambdaExpression = expression.InnerExpressions[0];
}
TalreLio.CodeObjectModel.Reflection.IAnonymousMethod anonymousMethod = lambdaExpression.AnonymousMethod;
// A non-null result may also be an initializer, in which case neither branch below sets anything.
TalreLio.CodeObjectModel.Reflection.IExpression invocation = FindInvocationExpression(expression);
if (invocation != null)
{
if (invocation.ExpressionType == TalreLio.CodeObjectModel.Reflection.ExpressionType.Invocation)
{
// These are static results of the last invocation evaluation, so when invocationEvaluated is true
// the caller must already have evaluated this same invocation.
TalreLio.CodeObjectModel.Reflection.IMethod method = TalreLio.Refactoring.ExpressionEvaluator.InvocationExpression.EvaluatedMethod;
TalreLio.CodeObjectModel.Reflection.ParameterCollection parameters = TalreLio.Refactoring.ExpressionEvaluator.InvocationExpression.GetEvaluatedParameters();
if (!invocationEvaluated)
{
TalreLio.Refactoring.ExpressionEvaluator.ExpressionEvaluator.Evaluate(invocation, deep);
method = TalreLio.Refactoring.ExpressionEvaluator.InvocationExpression.EvaluatedMethod;
parameters = TalreLio.Refactoring.ExpressionEvaluator.InvocationExpression.GetEvaluatedParameters();
}
if (method != null)
{
// Position of the lambda among the written arguments, or -1 when it is not a direct argument of an
// argument list.
int argumentIndex = GetArgumentIndex(method, expression);
if (argumentIndex >= 0)
{
// Inner expression 1 of an invocation is taken as the argument list; its count is the number of
// arguments written at the call site.
int argumentCount = invocation.InnerExpressions[1].InnerExpressions.Count;
if (((TalreLio.CodeObjectModel.Reflection.IDecoration) method).IsExtension)
{
// For an extension method the declared parameters include the receiver, so with one more parameter
// than arguments the index shifts by one: a lambda at argument 0 of a call with one argument and
// two parameters maps to parameter 1.
if (parameters.Count == argumentCount + 1)
{
argumentIndex++;
}
}
if (argumentIndex < parameters.Count)
{
TalreLio.CodeObjectModel.Reflection.IReturnType parameterType = ((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent) parameters[argumentIndex]).ReturnType;
TalreLio.CodeObjectModel.Reflection.IParserService parserService = (TalreLio.CodeObjectModel.Reflection.IParserService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
// Resolves generic parameters in the parameter type using the declaring type, the method and the
// generic arguments the parser recorded for this invocation.
TalreLio.CodeObjectModel.Reflection.IReturnType returnType = parameterType.UpdateWithGenericArguments
(
((TalreLio.CodeObjectModel.Reflection.IMember) method).Parent as TalreLio.CodeObjectModel.Reflection.IClassInterface, method, ((TalreLio.CodeObjectModel.Reflection.IMember) method).Parent.TypeDeclarations[((TalreLio.CodeObjectModel.Reflection.IMember) method).ProjectFile.FullName], null, parserService.MethodGenericArguments[invocation], deep);
if (returnType != null)
{
returnType = ApplyDelegateSignature(returnType, anonymousMethod, deep);
}
TalreLio.CodeObjectModel.Reflection.ITypeDeclaration typeDeclaration = expression.ParentType.TypeDeclarations[expression.ProjectFile.FullName];
// Value and ReturnType are set only when UpdateWithGenericArguments returned a type.
if (returnType != null)
{
expression.Value = returnType.FindType(typeDeclaration, (TalreLio.CodeObjectModel.Reflection.IMember) method, deep, false);
expression.ReturnType = returnType;
}
// Returns once a matching parameter was found, even when no type resolved, so the local-variable
// fallback is not tried for invocations.
return ;
}
}
} //: if evaluated method != null
} //: if expression type is method invocation
} else
{
// Reached only when no invocation or initializer encloses the expression; the declared type of an
// enclosing local variable is used instead.
TalreLio.CodeObjectModel.Reflection.IReturnType localReturnType = FindLocalVariableReturnType(expression);
if (localReturnType != null)
{
localReturnType = ApplyDelegateSignature(localReturnType, anonymousMethod, deep);
TalreLio.CodeObjectModel.Reflection.ITypeDeclaration localTypeDeclaration = expression.ParentType.TypeDeclarations[expression.ProjectFile.FullName];
// The anonymous method is the member context for the lookup here, whereas the invocation branch
// uses the called method.
expression.Value = localReturnType.FindType(localTypeDeclaration, (TalreLio.CodeObjectModel.Reflection.IMember) anonymousMethod, deep, false);
expression.ReturnType = localReturnType;
}
}
} //: try/finally
finally
{
// The count check keeps Pop from throwing when PopExpression cleared the stack during this call.
if (s_pendingExpressions.Count > 0)
{
s_pendingExpressions.Pop();
} //: if
}

} //: func

/// <summary>
/// Empties the whole stack rather than removing one entry, which lifts the re-entry guard for every
/// pending expression.
/// </summary>
internal static void PopExpression
()
{
s_pendingExpressions.Clear();
}

/// <summary>
/// Walks up through expression parents; the first parent that is a local variable supplies the
/// result, and reaching a non-expression parent that is not one ends the walk with null.
/// </summary>
private static TalreLio.CodeObjectModel.Reflection.IReturnType FindLocalVariableReturnType
(TalreLio.CodeObjectModel.Reflection.IExpression expression)
{

TalreLio.CodeObjectModel.Reflection.IExpression current = expression;
for (; current != null && current.Parent != null; current = current.Parent as TalreLio.CodeObjectModel.Reflection.IExpression)
{
if (current.Parent is TalreLio.CodeObjectModel.Reflection.ILocalVariable)
{
return ((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent) (TalreLio.CodeObjectModel.Reflection.ILocalVariable) current.Parent).ReturnType;
}
}
return null;
}

/// <summary>
/// Returns the same returnType it was given; its effects are in-place changes to the lambda's
/// parameter types and to the generic arguments of the delegate type, which may be returnType
/// itself or its single generic argument.
/// </summary>
private static TalreLio.CodeObjectModel.Reflection.IReturnType ApplyDelegateSignature
(TalreLio.CodeObjectModel.Reflection.IReturnType returnType, TalreLio.CodeObjectModel.Reflection.IAnonymousMethod anonymousMethod, bool deep)
{

if (anonymousMethod != null)
{
TalreLio.CodeObjectModel.Reflection.ParameterCollection lambdaParameters = ((TalreLio.CodeObjectModel.Reflection.IParameters) anonymousMethod).Parameters;
TalreLio.CodeObjectModel.Reflection.IReturnType delegateType = returnType;
// Stays true when no delegate or Invoke method is found, so inference from the body still runs,
// with delegateType left equal to returnType.
bool inferReturnType = true;
if (((TalreLio.CodeObjectModel.Reflection.IMember) anonymousMethod).Parent != null)
{
if (((TalreLio.CodeObjectModel.Reflection.IMember) anonymousMethod).Parent.TypeDeclarations != null)
{
if (((TalreLio.CodeObjectModel.Reflection.IMember) anonymousMethod).Parent.TypeDeclarations.Count > 0)
{
// The type declaration is looked up by the project file of the anonymous method's unit and serves
// as the resolution context below.
TalreLio.CodeObjectModel.Reflection.ITypeDeclaration typeDeclaration = ((TalreLio.CodeObjectModel.Reflection.IMember) anonymousMethod).Parent.TypeDeclarations[((TalreLio.CodeObjectModel.Reflection.IMember) anonymousMethod).Unit.ProjectFile.FullName];
TalreLio.CodeObjectModel.Reflection.IType type = FindDelegateType
(typeDeclaration, returnType, anonymousMethod, deep, ref delegateType);
if (type != null)
{
TalreLio.CodeObjectModel.Reflection.IMethod invokeMethod = GetInvokeMethod
(type);
if (invokeMethod != null)
{
TalreLio.CodeObjectModel.Reflection.ParameterCollection invokeParameters = ((TalreLio.CodeObjectModel.Reflection.IParameters) invokeMethod).Parameters;
if (invokeParameters != null)
{
int count = invokeParameters.Count;
// Parameter types are copied only when the lambda and Invoke have the same number of parameters;
// otherwise positions cannot be matched.
if (count == lambdaParameters.Count)
{
for (int index = 0; index < count; index++)
{
TalreLio.CodeObjectModel.Reflection.IReturnType parameterType = ((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent) lambdaParameters[index]).ReturnType;
bool isImplicit;
// A parameter with no type or no qualified name counts as implicitly typed, as does one named
// "var".
if (parameterType != null && ((TalreLio.CodeObjectModel.Reflection.IClassContent) parameterType).FullyQualifiedName != null)
{
isImplicit = ((TalreLio.CodeObjectModel.Reflection.IClassContent) parameterType).FullyQualifiedName == "var";
} else {
isImplicit = true;
}
bool needsUpdate = isImplicit;
if (!needsUpdate)
{
TalreLio.CodeObjectModel.Reflection.IType resolvedType = parameterType.FindType(typeDeclaration, (TalreLio.CodeObjectModel.Reflection.IMember) anonymousMethod, deep, false);
// An explicit type that cannot be found or is still a type parameter is also replaced by the
// delegate's parameter type.
if (resolvedType == null || resolvedType is TalreLio.CodeObjectModel.Reflection.ITypeParameter)
{
needsUpdate = true;
}
}
if (needsUpdate)
{
((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent) lambdaParameters[index]).ReturnType = ((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent) invokeParameters[index]).ReturnType.UpdateWithGenericArguments
(((TalreLio.CodeObjectModel.Reflection.IMember) invokeMethod).Parent as TalreLio.CodeObjectModel.Reflection.IClassInterface, invokeMethod, typeDeclaration, ((TalreLio.CodeObjectModel.Reflection.IGenericArguments) delegateType).GenericArguments, null, deep);
}
} //: for ints index
} //: if parameters are the same
} //: if has parameters
// The delegate's own generic arguments are substituted into Invoke's return type; this runs even
// when Invoke has no parameter collection.
TalreLio.CodeObjectModel.Reflection.IReturnType invokeReturnType = ((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent) invokeMethod).ReturnType.UpdateWithGenericArguments
(((TalreLio.CodeObjectModel.Reflection.IMember) invokeMethod).Parent as TalreLio.CodeObjectModel.Reflection.IClassInterface, invokeMethod, typeDeclaration, ((TalreLio.CodeObjectModel.Reflection.IGenericArguments) delegateType).GenericArguments, null, deep);
if (invokeReturnType != null)
{
// Inference from the body is needed only when this return type, or any generic argument within it,
// is still unresolved.
inferReturnType = HasUnresolvedType
(invokeReturnType, typeDeclaration, anonymousMethod, deep);
}
} //: if invokeMethod != null
} //: if type != null
} //: if (!empty)
} //: if (!null)
}
if (inferReturnType)
{
// Without a block or statements there is no body to infer from, and the delegate type is left
// unchanged.
if (((TalreLio.CodeObjectModel.Reflection.IMethod) anonymousMethod).Block != null)
{
if (((TalreLio.CodeObjectModel.Reflection.IBlockContent) ((TalreLio.CodeObjectModel.Reflection.IMethod) anonymousMethod).Block).Statements != null)
{
if (((TalreLio.CodeObjectModel.Reflection.IBlockContent) ((TalreLio.CodeObjectModel.Reflection.IMethod) anonymousMethod).Block).Statements.Count > 0)
{
TalreLio.CodeObjectModel.Reflection.IExpression returnExpression = FindReturnExpression
(((TalreLio.CodeObjectModel.Reflection.IBlockContent) ((TalreLio.CodeObjectModel.Reflection.IMethod) anonymousMethod).Block).Statements);
if (returnExpression != null)
{
// Evaluating the return expression fills in its ReturnType and Value, which are read below.
TalreLio.Refactoring.ExpressionEvaluator.ExpressionEvaluator.Evaluate(returnExpression, deep);
if (delegateType != null)
{
// The inferred type goes into the last generic argument; for a delegate type with arguments int
// and a result type parameter, index 1 receives the body's type.
if (((TalreLio.CodeObjectModel.Reflection.IGenericArguments) delegateType).GenericArguments != null)
{
if (((TalreLio.CodeObjectModel.Reflection.IGenericArguments) delegateType).GenericArguments.Count > 0)
{
TalreLio.CodeObjectModel.Reflection.IReturnType resultType = returnExpression.ReturnType;
System.Collections.ArrayList results = returnExpression.Value as System.Collections.ArrayList;
// When evaluation produced a list of results, the first result's type takes precedence over the
// expression's ReturnType, after Set is called on it.
if (results != null)
{
if (results.Count > 0)
{
TalreLio.Refactoring.ExpressionEvaluator.ExpressionResult result = results[0] as TalreLio.Refactoring.ExpressionEvaluator.ExpressionResult;
result.Set();
resultType = result.ReturnType;
}
}
((TalreLio.CodeObjectModel.Reflection.IGenericArguments) delegateType).GenericArguments[((TalreLio.CodeObjectModel.Reflection.IGenericArguments) delegateType).GenericArguments.Count - 1] = resultType;
}
} //: if returntype has generic arguments
} //: if return type != null
} //: if expression is not null
} //: if statements are not 0
} //: if statements are present
} //: if block is present
} //: if (inferReturnType)
}
return returnType;
} //: func

/// <summary>
/// Recursive check: true when the type cannot be found, is a type parameter, or has any generic
/// argument at any depth for which the same holds. A generic list whose element type is a type
/// parameter therefore counts as unresolved.
/// </summary>
private static bool HasUnresolvedType
(TalreLio.CodeObjectModel.Reflection.IReturnType returnType, TalreLio.CodeObjectModel.Reflection.ITypeDeclaration typeDeclaration, TalreLio.CodeObjectModel.Reflection.IAnonymousMethod anonymousMethod, bool deep)
{

TalreLio.CodeObjectModel.Reflection.IType type = returnType.FindType(typeDeclaration, (TalreLio.CodeObjectModel.Reflection.IMember) anonymousMethod, deep, false);
bool unresolved = type == null || type is TalreLio.CodeObjectModel.Reflection.ITypeParameter;
if (!unresolved)
{
TalreLio.CodeObjectModel.Reflection.ReturnTypeCollection genericArguments = ((TalreLio.CodeObjectModel.Reflection.IGenericArguments) returnType).GenericArguments;
if (genericArguments != null)
{
for (int count = genericArguments.Count, index = 0; index < count; index++)
{
if (HasUnresolvedType(genericArguments[index], typeDeclaration, anonymousMethod, deep))
{
return true;
}
} //: for int index = 0
} //: if list != null
} //: if type not is null
return unresolved;
} //: func

/// <summary>
/// Accepts either a delegate declared in source or a system class whose class type is Delegate. It
/// tries returnType itself first, then its only generic argument when there is exactly one. The
/// matched return type is passed back through delegateType.
/// </summary>
private static TalreLio.CodeObjectModel.Reflection.IType FindDelegateType
(TalreLio.CodeObjectModel.Reflection.ITypeDeclaration typeDeclaration, TalreLio.CodeObjectModel.Reflection.IReturnType returnType, TalreLio.CodeObjectModel.Reflection.IAnonymousMethod anonymousMethod, bool deep, ref TalreLio.CodeObjectModel.Reflection.IReturnType delegateType)
{
if (returnType != null)
{
TalreLio.CodeObjectModel.Reflection.IType type = returnType.FindType(typeDeclaration, (TalreLio.CodeObjectModel.Reflection.IMember) anonymousMethod, deep, false);
if (type != null)
{
if (type is TalreLio.CodeObjectModel.Reflection.IDelegate || (type is TalreLio.CodeObjectModel.Reflection.ISystemClass && ((TalreLio.CodeObjectModel.Reflection.IClassBase) (TalreLio.CodeObjectModel.Reflection.ISystemClass) type).ClassType == TalreLio.CodeObjectModel.Reflection.ClassType.Delegate))
{
delegateType = returnType;
return type;
}
}
// The wrapper case applies only to exactly one generic argument; with more, no delegate is
// reported.
if (((TalreLio.CodeObjectModel.Reflection.IGenericArguments) returnType).GenericArguments != null)
{
if (((TalreLio.CodeObjectModel.Reflection.IGenericArguments) returnType).GenericArguments.Count == 1)
{
type = ((TalreLio.CodeObjectModel.Reflection.IGenericArguments) returnType).GenericArguments[0].FindType(typeDeclaration, (TalreLio.CodeObjectModel.Reflection.IMember) anonymousMethod, deep, false);
if (type != null)
{
if (type is TalreLio.CodeObjectModel.Reflection.IDelegate || (type is TalreLio.CodeObjectModel.Reflection.ISystemClass && ((TalreLio.CodeObjectModel.Reflection.IClassBase) (TalreLio.CodeObjectModel.Reflection.ISystemClass) type).ClassType == TalreLio.CodeObjectModel.Reflection.ClassType.Delegate))
{
delegateType = ((TalreLio.CodeObjectModel.Reflection.IGenericArguments) returnType).GenericArguments[0];
return type;
}
}
}
}
}
return null;
}

/// <summary>
/// A source delegate exposes its Invoke method directly; a system delegate class is accepted only
/// when it lists exactly one method, which is taken as Invoke.
/// </summary>
private static TalreLio.CodeObjectModel.Reflection.IMethod GetInvokeMethod
(TalreLio.CodeObjectModel.Reflection.IType type)
{
TalreLio.CodeObjectModel.Reflection.IDelegate delegateDeclaration = type as TalreLio.CodeObjectModel.Reflection.IDelegate;
if (delegateDeclaration != null)
{
return delegateDeclaration.InvokeMethod;
}
else
{
TalreLio.CodeObjectModel.Reflection.ISystemClass systemClass = type as TalreLio.CodeObjectModel.Reflection.ISystemClass;
if (systemClass != null)
{
if (((TalreLio.CodeObjectModel.Reflection.IClassBase) systemClass).ClassType == TalreLio.CodeObjectModel.Reflection.ClassType.Delegate)
{
if (((TalreLio.CodeObjectModel.Reflection.IClassInterface) systemClass).Methods.Count == 1)
{
return ((TalreLio.CodeObjectModel.Reflection.IClassInterface) systemClass).Methods[0];
}
}
} //: if is class
} //: if is delegate
return null;
} //: func

/// <summary>
/// A single statement holding a single expression is treated as an expression body and returned
/// as-is. Otherwise the search is depth-first in statement order and returns the first return
/// statement that has an expression. For a body with an if block returning a, followed by return b,
/// the result is a.
/// </summary>
private static TalreLio.CodeObjectModel.Reflection.IExpression FindReturnExpression
(TalreLio.CodeObjectModel.Reflection.StatementCollection statements)
{

if (statements != null)
{
int count = statements.Count;
if (count == 1)
{
if (statements[0].Expressions != null)
{
if (statements[0].Expressions.Count == 1)
{
return statements[0].Expressions[0];
}
}
}
for (int index = 0; index < count; index++)
{
TalreLio.CodeObjectModel.Reflection.IStatement statement = statements[index];
if (((TalreLio.CodeObjectModel.Reflection.IBlock) statement).StatementType == TalreLio.CodeObjectModel.Reflection.StatementType.Return)
{
if (statement.Expressions != null)
{
if (statement.Expressions.Count > 0)
{
return statement.Expressions[0];
}
}
}
// Nested statement lists are searched before later siblings, which is what makes the search
// depth-first.
if (((TalreLio.CodeObjectModel.Reflection.IBlockContent) statement).Statements != null)
{
if (((TalreLio.CodeObjectModel.Reflection.IBlockContent) statement).Statements.Count > 0)
{
TalreLio.CodeObjectModel.Reflection.IExpression nested = FindReturnExpression
(((TalreLio.CodeObjectModel.Reflection.IBlockContent) statement).Statements);
if (nested != null)
{
return nested;
}
}
}
} //: for ints index
} //: if not null
return null;
} //: func

/// <summary>
/// Climbs to the nearest ExpressionEvaluatorOper around the expression and returns its index in the
/// parent's inner expressions when that parent is an ExpressionCollectionOper; otherwise -1.
/// </summary>
private static int GetArgumentIndex
(TalreLio.CodeObjectModel.Reflection.IMethod method, TalreLio.CodeObjectModel.Reflection.IExpression expression)
{

TalreLio.CodeObjectModel.Reflection.IExpression current = expression;
for (; current != null && current.ExpressionType != TalreLio.CodeObjectModel.Reflection.ExpressionType.ExpressionEvaluatorOper; current = current.Parent as TalreLio.CodeObjectModel.Reflection.IExpression)
{
} //: for parent expressions
if (current != null)
{
TalreLio.CodeObjectModel.Reflection.IExpression parent = current.Parent as TalreLio.CodeObjectModel.Reflection.IExpression;
if (parent.ExpressionType == TalreLio.CodeObjectModel.Reflection.ExpressionType.ExpressionCollectionOper)
{
return parent.InnerExpressions.IndexOf(current);
}
}
return -1;
}

/// <summary>
/// Starts at the parent, so the expression itself is never returned, and stops at the nearest
/// Invocation or ExpressionInitializerOper ancestor, or null when the expression chain ends first.
/// </summary>
private static TalreLio.CodeObjectModel.Reflection.IExpression FindInvocationExpression
(TalreLio.CodeObjectModel.Reflection.IExpression expression)
{
TalreLio.CodeObjectModel.Reflection.IExpression current = expression.Parent as TalreLio.CodeObjectModel.Reflection.IExpression;
for (; current != null && (current.ExpressionType != TalreLio.CodeObjectModel.Reflection.ExpressionType.Invocation && current.ExpressionType != TalreLio.CodeObjectModel.Reflection.ExpressionType.ExpressionInitializerOper); current = current.Parent as TalreLio.CodeObjectModel.Reflection.IExpression)
{
} //: for parent expressions
return current;
}

} //: class
} //: ns
