namespace TalreLio.CodeItRight.Rules.Performance
{
	using System;
	using TalreLio.CodeItRight.Sdk;
	using TalreLio.CodeItRight.Sdk.Core;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Rules;
	using TalreLio.CodeItRight.Sdk.Utils;
	using TalreLio.CodeObjectModel.Reflection;
	
	/// <summary>
	/// From "Microsoft.Performance" namespace: "CA1821 : Remove empty finalizers"
	/// </summary>
	[Serializable]
	[FxCopMapping("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers")]
	[Category("TalreLio.Performance")]
	[ModificationDateAttribute("03/13/2008")]
	public class RemoveEmptyFinalizers : TalreLioPerformanceRuleBase {
		
		private const string TITLE					= "Remove empty finalizers";
		private const SeverityLevel SEVERITY		= SeverityLevel.Warning;
		private const RuleScopes SCOPES				= RuleScopes.AllCodeItActions | RuleScopes.ElementExplore;
		private const string CATEGORY				= "Performance";
		private const RuleTargets AVAILABLE_TARGETS	= RuleTargets.Method;
		
		/// <summary>
		/// Ctor
		/// </summary>
		public RemoveEmptyFinalizers() {
			
			Title		= TITLE;
			Severity	= SEVERITY;
			Targets		= AvailableTargets;
			Scopes		= SCOPES;
		}
		
		/// <summary>
		/// Rule ID.
		/// </summary>
		public override string ID {
			get { return "PE00006"; }
		}
		/// <summary>
		/// Gets a flag indicating the available targets.
		/// </summary>
		public override RuleTargets AvailableTargets {
			get { return AVAILABLE_TARGETS; }
		}
		
		/// <summary>
		/// Determines whether the element violates this rule.
		/// </summary>
		/// <param name="element">The current element.</param>
		/// <returns>True if target code element violates this rule, otherwise returns false.</returns>
		public override bool Check(IElementInfo element) {
			
			IMethodInfo method = element as IMethodInfo;
			
			if (method != null) {
				
				// Both C# destructor syntax and an explicit Finalize method are treated as
				// finalizers.
				if((method.IsDestructor == true) || (UsageRuleUtilities.IsFinalizeMethod(method) == true)) {
					
					// A finalizer that only calls the base finalizer still counts as empty, since
					// it adds no work of its own.
					if (IsEmptyOrCallsBaseFinalizer(method) == true) {
						
						return true;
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
				
				if (method != null) {
					
					// The only correction comments out the finalizer instead of deleting it, and
					// index 0 is the only value Correct handles.
					return new string[] {"Comment out the empty finalizer."};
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
					
					if ((methodInfo != null) && (methodInfo.Parent != null)) {
						
						object[] arguments = new object[] {methodInfo.Parent.Name};
						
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
					
					if (methodInfo != null) {
						
						// The fix description takes no arguments, unlike the violation text, which
						// needs the parent type name.
						object[] arguments = new object[0];
						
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
			
			// This reads the Element property, not the elementInfo parameter; both are the same
			// object only because Correct passes Element in.
			IMethodInfo methodInfo = Element as IMethodInfo;
			
			if (methodInfo != null) {
				
				methodInfo.Comment();
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns false when the method model cannot be built, so an element that cannot be
		/// analysed is never reported.
		/// </summary>
		private static bool IsEmptyOrCallsBaseFinalizer(IMethodInfo methodInfo) {
			
			IMethod method = CodeElementFactory.GetMethod(methodInfo);
			
			if (method != null) {
				
				IBlock block = method.Block;
				
				// A missing block, for example a body that did not parse into a block, is treated
				// the same as an empty body.
				if ((block == null) || (block.Statements == null) || (block.Statements.Count == 0)) {
					
					return true;
				}
				
				// Exactly one statement, with no nested statements, is allowed only if it calls
				// the base Finalize; any second statement makes the finalizer non-empty.
				if (block.Statements.Count == 1) {
					
					if (
						(block.Statements[0].Statements == null) ||
						(block.Statements[0].Statements.Count == 0)
						) {
						
						if (UsageRuleUtilities.MethodContainsBaseTypeMethodInvocation(methodInfo, "Finalize") == true) {
							
							return true;
						}
					}
				}
			}
			
			return false;
		}
	}
}
