/*
 * Evaluates object creation expressions and records the constructor chosen by overload resolution
 * in a static field. With no identifiers, the creation is an anonymous type: a system class is
 * built, registered with the parser service, and given properties taken from the evaluated
 * initializer members. Otherwise the named type is resolved through the return type, an inner type
 * of the enclosing class, or a namespace search. A static stack guards against re-entering
 * evaluation for the same expression and is popped in the finally block.
 */
using System;
using System.Collections;

using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using ExpressionEvaluation;

namespace TalreLio.Refactoring.ExpressionEvaluator
{
	///<summary>
	/// Defines methods to support the evaluation  of new expression.
	/// </summary>
	public sealed class CreationExpression
	{
		///<summary>
		/// Creates the expression value.
		/// </summary>
		///<param name="expression">The expression.</param>
		///<param name="isCaseSensitive">true for case-sensitive evaluation; otherwise, false.</param>
		public static void Evaluate(IExpression expression, bool isCaseSensitive)
		{
			// If this expression is already on top of the stack, it is being evaluated further up
			// the call chain, so the method returns at once.
			IExpression lastEvaluatedExpression =
				createExpressionStack.Count > 0 ?
				createExpressionStack.Peek() as IExpression : null;
			
			if(lastEvaluatedExpression != null &&
				lastEvaluatedExpression == expression)
				return;
			
			createExpressionStack.Push(expression);
			
			bool hasArray = false;
			int[] arrayDimensions = null;
			try
			{
				if(expression.ReturnType != null)
				{
					// Array shape is captured up front. Only the anonymous-type branch uses it, to
					// build an array return type.
					arrayDimensions = expression.ReturnType.GetArrayDimensions();
					hasArray = expression.ReturnType.ArrayCount > 0;
				}
				
				if(expression.Identifiers == null || expression.Identifiers.Count == 0)
				{
					IParserService parserService = (IParserService)
						ServiceManager.Services.GetService(typeof(IParserService));
					
					ISystemClass anonymousTypeClass =
						parserService.CreateSystemClass(typeof(object), null);
					
					// evaluate the fully qualified name of the anonymous type
					anonymousTypeClass.FullyQualifiedName = null;
					anonymousTypeClass.FullyQualifiedName =
						SuggestCorrectedSnippetHelper.GetUniqueName("AnonymousType", anonymousTypeClass);
					
					// add anonymous type class to the list of parsed classes
					parserService.AddSystemClassToParsings(anonymousTypeClass);
					
					// The last inner expression is treated as the initializer or argument list.
					IExpression expr =
						expression.InnerExpressions[expression.InnerExpressions.Count - 1];
					
					if(expr != null && expr.InnerExpressions != null)
					{
						ExpressionCollection exprs = expr.InnerExpressions;
						
						for(int i = 0, count = exprs.Count; i < count; ++i)
						{
							IExpression innerExpr = exprs[i];
							
							if(innerExpr.ExpressionType == ExpressionType.Unknown)
								continue;
							
							// Each initializer is evaluated first, so the "last resolved" trackers
							// read below refer to it.
							ExpressionEvaluator.Evaluate(innerExpr, isCaseSensitive);
							
							// A member access contributes its property directly, or a property
							// built from its field; a plain variable contributes a property built
							// from it.
							if(ExpressionLookup.FindExpressionOfType(innerExpr, ExpressionType.IdentifierList) != null)
							{
								IProperty prop = MyNamespaceResolver.GetLastResolvedMember() as IProperty;
								
								if(prop != null)
									anonymousTypeClass.Properties.Add(prop);
								
								IField field = MyNamespaceResolver.GetLastResolvedMember() as IField;
								
								if(field != null)
									anonymousTypeClass.Properties.Add(
										parserService.CreateAnonymousTypeProperty(field));
							}
							else
								if(ExpressionLookup.FindExpressionOfType(innerExpr, ExpressionType.Variable) != null)
							{
								IVariable variable = SimpleNameResolver.GetLastDefinition() as IVariable;
								
								if(variable != null)
									anonymousTypeClass.Properties.Add(
										parserService.CreateAnonymousTypeProperty(variable));
							}
						}
					}
					
					// With no collected properties, Value and ReturnType are left unchanged and no
					// constructor is evaluated.
					if(anonymousTypeClass != null && anonymousTypeClass.Properties != null &&
					   anonymousTypeClass.Properties.Count > 0)
					{
						if(!hasArray)
						{
							expression.Value = anonymousTypeClass;
							
							expression.ReturnType =
								parserService.CreateVirtualReturnType(
								anonymousTypeClass.FullyQualifiedName, new int[0], 0);
						}
						else
						{
							// Array creation yields System.Array as the value, with the anonymous
							// type name and the dimensions carried in the return type.
							expression.Value = parserService.GetSystemClass(
								"System.Array", isCaseSensitive);
							
							expression.ReturnType =
								parserService.CreateVirtualReturnType(
								anonymousTypeClass.FullyQualifiedName,
								arrayDimensions, 0);
						}
						
						EvaluateApplicableMethod(
							expression.Value as IClassInterface,
							expression.InnerExpressions[expression.InnerExpressions.Count - 1]);
					}
				}
				else
				{
					if(expression.Identifiers.Count == 0)
						throw new ExpressionException(expression, "error: invalid cast expression");
					
					IType parentType = expression.ParentType;
					ITypeDeclaration typeDeclaration =
						parentType.TypeDeclarations[expression.ProjectFile.FullName];
					
					IReturnType returnType = expression.ReturnType;
					
					if(returnType != null)
					{
						IMember parentMember = expression.ParentMember;
						
						expression.Value =
							returnType.FindType(typeDeclaration, parentMember, isCaseSensitive, false);

						expression.Identifiers.LastItem.Definition = expression.Value;
					}
					else
					{
						string typeName = expression.Identifiers.ToString();

						IClassInterface parentClass = parentType as IClassInterface;
						
						if(parentClass != null)
						{
							// A type nested in the enclosing class wins over namespace lookup. The
							// early return still pops the stack through finally.
							expression.Value = parentClass.SearchInnerType(
								typeName, isCaseSensitive);
							
							if(expression.Value != null)
							{
								expression.Identifiers.LastItem.Definition = expression.Value;
								EvaluateApplicableMethod(
									expression.Value as IClassInterface,
									expression.InnerExpressions[expression.InnerExpressions.Count - 1]);
								return;	// inner type found
							}
						}
						
						// Value may be null here, and EvaluateApplicableMethod then does nothing.
						expression.Value = typeDeclaration.NamespaceDeclaration.SearchType(
							typeName, true, isCaseSensitive, true);
						
						expression.Identifiers.LastItem.Definition = expression.Value;
					}
					
					EvaluateApplicableMethod(
						expression.Value as IClassInterface,
						expression.InnerExpressions[expression.InnerExpressions.Count - 1]);
				}
			}
			finally
			{
				if(createExpressionStack.Count > 0)
					createExpressionStack.Pop();
			}
		}
		
