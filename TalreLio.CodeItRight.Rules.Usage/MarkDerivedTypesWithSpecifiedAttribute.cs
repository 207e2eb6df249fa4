/*
 * Configurable rule that flags a non-static class or structure when
 * IsAssignableFrom(MustImplement) is true for it but it lacks the attribute named by
 * AttributeToCheck. Its single correction adds that attribute. Both settings are plain
 * configurable strings, and they feed Check, the option text, both descriptions and Correct_0
 * alike, so changing either one changes what is flagged and what is fixed.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
	//! Implementation of TalreLio Mark derived types with specified attribute Rule.

	[Serializable]

	//! Additional attributes:
	[TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute("TalreLio.Usage")]
	[FxCopMappingAttribute("Microsoft.Usage", new string[]{"CA2237:MarkISerializableTypesWithSerializable"})]
	[ModificationDateAttribute("05/10/2007")]

	public class MarkDerivedTypesWithSpecifiedAttribute : TalreLioUsageRuleBase
	{
		#region Constants
		//! const declaration
		private const	string				TITLE					=	@"Mark derived types with specified attribute";
		//!< Title of the rule
		private const	SeverityLevel		SEVERITY				=	SeverityLevel.Warning;
		//!< Severity of the rule
		private const RuleScopes			SCOPES					=	RuleScopes.TalreLioEditionOnly;				//!< Supported scopes of the rule
		// The flags are combined with |, so one rule instance covers both classes and structures.
		private const RuleTargets			AVAILABLE_TARGETS		=	RuleTargets.RuleElementTypeClass | RuleTargets.RuleElementTypeStructure;			//!< Rule targets

		//! Backend storage for AttributeToCheck

		private string _attributeToCheck;
		
		// The backing field starts out null. Check passes it to HasAttribute unchanged, while
		// Correct_0 treats null or empty as "nothing to add" and returns false.
		[ConfigurablePropertyAttribute]
		[Description("Certain Attribute to be checked")]
		public string AttributeToCheck
		{
			get
			{
				return _attributeToCheck;
			}
			set
			{
				_attributeToCheck			=	value;
			}
		}

		//! END Backend storage for AttributeToCheck

		//! Backend storage for MustImplement

		private string _mustImplement		=	string.Empty;
	
		// Defaults to an empty string rather than null, so Check always hands IsAssignableFrom a
		// non-null argument.
		[Description("Type should implement the specified type or interface")]
		[ConfigurablePropertyAttribute]
		public string MustImplement
		{
			get
			{
				return _mustImplement;
			}
			set
			{
				_mustImplement			=	value;
			}
		}

		#endregion Constants
		public override string[] AutoCorrectionOptions
		{
			get
			{
				// Concatenating a null AttributeToCheck gives the text Add "" attribute. The
				// option is offered whether or not the value is set.
				return new string[] {	@"Add """ + _attributeToCheck + @""" attribute"};
			}
		}

		public override bool Check(IElementInfo element)
		{
			if (element != null)
			{
				ITypeInfo typeInfo		=	element.ToTypeInfo();
				
				if (typeInfo != null && typeInfo.IsStatic == false )
				{
					bool caseSensitive	=	typeInfo.CaseSensitive;
					
					// Both conditions must hold: the type passes IsAssignableFrom for
					// MustImplement and lacks the configured attribute. Attribute names are
					// matched using the type's own case sensitivity.
					if(typeInfo.IsAssignableFrom(_mustImplement) && !RuleUtilities.HasAttribute(typeInfo, _attributeToCheck, caseSensitive))
					{
						return true;
					}
				}
			}
			return false;
		}
		//! implementation of Correct
		/**
		* @param member Element to correct
		* @return success of correct
		*/
		
		bool Correct_0(ICodeElementInfo member)
		{
			// An unset or empty attribute name makes the correction return false without touching
			// the code.
			if (_attributeToCheck != null && _attributeToCheck.Length > 0)
			{
				// Correct receives the element from ToCodeElementInfo, and any element that is not
				// an ITypeInfo falls through to false.
				ITypeInfo typeInfo		=	member as ITypeInfo;
				
				if (typeInfo != null)
				{
					bool caseSensitive					=	typeInfo.CaseSensitive;
					// Re-applying the correction to a type that already has the attribute throws
					// CirCorrectException instead of adding a duplicate.
					if(RuleUtilities.HasAttribute(typeInfo, _attributeToCheck, caseSensitive))
					{
						throw new CirCorrectException(string.Format(CultureInfo.CurrentCulture,
						@"The type ""{0}"" already marked with {1} attribute.",
						typeInfo.FullyQualifiedName,
						_attributeToCheck));
					}
					
					typeInfo.AddAttribute(_attributeToCheck, null);
					
					return true;
				}
			}
			
			return false;
		}
		//! public constructor
		public MarkDerivedTypesWithSpecifiedAttribute()
		{
			this.Title	=	TITLE;			// required
			this.Severity	=	SEVERITY;		// required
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
				return "US00013";				
			}
		}

		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;				
			}
		}

		public override string ViolationDescription
		{
			get
			{
				if ( Element != null )
				{
					ITypeInfo typeInfo			=	Element.ToTypeInfo();
						
					if ( typeInfo != null )
					{
						// The violation text is built from the type name followed by the two
						// configured values, in that order.
						return GetUsageRulesViolationDescription(typeInfo.FullyQualifiedName,
													_mustImplement,
													_attributeToCheck);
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
					ITypeInfo typeInfo			=	Element.ToTypeInfo();
						
					if ( typeInfo != null )
					{
						return GetUsageRulesFixDescription(_attributeToCheck,	
													typeInfo.FullyQualifiedName);
					}
				}
				return string.Empty;
			}
		}
		public override bool Correct(int correctionOptionIndex)
		{
			// The base correction runs first and its result is discarded. Option 0 is the only
			// index handled; every other index returns false.
			base.Correct(correctionOptionIndex);
			switch(correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element.ToCodeElementInfo());
				default:
					return false;
			}
		}
	}
}
