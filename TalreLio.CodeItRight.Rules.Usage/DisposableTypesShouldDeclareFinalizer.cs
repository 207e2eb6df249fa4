using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <summary>
	/// Disposable types should declare finalizer
	/// </summary>
	/// <remarks>
	/// This rule is automatically detecting a code elements that can be automatically corrected.
	/// </remarks>
	[FxCopMapping("Microsoft.Usage",
	              "CA2216:DisposableTypesShouldDeclareFinalizer")]
	[Category("TalreLio.Usage")]
	[ModificationDate("03/13/2008")]
	[Serializable]
	public class DisposableTypesShouldDeclareFinalizer : TalreLioUsageRuleBase
	{
		#region Constants

		private const String TITLE = "Disposable types should declare finalizer";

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
		/// <remarks>
		/// This rule returns here types only. In <see cref="Check(IElementInfo)" /> method
		/// are additional checks performed to identify the available code element for correction.
		/// </remarks>
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Types;

		#endregion // Constants

		#region Fields

		/// <summary>
		/// The unmanaged field found in the checked type.
		/// </summary>
		private IFieldInfo _unmanagedFieldInfo;

		#endregion // Fields

		#region Implementation of abstract methods

		/// <summary>
		/// Checks if current rule breaks the type declaration
		/// </summary>
		/// <param name="element">Element that should be checked</param>
		/// <returns>
		/// True is to return if the element breaks the rule; otherwise false.
		/// </returns>
		public override bool Check(IElementInfo element)
		{
			// Only non-static types that are assignable to IDisposable and hold an unmanaged field
			// are candidates; the first unmanaged field found is kept in _unmanagedFieldInfo so
			// that ViolationDescription can name it later.
			ITypeMembersInfo typeInfo = element as ITypeMembersInfo;
			if ((typeInfo != null) && 
				!typeInfo.IsStatic &&
				typeInfo.IsAssignableFrom("System.IDisposable") &&
				RuleUtilities.HasUnmanagedTypeFields(typeInfo, out _unmanagedFieldInfo))
			{
				// A type that has no Dispose method is never reported by this rule, even when it
				// holds unmanaged fields.
				IMethodInfo disposeMethodInfo = UsageRuleUtilities.FindDisposeMethod(typeInfo);
				if (disposeMethodInfo != null)
				{
					IMethodInfo destructorMethodInfo = null;
					// Visual Basic declares a finalizer as a Finalize method, while C# and C++ use
					// destructor syntax, so each language is searched in its own way.
					if (typeInfo.Project.Language.Equals(ProjectInfoLanguage.VisualBasicNet))
					{
						destructorMethodInfo = UsageRuleUtilities.FindFinalizeMethod(typeInfo);
					}
					else // use the C# C++ languages check 
					{
						destructorMethodInfo = FindDestructor(typeInfo);
					}

					// display warning if the destructor of finalizer method do not exist
					return destructorMethodInfo == null;
				}
			}

			// Any element that is not a type, or that fails the checks above, is treated as not
			// breaking the rule.
			return false;
		}

		#endregion // Implementation of abstract methods

		#region Constructor

		/// <summary>
		/// Creates an instance of DisposableTypesShouldDeclareFinalizer class.
		/// </summary>
		public DisposableTypesShouldDeclareFinalizer()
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
			get { return "US00003"; }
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
				// This property relies on Check having run first on the same element, because it
				// reads the field that Check stored; if the field or its type is unknown, the
				// description is empty.
				ITypeMembersInfo typeInfo = Element as ITypeMembersInfo;
				if (typeInfo != null && 
					_unmanagedFieldInfo != null &&
					_unmanagedFieldInfo.ReturnType != null)
				{
					return GetUsageRulesViolationDescription(
						typeInfo.FullyQualifiedName, _unmanagedFieldInfo.Name,
						_unmanagedFieldInfo.ReturnType.FullyQualifiedName);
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
			get { return GetUsageRulesFixDescription(); }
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
				return new String[] { 
					"Implement a finalizer that calls \"Dispose\" method" 
				}; 
			}
		}

		#endregion // AutoCorrectItemText
		
		#endregion // Properties
		
		#region Methods

		#region Correct_0

		/// <summary>
		/// This adds the generated finalizer to the first project file of the type. For a type
		/// split across several files, the finalizer always goes into the first one.
		/// </summary>
		private Boolean Correct_0(ITypeMembersInfo typeInfo)
		{
			if (typeInfo == null)
			{
				throw new CirCorrectException("Internal error - Type is not specified.");
			}

			// get project files
			IProjectFileInfo[] projectFileInfos = typeInfo.GetProjectFiles();
			// A type with no project files cannot be corrected, so the method returns false
			// instead of throwing.
			if ((projectFileInfos != null) && (projectFileInfos.Length > 0))
			{
				// find the first project file
				IProjectFileInfo projectFileInfo = projectFileInfos[0];

				// call the helper method that builds the finalizer/destructor method content
				String methodText = PrepareFinalizerText(typeInfo, projectFileInfo);

				// add the destructor/finalizer method in selected project file
				typeInfo.AddMember(projectFileInfo, methodText);

				// try to get finalizer/destructor method information
				IMethodInfo finalizerMethodInfo = UsageRuleUtilities.FindFinalizeMethod(typeInfo);
				// The new member is looked up with the Finalize search in every language, so in C#
				// the displayed element may not change; the correction still counts as done.
				if (finalizerMethodInfo != null)
				{
					// show the added finalizer
					SetDisplayedElement(finalizerMethodInfo);
				}

				return true;
			}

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
			// Only option 0 exists, so any other index returns false after the base call.
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element as ITypeMembersInfo);
			}

			return false;
		}

		#endregion // Correct(Int32 correctionOptionIndex)

		#region FindDestructor

		/// <summary>
		/// Gets the destructor method by its name and attribute type.
		/// </summary>
		/// <param name="typeInfo">ITypeMembersInfo in which the destructor should be found</param>
		/// <returns>
		/// If the destructor is found returns the IMethodInfo object otherwise returns null.
		/// </returns>
		private static IMethodInfo FindDestructor(ITypeMembersInfo typeInfo)
		{
			// This returns the first destructor found in member order; a null or empty member list
			// means there is no destructor.
			IMemberInfo[] members = typeInfo.GetMembers();
			if ((members != null) && (members.Length > 0))
			{
				for (Int32 i = 0, count = members.Length; i < count; i++)
				{
					IMethodInfo methodInfo = members[i] as IMethodInfo;
					if ((methodInfo != null) && methodInfo.IsDestructor)
					{
						// get the IMethodInfo object that holds the destructor information
						return methodInfo;
					}
				}
			}
			return null;
		}

		#endregion // FindDestructor

		#region PrepareFinalizerText

		/// <summary>
		/// Prepares the finalizer/destructor text that will be added in the <paramref name="typeInfo"/> type.
		/// </summary>
		/// <param name="typeInfo">Type in which the finalizer/destructor will be added.</param>
		/// <param name="projectFileInfo">The project file in which the generated text will be added.</param>
		/// <returns>
		/// Returns prepared finalizer/destructor text.
		/// </returns>
		internal static String PrepareFinalizerText(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo)
		{
			// The language comes from the project file's project, not from the type. C# uses a
			// pattern with the type name as argument {0} and the invocation text as {1}. Visual
			// Basic uses only argument {0}. Any other language gets an empty string.
			ProjectInfoLanguage language = projectFileInfo.Project.Language;

			ResourceManager resManager = new ResourceManager(
				typeof(DisposableTypesShouldDeclareFinalizer).Namespace + @".Resources.Strings",
				Assembly.GetExecutingAssembly()
			);

			// This text is empty when the type has no Dispose(Boolean) method, so the generated
			// finalizer then contains no dispose call.
			String disposeBoolInvocationText =  PrepareDisposeBoolInvocationText(typeInfo, projectFileInfo);
			
			if (language.Equals(ProjectInfoLanguage.CSharp))
			{
				return String.Format(CultureInfo.InvariantCulture,
					resManager.GetString("FinalizerCSharpPattern"),
					typeInfo.Name,
					disposeBoolInvocationText);
			}
			else if (language.Equals(ProjectInfoLanguage.VisualBasicNet))
			{
				return String.Format(CultureInfo.InvariantCulture,
					resManager.GetString("FinalizerVBPattern"),
					disposeBoolInvocationText);
			}

			return String.Empty;
		}

		#endregion // PrepareFinalizerText


		#region PrepareDisposeBoolInvocationText

		/// <summary>
		/// Prepares the text that will invoke the "Dispose(Boolean)" method.
		/// </summary>
		/// <param name="typeInfo">Type in which the Dispose(Boolean) method should be invoked.</param>
		/// <param name="projectFileInfo">The project file in which the generated text will be added.</param>
		/// <returns>
		/// Returns the prepared text that will invoke the Dispose(Boolean) method.
		/// </returns>
		internal static String PrepareDisposeBoolInvocationText(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo)
		{
			ProjectInfoLanguage language = projectFileInfo.Project.Language;

			ResourceManager resManager = new ResourceManager(
				typeof(DisposableTypesShouldDeclareFinalizer).Namespace + @".Resources.Strings",
				Assembly.GetExecutingAssembly()
			);

			// The invocation text is produced only when the type itself declares Dispose(Boolean);
			// otherwise, or for another language, the result is empty.
			IMethodInfo disposeBoolMethod = UsageRuleUtilities.FindDisposeBoolMethod(typeInfo);
			if (disposeBoolMethod != null)
			{
				if (language.Equals(ProjectInfoLanguage.CSharp))
				{
					return resManager.GetString("DisposeCallCSharpString");
				}
				else if (language.Equals(ProjectInfoLanguage.VisualBasicNet))
				{
					return resManager.GetString("DisposeCallVBString");
				}
			}

			return String.Empty;
		}
		
		#endregion // PrepareDisposeBoolInvocationText

		#endregion // Methods
	}
}
