/*
 * Carries rule context for a field: MemberRuleArgs holds the declaring type, parsed modifiers,
 * existing and inherited documentation and exceptions, and this class adds the field's type name
 * and its name split into words.
 */
using TalreLio.GhostDoc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.LorvoLor
{
	public class FieldRuleArgs : MemberRuleArgs
	{
		
		private TypeName m_objFieldTypeName;
		private FieldName m_objFieldName;
		/// <summary>
		/// Gets the name of the field type.
		/// </summary>
		[Discoverable]
		[Description("The name of the field's type in multiple variations.")]
		public TypeName FieldTypeName
		{
			get { return m_objFieldTypeName; }
		}
		/// <summary>
		/// Gets the name of the field.
		/// </summary>
		[Discoverable]
		[Description("The name of the field in multiple variations.")]
		public FieldName FieldName
		{
			get { return m_objFieldName; }
		}
		/// <summary>
		/// The integer modifier value is parsed from its decimal string, so 6 becomes
		/// (MemberModifiers)6 whether or not a named member has that value.
		/// </summary>
		public FieldRuleArgs(RuleConfiguration configuration, string declaringTypeKind, string declaringTypeName, string[] declaringTypeTypeParameters, int memberModifiersValue, string fieldTypeName, bool isFieldTypeNullable, string fieldName, string existingDocumentationXml, string inheritedDocumentationXml, CodeLanguage codeLanguage, Dictionary<string, ICollection<string>> exceptions) : base(configuration, declaringTypeKind, declaringTypeName, declaringTypeTypeParameters, ((MemberModifiers)Enum.Parse(typeof(MemberModifiers), memberModifiersValue.ToString())), existingDocumentationXml, inheritedDocumentationXml, codeLanguage, exceptions)
		{
			// The type name takes the nullable flag but no type parameter names.
			this.m_objFieldTypeName = new TypeName(configuration, fieldTypeName, isFieldTypeNullable, codeLanguage);
			this.m_objFieldName = new FieldName(configuration, fieldName);
		}
	}
}
