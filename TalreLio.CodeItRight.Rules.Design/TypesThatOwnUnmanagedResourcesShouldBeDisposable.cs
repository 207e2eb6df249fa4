/*
 * Flags a non-static class that is not yet assignable to IDisposable when
 * RuleUtilities.HasUnmanagedTypeFields reports an unmanaged field, and can rewrite the class into
 * the dispose-finalize shape. Check keeps that field in _unmanagedFieldInfo, which becomes the
 * displayed element and supplies the field name to ViolationDescription. Correct(0) runs the same
 * interface, Dispose(), Dispose(Boolean) and disposed-field steps as the disposable-fields rule,
 * then adds a finalizer when the type lacks one.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Rules.Design.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
	[FxCopMappingAttribute("Microsoft.Design", "CA1049:TypesThatOwnNativeResourcesShouldBeDisposable")]
	[Category("TalreLio.Design") ]
	[ModificationDate("03/13/2008")]
	[Serializable]
	public class TypesThatOwnUnmanagedResourcesShouldBeDisposable : TalreLioDesignRuleBase
	{
		#region Constants

		const String TITLE = "Types that own unmanaged resources should be disposable";

		const SeverityLevel SEVERITY = SeverityLevel.Warning;
		const RuleScopes SCOPES = RuleScopes.Scope_SourceCode;
		const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

		#endregion


		#region Fields

		/// <summary>
		/// Written through the out argument in Check; when an earlier condition fails, the call is
		/// skipped and the previous value remains.
		/// </summary>
		IFieldInfo _unmanagedFieldInfo;

		#endregion


		#region Properties

		/// <summary>
		/// No manual path exists here: any loaded element gets this single option, handled as index
		/// 0 in Correct.
		/// </summary>
		public override String[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					return new String[] { "Implement the Dispose-Finalize pattern" };
				}

				return new String[] { };
			}
		}

		#endregion



		#region Check

		public override Boolean Check(IElementInfo element)
		{
			// The && chain short-circuits, so HasUnmanagedTypeFields runs only for non-static
			// types not assignable to IDisposable.
			ITypeMembersInfo typeInfo = element as ITypeMembersInfo;

			// Do not check static classes and classes that implement interface 'IDisposable'
			if (typeInfo != null && !typeInfo.IsStatic && !typeInfo.IsAssignableFrom("System.IDisposable") && RuleUtilities.HasUnmanagedTypeFields(typeInfo, out _unmanagedFieldInfo))
			{
				SetDisplayedElement(_unmanagedFieldInfo);
				return true;
			}

			return false;
		}


		#endregion


		#region Correct

		/// <summary>
		/// Returns true whenever the type is non-null, whether or not any member was actually
		/// added.
		/// </summary>
		private static Boolean Correct_0(ITypeMembersInfo typeInfo)
		{
			// Check Type
			if (typeInfo == null)
				throw new CirCorrectException("Internal error - Type is not specified.");

			// Find or implement 'IDisposable' interface
			typeInfo.ImplementInterface("System.IDisposable");


			// Obtain project language to generate language specific code
			ProjectInfoLanguage language = typeInfo.Project.Language;


			// Find or implement 'Dispose()' method
			String representativeCode = String.Empty;
			IMethodInfo methodInfo = typeInfo.FindDisposeMethod();

			if (methodInfo != null)
			{
				representativeCode = TypeShouldBeDisposableHelper.GetDisposeMethodCodeToInsert(language);
				methodInfo.InsertCodeBlockAtEnd(representativeCode);
			}


			// Find or implement 'Dispose(Boolean)' method
			if (typeInfo.FindDisposeBoolMethod() == null)
			{
				Boolean isSealed = typeInfo.IsSealed;

				representativeCode = TypeShouldBeDisposableHelper.GetDisposeBoolMethodCodeToInsert(typeInfo, language, isSealed);

				if(representativeCode != null && representativeCode.Length > 0)
				{
					IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();

					if(projectFiles != null && projectFiles.Length > 0)
						typeInfo.InsertMember(methodInfo, projectFiles[0], representativeCode);
				}
			}


			// Find or implement 'disposed' bool field
			IMemberInfo[] members = typeInfo.SearchMember("disposed");

			// A lone non-field member named disposed does not count, so the field is still
			// declared.
			if(members != null && members.Length == 1 && !(members[0] is IFieldInfo))
				members = null;

			if (members == null || members.Length == 0)
			{
				methodInfo = typeInfo.FindDisposeBoolMethod();

				representativeCode = TypeShouldBeDisposableHelper.GetDisposedFieldDeclarationCodeToInsert(typeInfo, language);

				if (representativeCode != null && representativeCode.Length > 0)
				{
					IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();

					if(projectFiles != null && projectFiles.Length > 0)
						typeInfo.InsertMember(methodInfo, projectFiles[0], representativeCode);
				}
			}


			// Find or implement destructor or finalize()
			Boolean isDeclared = false;

			// C# looks for a destructor and VB.NET for a Finalize method; for any other language
			// isDeclared stays false, so the finalizer step still runs.
			if(language.Equals(ProjectInfoLanguage.CSharp))
				isDeclared = typeInfo.FindDestructor() != null;

			else if(language.Equals(ProjectInfoLanguage.VBNet))
				isDeclared = typeInfo.FindFinalizeMethod() != null;


			if (!isDeclared)
			{
				// Get destructor definition (last because need to look in existing methods for "Dispose(Boolean disposing)" method)
				representativeCode = TypeShouldBeDisposableHelper.GetFinalizerCodeToInsert(typeInfo, language);

				// VB.NET finalizer text gets an extra trailing newline before it is added.
				if(language.Equals(ProjectInfoLanguage.VBNet))
					representativeCode += Environment.NewLine;

				if (representativeCode != null && representativeCode.Length > 0)
				{
					// Unlike the earlier InsertMember calls, the finalizer goes in through
					// AddMember, which takes no anchor member.
					IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();

					if(projectFiles != null && projectFiles.Length > 0)
						typeInfo.AddMember(projectFiles[0], representativeCode);
				}
			}

			return true;
		}

		#endregion


		#region Constructor

		public TypesThatOwnUnmanagedResourcesShouldBeDisposable()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		#endregion


		#region IRule Members

		public override String ID
		{
			get { return "DE00013"; }
		}

		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		/// <summary>
		/// Returns an empty string until Check has stored an unmanaged field, even with an element
		/// loaded.
		/// </summary>
		public override String ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					ITypeMembersInfo typeInfo = Element as ITypeMembersInfo;

					if (typeInfo != null && _unmanagedFieldInfo != null)
						return GetDesignRulesViolationDescription(new Object[] { typeInfo.FullyQualifiedName, _unmanagedFieldInfo.Name });
				}
				return String.Empty;
			}
		}

		public override String CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					ITypeMembersInfo typeInfo = Element as ITypeMembersInfo;

					if (typeInfo != null)
					{
						// Only the type's full name is passed as a format argument.
						return GetDesignRulesFixDescription(new Object[] { typeInfo.FullyQualifiedName });
					}
				}
				return String.Empty;
			}
		}

		#endregion

		#region Correct

		/// <summary>
		/// Only index 0 runs a correction; any other index returns false after the base call.
		/// </summary>
		public override Boolean Correct(Int32 correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element as ITypeMembersInfo);
			}

			return false;
		}

		#endregion
	}
}
