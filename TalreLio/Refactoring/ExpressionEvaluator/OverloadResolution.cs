/*
 * Picks the overload of a method, property or indexer that a call binds to, from its argument
 * list. Each public entry point first filters candidates by argument count, allowing for optional
 * and params parameters and for the receiver of extension methods. It then filters by argument
 * value: argument expressions are evaluated, and for methods and properties a known argument type
 * must be the parameter type or, when the evaluate flag is set, have it among its base classes.
 * Methods get a strict pass that accepts only identical types, then a pass that walks base
 * classes. When value filtering leaves several candidates or none, one candidate is still returned
 * rather than an ambiguity.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.Core;

namespace TalreLio.Refactoring.ExpressionEvaluator
{
	public sealed class OverloadResolution
	{
		/// <summary>
		/// Initializes a new instance of the OverloadResolution class.
		/// </summary>
		public OverloadResolution()
		{
		}
		
		/// <summary>
		/// Returns null when no method passes the count test; otherwise it returns a candidate from
		/// the narrowest filter that left any.
		/// </summary>
		public static IMethod ApplicableFunctionMethod(MethodCollection methods, IExpression argumentListExpression)
		{
			// A null argument list counts as zero arguments, and the value test also accepts a
			// null list.
			int argumentCount = argumentListExpression != null ? argumentListExpression.InnerExpressions.Count : 0;
			MethodCollection applicableMethods = new MethodCollection();			
			
			//single extension method
			if(methods != null)
				if(methods.Count == 1)
					if(methods[0].IsExtension)
						return methods[0];
			
			// Count filtering runs first. For Foo(int) and Foo(int, int) called with one argument,
			// only Foo(int) survives and is returned before any argument is evaluated.
			applicableMethods = ArgumentCountTest(methods, argumentCount);
			if(applicableMethods.Count == 1)
				return applicableMethods[0];
			else if(applicableMethods.Count == 0)
				return null;
			// The fallbacks below use the count-filtered set, not the caller's full list.
			methods = applicableMethods;
			
			// The first pass uses evaluate false, so HierarchyContains accepts only an identical
			// type. If that leaves none, the pass with evaluate true reruns over the
			// count-filtered set and also accepts types reached through base classes. Each pass
			// evaluates the arguments again.
			applicableMethods = ArgumentValueTest(applicableMethods, argumentListExpression, false);
			if(applicableMethods.Count > 1) {
				// With several exact matches, the base-class-aware pass is applied to those
				// survivors.
				applicableMethods = ArgumentValueTest(applicableMethods, argumentListExpression, true);
			}
			else if(applicableMethods.Count == 0)
				applicableMethods = ArgumentValueTest(methods, argumentListExpression, true);
			
			if(applicableMethods.Count > 0) {
				IMethod method;
				// Prefers the first survivor whose FullyQualifiedName is null or has no dot after
				// its first character, so a name like "A.B.M" is skipped. If every survivor is
				// qualified, the first one is returned.
				for(int i = 0, c = applicableMethods.Count; i < c; i++) {
					method = applicableMethods[i];
					if(method != null)
						if(method.FullyQualifiedName != null)
							if(method.FullyQualifiedName.LastIndexOf('.') > 0)
								if(method.FullyQualifiedName.IndexOf('.') > 0)
									continue;
					return method;
				}
				return applicableMethods[0];
			}
			
			// Nothing survived either value pass, so the first method that passed the count test
			// is used.
			return methods[0];
		}
		
		/// <summary>
		/// The argument list is dereferenced here, so it must not be null. Unlike the method
		/// version, when no property passes the count test the first original candidate is returned
		/// instead of null.
		/// </summary>
		public static IProperty ApplicableFunctionProperty(PropertyCollection properties, IExpression argumentListExpression)
		{
			int argumentCount = argumentListExpression.InnerExpressions.Count;
			PropertyCollection applicableProperties = new PropertyCollection();
			
			applicableProperties = ArgumentCountTest(properties, argumentCount);
			if(applicableProperties.Count == 1)
				return applicableProperties[0];
			else if(applicableProperties.Count == 0)
				return properties[0];
			
			properties = applicableProperties;
			
			// Only one value pass runs, and it always walks base classes. The first survivor wins,
			// or else the first count-filtered property.
			applicableProperties = ArgumentValueTest(applicableProperties, argumentListExpression);
			if(applicableProperties.Count > 0)
				return applicableProperties[0];
			
			return properties[0];
		}
		
		/// <summary>
		/// Replaces the caller's collection with the indexers whose parameter count equals the
		/// argument count exactly and that pass the value test. The result can be empty.
		/// </summary>
		public static void ApplicableFunctionIndexers(ref IndexerCollection indexers, IExpression argumentListExpression)
		{
			int argumentCount = argumentListExpression.InnerExpressions.Count;
			IndexerCollection applicableIndexers = ArgumentCountTest(indexers, argumentCount);
			
			applicableIndexers = ArgumentValueTest(applicableIndexers, argumentListExpression);
			indexers = applicableIndexers;
		}
		
		#region argument testing
		/// <summary>
		/// Extension methods are counted without their receiver, so receiverOffset is 1 for them
		/// and skips past it.
		/// </summary>
		private static MethodCollection ArgumentCountTest(MethodCollection methods, int argumentCount)
		{
			MethodCollection applicableMethods = new MethodCollection();			
			
			for(int i = methods.Count, m = 0; m < i; m++) {
				IMethod method = methods[m];
				int paramLength = method.Parameters.Count;
				
				if(method.IsExtension && paramLength > 0)
					paramLength--;
				// minLength counts the leading required parameters up to the first optional one.
				// For M(int a, int b) with b optional, minLength is 1 and paramLength is 2, so one
				// or two arguments pass and zero fails.
				int minLength = 0;
				int receiverOffset = method.Parameters.Count - paramLength;
				while(minLength < paramLength && !method.Parameters[minLength + receiverOffset].IsOptional)
					minLength++;
				
				// If the range fails, a trailing params parameter accepts any count from
				// paramLength - 1 up. M(string f, params object[] a) with five arguments exceeds
				// paramLength 2 but passes because 5 >= 1.
				if(argumentCount >= minLength && argumentCount <= paramLength)
					applicableMethods.Add(method);
				else if(paramLength > 0)
					if(method.Parameters[paramLength - 1 + receiverOffset].IsParams && argumentCount >= paramLength - 1)
						applicableMethods.Add(method);
			}
			
			return applicableMethods;
		}
		
		/// <summary>
		/// A property passes if either its Parameters or its DeclarationParameters satisfy the
		/// count rule.
		/// </summary>
		private static PropertyCollection ArgumentCountTest(PropertyCollection properties, int argumentCount)
		{
			PropertyCollection applicableProperties = new PropertyCollection();
			
			for(int i = properties.Count, m = 0; m < i; m++) {
				IProperty property = properties[m];
				if(ArgumentCountTest(property.Parameters, argumentCount))
					applicableProperties.Add(property);
				else if(ArgumentCountTest(property.DeclarationParameters, argumentCount))
					applicableProperties.Add(property);
			}
			
			return applicableProperties;
		}
		
		/// <summary>
		/// Applies the method rule without the extension receiver: at least the leading required
		/// parameters, at most all of them, or any count from paramCount - 1 up when the last one
		/// is params.
		/// </summary>
		private static bool ArgumentCountTest(ParameterCollection parameters, int argumentCount)
		{
			int paramCount = parameters.Count;
			int minCount = 0;
			while(minCount < paramCount && !parameters[minCount].IsOptional)
				minCount++;
			
			if(argumentCount >= minCount && argumentCount <= paramCount)
				return true;
			else if(paramCount > 0)
				if(parameters[paramCount - 1].IsParams && argumentCount >= paramCount - 1)
					return true;
			
			return false;
		}
		
		/// <summary>
		/// The evaluate flag is only passed on to ArgumentResolvesToParameter, where it decides
		/// whether base classes count. Arguments are evaluated first so that their Value is set; an
		/// argument whose only inner expression is a Decoration is skipped.
		/// </summary>
		private static MethodCollection ArgumentValueTest(MethodCollection methods, IExpression argumentListExpression, bool evaluate)
		{
			// A null argument list means case-sensitive comparison and no arguments.
			bool caseSense = argumentListExpression != null ? argumentListExpression.ProjectFile.Project.CaseSensitive : true;				
			ExpressionCollection arguments = argumentListExpression != null ? argumentListExpression.InnerExpressions : null;
			int argumentCount = arguments != null ? arguments.Count : 0;
			IExpression argument = null;
			
			if(arguments != null) {
				for(int i = arguments.Count, m = 0; m < i; m++) {
					IExpression arg = arguments[m];
					if(arg.InnerExpressions != null)
						if(arg.InnerExpressions.Count == 1)
							if(arg.InnerExpressions[0].ExpressionType == ExpressionType.Decoration)
								continue;
					
					EvaluateExpression(arg, caseSense);
				}
			}
			
			MethodCollection applicableMethods = new MethodCollection();
			IMethod method = null;
			IParameter parameter = null;
			ParameterCollection parameters = null;
			
			int methodCount = methods.Count;
			bool wasApplicable = false;
			
			// wasApplicable holds the outcome of the last parameter examined. A break on a
			// mismatch leaves it false, while a parameter that offers nothing to compare sets it
			// true.
			for(int i = 0; i < methodCount; i++) {
				method = methods[i];
				parameters = method.Parameters;
				wasApplicable = false;
				
				// A method with no parameters is applicable only when the call has no arguments.
				int paramCount = parameters.Count;
				if(paramCount > 0) {
					int p = 0;
					// An extension method's first parameter is its receiver and has no entry in
					// the argument list, so testing starts at 1 and argument p - 1 pairs with
					// parameter p.
					if(method.IsExtension)
						p = 1;
					
					for(; p < paramCount; p++) {
						parameter = parameters[p];
						
						//if parameter is optional and no other arguments are specified
						//then skip it and test next parameter
						if(parameter.IsOptional && argumentCount <= p) {
							wasApplicable = true;
							continue;
						}
						
						//if parameter is params and all other parameters are specified
						//then skip it and test next method
						if(parameter.IsParams && paramCount - 1 <= argumentCount) {
							wasApplicable = true;
							break;
						}
						
						// For a non-extension method, running out of arguments stops the walk with
						// the previous outcome. With no arguments at all that outcome is still
						// false, so the method is rejected.
						if(p == argumentCount && !method.IsExtension)
							break;
						
						IExpression valueArgument = null;
						if(method.IsExtension)
							argument = arguments != null ? arguments[p - 1] : null;
						else
							argument = arguments != null ? arguments[p] : null;
						
						//if this parameter is out or ref, but the argument is not
						//then this method cannot be chosen
						if((argument != null) && ((parameter.IsOut && !IsSet(argument.ArgumentModifier, ParameterModifier.Out))
						   || (parameter.IsRef && !IsSet(argument.ArgumentModifier, ParameterModifier.Ref)))) {
							// A ref or out mismatch rejects the overload. A Visual Basic call marks
							// no ByRef argument, so there it only skips the type check.
							if(argumentListExpression.ProjectFile.Project.Language != ProjectLanguage.VisualBasic) {
								wasApplicable = false;
								break;
							}
							continue;
						}
						
						//if the argument expression already has a value, try reusing it (IExpression.Value)
						if(argument != null && argument.Value != null) {
							// Only a failed type match rejects the method here; a success moves on
							// to the next parameter.
							if(!(wasApplicable = ArgumentResolvesToParameter(parameter, argument, caseSense, evaluate)))
								break;
						}
						else if((valueArgument = ExpressionEvaluation.ExpressionLookup.FindAnonymousMethodExpression(argument)) != null) {
							// A lambda or anonymous method argument is matched by its parameter
							// count against the parameter type's generic arguments.
							if(!(wasApplicable = AnonMethodResolvesToParameter(parameter, valueArgument, caseSense)))
								break;
						}
						else {
							// An argument with no value and no anonymous method gives nothing to
							// compare, so it is accepted.
							wasApplicable = true;
							continue;
						}
					}
				}
				else if(argumentCount == 0)
					wasApplicable = true;
				
				if(wasApplicable)
					applicableMethods.Add(method);
			}
			
			method = null;
			parameter = null;
			parameters = null;
			return applicableMethods;
		}
		
		/// <summary>
		/// Unlike the method version, every argument is evaluated, including Decoration ones, and
		/// the parameter test always walks base classes.
		/// </summary>
		private static PropertyCollection ArgumentValueTest(PropertyCollection properties, IExpression argumentListExpression)
		{
			PropertyCollection applicableProperties = new PropertyCollection();
			int propertiesCount = properties.Count;
			bool caseSense = argumentListExpression.ProjectFile.Project.CaseSensitive;
			ExpressionCollection arguments = argumentListExpression.InnerExpressions;
			EvaluateExpressionCollection(arguments, caseSense);
			
			for(int i = 0; i < propertiesCount; i++) {
				IProperty property = properties[i];
				// A property is kept when either its Parameters or its DeclarationParameters
				// accept the arguments.
				if(ArgumentValueTest(property.Parameters, arguments, caseSense))
					applicableProperties.Add(property);
				else if(ArgumentValueTest(property.DeclarationParameters, arguments, caseSense))
					applicableProperties.Add(property);
			}
			
			return applicableProperties;
		}
		
		/// <summary>
		/// Pairs parameter i with argument i, since properties have no extension receiver. A ref or
		/// out mismatch is not rejected here; such an argument goes on to the type test. The result
		/// is the outcome of the last parameter examined.
		/// </summary>
		private static bool ArgumentValueTest(ParameterCollection parameters, ExpressionCollection arguments, bool caseSense)
		{
			int argumentCount = arguments.Count;
			IExpression argument = null;
			IParameter parameter = null;
			bool wasApplicable = false;
			int paramCount = parameters.Count;
			
			if(paramCount > 0) {
				for(int i = 0; i < paramCount; i++) {
					parameter = parameters[i];
					argument = i < argumentCount ? arguments[i] : null;
					
					//parameter is optional, and no other arguments are specified
					//then skip it and test next parameter
					if(parameter.IsOptional && argumentCount <= i) {
						wasApplicable = true;
						continue;
					}
					
					//parameter is params and all other parameters are specified
					//then skip it and test next method
					if(parameter.IsParams && paramCount - 1 <= argumentCount) {
						wasApplicable = true;
						break;
					}
					
					//a required parameter with no argument does not match
					if(argument == null) {
						wasApplicable = false;
						break;
					}
					
					//if parameter and argument are both out or ref
					//then accept it without testing the value
					if((parameter.IsOut && IsSet(argument.ArgumentModifier, ParameterModifier.Out))
					   || (parameter.IsRef && IsSet(argument.ArgumentModifier, ParameterModifier.Ref))) {
						wasApplicable = true;
						continue;
					}
					
					//if the argument expression already has a value, try reusing it (IExpression.Value)
					if(argument.Value != null) {
						if(!(wasApplicable = ArgumentResolvesToParameter(parameter, argument, caseSense, true)))
							break;
					}
					else {
						// With no known value there is nothing to compare, so the parameter is
						// accepted.
						wasApplicable = true;
					}
				}
			}
			else if(argumentCount == 0)
				wasApplicable = true;
			
			argument = null;
			parameter = null;
			return wasApplicable;
		}
		
		/// <summary>
		/// Indexers must have exactly as many parameters as there are arguments; optional and
		/// params parameters get no allowance here.
		/// </summary>
		private static IndexerCollection ArgumentCountTest(IndexerCollection properties, int argumentCount)
		{
			IndexerCollection applicableProperties = new IndexerCollection();
			
			for(int i = properties.Count, m = 0; m < i; m++) {
				IIndexer indexer = properties[m];
				if(indexer.Parameters.Count == argumentCount)
					applicableProperties.Add(indexer);
			}
			
			return applicableProperties;
		}
		
		/// <summary>
		/// Argument j is read for each parameter j. This stays in range because the count test
		/// leaves only indexers whose parameter count equals the argument count. found is never
		/// reset, so one qualifying parameter keeps the indexer. Argument types are never compared,
		/// and an indexer without parameters is never kept.
		/// </summary>
		private static IndexerCollection ArgumentValueTest(IndexerCollection properties, IExpression argumentListExpression)
		{
			IndexerCollection applicableProperties = new IndexerCollection();
			int propertyCount = properties.Count;
			int argumentCount = argumentListExpression.InnerExpressions.Count;
			
			for(int i = 0; i < propertyCount; i++) {
				IIndexer property = properties[i];
				bool found = false;
				int paramCount = property.Parameters.Count;
				
				// A ref or out pair, a params parameter, or a plain by-value parameter marks an
				// indexer as found.
				if(paramCount > 0) {
					for(int j = 0; j < paramCount; j++) {
						IParameter parameter = property.Parameters[j];
						IExpression argument = argumentListExpression.InnerExpressions[j];
						
						if((parameter.IsOut && IsSet(argument.ArgumentModifier, ParameterModifier.Out))
						   || (parameter.IsRef && IsSet(argument.ArgumentModifier, ParameterModifier.Ref))) {
							found = true;
						}
						else if(parameter.IsParams && paramCount - 1 <= argumentCount) {
							found = true;
							break;
						}
						else if(!parameter.IsOut && !parameter.IsRef) {
							found = true;
						}
					}
				}
				
				if(found)
					applicableProperties.Add(property);
			}
			
			return applicableProperties;
		}
		#endregion
		
		#region helpers
		/// <summary>
		/// True when all bits of toMatch are set in value; None never matches, even against a
		/// toMatch of None.
		/// </summary>
		private static bool IsSet(ParameterModifier value, ParameterModifier toMatch)
		{
			if(value == ParameterModifier.None)
				return false;
			return (value & toMatch) == toMatch;
		}
		
		/// <summary>
		/// True when classMember is baseMember, or, with evaluate set, when baseMember appears
		/// among classMember's base classes, searched recursively depth first. With evaluate false
		/// only identity counts, which makes the first method pass an exact-type test.
		/// </summary>
		private static bool HierarchyContains(IClassBase baseMember, IClassBase classMember, bool evaluate)
		{
			if(baseMember == null || classMember == null)
				return false;
			
			if(Equals(baseMember, classMember))
				return true;
			
			IClassInterface cInterface = classMember as IClassInterface;
			if(cInterface == null)
				return false;
			
			if(evaluate) {
				ClassCollection cClasses = cInterface.BaseClasses;
				
				for(int i = cClasses.Count, m = 0; m < i; m++) {
					if(HierarchyContains(baseMember, cClasses[m], evaluate))
						return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Evaluation fills expression.Value. A non-null value is then passed, cast to
		/// IClassInterface, to the parser service's UpdateBaseClasses before HierarchyContains
		/// reads BaseClasses.
		/// </summary>
		private static void EvaluateExpression(IExpression expression, bool caseSense)
		{
			if(expression != null) {
				IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				ExpressionEvaluator.Evaluate(expression, caseSense);
				
				if(expression.Value != null)
					service.UpdateBaseClasses(expression.Value as IClassInterface, caseSense);
				
				service = null;
			}
		}
		
		/// <summary>
		/// Does the same as EvaluateExpression for each entry with one service lookup. Each entry
		/// is dereferenced, so none may be null.
		/// </summary>
		private static void EvaluateExpressionCollection(ExpressionCollection expressions, bool caseSense)
		{
			if(expressions != null) {
				IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				IExpression expression = null;
				
				for(int i = expressions.Count, m = 0; m < i; m++) {
					expression = expressions[m];
					ExpressionEvaluator.Evaluate(expression, caseSense);
					
					if(expression.Value != null)
						service.UpdateBaseClasses(expression.Value as IClassInterface, caseSense);
				}
				
				service = null;
			}
		}
		
		/// <summary>
		/// Matches when the parameter type has one more generic argument than the anonymous method
		/// has parameters. A two-parameter lambda against Func&lt;int, int, bool&gt; gives 3 == 2 +
		/// 1. No types are compared.
		/// </summary>
		private static bool AnonMethodResolvesToParameter(IParameter parameter, IExpression argument, bool caseSense)
		{
			IAnonymousMethod anon = argument.AnonymousMethod;
			
			if(anon != null) {
				int anonParamLength = anon.Parameters.Count;
				if(parameter.ReturnType.GenericArguments.Count == anonParamLength + 1)
					return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Resolves the parameter's type in the declarations of the member's declaring class for
		/// its project file. It then derives the argument's type from argument.Value and tests it
		/// with HierarchyContains.
		/// </summary>
		private static bool ArgumentResolvesToParameter(IParameter parameter, IExpression argument, bool caseSense, bool evaluate)
		{
			IMember parentMember = parameter.Parent;
			IClassBase parameterReturnType = parentMember.Parent as IClassBase;
			IType argumentType = null;
			ITypeDeclaration typeDeclarations = parameterReturnType.TypeDeclarations[parentMember.ProjectFile.FullName];
			
			parameterReturnType = parameter.ReturnType.FindType(typeDeclarations, parameter.Parent, caseSense, true);
			
			// A method group stands for its first method: a constructor yields its declaring type,
			// and any other method yields its resolved return type.
			MethodCollection methods = argument.Value as MethodCollection;
			if(methods != null) {
				IMethod method = methods[0];
				if(method.IsConstructor) {
					argumentType = method.Parent;
				}
				else {
					argumentType = method.ReturnType.FindType(typeDeclarations, method, caseSense, true);
				}
			}
			else if(argument.Value is IType) {
				argumentType = argument.Value as IType;
			}
			else {
				// An ArrayList of ExpressionResult values holds several candidate results. The
				// argument fits as soon as any class candidate, or any method's resulting type,
				// fits the parameter.
				System.Collections.ArrayList arguments = argument.Value as System.Collections.ArrayList;
				if(arguments != null) {
					#region handle ambiguous generic parameters
					for(int i = arguments.Count, m = 0; m < i; m++) {
						ExpressionResult value = arguments[m] as ExpressionResult;
						if(value != null) {
							IClassBase classBase = value.Value as IClassBase;
							if(classBase != null)
								if(HierarchyContains(parameterReturnType, classBase as IClassBase, evaluate))
									return true;
							
							IMethod method = value.Value as IMethod;
							if(method != null) {
								if(method.IsConstructor) {
									argumentType = method.Parent;
								}
								else {
									argumentType = method.ReturnType.FindType(typeDeclarations, method, caseSense, true);
								}
								
								if(HierarchyContains(parameterReturnType, argumentType as IClassBase, evaluate))
									return true;
							}
						}
					}
					#endregion
				}
			}
			
			//handle generic parameters
			bool wasApplicable = HierarchyContains(parameterReturnType, argumentType as IClassBase, evaluate);
			
			// When the argument's type is a type parameter, the argument's own ReturnType is
			// resolved again in its parent type's declarations for the parent member's file, and
			// that type is tested instead.
			if(!wasApplicable &&
			   argumentType is TalreLio.CodeObjectModel.Reflection.ITypeParameter) {
				IReturnType declareParameter = argument.ReturnType;
				if(declareParameter != null) {
					IMember parent = argument.ParentMember;
					IType argParent = argument.ParentType;
					if(parent != null && argParent != null) {
						if(argParent.TypeDeclarations != null) {
							if(argParent.TypeDeclarations.Count > 0) {
								ITypeDeclaration parentDecl = argParent.TypeDeclarations[parent.ProjectFile.FullName];
								if(parentDecl != null) {
									argumentType = declareParameter.FindType(parentDecl, parent, caseSense, false);
									if(argumentType != null) {
										return HierarchyContains(parameterReturnType, argumentType as IClassBase, evaluate);
									}
								}
							}
						}
					}
				}
			}
			
			return wasApplicable;
		}
		#endregion
	}
}
