/*
 * Checks a non-static type that can be assigned to IDisposable and sorts the first flaw it finds
 * in its dispose pattern into one of five CorrectOptions. Check stores that option and the flagged
 * method in two fields. ViolationDescription, CorrectDescription, AutoCorrectionOptions and
 * Correct all read those fields, so Check must run on the element before any of them. Correct_0
 * then rewrites the source for the stored option: it removes the interface, changes modifiers, or
 * inserts a Dispose(bool) method, a "disposed" field or a Dispose body taken from the assembly's
 * string resources.
 */
using System;
using System.Resources;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using static TalreLio.CodeItRight.Sdk.Utils.RuleUtilities;
using static TalreLio.CodeItRight.Sdk.Utils.UsageRuleUtilities;
using static TalreLio.CodeItRight.Rules.Design.Utils.TypeShouldBeDisposableHelper;

namespace TalreLio.CodeItRight.Rules.Design
{
	/// <summary>
	/// Defines the design rule that verify if the Dispose method is correct implemented
	/// </summary>
	[Serializable]
    [FxCopMapping("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	[Category("TalreLio.Design")]
	[ModificationDate("10/22/2010")]
	public class ImplementIDisposableCorrectly : TalreLioDesignRuleBase
    {
		#region Constants and Fields

		private const string TITLE = "Implement IDisposable Correctly";

		private const SeverityLevel SEVERITY = SeverityLevel.CriticalWarning;

		private const RuleScopes SCOPES = RuleScopes.Package
										| RuleScopes.ProjectFile
										| RuleScopes.ClassType;

		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

		/// <summary>
		/// Which violation Check last found; it selects the message text and the rewrite. Its
		/// default is RemoveIDisposableImplementation, the first enum member (value 0).
		/// </summary>
		private CorrectOptions _options;

		/// <summary>
		/// The member Check flagged. This is Dispose() for the first three method checks and
		/// Dispose(bool) for ChangeDisposeBoolSignature. It is null for
		/// RemoveIDisposableImplementation, where Element (the type) is the target.
		/// </summary>
		private IMethodInfo _disposeMethodInfo;

		#endregion


		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ImplementIDisposableCorrectly class.
		/// </summary>
		public ImplementIDisposableCorrectly()
		{
			Title = TITLE;
			Severity = SEVERITY;
			// Set from the overridable AvailableTargets property, which resolves to
			// RuleTargets.Class.
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		#endregion


		#region Properties

		public override string ID => "DE00006";


		/// <summary>
		/// The rule's available targets in source code, used when the user manually
		/// selects a rule instance and its code file; the rule will target the intersection
		/// between available targets and selected AST nodes
		/// </summary>
		public override RuleTargets AvailableTargets => AVAILABLE_TARGETS;


		/// <summary>
		/// Returns the customized description, depending on which violation was on the target code
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					ITypeMembersInfo typeMemberInfo = null;

					// A flagged method's parent type names the violating type; with no flagged
					// method, Element is expected to be the type itself.
					if (_disposeMethodInfo != null)
					{
						typeMemberInfo = _disposeMethodInfo.Parent as ITypeMembersInfo;
					}
					else
					{
						typeMemberInfo = Element as ITypeMembersInfo;
					}

					if (typeMemberInfo != null)
					{
						// The resource index passed for each option equals the option's enum
						// value, 0 to 4.
						switch (_options)
						{
							case CorrectOptions.RemoveIDisposableImplementation:
								ITypeInfo typeInfo;
								// The message needs both the type and the base type that already
								// implements IDisposable. If that base cannot be resolved, control
								// falls through to the empty string.
								if (IsReimplementsInterface(typeMemberInfo, "System.IDisposable", out typeInfo))
								{
									if (typeInfo != null)
									{
										return GetDesignRulesViolationDescription(0, typeMemberInfo.FullyQualifiedName, typeInfo.FullyQualifiedName);
									}
								}

								break;

							case CorrectOptions.ChangeDisposeSignature:
								return GetDesignRulesViolationDescription(1, typeMemberInfo.FullyQualifiedName);

							case CorrectOptions.RemoveDisposeMethodAndOverrideDisposeBool:
								return GetDesignRulesViolationDescription(2, typeMemberInfo.FullyQualifiedName);

							case CorrectOptions.ChangeDisposeMethodImplementation:
								return GetDesignRulesViolationDescription(3, typeMemberInfo.FullyQualifiedName);

							case CorrectOptions.ChangeDisposeBoolSignature:
								return GetDesignRulesViolationDescription(4, typeMemberInfo.FullyQualifiedName);
						}
					}
				}

				// Returned when there is no Element, no resolvable type or no base type.
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns the customized description, depending on which violation was on the target code
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					ITypeMembersInfo typeMemberInfo = null;

					if (_disposeMethodInfo != null)
					{
						typeMemberInfo = _disposeMethodInfo.Parent as ITypeMembersInfo;
					}
					else
					{
						typeMemberInfo = Element as ITypeMembersInfo;
					}

					if (typeMemberInfo != null)
					{
						switch (_options)
						{
							case CorrectOptions.RemoveIDisposableImplementation:
								return GetDesignRulesFixDescription(0, typeMemberInfo.FullyQualifiedName);

							case CorrectOptions.ChangeDisposeSignature:
								return GetDesignRulesFixDescription(1);

							case CorrectOptions.RemoveDisposeMethodAndOverrideDisposeBool:
								return GetDesignRulesFixDescription(2);

							case CorrectOptions.ChangeDisposeMethodImplementation:
								return GetDesignRulesFixDescription(3);

							case CorrectOptions.ChangeDisposeBoolSignature:
								// The modifier words come from the type's first project file, so
								// the message uses that language's keywords; with no project file
								// the description is empty.
								IProjectFileInfo[] projectFileInfos = typeMemberInfo.GetProjectFiles();
								if (projectFileInfos != null && projectFileInfos.Length > 0)
                                {
									return GetDesignRulesFixDescription(4, projectFileInfos[0].ConvertModifiers(MemberInfoModifiers.Protected) + ", " + 
																		   projectFileInfos[0].ConvertModifiers(MemberInfoModifiers.Override) + " and Not " + 
																		   projectFileInfos[0].ConvertModifiers(MemberInfoModifiers.Sealed));
								}

								break;
						}
					}
				}

				return string.Empty;
			}
		}

