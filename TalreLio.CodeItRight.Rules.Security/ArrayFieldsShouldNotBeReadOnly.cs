using System;
using System.Text;
using System.Resources;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
	/// <summary>
	/// Class provides checking of array fields and properties
	/// Determine arrays read only fields and arrays read only properties;
	/// find out if they are properly implemented.
	/// </summary>
	[Serializable]
	[Category("TalreLio.Security")]
	[ModificationDate("10/22/2010")]
	[FxCopMapping("Microsoft.Security", "CA2105:ArrayFieldsShouldNotBeReadOnly")]
	public class ArrayFieldsShouldNotBeReadOnly : TalreLioSecurityRuleBase
	{
		#region Constants

		private const string TITLE = "Array fields should not be read only";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.EntireNamespace |
		                                  RuleScopes.EntireProject |
		                                  RuleScopes.EntireSolution;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Field;

		#endregion

		#region Public properties

		/// <summary>
		/// Gets available auto correction options
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (this.Element != null)
				{
					IFieldInfo fieldInfo = this.Element as IFieldInfo;
					if (fieldInfo != null && fieldInfo.ProjectFile != null)
					{
						// One option is offered only when the element is a field in a project
						// file; otherwise the list is empty and Correct gets no valid index.
						return new string[] {
						                            	string.Format(
						                            		CultureInfo.InvariantCulture,
						                            		"Change field modifier to '{0}' and create '{1}' method that returns a clone of an array",
						                            		AmbienceProxy.ConvertModifiers(fieldInfo.ProjectFile, MemberInfoModifiers.Private),
						                            		GetSecurePrivateArrayCloneName(fieldInfo))};
					}
				}
				return new string[] { };
			}
		}

		#endregion
		
		#region Public methods
		
		/// <summary>
		/// Returns true if element violates ArrayFieldsShouldNotBeReadOnly rule
		/// </summary>
		/// <param name="element">element to check</param>
		public override bool Check(IElementInfo element)
		{
			IFieldInfo readonlyField = element as IFieldInfo;
			if (readonlyField != null)
			{
				// Only non-private readonly fields are reported; private readonly arrays and writable
				// array fields pass without a violation.
				if ((readonlyField.Modifiers & MemberInfoModifiers.Private) != MemberInfoModifiers.Private && readonlyField.IsReadonly == true)
				{
					IReturnTypeInfo fieldReturnType = readonlyField.ReturnType;
					if (fieldReturnType != null && fieldReturnType.IsArray == true)
					{
						// Detection alone never enables automatic correction here; the flag is
						// cleared on every hit, and the fix runs only through the explicit
						// correction option.
						_canCorrect = false;
						return true;
					}
				}
			}
			return false;
		}
		
		#region Correct
		
		private bool Correct_0(IElementInfo elementInfo)
		{
			IFieldInfo readonlyField = elementInfo as IFieldInfo;
			if (readonlyField != null)
			{
				string securePrivateArrayCloneName = GetSecurePrivateArrayCloneName(readonlyField);
				// The name is built by FixForUniqueName against the rule's current element, but it
				// is checked here against the field being corrected; a clash aborts with an
				// exception before anything is changed.
				if (NamingRuleUtilities.IsUniqueName(securePrivateArrayCloneName, readonlyField) == false)
				{
					throw new CirCorrectException("Can’t add member - name \""
					                              + securePrivateArrayCloneName
					                              + "\" already exists.");
				}
				
				// References are renamed to the clone method before the field turns private, so
				// outside uses read a copy instead of losing access to the field.
				readonlyField.UpdateReferencesWithoutDeclaration(securePrivateArrayCloneName);
				
				MemberInfoModifiers modifiers = readonlyField.Modifiers;
				RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Private);
				readonlyField.SetModifier(modifiers);
				
				// If the field has no type-members parent, the rename and the modifier change
				// above have already been applied, but no method is added and false is returned.
				ITypeMembersInfo parentType = readonlyField.Parent as ITypeMembersInfo;
				if (parentType != null)
				{
					string secureClonePropertyText = this.PrepareMemberText(readonlyField);
					parentType.AddMember(readonlyField.ProjectFile, secureClonePropertyText);
					return true;
				}
			}
			return false;
		}
		
		#endregion
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Initializes new instance of ArrayFieldsShouldNotBeReadOnly class with default settings.
		/// </summary>
		public ArrayFieldsShouldNotBeReadOnly()
		{
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = this.AvailableTargets;
			this.Scopes = SCOPES;
		}
		
		#endregion
		
		#region Properties
		
		#region Rule info properties

		/// <summary>
		/// Gets identifier of the ArrayFieldsShouldNotBeReadOnly rule
		/// </summary>
		public override string ID
		{
			get { return "SE00019"; }
		}

		/// <summary>
		/// Gets available targets of the ArrayFieldsShouldNotBeReadOnly class
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}
		
		#endregion

		#region Violation / Fix descriptions
		
		/// <summary>
		/// Gets descrition of the rule violation
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if (this.Element != null)
				{
					IFieldInfo readonlyField = this.Element as IFieldInfo;
					if (readonlyField != null)
					{
						return GetSecurityRulesViolationDescription(readonlyField.DisplayName);
					}
				}
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Gets description what will be corrected
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if (this.Element != null)
				{
					IFieldInfo readonlyField = this.Element as IFieldInfo;
					if (readonlyField != null && readonlyField.ProjectFile != null)
					{
						return GetSecurityRulesFixDescription(
							AmbienceProxy.ConvertModifiers(readonlyField.ProjectFile, MemberInfoModifiers.Private),
							GetSecurePrivateArrayCloneName(readonlyField));
					}
				}
				return string.Empty;
			}
		}
		
		#endregion
		
		#endregion
		
		#region Helper methods
		
		/// <summary>
		/// Corrects violation of the rule.
		/// </summary>
		/// <param name="correctionOptionIndex">index of the selected correction option</param>
		/// <returns>True, if correction is successful</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				case 0: return this.Correct_0(this.Element);
			}
			return false;
		}
		
		/// <summary>
		/// Prepares member text for array field correction
		/// </summary>
		/// <param name="field">field with array type</param>
		private string PrepareMemberText(IFieldInfo field)
		{
			StringBuilder result = new StringBuilder();
			IProjectFileInfo projectFile = field.ProjectFile;
			IReturnTypeInfo fieldReturnType = field.ReturnType;
			
			if (projectFile != null && projectFile.Project != null)
			{
				ProjectInfoLanguage language = projectFile.Project.Language;
				ResourceManager rm = new ResourceManager(
					"TalreLio.CodeItRight.Rules.Security.Resources.Strings", this.GetType().Assembly);

				if (fieldReturnType != null)
				{
					string modifierString = GetModifierString(field);

					if (language.Equals(ProjectInfoLanguage.CSharp))
					{
						result.Append(rm.GetString("SecurePrivateArrayCloneCSharpPattern"));
					}
					else if (language.Equals(ProjectInfoLanguage.VisualBasicNet))
					{
						result.Append(rm.GetString("SecurePrivateArrayCloneVBPattern"));
					}

					// Only C# and VB.NET have a pattern; for any other language the builder stays
					// empty and an empty string is returned.
					if (result != null && result.Length > 0)
					{
						// Pattern placeholders: {0} is the array type's display name, {1} the
						// clone method name, {2} the field name and {3} the original
						// accessibility.
						return string.Format(
							CultureInfo.InvariantCulture,
							result.ToString(),
							fieldReturnType.GetDisplayName(field),
							GetSecurePrivateArrayCloneName(field),
							field.Name,
							modifierString);
					}
				}
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Gets modifier string for member
		/// </summary>
		/// <param name="fieldInfo">field info</param>
		/// <returns>modifier string for member</returns>
		private static string GetModifierString(IFieldInfo fieldInfo)
		{
			// Anything that is not public, protected internal or internal maps to protected, so the new
			// method keeps an accessibility the field had, and private is never used.
			MemberInfoModifiers modifiers = MemberInfoModifiers.None;
			if (fieldInfo.IsPublic == true)
			{
				modifiers = MemberInfoModifiers.Public;
			}
			else if (fieldInfo.IsProtectedInternal == true)
			{
				modifiers = MemberInfoModifiers.ProtectedInternal;
			}
			else if ((fieldInfo.Modifiers & MemberInfoModifiers.Internal) == MemberInfoModifiers.Internal)
			{
				modifiers = MemberInfoModifiers.Internal;
			}
			else
			{
				modifiers = MemberInfoModifiers.Protected;
			}
			return AmbienceProxy.ConvertModifiers(fieldInfo.ProjectFile, modifiers);
		}
		
		/// <summary>
		/// Gets valid secure private array clone getting method name
		/// </summary>
		/// <param name="fieldInfo">field info</param>
		/// <returns>name of the method that returns a clone of the array</returns>
		private string GetSecurePrivateArrayCloneName(IFieldInfo fieldInfo)
		{
			// Example: a field displayed as "items" gives "GetItems", then a unique variant if
			// that name is already taken.
			string securePrivateArrayCloneName = "Get" +
				NamingRuleUtilities.GetPascalCased(fieldInfo, fieldInfo.DisplayName);
			return NamingRuleUtilities.FixForUniqueName(securePrivateArrayCloneName, this.Element);
		}
		
		#endregion
	}
}
