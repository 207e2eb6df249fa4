using System;
using System.Globalization;
using System.Resources;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <summary>
	/// Dispose methods should call base class dispose
	/// </summary>
	/// <remarks>
	/// This rule is automatically detecting a code elements that can be automatically corrected.
	/// </remarks>
	[FxCopMapping("Microsoft.Usage",
	              "CA2215:DisposeMethodsShouldCallBaseClassDispose")]
	[Category("TalreLio.Usage")]
	[ModificationDate("03/13/2008")]
	[Serializable]
	public class DisposeMethodsShouldCallBaseClassDispose : TalreLioUsageRuleBase
	{
		#region CorrectOptions enum

		/// <summary>
		/// The correct options for the current rule.
		/// </summary>
		private enum CorrectOptions
		{
			/// <summary>
			/// Adds method call at the method start
			/// </summary>
			AddMethodCallAtTheStart = 0,
			/// <summary>
			/// Adds method call at the method end
			/// </summary>
			AddMethodCallAtTheEnd = 1
		}

		#endregion // CorrectOptions enum

		#region Constants

		private const String TITLE = "Dispose methods should call base class dispose";

		/// <summary>
		/// Severity of this rule
		/// </summary>
		private const SeverityLevel SEVERITY = SeverityLevel.Error;

		/// <summary>
		/// All rule scopes
		/// </summary>
		private const RuleScopes SCOPES = RuleScopes.All;

		/// <summary>
		/// Available targets
		/// </summary>
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Types | RuleTargets.Structures;

		#endregion // Constants

		#region Fields

		/// <summary>
		/// The correct option. This value indicates if the base type dispose method
		/// should be done before or after the code specified in the dispose method.
		/// </summary>
		private CorrectOptions _options;

		/// <summary>
		/// Stores the <c>IMethodInfo</c> that refers to the dispose method
		/// to be corrected.
		/// </summary>
		private IMethodInfo _disposeMethodInfo;

		#endregion // Fields

		#region Implementation of abstract methods

		/// <summary>
		/// Checks if current rule breaks the type declaration
		/// </summary>
		/// <param name="element">Element that should be checked</param>
		/// <returns>
		/// True is to return if the element breaks the rule; otherwise false.
		/// </returns>
		public override Boolean Check(IElementInfo element) 
		{ 
			ITypeMembersInfo typeInfo = element as ITypeMembersInfo;
			// This targets types that get IDisposable from a base type but do not list the
			// interface themselves, so a base type is there to call.
			if ((typeInfo != null) &&
				typeInfo.IsAssignableFrom("System.IDisposable") && // the type implicitly implements the IDisposable interface
				!typeInfo.IsImplementsInterface("System.IDisposable")) // the type explicitly doesn't implement the IDisposable interface
			{
				IMethodInfo disposeMethod = UsageRuleUtilities.FindDisposeMethod(typeInfo);
				if (disposeMethod != null)
				{
					// Only classes take the Dispose() path; a structure that reaches this point is
					// never reported here.
					IClassInfo classInfo = typeInfo as IClassInfo;
					if ((classInfo != null) && 
						// dispose method do not call the base class method
						HasBaseClassDisposeMethod(classInfo) &&
						!UsageRuleUtilities.MethodContainsBaseTypeMethodInvocation(disposeMethod, "Dispose"))
					{
						// A call added to the parameterless Dispose goes at the start, so base
						// cleanup runs before the derived code.
						_options = CorrectOptions.AddMethodCallAtTheStart;
						_disposeMethodInfo = disposeMethod;
						SetDisplayedElement(disposeMethod);
						return true;
					}
				}
				else
				{
					// try to get the Dispose(Boolean disposing) method
					IMethodInfo disposeBoolMethod = UsageRuleUtilities.FindDisposeBoolMethod(typeInfo);
					// The Dispose(Boolean) path needs an override. The base call is appended at
					// the end, so derived resources are released before the base ones.
					if ((disposeBoolMethod != null) && disposeBoolMethod.IsOverride &&
						HasBaseClassDisposeBoolMethod(typeInfo) &&
						!UsageRuleUtilities.MethodContainsBaseTypeMethodInvocation(disposeBoolMethod, "Dispose"))
					{
						_options = CorrectOptions.AddMethodCallAtTheEnd;
						_disposeMethodInfo = disposeBoolMethod;
						SetDisplayedElement(disposeBoolMethod);
						return true;
					}
				}
			}

			return false; 
		}

		#endregion // Implementation of abstract methods

		#region Constructor

		/// <summary>
		/// DisposeMethodsShouldCallBaseClassDispose constructor.
		/// </summary>
		public DisposeMethodsShouldCallBaseClassDispose()
		{
			Title			= TITLE;
			Severity		= SEVERITY;
			Targets			= AvailableTargets;
			Scopes			= SCOPES;
		}

		#endregion // Constructor

		#region Properties

		#region ID

		public override String ID
		{
			get { return "US00004"; }
		}

		#endregion // ID

		#region AvailableTargets

		/// <summary>
		/// List of the available targets for this rule
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		#endregion // AvailableTargets

		#region ViolationDescription 

		/// <summary>
		/// Gets the current rule violation description
		/// </summary>
		public override String ViolationDescription
		{
			get
			{
				// This is null until Check has reported a violation, and then the description is
				// empty.
				if (_disposeMethodInfo != null)
				{
					return GetUsageRulesViolationDescription(
						_disposeMethodInfo.Parent.FullyQualifiedName);
				}

				return String.Empty;
			}
		}

		#endregion // ViolationDescription

		#region CorrectDescription

		/// <summary>
		/// Gets the current rule fix description
		/// </summary>
		public override String CorrectDescription
		{
			get
			{
				IMethodInfo methodInfo = _disposeMethodInfo;
				if ((methodInfo != null) && (methodInfo.ProjectFile != null) && (methodInfo.ProjectFile.Project != null))
				{
					ProjectInfoLanguage language = methodInfo.ProjectFile.Project.Language;
					if (UsageRuleUtilities.IsDisposeMethod(methodInfo))
					{
						if (language.Equals(ProjectInfoLanguage.CSharp))
						{
							return GetUsageRulesFixDescription(0, "base");
						}
						else if (language.Equals(ProjectInfoLanguage.VisualBasicNet))
						{
							return GetUsageRulesFixDescription(0, "MyBase");
						}
					}
					else
					{
						// This branch assumes the method is Dispose(Boolean), so it has a first
						// parameter whose name is passed on to the fix description.
						IParameterInfo parameter = methodInfo.GetParameters()[0];
						if (language.Equals(ProjectInfoLanguage.CSharp))
						{
							return GetUsageRulesFixDescription(1, "base",
								parameter.Name);
						}
						else if (language.Equals(ProjectInfoLanguage.VisualBasicNet))
						{
							return GetUsageRulesFixDescription(1, "MyBase",
								parameter.Name);
						}
					}
				}

				return String.Empty;
			}
		}

		#endregion // CorrentDescription

		#region AutoCorrectionOptions

		/// <summary>
		/// Gets correction context menu item text
		/// </summary>
		public override String[] AutoCorrectionOptions
		{
			get 
			{
				if (Element != null)
				{
					if (_options == CorrectOptions.AddMethodCallAtTheStart)
					{
						return new String[] { "Add a call of the base type \"Dispose\" method at the beginning of the \"Dispose\" method" };
					}
					else if (_options == CorrectOptions.AddMethodCallAtTheEnd)
					{
						return new String[] { "Add a call of the base type \"Dispose\" method at the end of the \"Dispose\" method" };
					}
				}
                // When there is no element, or the option is unknown, the rule offers no
                // correction.
                return new String[0];
			}
		}

		#endregion // AutoCorrectItemText

		#endregion // Properties

		#region Methods

		#region Correct_0

		private Boolean Correct_0(IElementInfo elementInfo)
		{
			IMethodInfo methodInfo = _disposeMethodInfo;

			// check if we can correct the method
			if (methodInfo == null)
			{
				throw new CirCorrectException("Internal error - Dispose method not specified.");
			}

			// get method text to insert
			String codeToInsert = GetCodeToInsert(methodInfo);
			if (codeToInsert != null && codeToInsert.Length > 0)
			{
				// A new line is added after a call placed at the start, so that the existing first
				// statement stays on its own line.
				if (_options == CorrectOptions.AddMethodCallAtTheStart)
				{
					// we need to set the new line at end ot the inserted code
					codeToInsert += Environment.NewLine;

					// check the dispose method block
					if (methodInfo.Block != null)
					{
						// insert the code at the begin of the method
						methodInfo.InsertCodeBlockAtStart(codeToInsert, null);
						return true;
					}
				}
				else if (_options == CorrectOptions.AddMethodCallAtTheEnd)
				{
					// Only Visual Basic gets a trailing new line when the call goes at the end; C#
					// is left without one.
					if (methodInfo.ProjectFile != null && 
						methodInfo.ProjectFile.Project != null &&
						methodInfo.ProjectFile.Project.Language.Equals(ProjectInfoLanguage.VisualBasicNet))
					{
						codeToInsert += Environment.NewLine;
					}

					// check the dispose method block
					if (methodInfo.Block != null)
					{
						// insert the code at the end of the method
						methodInfo.InsertCodeBlockAtEnd(codeToInsert, null);
						return true;
					}
				}
			}

			// False is returned when the code to insert is empty (an unknown language or an
			// unrecognised method) or when the method has no block.
			return false;
		}

		#endregion // Correct_0

		#region Correct(Int32 correctionOptionIndex)

		/// <summary>
		/// Tries to correct current rule broken on the selected element
		/// </summary>
		/// <param name="correctionOptionIndex">Index of correction option to correction</param>
		/// <returns>
		/// True if correction was completed successfully; otherwise false.
		/// </returns>
		public override Boolean Correct(Int32 correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element);
			}

			return false;
		}

		#endregion // Correct(Int32 correctionOptionIndex)

		#region HasBaseClassDisposeMethod

		/// <summary>
		/// Checks if the base type of <paramref name="typeInfo"/> has the Dispose method.
		/// </summary>
		/// <param name="typeInfo">The type object.</param>
		/// <returns>
		/// Returns true if the base type of <paramref name="typeInfo"/> has the Dispose method; otherwise false.
		/// </returns>
		private static Boolean HasBaseClassDisposeMethod(ITypeInfo typeInfo)
		{
			// All base types are scanned. An abstract Dispose is not counted, because calling it
			// through the base type is not possible.
			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
			if (baseTypes != null)
			{
				for (Int32 i = 0, count = baseTypes.Length; i < count; i++)
				{
					IClassInfo classInfo = baseTypes[i] as IClassInfo;
					if (classInfo != null)
					{
						IMethodInfo disposeMethod = UsageRuleUtilities.FindDisposeMethod(classInfo);
						if ((disposeMethod != null) && !disposeMethod.IsAbstract)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		#endregion // HasBaseClassDisposeMethod

		#region HasBaseClassDisposeBoolMethod

		/// <summary>
		/// Checks if the base type of <paramref name="typeInfo"/> has the Dispose(Boolean) method.
		/// </summary>
		/// <param name="typeInfo">The type object.</param>
		/// <returns>
		/// Returns true if the base type of <paramref name="typeInfo"/> has the Dispose(Boolean) method; otherwise false.
		/// </returns>
		private static Boolean HasBaseClassDisposeBoolMethod(ITypeInfo typeInfo)
		{
			// As in the Dispose() check, an abstract Dispose(Boolean) in a base class is not
			// counted.
			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
			if (baseTypes != null)
			{
				for (Int32 i = 0, count = baseTypes.Length; i < count; i++)
				{
					IClassInfo classInfo = baseTypes[i] as IClassInfo;
					if (classInfo != null)
					{
						IMethodInfo disposeMethod = UsageRuleUtilities.FindDisposeBoolMethod(classInfo);
						if ((disposeMethod != null) && !disposeMethod.IsAbstract)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		#endregion // HasBaseClassDisposeBoolMethod

		#region GetCodeToInsert

		/// <summary>
		/// Gets the <c>String</c> that should be inserted in dispose method.
		/// </summary>
		/// <param name="methodInfo">The <c>IMethodInfo</c> to work with.</param>
		/// <returns>
		/// Returns a <c>String</c> object that should be inserted in dispose method.
		/// </returns>
		private String GetCodeToInsert(IMethodInfo methodInfo)
		{
			if ((methodInfo.ProjectFile != null) && (methodInfo.ProjectFile.Project != null))
			{
				ProjectInfoLanguage language = methodInfo.ProjectFile.Project.Language;

				ResourceManager resManager = new ResourceManager(
					typeof(DisposeMethodsShouldCallBaseClassDispose).Namespace + @".Resources.Strings",
					GetType().Assembly
				);

				if (UsageRuleUtilities.IsDisposeMethod(methodInfo))
				{
					if (language.Equals(ProjectInfoLanguage.CSharp))
					{
						// The two tabs indent the inserted call by a fixed amount, whatever
						// indentation the method really uses.
						return "\t\t" + resManager.GetString("BaseDisposeCallCSharpPattern");
					}
					else if (language.Equals(ProjectInfoLanguage.VisualBasicNet))
					{
						return "\t\t" + resManager.GetString("BaseDisposeCallVBPattern");
					}
				}
				else if (UsageRuleUtilities.IsDisposeBoolMethod(methodInfo))
				{
					// The base call passes on the method's own parameter name. For example, with a
					// parameter named disposing, the pattern gets "disposing" as {0}.
					String disposingParamName = methodInfo.GetParameters()[0].Name;
					if (language.Equals(ProjectInfoLanguage.CSharp))
					{
						return "\t\t" + String.Format(CultureInfo.InvariantCulture,
							resManager.GetString("BaseDisposeBoolCallCSharpPattern"), disposingParamName);
					}
					else if (language.Equals(ProjectInfoLanguage.VisualBasicNet))
					{
						return "\t\t" + String.Format(CultureInfo.InvariantCulture,
							resManager.GetString("BaseDisposeBoolCallVBPattern"), disposingParamName);
					}
				}
			}

			return String.Empty;
		}

		#endregion // GetCodeToInsert

		#endregion // Methods
	}
}
