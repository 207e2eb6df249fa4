using System;
using System.IO;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Performance
{
	/// <summary>
	/// Unused private methods increase the size of the assemblies and therefore decrease the performance of the application.
	/// </summary>
	/// <remarks>Scopes: Method, Member</remarks>
	[Serializable]
	[FxCopMapping("Microsoft.Performance", new string[] { "CA1811:AvoidUncalledPrivateCode" })]	
	[ModificationDate("01/18/2010")]
	[Category("TalreLio.Performance")]
	public class RemoveUnusedPrivateMethods : TalreLioPerformanceRuleBase
	{
		#region Constants
		/// <summary>
		/// Rule title.
		/// </summary>
		private const string TITLE = "Remove unused private methods";
		
		/// <summary>
		/// Default rule severity = Warning.
		/// </summary>
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		
		/// <summary>
		/// The rule will be applied to methods and members.
		/// </summary>
		/// <seealso cref="AvailableTargets"/>
		private const RuleScopes SCOPES = RuleScopes.Method | RuleScopes.Member;
		
		/// <summary>
		/// Rule category.
		/// </summary>
		private const string CATEGORY = "Performance";
		
		/// <summary>
		/// TypeDeclaration and MethodDeclaration targets are available.
		/// </summary>
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.TypeDeclaration | RuleTargets.MethodDeclaration;
		#endregion
		
		/// <summary>
		/// Array of auto correction items
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get 
			{
				if (Element is IMethodInfo) 
				{
					// There is exactly one option, so its index 0 must stay in step with the case
					// in Correct.
					return new string[] { "Comment out the \"" + ((IMethodInfo)Element).Name + "\" method" };
				}
				// Non-method elements get an empty array, so they offer no correction.
				return new string[0];
			}
		}
		
		/// <summary>
		/// Check this method to verify if there is any violations based on the rule setting on the selected element.
		/// </summary>
		/// <param name="element">Current element to check for rule violation.</param>
		/// <returns>Returns <c>true</c> if there is any violation in the given element.</returns>
		public override bool Check(IElementInfo element)
		{
			IMethodInfo mi = element as IMethodInfo;
			if (mi != null) 
			{
				if(mi.IsConstructor || mi.IsDestructor)
				{
					//constructors and destructors can be used by the compiler
					return false;
				}
				if (mi.IsVirtual)
				{
					//probably this method is overriden
					return false;
				}
				if(mi.ExplicitInterfaceImplementationType != null)
				{
					//probably this method is implemented from an interface
					return false;
				}
				// The entry point is called by the runtime and never has call sites in the code.
				if(RuleUtilities.IsMainMethod(mi))
				{
					return false;
				}
				// COM registration functions are called during COM registration rather than from
				// source code, so a missing call site does not mean they are unused.
				if(RuleUtilities.HasAttribute(mi, "System.Runtime.InteropServices.ComRegisterFunctionAttribute", mi.CaseSensitive))
				{
					return false;
				}
				if(RuleUtilities.HasAttribute(mi, "System.Runtime.InteropServices.ComUnregisterFunctionAttribute", mi.CaseSensitive))
				{
					return false;
				}
				
				// do not report private methods within *.aspx and *.xaml files
				var projectFile = mi.ProjectFile;
				// Without a project file the extension checks are skipped and the method goes on
				// to the remaining checks.
				if (projectFile != null)
				{
					var extension = Path.GetExtension(projectFile.FullName);
					
					// *.aspx
					if (ReservedKeywords.IsAspExtension(extension))
						return false;
					
					// *.xaml
					if (ReservedKeywords.IsXamlExtension(extension))
						return false;
				}
				
				// Event handlers may be wired up outside direct calls, so no call site is
				// required.
				if(RuleUtilities.IsEventHandler(mi))
				{
					return false;
				}
				
				if(RuleUtilities.IsMemberOverride(mi))
				{
					return false;
				}
				
				// A violation is reported only when the usage search finds exactly one file
				// holding exactly one region, which is taken to be the method's own declaration. A
				// null result, several files or several regions all count as the method being
				// used.
				ProjectFileSortedRegionsDictionary usageList = RuleUtilities.FindUsage(mi, null, true);
				if(usageList != null && usageList.Count == 1 && 
				   usageList[0].SortedRegions != null && usageList[0].SortedRegions.Count == 1)
				{
					return true;
				}
			}
			// Elements that are not methods never produce a violation.
			return false;
		}
		
		/// <summary>
		/// Corrects the specified <paramref name="elementInfo" />.
		/// </summary>
		/// <param name="elementInfo">Current selected element to correct its violation.</param>
		/// <returns>Returns <c>true</c> if the method is corrected.</returns>
		private bool Correct_0(IElementInfo elementInfo)
		{
			IMethodInfo mi = elementInfo as IMethodInfo;
			if (mi != null)
			{
				// The parent type is read before commenting out, so the display can move to the
				// containing type once the method is no longer live code.
				ITypeInfo parent = mi.Parent;
				mi.Comment();
				SetDisplayedElement(parent);
				return true;
			}
			return false;
		}
		
		#region Modification date 01/18/2010
		/// <summary>
		/// Default rule constructor.
		/// </summary>
		/// <remarks>Initializes a new instance of the <see cref="RemoveUnusedPrivateMethods"/> class.</remarks>
		public RemoveUnusedPrivateMethods() 
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			// This equals SCOPES. Both must change together so the declared scopes match what the
			// constructor sets.
			Scopes = RuleScopes.Method | RuleScopes.Member;
		}

		/// <summary>
		/// The rule ID
		/// </summary>
		public override string ID
		{
			get
			{
				return "PE00004";
			}
		}

		/// <summary>
		/// Available targets of the rule. The rule can be applied only in these targets.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}
		
		/// <summary>
		/// Returns violation description related to the rule and selected statement.
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				// With no element, or an element that is not a method, an empty description is
				// returned instead of null.
				if (Element != null)
				{					
					IMethodInfo mi = Element as IMethodInfo;
					if (mi != null) 
					{
						return GetPerformanceRulesViolationDescription
							(
								mi.Name
							);
					}
				}
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Returns correction description related to the rule and selected statement. 
		/// It shows the corrective action that will be applied on the selected statement.
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if (Element != null) 
				{
					IMethodInfo mi = Element as IMethodInfo;
					if (mi != null) 
					{
						return GetPerformanceRulesFixDescription(mi.Name);
					}
				}
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Corrects the <paramref name="element" /> based on the selected correction item index.
		/// </summary>
		/// <param name="correctionOptionIndex">The correction item index.</param>
		/// <returns>Returns <c>true</c> if the rule violation is corrected successfully.</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			// The base correction runs first for every index, including indexes that are not
			// handled here.
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				case 0:
					// Index 0 matches the single option built in AutoCorrectionOptions. Any other
					// index falls through and returns false.
					return Correct_0(Element);
			}
			return false;
		}
		#endregion
		
		#region Static check methods
		/// <summary>
		/// Check if the value is simple. If it contains some identifier(Static field, function  or something else) then is not simple,
		/// false is returned.
		/// </summary>
		/// <param name="expression">The value about which we are checking.</param>
		/// <returns>Returns <c>false</c> if the checked expression contains any identifier.</returns>
		private static bool IsVariableInitExpressionIsSimple(IExpression expression)
		{
			if (expression != null)
			{
				// A null expression counts as simple. Each level checks its own children and
				// grandchildren and then recurses, so any identifier at any depth makes the result
				// false.
				for (int i = 0, count = expression.InnerExpressions.Count; i < count; i++)
				{
					IExpression innerExpression = expression.InnerExpressions[i];
					if (innerExpression.Identifiers != null && innerExpression.Identifiers.Count > 0)
					{
						//if we find any identifiers in the variable initialization expression we consider it is not simple
						return false;
					}
					if (innerExpression.InnerExpressions != null && innerExpression.InnerExpressions.Count > 0)
					{
						ExpressionCollection innerInnerExpressions = innerExpression.InnerExpressions;
						for(int j = 0, count2 = innerInnerExpressions.Count; j < count2; j++)
						{
							IExpression innerInnerExpression = innerInnerExpressions[j];
							if (innerInnerExpression.Identifiers != null && innerInnerExpression.Identifiers.Count > 0)
							{
								//if we find any identifiers in the variable initialization expression we consider it is not simple
								return false;
							}							
							// The recursion stops only when an expression has no inner
							// expressions, and a false result stops it at once.
							bool res = IsVariableInitExpressionIsSimple(innerInnerExpression);
							if (!res)
							{
								return false;
							}
						}
						
					}
				}
			}
			return true;
		}
		#endregion		
	}
}