		public override string[] AutoCorrectionOptions
        {
            get
            {
				if (Element != null)
				{
					// Every method-based option renders keywords through the flagged method's
					// project file, so these options are offered only when that file is known.
					if (_disposeMethodInfo != null && _disposeMethodInfo.ProjectFile != null)
					{
						switch (_options)
						{
							case CorrectOptions.ChangeDisposeSignature:
								return new string[] { "Change the \"Dispose\" method modifier to \"" + _disposeMethodInfo.ProjectFile.ConvertModifiers(MemberInfoModifiers.Public) + "\" and \"" + _disposeMethodInfo.ProjectFile.ConvertModifiers(MemberInfoModifiers.Sealed) + "\"" };

							case CorrectOptions.RemoveDisposeMethodAndOverrideDisposeBool:
								return new string[] { "Remove \"Dispose\" method, override \"Dispose(disposing)\" method and put the dispose snippet in the code path where \"disposing\" is True" };

							case CorrectOptions.ChangeDisposeMethodImplementation:
								return new string[] { "Modify \"Dispose\" method so that it calls \"Dispose(true)\", then calls \"GC.SuppressFinalize\" on the current object instance (\"this\" in C# or \"Me\" in VB), and then returns" };

							case CorrectOptions.ChangeDisposeBoolSignature:
								return new string[] { "Change the \"Dispose(disposing)\" method modifier to \"" + _disposeMethodInfo.ProjectFile.ConvertModifiers(MemberInfoModifiers.Protected) + "\", \"" + _disposeMethodInfo.ProjectFile.ConvertModifiers(MemberInfoModifiers.Override) + "\" and Not \"" + _disposeMethodInfo.ProjectFile.ConvertModifiers(MemberInfoModifiers.Sealed) + "\"" };

							default:
								return new string[] { "Implement the Dispose-Finalize pattern interface" };
						}
					}
					else if (Element is ITypeMembersInfo typeMemberInfo && _options == CorrectOptions.RemoveIDisposableImplementation)
                    {
						return new string[] { "Remove IDisposable from the list of interfaces implemented by type and override the base class Dispose implementation." };
					}
				}

				// An empty array offers no automatic correction.
				return new string[0];
            }
        }

		#endregion

		
		#region Public Methods

