namespace TalreLio.CodeItRight.Rules.Performance
{
	using System;
	using TalreLio.CodeItRight.Sdk;
	using TalreLio.CodeItRight.Sdk.Core;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Rules;
	using TalreLio.CodeItRight.Sdk.Utils;
	using TalreLio.CodeObjectModel;
	using TalreLio.CodeObjectModel.Reflection;
	
	/// <summary>
	/// Method: Remove unused locals
	/// </summary>
	[Serializable]
	[FxCopMapping("Microsoft.Performance", "CA1804:RemoveUnusedLocals")]
	[Category("TalreLio.Performance")]
	[ModificationDateAttribute("02/05/2009")]
	public class RemoveUnusedLocals : TalreLioPerformanceRuleBase {
		
		private const string TITLE					= "Remove unused locals";
		private const SeverityLevel SEVERITY		= SeverityLevel.Warning;
		private const RuleScopes SCOPES				= RuleScopes.AllCodeItActions | RuleScopes.ElementExplore;
		private const string CATEGORY				= "Performance";
		private const RuleTargets AVAILABLE_TARGETS	= RuleTargets.Method | RuleTargets.Constructor;
		
		/// <summary>
		/// This holds state between Check and the description and Correct members, so those members
		/// are valid only for the element last passed to Check. Check does not clear it when it
		/// finds nothing.
		/// </summary>
		private ILocalVariableInfo _unusedLocalVariable;
		
		/// <summary>
		/// Ctor
		/// </summary>
		public RemoveUnusedLocals() {
			
			Title		= TITLE;
			Severity	= SEVERITY;
			Targets		= AvailableTargets;
			Scopes		= SCOPES;
		}
		
		/// <summary>
		/// Rule ID.
		/// </summary>
		public override string ID {
			get { return "PE00003"; }
		}
		/// <summary>
		/// Gets a flag indicating the available targets.
		/// </summary>
		public override RuleTargets AvailableTargets {
			get { return AVAILABLE_TARGETS; }
		}
		
