/*
 * Reports non-static ISerializable types whose GetObjectData is missing, not public or internal,
 * or not virtual, and offers fixes that change its modifiers or insert a new method. Check sorts
 * each violation into a CorrectOptions case, stored in _options, and keeps any existing method in
 * _getObjectDataMethod. AutoCorrectionOptions, ViolationDescription, CorrectDescription and
 * Correct all read this state, so Check must run for the current element first. Correct maps index
 * 0 to CorrectMethodModifiers and index 1 to InsertWholeGetObjectDataMethod, and each of these
 * branches again on whether a method was stored.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Text;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
	[FxCopMapping("Microsoft.Usage", new string[] { "CA2240:ImplementISerializableCorrectly" })]
	[Category("TalreLio.Usage")]
	[ModificationDate("10/22/2010")]
	[Serializable]
	public class ImplementISerializableCorrectly : TalreLioUsageRuleBase
	{
	#region Constants

		// rule constants
		private const string TITLE = "Implement ISerializable correctly";
		private const SeverityLevel SEVERITY = SeverityLevel.Error;
		private const RuleScopes SCOPES = RuleScopes.Method | RuleScopes.InternalMethod | RuleScopes.ProtectedMethod | RuleScopes.PublicMethod | RuleScopes.FinalizeMethod;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.AllLanguages;

	#endregion

	#region Private Enums

		// The numeric values 0, 1 and 2 are passed as indexes to the shared description helpers,
		// so reordering the members changes which text is shown.
		private enum CorrectOptions
		{
			MarkGetObjectDataAsPublicInternal,
			MarkGetObjectDataAsVirtual,
			AddGetObjectDataMethod
		}

	#endregion

	#region Private Fields

		// This holds the case found by the last Check. Before any Check it has the default value
		// MarkGetObjectDataAsPublicInternal.
		private CorrectOptions _options;

		// Check sets this to the existing method when it chose a modifier fix and resets it to
		// null for the add case. The correction methods read null as meaning a new method must be
		// inserted.
		private IMethodInfo _getObjectDataMethod;

	#endregion

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ImplementISerializableCorrectly()
		{
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

	#region CirRule Members

		public override string ID
		{
			get
			{
				return "US00007";
			}
		}

		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		public override string[] AutoCorrectionOptions
		{
			get
			{
				// When Element is a type, the method is searched again; otherwise the one stored
				// by Check is used. A found method yields modifier options only in an unsealed
				// type with a project file, and in the AddGetObjectDataMethod state it falls
				// through to the empty array. When no method is found, the two insertion options
				// are listed in Correct's order: index 0 adds the method and fills in the fields,
				// and index 1 adds it empty.
				if(Element != null)
				{
					IMethodInfo getObjectDataMethod = null;
					ITypeMembersInfo typeMemberInfo = Element as ITypeMembersInfo;

					if(typeMemberInfo != null)
					{
						getObjectDataMethod = UsageRuleUtilities.FindGetObjectDataMethod(typeMemberInfo);
					}
					else
					{
						getObjectDataMethod = _getObjectDataMethod;
					}

					if(getObjectDataMethod != null)
					{
						if((!getObjectDataMethod.Parent.IsSealed) && (getObjectDataMethod.ProjectFile != null))
						{
							switch(_options)
							{
								case CorrectOptions.MarkGetObjectDataAsPublicInternal:
									// AmbienceProxy gives the modifier keywords of the file's
									// language, trimmed for the label. Index 0 is public and index
									// 1 is internal.
									return new string[]
										{
											@"Mark ""GetObjectData"" method as """ + (AmbienceProxy.ConvertModifiers(getObjectDataMethod.ProjectFile, MemberInfoModifiers.Public)).Trim() + @"""",
											@"Mark ""GetObjectData"" method as """ + (AmbienceProxy.ConvertModifiers(getObjectDataMethod.ProjectFile, MemberInfoModifiers.Internal)).Trim() + @""""
										};
								case CorrectOptions.MarkGetObjectDataAsVirtual:
									return new string[] { @"Mark ""GetObjectData"" method as """ + (AmbienceProxy.ConvertModifiers(getObjectDataMethod.ProjectFile, MemberInfoModifiers.Virtual)).Trim() + @"""" };
							}
						}
					}
					else
					{
						return new string[]
							{
								"Add " + @"""" + "GetObjectData" + @"""" + " method and add instance fields to the serialization process",
								"Add empty " + @"""" + "GetObjectData" + @"""" + " method"
							};
					}
				} 

				return new String[0];
			}
		}

		public override bool Check(IElementInfo element)
		{
			// A violation is reported in three cases. First, there is no GetObjectData, one can be
			// added, and the type has serializable fields. Second, an existing method that is not
			// an explicit interface implementation, in an unsealed type, is neither public nor
			// internal. Third, such a method is in a type that directly implements the interface
			// and is neither virtual nor override. A missing method with no serializable fields is
			// not reported.
			ITypeMembersInfo typeMemberInfo = element as ITypeMembersInfo;
			
			if((typeMemberInfo != null) 
				&& (!typeMemberInfo.IsStatic)
				&& (typeMemberInfo.IsAssignableFrom(typeof(System.Runtime.Serialization.ISerializable).FullName)))
			{		
				IMethodInfo getObjectDataMethod = UsageRuleUtilities.FindGetObjectDataMethod(typeMemberInfo);
				
				if((getObjectDataMethod == null) 
					&& (CanAddGetObjectDataMethod(typeMemberInfo)))
				{
					IFieldInfo[] serializableFields = UsageRuleUtilities.GetSerializableFields(typeMemberInfo);

					if((serializableFields != null) 
						&& (serializableFields.Length > 0))
					{
						// add "GetObjectData" method and add instance fields into serialization process
						_getObjectDataMethod = null;
						_options = CorrectOptions.AddGetObjectDataMethod;
						
						return true;
					}					
				}
				else if((getObjectDataMethod != null) 
					&& (getObjectDataMethod.ExplicitInterfaceImplementationType == null) 
					&& (!typeMemberInfo.IsSealed))
				{
					// need to mark as public or internal
					if((!getObjectDataMethod.IsPublic) 
						&& (!getObjectDataMethod.IsInternal))
					{
						_getObjectDataMethod = getObjectDataMethod;
						
						// this must be done for FxCop report correction (adding suppression)
						SetDisplayedElement(getObjectDataMethod);
						
						_options = CorrectOptions.MarkGetObjectDataAsPublicInternal;
						
						return true;
					}
					// need to mark as virtual
					else if((typeMemberInfo.IsImplementsInterface(typeof(System.Runtime.Serialization.ISerializable).FullName))
						&& (!getObjectDataMethod.IsVirtual) 
						&& (!getObjectDataMethod.IsOverride))
					{
						_getObjectDataMethod = getObjectDataMethod;
						
						// this must be done for FxCop report correction (adding suppression)
						SetDisplayedElement(getObjectDataMethod);
						
						_options = CorrectOptions.MarkGetObjectDataAsVirtual;
						
						return true;
					}
				}
			}	
                
			return false;
		}

		public override string ViolationDescription
		{
			get
			{
				if(Element != null)
				{
					ITypeInfo typeInfo = null;

					// The type named in the message is the stored method's declaring type when
					// Check found one, otherwise the element itself.
					if(_getObjectDataMethod != null)
					{
						typeInfo = _getObjectDataMethod.Parent;
					}
					else
					{
						typeInfo = Element as ITypeMembersInfo;
					}

					if(typeInfo != null)
					{						
						switch(_options)
						{
							case CorrectOptions.MarkGetObjectDataAsPublicInternal:
								return GetUsageRulesViolationDescription((int)CorrectOptions.MarkGetObjectDataAsPublicInternal, typeInfo.FullyQualifiedName);
							case CorrectOptions.MarkGetObjectDataAsVirtual:
								return GetUsageRulesViolationDescription((int)CorrectOptions.MarkGetObjectDataAsVirtual, typeInfo.FullyQualifiedName);
							case CorrectOptions.AddGetObjectDataMethod:
								return GetUsageRulesViolationDescription((int)CorrectOptions.AddGetObjectDataMethod, typeInfo.FullyQualifiedName);
						}					
					}
				}
				
				return String.Empty;
			}
		}

		public override String CorrectDescription
		{
			get
			{
				if(Element != null)
				{
					IProjectFileInfo projectFileInfo = null;
					// The project file comes only from the stored method, so in the add case it
					// stays null; that option's description takes no modifier arguments.
					IMethodInfo getObjectDataMethod = _getObjectDataMethod;

					if((getObjectDataMethod != null) 
						&& (getObjectDataMethod.ProjectFile != null))
					{
						projectFileInfo = getObjectDataMethod.ProjectFile;
					}

					switch(_options)
					{
						case CorrectOptions.MarkGetObjectDataAsPublicInternal:
							return GetUsageRulesFixDescription((int)CorrectOptions.MarkGetObjectDataAsPublicInternal, (AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Public)), (AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Internal)));
						case CorrectOptions.MarkGetObjectDataAsVirtual:
							return GetUsageRulesFixDescription((int)CorrectOptions.MarkGetObjectDataAsVirtual, (AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Virtual)));
						case CorrectOptions.AddGetObjectDataMethod:
							return GetUsageRulesFixDescription((int)CorrectOptions.AddGetObjectDataMethod);
					}
				}

				return String.Empty;
			}
		}

		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			// Indexes other than 0 and 1 return false.
			int option = correctionOptionIndex;

			switch(option)
			{
				case 0:
					return CorrectMethodModifiers(Element.ToCodeElementInfo());
				case 1:
					return InsertWholeGetObjectDataMethod(Element.ToCodeElementInfo());
			}

			return false;
		}

		private string PrepareGetObjectDataMemberText(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo, bool addComment)
		{
			// This builds the member source from a resource pattern with String.Format. C# passes
			// the modifiers, base call and comment as arguments 0 to 2. Visual Basic passes the
			// modifiers, the Implements text, the base call and the comment as arguments 0 to 3.
			// Any other language returns the empty builder text.
			ProjectInfoLanguage language = projectFileInfo.Project.Language;
			ResourceManager resManager = new ResourceManager("TalreLio.CodeItRight.Rules.Usage.Resources.Strings", this.GetType().Assembly);

			StringBuilder memberTextBuilder = new StringBuilder();

			// only if the base type does not implement the "ISerializable" interface then we need a "virtual" method
			// (if the base type implements the interface then we need a method that overrides the base type "GetObjectData" method)
			Boolean isOverrideBaseGetObjectDataMethod = (!typeInfo.IsImplementsInterface(typeof(System.Runtime.Serialization.ISerializable).FullName));

			// Example: an unsealed type that inherits ISerializable but does not list it itself
			// gets a true flag and Public plus Override. One that lists it gets Public plus
			// Virtual. A sealed type gets Public alone.
			string modifierString = GetModifierString(typeInfo, projectFileInfo, isOverrideBaseGetObjectDataMethod);
			string baseMethodCallString = GetBaseMethodCallString(typeInfo, projectFileInfo, resManager);	
			
			if(language.Equals(ProjectInfoLanguage.CSharp))
			{
				memberTextBuilder.Append(resManager.GetString("GetObjectDataCSharpPattern"));

				string comment = (addComment == true) ? (resManager.GetString("GetObjectDataCommentCSharpString")) : (String.Empty);

				if(memberTextBuilder != null && memberTextBuilder.Length > 0)
				{
					if((baseMethodCallString != null) 
						&& (baseMethodCallString.Length > 0))
					{
						// A non-empty base call is moved to its own line; an empty one leaves that
						// slot blank.
						baseMethodCallString = Environment.NewLine + baseMethodCallString;
					}

					return String.Format(CultureInfo.InvariantCulture, memberTextBuilder.ToString(), modifierString, baseMethodCallString, comment);
				}
			}
			else if(language.Equals(ProjectInfoLanguage.VisualBasic))
			{
				memberTextBuilder.Append(resManager.GetString("GetObjectDataVBPattern"));

				string comment = (addComment == true) ? (resManager.GetString("GetObjectDataCommentVBString")) : (String.Empty);

				if(memberTextBuilder != null && memberTextBuilder.Length > 0)
				{
					string missingPart = string.Empty;

					// The Implements text is added only when the type itself implements
					// ISerializable, which is also when the new method is virtual rather than an
					// override.
					if(isOverrideBaseGetObjectDataMethod == false)
					{
						missingPart = resManager.GetString("GetObjectDataImplementsVBString");
					}

					if(baseMethodCallString.Length > 0)
					{
						// Visual Basic gets a blank line before the base call.
						baseMethodCallString = Environment.NewLine + Environment.NewLine + baseMethodCallString;
					}

					return String.Format(CultureInfo.InvariantCulture, memberTextBuilder.ToString(), modifierString, missingPart, baseMethodCallString, comment);
				}
			}

			return memberTextBuilder.ToString();
		}

		private static string GetModifierString(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo, Boolean isOverrideBaseGetObjectDataMethod)
		{
			// Public is always set. Override or Virtual is added only for unsealed types.
			MemberInfoModifiers modifiers = MemberInfoModifiers.Public;

			Boolean isTypeSealed = typeInfo.IsSealed;

			if(isTypeSealed == false)
			{
				if(isOverrideBaseGetObjectDataMethod == true)
				{
					modifiers |= MemberInfoModifiers.Override;
				}
				else
				{
					modifiers |= MemberInfoModifiers.Virtual;
				}
			}

			return AmbienceProxy.ConvertModifiers(projectFileInfo, modifiers);
		}

		private static string GetBaseMethodCallString(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo, ResourceManager resourceManager)
		{
			string resString = string.Empty;
			
			// Base types are scanned in order, and the first one assignable to ISerializable
			// produces a base GetObjectData call formatted with the parameter names info and
			// context. With no such base type, or a language other than C# or Visual Basic, the
			// result stays empty.
			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();

			if(baseTypes != null && baseTypes.Length > 0)
			{
				Int32 len = baseTypes.Length;

				for(int i = 0; i < len; i++)
				{
					ITypeInfo baseTypeInfo = baseTypes[i];

					if((baseTypeInfo != null) 
						&& (baseTypeInfo.IsAssignableFrom(typeof(System.Runtime.Serialization.ISerializable).FullName)))
					{
						ProjectInfoLanguage language = projectFileInfo.Project.Language;

						if(language.Equals(ProjectInfoLanguage.CSharp))
						{
							return String.Format(CultureInfo.InvariantCulture, resourceManager.GetString("BaseGetObjectDataCallCSharpString"), "info", "context");
						}
						else if(language.Equals(ProjectInfoLanguage.VisualBasic))
						{
							return String.Format(CultureInfo.InvariantCulture, resourceManager.GetString("BaseGetObjectDataCallVBString"), "info", "context");
						}
					}
				}
			}

			return resString;
		}
		
		private static Boolean CanAddGetObjectDataMethod(ITypeMembersInfo typeInfo)
		{
			// Returns true when a non-private virtual GetObjectData is found. The type's own
			// search result is checked first, but only when the type implements ISerializable, and
			// a hit declared on the interface itself is skipped; the name comparison ignores case
			// when the type is not case sensitive. Next the first base type is checked, and then
			// the method recurses up the chain of first base types. It returns false when the
			// chain ends or a base is not a type with members.
			IMemberInfo[] typeGetObjectDataMembers = typeInfo.SearchMember("GetObjectData", true);

			if(typeInfo.IsImplementsInterface(typeof(System.Runtime.Serialization.ISerializable).FullName)
				&& (typeGetObjectDataMembers != null)
				&& (typeGetObjectDataMembers.Length > 0))
			{
				IMemberInfo getObjectDataMethod = typeGetObjectDataMembers[0];
				
				if((string.Compare(getObjectDataMethod.Parent.FullyQualifiedName, typeof(System.Runtime.Serialization.ISerializable).FullName, !typeInfo.CaseSensitive, CultureInfo.InvariantCulture) != 0) 
				   && (!getObjectDataMethod.IsPrivate) 
				   && (getObjectDataMethod.IsVirtual))
				{
					return true;
				}
			}

			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();

			if(baseTypes != null)
			{
				if(baseTypes.Length > 0)
				{
					ITypeMembersInfo baseTypeInfo = baseTypes[0] as ITypeMembersInfo;

					if(baseTypeInfo != null)
					{
						typeGetObjectDataMembers = baseTypeInfo.SearchMember("GetObjectData");

						if((typeGetObjectDataMembers != null)
						   && (typeGetObjectDataMembers.Length > 0))
						{
							IMemberInfo getObjectDataMethod = typeGetObjectDataMembers[0];

							if((!getObjectDataMethod.IsPrivate) 
							   && (getObjectDataMethod.IsVirtual))
							{
								return true;
							}
						}

						return (CanAddGetObjectDataMethod(baseTypeInfo));
					}
				}
			}

			return false;
		}

	#endregion

	#region Private Methods - Correction Methods		

		/// <summary>
		/// Correct method modifiers.
		/// </summary>
		/// <param name="member">Element that violates rule.</param>
		/// <returns>True if error is removed otherwise false.</returns>
		private bool CorrectMethodModifiers(ICodeElementInfo member)
		{
			// With a stored method in an unsealed type, accessibility is set to public first.
			// newModifiers is updated by ref, so the later virtual step keeps the public change.
			// Without a stored method the element must be a type: a new method without comment is
			// inserted and then filled with a statement for each serializable field. The result is
			// true in every case.
			IMethodInfo getObjectDataMethod = _getObjectDataMethod;

			if(getObjectDataMethod != null)
			{
				MemberInfoModifiers newModifiers = getObjectDataMethod.Modifiers;

				if(!getObjectDataMethod.Parent.IsSealed)
				{
					// set to public
					if(!getObjectDataMethod.IsPublic)
					{
						RuleUtilities.SetAccessibilityModifiers(ref newModifiers, MemberInfoModifiers.Public);

						getObjectDataMethod.SetModifier(newModifiers);
					}

					// set to virtual
					if(!getObjectDataMethod.IsVirtual)
					{
						getObjectDataMethod.SetModifier(newModifiers | MemberInfoModifiers.Virtual);
					}
				}
			}
			else
			{
				ITypeMembersInfo typeSecondInfo = member as ITypeMembersInfo;

				if(typeSecondInfo != null)
				{
					// The resolved project file is used, with the first of the type's project
					// files as a fallback; with neither, nothing is inserted.
					IProjectFileInfo projectFileInfo = typeSecondInfo.ResolveProjectFile();

					if(projectFileInfo == null)
					{
						IProjectFileInfo[] projectFileInfos = typeSecondInfo.GetProjectFiles();

						if(projectFileInfos != null && projectFileInfos.Length > 0)
						{
							projectFileInfo = projectFileInfos[0];
						}
					}

					if(projectFileInfo != null)
					{
						string getObjectToInsert = PrepareGetObjectDataMemberText(typeSecondInfo, projectFileInfo, false);

						// The serialization namespace import is added before the member so that
						// SerializationInfo in the inserted text resolves.
						SaveCommandUtilities.InsertUsings(typeof(System.Runtime.Serialization.SerializationInfo).Namespace, typeSecondInfo, projectFileInfo);
						typeSecondInfo.AddMember(projectFileInfo, getObjectToInsert);

						// The new method is looked up again after insertion, because before it
						// only the inserted text existed.
						SetDisplayedElement(UsageRuleUtilities.FindGetObjectDataMethod(typeSecondInfo));
						
						IFieldInfo[] serializableFields = UsageRuleUtilities.GetSerializableFields(typeSecondInfo);

						if(serializableFields != null)
						{
							getObjectDataMethod = UsageRuleUtilities.FindGetObjectDataMethod(typeSecondInfo);
						
							if(getObjectDataMethod != null)
							{
								Int32 serializableFieldsCount = serializableFields.Length;

								for(int i = 0; i < serializableFieldsCount; i++)
								{
									IFieldInfo field = serializableFields[i];

									string codeToAdd = IncludeInstanceFieldsInCustomSerializationCorrectly.GetCodeToInsertInGetObjectDataMethod(field, getObjectDataMethod);
									
									// For Visual Basic the field statements are padded: with 3
									// fields a newline goes before field 0 and after field 2, and
									// with 1 field the same statement gets both.
									if(projectFileInfo.Project.Language.Equals(ProjectInfoLanguage.VisualBasic))
									{
										// add new line before each serialization info insert
										if(i == 0)
										{
											codeToAdd = Environment.NewLine + codeToAdd;
										}
									
										// add new line after each serialization info insert
										if(i == (serializableFieldsCount - 1))
										{
											codeToAdd = codeToAdd + Environment.NewLine;
										}
									}
									
									// Each statement is appended at the end of the body, so the
									// statements follow the order of serializableFields.
									getObjectDataMethod.InsertCodeBlockAtEnd(codeToAdd);
								}
							}
						}
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Insert new virtual method.
		/// </summary>
		/// <param name="member">Element that violates rule.</param>
		/// <returns>True if error is removed otherwise false.</returns>
		private bool InsertWholeGetObjectDataMethod(ICodeElementInfo member)
		{						
			// With a stored method in an unsealed type, only accessibility changes, to internal;
			// virtual is not added here. Without one, a new method is inserted with the resource
			// comment and without field statements. The result is true in every case.
			IMethodInfo getObjectDataMethod = _getObjectDataMethod;

			if(getObjectDataMethod != null)
			{
				MemberInfoModifiers newModifiers = getObjectDataMethod.Modifiers;
				
				if(!getObjectDataMethod.Parent.IsSealed)
				{
					// set to internal
					if(!getObjectDataMethod.IsInternal)
					{
						RuleUtilities.SetAccessibilityModifiers(ref newModifiers, MemberInfoModifiers.Internal);

						getObjectDataMethod.SetModifier(newModifiers);
					}
				}
			}
			else
			{
				ITypeMembersInfo typeSecondInfo = member as ITypeMembersInfo;

				if(typeSecondInfo != null)
				{
					IProjectFileInfo projectFileInfo = typeSecondInfo.ResolveProjectFile();

					if(projectFileInfo == null)
					{
						IProjectFileInfo[] projectFileInfos = typeSecondInfo.GetProjectFiles();

						if(projectFileInfos != null && projectFileInfos.Length > 0)
						{
							projectFileInfo = projectFileInfos[0];
						}
					}

					if(projectFileInfo != null)
					{
						string getObjectToInsert = PrepareGetObjectDataMemberText(typeSecondInfo, projectFileInfo, true);

						SaveCommandUtilities.InsertUsings(typeof(System.Runtime.Serialization.SerializationInfo).Namespace, typeSecondInfo, projectFileInfo);
						typeSecondInfo.AddMember(projectFileInfo, getObjectToInsert);

						SetDisplayedElement(UsageRuleUtilities.FindGetObjectDataMethod(typeSecondInfo));
					}
				}
			}
			
			return true;
		}

	#endregion
	}
}