		/// <summary>
		/// Conditions are tested in a fixed order and the first match sets both fields and returns
		/// true. For example, in an unsealed type with a protected Dispose() and a wrong Dispose
		/// body, ChangeDisposeSignature is reported and the body is never examined.
		/// </summary>
		public override bool Check(IElementInfo element)
		{
			if (element is ITypeMembersInfo typeInfo && !typeInfo.IsStatic)
			{
				if (typeInfo.IsAssignableFrom("System.IDisposable"))
                {
					// Matches a type that lists IDisposable again although a base already
					// implements it, and that can override the base's Dispose(bool).
					if (IsReimplementsInterface(typeInfo, "System.IDisposable", out ITypeInfo implementationType) && typeInfo.CanOverrideDisposeBool())
                    {
						_options = CorrectOptions.RemoveIDisposableImplementation;
						_disposeMethodInfo = null;

						return true;
					}

					var disposeBoolMethodInfo = typeInfo.FindDisposeBoolMethod();
					var disposeMethodInfo = typeInfo.FindDisposeMethod();

					if (disposeMethodInfo != null)
                    {
						// Matches an accessibility that is neither public nor private, such as
						// protected or internal.
						if (!disposeMethodInfo.IsPublic && !disposeMethodInfo.IsPrivate)
                        {
							_options = CorrectOptions.ChangeDisposeSignature;
							_disposeMethodInfo = disposeMethodInfo;

							SetDisplayedElement(disposeMethodInfo);

							return true;
						}

						// Matches a type that does not declare IDisposable itself but overrides
						// Dispose(). The pattern expects it to override Dispose(bool) instead.
						if (!typeInfo.IsImplementsInterface("System.IDisposable") && disposeMethodInfo.IsOverride && typeInfo.CanOverrideDisposeBool())
                        {
							_options = CorrectOptions.RemoveDisposeMethodAndOverrideDisposeBool;
							_disposeMethodInfo = disposeMethodInfo;

							SetDisplayedElement(disposeMethodInfo);

							return true;
						}

						// The Dispose() body is checked only in unsealed types that also have a
						// Dispose(bool).
						if (!typeInfo.IsSealed && disposeBoolMethodInfo != null && !disposeMethodInfo.HasCorrectDisposeMethodImplementation())
                        {
							_options = CorrectOptions.ChangeDisposeMethodImplementation;
							_disposeMethodInfo = disposeMethodInfo;

							SetDisplayedElement(disposeMethodInfo);

							return true;
						}
					}

					if (disposeBoolMethodInfo != null && !typeInfo.IsSealed)
                    {
						// Dispose(bool) must be protected, virtual or override, and not sealed.
						// For example, a private non-virtual Dispose(bool) in an unsealed class
						// matches this check.
						if (!disposeBoolMethodInfo.IsProtected || ((!disposeBoolMethodInfo.IsOverride && !disposeBoolMethodInfo.IsVirtual) || disposeBoolMethodInfo.IsSealed))
                        {
							_options = CorrectOptions.ChangeDisposeBoolSignature;
							_disposeMethodInfo = disposeBoolMethodInfo;

							SetDisplayedElement(disposeBoolMethodInfo);

							return true;
						}
					}
				}
			}

			// Reached for static types, for types not assignable to IDisposable, and for types
			// that pass every check.
			return false;
		}


		/// <summary>
		/// Corrects a violation of the rule, by programmatically rewriting the target source code.
		/// </summary>
		/// <param name="correctionOptionIndex">index of correction option from AutoCorrectionOptions</param>
		/// <returns>true if the violation was corrected</returns>
		public override bool Correct(int correctionOptionIndex)
        {
			base.Correct(correctionOptionIndex);

			// Each AutoCorrectionOptions array holds at most one entry, so 0 is the only index
			// handled.
			switch (correctionOptionIndex)
            {
				case 0:
					return Correct_0(Element);
				default:
					break;
			}

			return false;
        }

		#region Rule Corrections

