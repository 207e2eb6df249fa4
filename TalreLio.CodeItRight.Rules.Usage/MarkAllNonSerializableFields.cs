/*
 * Flags an instance field whose declaring type carries System.SerializableAttribute and is not
 * assignable from System.Runtime.Serialization.ISerializable, provided the field has no
 * System.NonSerializedAttribute and the type resolved from its return type lacks
 * SerializableAttribute. Check makes that decision for one element. ViolationDescription,
 * CorrectDescription and AutoCorrectionOptions read the current Element from the base rule.
 * Correct maps option index 0 to Correct_0, which marks the field NonSerialized, and index 1 to
 * Correct_1, which marks the field's type Serializable.
 */
using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
	//! Implementation of TalreLio Mark all non-serializable fields Rule.
	/**
	*	Human readable description: 
	*		Mark all 'serializable' fields
	*/
	
	[Serializable]	// rule may be inherited by configurable rule
	
	//! Additional attributes:
	[CategoryAttribute("TalreLio.Usage")]
	[FxCopMappingAttribute("Microsoft.Usage", new string[]{"CA2235:MarkAllNonSerializableFields"})]
	[ModificationDateAttribute("05/10/2007")]

	public class MarkAllNonSerializableFields : TalreLioUsageRuleBase
	{
		#region Constants
		//! const declaration
		private const	string				TITLE					=	@"Mark all non-serializable fields";
		//!< Title of the rule
		private const	SeverityLevel		SEVERITY				=	SeverityLevel.Warning;
		//!< Severity of the rule
		private const RuleScopes			SCOPES					=	RuleScopes.TalreLioEditionOnly;
		//!< Supported scopes of the rule
		private const RuleTargets			AVAILABLE_TARGETS		=	RuleTargets.RuleElementTypeField;
		//!< Rule targets

		#endregion Constants
	
		#region CommandHandler
		//! implementation of CallWithAutoCorrect
		private static bool Correct_0(IFieldInfo fieldInfo)
		{
			if (fieldInfo == null)
			{
				throw new CirCorrectException("Internal error - The element not specified.");
			}
			
			bool caseSensitive						=	fieldInfo.CaseSensitive;
			// Attribute names are matched using the field's own case sensitivity. A field that is
			// already marked makes this throw CirCorrectException instead of returning false, so a
			// repeated correction is reported as an error rather than silently ignored.
			if(RuleUtilities.HasAttribute(fieldInfo, "System.NonSerializedAttribute", caseSensitive))
			{
				throw new CirCorrectException(string.Format(CultureInfo.CurrentCulture,
				@"The field ""{0}"" already marked with NotSerialized attribute.",
				fieldInfo.Name));
			}
			
			fieldInfo.AddAttribute("System.NonSerializedAttribute", null);
			
			return true;
		}
		//! implementation of CallWithAutoCorrect
		private static bool Correct_1(IFieldInfo fieldInfo)
		{
			if (fieldInfo == null)
			{
				throw new CirCorrectException("Internal error - The element not specified.");
			}
			
			// A missing return type, or a return type that resolves to no type, falls through to
			// return false without throwing, so the caller sees a failed correction.
			if(fieldInfo.ReturnType != null)
			{
				ITypeInfo containerTypeInfo			=	fieldInfo.ReturnType.GetType();
				
				if (containerTypeInfo != null)
				{
					bool caseSensitive					=	fieldInfo.CaseSensitive;
					
					// This guard mirrors the one in Correct_0: marking a type that already carries
					// the attribute throws instead of adding the attribute a second time.
					if(RuleUtilities.HasAttribute(containerTypeInfo, "System.SerializableAttribute", caseSensitive))
					{
						throw new CirCorrectException(string.Format(CultureInfo.CurrentCulture,
						@"The type ""{0}"" already marked with Serializable attribute.",
						containerTypeInfo.FullyQualifiedName));
					}
					
					containerTypeInfo.AddAttribute("System.SerializableAttribute", null);
					return true;
				}
			}
			return false;
		}
		#endregion CommandHandler
		//! public constructor
		public MarkAllNonSerializableFields()
		{
			this.Title	=	TITLE;			// required
			this.Severity	=	SEVERITY;		// required
			// Targets is read through the overridden AvailableTargets property, which yields the
			// same value as the AVAILABLE_TARGETS constant.
			this.Targets	=	AvailableTargets;	// at least one target
			this.Scopes	=	SCOPES;			// as above
		}


		//! Establishes the checkID for a derived rule.
		/**
		* @brief Returns the ID of the current rule.
		*
		* @return ID of the current rule.
		*/
		public override string ID
		{
			get
			{	
				return "US00012";				
			}
		}

		public override RuleTargets AvailableTargets
		{
			get
			{
				return RuleTargets.RuleElementTypeField;				
			}
		}

		public override string ViolationDescription
		{
			get
			{
				if ( Element != null )
				{
					IFieldInfo fieldInfo			=	Element.ToFieldInfo();
					if(fieldInfo != null)
					{
						if(fieldInfo.ReturnType != null)
						{
							// The text names the declaring type, the field and the return type.
							// Any missing piece falls through to an empty string.
							return GetUsageRulesViolationDescription(fieldInfo.Parent.FullyQualifiedName,
							fieldInfo.Name,
							fieldInfo.ReturnType.FullyQualifiedName);
						}
					}				
				}
				return string.Empty;
			}
		}

		public override string CorrectDescription
		{
			get
			{
				if ( Element != null )
				{
					IFieldInfo fieldInfo			=	Element.ToFieldInfo();
					if(fieldInfo != null && fieldInfo.Parent != null && fieldInfo.ReturnType != null)
					{
						ITypeInfo containerTypeInfo		=	fieldInfo.ReturnType.GetType();

						// The two-part fix text is used only when the return type resolves to a
						// type that is not an IEnumerableContainer; every other case gets the
						// field-only text.
						if(containerTypeInfo != null && containerTypeInfo.ClassType != ClassInfoType.IEnumerableContainer)
						{
							return GetUsageRulesFixDescription((int)UsageRuleFixDescriptionOptions.AddAttributeToFieldAndTypes,
								fieldInfo.Name,
								fieldInfo.ReturnType.FullyQualifiedName);
						}
					}

					return GetUsageRulesFixDescription((int)UsageRuleFixDescriptionOptions.AddAttributeToFieldOnly,
						fieldInfo.Name);
				}
				return string.Empty;
			}
		}

		public override string[] AutoCorrectionOptions
		{
			get
			{
				if ( Element != null )
				{
					IFieldInfo fieldInfo			=	Element.ToFieldInfo();
					if(fieldInfo != null && fieldInfo.Parent != null && fieldInfo.ReturnType != null)
					{
						ITypeInfo containerTypeInfo		=	fieldInfo.ReturnType.GetType();

						// The order of these strings must match the indices handled in Correct: 0
						// marks the field and 1 marks the type. For example, a field whose type is
						// an IEnumerableContainer gets only the first option, so index 1 is never
						// offered for it.
						if(containerTypeInfo != null && containerTypeInfo.ClassType != ClassInfoType.IEnumerableContainer)
						{
							return new string[] {	@"Add ""System.NonSerializedAttribute"" attribute to field", 
													@"Add ""System.SerializableAttribute"" attribute to the field return type"
												};
						}
					}
					return new string[] {	@"Add ""System.NonSerializedAttribute"" attribute to field"	};
				}
				return new string[] {};
			}
		}

		public override bool Check(IElementInfo element)
		{
			if (element != null)
			{
				IFieldInfo fieldInfo			=	element.ToFieldInfo();

				if (fieldInfo != null && fieldInfo.Parent != null)
				{
					bool caseSensitive				=	fieldInfo.CaseSensitive;

					ITypeInfo declaringTypeInfo		=	fieldInfo.Parent;

					// Static fields are never flagged. The ReturnType null test comes last in the
					// && chain, which guarantees it is not null before GetType is called below.
					if(!fieldInfo.IsStatic									&&
						RuleUtilities.HasAttribute(declaringTypeInfo, 
						"System.SerializableAttribute",
						caseSensitive)							&&
						!declaringTypeInfo.IsAssignableFrom(
						"System.Runtime.Serialization.ISerializable")	&&
						!RuleUtilities.HasAttribute(fieldInfo,
						"System.NonSerializedAttribute", 
						caseSensitive)							&&
						fieldInfo.ReturnType != null)
					{
						ITypeInfo containerTypeInfo	=	fieldInfo.ReturnType.GetType();

						// If the return type resolves to no type, no violation is reported.
						if (containerTypeInfo != null && !RuleUtilities.HasAttribute(containerTypeInfo,	"System.SerializableAttribute", caseSensitive))
						{
							return true;
						}
					}
				}
			}
			
			return false;
		}

		public override bool Correct(int correctionOptionIndex)
		{
			// The base correction runs first and its result is discarded. Any index other than 0
			// or 1 returns false.
			base.Correct(correctionOptionIndex);
			switch(correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element.ToFieldInfo());
				case 1:
					return Correct_1(Element.ToFieldInfo());
				default:
					return false;
			}
		}
	}
}
