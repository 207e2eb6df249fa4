using System;
using System.Linq;
using System.IO;
using System.Globalization;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <description>
	/// The usage of empty methods makes the code unreadable and is not recommended.
	/// </description>
	/// <example>
	///	In this example method DoSomething is empty:
	///	
	/// public class Class1
	/// {
	///		public void DoSomething()
	///		{
	///		}
	/// }
	/// 
	///</example>
	[Serializable]
	[ModificationDate("03/29/2013")]
	[Category("TalreLio.Usage")]
	public class AvoidEmptyMethods : TalreLioUsageRuleBase
	{
		#region Rule Fields

		private const string TITLE = "Avoid empty methods";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.Method
										 | RuleScopes.Accessor
										 | RuleScopes.Lambda
										 | RuleScopes.AnonymousMethod;

		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.MethodDeclaration;

		#endregion

		#region IRule Members

		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
					{
						return new string[] { String.Format(CultureInfo.InvariantCulture, "Comment out empty \"{0}\" method", method.DisplayName) };
					}
				}

				return new string[0];
			}
		}

		/// <summary>
		/// Check for violation to rule
		/// </summary>
		/// <param name="element">Element to check for rule violation</param>
		/// <returns>true if the rule is violated; otherwise false</returns>
		public override bool Check(IElementInfo element)
		{
			IMethodInfo methodInfo = element as IMethodInfo;

			// Abstract methods and methods without a block have no body to judge, so they are not
			// flagged.
			if (methodInfo != null && (methodInfo.Block != null && methodInfo.IsAbstract == false))
			{
				if (methodInfo.IsConstructor || methodInfo.IsDestructor)
				{
					return false;
				}

				// exclude virtual methods
				if (methodInfo.IsVirtual)
				{
					return false;
				}

				// exclude explicit interface implementation methods
				if (methodInfo.ExplicitInterfaceImplementationType != null)
				{
					return false;
				}

				// main from Windows Form application
				if (RuleUtilities.IsMainMethod(methodInfo))
				{
					return false;
				}

				// exclude methods that are referenced outside of the code file
				if (RuleUtilities.HasAttribute(methodInfo, "System.Runtime.InteropServices.ComRegisterFunctionAttribute", methodInfo.CaseSensitive))
				{
					return false;
				}

				if (RuleUtilities.HasAttribute(methodInfo, "System.Runtime.InteropServices.ComUnregisterFunctionAttribute", methodInfo.CaseSensitive))
				{
					return false;
				}

				if (RuleUtilities.HasAttribute(methodInfo, "System.Runtime.InteropServices.DllImportAttribute", methodInfo.CaseSensitive))
				{
					return false;
				}

				IProjectFileInfo projectFile = methodInfo.ProjectFile;
				if (projectFile != null)
				{
					if (ReservedKeywords.IsAspExtension(Path.GetExtension(projectFile.FullName)))
					{
						return false;
					}

					if (ReservedKeywords.IsXamlExtension(Path.GetExtension(projectFile.FullName)))
					{
						return false;
					}
				}

				// Event handlers and overrides have to keep their signature to be wired up or to
				// satisfy the base type, so they are never flagged.
				if (RuleUtilities.IsEventHandler(methodInfo))
				{
					return false;
				}

				if (RuleUtilities.IsMemberOverride(methodInfo))
				{
					return false;
				}

				IMethod method = CodeElementFactory.GetMethod(methodInfo);
				if (method != null)
				{
					if (method.Block != null)
					{
						// A null statement list is treated the same as an empty one.
						if (method.Block.Statements == null || method.Block.Statements.Count == 0)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Correct the violation to rule
		/// </summary>
		/// <param name="elementInfo">Element info for </param>
		/// <returns>true if the correction was successful otherwise false</returns>
		private bool Correct_0(IElementInfo elementInfo)
		{
			if (elementInfo == null)
			{
				throw new CirCorrectException("Internal error - The element not specified.");
			}

			IMethodInfo methodInfo = elementInfo as IMethodInfo;
			if (methodInfo != null)
			{
				// Finds every reference to the method; exactly one region in one file means the
				// only hit is the declaration itself.
				ProjectFileSortedRegionsDictionary sortedRegionsDictionary = RuleUtilities.FindUsage(methodInfo, null, true);
				if (sortedRegionsDictionary != null &&
					sortedRegionsDictionary.Count == 1 && sortedRegionsDictionary[0].SortedRegions != null &&
					sortedRegionsDictionary[0].SortedRegions.Count == 1)
				{
					// The whole method is commented out, so the fix is allowed only when nothing
					// else refers to it.
					methodInfo.Comment();

					// workaround for Code model reload after context menu operation
					SetDisplayedElement(methodInfo.Parent);

					return true;
				}

				// Any extra reference would fail to compile once the method is commented out, so
				// the fix is refused with an error.
				throw new CirCorrectException("The method has references in code.");
			}

			return false;
		}

		#endregion

		#region Rule Members

		/// <summary>
		/// Creates a new rule instance
		/// </summary>
		public AvoidEmptyMethods()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		/// <summary>
		/// Unique rule identifier. Recommend GUID.
		/// </summary>
		public override string ID
		{
			get { return "US00020"; }
		}

		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		/// <summary>
		/// Gets the violation description.
		/// </summary>
		/// <value>The violation description.</value>
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
					{
						return GetUsageRulesViolationDescription(method.DisplayName);
					}
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Gets the correct description.
		/// </summary>
		/// <value>The correct description.</value>
		public override string CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
					{
						return GetUsageRulesFixDescription(method.DisplayName);
					}
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Corrects the violation
		/// </summary>
		/// <returns></returns>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element);
				default:
					break;
			}

			return false;
		}

		#endregion
	}
}