		private bool Correct_0(IElementInfo elementInfo)
        {
			if (elementInfo != null)
			{
				// Both locals hold the same stored method, which is Dispose() or Dispose(bool)
				// depending on the option. Each case reads the name that matches its option.
				var disposeMethodInfo = _disposeMethodInfo;
				var disposeBoolMethodInfo = _disposeMethodInfo;

				switch (_options)
                {
					case CorrectOptions.RemoveIDisposableImplementation:
						if (elementInfo is ITypeMembersInfo typeInfo)
						{
							// The interface is removed from the type, then a Dispose(bool) is
							// added or adjusted for the type.
							typeInfo.RemoveInterfaceImplementation("System.IDisposable");

							InsertDisposeBoolMethod(typeInfo);

							return true;
						}

						break;

					case CorrectOptions.ChangeDisposeSignature:
						if (disposeMethodInfo != null && !disposeMethodInfo.IsPublic)
                        {
							// The modifiers are changed on a local copy and written back with a
							// single SetModifier call.
							var modifiers = disposeMethodInfo.Modifiers;
							var newModifier = MemberInfoModifiers.Public;

							SetAccessibilityModifiers(ref modifiers, newModifier);

							disposeMethodInfo.SetModifier(modifiers);

							return true;
						}

						break;

					case CorrectOptions.RemoveDisposeMethodAndOverrideDisposeBool:
						if (disposeMethodInfo != null)
                        {
							// The Dispose(bool) member goes into the type that owns the flagged
							// Dispose().
							typeInfo = disposeMethodInfo.Parent as ITypeMembersInfo;

							disposeMethodInfo.Comment();

							if (typeInfo != null)
                            {
								InsertDisposeBoolMethod(typeInfo);

								return true;
							}
						}

						break;

					case CorrectOptions.ChangeDisposeMethodImplementation:
						if (disposeMethodInfo != null)
                        {
							disposeMethodInfo.CommentBody();
						}

						string code = GetCodeToInsertInDisposeMethod(disposeMethodInfo);
						// VB text gets an extra newline after the resource text.
						if (disposeMethodInfo.ProjectFile != null && disposeMethodInfo.ProjectFile.Project != null && 
							disposeMethodInfo.ProjectFile.Project.Language.Equals(ProjectInfoLanguage.VBNet))
                        {
							code += Environment.NewLine;
                        }

						// Code is inserted only when text was produced and the method has a body
						// block. The case returns true either way.
						if (code != null && code.Length > 0 && disposeMethodInfo.Block != null)
						{
							disposeMethodInfo.InsertCodeBlockAtEnd(code, null);
						}

						return true;

					case CorrectOptions.ChangeDisposeBoolSignature:
						if (disposeBoolMethodInfo != null)
                        {
							var modifiers2 = disposeBoolMethodInfo.Modifiers;
							// This call clears Sealed in modifiers2 and returns the keywords to
							// add.
							var newModifier2 = GetAddedMemberModifiers(disposeBoolMethodInfo, ref modifiers2);

							SetAccessibilityModifiers(ref modifiers2, newModifier2);

							disposeBoolMethodInfo.SetModifier(modifiers2);

							return true;
						}

						break;
				}
			}

			return false;
		}

		#endregion

		#region 


		/// <summary>
		/// If the type has no Dispose(bool), one is generated from the type, its language and
		/// whether it is sealed, inserted into the type's first project file, and followed by a
		/// "disposed" field. If the type already has a virtual Dispose(bool) and a base class also
		/// declares one, its modifiers are rewritten toward New (with Overloads added for VB). A
		/// local dispose-bool field that a base class also declares is passed to Comment().
		/// </summary>
		private void InsertDisposeBoolMethod(ITypeMembersInfo typeInfo)
		{
			ProjectInfoLanguage language = typeInfo.Project.Language;
			IMethodInfo disposeBoolMethodInfo = typeInfo.FindDisposeBoolMethod();

			if (disposeBoolMethodInfo == null)
			{
				var isSealed = typeInfo.IsSealed;
				string code = GetDisposeBoolMethodCodeToInsert(typeInfo, language, isSealed);

				if (code != null && code.Length > 0)
				{
					var projectFileInfos = typeInfo.GetProjectFiles();
					if (projectFileInfos != null && projectFileInfos.Length > 0)
					{
						// disposeBoolMethodInfo is null on this path and is passed to InsertMember
						// as is.
						typeInfo.InsertMember(disposeBoolMethodInfo, projectFileInfos[0], code);
					}
				}

				InsertDisposeField(typeInfo, language);
			}
			else
			{
				if (disposeBoolMethodInfo.IsVirtual && typeInfo.HasBaseClassDisposeBoolMethod())
                {
					var modifiers = disposeBoolMethodInfo.Modifiers;
					// XOR flips the Override bit in the copied modifiers.
					modifiers ^= MemberInfoModifiers.Override;
					MemberInfoModifiers newModifier = MemberInfoModifiers.New;

					if (language.Equals(ProjectInfoLanguage.VBNet))
					{
						newModifier |= MemberInfoModifiers.Overloads;
					}

					SetAccessibilityModifiers(ref modifiers, newModifier);

					disposeBoolMethodInfo.SetModifier(modifiers);
				}

				var disposeBoolField = typeInfo.FindDisposeBoolField();

				if (disposeBoolField != null && typeInfo.HasBaseClassDisposeBoolField())
                {
					disposeBoolField.Comment();
				}
			}
		}

