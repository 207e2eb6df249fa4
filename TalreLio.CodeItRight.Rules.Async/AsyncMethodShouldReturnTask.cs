/*
 * Warns about async methods whose return type is neither Task, Task<T> nor void, and offers one
 * fix that wraps the current return type in Task. Check skips event handlers and types matching
 * the Task full names. It also skips a type named "Task" that has no generic arguments.
 * GetNewReturnTypeName builds the replacement in the syntax of the project's language.
 * AutoCorrectionOptions and CorrectDescription show that name, and Correct_0 applies it through
 * ChangeReturnType together with the System.Threading.Tasks namespace.
 */
using System;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Rules.Async
{
	/// <summary>
	/// Summary description for AsyncMethodShouldReturnTask
	/// </summary>
	[Serializable()]
	[Category("TalreLio.Async")]
	[ModificationDate("05/19/2015")]
	public class AsyncMethodShouldReturnTask : TalreLioAsyncRuleBase
	{
		private const string TITLE = "Async method should return Task or Task<T>";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.All;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

		/// <returns>The auto correction options</returns>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					if (methodInfo != null)
					{
						return new string[] {
							string.Format(System.Globalization.CultureInfo.InvariantCulture, "Change method return type to \"{0}\"", GetNewReturnTypeName()),
						};
						
					}
				}
				return new string[] { };
			}
		}

		/// <inheritdoc/>
		public override bool Check(IElementInfo element)
		{
			// Any version string other than the four listed turns the rule off.
			if (TalreLio.Core.Constants.Version != "11.0" && TalreLio.Core.Constants.Version != "12.0" && TalreLio.Core.Constants.Version != "14.0" && TalreLio.Core.Constants.Version !="15.0")
			{
				return false;
			}
			IMethodInfo methodInfo = element as IMethodInfo;
			if (methodInfo != null
				&& methodInfo.IsAsync
				&& !IsRequiredTypeMethod(methodInfo)
				&& !RuleUtilities.IsEventHandler(methodInfo)
			    )
			{
				// A type named "Task" that failed the full-name checks is skipped when it has no
				// generic arguments. With arguments, for example one with a single int argument,
				// it goes on to the void test and is reported.
				if (methodInfo.ReturnType != null && methodInfo.ReturnType.Name == TalreLioAsyncRuleBase.TaskTypeShortName)
				{
					// Skip if the method returns a non-generic Task
					var argTypes = methodInfo.ReturnType.GetGenericArguments();
					if (argTypes == null || argTypes.Length == 0)
					{
						return false;
					}
				}
				// Void is accepted, so async methods with no return value are never reported.
				if(!UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, "System.Void", methodInfo.CaseSensitive))
				{
					return true;
				}
			}
			return false;
		}

		private bool Correct_0(IElementInfo elementInfo)
		{
			if (elementInfo == null)
				throw new CirCorrectException("Internal error - The element is not specified.");

			IMethodInfo methodInfo = elementInfo as IMethodInfo;
			if (methodInfo != null)
			{
				// The namespace goes along with the short name, which may carry the original type
				// in angle-bracket or Of syntax.
				methodInfo.ChangeReturnType(TalreLioAsyncRuleBase.TaskNamespaceFullName, GetNewReturnTypeName());
				return true;
			}
			return false;
		}

		/// <inheritdoc />
		public AsyncMethodShouldReturnTask() : base()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		/// <inheritdoc />
		public override string ID
		{
			get
			{
				return "AS00003";
			}
		}

		/// <inheritdoc/>
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		/// <inheritdoc/>
		public override string ViolationDescription 
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					if(methodInfo != null)
					{
						return GetAsyncRulesViolationDescription(methodInfo.Name);
					}
				}
				return string.Empty;
			}
		}

		/// <inheritdoc/>
		public override string CorrectDescription 
		{
			get 
			{
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					if(methodInfo != null)
					{
						// The fix text receives the new return type name as {0}.
						return GetAsyncRulesFixDescription(GetNewReturnTypeName());
					}
				}
				return string.Empty;
			}
		}

		/// <inheritdoc/>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0:
					{
						return Correct_0(Element);
					}
			}
			return false;
		}

		/// <summary>
		/// Starts from "Task", which is also the result for void, missing or non-method cases. A
		/// method returning a type with fully qualified name System.Int32 gives
		/// "Task&lt;System.Int32&gt;" in C# and "Task(Of System.Int32)" in VB.
		/// </summary>
		private string GetNewReturnTypeName()
		{
			var returnTypeName = TaskTypeShortName;
			IMethodInfo methodInfo = Element as IMethodInfo;
			if (methodInfo != null
				&& methodInfo.ReturnType != null
				&& !UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, "System.Void", methodInfo.CaseSensitive))
			{
				// Keep method return type
				ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;
				// Without project information the language defaults to C#. Any language other than
				// the two handled leaves plain "Task".
				if (methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
				{
					language = methodInfo.ProjectFile.Project.Language;
				}
				switch (language)
				{
					case ProjectInfoLanguage.CSharp:
						{
							returnTypeName += "<" + methodInfo.ReturnType.FullyQualifiedName + ">";
						}
						break;
					case ProjectInfoLanguage.VBNet:
						{
							returnTypeName += "(Of " + methodInfo.ReturnType.FullyQualifiedName + ")";
						}
						break;
				}
			}
			return returnTypeName;
		}
	}
}