		///<summary>
		/// Evaluates the applicable method.
		/// </summary>
		///<param name="classInterface">The class interface.</param>
		///<param name="arguments">The arguments expression.</param>
		private static void EvaluateApplicableMethod(IClassInterface classInterface, IExpression arguments)
		{
			// evaluatedConstructor is only overwritten when a class, an argument expression and a
			// method list are all present. Otherwise the previous result stays in place.
			if(classInterface != null)
			{
				if(arguments != null)
				{
					MethodCollection methods = classInterface.Methods;
					
					if(methods != null)
					{
						// Only methods flagged as constructors compete in overload resolution.
						MethodCollection constructors =
							new MethodCollection(methods.Count);
						
						for(int i = 0; i < methods.Count; ++i)
						{
							IMethod method = methods[i];
							
							if(method != null && method.IsConstructor)
								constructors.Add(method);
						}
						
						if(constructors != null)
							evaluatedConstructor = OverloadResolution.
								ApplicableFunctionMethod(constructors, arguments);
					}
				}
			}
		}
		
		/// <summary>
		/// Static result shared by all evaluations and read through EvaluatedConstructor after
		/// Evaluate returns.
		/// </summary>
		private static IMethod evaluatedConstructor;
		
		///<summary>
		/// Gets the evaluated constructor.
		/// </summary>
		/// <value>The evaluated constructor.</value>
		public static IMethod EvaluatedConstructor
		{
			get
			{
				return evaluatedConstructor;
			}
		}
		
		///<summary>
		/// Cleares the creation expression stack.
		/// </summary>
		internal static void ResetEvaluationStack()
		{
			// Drops all pending guards, so the next Evaluate starts without a recursion check
			// against earlier expressions.
			createExpressionStack.Clear();
		}
		
		/// <summary>
		/// Static stack of expressions currently under evaluation, shared by every caller.
		/// </summary>
		private static Stack createExpressionStack = new Stack();
	}
}