		/// <summary>
		/// Determines whether the element violates this rule and sets the displayed element to the unused local.
		/// </summary>
		/// <param name="element">The current element.</param>
		/// <returns>True if target code element violates this rule, otherwise returns false.</returns>
		public override bool Check(IElementInfo element) {
			
			IMethodInfo method = element as IMethodInfo;
			
			if (method != null) {
				
				IMethod methodBase = CodeElementFactory.GetMethod(method);
				
				if (methodBase != null) {
					
					VariableCollection variableCollection = methodBase.Variables;
					int variableCollectionLength = variableCollection.Count;
					LocalConstantCollection localConstantCollection = methodBase.Constants;
					int localConstantCollectionLength = localConstantCollection.Count;
					
					if ((variableCollectionLength + localConstantCollectionLength) > 0) {
						
						// Variables and constants are merged into one array, variables first, so a
						// single loop can check both. For example, 2 variables and 1 constant give
						// 3 slots, with the constant at index 2.
						ILocalVariable[] localConstantVariablesArray = new ILocalVariable[variableCollectionLength + localConstantCollectionLength];
						
						if (variableCollectionLength > 0) Array.Copy(variableCollection.GetArray(), 0, localConstantVariablesArray, 0, variableCollectionLength);
						if (localConstantCollectionLength > 0) Array.Copy(localConstantCollection.GetArray(), 0, localConstantVariablesArray, variableCollectionLength, localConstantCollectionLength);
						
						bool methodIsCaseSensitive = method.CaseSensitive;
						
						for (int i = 0, length = localConstantVariablesArray.Length; i < length; i++) {
							
							ILocalVariable localConstantVariable = localConstantVariablesArray[i];
							
							IStatement statement = localConstantVariable.Statement;
							
							// Only declarations with no nested statements are considered, which
							// rules out declarations that contain other statements.
							if ((statement != null) && (statement.StatementType == StatementType.VariableDeclaration)) {
								
								if ((statement.Statements == null) || (statement.Statements.Count == 0)) {
									
									// Determine if the file is a VB file and if the variable is a field.
									if ((methodBase.ProjectFile.Project.Language == ProjectLanguage.VisualBasic) && (statement.Parent != null) && ((statement.Parent.StatementType == StatementType.Type) || (statement.Parent.StatementType == StatementType.Module))) {
										
										// This case already treated by VisualBasicFieldNotUsed rule.
										continue;
									}
									
									// Determine if the variable is an enum field. In that case, we should not include it in the performance rule.
									if ((statement.Parent != null) && (statement.Parent.StatementType == StatementType.EnumDeclaration)) {
										
										// In that case, it's an enum field and should not be included in the "RemoveUnusedLocals" rule.
										continue;
									}
									
									IIdentifier localConstantVariableDeclarationIdentifier = localConstantVariable.DeclarationIdentifier;
									ProjectFileSortedRegionsDictionary localConstantVariableUsages = RuleUtilities.FindUsage(localConstantVariable);
									
									// If there's only one usage, it will be the declaration.
									if ((localConstantVariableUsages != null) && (localConstantVariableUsages.Count == 1) && (localConstantVariableUsages[0].SortedRegions != null) && (localConstantVariableUsages[0].SortedRegions.Count == 1)) {
										
										// Anything in the merged array that is not an IVariable is
										// taken to be a local constant; this holds because the
										// array is filled from only those two collections.
										if (localConstantVariable is IVariable) {
											
											_unusedLocalVariable = CodeElementInfoFactory.GetVariableInfo((IVariable) localConstantVariable);
										} else {
											
											_unusedLocalVariable = CodeElementInfoFactory.GetLocalConstantInfo((ILocalConstant) localConstantVariable);
										}
										
										SetDisplayedElement(_unusedLocalVariable);
										
										// The fix is offered only when the initializer references
										// no identifiers, because commenting out an initializer
										// that calls or reads something could drop side effects.
										_canCorrect = IsVariableInitExpressionIsSimple(localConstantVariable.InitExpression);
										
										// The method returns on the first unused local it finds,
										// so a method with several unused locals is reported one
										// local at a time.
										return true;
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
		/// Gets an array containing the text of the auto correction options.
		/// </summary>
		public override string[] AutoCorrectionOptions {
			
			get {
				
				IMethodInfo method = Element as IMethodInfo;
				
				if ((method != null) && (_unusedLocalVariable != null)) {
					
					return new string[] {"Comment out the declaration of \"" + _unusedLocalVariable.Name + "\" local variable"};
				}
				
				return new string[0];
			}
		}
		
		/// <summary>
		/// Gets the rule violation description.
		/// </summary>
		public override string ViolationDescription {
			
			get {
				
				if (Element != null) {
				
					IMethodInfo methodInfo = Element as IMethodInfo;
					
					if ((methodInfo != null) && (_unusedLocalVariable != null)) {
						
						object[] arguments = new object[] {methodInfo.Name, _unusedLocalVariable.Name};
						
						return GetPerformanceRulesViolationDescription(arguments);
					}
				}
				
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Gets the description of the correction.
		/// </summary>
		public override string CorrectDescription {
			
			get {
				
				if (Element != null) {
					
					IMethodInfo methodInfo = Element as IMethodInfo;
					
					if ((methodInfo != null) && (_unusedLocalVariable != null)) {
						
						object[] arguments = new object[] {methodInfo.Name, _unusedLocalVariable.Name};
						
						return GetPerformanceRulesFixDescription(arguments);
					}
				}
				
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Corrects the code violation of the specified correction option index.
		/// </summary>
		/// <param name="correctionOptionIndex">An integer indicating one of the values available in AutoCorrectionOptions.</param>
		/// <returns>True if the code violation is corrected, false otherwise.</returns>
		public override bool Correct(int correctionOptionIndex) {
			
			base.Correct(correctionOptionIndex);
			
			switch (correctionOptionIndex) {
				case 0: return Correct_0(Element);
			}
			
			return false;
		}
		
		private bool Correct_0(IElementInfo elementInfo) {
			
			if (_unusedLocalVariable != null) {
				
				_unusedLocalVariable.Comment();
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns false if any nested expression at any depth contains an identifier. A null
		/// expression, meaning no initializer, counts as simple, so a bare declaration can be
		/// commented out.
		/// </summary>
		private static bool IsVariableInitExpressionIsSimple(IExpression expression) {
			
			if (expression != null) {
				
				if ((expression.Identifiers != null) && (expression.Identifiers.Count > 0)) {
					
					return false;
				}
				
				ExpressionCollection expressionCollection = expression.InnerExpressions;
				
				// The identifiers of the top expression itself are examined above; each inner
				// expression is checked the same way, at any depth.
				for (int i = 0, length = expressionCollection.Count; i < length; i++) {
					
					if (IsVariableInitExpressionIsSimple(expressionCollection[i]) == false) {
						
						return false;
					}
				}
			}
			
			return true;
		}
	}
}