		/// <summary>
		/// A single search hit that is not a field counts as no match, so the field is still
		/// inserted. Two or more hits of any kind skip insertion.
		/// </summary>
		private void InsertDisposeField(ITypeMembersInfo typeInfo, ProjectInfoLanguage language)
		{
			var fieldInfo = typeInfo.SearchMember("disposed");
			if (fieldInfo != null && fieldInfo.Length == 1)
            {
				if (!(fieldInfo[0] is IFieldInfo))
                {
					fieldInfo = null;
				}
			}

			if (fieldInfo == null || fieldInfo.Length == 0)
            {
				// Dispose(bool) is looked up again because InsertDisposeBoolMethod may have just
				// added it. It is then passed to InsertMember with the new field code.
				var disposeBoolMethodInfo = typeInfo.FindDisposeBoolMethod();
				string code = GetDisposedFieldDeclarationCodeToInsert(typeInfo, language);

				if (code != null && code.Length > 0)
                {
					var projectFileInfos = typeInfo.GetProjectFiles();
					if (projectFileInfos != null && projectFileInfos.Length > 0)
					{
						typeInfo.InsertMember(disposeBoolMethodInfo, projectFileInfos[0], code);
					}
				}
			}
		}

		private string GetCodeToInsertInDisposeMethod(IMethodInfo disposeMethodInfo)
        {
			// Returns null when the method has no project file or project, or when the language is
			// neither C# nor VB.
			if (disposeMethodInfo.ProjectFile != null && disposeMethodInfo.ProjectFile.Project != null)
            {
				var language = disposeMethodInfo.ProjectFile.Project.Language;
				// Looks up the Dispose body text by name in the rule assembly's string resources;
				// a two-tab prefix is added before returning it.
				ResourceManager resourceManager = new ResourceManager("TalreLio.CodeItRight.Rules.Design.Resources.Strings", GetType().Assembly);

				if (language.Equals(ProjectInfoLanguage.CSharp))
				{
					return "\t\t" + resourceManager.GetString("DisposeMethodBodyCSharpString");
				}
				else if (language.Equals(ProjectInfoLanguage.VBNet))
                {
					return "\t\t" + resourceManager.GetString("DisposeMethodBodyVBString");
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the keywords to add and removes Sealed from the caller's modifiers. Example: a
		/// public, non-virtual Dispose(bool) in an unsealed class that declares IDisposable gets
		/// Protected|Virtual. The same method in a class that does not declare IDisposable gets
		/// Protected|New.
		/// </summary>
		private static MemberInfoModifiers GetAddedMemberModifiers(IMethodInfo disposeBoolMethodInfo, ref MemberInfoModifiers modifier)
		{
			var added = MemberInfoModifiers.None;

			if (!disposeBoolMethodInfo.IsProtected && !disposeBoolMethodInfo.Parent.IsSealed)
			{
				added |= MemberInfoModifiers.Protected;
			}

			if (!disposeBoolMethodInfo.IsOverride && !disposeBoolMethodInfo.IsVirtual)
			{
				if (disposeBoolMethodInfo.Parent.IsImplementsInterface("System.IDisposable"))
				{
					if (!disposeBoolMethodInfo.Parent.IsSealed)
                    {
						added |= MemberInfoModifiers.Virtual;
					}
				}
				else
                {
					added |= MemberInfoModifiers.New;
                }
			}

			if (disposeBoolMethodInfo.IsSealed)
			{
				// XOR runs only when the method is sealed, so it clears that bit.
				modifier ^= MemberInfoModifiers.Sealed;
			}

			return added;
		}

		#endregion


		/// <summary>
		/// The order matches the message and fix indexes 0 to 4 used by the description properties.
		/// </summary>
		private enum CorrectOptions
		{
			RemoveIDisposableImplementation,
			ChangeDisposeSignature,
			RemoveDisposeMethodAndOverrideDisposeBool,
			ChangeDisposeMethodImplementation,
			ChangeDisposeBoolSignature
		}

		#endregion
	}
}
