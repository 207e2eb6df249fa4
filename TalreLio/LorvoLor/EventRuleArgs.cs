/*
 * Carries rule context for an event: MemberRuleArgs holds the declaring type, modifiers,
 * documentation and exceptions, and this class adds the delegate type name, the event name with
 * its words and the parameter list. HasParameters and GetExistingParamTagText both read that
 * parameter list.
 */
using TalreLio.GhostDoc;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.LorvoLor
{
	public class EventRuleArgs : MemberRuleArgs
	{
		private ParameterRuleArgsList m_lstParameters;
		private TypeName m_objDelegateTypeName;
		private EventName m_objEventName;
		/// <summary>
		/// Gets the name of the delegate type.
		/// </summary>
		[Discoverable]
		[Description("The name of the event's delegate type in multiple variations.")]
		public TypeName DelegateTypeName
		{
			get { return m_objDelegateTypeName; }
		}
		/// <summary>
		/// Gets the name of the event.
		/// </summary>
		[Discoverable]
		[Description("The name of the event in multiple variations.")]
		public EventName EventName
		{
			get { return m_objEventName; }
		}
		
		/// <summary>
		/// Counts parameters except a lone one with the this modifier: zero parameters gives false,
		/// one parameter with HasThisModifier gives false, and one plain parameter or any two or
		/// more give true.
		/// </summary>
		public bool HasParameters
		{
			get
			{
				if (m_lstParameters.Count == 0)
				{
					return false;
				}
				else if (m_lstParameters.Count == 1 && m_lstParameters[0].HasThisModifier)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}
		
		/// <summary>
		/// Gets a collection containing information about the parameters of the method.
		/// </summary>
		[Discoverable]
		[Description("Information about the parameters of the method.")]
		public ParameterRuleArgsList Parameters
		{
			get { return m_lstParameters; }
		}
		
		/// <summary>
		/// A missing param tag for the indexed parameter's name yields an empty string rather than
		/// null.
		/// </summary>
		public string GetExistingParamTagText(int index)
		{
			ParameterRuleArgs objParameter = Parameters[index];
			
			string strExistingParamTagText = GetExistingTagText("param", "name", objParameter.Name.Name);
			if (strExistingParamTagText == null)
			{
				strExistingParamTagText = string.Empty;
			}
			
			return strExistingParamTagText;
		}
		
		public EventRuleArgs(RuleConfiguration configuration, string declaringTypeKind, string declaringTypeName, string[] declaringTypeTypeParameters, int memberModifiersValue, string eventTypeName, bool isEventTypeNullable, string eventName, ParameterRuleArgs[] parameters, string existingDocumentationXml, string inheritedDocumentationXml, CodeLanguage codeLanguage, Dictionary<string, ICollection<string>> exceptions) : base(configuration, declaringTypeKind, declaringTypeName, declaringTypeTypeParameters, ((MemberModifiers)Enum.Parse(typeof(MemberModifiers), memberModifiersValue.ToString())), existingDocumentationXml, inheritedDocumentationXml, codeLanguage, exceptions)
		{
			// Unlike the delegate return type, the event type name is built without type parameter
			// names.
			this.m_objDelegateTypeName = new TypeName(configuration, eventTypeName, isEventTypeNullable, codeLanguage);
			this.m_objEventName = new EventName(configuration, eventName);
			// HasParameters reads Count on this list, so it must be set before that property is
			// used; the constructor sets it unconditionally.
			this.m_lstParameters = new ParameterRuleArgsList(configuration, parameters);
		}
	}
}
