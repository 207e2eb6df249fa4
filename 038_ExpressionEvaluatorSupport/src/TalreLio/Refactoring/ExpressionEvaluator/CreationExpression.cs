/*
 * Evaluates object and array creation expressions, setting the expression's value to the created
 * type and recording which constructor the arguments select. With no identifiers, an anonymous
 * type is synthesized and registered with the parser service, and each member initializer is
 * evaluated and added as a property. With identifiers, the type is found through the expression's
 * return type, an inner type of the enclosing class, or a namespace search. The static
 * evaluatedConstructor is shared state, set by ComputeConstructor and read through
 * EvaluatedConstructor after Evaluate returns. A static stack stops evaluation from re-entering
 * the expression currently being processed.
 */
using System;
using System.Collections;

using TalreLio.Core.Utils;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using ExpressionEvaluatorSupport;

namespace TalreLio.Refactoring.ExpressionEvaluator
{
	public sealed class CreationExpression
	{				
		private static IMethod evaluatedConstructor;
		
		/// <summary>
		/// Holds the expressions being evaluated; Evaluate compares only with the top entry, so
		/// only an immediate re-entry is stopped.
		/// </summary>
		static Stack expressions = new Stack();
		public static IMethod EvaluatedConstructor
		{
			get { return evaluatedConstructor; }
		}
		
		public static void Evaluate(IExpression expression, bool isCaseSensitive)
		{			
			IExpression current = (expressions != null && expressions.Count > 0) ? expressions.Peek() as IExpression : null;
			// Returns before pushing and before the try block, so nothing is popped for a skipped
			// call.
			if (current != null && current == expression) return;
			expressions.Push(expression);
			
			bool isArray = false;
			int[] dimensions = null;
			try {
			if (expression.ReturnType != null) {
				dimensions = expression.ReturnType.GetArrayDimensions();
				isArray = (expression.ReturnType.ArrayCount > 0);
			}
			// No identifiers means a type name was not written, so the created type is built from
			// the member initializers.
			if (expression.Identifiers == null || expression.Identifiers.Count == 0) {
				IParserService parserService = ((IParserService)(ServiceManager.Services.GetService(typeof(IParserService))));
				
				ISystemClass classAnonymousType = parserService.CreateSystemClass(
					typeof(object), null);
				
				classAnonymousType.FullyQualifiedName = null;
				classAnonymousType.FullyQualifiedName = SuggestCorrectedSnippetHelper.GetUniqueName("AnonymousType", classAnonymousType);
				
				parserService.AddSystemClassToParsings(classAnonymousType);
				
				IExpression member = expression.InnerExpressions[expression.InnerExpressions.Count - 1];
				if (member != null) {
					// setting all assignments in an expression to properties
					ExpressionCollection members = member.InnerExpressions;
					if (members != null) {
						int countMembers = members.Count;
						for (int i = 0; i < countMembers; i++) {
							IExpression assign= members[i];
							
							if (assign.ExpressionType != ExpressionType.Unknown) {
								ExpressionEvaluator.Evaluate(assign, isCaseSensitive);
								if (assign.FindExpression(ExpressionType.Assignment) != null) {
									// ResolvedMember reports what the Evaluate call just above
									// resolved, so it must come after that call.
									IProperty property = MyNamespaceResolver.ResolvedMember() as IProperty;
									if (property != null) {
										classAnonymousType.Properties.Add(property);
									}
									
									IField field = MyNamespaceResolver.ResolvedMember() as IField;
									if (field != null) {
										classAnonymousType.Properties.Add(parserService.CreateAnonymousTypeProperty(field));
									}
								} else if (assign.FindExpression(ExpressionType.SimpleName) != null) {
									// A bare name becomes a property taken from its last variable
									// definition.
									IVariable variable = SimpleNameResolver.GetLastDefinition() as IVariable;
									if (variable != null) {
										classAnonymousType.Properties.Add(parserService.CreateAnonymousTypeProperty(variable));
									}
								}
							}
						}
					}
				}
				
				// An anonymous type is only assigned when at least one property was collected;
				// otherwise expression.Value stays unchanged.
				if (classAnonymousType != null &&
				    classAnonymousType.Properties != null &&
				    classAnonymousType.Properties.Count > 0)
				{
					if (!isArray)
					{
						expression.Value = classAnonymousType;
						expression.ReturnType = parserService.CreateVirtualReturnType(classAnonymousType.FullyQualifiedName, new int[] {}, 0);
					}
					else
					{
						// For an array creation the value is the System.Array class, and the
						// dimensions read earlier are carried into the return type.
						expression.Value = parserService.GetSystemClass("System.Array", isCaseSensitive);
						expression.ReturnType = parserService.CreateVirtualReturnType(classAnonymousType.FullyQualifiedName, dimensions, 0);
					}
					
					// Operation Type may be SimpleNew or ObjectCreate and has 1 arg
					IExpression argumentCollection = expression.InnerExpressions[expression.InnerExpressions.Count - 1];
					// Must be called BEFORE setting the Variable.Value!
					ComputeConstructor(expression.Value as IClassInterface, argumentCollection);
				}

				// This return and the one in the inner-type branch still run the finally block,
				// which pops the stack entry.
				return;
			}
			if (expression.Identifiers.Count == 0) {
				throw new ExpressionException(expression, "error: invalid cast expression");
			}
			IType parentType = expression.ParentType;
			ITypeDeclaration parentTypeDeclaration = parentType.TypeDeclarations[expression.ProjectFile.FullName];
			IReturnType expressionReturnType = expression.ReturnType;
			if (expressionReturnType != null) {
				IMember containingMember = expression.ParentMember;
				expression.Value = expressionReturnType.FindType(parentTypeDeclaration, containingMember, isCaseSensitive, false);
				expression.Identifiers.LastItem.Definition = expression.Value;
			} else {
				string identifier = ((string)(expression.Identifiers));
				
				IClassInterface clsInterface = parentType as IClassInterface;
				if (clsInterface != null) {
					// An inner type of the enclosing class is tried first, and a namespace-wide
					// search is used only if it is not found.
					expression.Value = clsInterface.SearchInnerType(identifier, isCaseSensitive);
					if (expression.Value != null) {
						expression.Identifiers.LastItem.Definition = expression.Value;
						ComputeConstructor(expression.Value as IClassInterface, expression.InnerExpressions[expression.InnerExpressions.Count - 1]);
						return;
					}
				}
				
				expression.Value = parentTypeDeclaration.NamespaceDeclaration.SearchType(identifier, true, isCaseSensitive, true);
				expression.Identifiers.LastItem.Definition = expression.Value;
			}
			
			ComputeConstructor(expression.Value as IClassInterface, expression.InnerExpressions[expression.InnerExpressions.Count - 1]);
			
			} finally {
				if (expressions.Count > 0) {
					expressions.Pop();
				}
			}
		}
		
		/// <summary>
		/// Empties the re-entry guard so the next Evaluate call cannot be skipped because of an
		/// entry left on the stack.
		/// </summary>
		internal static void ClearEvaluationStack()
		{
			expressions.Clear();
		}
		
		/// <summary>
		/// Keeps constructors only, then lets overload resolution pick one against the last inner
		/// expression; with a null class or null arguments, EvaluatedConstructor keeps its previous
		/// value.
		/// </summary>
		private static void ComputeConstructor(IClassInterface clsInterface, IExpression argumentExpression)
		{
			if (clsInterface != null && argumentExpression != null) {
				MethodCollection methods = clsInterface.Methods;
				if (methods != null) {
					MethodCollection constructors = new MethodCollection(methods.Count);
					for (int i = 0; i < methods.Count; i++) {
						IMethod method = methods[i];
						if (method != null) {
							if (method.IsConstructor) {
								constructors.Add(method);
							}
						}
					}
					if (constructors != null) {
						evaluatedConstructor = OverloadResolution.ApplicableFunctionMethod(constructors, argumentExpression);
					}
				}
			}
		}
	}
}
